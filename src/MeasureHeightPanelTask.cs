/*
 * Works out a height by taking an elevation from a connected GPS receiver, or from an instrument
 * shot when none is connected, and subtracting a ground elevation. The user types the ground
 * elevation or picks it from an existing point. OnValidateData parses the text box into
 * GroundElevationParam, and OnAction reads that parameter back to store the difference in
 * MeasuredPoleHeightParam.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Driver = Brimeto.SCS900.Driver;
using Framework = Brimeto.SCS900.Framework;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

internal class MeasureHeightPanelTask : WorkflowPanelTask
{
    private IGCEditableTextControl _asInputText;

    private IGCStaticTextControl _instructions;

    private IGCBitmapButtonControl _groundElevationBtn;

    public override NLSmartString TaskName => NLSmartString.Empty;

    public MeasureHeightPanelTask(IWorkflowArgs e) : base(e)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        _instructions = UIFactory.CreateStaticTextControl();
        _instructions.HasBorder = false;
        _instructions.IsMultiLine = true;
        _instructions.StaticText = SCS900Strings.Msg_MeasureHeightInstruction;
        panel.AddControl(_instructions);

        _asInputText = UIFactory.CreateEditableTextControl(true);
        _asInputText.LabelText = SCS900Strings.Lbl_GroundElevation;
        _asInputText.ValueWidthType = UIControlWidthType.Narrow;
        // The box starts with whatever ground elevation the workflow arguments already hold.
        _asInputText.ValueText = WorkflowArgs.MeasureHeightArgs.GroundElevationParam.ValueWithUnit;

        _groundElevationBtn = UIFactory.CreateBitmapButtonControl(UIBitmapButton.GPS, false);
        _asInputText.AddBitmapButton(_groundElevationBtn);
        // Picking a point only changes the box text; the parameter changes when OnValidateData
        // runs.
        _groundElevationBtn.Click += OnSelectPointClick;

        panel.AddControl(_asInputText);

        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        var formatter = Framework.Converter.Formatters.Instance.GetDoubleFormatter(Framework.Converter.DoubleFormatTypes.AntennaHeight);
        // The antenna-height formatter here matches the one the pick handler formats with, so a
        // picked value parses back the same way. The method always returns true.
        double groundElevation = formatter.FromString(_asInputText.ValueText.ToString());
        SetDoubleParamValue(WorkflowArgs.MeasureHeightArgs.GroundElevationParam, groundElevation);
        return true;
    }

    protected override bool OnAction()
    {
        double mph = NLConstants.MissingValue;
        if (GPSInterface.TheReceivers.IsReceiverConnected())
        {
            double elevGps;
            var loc = new NLLocation();
            // A failed location read returns false without showing a message, unlike the
            // invalid-location case below.
            if (!GPSInterface.TheReceivers.GetLastMapLocation(ref loc))
            {
                return false;
            }

            if (loc == null || !loc.IsValid())
            {
                ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                return false;
            }
            var walkingHeight = 0.0;

            // Uses the stored antenna height for the receiver's measure mode. Both driving modes
            // share one height, and any other mode leaves it at zero, so the raw location
            // elevation is used.
            var mode = GPSInterface.TheReceivers.currentMeasureMode();
            if (mode == Framework.Position.MEASUREMODE.STATIC)
            {
                walkingHeight = WorkflowArgs.ConnectGPSArgs.LastAntennaHeight.DoubleValue;
            }
            else if (mode == Framework.Position.MEASUREMODE.WALKING)
            {
                walkingHeight = WorkflowArgs.ConnectGPSArgs.LastWalkingAntennaHeight.DoubleValue;
            }
            else if (mode == Framework.Position.MEASUREMODE.DRIVING || mode == Framework.Position.MEASUREMODE.DRIVINGAUTONOMOUS)
            {
                walkingHeight = WorkflowArgs.ConnectGPSArgs.LastDrivingAntennaHeight.DoubleValue;
            }
            else if (mode == Framework.Position.MEASUREMODE.STATIC_GLONASS)
            {
                walkingHeight = WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;
            }
            // Example: a location z of 100.00 plus a 2.00 antenna height gives 102.00.
            elevGps = loc.z + walkingHeight;
            mph = elevGps;
        }
        else
        {
            // HR is saved and set to zero for the shot, then put back on each of the three paths
            // that leave this branch.
            var hr = Driver.Instrument.InstrumentsInterface.TheInstruments.HR;
            Driver.Instrument.InstrumentsInterface.TheInstruments.HR = 0.0;

            var wflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Measure);
            // The measure workflow is told to skip start/stop and non-live data; the shot is read
            // back from LastTSShot afterwards.
            wflow.Args.SetData(WorkflowArgs.MeasureArgs.PerformStartStop, false);
            wflow.Args.SetData(WorkflowArgs.MeasureArgs.IsLiveData, false);

            if (!this.ExecuteWorkflow(wflow))
            {
                Driver.Instrument.InstrumentsInterface.TheInstruments.HR = hr;
                return false;
            }

            var p = (Framework.Position.TSShotData)wflow.Args.GetData(WorkflowArgs.MeasureArgs.LastTSShot);
            // HdVd is computed on the shot before it is converted to a station location, whose z
            // becomes the measured elevation.
            Driver.Instrument.InstrumentsInterface.TheInstruments.ComputeHdVd(ref p);
            NLLocation tsLoc;
            if (!Driver.Instrument.InstrumentsInterface.TheInstruments.ShotToStationLocation(p, out tsLoc))
            {
                Driver.Instrument.InstrumentsInterface.TheInstruments.HR = hr;
                ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                return false;
            }

            Driver.Instrument.InstrumentsInterface.TheInstruments.HR = hr;
            mph = tsLoc.z;
        }

        var groundE = WorkflowArgs.MeasureHeightArgs.GroundElevationParam.DoubleValue;
        // Example: 102.00 measured minus 100.00 ground stores 2.00; the ground value comes from
        // the parameter, not the box.
        var height = mph - groundE;

        SetDoubleParamValue(WorkflowArgs.MeasureHeightArgs.MeasuredPoleHeightParam, height);
        return true;
    }

    protected void OnSelectPointClick(object sender, System.EventArgs e)
    {
        // Point measuring is turned off in the selection workflow, and nothing changes if
        // ExecuteWorkflow returns false.
        var wflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SelectObjects);
        wflow.Args.SetData(WorkflowArgs.SelectObjectsWorkflowArgs.MultiSelectModes, 384u);
        wflow.Args.SetData(WorkflowArgs.SelectObjectsWorkflowArgs.ReturnSelectedObjects, null);

        var wargs = (WorkflowArgs.SelectObjectsWorkflowArgs)wflow.Args;
        wargs.AllowPointMeasuring = false;

        if (!ExecuteWorkflow(wflow))
        {
            return;
        }

        // The result is cast to IGCPoint, and its z is formatted into the box before the panel is
        // redrawn.
        var pt = (IGCPoint)wflow.Args.GetData(WorkflowArgs.SelectObjectsWorkflowArgs.ReturnSelectedObjects);
        var formatter = Framework.Converter.Formatters.Instance.GetDoubleFormatter(Framework.Converter.DoubleFormatTypes.AntennaHeight);
        _asInputText.ValueText = formatter.ToString(pt.Location.z);

        RefreshPanelDisplay();
    }
}
