/*
 * Lets the user pick a 3D point and measures a GPS datum shift against it. OnAction temporarily
 * forces a static time of 120 and horizontal and vertical precisions of 0.15, runs
 * MeasureDatumShift, then restores the saved values and resends the precisions to the receivers.
 * MeasureDatumShift runs three workflows in order: the measurement, the target logging and the
 * location selection. It then sets the selected point minus the measured position as the RTX datum
 * shift and writes that shift and its sigmas to the task log. A rejected accuracy check or a
 * failed target-logging workflow restarts the whole sequence by calling MeasureDatumShift again.
 */
#define TRACE


using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.ErrorProcessor;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.FeatureSet;

class MeasureDatumShiftTask : PointSelectionTask
{
    public MeasureDatumShiftTask(IWorkflowArgs e)
        : base(e)
    {
        isRemeasure = true;
        SetActionButtonText(SCS900Strings.Btn_Select);
    }

    /// <summary>
    /// Returns true only for GPS target data for which ConnectGPSArgs.IsGpsPositionOutOfAccuracy
    /// returns false on its horizontal and vertical RMS. Null data or any other device data returns
    /// false. MeasureDatumShift accepts a measurement only when this returns true.
    /// </summary>
    protected bool IsOutOfAccuracy(IDeviceData rawData)
    {
        if (rawData != null
            && rawData.GetDataType() == DeviceDataType.DEVICE_DATA_TYPE_TARGET_GPS)
        {
            GpsDeviceData gpsData = (GpsDeviceData)rawData;

            if(!ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), gpsData.GPSData.m_dHRms, gpsData.GPSData.m_dVRms))
                return true;
        }
        return false; 
    }

    protected override bool OnAction()
    {
        // With no receiver connected, the action reports success without measuring anything.
        if (!GPSInterface.TheReceivers.IsReceiverConnected())
            return true;

        IGCPoint startPointObject = selectedPoint2;
        if (startPointObject == null)
        {
            ShowErrorMessage(SCS900Strings.Err_NeedToSelectPoint);
            return false;
        }

        // The selected point must be 3D before any measurement starts.
        if (!((INLPointLocation)selectedPoint2).Location.Is3d())
        {
            ShowErrorMessage(SCS900Strings.Err_InvalidPointType);
            return false;
        }

        // The current values are saved here so they can be written back after the measurement has
        // overridden them.
        double cachedHorzPrecision = ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue;
        double cachedVertPrecision = ConnectGPSArgs.LastGpsVertPrecision.DoubleValue;

        //Save and Override cached GPS settings
        int timeout = ConnectGPSArgs.StaticModeTime.IntValue;

        WorkflowArgsQuickModifier m = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                                                     typeof(ConnectGPSArgs));

        m.SetIntValue(ConnectGPSArgs.StaticModeTime, 120);
        m.SetDoubleValue(ConnectGPSArgs.LastGpsHorzPrecision, 0.15);
        m.SetDoubleValue(ConnectGPSArgs.LastGpsVertPrecision, 0.15);

        // The overrides last only for this call; afterwards all three values are written back and
        // the precisions are sent to the supported receivers.
        bool measured = MeasureDatumShift();

        m.SetDoubleValue(ConnectGPSArgs.LastGpsHorzPrecision, cachedHorzPrecision);
        m.SetDoubleValue(ConnectGPSArgs.LastGpsVertPrecision, cachedVertPrecision);
        m.SetIntValue(ConnectGPSArgs.StaticModeTime, timeout);
        GpsPrecisonToleranceTask.SendPrecisionsToSupportedReceivers();

        return measured;

    }

    private bool MeasureDatumShift()
    {
        double v_StdE = 0.0;
        double v_StdN = 0.0;
        double v_StdU = 0.0;
        double lat, lon, height;
        // The measurement workflow is told to log deltas and is forced into static mode.
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_MEASURE_DATUMSHIFT);

        workflow.Args.SetData(ComputeDatumShiftArgs.LOG_DELTAS, true);
        workflow.Args.SetData(ComputeDatumShiftArgs.FORCE_STATIC, true);

        //Start a target or GPS measurement
        if (!ExecuteWorkflow(workflow))
        {
            return false;
        }

        IDeviceData rawPosition;
        GPSInterface.TheReceivers.GetLastRawPosition(out rawPosition);
        
        // When the check rejects the position, the user sees an error and the whole measurement
        // starts over.
        if (!IsOutOfAccuracy(rawPosition))
        {
            ShowErrorMessage(SCS900Strings.Err_UnableToMeasureDatumShift);
            return MeasureDatumShift();
        }

        // The selected point's name becomes the station name for the target-logging workflow, and
        // that workflow is allowed to be skipped.
        string stationName = (string)((IGCShapeObject)selectedPoint2)[PointAttributes.Name];
        

        workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_LOG_TARGET);
        workflow.Args.SetData(WOTargetInfoArgs.STATION_NAME, stationName);
        workflow.Args.SetData(WOTargetInfoArgs.ALLOW_SKIP, true);                

        if (!ExecuteWorkflow(workflow))
            return MeasureDatumShift();
        
        NLLocation measuredLoc = new NLLocation();
        // With a real receiver, the last static raw position is projected from latitude, longitude
        // and height to plane values. NLLocation takes the second output as x and the first as y.
        // If any projected value is missing, the method returns false. With fake GPS the last map
        // location is used instead, and the sigmas stay 0.
        if (!GPSInterface.TheReceivers.IsFakeGPS)
        {
            GPSInterface.TheReceivers.GetLastStaticRawPosition(out rawPosition);

            GpsDeviceData rawData = (GpsDeviceData)rawPosition;
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().GeodeticToPlaneCoordinate(rawData.GPSData.m_dLat,
                                                                                         rawData.GPSData.m_dLng,
                                                                                         rawData.GPSData.m_dHt, out lat, out lon, out height);

            if (lat == NLConstants.MissingValue || lon == NLConstants.MissingValue || height == NLConstants.MissingValue)
                return false;
          
            v_StdE = rawData.GPSData.m_fSigmaE;
            v_StdN = rawData.GPSData.m_fSigmaN;
            v_StdU = rawData.GPSData.m_fSigmaU;
            measuredLoc = new NLLocation(lon, lat, height);
        }
        else
            GPSInterface.TheReceivers.GetLastMapLocation(ref measuredLoc);
        
        // The selection workflow receives both locations; if it fails, the method returns without
        // setting a shift.
        IWorkflow newWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_LOCATION);
        newWorkflow.Args.SetData(ComputeDatumShiftArgs.SELECTED_LOC, ((INLPointLocation)selectedPoint2).Location);
        newWorkflow.Args.SetData(ComputeDatumShiftArgs.MEASURED_LOC, measuredLoc);

        if (!ExecuteWorkflow(newWorkflow))
        {
            return false;
        }
        
        // The shift is signed, selected minus measured on each axis. For example, selected (500.0,
        // 800.0, 12.0) and measured (499.7, 800.2, 11.9) give (0.3, -0.2, 0.1). A missing height
        // becomes 0, so only a plan shift is applied.
        NLLocation diff = ((INLPointLocation)selectedPoint2).Location - measuredLoc;
        
        if (NLConstants.IsMissingValue(diff.z))
            diff = new NLLocation(diff.x, diff.y, 0);         //do not have a height

        double v_eShift = diff.x;
        double v_nShift = diff.y;
        double v_uShift = diff.z;
        SCS900ShapeObjectDB.Instance.GetProjectionEngine().SetRtxDatumShift(v_eShift, v_nShift, v_uShift, v_StdE, v_StdN, v_StdU);

        // writing to DC logfile
        SCS900ShapeObjectDB.Instance.GetProjectionEngine().WriteRtxDatumShiftToDc();

        //log the deltas
        IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_MeasureDatumShift, LoggerFlags.LoggerFlagsLogWhenStarted);

        logSection.AddText(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(selectedPoint2.Name));

        // Logs the report group that the selection workflow left under RESULTS_GROUP.
        logSection.AddReportGroupItem((ReportGroupItem)newWorkflow.Args.GetData(ComputeDatumShiftArgs.RESULTS_GROUP));

        // The sigma rows follow the log section's coordinate order, and the vertical sigma is
        // always written last.
        if (logSection.CoordinateOrder == Brimeto.Notelib.Units.CoordinateOrders.NE)
        {
            logSection.AddSingleDistance(SCS900Strings.Lbl_SigmaN, v_StdN, true);
            logSection.AddSingleDistance(SCS900Strings.Lbl_SigmaE, v_StdE, true);
        }
        else
        {
            logSection.AddSingleDistance(SCS900Strings.Lbl_SigmaE, v_StdE, true);
            logSection.AddSingleDistance(SCS900Strings.Lbl_SigmaN, v_StdN, true);
        }
        logSection.AddSingleDistance(SCS900Strings.Lbl_SigmaU, v_StdU, false);

        logSection.Save();

        return true;        
    }
}
