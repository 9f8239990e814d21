/*
 * Runs a timed static GNSS measurement on one panel and shows the elapsed time against the
 * configured duration, the expected precision limits and the receiver's current precisions.
 * OnCreatePanel builds the controls, subscribes OnNewStatusData to receiver status updates, starts
 * the static measurement and records the start tick. OnDestroyPanel stops the measurement,
 * unsubscribes and turns dithering back on. Each status update refreshes the display and, once the
 * configured time has passed, either posts OK when both precisions are within limits or reveals
 * the OK button. OnAction records the measurement and, in datum-shift mode, also checks the
 * satellite count and accuracy.
 */
using System.Runtime;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.GPS.GpsAPIWrapper;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

class StaticMeasurementTask : WorkflowPanelTask
{
    IGCStaticTextControl timeMeasuredLabel;
    IGCStaticTextControl timeMeasuredValue;
    IGCStaticTextControl currentPrecisionsLabel;
    IGCStaticTextControl currentHorzPrecision;
    IGCStaticTextControl currentVertPrecision;
    IGCStaticTextControl expectedPrecisionsLabel;
    IGCStaticTextControl expectedHorzPrecision;
    IGCStaticTextControl expectedVertPrecision;
    /// <summary>
    /// Tick value captured right after the receiver starts measuring; elapsed seconds are computed
    /// from it on every status update.
    /// </summary>
    uint startTickCount;
    /// <summary>
    /// Toggled on every update while a precision limit is exceeded, so the current precision text
    /// alternates between red and black.
    /// </summary>
    bool flashPrecisionWarning;
    bool precisionExceeded;
    /// <summary>
    /// Set from the workflow argument in OnCreatePanel; when true, OnAction also validates the
    /// stored raw position before accepting.
    /// </summary>
    bool measureForDatumShift;
    IGCTiltBubbleControl tiltBubbleControl;
    GnssTiltUIPassthrough tiltPassthrough;
    uint lastStatusTick;
    /// <summary>
    /// While set, status updates stop advancing the time display and skip the completion checks.
    /// </summary>
    bool measurementStopped;
    public override NLSmartString TaskName => SCS900Strings.Task_StaticMeasurement;
    
    public StaticMeasurementTask(IWorkflowArgs args) : base(args)
    {
        measurementStopped = false;
        startTickCount = 0u;
        lastStatusTick = 0u;
        // The OK button stays hidden until the measurement time has elapsed without both
        // precisions meeting their limits.
        ShowOkButton(false);
    }

