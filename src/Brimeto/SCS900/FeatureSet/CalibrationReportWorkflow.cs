/*
 * Builds a one-step workflow that shows a calibration report: the constructor creates a single
 * CalibrationReportPanelTask from the workflow's arguments and registers it as both the initial
 * and final task, so finishing that panel ends the workflow.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Add calibration report workflow.
    /// </summary>
    public class CalibrationReportWorkflow : FeaturePanelBasedWorkflow
    {
        #region IGCworkflow Interface impl

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Workflow_CalibrationReport;
            }
        }


        #endregion

        #region constructor

        public CalibrationReportWorkflow(IWorkflowArgs args)
            : base(args)
        {
            CalibrationReportPanelTask taskDeltaOut = new CalibrationReportPanelTask(this.Args);
            this.AddInitialTask(taskDeltaOut);
            this.SetFinalTask(taskDeltaOut);
            // The action button is labelled Close instead of the default action text.
            this.SetActionButtonText(SCS900Strings.Btn_Close);
        }

        #endregion

        #region workflow impl


        /// <summary>
        /// Cancel and accept add no behaviour of their own and defer to the base workflow.
        /// </summary>
        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }

        #endregion

    }
}
