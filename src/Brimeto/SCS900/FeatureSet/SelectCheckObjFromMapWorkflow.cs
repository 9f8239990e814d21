/*
 * Defines a workflow that runs a single UtilityInspectionTask, which serves as both its starting
 * and finishing task, and shows a formatted "select object" name as its title.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using DataTable = System.Data.DataTable;

namespace Brimeto.SCS900.FeatureSet
{
	public class SelectCheckObjFromMapWorkflow : FeaturePanelBasedWorkflowWithStatusItems
	{
		#region Properties


		public override NLSmartString WorkflowName
		{
			get
			{
				return SCS900Strings.Task_SelectXFormat(SCS900Strings.Workflow_SelectObjectFromDB);
			}
		}

		#endregion

		#region Methods

		protected override bool OnWorkflowAccept()
		{
			return base.OnWorkflowAccept();
		}

		#endregion

		#region Constructors

		public SelectCheckObjFromMapWorkflow(IWorkflowArgs args) : base(args)
		{
			// One task instance is registered as both initial and final, so the workflow consists
			// of just this task.
			UtilityInspectionTask inspectionTask = new UtilityInspectionTask(base.Args, this);
			this.AddInitialTask(inspectionTask);
			base.SetFinalTask(inspectionTask);
		}

		#endregion
		#region Creators

		protected override List<IWorkflowStatusItem> CreateStatusItems()
		{
			// Cleared before delegating, so the base builder sees measure mode switched off.
			this.ShowMeasureModeItem = false;
			return base.CreateStatusItems();
		}

		#endregion
	}
}
