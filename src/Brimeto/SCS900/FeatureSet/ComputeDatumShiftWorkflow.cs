/*
 * Defines the datum shift measurement workflow. It consists of a single MeasureDatumShiftTask that
 * is both the initial and the final task, uses a Measure action button, and shows GPS and battery
 * status items.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class ComputeDatumShiftWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Log_MeasureDatumShift;
            }
        }

        public ComputeDatumShiftWorkflow(IWorkflowArgs args)
            : base(args)
        {
            MeasureDatumShiftTask measureTask = new MeasureDatumShiftTask(Args);
            AddInitialTask(measureTask);
            SetFinalTask(measureTask);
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
        /// Accepting needs no extra step, because the task performs the measuring and logging
        /// inside its own action.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
