/*
 * Sets up the three stages of stockpile scanning as workflows. The first runs a setup sequence:
 * select a boundary, optionally measure it, choose settings, then estimate. The second wraps a
 * single scanning run task, and the third shows the scan summary. The run and result workflows
 * each offer a TS status item and a battery status item. Tapping the TS item creates a new setup
 * workflow through WorkflowManager and runs it on the feature stored in the args; the run workflow
 * refuses this while its task is scanning.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;

namespace Brimeto.SCS900.FeatureSet
{
    public class StockpileScanWorkflow : FeaturePanelBasedWorkflowWithStatusItems
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_Stockpile_Scanning; }
        }

        public SelectStockpileBoundaryTask m_selectBoundaryTask;
        public MeasureStockpileBoundaryTask m_meaBoundaryTask;
        public StockpileScanningSettingsTask m_settingTask;
        public StockpileScanningEstimateTask m_estimateTask;

        public StockpileScanWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // Each task in this workflow gets the same args and a back-reference to this workflow
            // through m_Workflow. Boundary selection is the one task registered as the initial
            // task.
            m_selectBoundaryTask = new SelectStockpileBoundaryTask(args);
            m_selectBoundaryTask.m_Workflow = this;
            AddInitialTask(m_selectBoundaryTask);
            
            m_meaBoundaryTask = new MeasureStockpileBoundaryTask(args);
            m_meaBoundaryTask.m_Workflow = this;
            
            m_settingTask = new StockpileScanningSettingsTask(args);
            m_settingTask.m_Workflow = this;
            
            m_estimateTask = new StockpileScanningEstimateTask(args);
            m_estimateTask.m_Workflow = this;
            
            // The wizard groups selection, settings and estimate under the settings title. The
            // measure task is left out of it and is reached through the conditional link below.
            AddWizard(SCS900Strings.Task_Stockpile_Scanning_Settings, m_selectBoundaryTask, m_settingTask, m_estimateTask);

            // The predicate reads IsClickingPoint on the selection task, so moving on to measuring
            // depends on that flag. The next link leads from measuring back to selection.
            AddTaskLink(m_selectBoundaryTask, ()=>{return m_selectBoundaryTask.IsClickingPoint;}, m_meaBoundaryTask);
            AddTaskLink(m_meaBoundaryTask, m_selectBoundaryTask);
            // Selection also links to settings with no predicate, and settings links on to the
            // estimate, which is set as the final task.
            AddTaskLink(m_selectBoundaryTask, m_settingTask);
            AddTaskLink(m_settingTask, m_estimateTask);
            
            SetFinalTask(m_estimateTask);

            ShouldAllTasksOpenable = true;
           
        }

    }

    public class StockpileScanRunningWorkflow : FeaturePanelBasedWorkflow
    {
        public TSStatusHelper tsItem;
        public BatteryStatusHelper batteryItem;

        public override NLSmartString WorkflowName
        {
            get {return SCS900Strings.Workflow_Stockpile_Scanning;}
        }

        /// <summary>
        /// Kept as a field so the TS status item handler can ask whether a scan is in progress.
        /// </summary>
        protected StockpileScanningRunTask m_runTask;

        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> list = new List<IWorkflowStatusItem>();

            tsItem = new TSStatusHelper(this);
            tsItem.ClickItem = (index)=> {
                // The feature is read from the args before the scanning check.
                IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
                if (m_runTask != null)
                {
                    // While the run task reports scanning, an error message is shown and no new
                    // workflow is started.
                    if (m_runTask.IsScanning())
                    {
                        GetUIFactory().ShowErrorMessage(SCS900Strings.Warning_Operation_Cannot_Performed);
                        return;
                    }
                }

                // A fresh setup workflow is created on every tap and handed to the feature to
                // execute, which leads back to the setup stage.
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_STOCK_PILE_SCAN);
                feature.ExecuteWorkflow(workflow);
            };
            list.Add(tsItem);

            batteryItem = new BatteryStatusHelper(this, false);
            list.Add(batteryItem);

            return list;
        }

        public StockpileScanRunningWorkflow(IWorkflowArgs args)
            : base(args)
        {

            // The one run task serves as both the initial and the final task.
            m_runTask = new StockpileScanningRunTask(args);
            m_runTask.m_Workflow = this;

            AddInitialTask(m_runTask);
            SetFinalTask(m_runTask);

            ShouldAllTasksOpenable = true;
        }

    }

    public class StockpileScanResultWorkflow : FeaturePanelBasedWorkflow
    {
        public TSStatusHelper tsItem;
        public BatteryStatusHelper batteryItem;

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_Stockpile_Scanning_Results; }
        }

        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> list = new List<IWorkflowStatusItem>();

            tsItem = new TSStatusHelper(this);
            tsItem.ClickItem = (index) =>
            {
                // Unlike the run workflow, this handler has no scanning check and always starts a
                // new setup workflow.
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_STOCK_PILE_SCAN);
                IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
                feature.ExecuteWorkflow(workflow);
            };
            list.Add(tsItem);

            batteryItem = new BatteryStatusHelper(this, false);
            list.Add(batteryItem);

            return list;
        }

        public StockpileScanResultWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // This summary task gets no m_Workflow back-reference, unlike the tasks of the other
            // two workflows.
            StockpileScanningSummaryTask task = new StockpileScanningSummaryTask(args);
            AddInitialTask(task);
            SetFinalTask(task);

            ShouldAllTasksOpenable = true;
        }

    }
}
