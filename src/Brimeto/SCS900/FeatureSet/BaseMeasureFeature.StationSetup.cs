/*
 * Runs a total-station setup for a measure feature and returns whether it succeeded. It forces the
 * TLD distance timing table as the EDM mode for the whole run. If the instrument has no control
 * points, it only asks for them; otherwise it shows the station setup menu and branches on
 * TsSetupArgs.LastSetupMethod to the matching workflow chain. Each successful setup is logged to
 * the task logger, followed by a distance-corrections section. A failed or cancelled setup
 * invalidates the station setup and, for some methods, restores the setup that was valid before; a
 * finally block puts back the cached EDM modes on every exit path.
 */
using System;
using System.Diagnostics;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Constants;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.FeatureLib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.ReferenceLine;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.CrossSections;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.SCSAccess;

namespace Brimeto.SCS900.FeatureSet
{
  ///<summary>
  /// A base class that abstracts away a lot of the measurement distance specific functionality
  ///</summary>
  public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
  {
    #region Private Methods
    /// <summary>
    /// Perform a station setup
    /// </summary>
    private bool RunStationSetup()
    {
      // These locals hold the setup that was in force before the menu ran, so a failed or
      // cancelled attempt can be rolled back. They are only filled in the station setup menu
      // branch.
      NLLocation existingStation = null;
      NLLocation existingBacksite = null;
      string existingIp = string.Empty;
      string existingBp = string.Empty;
      double existingHI = 0;
      bool restoreExistingSetup = false;
      bool saveExistingHI = false;

      // Cache EDM setting
      int standingShotEdmMode = ConnectInstrumentArgs.StandingShotEdmMode.IntValue;
      int drShotEdmMode = ConnectInstrumentArgs.DrSingleShotEdmMode.IntValue;

      // Both EDM modes are cached above before anything changes them. The measure mode is then
      // cleared and the instrument is switched to the timing table at once. The stored
      // ConnectInstrumentArgs values are overwritten next, so anything reading those args during
      // setup sees the same mode until the finally block writes the cached values back.
      ChangeMeasureMode(MEASUREMODE.NONE);
      InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.TldDistanceTimingTable);

      // Always start with the distance timing table in TLD
      WorkflowArgsQuickModifier wam = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectInstrumentArgs));
      wam.SetIntValue(ConnectInstrumentArgs.StandingShotEdmMode, (int)InstrumentsInterface.EdmModes.TldDistanceTimingTable);
      wam.SetIntValue(ConnectInstrumentArgs.DrSingleShotEdmMode, (int)InstrumentsInterface.EdmModes.TldDistanceTimingTable);

      // Every exit passes through the finally restore: a declined control-point or menu workflow,
      // an unreadable instrument setup, or an exception.
      try
      {
        bool bResult = true;
        IWorkflow workflow;

        #region Ask for Control Points if needed
        // With no control points, only the control point workflow runs and the setup menu is
        // skipped. bResult stays true, so the location refresh at the end still runs.
        if (InstrumentsInterface.TheInstruments.GetControlPoints().Count == 0)
        {
          // Ask for control points
          workflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GET_CONTROL_POINTS);
          // The workflow result is held in a one-element nullable array, and the method returns
          // early only when that element is exactly false.
          bool?[] result = new bool?[1] { null };
          result[0] = ExecuteWorkflow(workflow);

          if (result[0] == false)
          {
            return false;
          }

          // Log this activity
          IGCTaskSection o_ControlPointsSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_InstrumentSetup, LoggerFlags.IncludeVisibleOnReports | LoggerFlags.RequiresHiVisibility);
          // The control point list is read from the finished workflow's args and cast to
          // ReportGroupItem, so data of another type under that key would throw here.
          o_ControlPointsSection.AddReportGroupItem((ReportGroupItem)workflow.Args.GetData(GetDataKeys.ControlPointList));
          o_ControlPointsSection.Save();
          
          LogDistanceCorrections();
        }
        #endregion
        #region Station Setup Menu
        else
        {
          workflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STATIONSETUPMENU);
          // The licence check result tells the menu workflow, through its args, whether advanced
          // measurements are available.
          bool advancedMeasurements = GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement) ==
                                      true;
          workflow.Args.SetData(SCS900ArgsKeys.AdvancedMeasurementsLicensed, advancedMeasurements);
          bResult = ExecuteWorkflow(workflow);

          // If statements check if the user selected on attempted to go back
          if (bResult == false)
          {
            return false;
          }

          // This is set only when a valid setup was cached. Methods that roll back on failure copy
          // it into restoreExistingSetup, so nothing is restored when there was nothing valid to
          // restore.
          bool workArounded = false;

          // Cache the current ts setup values.
          restoreExistingSetup = false;
          existingStation = new NLLocation();
          existingBacksite = new NLLocation();
          existingIp = string.Empty;
          existingBp = string.Empty;
          existingHI = InstrumentsInterface.TheInstruments.HI;
          saveExistingHI = false;

          // The current station, backsight, point names and scale factor are captured before the
          // chosen method can overwrite them. The HI was already read above, whether or not the
          // setup is valid.
          if (InstrumentsInterface.TheInstruments.StationSetupValid)
          {
            InstrumentsInterface.TheInstruments.GetCurrentStationAndBacksight(out existingStation, out existingBacksite, out existingIp, out existingBp);
            InstrumentsInterface.TheInstruments.SaveCurrentTsScaleFactorFromProjectionValue();
            workArounded = true;

            // A free station setup keeps the current setup valid while its workflow runs; every
            // other method starts from an invalidated setup.
            if (TsSetupArgs.LastSetupMethod.IntValue != (int)StationSetupMethodEnum.FREE_STATION)
            {
              InstrumentsInterface.TheInstruments.InvalidateStationSetup();
            }
          }

          // Backsight, station and instrument height run as a chain, and each step runs only if
          // the one before it succeeded. A failure at any step marks the run as failed and may
          // trigger a rollback.
          if (TsSetupArgs.LastSetupMethod.IntValue == (int)StationSetupMethodEnum.METHOD1)
          {
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MEASURE_BACKSIGHT);
            workflow.Args.SetData(SCS900ArgsKeys.IsStationSetup, true);
            if (!ExecuteWorkflow(workflow))
            {
              restoreExistingSetup = workArounded;
              bResult = false;
            }
            else
            {
              workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MEASURE_STATION);
              if (!ExecuteWorkflow(workflow))
              {
                restoreExistingSetup = workArounded;
                bResult = false;
              }
              else
              {
                workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MEASURE_INSTRUMENT_HEIGHT);
                if (!ExecuteWorkflow(workflow))
                {
                  restoreExistingSetup = workArounded;
                  // Only a failure at the height step writes the cached HI back into
                  // TsSetupArgs.LastHI further down.
                  saveExistingHI = true;
                  bResult = false;
                }
                else
                {
                  // The report group comes from the height workflow's args, since that is the last
                  // workflow assigned before logging.
                  IGCTaskSection setupSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_InstrumentSetup, LoggerFlags.IncludeVisibleOnReports | LoggerFlags.RequiresHiVisibility);
                  setupSection.AddReportGroupItem((ReportGroupItem)workflow.Args.GetData(GetDataKeys.SetupReportGroup));
                  setupSection.Save();
                  LogDistanceCorrections();
                }
              }
            }
          }
          // Manual Entry Method - coords and height entered manually
          else if (TsSetupArgs.LastSetupMethod.IntValue == (int)StationSetupMethodEnum.MANUALENTRY)
          {
            // Manual entry is a single workflow. It follows the same failure and rollback rules as
            // the other methods and logs the same way when it succeeds.
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MANUAL_STATION_SETUP);
            if (!ExecuteWorkflow(workflow))
            {
              restoreExistingSetup = workArounded;
              bResult = false;
            }
            else
            {
              IGCTaskSection setupSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_InstrumentSetup, LoggerFlags.IncludeVisibleOnReports | LoggerFlags.RequiresHiVisibility);
              setupSection.AddReportGroupItem((ReportGroupItem)workflow.Args.GetData(GetDataKeys.SetupReportGroup));
              setupSection.Save();
              LogDistanceCorrections();
            }
          }
          else if (TsSetupArgs.LastSetupMethod.IntValue == (int)StationSetupMethodEnum.FREE_STATION)
          {
            // The free station workflow gets the task logger and the status-item builder through
            // its args, so it can log and build status items itself.
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FREE_STATION_SETUP);
            workflow.Args.SetData(SCS900ArgsKeys.TaskLogger, GCDocumentManager.Instance.TaskLogger);
            workflow.Args.SetData(SCS900ArgsKeys.CreateStatusItems, new CreateStatusItemsDelegate(BuildStatusItems));
            if (!ExecuteWorkflow(workflow))
            {
              restoreExistingSetup = workArounded;
              bResult = false;
            }
            else
            {
              IGCTaskSection setupSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_InstrumentSetup, LoggerFlags.IncludeVisibleOnReports | LoggerFlags.RequiresHiVisibility);
              setupSection.AddReportGroupItem((ReportGroupItem)workflow.Args.GetData(GetDataKeys.SetupReportGroup));
              setupSection.Save();
              LogDistanceCorrections();
            }

            // Bring a servo instrument back to face 1
            double horizontalAngle;
            double verticalAngle;
            // This face check runs whether or not the free station workflow succeeded. A vertical
            // angle above π radians is treated as face 2. Only a servo instrument gets the
            // change-face workflow, with its prompt turned off, and that workflow's result is
            // ignored.
            if (InstrumentsInterface.TheInstruments.MeasureAngles(out horizontalAngle, out verticalAngle, true) && verticalAngle > Math.PI)
            {
              if (InstrumentsInterface.TheInstruments.HasServo)
              {
                IWorkflow changeFaceWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_FACE);
                changeFaceWorkflow.Args.SetData(SCS900ArgsKeys.ShowChangeFacePrompt, false);
                ExecuteWorkflow(changeFaceWorkflow);
              }
            }
          }
          else if (TsSetupArgs.LastSetupMethod.IntValue == (int)StationSetupMethodEnum.LINKSETUP)
          {
            // Link setup saves the scale factor before its workflow and resets it afterwards. A
            // failure only clears bResult and never sets a rollback.
            InstrumentsInterface.TheInstruments.SaveCurrentTsScaleFactorFromProjectionValue();
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.LINK_SETUP);
            workflow.Args.SetData(SCS900ArgsKeys.TaskLogger, GCDocumentManager.Instance.TaskLogger);
            workflow.Args.SetData(SCS900ArgsKeys.OutputPath, GCDocumentManager.Instance.WorkOrderOutputPath);
            workflow.Args.SetData(SCS900ArgsKeys.CreateStatusItems, new CreateStatusItemsDelegate(BuildStatusItems));
            if (!ExecuteWorkflow(workflow))
            {
              bResult = false;
            }

            // Bring a servo instrument back to face 1
            double horizontalAngle;
            double verticalAngle;
            // As with free station, a servo instrument left on face 2 is turned back without a
            // prompt, and the outcome of that turn does not affect the result.
            if (InstrumentsInterface.TheInstruments.MeasureAngles(out horizontalAngle, out verticalAngle, true) && verticalAngle > Math.PI)
            {
              if (InstrumentsInterface.TheInstruments.HasServo)
              {
                IWorkflow changeFaceWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_FACE);
                changeFaceWorkflow.Args.SetData(SCS900ArgsKeys.ShowChangeFacePrompt, false);
                ExecuteWorkflow(changeFaceWorkflow);
              }
            }

            // After a link setup the station setup is always invalidated and never restored,
            // whatever the workflow returned.
            InstrumentsInterface.TheInstruments.ResetCurrentTsScaleFactorFromProjectionValue();
            restoreExistingSetup = false;
            InstrumentsInterface.TheInstruments.InvalidateStationSetup();
          }
          // Load station setup data from instrument
          else if (TsSetupArgs.LastSetupMethod.IntValue == (int)StationSetupMethodEnum.CURRENTSETUP)
          {
            // Load setup data from instrument
            if (InstrumentsInterface.TheInstruments.ReadStationSetupFromInstrument() == false)
            {
              m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_StationSetupDataInvalid);
              return false;
            }
            else
            {
              UIFactory.ShowInfoMessage(SCS900Strings.Msg_StationSetupDataGood);
              LogStationSetup(true);
              PromptRecheckSystemSetup();
            }
          }
          // Process previous ts setup
          else
          {
            // Load previous setup values into the instrument
            existingStation = new NLLocation(TsSetupArgs.LastStationE.DoubleValue, TsSetupArgs.LastStationN.DoubleValue, TsSetupArgs.LastStationZ.DoubleValue);
            existingBacksite = new NLLocation(TsSetupArgs.LastReferenceE.DoubleValue, TsSetupArgs.LastReferenceN.DoubleValue, TsSetupArgs.LastReferenceZ.DoubleValue);

            InstrumentsInterface.TheInstruments.SetStationAndBacksight(existingStation, existingBacksite,TsSetupArgs.LastStationPt.StringValue, TsSetupArgs.LastRefPt.StringValue);
            InstrumentsInterface.TheInstruments.SetHAToBacksight(InstrumentsInterface.TheInstruments.CurrentStation, NLConstants.MissingValue, false);
            InstrumentsInterface.TheInstruments.HI = TsSetupArgs.LastHI.DoubleValue;
            InstrumentsInterface.TheInstruments.HR = TsSetupArgs.LastHR.DoubleValue;
            InstrumentsInterface.TheInstruments.GenerateTsScaleFactorFromProjection(existingStation);
            LogStationSetup(false);
            PromptRecheckSystemSetup();
          }
          // So we don't save an invalid setup when cancelling to the Job Homepage 
          if (!bResult)
            InstrumentsInterface.TheInstruments.InvalidateStationSetup();

          // This rollback runs after the invalidation above, so the cached station and backsight
          // are the last values written. HR was never cached, so it is taken from
          // TsSetupArgs.LastHR.
          if (restoreExistingSetup)
          {
            InstrumentsInterface.TheInstruments.SetStationAndBacksight(existingStation, existingBacksite, existingIp, existingBp);
            InstrumentsInterface.TheInstruments.SetHAToBacksight(InstrumentsInterface.TheInstruments.CurrentStation, NLConstants.MissingValue, false);
            InstrumentsInterface.TheInstruments.HI = existingHI;
            InstrumentsInterface.TheInstruments.HR = TsSetupArgs.LastHR.DoubleValue;
            InstrumentsInterface.TheInstruments.ResetCurrentTsScaleFactorFromProjectionValue();
          }

          if (saveExistingHI)
          {
            // The cached HI goes back into the stored args, so the next run that reuses the last
            // setup gets the height in force before the failed height step.
            WorkflowArgsQuickModifier twQuick = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(TsSetupArgs));
            twQuick.SetDoubleValue(TsSetupArgs.LastHI, existingHI);
          }
        }                
        #endregion

        // The location and the refresh after it run only for a successful setup, including the
        // path that only collected control points.
        if (bResult == true)
        {
          UpdateCurrentLocation();
          RefreshHavaWhenDisconnected();
        }

        return bResult;
      }
      finally
      {
        // Restore EDM setting
        wam = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectInstrumentArgs));
        wam.SetIntValue(ConnectInstrumentArgs.StandingShotEdmMode, standingShotEdmMode);
        wam.SetIntValue(ConnectInstrumentArgs.DrSingleShotEdmMode, drShotEdmMode);
        InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.NONE);
        SetShotEdmMode();
      }
    }

    /// <summary>
    /// Builds one report group describing the distance corrections and saves it as its own task-log
    /// section. It is called after each successfully logged control-point or station setup. The MSL
    /// factor row appears only when the MSL correction is applied. The scale factor row shows the
    /// entered value when ApplyScaleFactor is set and the instrument's computed value otherwise.
    /// All factors are formatted with six decimals.
    /// </summary>
    private void LogDistanceCorrections()
    {
      IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_DistanceCorrections, LoggerFlags.IncludeVisibleOnReports | LoggerFlags.RequiresHiVisibility);

      // Log values
      ReportGroupItem distCorrectionsGroup = new ReportGroupItem();
      distCorrectionsGroup.AddItem(SCS900Strings.Lbl_ApplyMSLCorrection, (AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue ? SCS900Strings.Btn_Yes : SCS900Strings.Btn_No));
      if (AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue)
      {
        distCorrectionsGroup.AddItem(SCS900Strings.Lbl_MSLFactor, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SCALE_FACTOR).ToString(InstrumentsInterface.TheInstruments.GetMSLScaleFactor(), false, false, 6));
      }

      distCorrectionsGroup.AddItem(SCS900Strings.Lbl_ApplyScaleFactor, SCS900Strings.Btn_Yes);

      if (AtmosphericCorrectionsArgs.ApplyScaleFactor.BoolValue)
      {
        distCorrectionsGroup.AddItem(SCS900Strings.Lbl_ScaleFactorEntered, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SCALE_FACTOR).ToString(AtmosphericCorrectionsArgs.ScaleFactor.DoubleValue, false, false, 6));
      }
      else
      {
        distCorrectionsGroup.AddItem(SCS900Strings.Lbl_ScaleFactorComputed, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SCALE_FACTOR).ToString(InstrumentsInterface.TheInstruments.GetScaleFactor(), false, false, 6));
      }

      logSection.AddReportGroupItem(distCorrectionsGroup);
      logSection.Save();
    }
    #endregion Private Methods
  }

}
