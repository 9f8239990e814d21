/*
 * Defines a workflow made of one StockpileScanningSettings1Task, which is both its first and its
 * last task, so the scanning settings panel is the whole workflow. The constructor's args go to
 * the base workflow and to that task.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Work flow class for stockpile scanning settings
    /// </summary>
    public class StockpileScanSettingWorkflow : FeaturePanelBasedWorkflow
    {
        #region fields
        public StockpileScanningSettings1Task m_settingTask;
        #endregion fields

        #region IWorkflow members
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_Stockpile_Scanning_Settings; }
        }
        #endregion IWorkflow members

        #region Constructor
        public StockpileScanSettingWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_settingTask = new StockpileScanningSettings1Task(args);
            // The same instance is registered as initial and final task, so no other task runs
            // between opening and finishing.
            this.AddInitialTask(m_settingTask);
            this.SetFinalTask(m_settingTask);
        }
        #endregion Constructor
    }
}
