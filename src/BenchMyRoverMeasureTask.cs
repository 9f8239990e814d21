/*
 * Lets the operator select a stored 3D point, measure it with the GPS rover and record the signed
 * difference between the stored and measured positions. OnAction checks the selection held in the
 * inherited selectedPoint2 and calls AddNewBMR. AddNewBMR runs workflows in a fixed order: point
 * data logging, accuracy and tilt prompts, a GetDataLog capture, projection of the static fix to
 * plane coordinates, and ComputeDeltaValues. The deltas and the point name are then written back
 * as workflow parameters.
 */
using System;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Devices;
using Brimeto.SCS900.Framework.Modules;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Preferences;
using Brimeto.SCS900.Framework.Report;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.UI.RibbonBar;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Measure;
using Brimeto.SCS900.Map.ProjectionEngine;
using Brimeto.SCS900.Map.MapObjects;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.DataModel.Geometry;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Configuration;
using Brimeto.Modules;
using Brimeto.SCS900.Framework.ModuleData;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Report.ReportMacrosDefaults;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;

class BenchMyRoverMeasureTask : PointSelectionTask
{
    const double MissingValueDouble = NLConstants.MissingValue;

    public BenchMyRoverMeasureTask(IWorkflowArgs args)
        : base(args)
    {
        isRemeasure = true;
        SetActionButtonText(SCS900Strings.Btn_Select);
    }

    protected override NLSmartString GetTapPointPrompt()
    {
        return SCS900Strings.Lbl_SelectBenchMeasurementPoint;
    }

    protected override NLSmartString GetGoDirectionText(NLLocation newLoc, NLLocation currentLoc)
    {
        return SCS900Strings.Lbl_PlaceRoverOnSelectedPt;
    }

