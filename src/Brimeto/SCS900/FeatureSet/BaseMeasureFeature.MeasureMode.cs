/*
 * Switches the feature between measurement modes and keeps the GPS receiver, total station, menus
 * and map in step with the chosen mode. ChangeMeasureMode is the main path: it ignores a repeat of
 * the current mode, stops continuous measuring when leaving a continuous mode with auto measure
 * on, and warns before vehicle modes. It then stores the new mode and only after that pushes it to
 * the receiver antenna height, the mode item, the Enter key text and the plan map. When an
 * instrument is connected, PerformTsModeSetupAndUpdateUI may replace the mode with Standing, sets
 * the instrument mode and recomputes the TSStatusArgs button flags. ChangeMeasureModeUI and
 * GetMenuItem route modes and menu items to the per-mode handlers.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Base.Utilities;
using Brimeto.SCS900.Data.DataAccess.Utilities;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Field;
using Brimeto.SCS900.Framework.GCommand;
using Brimeto.SCS900.Framework.JobData;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Point;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Radio;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FieldWorks;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Settings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Logging;
using Brimeto.SCS900.Framework.Settings;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Sets the measure mode and updates the receiver, instrument and UI state.
        /// </summary>
        /// <param name="eMode">Mode to set</param>
        public virtual void ChangeMeasureMode(MEASUREMODE eMode)
        {
            // eMode is not supported or eMode is current mode
            if (m_measureMode == eMode || !IsModeValidForChange(eMode))
                return;

            // stop continous measuring if needed
            if (IsContinuousMode(m_measureMode) && autoMeasureEnabled)
            {
                // The check above reads m_measureMode before it is overwritten, so this tests
                // whether the mode being left is continuous, not the new one.
                StopContinousMeasuring();
            }

            // After the early return the new mode always differs from the old one, so the warning
            // appears whenever the target is Vehicle or VehicleDynamicTilt.
            if ((eMode == MEASUREMODE.Vehicle && m_measureMode != MEASUREMODE.Vehicle) ||
                (eMode == MEASUREMODE.VehicleDynamicTilt && m_measureMode != MEASUREMODE.VehicleDynamicTilt))
            {
                m_UIFactory.ShowInfoMessage(SCS900Strings.Info_DoNotOperateWhileMovingFormat(NLSmartString.FromFixedText("Change the measure mode")));
            }

            // Stored before the calls below because each of them reads m_measureMode rather than
            // eMode.
            m_measureMode = eMode;
            if (IsGPSConnected())
            {
                // The rover antenna height is sent together with the mode. This is skipped with no
                // GPS connection, so the receiver keeps its previous setting until the next change
                // made while connected.
                GPSInterface.TheReceivers.SetRoverAntennaHeight(GetCurrentPoleHeight(), m_measureMode);
            }

            if (m_ModeItem != null)
            {
                // m_ModeItem can be null, in which case there is no mode item to update; the GPS
                // connection state is passed along with the mode.
                m_ModeItem.SetMeasureMode(m_measureMode, IsGPSConnected());
            }
            SetEnterKeyText();

            MapManager.GetPlanMap().UpdateScreen(new Rectangle(), false);

            // Only with a connected instrument. The setup called here may reset m_measureMode to
            // Standing, so afterwards the stored mode can differ from eMode even though the mode
            // item above was already given eMode.
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument == true)
            {
                // Allow/disable controls if we are supported.
                PerformTsModeSetupAndUpdateUI();
                RefreshHavaWhenDisconnected();
            }
        }

        /// <summary>
        /// Empty hook that PerformTsModeSetupAndUpdateUI calls right after SetInstrumentMode, so an
        /// override sees the final mode, including a Standing fallback.
        /// </summary>
        protected virtual void SetShotEdmMode()
        {
        }

        /// <summary>
        /// Perform measure mode setup for a TS
        /// </summary>
        protected void PerformTsModeSetupAndUpdateUI()
        {
            // Cached for the first checks; later lines reach the same object through
            // InstrumentsInterface.TheInstruments.
            InstrumentsInterface instruments = InstrumentsInterface.TheInstruments;

            // Fallback: a mode the instrument cannot run, for example Scanning on an instrument
            // without scanning support, is replaced by Standing in the shared field itself, not
            // just for this call.
            if (instruments.IsSupportedMeasureMode(m_measureMode) == false)
            {
                m_measureMode = MEASUREMODE.Standing;
            }

            // Set the instrument to the specified mode.
            instruments.SetInstrumentMode(m_measureMode);

            SetShotEdmMode();

            // depending upon instrument mode we need to allow certain buttons
            TSStatusArgs.EnableEDMButton = true;
            // These flags start from instrument capabilities alone; the blocks below only ever
            // turn flags off, never on.
            TSStatusArgs.EnableSearchButton = instruments.HasServo;
            TSStatusArgs.EnableDRButton = instruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_DR);
            TSStatusArgs.EnableAutoLockButton = instruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_First_TSMode);
            TSStatusArgs.EnableLevelingButton = instruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_Level);
            TSStatusArgs.EnableTurnToButton = instruments.HasServo;
            TSStatusArgs.EnableTracklightButton = InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_Tracklight);
            TSStatusArgs.EnableLaserButton = InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_DR);
            TSStatusArgs.EnableJoystickButton = InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_Joystick);

            // If the instrument is in DR mode while Scanning, DRStanding or DRTarget is selected,
            // search is disabled. EnableDRButton is then cleared whenever it was set, so after
            // this block it is false in every case.
            if (TSStatusArgs.EnableDRButton)
            {
                if (InstrumentsInterface.TheInstruments.IsInDRMode)
                {
                    if (m_measureMode == MEASUREMODE.Scanning || m_measureMode == MEASUREMODE.DRStanding || m_measureMode == MEASUREMODE.DRTarget)
                    {
                        TSStatusArgs.EnableSearchButton = false;
                    }
                }
                TSStatusArgs.EnableDRButton = false;
            }

            // Auto lock is turned off in two cases. The first is an instrument with target alarm,
            // in Scanning or a DR mode, with autolock currently off. The second is any continuous
            // mode; for example Walking turns it off regardless of autolock.
            if (TSStatusArgs.EnableAutoLockButton)
            {
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_TargetAlarm))
                {
                    if (m_measureMode == MEASUREMODE.Scanning || m_measureMode == MEASUREMODE.DRStanding ||
                        m_measureMode == MEASUREMODE.DRTarget || m_measureMode == MEASUREMODE.DRAveraging)
                    {
                        if (!InstrumentsInterface.TheInstruments.IsAutolockOn())
                        {
                            TSStatusArgs.EnableAutoLockButton = false;
                        }
                    }
                }

                if (IsContinuousMode(m_measureMode))
                {
                    TSStatusArgs.EnableAutoLockButton = false;
                }
            }

            // The laser button uses the DR capability but is withdrawn while autolock is on.
            if (TSStatusArgs.EnableLaserButton && InstrumentsInterface.TheInstruments.IsAutolockOn())
            {
                TSStatusArgs.EnableLaserButton = false;
            }

            // Continuous modes measure without a separate EDM shot, so the EDM button is disabled
            // for Walking, Vehicle, Scanning and VehicleDynamicTilt.
            if (IsContinuousMode(m_measureMode))
            {
                TSStatusArgs.EnableEDMButton = false;
                InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Instrument_Capable_TargetAlarm);
            }

            // The drawing layer receives the final mode, which may be the Standing fallback rather
            // than the requested one.
            DrawOperation.MeasureMode = m_measureMode;
            MapManager.GetPlanMap().UpdateScreen(new Rectangle(), false);
        }

        /// <summary>
        /// Handle UI for a change in measure mode
        /// </summary>
        /// <param name="mode">New measure mode</param>
        public void ChangeMeasureModeUI(MEASUREMODE mode)
        {
            // Routes a mode to the same handlers the menu items use, passing this feature as
            // sender. EZLevel_TS and EZLevel_GNSS share one handler, and a mode not listed here
            // does nothing.
            switch (mode)
            {
                case MEASUREMODE.Standing:
                    onChangeToStanding(this, new EventArgs());
                    break;
                case MEASUREMODE.Walking:
                    onChangeToWalking(this, new EventArgs());
                    break;
                case MEASUREMODE.Vehicle:
                    onChangeToVehicle(this, new EventArgs());
                    break;
                case MEASUREMODE.VehicleDynamicTilt:
                    OnChangeToVehicleDynamicTilt(this, new EventArgs());
                    break;
                case MEASUREMODE.Averaging:
                    onChangeToAveraging(this, new EventArgs());
                    break;
                case MEASUREMODE.DRAveraging:
                    onChangeToDRAveraging(this, new EventArgs());
                    break;
                case MEASUREMODE.DRStanding:
                    onChangeToStandingDR(this, new EventArgs());
                    break;
                case MEASUREMODE.Scanning:
                    onChangeToScanning(this, new EventArgs());
                    break;
                case MEASUREMODE.Static:
                    onChangeToStaticMode(this, new EventArgs());
                    break;
                case MEASUREMODE.DRTarget:
                    onChangeToDRTarget(this, new EventArgs());
                    break;
                case MEASUREMODE.EZLevel_TS:
                // fall through
                case MEASUREMODE.EZLevel_GNSS:
                    onChangeToEZLevel(this, new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Return quick launch menu item
        /// </summary>
        /// <param name="item">The menu item</param>
        /// <returns>Quick launch item</returns>
        protected override IGCMenuItem GetMenuItem(MenuItems item)
        {
            // Each item gets a label, an icon resource name, a menu folder and a handler. The GPS
            // and TS versions of Walking, Standing and Vehicle differ only in icon and share a
            // handler. The two EZ Level items are identical, and any item not matched falls back
            // to the base class.
            switch (item)
            {
                case MenuItems.MI_MEASURESETTINGS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MeasurementSettings, "measure_settings_png32", (int)MENU_FOLDER.ORG_MEASURE, new EventHandler(onMeasureSettings));

                case MenuItems.MI_CHANGEMEASUREMETHOD:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MeasureMethod, "change_method_png32", (int)MENU_FOLDER.ORG_MEASURE, new EventHandler(onPresentChangeMeasureOptions));

                case MenuItems.MI_WALKING_GPS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Walking, "swd_walking_gps_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToWalking));

                case MenuItems.MI_STANDING_GPS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Standing, "swd_standing_gps_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToStanding));

                case MenuItems.MI_CAR_GPS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Vehicle, "swd_vehicle_gps_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToVehicle));

                case MenuItems.MI_WALKING_TS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Walking, "walking_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToWalking));

                case MenuItems.MI_STANDING_TS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Standing, "standing_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToStanding));

                case MenuItems.MI_CAR_TS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Vehicle, "vehicle_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToVehicle));

                case MenuItems.MI_STATIC:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Static, "static_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToStaticMode));

                case MenuItems.MI_AVERAGING:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Averaging, "averaging_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToAveraging));

                case MenuItems.MI_DRSTANDING:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Standing_DR, "standing_dr_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToStandingDR));

                case MenuItems.MI_SCANNING:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Scanning, "scanning_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToScanning));

                case MenuItems.MI_DR_TARGET:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_DR_Target, "DR-Target_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToDRTarget));

                case MenuItems.MI_DR_AVERAGING:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_DRAveraging, "DR-Average_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToDRAveraging));

                case MenuItems.MI_EZ_LEVEL_TS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_EZ_Level, "EZ_Level_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToEZLevel));
                case MenuItems.MI_EZ_LEVEL_GNSS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_EZ_Level, "EZ_Level_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onChangeToEZLevel));

                case MenuItems.MI_SECOND_SURFACE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_SecondSurface, "secondSurface_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(onSecondSurface));

                case MenuItems.MI_VEHICLE_DYNAMIC_TILT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Lbl_Vehicle_Dynamic_Tilt, "VehicleDynamicTilt_mode_png32", (int)MENU_FOLDER.MEASURE_TYPE, new EventHandler(OnChangeToVehicleDynamicTilt));
            }

            return base.GetMenuItem(item);
        }

        /// <summary>
        /// Returns true for every mode, so IsModeValidForChange never rejects one and only the
        /// equality check in ChangeMeasureMode can block a change.
        /// </summary>
        private bool IsModeAllowed(MEASUREMODE e)
        {
            return true;
        }

        /// <summary>
        /// Walking, Vehicle, Scanning and VehicleDynamicTilt count as continuous; the other listed
        /// modes and any unlisted value return false.
        /// </summary>
        protected bool IsContinuousMode(MEASUREMODE eMeasureMode)
        {
            switch (eMeasureMode)
            {
                case MEASUREMODE.Walking:
                case MEASUREMODE.Vehicle:
                case MEASUREMODE.Scanning:
                case MEASUREMODE.VehicleDynamicTilt:
                    return true;
                case MEASUREMODE.Standing:
                case MEASUREMODE.Static:
                case MEASUREMODE.Averaging:
                case MEASUREMODE.DRStanding:
                case MEASUREMODE.DRTarget:
                case MEASUREMODE.EZLevel_TS:
                case MEASUREMODE.EZLevel_GNSS:
                case MEASUREMODE.DRAveraging:
                    return false;
            }
            return false;
        }

        //Function that prompts the user to store a grid size. Returns false if the process should be abandoned, true if it is okay to go forward
        private bool ValidateGridSize()
        {
            // Grid size is read from the shared measurement settings arguments;
            // NLConstants.MissingValue marks it as not set.
            double dbldata = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingBaseArgs.GridSize.DoubleValue;

            // The loop body runs at most once: after one prompt and one settings dialog the value
            // is either present, which ends the loop with true, or still missing, which returns
            // false.
            while (dbldata == NLConstants.MissingValue)
            {
                m_UIFactory.ShowInfoMessage(SCS900Strings.Msg_EnterGridSize);

                // Opens the measurement settings with null sender and arguments so the user can
                // enter the grid size before it is read again.
                onMeasureSettings(null, null);

                dbldata = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingBaseArgs.GridSize.DoubleValue;
                if (dbldata == NLConstants.MissingValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a measurement settings dialog workflow and returns whatever ExecuteWorkflow
        /// reports for it.
        /// </summary>
        private bool LaunchWorkflowType8()
        {
            IWorkflow pointReferencingWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MeasurementSettingsDialog);
            return ExecuteWorkflow(pointReferencingWorkflow);
        }

        /// <summary>
        /// A mode is valid for change exactly when IsModeAllowed accepts it.
        /// </summary>
        private bool IsModeValidForChange(MEASUREMODE e)
        {
            if (!IsModeAllowed(e))
            {
                return false;
            }
            return true;
        }
    }

}
