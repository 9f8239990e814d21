using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using Brimeto.Notelib;
using Brimeto.SCS900.DataModel.Measurements;
using Brimeto.SCS900.DataModel.ObjectComm;
using Brimeto.SCS900.DataModel.ObjectDomain;
using Brimeto.SCS900.DataModel.Objects.Points;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Status workflow for the total station: one task is both the initial and final task, the
    /// action button reads Measure and the cancel button reads Close.
    /// </summary>
    public class TSStatusWorkflow : FeaturePanelBasedWorkflow
    {
        protected TSStatusHelper tsItem;
        protected BatteryStatusHelper batteryItem;
        protected TSStatusTask TSStatusTask;
        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_ControlPanel; }
        }
        /// <summary>
        /// Builds the status items in display order, instrument first, then battery. Both fields
        /// are set here, so they stay null until the base class calls this.
        /// </summary>
        protected override System.Collections.Generic.List<Brimeto.SCS900.Framework.Workflow.IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> items = new List<IWorkflowStatusItem>();

            this.tsItem = new TSStatusHelper(this);
            items.Add(this.tsItem);

            this.batteryItem = new BatteryStatusHelper(this, false);
            items.Add(this.batteryItem);
            return items;
        }
        /// <summary>
        /// Runs after CreateStatusItems, so batteryItem is already set; the task then shares the
        /// battery helper's timer instead of holding its own.
        /// </summary>
        protected override void AfterSetupStatusItems()
        {
            this.TSStatusTask.m_TimerForUpdatingBatteryStatus = this.batteryItem.m_TimerForUpdatingBatteryStatus;
        }

        public TSStatusWorkflow(IWorkflowArgs args) : base(args)
        {
            // The task must exist before AfterSetupStatusItems runs, since that method copies the
            // battery timer into it.
            this.TSStatusTask = new TSStatusTask(args);
            this.AddInitialTask(this.TSStatusTask);
            this.SetFinalTask(this.TSStatusTask);
            this.SetActionButtonText(SCS900Strings.Btn_Measure);
            this.SetCancelButtonText(SCS900Strings.Btn_Close);
        }
        protected override void OnCleanUp()
        {
            base.OnCleanUp();
        }
    }

    // Workflow for the joystick features
    public class JoystickWorkflow : FeaturePanelBasedWorkflow
    {
        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_Joystick; }
        }

        public JoystickWorkflow(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args)
            : base(args)
        {
            // create our workflow task
            JoystickTask joystickTask = new JoystickTask(args);
            // add the task to the workflow
            AddInitialTask(joystickTask);
            // it is also the final task
            SetFinalTask(joystickTask);
        }

    }
}

/// <summary>
/// Takes one instrument shot on a background command. Cancel is always enabled, and the cancel
/// event is passed to the instrument so a running shot can stop.
/// </summary>
class TakeMeasurementCommand : AsynchronousCommand
{
    NLManualResetEvent m_Cancelled = new NLManualResetEvent(false);
    NLSmartString m_ErrorMessage;
    public TakeMeasurementCommand(TSStatusTask tsTask)
        : base(tsTask)
    {

    }

    public override bool IsCancelEnabled
    {
        get
        {
            return true;
        }
    }

    protected override bool OnStart()
    {
        UpdateWaitMessageBox(SCS900Strings.Wait_TakingMeasurement);
        // Reset on every start so a cancel from an earlier run does not stop this shot at once.
        m_Cancelled.Reset();
        // Cleared so OnFinish only reports an error from this run.
        m_ErrorMessage = NLSmartString.Empty;   
        return true;
    }

    protected override bool OnExecute()
    {
        TSShotData averageShotData;
        // The averaged shot data is not used here; only success or failure of the shot matters.
        if (!TheInstruments.TakeShot(out averageShotData, m_Cancelled))
        {
            // A zero timeout only tests the event; a shot that failed because the user cancelled
            // shows no error.
            if (!m_Cancelled.WaitOne(0))
                m_ErrorMessage = SCS900Strings.Err_FailedToTakeMeasurement;
            return false;
        }
        return false;
    }

    /// <summary>
    /// Reports only a failure stored by OnExecute; a cancelled or successful shot finishes
    /// silently.
    /// </summary>
    protected override bool OnFinish()
    {
        if (!m_ErrorMessage.IsEmpty())
        {
            ShowErrorMessage(m_ErrorMessage);
        }
        return true;
    }

    protected override bool OnCancel()
    {
        // Set before the wait text changes, so the shot waiting on this event can stop as soon as
        // possible.
        m_Cancelled.Set();
        UpdateWaitMessageBox(SCS900Strings.Wait_Cancelling);
        return true;
    }
}

