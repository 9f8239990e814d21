/*
 * Sets up a feature-panel workflow with one step. A single SelectPointStep is registered as both
 * the initial and the final task, and the action button is labelled Measure. The workflow supplies
 * GPS and battery status items, accepts unconditionally, and leaves cancelling to the base class.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Core.Configuration;
using Brimeto.SCS900.Framework.Core.DataManagement;
using Brimeto.SCS900.Framework.Core.FeatureManagement;
using Brimeto.SCS900.Framework.GUI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
	public class GpsSystemCheckWorkflow : FeaturePanelBasedWorkflow
	{
		/// <summary>
		/// Gets the name of this workflow
		/// </summary>
		public override NLSmartString WorkflowName
		{
			get { return SCS900Strings.Workflow_CheckCtrlPt; }
		}

		/// <summary>
		/// The constructor for the GpsSystemCheckWorkflow class
		/// </summary>
		/// <param name="args">The collection of arguments needed to run the GpsSystemCheckWorkflow</param>
		public GpsSystemCheckWorkflow(IWorkflowArgs args) : base(args)
		{
			SelectPointStep task = new SelectPointStep(Args);
			AddInitialTask(task);
			// Registering the same step as final makes it the only task on the workflow's path.
			SetFinalTask(task);
		    SetActionButtonText(SCS900Strings.Btn_Measure);
		}

        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> statusItems = new List<IWorkflowStatusItem>();
            statusItems.Add(new GpsStatusHelper(this));
            statusItems.Add(new BatteryStatusHelper(this, true));
            return statusItems;
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Returns true without calling the base implementation, so accepting is never refused
        /// here.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
	}
}