    /// <summary>
    /// Returns true only for GPS data whose horizontal and vertical RMS pass the ConnectGPSArgs
    /// accuracy check, which also takes into account whether the receivers use NMEA. Null or
    /// non-GPS data always counts as out of accuracy.
    /// </summary>
    protected bool IsWithinGpsAccuracy(IDeviceData dd)
    {
        if (dd == null) return false;
        if (dd.GetDataType() == DeviceDataType.DD_GPS)
        {
            var gpsDD   = (GpsDeviceData)dd;

    		return !ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), gpsDD.GPSData.m_dHRms, gpsDD.GPSData.m_dVRms);
        }
        return false;
    }

    /// <summary>
    /// The checks run only while a receiver is connected; with no receiver the method returns true
    /// without measuring. Only 3D points pass, and a false result from AddNewBMR is passed on.
    /// </summary>
    protected override bool OnAction()
    {
        if (GPSInterface.TheReceivers.IsReceiverConnected() == true)
        {
            if (selectedPoint2 == null)
            {
                // A typed name that matched no selectable point gets an error that names it; no
                // input at all gets the need-to-select error.
                if (pointNameText.ValueText.IsEmpty() == false)
                {
                    ShowErrorMessage(SCS900Strings.Err_PointNotSelectableFormat(pointNameText.ValueText));
                }
                else
                {
                    ShowErrorMessage(SCS900Strings.Err_NeedToSelectPoint);
                }
                return false;
            }

            if (selectedPoint2.Location.Is3d() == false)
            {
                ShowErrorMessage(SCS900Strings.Err_InvalidPointType);
                return false;
            }

            if (AddNewBMR() == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only when every step succeeds and the deltas are stored. It retries by calling
    /// itself, which restarts from the first workflow, when the user chooses to re-measure after an
    /// accuracy warning and whenever GetDataLog fails.
    /// </summary>
    private bool AddNewBMR()
    {
		String pointName                    = (string)selectedPoint2[PointAttributes.Name];

        // If this first workflow fails, nothing else runs and false is returned.
        IWorkflow workflow                  = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.BenchMyRover);
        workflow.Args.SetData(DataLoggingArgs.DirectInput, true);
        workflow.Args.SetData(DataLoggingArgs.AutoCollection, false);
        workflow.Args.SetData(DataLoggingArgs.DataLoggingPointName, pointName);
        if (ExecuteWorkflow(workflow) == true)
        {
            IDeviceData currentDD           = null;
            // Anything but GPS data, including no data at all, ends the attempt with a
            // measurement-failure message.
            GPSInterface.TheReceivers.GetLastRawPosition(out currentDD);
            GpsDeviceData gpsDD             = currentDD as GpsDeviceData;
            if (gpsDD == null)
            {
                ShowErrorMessage(SCS900Strings.Err_FailedToTakeMeasurement);
                return false;
            }
            if (IsWithinGpsAccuracy(currentDD) == false)
            {
                NLSmartString msg               =
                    SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_RMSERROR).ToString(gpsDD.GPSData.m_dHRms),
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_VRMSERROR).ToString(gpsDD.GPSData.m_dVRms));

                // Yes restarts the whole sequence; No continues with the out-of-tolerance
                // position.
                if (ShowYesNoMessage(msg, SCS900Strings.Value_Yes, SCS900Strings.Value_No) == MessageBoxResultType.SmartYes)
                    return AddNewBMR();
            }

    
            // Yes to the tilt warning abandons the measurement and returns false; No carries on.
            if(GPSInterface.TheReceivers.IsTiltValueInTolerance() != true)
            {
                if (uiFactory.ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.SmartYesNo) == MessageBoxResultType.SmartYes)
                {
                    return false;
                }
            }

            // The capture is named from ConnectGPSArgs.DataLoggingPointName, not from the selected
            // point's name.
            workflow                = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GetDataLog);
            workflow.Args.SetData(DataLoggingArgs.DataLoggingPointName , ConnectGPSArgs.DataLoggingPointName.StringValue);
            workflow.Args.SetData(ConnectGPSArgs.RTPost, true);
            if (ExecuteWorkflow(workflow) == false)
                return AddNewBMR();

            NLLocation GPSLocation = new NLLocation();
            // When IsFakeGPS is set, the last map location is used directly. Otherwise the static
            // raw fix is projected from latitude, longitude and height, and any missing projected
            // coordinate returns false with no message.
            if (GPSInterface.TheReceivers.IsFakeGPS == true)
            {
                GPSInterface.TheReceivers.GetLastMapLocation(ref GPSLocation);
            }
            else
            {
                GPSInterface.TheReceivers.GetLastStaticRawPosition(out currentDD);
                gpsDD                   = (GpsDeviceData)currentDD;

                double easting, northing, elevation;
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().GeodeticToPlaneCoordinate(gpsDD.GPSData.m_dLat, gpsDD.GPSData.m_dLng, gpsDD.GPSData.m_dHt, out easting, out northing, out elevation);
                if (easting == MissingValueDouble || northing == MissingValueDouble || elevation == MissingValueDouble)
                    return false;

                GPSLocation = new NLLocation(northing, easting, elevation);
            }

            // Uses the StHi and RvHi keys that BenchMyRoverResultsTask reads; if this workflow
            // fails, no deltas are stored.
            workflow            = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ComputeDeltaValues);
			workflow.Args.SetData(ComputeDeltaValuesArgs.StHiPointLocation, selectedPoint2.Location);
			workflow.Args.SetData(ComputeDeltaValuesArgs.RvHiPointLocation, GPSLocation);
            if (ExecuteWorkflow(workflow) == false)
                return false;

            // Deltas are stored as point minus measured with their signs kept, y as the northing
            // delta and x as the easting delta. A missing elevation difference is stored as 0.
            NLLocation deltaLoc = selectedPoint2.Location - GPSLocation;
            if (NLConstants.IsMissingValue(deltaLoc.z))
            {
                deltaLoc = new NLLocation(deltaLoc.x, deltaLoc.y, 0.0);
            }

            SetDoubleParamValue(BenchMyRoverArgs.DeltaNorthing, deltaLoc.y);

            SetDoubleParamValue(BenchMyRoverArgs.DeltaEasting, deltaLoc.x);

            SetDoubleParamValue(BenchMyRoverArgs.DeltaElevation, deltaLoc.z);

            SetParamFixedTextValue(BenchMyRoverArgs.BenchPointName, pointName);

            return true;

        }

        return false;
    }
}
