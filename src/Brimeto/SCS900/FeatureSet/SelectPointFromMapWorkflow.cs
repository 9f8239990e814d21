using System.Collections.Generic;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Constructs a new workflow that is used to select a point from the map or to measure a new point.
	/// The first workflow screen asks the user to select a point from the map.
	/// If needed, a new screen allows the user to measure a new point.
	/// </summary>
	public class SelectPointFromMapWorkflow : FeaturePanelBasedWorkflowWithStatusItems
	{
		public override Notelib.NLSmartString WorkflowName
		{
			get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_Point); }
		}

		protected override bool OnWorkflowAccept()
		{
			bool fSuccess = base.OnWorkflowAccept();
			return fSuccess;
		}

		public SelectPointFromMapWorkflow(Framework.Workflow.IWorkflowArgs args)
			: base(args)
		{
			PointSelectionTask2 task = new PointSelectionTask2(Args, this);
			AddInitialTask(task);				// set select point task to be the first task

			SetFinalTask(task);					// set final task to be the select point task
		}
		protected override List<Framework.Workflow.IWorkflowStatusItem> CreateStatusItems()
		{
			var args = Args as Framework.WorkflowArgs.SelectObjectsWorkflowArgs;
			if (args.AllowPointMeasuring)
				this.ShowMeasureModeItem = true;

			return base.CreateStatusItems();
		}
	}
}
