/*
 * Shows machine-control instructions that name the Finish button, and on action switches the
 * instrument into machine-control mode through an asynchronous command. The nested command first
 * prepares the instrument, then sets machine-control mode, and disconnects only if both steps
 * succeed. It records which step failed as a message. OnFinish uses that message to offer a retry
 * for the first step or to show an error for the second. OnAction then reads the command's cancel,
 * success and user-cancel flags to decide its result.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet {
    public class MCInstructionTask : WorkflowPanelTask
    {
        protected IGCStaticTextControl m_textCtrl;
        
        public MCInstructionTask(IWorkflowArgs args)
            : base(args) {
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Menu_MachineControl; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory) {
            m_textCtrl = UIFactory.CreateStaticTextControl();
            m_textCtrl.IsMultiLine = true;
            // The Finish button's label is inserted into the format text, so the instructions name
            // the button to press.
            m_textCtrl.StaticText =
                (NLSmartString)SCS900Strings.Info_MachineControlInstructionsFormat(SCS900Strings.Btn_Finish);
            panel.AddControl(m_textCtrl);
            return true;
        }

        protected override bool OnAction() {

            #region Set MC Mode
            // run Async command to set MC mode
            MachineControlCommand mc_setting_cmd = new MachineControlCommand(this);
            RunCommandUntilFinish(mc_setting_cmd);
            // These flags are read after RunCommandUntilFinish returns.
            bool isCancelled = mc_setting_cmd.IsCancelled;
            if ((!isCancelled) && (mc_setting_cmd.IsSuccess)) {
                return true;
            }

            // close the window when the user gave up
            if (mc_setting_cmd.UserCancelled) {
                // OK is sent only when the user chose Cancel on the retry prompt; every other
                // failure simply returns false.
                SendOKEvent();
            }
            #endregion Set MC Mode

            return false;
        }

        /// <summary>
        /// Runs the two instrument steps in OnExecute and reports the outcome in OnFinish, with the
        /// user unable to cancel it while it runs.
        /// </summary>
        private class MachineControlCommand : AsynchronousCommand
        {
            // variable recording if the user gave up after a failure
            private bool misUserCancelled = false;
            // error message of the failed step
            private NLSmartString mdialogMessage;

            public bool UserCancelled {
                get { return misUserCancelled; }
            }

            public override bool IsCancelEnabled {
                get { 
                    return false; // no action when clicking cancel
                }
            }

            public override bool HideCancelButton {
                get { 
                    return true; // hide cancel command
                }
            }

            // constructor
            public MachineControlCommand(WorkflowPanelTask task)
                : base(task) {
                misUserCancelled = false;
            }

            protected override bool OnStart() {
                // The message is cleared at each start, so a message left from an earlier run
                // cannot make OnFinish report a failure.
                mdialogMessage = null;
                this.UpdateWaitMessageBox(SCS900Strings.Wait_SettingMCMode);
                return true;
            }

            protected override bool OnExecute() {
                // reset instrument mode
                if (!InstrumentsInterface.TheInstruments.SetupForMachineControl()) {
                    // The stored message also marks which step failed, and OnFinish branches on
                    // it.
                    mdialogMessage = SCS900Strings.Err_FailedToWriteSratchpadData;
                    return false;
                }
                // set instrument machine control mode
                if (!InstrumentsInterface.TheInstruments.SetMCMode()) {
                    mdialogMessage = SCS900Strings.Err_FailedToSetMC;
                    return false;
                }
                //disconnect if no error
                InstrumentsInterface.TheInstruments.DisconnectFromInstrument(true, false);
                return true;

            }

            protected override bool OnFinish() {
                if (mdialogMessage != null) {
                    // Ask to retry when failed to write scratchpad
                    if (mdialogMessage == SCS900Strings.Err_FailedToWriteSratchpadData)
                    {
                        // Choosing Retry only returns false; only Cancel sets the flag that makes
                        // OnAction send OK.
                        if (ShowYesNoMessage(mdialogMessage,SCS900Strings.Btn_Retry,SCS900Strings.Btn_Cancel) == MessageBoxResultType.Cancel)
                        {
                            misUserCancelled = true;
                        }
                    }
                    // Error message when failed to set MC
                    else
                    {
                        ShowErrorMessage(mdialogMessage);
                    }
                    // Any recorded message means failure, whichever prompt was shown.
                    return false;
                }
                return true;
            }

            protected override bool OnCancel() {
                return true;
            }
        }
    }
}
