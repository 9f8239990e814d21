using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Globals;

/// <summary>
/// Task for the compensator calibration of the instrument
/// </summary>
internal class CompensatorCalibrationTask : WorkflowPanelTask
{
    /// <summary>
    /// Value of a tilt reading that has not been obtained
    /// </summary>
    private const double NullTiltValue = NLConstants.MissingValue;
    /// <summary>
    /// the incoming text to instruct user to tilt the instrument
    /// </summary>
    public IGCStaticTextControl InfoText;
    /// <summary>
    /// operator has confirmed done with calibration
    /// </summary>
    protected bool IsCalibrated = false;
    /// <summary>
    /// Gets the name of the current workflow task
    /// </summary>
    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Menu_TsCalibration;
        }
    }

    /// <summary>
    /// Constructor for the compensator calibration task
    /// </summary>
    /// <param name="args"></param>
    public CompensatorCalibrationTask(IWorkflowArgs args) : base(args)
    {
        WorkflowCommand[] commands = new WorkflowCommand[1];
        commands[0] = new CalibrationCommand(this);
        SetPostCommands(commands);
        // start btn
        SetActionButtonText(SCS900Strings.Btn_Start);
    }

    /// <summary>
    /// function called when creating panel/screen for the task
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    /// <returns></returns>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        InfoText = UIFactory.CreateStaticTextControl();
        InfoText.IsMultiLine = true;
        InfoText.HasBorder = false;

        InfoText.StaticText = SCS900Strings.Info_CompensatorCalibrationFormat(SCS900Strings.Btn_Start);
        panel.AddControl(InfoText);

        return true;
    }

    /// <summary>
    /// Function to handle validating data once user clicks on start command button
    /// </summary>
    /// <param name="errorMsg"></param>
    /// <returns></returns>
    protected override Boolean OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        IWorkflow returnWorkflow;

        // retrieving compensator states
        bool bOn = false;
        if (InstrumentsInterface.TheInstruments.GetCompensatorState(out bOn))
        {
            if (!bOn)
            {
                ShowErrorMessage(SCS900Strings.Info_EnableCompensator);

                returnWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_CALIBRATE);
                ExecuteWorkflow(returnWorkflow);
                return false;
            }
        }

        double dUB = NullTiltValue;
        double dLR = NullTiltValue;

        // initial reading on the tilt values
        InstrumentsInterface.TheInstruments.GetCurrentTiltData(out dUB, out dLR);

        // validating the tilt reading
        if (dLR == NullTiltValue || dUB == NullTiltValue)
        {
            ShowErrorMessage(SCS900Strings.Err_TiltError);

            returnWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_CALIBRATE);
            ExecuteWorkflow(returnWorkflow);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Function to handle logic when the operator clicked on start button
    /// </summary>
    /// <returns></returns>
    protected override Boolean OnAction()
    {
        return true;
    }

    /// <summary>
    /// Function to handle logic when the task panel is updated
    /// </summary>
    protected override void OnUpdateOpenedTaskPanel()
    {
        // need to call cancel API first because start API is about to call when returning to task
        InstrumentsInterface.TheInstruments.CancelCollimationProcess();
    }

    /// <summary>
    /// Command class for calibration
    /// </summary>
    private class CalibrationCommand : AsynchronousCommand
    {
        /// <summary>
        /// Manual reset event for asynch command
        /// </summary>
        private NLManualResetEvent mStopEvent;

        /// <summary>
        /// Error message of the calibration, null when it succeeded
        /// </summary>
        private NLSmartString mErrorMessage;

        /// <summary>
        /// Whether the cancel button is hidden
        /// </summary>
        public override bool HideCancelButton
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Checks if the cancel button is enabled
        /// </summary>
        public override bool IsCancelEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Constructor for the command
        /// </summary>
        /// <param name="task"></param>
        public CalibrationCommand(CompensatorCalibrationTask task)
            : base(task)
        {
            mStopEvent = new NLManualResetEvent(false);
        }

        /// <summary>
        /// Function to handle logic when the operator clicked on start button
        /// </summary>
        /// <returns></returns>
        protected override bool OnStart()
        {
            mErrorMessage = null;
            InstrumentsInterface.TheInstruments.SetAutolock(false);
            InstrumentsInterface.TheInstruments.SetTracklightState(InstrumentsInterface.TrackLight.Off);
            UpdateWaitMessageBox(SCS900Strings.Txt_Calibrating);
            mStopEvent.Reset();
            return true;
        }

        /// <summary>
        /// Calibration execution
        /// </summary>
        /// <returns></returns>
        protected override bool OnExecute()
        {
            double dVerticalAngle = 0;
            double dHorizontalAngle = 0;

            if (!InstrumentsInterface.TheInstruments.StartCompensatorCalibration())
            {
                mErrorMessage = SCS900Strings.Err_UnableToBalance;
                return false;
            }

            bool bFoundOffset = InstrumentsInterface.TheInstruments.StartFindTiltOffset();
            if (!bFoundOffset)
                mErrorMessage = SCS900Strings.Err_UnableToRotate;
            else
                System.Threading.Thread.Sleep(4000);

            // turning the instrument back when it stopped on the other face
            InstrumentsInterface.TheInstruments.MeasureAngles(out dVerticalAngle, out dHorizontalAngle, false);
            if (dHorizontalAngle > Math.PI)
            {
                UpdateWaitMessageBox(SCS900Strings.Msg_TurningInstrument);
                InstrumentsInterface.TheInstruments.TurnTo(dVerticalAngle, NLMath.Mod2PI(dHorizontalAngle + Math.PI), false);
            }

            return bFoundOffset;
        }

        /// <summary>
        /// Function called when the calibration is finished/completed
        /// </summary>
        /// <returns></returns>
        protected override bool OnFinish()
        {
            if (mErrorMessage != null)
            {
                ShowErrorMessage(mErrorMessage);
                return false;
            }

            ShowInfoMessage(SCS900Strings.Msg_CalibrationComplete);
            return true;
        }

        /// <summary>
        /// Cancel the calibration process 
        /// </summary>
        /// <returns></returns>
        protected override bool OnCancel()
        {
            mStopEvent.Set();
            UpdateWaitMessageBox(SCS900Strings.Wait_Cancelling);
            return true;
        }

    }
}