// task to implement the joystick features
class JoystickTask : WorkflowPanelTask
{
    /// <summary>
    /// None stands for a stop request: it is the only value that may cancel a move still running.
    /// </summary>
    protected enum JoystickDirection
    {
        Up,
        Down,
        Left,
        Right,
        None
    };

    private const int maxSpeed = 120;
    private const int minSpeed = 10;
    private const int maxTilt = 12;
    private const int minTilt = 1;

    // the graphical joystick panel that we display to the user
    protected IGCJoystickControl joystickControl;

    protected IGCJoystickButton joystickButton;

    protected JoystickDirection currentDirection = JoystickDirection.None;

    /// <summary>
    /// Handles the instrument delayed steering operations and hides the implementation details
    ///
    /// </summary>
    protected InstrumentOperation currentOperation;

    protected Boolean trackingModeActive;

    // the task name
    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get { return SCS900Strings.Task_Joystick; }
    }

    public JoystickTask(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args)
        : base(args)
    {
    }

    /// <summary>
    /// execute a joystick movement operation based on joystick UI controls
    /// </summary>
    /// <param name="direction">movement direction required</param>
    protected void ApplyJoystickTurn(JoystickDirection direction)
    {
        // Floor for both speeds, so a slider left at zero still moves the instrument. For example
        // a speed of 2 becomes 5.
        const int minimumValue = 5;
        // Fixed third value passed with every turn request.
        const int joystickZ = 50;

        int joystickX = 0; // movement in the azimuth (spin) direction
        int joystickY = 0; // movement in the zenith (tilt) direction

        // get the current joystick speed control value
        int joystickSpeed = joystickControl.HorizontalValue;

        //get the current joystick tilt control value
        int tiltSpeed = joystickControl.VerticalValue;

        if (joystickSpeed < minimumValue)
            joystickSpeed = minimumValue;
        if (tiltSpeed < minimumValue)
            tiltSpeed = minimumValue;

        // forget a finished operation; while one is still running only a stop request cancels it
        if (null != currentOperation)
        {
            if (currentOperation.IsFinished())
                currentOperation = null;
        }
        if (null != currentOperation)
        {
            if (!currentOperation.IsFinished())
            {
                // A new direction while a move runs is ignored; the running move keeps going until
                // it stops or a stop request comes in.
                if (direction != JoystickDirection.None)
                    return;

                currentOperation.Cancel();
                currentOperation.Dispose();
                currentOperation = null;
            }
        }

        // Only one axis is set per request; None leaves both at zero and sends a zero-speed turn.
        switch (direction)
        {
            case JoystickDirection.Left:
                joystickX = -joystickSpeed;
                break;

            case JoystickDirection.Right:
                joystickX = joystickSpeed;
                break;

            // up or down must be instrument inverted
            case JoystickDirection.Up:
                // Up gives a negative tilt value and Down a positive one, the reverse of the
                // screen direction.
                joystickY = -tiltSpeed;
                break;

            case JoystickDirection.Down:
                joystickY = tiltSpeed;
                break;
        }

        // set up the Instrument move
        currentOperation = TheInstruments.JoystickTurnAsync(joystickX, joystickY, joystickZ);

        // remember the last direction
        currentDirection = direction;
    }

    protected void RequestJoystickTurn(JoystickDirection direction)
    {
        ApplyJoystickTurn(direction);
    }

    /// <summary>
    /// method to release the joystick button and stop movement
    /// </summary>
    public void CancelJoystickOperation()
    {
        // Works on a local copy, so the field can be cleared at the end while this operation is
        // still cancelled and disposed.
        InstrumentOperation instOp = currentOperation;
        if (null != instOp)
        {
            // try to cancel it first as it will be faster
            {
                // Cancel is called before Dispose so the instrument stops moving first.
                instOp.Cancel();
            }
            {
                instOp.Dispose();
            }
            currentOperation = null;
        }
    }

    // callback for joystick value change - stores the new velocity
    public void SaveJoystickSpeeds()
    {
        // remember the joystick speed and tilt angle
        base.SetIntParamValue(Brimeto.SCS900.Framework.WorkflowArgs.JoystickArgs.LastJoystickHSpeed, joystickControl.HorizontalValue);
        // Both values are saved on any slider change, so the page reopens with the last speeds.
        base.SetIntParamValue(Brimeto.SCS900.Framework.WorkflowArgs.JoystickArgs.LastJoystickVSpeed, joystickControl.VerticalValue);
    }

    /// <summary>
    /// callback to handle keyboard keys that we want to react to hold down and hold up events
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnJoystickKeyDown(object sender, KeyEventArgs e)
    {
        // Arrow keys press the matching on-screen button, so key presses take the same path as
        // mouse presses. Other keys are left unhandled.
        switch (e.KeyCode)
        {
            case Keys.Left:
                e.Handled = true;
                joystickControl.PressButtonLeft();
                break;
            case Keys.Up:
                e.Handled = true;
                joystickControl.PressButtonUp();
                break;
            case Keys.Right:
                e.Handled = true;
                joystickControl.PressButtonRight();
                break;
            case Keys.Down:
                e.Handled = true;
                joystickControl.PressButtonDown();
                break;
        }
    }

    /// <summary>
    /// callback to handle releasing of keydown
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnJoystickKeyUp(object sender, KeyEventArgs e)
    {
        // Releasing any arrow key lifts all buttons, which ends the move through the button's
        // mouse-up handler.
        switch (e.KeyCode)
        {
            case Keys.Left:
            case Keys.Up:
            case Keys.Right:
            case Keys.Down:
                e.Handled = true;
                joystickControl.UpButtons();
                break;
        }
    }

    /// <summary>
    /// implement the joystick page and event callbacks
    /// </summary>
    /// <param name="panel">the panel object to put the page components onto</param>
    /// <param name="UIFactory">the factor to create the UI components from</param>
    /// <returns>true if all is well, false to fail</returns>
    protected override bool OnCreatePanel(Brimeto.SCS900.UI.IGCExpandablePanel panel, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
    {
        // The sliders start from the saved speeds so the user does not have to set them again each
        // visit.
        joystickControl = UIFactory.CreateJoystickControl();
        panel.AddControl(joystickControl);
        joystickControl.HorizontalValue = Brimeto.SCS900.Framework.WorkflowArgs.JoystickArgs.LastJoystickHSpeed.IntValue;
        joystickControl.VerticalValue = Brimeto.SCS900.Framework.WorkflowArgs.JoystickArgs.LastJoystickVSpeed.IntValue;

        // Each press starts a turn and each release stops it; the instrument moves only while a
        // button is held.
        joystickControl.LeftMouseDown += delegate() { RequestJoystickTurn(JoystickDirection.Left); };
        joystickControl.LeftMouseUp += delegate() { CancelJoystickOperation(); };
        joystickControl.RightMouseDown += delegate() { RequestJoystickTurn(JoystickDirection.Right); };
        joystickControl.RightMouseUp += delegate() { CancelJoystickOperation(); };

        joystickControl.UpMouseDown += delegate() { RequestJoystickTurn(JoystickDirection.Up); };
        joystickControl.UpMouseUp += delegate() { CancelJoystickOperation(); };
        joystickControl.DownMouseDown += delegate() { RequestJoystickTurn(JoystickDirection.Down); };
        joystickControl.DownMouseUp += delegate() { CancelJoystickOperation(); };

        joystickControl.VerticalValueChanged += () => SaveJoystickSpeeds();
        joystickControl.HorizontalValueChanged += () => SaveJoystickSpeeds();

        //handle key event so that we can use key strokes to move the joystick instead of the mouse
        panel.KeyDown += new KeyEventHandler(OnJoystickKeyDown);
        panel.KeyUp += new KeyEventHandler(OnJoystickKeyUp);

        // The search button runs the search command to the end before this handler returns.
        joystickControl.AddSearchButtonHandler(delegate(object sender, EventArgs e) 
        {
            SearchWindowCommand cmd = new SearchWindowCommand(this);
            RunCommandUntilFinish(cmd);
        });

        // Tracking mode is stopped while the joystick page is open and the state is remembered, so
        // leaving the page can turn it back on.
        EdmModes mode;
        TheInstruments.GetEdmMode(out mode);
        trackingModeActive = mode == EdmModes.Track;
        if (trackingModeActive)
            TheInstruments.StopTrackingMode();

        return true;
    }

    /// <summary>
    /// Performs clean up operations when navigating away from the workflow
    /// </summary>
    protected override void OnDestroyPanel()
    {
        // stop spinning
        InstrumentOperation instOp = currentOperation;
        // Stops any move still running so the instrument does not keep turning after the page
        // closes.
        if (null != instOp)
        {
            // try to cancel it first as it will be faster
            {
                instOp.Cancel();
            }
            {
                instOp.Dispose();
            }
            currentOperation = null;
        }
        base.OnDestroyPanel();
        // Tracking resumes only if it was active when the page opened.
        if (trackingModeActive)
          TheInstruments.ResumeTrackingMode();
    }

    /// <summary>
    /// Called to validate the data prior to executing the action
    /// </summary>
    /// <param name="errorMsg">None</param>
    /// <returns>True if successful, false if not successful</returns>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        // The page has no input to check, so validation always passes with no message.
        errorMsg = null;
        return true;
    }

    /// <summary>
    /// called to do the action
    /// </summary>
    /// <returns>True if successful, false if not successful</returns>
    protected override bool OnAction()
    {
        // There is nothing to save; moves are made directly while the buttons are held.
        return true;
    }
}
