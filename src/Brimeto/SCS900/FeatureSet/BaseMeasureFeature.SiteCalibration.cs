/*
 * Handles the calibrate, dynamic-tilt and control-point timer commands of the measure feature, and
 * records which kind of object a feature code should be saved as. The calibrate handler first asks
 * the projection engine whether a calibration exists. If one exists and needs no further input, it
 * offers the calibration report workflow. Otherwise it connects the GPS rover, confirms vehicle
 * dynamic tilt and runs CalibrateRoverSite. CalibrateRoverSite runs the site calibration,
 * reapplies the antenna height, may offer to store the received base position as a control point,
 * and then restores the tilt mode.
 */
namespace Brimeto.SCS900.FeatureSet
{
    #region Using Declarations

    using System;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Base;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Map;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.DeviceManagement;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    #endregion

    /// <summary>
    /// Base class for all Measure features
    /// </summary>
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Handles the calibrate command.
        /// </summary>
        private void OnCalibrateTick(object e,
                                     EventArgs g)
        {
            // All three timer handlers here exit at once while m_StockpileScanTimer is non-null,
            // so these commands are ignored during a stockpile scan.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // Despite its name, this flag holds whether the projection engine reports a
            // calibration, and only then is the report path considered.
            bool bUserWantsCalibration = SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated();
            if (bUserWantsCalibration)
            {
                bool bCalibrationRequiresInput = false;

                NLExtents nlExtents = new NLExtents();
                // Further input is needed when the projection has no horizontal/vertical
                // adjustment and the database returns no points for a default NLExtents.
                if (!SCS900ShapeObjectDB.Instance.GetProjectionEngine().ProjectionHasHVAdjustment())
                {
                    if (SCS900ShapeObjectDB.Instance.GetPoints(nlExtents).Count() == 0)
                    {
                        bCalibrationRequiresInput = true;
                    }
                }

                // An unlocked calibration with no points also needs input, so whenever the point
                // count is zero, one of these two checks sets the flag.
                if (!bCalibrationRequiresInput && !CalibrationArgs.CalibrationLocked.BoolValue && SCS900ShapeObjectDB.Instance.GetPoints(nlExtents).Count() == 0)
                {
                    bCalibrationRequiresInput = true;
                }

                // When the calibration is locked or points exist, the site settings must hold a
                // station variance entry under the calibration group. An empty string read back
                // shows the error that the calibration is not in the site and ends the command.
                if (CalibrationArgs.CalibrationLocked.BoolValue || SCS900ShapeObjectDB.Instance.GetPoints(nlExtents).Count() != 0)
                {
                    string strProps = string.Empty;

                    SiteSettings.Instance.ReadSetting(CalibrationArgs.CalibrationGroup, CalibrationArgs.StaVariance, ref strProps);
                    if (strProps.Length == 0)
                    {
                        m_UIFactory.ShowErrorMessage(SCS900Strings.Err_CalibrationNotInSite);
                        return;
                    }
                }

                // With nothing further required, Ok marks the calibration finalized and opens the
                // calibration workflow in redo mode without saving horizontal measurements. Cancel
                // does nothing more. Either way the rover steps below are not reached.
                if (!bCalibrationRequiresInput)
                {
                    if (m_UIFactory.ShowMessageBox(SCS900Strings.Err_SiteCalibratedViewReport, MessageBoxType.OkCancel) == MessageBoxResultType.Ok)
                    {
                        WorkflowArgsQuickModifier argsCal = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CalibrationArgs));
                        argsCal.SetBoolValue(CalibrationArgs.CalibrationFinalized, true);

                        IWorkflow measWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CALIBRATION);
                        measWorkflow.Args.SetData(MeasureArgs.RedoMode, true);
                        measWorkflow.Args.SetData(MeasureArgs.HorMeasSave, false);
                        ExecuteWorkflow(measWorkflow);
                    }

