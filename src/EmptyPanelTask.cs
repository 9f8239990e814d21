/*
 * A task with no name and no controls. Its panel creation, validation and action all succeed at
 * once, which lets a workflow reach its final command without user input.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;

internal class EmptyPanelTask : WorkflowPanelTask
{
	public override NLSmartString TaskName
	{
		get
		{
			return null;
		}
	}

	public EmptyPanelTask(IWorkflowArgs args)
		: base(args)
	{
	}

	protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
	{
		return true;
	}

	protected override bool OnValidateData(out NLSmartString errorMsg)
	{
		errorMsg = null;
		return true;
	}

	protected override bool OnAction()
	{
		return true;
	}
}
