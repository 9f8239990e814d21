using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// A workflow to select a Item from a List and run a workflow the item is tagged with
	/// </summary>
	public class SelectPointListItemWorkflow : FeatureSingleTaskWorkflow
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
		public SelectPointListItemWorkflow(IWorkflowArgs args) : base(args, new SelectPointItemFromListTask(args))
		{
		}

		/// <inheritdoc />
		public SelectPointListItemWorkflow(IWorkflowArgs args, WorkflowPanelTask task) : base(args, task)
		{
		}
	}
}
