/*
 * Lets the user pick the instrument point on the map, using one map task that is both the initial
 * and the final task. OnInit calls InitializeTsSetupHeper(false) on the shared instruments object
 * before base initialisation runs. The status bar carries a total station item and a battery item.
 * Clicking the total station item starts the total station setup workflow through the feature held
 * in the workflow arguments.
 */
using System.Collections.Generic;

using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.DataModel;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class TsSetupSelectIntrumentPtWorkflow : FeaturePanelBasedWorkflow
    {
        protected TSStatusHelper tsItem;
        protected BatteryStatusHelper batteryItem;

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_SelectInstrumentPoint; }
        }

        /// <summary>
        /// Items are added in display order, total station first, and the click handler is attached
        /// before the item is returned.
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
        /// The empty override replaces the base behaviour after status items are set up, so nothing
        /// extra runs here.
        /// </summary>
        protected override void AfterSetupStatusItems()
        {
        }

        public TsSetupSelectIntrumentPtWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SelectPointMapTask selectPointTask = new SelectPointMapTask(Args);

            AddInitialTask(selectPointTask);

            SetFinalTask(selectPointTask);
        }

        /// <summary>
        /// The instrument helper is initialised before the base OnInit, so it is ready when the
        /// tasks start.
        /// </summary>
        protected override bool OnInit()
        {
            InstrumentsInterface.TheInstruments.InitializeTsSetupHeper(false);

            return base.OnInit();
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Calls the base accept but discards its result and always reports success.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            base.OnWorkflowAccept();

            return true;
        }

        /// <summary>
        /// itemId is ignored, and Feature_Data must hold an IFeature for the cast and call to
        /// succeed.
        /// </summary>
        private void TS_ButtonClick(int itemId)
        {

            IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

            feature.ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TOTAL_STATION_SETUP));
        }
    }
}
