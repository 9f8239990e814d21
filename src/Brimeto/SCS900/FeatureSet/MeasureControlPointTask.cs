/*
 * Collects a point name and code in a panel, then measures a control point with a GPS receiver
 * held in static mode. OnCreatePanel builds the two text fields. OnValidateData checks the name
 * and copies both fields into pointName and pointCode, which OnAction reads. OnAction runs a
 * static-mode configuration workflow, may log its settings, checks satellite count, runs the
 * measurement workflow and reads the static position. It then either stores the position as a
 * control point with attributes and a report, or hands raw latitude, longitude and height back
 * through move-base parameters. Both paths end by saving the name and code as the last ones used.
 */
using System.Data;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.UI; 
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    class MeasureControlPointTask : WorkflowPanelTask
    {
        private IGCEditableTextControl pointNameControl;
        private IGCEditableTextControl pointCodeControl;

        /// <summary>
        /// Set only by OnValidateData after every check passes, then used by OnAction for the
        /// static-mode workflow, the stored point, the report and the last-used name.
        /// </summary>
        private string pointName; 
        private string pointCode; 

        public override NLSmartString TaskName
        {
            get 
            { 
                return SCS900Strings.Task_MeasureControlPt;
            }
        }

        public MeasureControlPointTask(IWorkflowArgs e) : base(e)
        {
            SetActionButtonText(SCS900Strings.Btn_Measure);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The connection-mode value must be a boxed bool for this cast. When true, both fields
            // start empty and OnAction returns the raw position instead of storing a point.
            bool useBluetoothGPS = (bool)Args.GetData(WorkflowArgs.WorkflowArgs.ConnectionMode);

            pointNameControl = UIFactory.CreateEditableTextControl();
            // Caps the typed point name at 15 characters.
            pointNameControl.MaxLength = 15;
            pointNameControl.LabelText = SCS900Strings.Lbl_PointName;
            pointNameControl.ValueWidthType = UIControlWidthType.Long;
            if (!useBluetoothGPS)
            {
                // The shape database derives the suggestion from the last control point name saved
                // at the end of OnAction.
                pointNameControl.ValueText = Brimeto.Notelib.NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(
                    WorkflowArgs.ControlPointArgs.LastCtrlPointName.StringValue));
            }
            else
                pointNameControl.ValueText = NLSmartString.Empty;
            panel.AddControl(pointNameControl);

            pointCodeControl = UIFactory.CreateEditableTextControl();
            pointCodeControl.LabelText = SCS900Strings.Lbl_PointCode;
            pointCodeControl.ValueWidthType = UIControlWidthType.Long;
            if (!useBluetoothGPS)
                pointCodeControl.ValueText = WorkflowArgs.ControlPointArgs.LastCtrlPointCode.Value;
            else
                pointCodeControl.ValueText = NLSmartString.Empty;
            panel.AddControl(pointCodeControl);

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Stays null when this method shows its own message box. Only the duplicate-name case
            // hands its message back through errorMsg.
            errorMsg = null; 
            if (pointNameControl.ValueText.IsEmpty())
            {
                MessageBoxResultType result = ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
                return false;
            }

            if (!SCS900ShapeObjectDB.Instance.IsValidPointName(pointNameControl.ValueText.ToString(), true))
            {
                MessageBoxResultType result = ShowErrorMessage(SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point));
                return false;
            }

            // On a name already in use, the field is rewritten to the next free name and the check
            // fails with a message naming it. Submitting again then validates the suggested name.
            if (SCS900ShapeObjectDB.Instance.GetPointByName(pointNameControl.ValueText.ToString()) != null)
            {
                string nextPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(pointNameControl.ValueText.ToString());

                pointNameControl.ValueText = Brimeto.Notelib.NLSmartString.FromFixedText(nextPointName);
                errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(pointNameControl.ValueText);
                return false;
            }

            // Both values are copied only here, after all three checks pass.
            pointName = pointNameControl.ValueText.ToString(); 
            pointCode = pointCodeControl.ValueText.ToString(); 

            return true;
        }

        protected override bool OnAction()
        {
            bool bySimpleStatic = false; 
            int control = WorkflowArgs.ConnectGPSArgs.StaticModeTime.IntValue;
            double horzPrec = WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue;
            double vertPrec = WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.DoubleValue;

            
            bool useBluetoothGPS = (bool)Args.GetData(WorkflowArgs.WorkflowArgs.ConnectionMode);
            // A second boolean from Args that, like a changed setting, forces the static-mode
            // settings to be logged.
            bool logStaticSettings = (bool)Args.GetData(XorStringDecoder.Decode("", 62853));

            // Switch to Static mode. 
            IWorkflow gpsConfigStaticModeWorkflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_GPS_STATIC);
            // The configuration workflow gets a boolean flag set to true and the point name used
            // for data logging.
            gpsConfigStaticModeWorkflow.Args.SetData(XorStringDecoder.Decode("", 59542), true);
            gpsConfigStaticModeWorkflow.Args.SetData(WorkflowArgs.ConnectGPSArgs.DataLoggingPointName, pointName);
            // If the configuration workflow does not succeed, nothing is measured and the action
            // fails.
            if (!ExecuteWorkflow(gpsConfigStaticModeWorkflow))
                return false;

            // Any difference counts. For example, a static time of 10 before and 20 after sets
            // bySimpleStatic, so the settings section is written even when the logging flag is
            // false.
            if (control != WorkflowArgs.ConnectGPSArgs.StaticModeTime.IntValue
                || horzPrec != WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue 
                || vertPrec != WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.DoubleValue)
                bySimpleStatic = true; 

            if (logStaticSettings || bySimpleStatic)
            {
                // Log Static Mode Settings. 
                IGCTaskSection gpsLogSection = GCDocumentManager.Instance.TaskLogger.StartSection(
                    SCS900Strings.Task_StaticModeSettings,
                    LoggerFlags.TaskReport | LoggerFlags.SessionReport);

                // Values are read after configuration, so the log shows the settings the
                // measurement will use.
                ReportGroupItem gpsLogGroupItem = new ReportGroupItem();
                gpsLogGroupItem.AddItem(SCS900Strings.Lbl_MinMeasuringTime, WorkflowArgs.ConnectGPSArgs.StaticModeTime.Value);
                gpsLogGroupItem.AddItem(SCS900Strings.Lbl_HorizontalTolerance, WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.ValueWithUnit);
                gpsLogGroupItem.AddItem(SCS900Strings.Lbl_VerticalTolerance, WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.ValueWithUnit);
                gpsLogGroupItem.AddItem(SCS900Strings.Lbl_Measuring, GPSInterface.TheReceivers.GetMeasureMethodName(WorkflowArgs.ConnectGPSArgs.LastStaticAntMethod.IntValue));

                // Only one antenna height is logged, slope or vertical, chosen by
                // LastStaticIsSlopeHt.
                if (WorkflowArgs.ConnectGPSArgs.LastStaticIsSlopeHt.BoolValue)
                    gpsLogGroupItem.AddItem(SCS900Strings.Lbl_AntennaSlopeHeight, WorkflowArgs.ConnectGPSArgs.LastStaticSlopeHeight.ValueWithUnit);
                else
                    gpsLogGroupItem.AddItem(SCS900Strings.Lbl_AntennaVerticalHeight, WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit);

                // The quick-release line is added only for the receiver kind this check reports.
                if (GPSInterface.TheReceivers.IsCurrentReceiverRocky())
                    gpsLogGroupItem.AddItem(SCS900Strings.Lbl_UsingQuickRelease,
                        (WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease.BoolValue ? SCS900Strings.Value_Yes : SCS900Strings.Value_No));
                gpsLogSection.AddReportGroupItem(gpsLogGroupItem);
                gpsLogSection.Save();
            }

            // Check to see if there are enough SVs to hold the static position. 
            IDeviceData devPtr;
            // The satellite count is checked before measuring, but only when the last raw position
            // is GPS data. Other data types skip the check. Four satellites are the minimum for a
            // three-dimensional fix.
            GPSInterface.TheReceivers.GetLastRawPosition(out devPtr);
            if (devPtr.GetDataType() == DeviceDataType.TypeGPS)
            {
                GpsDeviceData gpsDeviceData = (GpsDeviceData)devPtr;
                if (gpsDeviceData.GPSData.m_iNumSatsUsedInPos < 4)
                {
                    ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                    return false;
                }
            }

            // Begin measure 
            IWorkflow gpsMeasureControlPtWorkflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_MEASURE_CONTROL_POINT);
            // The measurement workflow receives the logging point name currently held in the
            // shared GPS arguments.
            gpsMeasureControlPtWorkflow.Args.SetData(WorkflowArgs.ConnectGPSArgs.DataLoggingPointName, WorkflowArgs.ConnectGPSArgs.DataLoggingPointName.StringValue);
            if (!ExecuteWorkflow(gpsMeasureControlPtWorkflow))
                return false;

            // Get the GPS Position. 
            NLLocation gpsLoc = new NLLocation();
            double lat, lng, ht;
            // With simulated GPS, gpsLoc comes from the last map location and the geodetic values
            // from test functions. devPtr is rebuilt from them. The validity, satellite, precision
            // and tilt checks and the grid conversion are all skipped.
            if (GPSInterface.TheReceivers.IsFakeGPS)
            {
                GPSInterface.TheReceivers.GetLastMapLocation(ref gpsLoc);
                lat = GPSInterface.TESTLAT();
                lng = GPSInterface.TESTLNG();
                ht = GPSInterface.TESTHT();

                Brimeto.SCS900.Framework.Position.gpsRawData raw = new gpsRawData(lat, lng, ht);
                devPtr = new Brimeto.SCS900.Framework.Position.GpsDeviceData(raw);
            }
            else
            {
                // Get the GPS Position. 
                GPSInterface.TheReceivers.GetLastStaticRawPosition(out devPtr);

                // The static raw position is cast directly, so it is expected to be GPS device
                // data.
                GpsDeviceData deviceData = (GpsDeviceData)devPtr;
                // Coordinates are read before the validity test. They are only used once every
                // check below has passed.
                lat = deviceData.GPSData.m_dLat;
                lng = deviceData.GPSData.m_dLng;
                ht = deviceData.GPSData.m_dHt;
                if (!deviceData.GPSData.m_bValidData)
                {
                    ShowErrorMessage(SCS900Strings.Err_FailedToCreatePt);
                    return false;
                }

                if (deviceData.GPSData.m_iNumSatsUsedInPos < 4)
                {
                    ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                    return false;
                }

                //check precision 
                if (WorkflowArgs.ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), deviceData.GPSData.m_dHRms, deviceData.GPSData.m_dVRms))
                {
                    // Horizontal and vertical RMS are formatted as distance and height. Answering
                    // Yes keeps the out-of-tolerance position; No aborts.
                    NLSmartString msg = SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(deviceData.GPSData.m_dHRms),
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Height).ToString(deviceData.GPSData.m_dVRms));

                    if (ShowYesNoMessage(msg, SCS900Strings.Value_Yes, SCS900Strings.Value_No) == MessageBoxResultType.No)
                        return false;
                }

                // Check Tilt value. 
                if (!GPSInterface.TheReceivers.IsTiltValueInTolerance())
                {
                    // OK accepts a tilt outside tolerance; Cancel aborts the measurement.
                    if (ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.OKCancel) == MessageBoxResultType.Cancel)
                        return false;
                }

                // Apply grid offset if needed. 
                if (!useBluetoothGPS)
                {
                    double e, n, z;
                    // The projection returns northing first, so n and e are passed in that order.
                    SCS900ShapeObjectDB.Instance.GetProjectionEngine().GeodeticToPlaneCoordinate(
                        deviceData.GPSData.m_dLat,
                        deviceData.GPSData.m_dLng,
                        deviceData.GPSData.m_dHt,
                        out n, out e, out z);

                    // If any of the three plane values comes back as the missing marker, the
                    // conversion failed and no point is created.
                    if (e == NLConstants.MissingValue || n == NLConstants.MissingValue || z == NLConstants.MissingValue)
                    {
                        ShowErrorMessage(SCS900Strings.Err_FailedToCreatePt);
                        return false;
                    }

                    rtkSolutionType solType = (deviceData as GpsDeviceData).GPSData.SolutionType;
                    // The RTX branch is chosen when the option is installed or the solution is
                    // RTX. It then has priority: base-anywhere deltas are not applied even if no
                    // valid RTX shift exists.
                    if (GCDocumentManager.Instance.Application.IsOptionInstalled(FeatureSetSupport.Option_RtxWorldwidePositioning)
                        || solType == rtkSolutionType.MSOLUTION_RTX)
                    {
                        if (SCS900ShapeObjectDB.Instance.GetProjectionEngine() != null && SCS900ShapeObjectDB.Instance.GetProjectionEngine().RtxDatumShiftIsValid)
                        {
                            double dE, dF, dR, scale, xShift, mapRotation;
                            // Only the three linear shifts are applied; scale, cross shift and
                            // rotation are read but not used. For example, e = 1000.0 with dE =
                            // 0.5 becomes 1000.5.
                            SCS900ShapeObjectDB.Instance.GetProjectionEngine().GetRtxDatumShift(out dE, out dF, out dR, out scale, out xShift, out mapRotation);

                            e += dE;
                            n += dF;
                            z += dR;
                        }
                    }
                    else if (GPSInterface.TheReceivers.UsingBaseAnywhere)
                    {
                        // Deltas are added only when the bench-my-rover arguments report them
                        // valid. Otherwise the plane position is kept unshifted.
                        if (WorkflowArgs.BenchMyRoverArgs.HasValidDeltas())
                        {
                            e += WorkflowArgs.BenchMyRoverArgs.DeltaEasting.DoubleValue;
                            n += WorkflowArgs.BenchMyRoverArgs.DeltaNorthing.DoubleValue;
                            z += WorkflowArgs.BenchMyRoverArgs.DeltaElevation.DoubleValue;
                        }
                    }

                    // In the non-simulated path gpsLoc is set only here. In Bluetooth mode it
                    // keeps its default, but that path never reads it.
                    gpsLoc = new NLLocation(e, n, z);
                }
            }

            // The feature supplies the map manager used to draw the new point at once.
            IFeature thisFeature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

            // Create the point. 
            if(!useBluetoothGPS)
            {
                // Add to the control point file.
                IGCPoint point = SCS900ShapeObjectDB.Instance.AppendControlPoint(gpsLoc, pointName, pointCode);
                // Two records are made: an entry in the control point file, and a job control
                // point that carries the attributes below. Only the first is checked for failure.
                IGCShapeObject jobControlPoint = SCS900ShapeObjectDB.Instance.CreateJobControlPoint(gpsLoc, pointName);

                if (point == null)
                {
                    ShowErrorMessage(SCS900Strings.Err_FailedToCreatePt);
                    return false;
                }

                thisFeature.MapManager.GetPlanMap().DrawPointImmediately(point);

                // Attributes. 
                IShapeAttributeMap attributeDic = SCS900ShapeObjectDB.Instance.CreateAttributeMap(jobControlPoint);
                // Marks the record as static data and as a roving control point, with a precision
                // type derived from the device data.
                attributeDic[PointAttributes.DataGroup] = jobDataGroup.Static; // This data is from a static position. 
                attributeDic[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Point_Control, jobPointSubType.PC_PointControlRoving, AddPointToDBWorkflow.GetPrecisionType(devPtr));
                attributeDic[PointAttributes.Description] = pointCode;

                // The vertical antenna height is passed with the raw data, whichever height kind
                // was logged during configuration.
                double antennaHt = WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;

                // Save the GPS raw data. 
                AddPointToDBWorkflow.SaveRawData(devPtr, attributeDic, antennaHt);

                AddPointToDBWorkflow.SaveWorkOrderAttributes(attributeDic);

                // Save the GPS details (satellites). 
                AddPointToDBWorkflow.SaveDeviceDetails(devPtr, attributeDic);

                // Raw data, work-order attributes and device details all go into attributeDic
                // first and are written to the job control point in this one call.
                SCS900ShapeObjectDB.Instance.SetAttributeValues(jobControlPoint, attributeDic);

                // The report's latitude, longitude and height come from lat, lng and ht. With
                // simulated GPS these are the test values, not the map location stored in gpsLoc.
                NLGeodeticLocation geodeticLocation = new NLGeodeticLocation();
                geodeticLocation.m_dLatitude = lat;
                geodeticLocation.m_dLongitude = lng;
                geodeticLocation.m_dHeight = ht;

                // Log this task. 
                IGCTaskSection resultPtSection = GCDocumentManager.Instance.TaskLogger.StartSection(
                    SCS900Strings.Task_MeasureControlPt, LoggerFlags.TaskReport | LoggerFlags.SessionReport);
                resultPtSection.AddText(SCS900Strings.Lbl_PointName, Brimeto.Notelib.NLSmartString.FromFixedText(pointName));
                resultPtSection.AddLLH(geodeticLocation);
                resultPtSection.AddNEZ(gpsLoc);
                resultPtSection.AddText(SCS900Strings.Lbl_PointCode, Brimeto.Notelib.NLSmartString.FromFixedText(pointCode));
                resultPtSection.AddText(SCS900Strings.Lbl_AntennaHeight, WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit);
                resultPtSection.Save();
            }
            else
            {
                // Send the position to the requestor. 
                SetDoubleParamValue(WorkflowArgs.ControlPointArgs.MoveBaseLat, lat);
                SetDoubleParamValue(WorkflowArgs.ControlPointArgs.MoveBaseLng, lng);
                SetDoubleParamValue(WorkflowArgs.ControlPointArgs.MoveBaseHt, ht);
            }

            // Saved in both modes. OnCreatePanel uses these values to prefill the next name and
            // code when the connection mode is false.
            SetParamValue(WorkflowArgs.ControlPointArgs.LastCtrlPointName, Brimeto.Notelib.NLSmartString.FromFixedText(pointName));
            SetParamValue(WorkflowArgs.ControlPointArgs.LastCtrlPointCode, Brimeto.Notelib.NLSmartString.FromFixedText(pointCode));

            return true; 
        }
    }
}