    public void OnNewStatusData(object sender, StatusUpdateEventArg e)
    {
        // A limit counts as exceeded if either the horizontal or the vertical RMS is above its
        // configured value. The comparison uses the raw RMS values even when the data is flagged
        // invalid.
        if (e.Data.m_dHRms > ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue
            || e.Data.m_dVRms > ConnectGPSArgs.LastGpsVertPrecision.DoubleValue)
        {
            precisionExceeded = true;
            flashPrecisionWarning = !flashPrecisionWarning;
        }
        else
        {
            flashPrecisionWarning = false;
        }
        NLSmartString horzText = SCS900Strings.Value_N_A;
        NLSmartString vertText = SCS900Strings.Value_N_A;
        // Milliseconds are divided by 1000 with integer division, so 2999 ms reads as 2 s.
        uint elapsedSeconds = (NLHelpers.SafeGetTickCount() - startTickCount) / 1000U;
        // Invalid data leaves both readouts showing not-available.
        if (e.Data.m_bValidData)
        {
            horzText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Position).ToString(e.Data.m_dHRms, false, true);
            vertText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(e.Data.m_dVRms, false, true);
        }
        currentHorzPrecision.StaticText = (NLSmartString) SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzSmallAbbr, horzText);
        currentVertPrecision.StaticText = (NLSmartString) SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertSmallAbbr, vertText);
        if (!measurementStopped)
            timeMeasuredValue.StaticText = (NLSmartString) SCS900Strings.Value_StaticMeasurementTimeFormat((NLSmartString) NLSmartString.From(elapsedSeconds), (NLSmartString) NLSmartString.From(ConnectGPSArgs.StaticModeTime.IntValue), SCS900Strings.Unit_Seconds_SmallAbbr);
        if (flashPrecisionWarning)
        {
            currentHorzPrecision.TextColor = System.Drawing.Color.Red;
            currentVertPrecision.TextColor = System.Drawing.Color.Red;
        }
        else
        {
            currentHorzPrecision.TextColor = System.Drawing.Color.Black;
            currentVertPrecision.TextColor = System.Drawing.Color.Black;
        }
        // From 10 seconds on, dithering is turned off on every update; OnDestroyPanel turns it
        // back on.
        if (elapsedSeconds >= 10U)
            GPSInterface.TheReceivers.SetDitherForSPS985L(false);
        // Completion is checked only once the elapsed time exceeds the configured time. With 30 s
        // configured, an update at 30 s returns here and one at 31 s goes on.
        if ((long) elapsedSeconds <= (long) ConnectGPSArgs.StaticModeTime.IntValue)
            return;
        if (measurementStopped)
            return;
        // If both precisions are within their limits, the task is accepted automatically.
        // Otherwise the OK button is shown so the user can accept the result manually.
        if (e.Data.m_dHRms <= ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue
            && e.Data.m_dVRms <= ConnectGPSArgs.LastGpsVertPrecision.DoubleValue)
        {
            PostOKEvent();
            return;
        }
        ShowOkButton(true);
        RefreshPanelDisplay();
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // The argument is read as a bool and cleared below, so datum-shift mode applies only to
        // this one panel creation. In that mode the Cancel button is labelled Back.
        measureForDatumShift = (bool) this.Args.GetData("StaticModeStartTime");
        if (measureForDatumShift)
        {
            SetCancelButtonText(SCS900Strings.Btn_Back);
            this.Args.SetData("StaticModeStartTime", (object) false);
        }

        timeMeasuredLabel = UIFactory.CreateStaticTextControl();
        timeMeasuredLabel.HasBorder = false;
        timeMeasuredLabel.IsMultiLine = true;
        timeMeasuredLabel.StaticTextLabel = SCS900Strings.Lbl_TimeMeasured;
        ((IGCUIControl) timeMeasuredLabel).AutoWidth = 50;
        panel.AddControl((IGCUIControl) timeMeasuredLabel);

        timeMeasuredValue = UIFactory.CreateStaticTextControl();
        timeMeasuredValue.HasBorder = false;
        timeMeasuredValue.StaticText = (NLSmartString) NLConstants.NL_MISSING_SMARTSTRING;
        ((IGCUIControl) timeMeasuredValue).AutoWidth = 50;
        panel.AddControl((IGCUIControl) timeMeasuredValue);

        expectedPrecisionsLabel = UIFactory.CreateStaticTextControl();
        expectedPrecisionsLabel.HasBorder = false;
        expectedPrecisionsLabel.StaticTextLabel = SCS900Strings.Lbl_ExpectedPrecisions;
        panel.AddControl((IGCUIControl) expectedPrecisionsLabel);

        expectedHorzPrecision = UIFactory.CreateStaticTextControl();
        expectedHorzPrecision.HasBorder = false;
        ((IGCUIControl) expectedHorzPrecision).AutoWidth = 50;
        expectedHorzPrecision.StaticText = (NLSmartString) SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzSmallAbbr, ((Param) ConnectGPSArgs.LastGpsHorzPrecision).Value);
        panel.AddControl((IGCUIControl) expectedHorzPrecision);

        expectedVertPrecision = UIFactory.CreateStaticTextControl();
        expectedVertPrecision.HasBorder = false;
        ((IGCUIControl) expectedVertPrecision).AutoWidth = 50;
        expectedVertPrecision.StaticText = (NLSmartString) SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertSmallAbbr, ((Param) ConnectGPSArgs.LastGpsVertPrecision).Value);
        panel.AddControl((IGCUIControl) expectedVertPrecision);

        currentPrecisionsLabel = UIFactory.CreateStaticTextControl();
        currentPrecisionsLabel.HasBorder = false;
        ((IGCUIControl) currentPrecisionsLabel).AutoWidth = 100;
        currentPrecisionsLabel.StaticTextLabel = SCS900Strings.Lbl_CurrentPrecisions;
        panel.AddControl((IGCUIControl) currentPrecisionsLabel);

        currentHorzPrecision = UIFactory.CreateStaticTextControl();
        currentHorzPrecision.HasBorder = false;
        ((IGCUIControl) currentHorzPrecision).AutoWidth = 50;
        currentHorzPrecision.StaticText = (NLSmartString) SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzSmallAbbr, (NLSmartString) NLConstants.NL_MISSING_SMARTSTRING);
        panel.AddControl((IGCUIControl) currentHorzPrecision);

        currentVertPrecision = UIFactory.CreateStaticTextControl();
        currentVertPrecision.HasBorder = false;
        ((IGCUIControl) currentVertPrecision).AutoWidth = 50;
        currentVertPrecision.StaticText = (NLSmartString) SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertSmallAbbr, (NLSmartString) NLConstants.NL_MISSING_SMARTSTRING);
        panel.AddControl((IGCUIControl) currentVertPrecision);

        // OnDestroyPanel removes this handler by building an equal delegate for the same method.
        GPSInterface.TheReceivers.NewStatusData += new GPSInterface.NewStatusDataDelegate(this.OnNewStatusData);
        // The value stored under this key is used as the file name, the station name and the
        // station code of the static record.
        string stationName = (string) this.Args.GetData("DataLoggingEnabled");
        RTK_STATICRECORDINFO recordInfo = new RTK_STATICRECORDINFO();
        recordInfo.iRecordInterval = ConnectGPSArgs.RecordingInterval.IntValue;
        recordInfo.sFileName = stationName;
        recordInfo.sStationName = stationName;
        recordInfo.sStationCode = stationName;
        // Whether data is logged follows the connection setting; EndStaticMeasurement in
        // OnDestroyPanel receives the same flag.
        GPSInterface.TheReceivers.StartStaticMeasurement(ConnectGPSArgs.DataLoggingEnabled.BoolValue, recordInfo);
        startTickCount = NLHelpers.SafeGetTickCount();

        // The tilt bubble appears only if the receiver supports it and the map option enables it.
        // In that case tiltPassthrough is non-null and is disposed in OnDestroyPanel.
        if (GPSInterface.TheReceivers.DoesReceiverSupportElectronicBubble() && MapOptionArgs.ShowEbubble.BoolValue)
        {
            tiltBubbleControl = UIFactory.CreateTiltEbubbleControl();
            panel.AddControl((IGCUIControl) tiltBubbleControl);
            tiltPassthrough = new GnssTiltUIPassthrough(GPSInterface.TheReceivers.TiltState, tiltBubbleControl.TiltBubbleDrawer);
        }
        return true;
    }

    protected override void OnDestroyPanel()
    {
        if (tiltPassthrough != null)
        {
            tiltPassthrough.Dispose();
            tiltPassthrough = null;
        }
        GPSInterface.TheReceivers.EndStaticMeasurement(ConnectGPSArgs.DataLoggingEnabled.BoolValue);
        GPSInterface.TheReceivers.NewStatusData -= new GPSInterface.NewStatusDataDelegate(this.OnNewStatusData);
        GPSInterface.TheReceivers.SetDitherForSPS985L(true);
        base.OnDestroyPanel();
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        return true;
    }

    protected override bool OnAction()
    {
        // The measurement is recorded in every case; the checks below run only in datum-shift
        // mode.
        GPSInterface.TheReceivers.RecordStaticMeasurement();
        if (!measureForDatumShift)
            return true;
        IDeviceData deviceData;
        GPSInterface.TheReceivers.GetLastStaticRawPosition(out deviceData);
        GpsDeviceData gpsData = (GpsDeviceData) deviceData;
        // If the stored raw position used fewer than four satellites, an error message is shown
        // and the method returns false.
        if (gpsData.GPSData.m_iNumSatsUsedInPos < 4)
        {
            ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
            return false;
        }
        // The accuracy check also takes into account whether the receiver is sending NMEA,
        // alongside both RMS values of the stored position.
        if (ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), gpsData.GPSData.m_dHRms, gpsData.GPSData.m_dVRms))
        {
            ShowErrorMessage(SCS900Strings.Err_CannotMeasureDatumShift);
            return false;
        }
        return true;
    }
}
