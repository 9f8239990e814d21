/*
 * Runs a two-step flow in which a point is picked on the map and then measured, while the status
 * bar shows the total station and the battery. The constructor registers the select-point task as
 * the initial task and the measurement task as the final one, and links the first to the second.
 * OnInit copies the last stored minimum and maximum distance settings into fields. Clicking the
 * total station status item starts the total station setup workflow through the current feature.
 */
using System.Collections.Generic;

using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.DataModel;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class TsSetupAddPointWorkflow : FeaturePanelBasedWorkflow
    {
        protected TSStatusHelper tsItem;
        protected BatteryStatusHelper batteryItem;
        protected double m_minDistSetting;
        protected double m_maxDistSetting;

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_TakeMeasurement; }
        }


        /// <summary>
        /// Builds the status bar items in display order, total station first and then battery.
        /// References are kept in fields, and the total station item's click is routed to
        /// TS_ButtonClick.
        /// </summary>
        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> statusItems = new List<IWorkflowStatusItem>();

            tsItem = new TSStatusHelper(this);
            tsItem.ClickItem = TS_ButtonClick;

            statusItems.Add(tsItem);

            batteryItem = new BatteryStatusHelper(this, false);

            statusItems.Add(batteryItem);

            return statusItems;
        }

        /// <summary>
        /// Registration order matters: the initial and final tasks are set before AddWizard groups
        /// them, and AddTaskLink then moves from selection to measurement.
        /// </summary>
        public TsSetupAddPointWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SelectPointMapTask selectPointTask = new SelectPointMapTask(Args);
            TakeMeasurementTask takeMeasurementTask = new TakeMeasurementTask(Args);

            AddInitialTask(selectPointTask);
            
            SetActionButtonText(SCS900Strings.Btn_Measure);
            
            SetFinalTask(takeMeasurementTask);

            AddWizard(SCS900Strings.Task_SiteCalibration, selectPointTask, takeMeasurementTask);

            AddTaskLink(selectPointTask, takeMeasurementTask);
        }

        /// <summary>
        /// Settings are read before base.OnInit runs.
        /// </summary>
        protected override bool OnInit()
        {
            m_minDistSetting = TsSetupArgs.LastDrMinDist.DoubleValue;
            m_maxDistSetting = TsSetupArgs.LastDrMaxDist.DoubleValue;

            return base.OnInit();
        }

        

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Accepts unconditionally without calling the base implementation.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }

        /// <summary>
        /// itemId is ignored. Feature_Data must hold an IFeature: any other type makes the cast
        /// throw, and null fails on the ExecuteWorkflow call.
        /// </summary>
        private void TS_ButtonClick(int itemId)
        {
            IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

            feature.ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TOTAL_STATION_SETUP));
        }
    }
}
