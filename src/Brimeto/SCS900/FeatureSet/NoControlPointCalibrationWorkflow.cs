using System.Collections.Generic;
using Brimeto.Core.Task;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Task;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Workflow.WorkflowData;
using Brimeto.SCS900.Workflow.WorkflowStatusItems;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Runs a single GPS calibration task with no control points.
	/// </summary>
	public class NoControlPointCalibrationWorkflow : FeaturePanelBasedWorkflow
	{
		/// <summary>The user-visible name of this workflow.</summary>
		public override NLSmartString WorkflowName
		{
			get { return SCS900Strings.Task_NoCtrlPointGpsCalib; }
		}


		/// <summary>Initializes a new NoControlPointCalibrationWorkflow.</summary>
		public NoControlPointCalibrationWorkflow(IWorkflowArgs args)
			: base(args)
		{
			//Add tasks
			var enterPointTask = new ControlPointGpsCalibrationTask(this.Args);
			
			this.AddInitialTask(enterPointTask);
            // The same task is both initial and final, so finishing that one task completes the
            // workflow; there is no further step to reach.
            this.SetFinalTask(enterPointTask);


			this.SetActionButtonText(SCS900Strings.Btn_Measure);
		}

		protected override bool OnWorkflowCancel()
		{
			return base.OnWorkflowCancel();
		}

		protected override bool OnWorkflowAccept()
		{
			// Accept always succeeds and does no checks or saving here, so the workflow closes as
			// soon as accept is requested.
			return true;
		}

		/// <summary>Returns a list suitable for display when the user requests workflow status.</summary>
		protected override List<IWorkflowStatusItem> CreateStatusItems()
		{
			List<IWorkflowStatusItem> list = new List<IWorkflowStatusItem>();

			// Add status for items used here.
			list.Add(new GpsStatusHelper(this));
			// Battery status is listed after GPS, which sets the order the user sees them in.
			list.Add(new BatteryStatusHelper(this, true));

			// Return the list.
			return list;
		}


	}
}
