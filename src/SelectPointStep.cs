/*
 * Lets the user pick a control point and then measures over it to compare the point's stored
 * coordinates against a fresh GPS position. OnInit reads a FromMenu flag from the workflow args,
 * and that flag sets the prompt, the cancel button text, which comparison workflow runs and how
 * the result is logged. OnAction runs child workflows in a fixed order: receiver configuration
 * with SetAsBase over the chosen point, data collection, then the coordinate comparison. Between
 * them it checks satellites, accuracy and tilt, and it projects and shifts the measured position.
 * Static-mode settings are logged on the first successful configuration and again whenever they
 * change.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;

internal class SelectPointStep : PointSelectionTask
{
    /// <summary>
    /// Filled in by OnInit from the FromMenu argument, with a missing argument read as false.
    /// </summary>
    private bool m_bFromMenu = false;
    /// <summary>
    /// Starts true so that the first pass through OnAction logs the static-mode settings. It is
    /// cleared after logging, so later passes on this instance log them only when a setting
    /// changed.
    /// </summary>
    private bool m_bLogLater = true;

    public SelectPointStep(IWorkflowArgs args)
        : base(args)
    {
        isRemeasure = true;
        SetActionButtonText(SCS900Strings.Btn_Select);
    }

    protected override NLSmartString GetTapPointPrompt()
    {
        // The menu path shows its own system-check-point prompt, and every other path keeps the
        // base class prompt.
        if (m_bFromMenu)
            return SCS900Strings.Lbl_SelectSystemCheckPoint;
        else
            return base.GetTapPointPrompt();
    }

    protected override void OnInit()
    {
        base.OnInit();
        object oFromMenu = Args.GetData(ArgDictionary.FromMenu);
        // A null argument counts as false. A non-null value that is not a bool makes the cast
        // throw.
        m_bFromMenu = oFromMenu != null ? (bool)oFromMenu : false;

        // The cancel button reads Back only off the menu path. The ContinueLive branch of OnAction
        // sets the same text later on the menu path.
        if (!m_bFromMenu)
            SetCancelButtonText(SCS900Strings.Btn_Back);
    }

    /// <summary>
    /// Clears the chosen point, the name field and the status prompt, then redraws the plan
    /// objects. OnAction calls this before the returns that leave the step open for another pick.
    /// </summary>
    protected void ResetPointSelection()
    {
        selectedPoint2 = null;
        pointNameText.ValueText = NLSmartString.Empty;
        // statusText may be null, so the prompt is refreshed only when that control exists.
        if (statusText != null)
            statusText.StaticText = GetTapPointPrompt();

        UpdatePlanObjects();
    }

    protected override bool OnAction()
    {
        if (selectedPoint2 == null)
        {
            // An empty name field means nothing was chosen. A typed name with no resolved point
            // gets a message that quotes the name back to the user.
            if (pointNameText.ValueText.IsEmpty())
            {
                ShowErrorMessage(SCS900Strings.Err_NeedToSelectPoint);
            }
            else
            {
                ShowErrorMessage(SCS900Strings.Err_PointNotSelectableFormat(pointNameText.ValueText));
            }
            return false;
        }
        // With no receiver connected the method returns true at once, without running any workflow
        // or writing any log.
        if (GPSInterface.TheReceivers.IsReceiverConnected() == false)
        {
            return true;
        }
        if (m_bFromMenu)
        {
            if (selectedPoint2 != null)
            {
                // Picking the bench point itself raises a warning. Answering Yes clears the
                // selection and returns false, and answering No carries on with the measurement.
                if (selectedPoint2.Name == BenchMyRoverArgs.BenchPointName.StringValue)
                {
                    if (ShowMessageBox(SCS900Strings.Txt_BenchRoverPointWarning, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                    {
                        ResetPointSelection();
                        return false;
                    }
                }
            }
        }
        String sPointName = null;
        sPointName = (String)selectedPoint2[PointAttributes.Name];
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPSConfigureZeroBaseReceiver);

        // The static-mode time and both precision values are captured before the configuration
        // workflow runs, so changes made inside it can be detected afterwards.
        double horzPrecisionPrev = ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue;
        int staticSecond = ConnectGPSArgs.StaticModeTime.IntValue;
        double vertPrecisionPrev = ConnectGPSArgs.LastGpsVertPrecision.DoubleValue;

        workflow.Args.SetData(ArgDictionary.SetAsBase, true);
        workflow.Args.SetData(ArgDictionary.OpenSessionPointName, sPointName);
        if (!ExecuteWorkflow(workflow))
        {
            return false;
        }

        bool staticSettingChanged = false;
        // The comparison is exact. For example, a static time moving from 10 to 15, or any change
        // in a tolerance, sets the flag even after the first log has been written.
        if (staticSecond != ConnectGPSArgs.StaticModeTime.IntValue || horzPrecisionPrev != ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue || vertPrecisionPrev != ConnectGPSArgs.LastGpsVertPrecision.DoubleValue)
        {
            staticSettingChanged = true;
        }
        if (m_bLogLater || staticSettingChanged)
        {
            IGCTaskSection logStaticModeSettings = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_StaticModeSettings, LoggerFlags.LogToTaskFile | LoggerFlags.DoAutoFile);

            ReportGroupItem group = new ReportGroupItem(0, null, null);
            group.AddItem(SCS900Strings.Lbl_MinMeasuringTime, ConnectGPSArgs.StaticModeTime.Value);
            group.AddItem(SCS900Strings.Lbl_HorizontalTolerance, ConnectGPSArgs.LastGpsHorzPrecision.ValueWithUnit);
            group.AddItem(SCS900Strings.Lbl_VerticalTolerance, ConnectGPSArgs.LastGpsVertPrecision.ValueWithUnit);
            group.AddItem(SCS900Strings.Lbl_Measuring, GPSInterface.TheReceivers.GetMeasureMethodName(ConnectGPSArgs.LastStaticAntMethod.IntValue));
            // Only one antenna height is logged: the slope height when the slope flag is set,
            // otherwise the vertical height.
            if (ConnectGPSArgs.LastStaticIsSlopeHt.BoolValue)
            {
                group.AddItem(SCS900Strings.Lbl_AntennaSlopeHeight, ConnectGPSArgs.LastStaticSlopeHeight.ValueWithUnit);
            }
            else
            {
                group.AddItem(SCS900Strings.Lbl_AntennaVerticalHeight, ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit);
            }
            // The quick-release line is added only when the current receiver passes
            // IsCurrentReceiverRocky.
            if (GPSInterface.TheReceivers.IsCurrentReceiverRocky())
                group.AddItem(SCS900Strings.Lbl_UsingQuickRelease, ConnectGPSArgs.LastUseQuickRelease.BoolValue == true ? SCS900Strings.Value_Yes : SCS900Strings.Value_No);

            logStaticModeSettings.AddReportGroupItem(group);
            logStaticModeSettings.Save();
            m_bLogLater = false;
        }

        IDeviceData pos;
        // The last raw position is checked before data collection. Fewer than 4 satellites in the
        // solution aborts the action. A position that is not GPS data skips this check.
        GPSInterface.TheReceivers.GetLastRawPosition(out pos);
        if (pos.GetDataType() == DeviceDataType.GpsDeviceData)
        {
            GpsDeviceData gpsPos = (GpsDeviceData)pos;
            if (gpsPos.GPSData.m_iNumSatsUsedInPos < 4)
            {
                uiFactory.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                return false;
            }
        }

        IWorkflow workflow2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPSReceiveData);
        // The data-collection workflow gets the data-logging point name from ConnectGPSArgs, not
        // the selected point's name.
        workflow2.Args.SetData(ArgDictionary.OpenSessionPointName, ConnectGPSArgs.DataLoggingPointName.StringValue);
        if (!ExecuteWorkflow(workflow2))
        {
            return false;
        }

        NLLocation rovLoc = new NLLocation();

        // With simulated GPS the last map location is used as-is, and the satellite, accuracy,
        // tilt, projection and shift steps below are all skipped.
        if (GPSInterface.TheReceivers.IsFakeGPS)
        {
            GPSInterface.TheReceivers.GetLastMapLocation(ref rovLoc);
        }
        else
        {
            // If the static position is not GPS data, rovLoc stays the default NLLocation built
            // above and is still passed to the comparison workflow.
            GPSInterface.TheReceivers.GetLastStaticRawPosition(out pos);
            if (pos.GetDataType() == DeviceDataType.GpsDeviceData)
            {
                GpsDeviceData gpsPos = (GpsDeviceData)pos;
                if (gpsPos.GPSData.m_iNumSatsUsedInPos < 4)
                {
                    uiFactory.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                    return false;
                }
                // A position outside the accuracy limits is shown with both RMS values, and the
                // user may accept it with Yes.
                if (ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), gpsPos.GPSData.m_dHRms, gpsPos.GPSData.m_dVRms))
                {
                    NLSmartString msg = SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ComputedPositionAccuracy).ToString(gpsPos.GPSData.m_dHRms),
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ComputedPositionAccuracyVert).ToString(gpsPos.GPSData.m_dVRms));
                    if (uiFactory.ShowMessageBox(msg, MessageBoxType.YesNo) == MessageBoxResultType.No)
                    {
                        return false;
                    }
                }
                if (GPSInterface.TheReceivers.IsTiltValueInTolerance() == false)
                {
                    if (uiFactory.ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.YesNo) == MessageBoxResultType.No)
                        return false;
                }
                double pNorthing = 0;
                double pEasting = 0;
                double pHeight = 0;

                // Converts latitude, longitude and height to northing, easting and height through
                // the project's projection engine.
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().GeodeticToPlaneCoordinate(gpsPos.GPSData.m_dLat, gpsPos.GPSData.m_dLng, gpsPos.GPSData.m_dHt, out pNorthing, out pEasting, out pHeight);

                // If any one of the three components comes back as the missing-value marker, the
                // action aborts.
                if (pNorthing == NLConstants.MissingValue || pEasting == NLConstants.MissingValue || pHeight == NLConstants.MissingValue)
                    return false;

                rtkSolutionType solutionType = gpsPos.GPSData.SolutionType;
                // This branch is taken when the RTX option is installed or the solution itself is
                // RTX. In that case the base-anywhere deltas below are never applied, even when no
                // valid datum shift exists.
                if ((GCDocumentManager.Instance.Application.IsOptionInstalled(ConstDefines.cRTXOption)) || (solutionType == rtkSolutionType.rtkSolnTypeRTX))
                {
                    if (SCS900ShapeObjectDB.Instance.GetProjectionEngine() != null && SCS900ShapeObjectDB.Instance.GetProjectionEngine().RtxDatumShiftIsValid)
                    {
                        double sDX_meter = 0;
                        double sDY_meter = 0;
                        double sDZ_meter = 0;
                        double sRX_ppb = 0;
                        double sRY_ppb = 0;
                        double sRZ_ppb = 0;
                        SCS900ShapeObjectDB.Instance.GetProjectionEngine().GetRtxDatumShift(out sDX_meter, out sDY_meter, out sDZ_meter, out sRX_ppb, out sRY_ppb, out sRZ_ppb);
                        // The shift maps DY to northing, DX to easting and DZ to height.
                        pNorthing += sDY_meter;
                        pEasting += sDX_meter;
                        pHeight += sDZ_meter;
                    }
                }
                else if (GPSInterface.TheReceivers.UsingBaseAnywhere == true && BenchMyRoverArgs.HasValidDeltas() == true)
                {
                    // Stored bench deltas are added component by component. For example, a
                    // measured easting of 1000.000 with DeltaEasting 0.250 becomes 1000.250.
                    pEasting += BenchMyRoverArgs.DeltaEasting.DoubleValue;
                    pNorthing += BenchMyRoverArgs.DeltaNorthing.DoubleValue;
                    pHeight += BenchMyRoverArgs.DeltaElevation.DoubleValue;
                }

                // The constructor takes easting first, then northing, then height.
                rovLoc = new NLLocation(pEasting, pNorthing, pHeight);
            }
        }
        IWorkflow workflow3;
        if (m_bFromMenu)
        {
            workflow3 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.JxlModifyControlPointCoords);
        }
        else
        {
            workflow3 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ControlPointCoordModify);
        }

        // The comparison gets the stored location of the chosen point as the base and the measured
        // position as where it moved to.
        workflow3.Args.SetData(ArgDictionary.BaseLocation, selectedPoint2.Location);
        workflow3.Args.SetData(ArgDictionary.MovedTo, rovLoc);

        if (!ExecuteWorkflow(workflow3))
        {
            return false;
        }

        if (m_bFromMenu)
        {
            // ControlPointArgs.OutOfToleranceOption is read after the comparison workflow returns.
            // FixTheDeltaNow clears the selection and keeps the step open.
            if (ControlPointArgs.OutOfToleranceOption.IntValue == (int)DlgBenchMyRoverOutOfTolerance.FixTheDeltaNow)
            {
                ResetPointSelection();
                return false;
            }
            else if (ControlPointArgs.OutOfToleranceOption.IntValue == (int)DlgBenchMyRoverOutOfTolerance.ContinueLive)
            {
                ResetPointSelection();

                // ContinueLive reuses workflow3 for the auto-connect workflow. On success the
                // cancel button becomes Back and the step stays open. On failure a cancel event is
                // sent and the method returns true.
                workflow3 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPSDataControlAutoConnect);
                if (ExecuteWorkflow(workflow3))
                {
                    SetCancelButtonText(SCS900Strings.Btn_Back);
                    RefreshPanelButtons();
                    return false;
                }
                else
                {
                    SendCancelEvent();
                    return true;
                }
            }
            else
            {
                // Any other option logs the bench deltas currently stored in BenchMyRoverArgs
                // together with the comparison result.
                double dX = BenchMyRoverArgs.DeltaEasting.DoubleValue;
                double dY = BenchMyRoverArgs.DeltaNorthing.DoubleValue;
                double dZ = BenchMyRoverArgs.DeltaElevation.DoubleValue;
                ReportGroupItem group = new ReportGroupItem(0, null, null);
                // When CoordinateOrder is 1, delta northing is listed before delta easting. Any
                // other value lists easting first.
                if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
                {
                    group.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.AbbrevRectNorthing).ToString(dY, false, true));
                    group.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.AbbrevRectEasting).ToString(dX, false, true));
                }
                else
                {
                    group.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.AbbrevRectEasting).ToString(dX, false, true));
                    group.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.AbbrevRectNorthing).ToString(dY, false, true));
                }
                group.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LocationZ).ToString(dZ, false, true));

                IGCTaskSection logDeltas = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_BenchMyRover, LoggerFlags.LogToTaskFile | LoggerFlags.DoAutoFile);
                logDeltas.AddText(SCS900Strings.Lbl_BenchPointName, BenchMyRoverArgs.BenchPointName.Value);
                logDeltas.AddReportGroupItem(group);
                logDeltas.AddText(SCS900Strings.Lbl_SystemCheckPointName, NLSmartString.FromFixedText(sPointName));
                logDeltas.AddNEZ(SCS900Strings.Log_Measured, rovLoc);
                // The comparison workflow leaves its own report group in its args under LogResult,
                // and that group is inserted here.
                logDeltas.AddReportGroupItem((ReportGroupItem)workflow3.Args.GetData(ArgDictionary.LogResult));
                logDeltas.AddText(SCS900Strings.Lbl_BaseName, ConnectGPSArgs.ReceivedBaseName.Value);
                logDeltas.AddText(SCS900Strings.Log_BaseLatitude, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Latitude).ToString(ConnectGPSArgs.ReceivedBaseLatitude.DoubleValue, false, true));
                logDeltas.AddText(SCS900Strings.Log_BaseLongitude, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Longitude).ToString(ConnectGPSArgs.ReceivedBaseLongitude.DoubleValue, false, true));
                logDeltas.AddText(SCS900Strings.Log_BaseHeight, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ComputedPositionAccuracyVert).ToString(ConnectGPSArgs.ReceivedBaseHeight.DoubleValue, false, true));
                logDeltas.Save();
            }
        }
        else
        {
            // Off the menu path the result is logged as a system check: point name, measured
            // position, comparison result and base details.
            IGCTaskSection logResult = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_SystemCheck, LoggerFlags.LogToTaskFile | LoggerFlags.DoAutoFile);
            logResult.AddText(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(sPointName));
            logResult.AddNEZ(SCS900Strings.Log_Measured, rovLoc);
            logResult.AddReportGroupItem((ReportGroupItem)workflow3.Args.GetData(ArgDictionary.LogResult));
            logResult.AddText(SCS900Strings.Lbl_BaseName, ConnectGPSArgs.ReceivedBaseName.Value);
            logResult.AddText(SCS900Strings.Log_BaseLatitude, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Latitude).ToString(ConnectGPSArgs.ReceivedBaseLatitude.DoubleValue, false, true));
            logResult.AddText(SCS900Strings.Log_BaseLongitude, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Longitude).ToString(ConnectGPSArgs.ReceivedBaseLongitude.DoubleValue, false, true));
            logResult.AddText(SCS900Strings.Log_BaseHeight, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ComputedPositionAccuracyVert).ToString(ConnectGPSArgs.ReceivedBaseHeight.DoubleValue, false, true));
            logResult.Save();
            // When CheckAnotherPt is set the method returns false instead of true.
            if (ControlPointArgs.CheckAnotherPt.BoolValue)
            {
                return false;
            }
        }
        return true;
    }
}
