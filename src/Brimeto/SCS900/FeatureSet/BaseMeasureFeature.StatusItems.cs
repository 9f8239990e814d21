/*
 * Keeps the measure feature's live measurement data and status bar items in step with the
 * connected total station and GPS receiver. Instrument handlers copy angles, distances and shots
 * into m_InstrumentMeasurement and then call the matching optional callback. Lock changes refresh
 * the measure alerts and, when autolock has lost its target, clear the shown position. GPS status
 * events drive the out-of-tolerance blink flags, the GPS battery status and the GPS item's
 * precision, solution, correction method and connection indicators. The UI timer refreshes the
 * total station item, and disconnecting resets the map locations, the blink flags and the thread
 * execution state.
 */
using System;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    ///     Base implementation of Feature Interface for Measure
    /// </summary>
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Both early returns skip the alert refresh as well as the position clearing: nothing
        /// happens while target loss is ignored or while the main form is showing menus. The alert
        /// update is queued with BeginInvoke on the active form, so it runs on that form's UI
        /// thread.
        /// </summary>
        private void UpdateLockState(bool e_LockState)
        {
            if (ignoreTargetLost)
            {
                return;
            }

            if (m_UIFactory.GetMainForm().ShowingMenus())
            {
                return;
            }

            ((IGCUIControl) m_UIFactory.GetActiveForm()).BeginInvoke(new Action(UpdateMeasureAlerts));

            // The position is cleared only when autolock is on and the instrument is no longer
            // locked on a target; with autolock off, or still locked, the last location stays in
            // place.
            if (!InstrumentsInterface.TheInstruments.IsAutolockOn() || InstrumentsInterface.TheInstruments.IsLockedOnTarget())
            {
                return;
            }

            // The drawing operations, the position handling and the temporary objects each get the
            // invalid location, so none of them keeps showing a stale point.
            drawOperations.CurrentLocation = NLLocation.GetInvalidLoc();
            this.PositionUpdated(null, null, NLLocation.GetInvalidLoc());
            UpdateTempObjects(NLLocation.GetInvalidLoc());
        }

        private void OnInstrumentConnectionChanged(object e_sender, InstrumentsInterface.InstrumentConnectionEventArgs e_Info)
        {
            // Any call that arrives while InitializeConnection is still running returns here
            // without initializing, firing handlers or refreshing the status item.
            if (connectionBusy)
            {
                return;
            }

            connectionBusy = true;
            InstrumentsInterface.TheInstruments.InitializeConnection(e_Info.Connection);
            connectionBusy = false;

            // The connection-found handlers run only after InitializeConnection has returned, and
            // the total station item is refreshed after them.
            if (instrumentConnectionFoundHandlers != null)
            {
                instrumentConnectionFoundHandlers();
            }

            UpdateTSStatusItem();
        }

        /// <summary>
        ///     Called when new HA and VA angles are received.
        /// </summary>
        /// <param name="ha">The HA angle.</param>
        /// <param name="va">The VA angle.</param>
        protected virtual void OnNewHAVA(double ha, double va)
        {
            // The handlers take no arguments, so they cannot see ha and va directly;
            // OnInstrumentAnglesChanged stores both angles in m_InstrumentMeasurement before
            // calling this method.
            if (havaHandlers != null)
            {
                havaHandlers();
            }
        }

        private void OnInstrumentAnglesChanged(object e_sender, InstrumentsInterface.DoubleValueEventArg e_Ha)
        {
            // The angles are read from the instrument's last taken values rather than from e_Ha.
            // Both are stored before OnNewHAVA, so an override or handler sees a matching pair.
            var haangle = InstrumentsInterface.TheInstruments.LastTakenHAngle;
            var vaangle = InstrumentsInterface.TheInstruments.LastTakenVAngle;
            m_InstrumentMeasurement.SetRawHA(haangle);
            m_InstrumentMeasurement.SetRawVA(vaangle);
            OnNewHAVA(haangle, vaangle);
        }

        private void OnDistanceValueChanged(object e_sender, InstrumentsInterface.DoubleValueEventArg e_SD)
        {
            // The value is stored before the callback runs, so the callback can read the new
            // distance from m_InstrumentMeasurement.
            m_InstrumentMeasurement.SetSD(e_SD.Value);

            if (onNewSdCallback != null)
            {
                onNewSdCallback();
            }
        }

        private void OnNewShotData(object e_sender, InstrumentsInterface.NewShotDataEventArgs e_ShotData)
        {
            // As with distances, the shot is stored first and the callback is invoked afterwards.
            m_InstrumentMeasurement.SetShot(e_ShotData.ShotData);

            if (onNewShotCallback != null)
            {
                onNewShotCallback();
            }
        }

        protected override void OnUITimer(object sender, EventArgs e)
        {
            // The base tick runs first; the total station item is then polled on every tick, not
            // only when connection events arrive.
            base.OnUITimer(sender, e);
            UpdateTSStatusItem();
        }

        public void UpdateTSStatusItem()
        {
            // With no total station item created, this is a no-op.
            if (m_TSItem != null)
            {
                TSStatusHelper.UpdateTSStatus(m_TSItem);
            }
        }

        public override void UpdateBatteryItem()
        {
            if (m_BatteryItem != null)
            {
                // The battery item is given the current GPS connection state along with the item
                // itself.
                BatteryStatusHelper.UpdateBatteryItem(m_BatteryItem, IsGPSConnected());
            }
        }

        public void GPSManager_NewSatInfo(object send, SatInfoUpdateEventArg SatInfoArgs)
        {
            if (m_GpsItem != null)
            {
                // Shows the number of satellites used in the position solution.
                m_GpsItem.SetGPSNumber(SatInfoArgs.Data.m_iNumSatsUsedInPos);
            }
        }

        /// <summary>
        /// Maps a solution type to display text. Unknown yields an empty string, each expired
        /// variant shares its label with the live one, tracker and seed-lost share one label, and
        /// any unlisted value falls back to the enum name.
        /// </summary>
        private string GetSolutionTypeText(rtkSolutionType aSolType)
        {
            switch (aSolType)
            {
                case rtkSolutionType.RTK_SOLUTION_UNKNOWN:
                    return string.Empty;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_PHASE3_G4:
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_PHASE3_G4_EXPIRED:
                    return SCS900Strings.SolutionTypeOmniStarG4;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_VBS:
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_VBS_EXPIRED:
                    return SCS900Strings.SolutionTypeOmniStar;
                case rtkSolutionType.RTK_SOLUTION_RTK:
                    return SCS900Strings.SolutionTypeRTK;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_RTK:
                    return SCS900Strings.SolutionTypeOmniStarRTK;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_PHASE3_G2:
                    return SCS900Strings.SolutionTypeOmniStarG2;
                case rtkSolutionType.RTX_SOLUTION_CDGPS_NOT_CONVERGED:
                    return SCS900Strings.SolutionTypeCDGPSNotConverged;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_PHASE3:
                    return SCS900Strings.SolutionTypeOmniStarXP;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_FLOAT_CONV:
                    return SCS900Strings.SolutionTypeOmniStarFloatConv;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_FLOAT:
                    return SCS900Strings.SolutionTypeOmniStarFloat;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_HP:
                    return SCS900Strings.SolutionTypeOmniStarHP;
                case rtkSolutionType.RTX_SOLUTION_TRACKER:
                case rtkSolutionType.RTX_SOLUTION_SEED_LOST:
                    return SCS900Strings.SolutionTypeSeedLost;
                default:
                    return aSolType.ToString();
            }
        }

        public void GPSManager_NewStatusData(object sender, StatusUpdateEventArg NewStatusDataArgs)
        {
            // The accuracy check applies only when the last setup mode's IntValue is 1. It reads
            // gpsRtkStatus before the assignment further down, so it tests the status from the
            // previous event, not the one just received.
            var bounce = WorkflowArgs.ConnectGPSArgs.LastSetupMode.IntValue == 1;
            var tempOutOfAccuracy = false;
            if (bounce && gpsRtkStatus != null)
            {
                tempOutOfAccuracy = gpsRtkStatus.m_bValidData && WorkflowArgs.ConnectGPSArgs.IsGpsPositionOutOfAccuracy(
                    GPSInterface.TheReceivers.IsUsingNmea(), gpsRtkStatus.m_dHRms, gpsRtkStatus.m_dVRms);
            }

            if (UIFactory.BlinkGpsOutOfToleranceOn != tempOutOfAccuracy)
            {
                UIFactory.BlinkGpsOutOfToleranceOn = tempOutOfAccuracy;
            }

            // While the out-of-tolerance flag is on, the Now flag flips on every status event, so
            // the blink follows the rate at which status arrives: three events give true, false,
            // true.
            if (UIFactory.BlinkGpsOutOfToleranceOn)
            {
                UIFactory.BlinkGpsOutOfToleranceNow = !UIFactory.BlinkGpsOutOfToleranceNow;
            }
            gpsRtkStatus = NewStatusDataArgs.Data;

            // The GPS battery status is set from each new status, even when no GPS item exists.
            if (gpsRtkStatus != null)
            {
                BatteryStatusHelper.SetGPSBatteryStatus(gpsRtkStatus.m_iBattery);
            }

            if (m_GpsItem == null)
            {
                return;
            }

            // The correction error starts from the helper's result and the steps below can only
            // raise it to true.
            var correctionType = GPSInterface.TheReceivers.CurrentCorrectionType;
            bool correctionMethodError = GpsStatusHelper.IsCorrectionStatusError();
            NLSmartString horzPrecision;
            NLSmartString vertPrecision;
            bool gpsConnected;
            var solutionType = rtkSolutionType.RTK_SOLUTION_UNKNOWN;
            // With valid data, both precisions are formatted through their precision formatters,
            // the solution type is kept and the gpsConnected flag is false. Invalid data shows N/A
            // for both, keeps the unknown solution type and sets the flag to true.
            if (NewStatusDataArgs.Data.m_bValidData)
            {
                var tempHorzPrecision = NewStatusDataArgs.Data.m_dHRms;
                var tempVertPrecision = NewStatusDataArgs.Data.m_dVRms;
                horzPrecision = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzPrecision_Abbr,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalPrecision).ToString(tempHorzPrecision, false, false));

                vertPrecision = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertPrecision_Abbr,
                                                                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalPrecision).
                                                                            ToString(tempVertPrecision, false, false));
                solutionType = NewStatusDataArgs.Data.SolutionType;
                gpsConnected = false;

                // An RTX correction whose solution reports seed lost counts as a correction error
                // even though the data is valid.
                if (correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_RTX &&
                    solutionType == rtkSolutionType.RTX_SOLUTION_SEED_LOST)
                {
                    correctionMethodError = true;
                }
            }
            else
            {
                horzPrecision = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzPrecision_Abbr, SCS900Strings.Value_N_A);
                vertPrecision = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertPrecision_Abbr, SCS900Strings.Value_N_A);
                gpsConnected = true;
            }

            // For these six correction types, invalid status data marks the correction method as
            // failing; any other type keeps the helper's result and the RTX rule above.
            if (correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_BEACON ||
                correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_IBSS ||
                correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_OMNISTAR_VBS ||
                correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_CDGPS ||
                correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_OMNISTAR_XP ||
                correctionType == GPSCorrectionTypes.GPS_CORRECTION_TYPES_SCAR)
            {
                if (gpsConnected)
                {
                    correctionMethodError = true;
                }
            }

            // The item receives the negated flag, so valid data shows as connected and invalid
            // data as not connected.
            m_GpsItem.SetGPSConnection(!gpsConnected);
            m_GpsItem.SetPrecision(horzPrecision, vertPrecision, solutionType);
            m_GpsItem.SetGPSCorrectionMethod(correctionType);
            m_GpsItem.SetCorrectionMethodStatus(!correctionMethodError);

            // On invalid data the position is cleared through PositionUpdated with the invalid
            // location.
            if (gpsConnected)
            {
                PositionUpdated(null, null, NLLocation.GetInvalidLoc());
            }
        }

        /// <summary>
        /// Uses the station location only when an instrument or emulator is connected, the station
        /// setup is valid and the cross-section view is not active; in any other case the location
        /// is invalid. The result goes to the drawing operations and the plan map, and the map then
        /// redraws.
        /// </summary>
        private void UpdateCurrentLocation()
        {
            NLLocation currentLoc = NLLocation.GetInvalidLoc();
            if ((InstrumentsInterface.TheInstruments.ConnectedToInstrument || InstrumentsInterface.TheInstruments.ConnectedToEmulator) &&
                InstrumentsInterface.TheInstruments.StationSetupValid && !IsInXSView)
            {
                currentLoc = InstrumentsInterface.TheInstruments.CurrentStation.Location;
            }

            tsDrawOps.CurrentTsLocation = currentLoc;

            MapManager.GetPlanMap().SetCurrentTSLocation(currentLoc);
            ((IGCMap) MapManager.GetPlanMap()).UpdateScreen(new System.Drawing.Rectangle(), false);
        }

        private void CreateAndRunWorkflow()
        {
            // With the emulator connected no detect-and-connect workflow is created; in both cases
            // the instrument is disconnected afterwards, without auto connect.
            if (!InstrumentsInterface.TheInstruments.ConnectedToEmulator)
            {
                var workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.DETECT_AND_CONNECTION_INSTRUMENT);

                ExecuteWorkflow(workflow);
            }

            DisconnectInstrument(false);
        }

        private void DisconnectInstrument(bool e_AutoConnect)
        {
            // The instrument is disconnected before the locations are reset, so
            // UpdateCurrentLocation sees the instrument's new connection state.
            InstrumentsInterface.TheInstruments.DisconnectFromInstrument(e_AutoConnect, true);
            drawOperations.CurrentLocation = NLLocation.GetInvalidLoc();
            ((IGCMap) MapManager.GetPlanMap()).SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
            UpdateCurrentLocation();
            // Both blink flags are cleared so no blinking is left over from the disconnected
            // instrument.
            UIFactory.BlinkActivePlusFreezingModeOn = false;
            UIFactory.BlinkActivePlusFreezingModeNow = false;
            // Finishes the disconnect by passing the combined ES_SYSTEM_REQUIRED and ES_CONTINUOUS
            // flags to SetThreadExecutionState.
            InstrumentsInterface.SetThreadExecutionState((uint) (InstrumentsInterface.NativeExecutionState.ES_SYSTEM_REQUIRED | InstrumentsInterface.NativeExecutionState.ES_CONTINUOUS));
        }
    }
}
