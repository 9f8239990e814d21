/*
 * A command that cannot be cancelled and copies optional flags from the workflow args into
 * WorkflowArgs.SaveObjectWorkflowArgs.
 */
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

internal class SaveObjectCommand : SynchronousCommand
{
	public override bool IsCancelEnabled
	{
		get { 
			return false;
		}
	}

	public SaveObjectCommand(WorkflowPanelTask task)
		: base(task)
	{

	}

	protected override bool OnExecute()
	{
		// When the first flag is absent, the second is not read and the type settings stay
		// untouched. When it is present, the second flag is also cast to bool, so it must be set
		// too.
		object argumentValue = base.Args.GetData(XorStringDecoder.Decode("", 60528));
		if (argumentValue != null)
		{
			bool isPoint = (bool)argumentValue;
			argumentValue = base.Args.GetData(XorStringDecoder.Decode("", 57903));
			bool isSurface = (bool)argumentValue;

			// Example: a point stores object type 0, with point type 4 for a surface and 3
			// otherwise. A line stores object type 1, with line group, subtype and surface flag
			// set to 3, 2, true for a surface or 2, 5, false otherwise.
			if (isPoint)
			{
				base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LastObjectType, 0);
				if (isSurface)
					base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LastPointType, 4);
				else
					base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LastPointType, 3);
			}
			else
			{
				base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LastObjectType, 1);
				if (isSurface)
				{
					base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LineDataGroup, 3);
					base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LinePointSubType, 2);
					base.SetBoolParamValue(WorkflowArgs.SaveObjectWorkflowArgs.IsSurfaceLine, true);
				}
				else
				{
					base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LineDataGroup, 2);
					base.SetIntParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LinePointSubType, 5);
					base.SetBoolParamValue(WorkflowArgs.SaveObjectWorkflowArgs.IsSurfaceLine, false);
				}
			}
		}

		// Independent of the branch above, the show-only-current-type setting is written only when
		// its flag is present.
		argumentValue = base.Args.GetData(XorStringDecoder.Decode("", 59883));
		if (argumentValue != null)
		{
			base.SetBoolParamValue(WorkflowArgs.SaveObjectWorkflowArgs.ShowOnlyCurrentType, (bool)argumentValue);
		}
		return true;
	}

	protected override bool OnFinish()
	{
		return true;
	}
}
