/*
 * Shows the scan result as a single read-only text panel. It has no cancel button, and its
 * validation and action always succeed without doing anything else.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class StockpileScanningSummaryTask : WorkflowPanelTask
    {
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_Stockpile_Scanning_Results; }
        }

        /// <summary>
        /// Only the TS status item is requested for this task.
        /// </summary>
        public override StatusItemVisible GetStatusItemVisibility()
        {
            return StatusItemVisible.TS;
        }

        protected IGCStaticTextControl m_Content;

        public StockpileScanningSummaryTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_Content = UIFactory.CreateStaticTextControl();
            m_Content.HasBorder = false;
            m_Content.IsMultiLine = true;
            // The text is built once, when the panel is created. It formats the total count of
            // filled grids from the shared scan data manager's map grid table.
            m_Content.StaticText = SCS900Strings.Msg_Scanning_Complete_ResultFormat(NLSmartString.From(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalFilledGrids()));

            panel.AddControl(m_Content);
            // The cancel button is hidden, so this panel has no cancel option.
            ShowCancelButton(false);

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // There is no input to check, so validation reports no error and returns true.
            errorMsg = null;

            return true;
        }

        protected override bool OnAction()
        {
            return true;
        }
    }
}
