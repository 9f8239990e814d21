namespace Brimeto.SCS900.FeatureSet
{
	using Framework.Workflow;
	using Notelib;
	using Brimeto.SCS900.Resources;

	/// <summary>
	/// A workflow to select a Item from a List and run a workflow the item is tagged with
	/// </summary>
	public class SelectRoadXSectionPointListItemWorkflow : SelectPointListItemWorkflow
	{
		/// <summary>
		/// Describes the workflow
		/// </summary>
		public override NLSmartString WorkflowName => SCS900Strings.Workflow_SelectItemFromList;

		/// <inheritdoc />
		protected override bool OnWorkflowAccept()
		{
			return base.OnWorkflowAccept();
		}

		/// <inheritdoc />
		public SelectRoadXSectionPointListItemWorkflow(IWorkflowArgs args) : base(args, new SelectRoadXSectionPointItemFromListTask(args))
		{}
	}
}
