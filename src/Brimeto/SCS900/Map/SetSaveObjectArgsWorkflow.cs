/*
 * Sets up an unnamed map workflow whose only task is an EmptyPanelTask with no controls. Its final
 * command is a SaveObjectCommand built on that task, so running it copies flags from the args into
 * the save-object settings.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.FeatureMap;
using Brimeto.SCS900.FeatureSet;
namespace Brimeto.SCS900.Map
{
	public class SetSaveObjectArgsWorkflow : MapBasePanelWorkflow
	{
		public override NLSmartString WorkflowName
		{
			get { return null; }
		}

		protected override WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
		{
			return new SaveObjectCommand(task);
		}

		public SetSaveObjectArgsWorkflow(IWorkflowArgs args)
			: base(args)
		{
			EmptyPanelTask emptyTask = new EmptyPanelTask(base.Args);
			this.AddInitialTask(emptyTask);
			this.SetFinalTask(emptyTask);
		}
	}
}
