/*
 * Shows the result of an instrument collimation check, with the old and new horizontal and
 * vertical errors, and lets the user decide whether to keep the new values. OnCreatePanel builds a
 * report, a single save checkbox and, when the args flag the error as too large, a warning text.
 * When the args report an error, the checkbox is forced off and disabled. OnAction logs the values
 * and the acceptance choice. The command registered in the constructor reads the same checkbox, so
 * that checkbox is the shared state tying the log entry to what happens on the instrument.
 */
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;
namespace Brimeto.SCS900.FeatureSet {
    public class CollimationResultsTask : WorkflowPanelTask {
        public override NLSmartString TaskName { get { return SCS900Strings.Menu_TsCalibration; } }
        public IGCReportControl reportCtrl;
        public IGCCheckBoxGroupControl checkBoxCtrl;
        public IGCStaticTextControl staticTxtCtrl;
        /// <summary>
        /// Cached from the args in OnCreatePanel so OnUpdateOpenedTaskPanel can reapply the
        /// checkbox rule without reading the args again.
        /// </summary>
        public bool m_bGotError;
        /// <summary>
        /// Only decides whether the warning text control is created and added.
        /// </summary>
        public bool m_bErrorTooLarge; 

        public CollimationResultsTask(IWorkflowArgs args)
            : base(args) {
            SetActionButtonText(SCS900Strings.Btn_Next);
            // This command acts on the instrument according to checkbox index 0, so the checkbox
            // must exist before it runs.
            SetPostCommand(new StoreResultsCommand(this));
        } 

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory) {
            reportCtrl = UIFactory.CreateReportControl();

            ReportGroupItem group1 = new ReportGroupItem(0, SCS900Strings.Txt_HAVACollimation, null);
            reportCtrl.AddReportItem(group1);

            ReportGroupItem group2 = new ReportGroupItem(0, SCS900Strings.Txt_OldValues, null);
            // All four values on this panel and in the log go through the same angle formatter, so
            // the panel and the log show them in the same units.
            group2.AddItem(SCS900Strings.Lbl_Hcollimation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.OldHError.DoubleValue));
            group2.AddItem(SCS900Strings.Lbl_Vcollimation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.OldVError.DoubleValue));
            reportCtrl.AddReportItem(group2);

            ReportGroupItem group3 = new ReportGroupItem(0, SCS900Strings.Txt_NewValues, null);
            group3.AddItem(SCS900Strings.Lbl_Hcollimation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.NewHError.DoubleValue));
            group3.AddItem(SCS900Strings.Lbl_Vcollimation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.NewVError.DoubleValue));
            reportCtrl.AddReportItem(group3);

            panel.AddControl(reportCtrl);

            checkBoxCtrl = UIFactory.CreateCheckBoxGroupControl();
            checkBoxCtrl.AddCheckBox(SCS900Strings.Lbl_SaveNewValues);
            panel.AddControl(checkBoxCtrl);

            // Both flags are read once here, when the panel is created.
            m_bGotError = WorkflowArgs.CollimationArgs.GotError.BoolValue;
            m_bErrorTooLarge = WorkflowArgs.CollimationArgs.ErrorTooLarge.BoolValue;

            if (m_bErrorTooLarge)
            {
                staticTxtCtrl = UIFactory.CreateStaticTextControl();
                staticTxtCtrl.StaticText = SCS900Strings.Err_CollimationErrorTooLarge;
                staticTxtCtrl.IsMultiLine = true;

                panel.AddControl(staticTxtCtrl);
            }

            // Reads GotError from the args again, which gives the same value just stored in
            // m_bGotError.
            if (WorkflowArgs.CollimationArgs.GotError.BoolValue)
            {
                // With an error the new values cannot be kept: the box is cleared and locked, so
                // StoreResultsCommand takes the cancel branch.
                checkBoxCtrl.SetChecked(0, false);
                checkBoxCtrl.Enabled = false;
            }
            else
            {
                // Without an error, saving is the default choice, and the user may untick it.
                checkBoxCtrl.SetChecked(0, true);
                checkBoxCtrl.Enabled = true;
            }
            
            return true;
        }

        protected override void OnUpdateOpenedTaskPanel() {
            // Reapplies the same rule as creation each time the panel reopens, so when there is no
            // error any earlier unticking is reset to ticked.
            if (m_bGotError)
            {
                checkBoxCtrl.SetChecked(0, false);
                checkBoxCtrl.Enabled = false;
            }
            else
            {
                checkBoxCtrl.SetChecked(0, true);
                checkBoxCtrl.Enabled = true;
            }

        }

        protected override bool OnValidateData(out NLSmartString errorMsg) {
            // There is nothing to validate; the action always proceeds.
            errorMsg = null;
            return true;
        }

        protected override bool OnAction() {            
            IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_Collimation, (LoggerFlags)3);

            ReportGroupItem group1 = new ReportGroupItem(0, null, null);
            // One unnamed group holds the whole log entry: the type, the four angles and the
            // acceptance choice.
            group1.AddItem(SCS900Strings.Lbl_ControlPointType, SCS900Strings.Txt_HAVACollimation);

            group1.AddItem(SCS900Strings.Lbl_OldHA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.OldHError.DoubleValue));
            group1.AddItem(SCS900Strings.Lbl_OldVA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.OldVError.DoubleValue));

            group1.AddItem(SCS900Strings.Lbl_NewHA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.NewHError.DoubleValue));
            group1.AddItem(SCS900Strings.Lbl_NewVA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(WorkflowArgs.CollimationArgs.NewVError.DoubleValue));

            // The logged acceptance mirrors checkbox index 0, the same state StoreResultsCommand
            // later reads.
            if (checkBoxCtrl.IsChecked(0))
            {
                group1.AddItem(SCS900Strings.Lbl_Acceptance, SCS900Strings.Value_Yes);
            }
            else
            {
                group1.AddItem(SCS900Strings.Lbl_Acceptance, SCS900Strings.Value_No);
            }
            section.AddReportGroupItem(group1);

            section.Save();
            // Disabling the checkbox after saving the section keeps the user from changing the
            // choice that was just logged.
            checkBoxCtrl.Enabled = false;

            return true;
        }

        /// <summary>
        /// Performs the instrument side of the decision; its start, finish and cancel steps do
        /// nothing and report success.
        /// </summary>
        private class StoreResultsCommand : AsynchronousCommand {
            private CollimationResultsTask m_task;
            /// <summary>
            /// The cancel button is hidden and disabled, so a store or cancel, once begun, runs to
            /// the end.
            /// </summary>
            public override bool HideCancelButton {
                get {
                    return true;
                }
            }

            public override bool IsCancelEnabled {
                get {
                    return false;
                }
            }

            public StoreResultsCommand(CollimationResultsTask task)
                : base(task) {
                m_task = task;
            }

            protected override bool OnStart() {
                return true;
            }

            protected override bool OnExecute() {
                if (m_task.checkBoxCtrl.IsChecked(0))
                {
                    // The wait message is only updated on the save path; the cancel path changes
                    // nothing on screen first.
                    base.UpdateWaitMessageBox(SCS900Strings.Lbl_SavingNewErrors);
                    InstrumentsInterface.TheInstruments.StoreCollimationResults();
                }
                else
                {
                    // Not saving is handled as an explicit cancel of the collimation process, not
                    // by leaving it pending.
                    InstrumentsInterface.TheInstruments.CancelCollimationProcess();
                }

                return true;
            }

            protected override bool OnFinish() {
                return true;
            }

            protected override bool OnCancel() {
                return true;
            }
         }

    }
}
