/*
 * Runs a single SiteCalibrationTask as both the initial and the final task of a panel workflow.
 * The buttons depend on whether the calibration is already finalized. On cancel with measured
 * points, the user can keep them for later or discard them.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class SiteCalibratioWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SiteCalibration;
            }
        }

        /// <summary>
        /// Kept so that cancel can read the point counts and save or clear the stored points.
        /// </summary>
        private SiteCalibrationTask calibrationTask;
        public SiteCalibratioWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SiteCalibrationTask tCalibrationTask = new SiteCalibrationTask(Args);
            calibrationTask = tCalibrationTask;

            AddInitialTask(tCalibrationTask);

            SetFinalTask(tCalibrationTask);

            // A finalized calibration offers only Close; otherwise the user gets Finish and
            // Cancel.
            if (WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue)
            {
                SetActionButtonText(SCS900Strings.Btn_Close);
                ShowCancelButton(false);
            }
            else
            {
                SetActionButtonText(SCS900Strings.Btn_Finish);
                ShowCancelButton(true);
            }
        }

        protected override bool OnWorkflowCancel()
        {
            // The prompt appears only if at least one horizontal or vertical point was measured.
            if (calibrationTask.horizontalCount > 0 || calibrationTask.verticalCount > 0)
            {
                if (ShowMessageBox(SCS900Strings.Msg_PromptResumeCalibLater, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                {
                    // keep the measured points so the calibration can be resumed later
                    calibrationTask.SaveCalibrationPoints();
                    // Returns without calling the base cancel handler.
                    return true;
                }

                // Answering No discards the stored points, then the base cancel runs.
                calibrationTask.ClearStoredCalibrationPoints();
            }

            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();

        }
    }
}