                    return;
                }
            }

            // Reached when there is no calibration, or when the calibration still needs input. If
            // the connect attempt fails the command ends; if it succeeds, the command continues.
            if (!IsGPSConnected())
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_RoverConnectionRequired);

                if (!ConnectToGps(false, false))
                {
                    return;
                }
            }

            if (!IsUserConfirmVehicleDynamicTilt())
            {
                return;
            }

            // The tilt mode goes from the current measure mode to Rotational before calibration.
            // CalibrateRoverSite switches it on to RotationalWithRid afterwards when
            // IsSwitchingVehicleDynamicTiltMode reports true.
            SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.Rotational);

            // Bench or Calibrate the Rover
            CalibrateRoverSite();
        }

        /// <summary>
        /// This method will calibrate the rover offset using different method.
        /// The method uses is based on the last correction method number.
        /// </summary>
        private void CalibrateRoverSite()
        {
            // The correction type comes from the receivers at call time. An RTX correction stops
            // here with an error, before any arguments are changed.
            GPSCorrectionTypes lastCorrectionMethod = GPSInterface.TheReceivers.CurrentCorrectionType;

            // RTX is not available!!!
            if (lastCorrectionMethod == GPSCorrectionTypes.RTX)
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_UnableToCalibrateWithRtx);
                return;
            }

            // With base-anywhere in use, the bench-my-rover north, east and elevation deltas are
            // reset to 0.0 before the site calibration runs.
            if (GPSInterface.TheReceivers.UsingBaseAnywhere)
            {
                WorkflowArgsQuickModifier argsModBenchMyRover = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BenchMyRoverArgs));
                argsModBenchMyRover.SetDoubleValue(BenchMyRoverArgs.DeltaNorthing, 0.0);
                argsModBenchMyRover.SetDoubleValue(BenchMyRoverArgs.DeltaEasting, 0.0);
                argsModBenchMyRover.SetDoubleValue(BenchMyRoverArgs.DeltaElevation, 0.0);
            }

            bool fbenched = DoSiteCalibration();

            // The rover antenna height is set from the current pole height and measure mode
            // whether or not the calibration returned true.
            GPSInterface.TheReceivers.SetRoverAntennaHeight(GetCurrentPoleHeight(), m_measureMode);

            if (fbenched)
            {
                // The base location is offered as a control point only when DoSiteCalibration
                // returned true and the stored last correction method is one of the listed integer
                // values. Any other value skips the offer.
                if (ConnectGPSArgs.LastCorrectionMethod.IntValue == 2 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 1 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 0 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 5 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 8 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 11 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 12 ||
                    ConnectGPSArgs.LastCorrectionMethod.IntValue == 14)
                {
                    SaveBaseLocationAsControlPoint();
                }
            }

            if (IsSwitchingVehicleDynamicTiltMode())
            {
                m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeToDynamicTiltReset, MessageBoxType.Ok);
                SwitchVehicleDynamicTiltMode(MEASUREMODE.Rotational, MEASUREMODE.RotationalWithRid);
            }
        }

        /// <summary>
        /// Offers to save the received base location as a control point.
        /// </summary>
        private void SaveBaseLocationAsControlPoint()
        {
            // MissingValue marks an absent coordinate. If any of the three received base values
            // equals it, the method returns without a prompt.
            const double undefinedValue = NLConstants.MissingValue;

            double fxBase = ConnectGPSArgs.ReceivedBaseLatitude.DoubleValue;
            double fyBase = ConnectGPSArgs.ReceivedBaseLongitude.DoubleValue;
            double fzBase = ConnectGPSArgs.ReceivedBaseHeight.DoubleValue;

            if (fxBase == undefinedValue || fyBase == undefinedValue || fzBase == undefinedValue)
            {
                return;
            }

            double fNorth, fEast, fElev;

            // If the geodetic-to-plane conversion fails, the method also returns silently.
            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().GeodeticToPlaneCoordinate(fxBase, fyBase, fzBase, out fNorth, out fEast, out fElev) == false)
            {
                return;
            }

            NLLocation locBase = null;

            // A north or east value not greater than MissingValue leaves a default NLLocation. The
            // Is3d check below then decides whether anything can be saved.
            if (fNorth > undefinedValue && fEast > undefinedValue)
            {
                locBase = new NLLocation(fEast, fNorth, fElev);
            }
            else
            {
                locBase = new NLLocation();
            }

            // The prompt appears only for a 3D location, and any result other than Ok abandons the
            // save.
            if (!locBase.Is3d() || (m_UIFactory.ShowMessageBox(SCS900Strings.Msg_SaveBaseLocationAsControlPt, MessageBoxType.OkCancel) != MessageBoxResultType.Ok))
            {
                return;
            }

            // When the received base name is null or empty, the localized base label is used
            // instead.
            string controlName = ConnectGPSArgs.ReceivedBaseName.StringValue;
            if (string.IsNullOrEmpty(controlName))
            {
                controlName = SCS900Strings.Value_Base.ToString();
            }

            // On a name clash the user is shown the next available name in an Ok-only box, and
            // that name is used. The save cannot be cancelled at this step.
            if (SCS900ShapeObjectDB.Instance.GetPointByName(controlName) != null)
            {
                string nextAvail = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(controlName);

                m_UIFactory.ShowMessageBox(SCS900Strings.Err_PtNameExistsNextIsFormat(NLSmartString.FromFixedText(nextAvail)), MessageBoxType.Ok);

                controlName = nextAvail;
            }

            // The point is stored with the last base point code and drawn on the plan map at once,
            // rather than on a later refresh.
            IGCPoint pt = SCS900ShapeObjectDB.Instance.AppendControlPoint(locBase, controlName, ConnectGPSArgs.LastBasePointCode.StringValue);

            MapManager.GetPlanMap().DrawPointImmediately(pt);
        }

        /// <summary>
        /// Switches to the GPS measure feature once the user confirms vehicle dynamic tilt, and
        /// does nothing while a stockpile scan timer exists.
        /// </summary>
        private void OnDynamicTiltTimerTick2(object e,
                                             EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            if (!IsUserConfirmVehicleDynamicTilt())
            {
                return;
            }

            SwitchMode(FEATURE_TYPE.GPSMeasure);
        }

        private void OnControlPointTimerTick(object e,
                                             EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // The control point command is refused while a GPS receiver is connected; the message
            // says a total station is required.
            bool bTC = GPSInterface.TheReceivers.IsReceiverConnected();
            if (bTC)
            {
                m_UIFactory.ShowMessageBox(SCS900Strings.Err_FeatureRequiresTotalStation, MessageBoxType.Cancel);

                return;
            }

            if (!EnsureDeviceConnected())
            {
                return;
            }

            // ExistingPoint, and StationSetup when an instrument is connected without a valid
            // station setup, are set only for the duration of SetUpConnectedDevices. They are
            // cleared afterwards, so later workflows do not inherit them.
            WorkflowArgsQuickModifier setupArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ControlPointArgs));

            setupArgs.SetBoolValue(ControlPointArgs.ExistingPoint, true);

            if (IsInstrumentConnected() && !InstrumentsInterface.TheInstruments.StationSetupValid)
            {
                setupArgs.SetBoolValue(ControlPointArgs.StationSetup, true);
            }

            SetUpConnectedDevices();

            setupArgs.SetBoolValue(ControlPointArgs.ExistingPoint, false);
            setupArgs.SetBoolValue(ControlPointArgs.StationSetup, false);
        }

        /// <summary>
        /// Helper function to update SaveObjectWorkflowArgs based on isSurface field of a fxlcode.
        /// </summary>
        /// <param name="fxlCode">
        /// The fxlCode.
        /// </param>
        protected void UpdateFxlCodeTypeInSettings(FxlCode fxlCode)
        {
            // Writes the save-object settings from two properties of the code: whether it is a
            // point feature code, and whether it belongs to a surface.
            bool isSurface = fxlCode.IsCodeInSurface();

            bool isCodeRequirePointFeatureUIFlowToCreateObject = fxlCode.IsPointFeatureCode();

            // A point feature code is saved as a Point. Surface codes get the stockpile point
            // position type, and other codes get the feature point type.
            if (isCodeRequirePointFeatureUIFlowToCreateObject)
            {
                var argsModStockpile = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
                argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)SaveWorkflowObjectType.Point);
                if (isSurface)
                {
                    argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LastPointType, (int)SaveWorkflowPointType.StockpilePointPosition);
                }
                else
                {
                    argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LastPointType, (int)SaveWorkflowPointType.FeaturePoint);
                }
            }
            else
            {
                // Any other code is saved as a Line. Surface lines use the stockpile point
                // sequence group with the line point sub-type, and other lines use the line point
                // sequence group with the Unknow sub-type. IsSurfaceLine is written only on this
                // branch, so the point branch leaves its earlier value unchanged.
                WorkflowArgsQuickModifier argsModStockpile = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
                argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)SaveWorkflowObjectType.Line);
                if (isSurface)
                {
                    argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LineDataGroup, (int)ProcessLineType.StockpilePointSequence);
                    argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LinePointSubType, (int)ProcessLineType.LinePointSequence);
                }
                else
                {
                    argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LineDataGroup, (int)ProcessLineType.LinePointSequence);
                    argsModStockpile.SetIntValue(SaveObjectWorkflowArgs.LinePointSubType, (int)ProcessLineType.Unknow);
                }

                argsModStockpile.SetBoolValue(SaveObjectWorkflowArgs.IsSurfaceLine, isSurface);
            }
        }
    }
}
