/*
 * Members of the measuring feature that tear down GPS state, position the key-in point, record
 * issue reports, launch stockpile scan workflows and switch into vehicle dynamic tilt mode. Most
 * actions build an IWorkflow from WorkflowManager, put values into its Args and run it through
 * ExecuteWorkflow, so the order in which Args are set and cleared matters. The stockpile handlers
 * and the tilt change check m_StockpileScanTimer first and check the receiver connection before
 * starting work. m_measureMode is the shared state that decides pole height and tilt behaviour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Helpers;
using Brimeto.SCS900.Framework.Drawing;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Core;

using Brimeto.SCS900.Data.DataManagement;

using Brimeto.SCS900.DataModel;

using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet 
{
  /// <summary>
  /// BaseMeasureFeature sits above BaseFieldFeature.  Base Measure feature
  /// supplies the basic capabilities for measuring a position from the GPS
  /// (GPS driver).
  /// </summary>
  public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
  {
    #region Feature events

    private void ResetMeasurementState()
    {
        // stoppedFeature records whether the stop-feature workflow ran, so DisconnectGps knows the
        // feature was already stopped.
        bool stoppedFeature = false;
        string platformName = m_application.PlatformInternalName;

        // The stop workflow runs only on the FakeGps or TestMode platforms while the receivers are
        // not in fake GPS mode; on every other combination the GPS is just disconnected.
        if ((platformName == "FakeGps" || platformName == "TestMode") &&
            !GPSInterface.TheReceivers.IsFakeGPS)
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STOP_FEATURE);
            ExecuteWorkflow(wf);
            stoppedFeature = true;
        }

        GPSInterface.TheReceivers.DisconnectGps(stoppedFeature);

        // After disconnecting, cached RTK status is dropped, battery status is set to -1, and the
        // location is set invalid both in drawOperations and on the plan map, which is then
        // redrawn.
        gpsRtkStatus = null;
        BatteryStatusHelper.SetGPSBatteryStatus(-1);
        drawOperations.CurrentLocation = NLLocation.GetInvalidLoc();
        ((IGCMap)MapManager.GetPlanMap()).SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
        ((IGCMap)MapManager.GetPlanMap()).UpdateScreen(default(Rectangle), false);
        // Both blink flags are turned off so no out-of-tolerance warning stays on screen once
        // there is no position.
        UIFactory.BlinkGpsOutOfToleranceOn = false;
        UIFactory.BlinkGpsOutOfToleranceNow = false;
        InstrumentsInterface.SetThreadExecutionState(0x80000001u);
    }

    public double GetCurrentPoleHeight()
    {
        // Uses the current m_measureMode, so the result changes when the measure mode is switched.
        return GetCurrentPoleHeight(m_measureMode);
    }

    ///
    /// This feature set does NOT support the button that lets you press F4 or F5
    /// to toggle between plan and perspective
    ///
    protected override bool SupportsSwitchView
    {
      get
      {
        return false;
      }
    }

    ///
    /// Update the position of the on sceen point.
    ///
    /// <see cref="BaseFieldWorkFeature.UpdateKeyInPosition"/>
    ///
    protected override void UpdateKeyInPosition(NLLocation newLoc)
    {
      // Get the position where we should put it
      // mouse: on the ground
      // measure point: the tip of the pole

      NLLocation adjustedLoc = new NLLocation(newLoc.x, newLoc.y, newLoc.z + GetCurrentPoleHeight());
      
      // adjustedLoc raises the clicked ground point by the pole height, for example z 100.0 with a
      // 2.0 pole gives 102.0, and that point is sent on as if it were the pole tip.
      if (GPSInterface.TheReceivers.IsFakeGPS) 
      {
        // We have to let the test results point flow through the GPS because this is how
        // the GGA waits to go out to the old test ref station, which in turn answers with
        // a Bx00 packet.  The instrument code is not set up to expect answer to a "TP" (test point)
        GPSInterface.TheReceivers.UpdateMouseClickedPosition( adjustedLoc );
      }
      else
      {
        // Without fake GPS the clicked position goes to the instruments interface instead of the
        // receivers.
        InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition( adjustedLoc );
      }
    }
    #endregion

    /// <summary>
    /// This method displays an issue report on the currently press mouse location or the user location.
    /// WARNING: The mouse location will be lost as it will not hold the up mouse event.
    /// </summary>
    /// <param name="point">OPTIONAL: The point that this issue report should be attached to.  Or null for none</param>
    /// <returns>Always <c>true</c></returns>
    protected override bool DisplayIssueReport(IGCPoint point)
    {
      IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SIDE_SHOT_DISPLAY_RECORD_ISSUE_REPORT);
      // The report type is fixed to MeasuredIssue; the launcher workflow reads it from the args.
      wf.Args.SetData(SaveIssueReportLauncherWorkflowArgs.LastSaveIssueReportType, GeneralReportArgs.eGeneralReportType.MeasuredIssue);
      
      // point may be null, which leaves the report without an owner point.
      wf.Args.SetData(SaveIssueReportLauncherWorkflowArgs.LastSaveIssueReportOwnerPoint, point);

      // The workflow result is ignored, so the method returns true even when the workflow fails or
      // is cancelled.
      ExecuteWorkflow(wf);
      return true;
    }

    protected override bool RecordIssueReport(CurrentPositionTempPoint currentPos)
    {
        // Issue reports need a calibrated site; without calibration an error is shown and nothing
        // is recorded.
        if (!SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
        {
            m_UIFactory.ShowErrorMessage(SCS900Strings.Err_IssueReportsNeedCalibSite);
            return false;
        }

        // The last point name is read before any workflow runs so it can be written back at the
        // end.
        NLSmartString name = ((Param)SaveObjectWorkflowArgs.LastPointName).Value;

        IWorkflow photoWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TAKE_PHOTO);
        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SIDE_SHOT);

        WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
        WorkflowArgsQuickModifier lastQueries = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));

        IDeviceData measurementData = null;
        // The measurement is taken before the photo workflow, so the saved raw data belongs to the
        // moment the report was started.
        GetMeasurement(false, out measurementData, true);

        // The side shot is saved only if the photo workflow succeeds; otherwise success stays
        // false and is returned.
        bool success = ExecuteWorkflow(photoWf);

        if (success)
        {
            // These quick-modifier values make the saved point a side shot with zero offset.
            lastQueries.SetIntValue(SaveObjectWorkflowArgs.LastPointType, (int)jobPointCodeType.SIDESHOT);
            lastQueries.SetDoubleValue(SaveObjectWorkflowArgs.LastPointOffset, 0.0);

            wf.Args.SetData(SaveObjectWorkflowArgs.LastPointNote, "");
            wf.Args.SetData(SaveObjectWorkflowArgs.LastPoint, currentPos.Location);
            wf.Args.SetData(SaveObjectWorkflowArgs.LastDeviceRawDataInfo, measurementData);
            wf.Args.SetData(SaveObjectWorkflowArgs.LastPointSubType, jobPointSubType.PHOTO_OVERVIEW);
            wf.Args.SetData(SaveObjectWorkflowArgs.LastPointNameType, PointNameTypes.SYSTEM);
            wf.Args.SetData(SaveObjectWorkflowArgs.LastPointOwnerPoint, null);

            // Each report gets a new inspection group with a fresh GUID, empty note and photos,
            // and an OK result.
            JOB_INSPECTION_RESULT_GROUP inspReportGroup = new JOB_INSPECTION_RESULT_GROUP();

            inspReportGroup.gSyncId = Guid.NewGuid();
            inspReportGroup.wzNote = "";
            inspReportGroup.wzPhotos = "";
            inspReportGroup.eInspectionResult = jobInspectionResultType.OK;
            wf.Args.SetData(SaveObjectWorkflowArgs.LastPointInspectionGroup, inspReportGroup);

            // HideUI is set so the side shot workflow runs with its UI hidden.
            wf.Args.HideUI = true;

            success = ExecuteWorkflow(wf);
        }

        // Runs whether or not the workflows succeeded, putting back the name read at the start.
        lastQueries.SetValue((Param)SaveObjectWorkflowArgs.LastPointName, name);

        ((SaveObjectWorkflowArgs)wf.Args).IssueFXL = null;
        // The issue FXL and the inspection group are cleared from the args so they are not left
        // set after this call.
        wf.Args.SetData(SaveObjectWorkflowArgs.LastPointInspectionGroup, null);

        return success;
    }

    #region StockpileScan functionality

    private void OnStockpileScanTimerTick(object sender, EventArgs e)
    {
      // The handler does nothing while m_StockpileScanTimer is non-null; the same check opens the
      // survey, report and tilt handlers.
      if (m_StockpileScanTimer != null)
        return;

      RunStockpileScanWorkflow();
    }

    private void OnStockpileSurveyTimerTick(object sender, EventArgs e)
    {
      if (m_StockpileScanTimer != null)
        return;

      RunStockpileSurveyWorkflow();
    }

    private void RunStockpileScanWorkflow()
    {
        // A connected receiver is required; without one the user gets an error box and no workflow
        // starts.
        if (!GPSInterface.TheReceivers.IsConnectedToReceiver())
        {
            m_UIFactory.ShowMessageBox(SCS900Strings.Err_RoverConnectionRequired, MessageBoxType.OK);
        }
        else
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SCAN_STOCKPILE_BEGIN);
            // The document's task logger is handed to the begin workflow through its args.
            wf.Args.SetData(StockpileScanBeginWorkflowArgs.TaskLogger, GCDocumentManager.Instance.TaskLogger);
            ExecuteWorkflow(wf);
        }
    }

    private void RunStockpileSurveyWorkflow()
    {
        if (!GPSInterface.TheReceivers.IsConnectedToReceiver())
        {
            m_UIFactory.ShowMessageBox(SCS900Strings.Err_RoverConnectionRequired, MessageBoxType.OK);
        }
        else
        {
            // Same as the begin path, but it starts the stockpile end workflow and passes the
            // logger through StockpileScanEndWorkflowArgs.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SCAN_STOCKPILE_END);
            wf.Args.SetData(StockpileScanEndWorkflowArgs.TaskLogger, GCDocumentManager.Instance.TaskLogger);
            ExecuteWorkflow(wf);
        }
    }

    private void OnStockpileReportTimerTick(object sender, EventArgs e)
    {
      if (m_StockpileScanTimer != null)
        return;

      bool hasGPSAntenna = GPSInterface.TheReceivers.IsConnectedToReceiver();
            
        if (!hasGPSAntenna)
        {
            m_UIFactory.ShowMessageBox(SCS900Strings.Err_RoverConnectionRequired, MessageBoxType.OK);
        }
        else
        {
            // The report workflow is run with no extra args set.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SCAN_STOCKPILE);

            ExecuteWorkflow(wf);
        }
    }

    #endregion

    protected virtual void OnChangeToVehicleDynamicTilt(object sender, EventArgs e)
    {
        if (m_StockpileScanTimer != null)
            return;

        // Nothing happens unless EnsureDeviceConnected succeeds.
        if (!EnsureDeviceConnected())
            return;

        // The antenna height and quick-release values are read before the properties workflow, so
        // a later compare shows whether the user changed them.
        NLSmartString measuringHt = ConnectGPSArgs.LastDrivingAntennaHeight.ValueWithUnit;
        
        NLSmartString quickRelease = ((Param)ConnectGPSArgs.LastUseQuickRelease).Value;

        IWorkflow work = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PROPERTIES_INSTRUMENT_OBSOLETE);
        work.Args.SetData(PropertiesInstrumentWorkflowArgs.MeasureModeParam, MEASUREMODE.VehicleDynamicTilt);

        // If the properties workflow fails or is cancelled, the measure mode is left unchanged.
        if (!ExecuteWorkflow(work))
            return;

        // A change in either value means the mode must be reset even when already in vehicle
        // dynamic tilt.
        if (measuringHt != ConnectGPSArgs.LastDrivingAntennaHeight.ValueWithUnit ||
            quickRelease != ((Param)ConnectGPSArgs.LastUseQuickRelease).Value)
        {
            // The message depends on whether the mode was already vehicle dynamic tilt when the
            // values changed.
            if (m_measureMode == MEASUREMODE.VehicleDynamicTilt)
            {
                // BDUC00007820, To reduce the confusion, the new pole height matters VD tilt mode only.
                m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeAntennaHtForDynamicTilt, MessageBoxType.OK);
            }
            else
            {
                m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeToDynamicTiltReset, MessageBoxType.OK);
            }

            SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.VehicleDynamicTilt);
        }
        else if (m_measureMode != MEASUREMODE.VehicleDynamicTilt)
        {
            // With unchanged values, a reset is needed only when coming from another mode; staying
            // in vehicle dynamic tilt skips the message and the switch.
            m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeToDynamicTiltReset, MessageBoxType.OK);

            SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.VehicleDynamicTilt);
        }

        // Reached on every path where the properties workflow succeeded, so the mode ends as
        // vehicle dynamic tilt.
        ChangeMeasureMode(MEASUREMODE.VehicleDynamicTilt);
    }

    public bool IsUserConfirmVehicleDynamicTilt()
    {
        // Returns false only when the receiver has the dynamic tilt option, the mode is vehicle
        // dynamic tilt, and the user does not choose OK; in every other case it returns true.
        if (GPSInterface.TheReceivers.HasDynamicTiltOption())
        {
            if (IsSwitchingVehicleDynamicTiltMode())
            {
                if (m_UIFactory.ShowMessageBox(SCS900Strings.Title_Info, SCS900Strings.Info_ResetReceiverDynamicTiltOff, MessageBoxType.OKCancel) != MessageBoxResultType.OK)
                {
                    return false;
                }
            }
        }
        return true;
    }

    public bool IsSwitchingVehicleDynamicTiltMode()
    {
        // True only when the receiver reports the dynamic tilt option and m_measureMode is vehicle
        // dynamic tilt.
        if (GPSInterface.TheReceivers.HasDynamicTiltOption())
        {
            if (m_measureMode == MEASUREMODE.VehicleDynamicTilt)
            {
                return true;
            }
        }

        return false;
    }
  }
}
