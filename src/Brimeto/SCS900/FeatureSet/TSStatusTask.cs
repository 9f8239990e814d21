/*
 * Drives a total-station control panel: it builds buttons and value rows, mirrors the instrument's
 * laser, autolock, DR, tracklight and EDM states, and shows the latest angles and distances.
 * OnCreatePanel builds the controls, paints them once with m_bIsInitializing set, and then
 * subscribes to instrument events. OnDestroyPanel removes the same subscriptions. Every instrument
 * event runs UpdateTSStatus, which reads the current states and pushes them through the Set*
 * methods; each Set* method skips its repaint when the value has not changed. Button handlers
 * change the instrument first and update the display only when the instrument call reports
 * success. Some also save the new setting into the connect-instrument workflow args.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.Instrument;
using System.Windows.Forms;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.DataModel;
using System.Threading;
using System.Drawing;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Position;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class TSStatusTask : WorkflowPanelTask
    {
        /// <summary>
        /// User-chosen correction added to the raw horizontal angle before display. It starts at 0,
        /// so the raw angle is shown until SetHAClicked computes a new offset.
        /// </summary>
        protected double m_dHAOffset;
        /// <summary>
        /// Raw horizontal angle from the last shot, without the offset. It stays missing until a
        /// measurement supplies one, and SetHAClicked refuses to run while it is missing.
        /// </summary>
        protected double m_dHA = NLConstants.MissingValue;
        protected bool m_bIsInitializing;
        protected bool m_bLastIsLaserOn;
        /// <summary>
        /// Cached display states that let the Set* methods skip redundant repaints when an event
        /// repeats the same value.
        /// </summary>
        protected bool m_bLastIsAutoLockOn;
        protected bool m_bLastDRModeOn;
        protected InstrumentsInterface.TrackLight m_lastTrackLight;
        protected InstrumentsInterface.EdmModes m_lastEdmMode;

        /// <summary>
        /// Latest formatted text for each value, kept whether or not it is on screen, so
        /// SetHDVDFlag can swap in current values when toggling. Each starts as the missing-value
        /// text.
        /// </summary>
        protected NLSmartString m_HDText =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasDistDeltaToUser)
                    .ToString(NLConstants.MissingValue, false, false));
        protected NLSmartString m_VDText =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasVertDistDeltaToUser)
                    .ToString(NLConstants.MissingValue, false, false));
        protected NLSmartString m_HAText =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HA,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser)
                    .ToString(NLConstants.MissingValue, false, false));
        protected NLSmartString m_VAText =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VA,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleToUser)
                    .ToString(NLConstants.MissingValue, false, false));
        protected NLSmartString m_SDText =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasDistDeltaToUser)
                    .ToString(NLConstants.MissingValue, false, false));

        /// <summary>
        /// Accumulates HA/VA, SD and shot data from the separate instrument events, so that
        /// UpdateTSStatusShot always sees the most recent value of each.
        /// </summary>
        protected BaseInstrumentMeasurement m_InstrumentMeasurement = new BaseInstrumentMeasurement();

        /// <summary>
        /// False shows VA in m_VA and SD in m_SD; true shows HD and VD in those same two controls.
        /// </summary>
        protected bool m_bShowHDVD = false;

        public IGCBitmapButtonControl m_DRControl;
        public IGCBitmapButtonControl m_EdmModeControl;
        public IGCBitmapButtonControl m_TracklightControl;
        public IGCBitmapButtonControl m_LevelControl;
        public IGCBitmapButtonControl m_AutoLockControl;
        public IGCBitmapButtonControl m_TurnToControl;
        public IGCBitmapButtonControl m_SearchControl;
        public IGCBitmapButtonControl m_LaserControl;
        public IGCBitmapButtonControl m_JoystickControl;
        public IGCStaticTextControl m_HA;
        public IGCStaticTextControl m_VA;
        public IGCStaticTextControl m_SD;

        public IGCButtonGroupControl m_ButtonGroupHA;
        public IGCButtonGroupControl m_ButtonGroupVASD;

        /// <summary>
        /// In portrait, m_RowVAHDV holds the VA/HD value and m_RowVASD holds the SD/VD value. In
        /// landscape, all three controls sit in m_RowVAHDV and m_RowVASD is created but left empty.
        /// </summary>
        private IGCCompoundControl m_RowHA;
        private IGCCompoundControl m_RowVAHDV;
        private IGCCompoundControl m_RowVASD;

        /// <summary>
        /// Disabled around each modal workflow started from this panel and re-enabled afterwards.
        /// </summary>
        public System.Windows.Forms.Timer m_TimerForUpdatingBatteryStatus;

        /// <summary>
        /// Labels the action button as Measure and attaches TakeMeasurementCommand, so taking a
        /// measurement goes through that command, while OnAction itself does nothing.
        /// </summary>
        public TSStatusTask(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Measure);
            SetPostCommand(new TakeMeasurementCommand(this));
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_TotalStationStatus; }
        }

        /// <summary>
        /// This panel shows none of the shared status-bar items.
        /// </summary>
        public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
        {
            return WorkflowPanelTask.StatusItemVisible.NONE;
        }

        /// <summary>
        /// Shows On in red or Off in black on the laser button and forces a repaint. After
        /// initialization, a call with the cached state returns at once.
        /// </summary>
        public void SetLaser(bool bOn)
        {
            if (!m_bIsInitializing && bOn == m_bLastIsLaserOn) // Following might not work during initializing
                return;

            if (bOn)
            {
                m_LaserControl.Text = SCS900Strings.Value_SettingOn;
                m_LaserControl.TextColor = Color.Red;

            }
            else
            {
                m_LaserControl.Text = SCS900Strings.Value_SettingOff;
                m_LaserControl.TextColor = Color.Black;
            }
            m_bLastIsLaserOn = bOn;
            m_LaserControl.Invalidate(m_LaserControl.ClientRectangle);
            m_LaserControl.Update();
        }

        /// <summary>
        /// Besides showing the autolock state, it disables the laser button while autolock is on
        /// and re-enables it when autolock is off. Both buttons are therefore repainted.
        /// </summary>
        public void SetAutoLock(bool bOn)
        {
            if (!m_bIsInitializing && bOn == m_bLastIsAutoLockOn) // Following might not work during initializing
                return;

            if (bOn)
            {
                m_AutoLockControl.Text = SCS900Strings.Value_SettingOn;
                m_AutoLockControl.TextColor = Color.Red;
                m_LaserControl.Enabled = false;
            }
            else
            {
                m_AutoLockControl.Text = SCS900Strings.Value_SettingOff;
                m_AutoLockControl.TextColor = Color.Black;
                m_LaserControl.Enabled = true;
            }

            m_bLastIsAutoLockOn = bOn;

            m_AutoLockControl.Invalidate(m_AutoLockControl.ClientRectangle);
            m_AutoLockControl.Update();
            m_LaserControl.Invalidate(m_LaserControl.ClientRectangle);
            m_LaserControl.Update();
        }

        /// <summary>
        /// Shows the DR state as On in red or Off in black, caching it to skip repeats.
        /// </summary>
        public void SetDRMode(bool bOn)
        {
            if (!m_bIsInitializing && bOn == m_bLastDRModeOn) // Following might not work during initializing
                return;

            if (bOn)
            {
                m_DRControl.Text = SCS900Strings.Value_SettingOn;
                m_DRControl.TextColor = Color.Red;
            }
            else
            {
                m_DRControl.Text = SCS900Strings.Value_SettingOff;
                m_DRControl.TextColor = Color.Black;
            }
            m_bLastDRModeOn = bOn;

            m_DRControl.Invalidate(m_DRControl.ClientRectangle);
            m_DRControl.Update();
        }

        /// <summary>
        /// Maps the tracklight state to text and colour in two passes. On shows Normal if the
        /// instrument supports a high mode, otherwise On, both in red. Any other value first gets
        /// High in light green. The second check then overwrites Off with Off in black, so only
        /// High keeps the green High text.
        /// </summary>
        public void SetTrackLight(InstrumentsInterface.TrackLight trackLight)
        {
            if (!m_bIsInitializing && trackLight == m_lastTrackLight) // Following might not work during initializing
                return;

            if (trackLight == InstrumentsInterface.TrackLight.On)
            {
                m_TracklightControl.Text =
                        InstrumentsInterface.TheInstruments.SupportsTracklightHighMode() ?
                                SCS900Strings.Value_Tracklight_Normal : SCS900Strings.Value_SettingOn;
                m_TracklightControl.TextColor = Color.Red;
            }
            else
            {
                m_TracklightControl.Text = SCS900Strings.Value_Tracklight_High;
                m_TracklightControl.TextColor = Color.LightGreen;
            }

            if (trackLight == InstrumentsInterface.TrackLight.Off)
            {
                m_TracklightControl.Text = SCS900Strings.Value_SettingOff;
                m_TracklightControl.TextColor = Color.Black;
            }

            m_lastTrackLight = trackLight;

            m_TracklightControl.Invalidate(m_TracklightControl.ClientRectangle);
            m_TracklightControl.Update();
        }

        /// <summary>
        /// The cached mode is updated before the switch. Only Standard and DR change the button
        /// text, so any other mode leaves the previous text but is still cached.
        /// </summary>
        public void UpdateEDMMode(InstrumentsInterface.EdmModes edmMode)
        {
            if (!m_bIsInitializing && edmMode == m_lastEdmMode) // Following might not work during initializing
                return;

            m_lastEdmMode = edmMode;

            switch (edmMode)
            {
                case InstrumentsInterface.EdmModes.Standard:
                    m_EdmModeControl.Text = SCS900Strings.Value_Edm_Standard_Abbr;
                    break;

                case InstrumentsInterface.EdmModes.DR:
                    m_EdmModeControl.Text = SCS900Strings.Value_Edm_Tracking_Abbr;
                    break;
            }
            m_EdmModeControl.Invalidate(m_EdmModeControl.ClientRectangle);
            m_EdmModeControl.Update();
        }

        /// <summary>
        /// Polls each instrument state and applies it only when its getter reports success, except
        /// autolock and EDM mode, which are read directly. If any call throws, the catch shows
        /// every state as off or standard, as if disconnected. The stored measurement is
        /// redisplayed in both paths.
        /// </summary>
        public void UpdateTSStatus()
        {
            try
            {
                // Assume results will be ok if connected
                bool ret;
                bool bState;
                // bState is reused for the DR query below, so it is applied here before being
                // overwritten.
                ret = InstrumentsInterface.TheInstruments.GetLaserPointerState(out bState);
                if (ret)
                    SetLaser(bState);

                InstrumentsInterface.TrackLight trackLight = InstrumentsInterface.TrackLight.Off;
                if (InstrumentsInterface.TheInstruments.GetTracklightState(out trackLight))
                    SetTrackLight(trackLight);

                SetAutoLock(InstrumentsInterface.TheInstruments.IsAutolockOn());
                if (InstrumentsInterface.TheInstruments.GetDRState(out bState))
                    SetDRMode(bState);

                UpdateEDMMode(InstrumentsInterface.TheInstruments.ShotEdmMode);
                // m_InstrumentMeasurement is created with the object and never reassigned here, so
                // this call always takes the non-null branch.
                UpdateTSStatusShot(m_InstrumentMeasurement);
            }
            catch
            {
                // Reset values as no connection
                bool bOn = false;
                SetLaser(bOn);
                SetAutoLock(bOn);
                SetDRMode(bOn);
                SetTrackLight(InstrumentsInterface.TrackLight.Off);
                UpdateEDMMode(InstrumentsInterface.EdmModes.Standard);
                UpdateTSStatusShot(m_InstrumentMeasurement);
            }
        }

        /// <summary>
        /// Formats each value of a measurement and routes it through the Set* methods, which decide
        /// what is visible. A null measurement shows every value as missing and clears m_dHA.
        /// </summary>
        public void UpdateTSStatusShot(BaseInstrumentMeasurement measurement)
        {
            if (measurement != null)
            {
                double valueRawHD = measurement.GetRawHD();
                double valueRawHA = measurement.GetRawHA();
                double valueRawVD = measurement.GetRawVD();
                double valueRawVA = measurement.GetRawVA();
                double valueSD = measurement.GetSD();

                // Current HA
                m_dHA = valueRawHA;
                double valueHA = valueRawHA;
                // The offset is added only to a real angle, so a missing HA stays missing. For
                // example, raw 10° with offset 80° displays 90°.
                if (!NLConstants.IsMissingValue(valueRawHA))
                    valueHA += m_dHAOffset;

                SetSD(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasDistDeltaToUser)
                                                            .ToString(valueSD, false, false)));

                SetVD(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasVertDistDeltaToUser)
                                                            .ToString(valueRawVD, false, false)));

                SetHD(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasDistDeltaToUser)
                                                            .ToString(valueRawHD, false, false)));

                SetVA(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VA,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleToUser)
                                                            .ToString(valueRawVA, false, false)));

                SetHA(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HA,
                               Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser)
                               .ToString(valueHA, false, false)));
            }
            else
            {
                // Current HA
                m_dHA = NLConstants.MissingValue;

                SetSD(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasDistDeltaToUser)
                                                            .ToString(NLConstants.MissingValue, false, false)));

                SetVD(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasVertDistDeltaToUser)
                                                            .ToString(NLConstants.MissingValue, false, false)));

                SetHD(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasDistDeltaToUser)
                                                            .ToString(NLConstants.MissingValue, false, false)));

                SetVA(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VA,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleToUser)
                                                            .ToString(NLConstants.MissingValue, false, false)));

                SetHA(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HA,
                               Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser)
                               .ToString(NLConstants.MissingValue, false, false)));
            }
        }

        /// <summary>
        /// Swaps what the two value controls show without reformatting anything, using the cached
        /// texts. The button is relabelled with the view it would switch to: showing HD/VD labels
        /// it VA/SD, and the reverse. Both rows are refreshed because the SD/VD control sits in
        /// different rows in portrait and landscape.
        /// </summary>
        public void SetHDVDFlag(bool bHDVD)
        {
            // redo the VA/SD or HD/VD button and values
            m_bShowHDVD = bHDVD;
            if (bHDVD)
            {
                m_ButtonGroupVASD.ChangeButtonText(0, SCS900Strings.Btn_VA_SD);
                m_VA.StaticText = m_HDText;
                m_SD.StaticText = m_VDText;
            }
            else
            {
                m_ButtonGroupVASD.ChangeButtonText(0, SCS900Strings.Btn_HD_VD);
                m_VA.StaticText = m_VAText;
                m_SD.StaticText = m_SDText;
            }
            m_RowVAHDV.RefreshDisplay();
            m_RowVASD.RefreshDisplay();
        }

        /// <summary>
        /// Writes HD into the shared VA control only in HD/VD view, and only when the text differs,
        /// to avoid needless redraws. The cache is always updated for a later toggle.
        /// </summary>
        public void SetHD(NLSmartString HD)
        {
            if (m_bShowHDVD)
            {
                if (!m_VA.StaticText.Equals(HD))
                    m_VA.StaticText = HD;
            }
            m_HDText = HD;
        }

        /// <summary>
        /// Like SetHD but for VD, which shares the SD control in HD/VD view.
        /// </summary>
        public void SetVD(NLSmartString VD)
        {
            if (m_bShowHDVD)
            {
                if (!m_SD.StaticText.Equals(VD))
                    m_SD.StaticText = VD;
            }
            m_VDText = VD;
        }

        /// <summary>
        /// Writes VA only in VA/SD view, since m_VA shows HD in the other view, and always caches
        /// it.
        /// </summary>
        public void SetVA(NLSmartString VA)
        {
            if (!m_bShowHDVD)
            {
                if (!m_VA.StaticText.Equals(VA))
                    m_VA.StaticText = VA;
            }
            m_VAText = VA;
        }

        /// <summary>
        /// Writes SD only in VA/SD view, since m_SD shows VD in the other view, and always caches
        /// it.
        /// </summary>
        public void SetSD(NLSmartString SD)
        {
            if (!m_bShowHDVD)
            {
                if (!m_SD.StaticText.Equals(SD))
                    m_SD.StaticText = SD;
            }
            m_SDText = SD;
        }

        /// <summary>
        /// HA has its own control in both views, so it is written whenever the text changes.
        /// </summary>
        public void SetHA(NLSmartString HA)
        {
            if (!m_HA.StaticText.Equals(HA))
                m_HA.StaticText = HA;
            m_HAText = HA;
        }


        protected void NewTSStatusAndData()
        {
            UpdateTSStatus();
        }

        #region Event Handlers
        /// <summary>
        /// Each instrument event handler below ignores its event arguments and re-reads the full
        /// status through UpdateTSStatus.
        /// </summary>
        private void NewLaserPointerState(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg args)
        {
            UpdateTSStatus();
        }

        private void NewEdmMode(object sender, InstrumentsInterface.NewEdmModeEventArgs args)
        {
            UpdateTSStatus();
        }

        private void NewTrackLight(object sender, InstrumentsInterface.NewTrackLightEventArgs args)
        {
            UpdateTSStatus();
        }

        private void NewPrismLockedState(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg args)
        {
            UpdateTSStatus();
        }

        private void NewAutoLockState(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg args)
        {
            UpdateTSStatus();
        }

        private void NewTargetMode(object sender, InstrumentsInterface.NewTargetModeEventArgs args)
        {
            UpdateTSStatus();
        }

        private void NewHasTiltData(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg args)
        {
            UpdateTSStatus();
        }

        private void NewLevelingData(object sender, InstrumentsInterface.LevelingDataEventArgs args)
        {
            UpdateTSStatus();
        }

        private void NewInstrumentConnectionState(object sender, InstrumentsInterface.InstrumentConnectionStateEventArgs args)
        {
            UpdateTSStatus();
        }

        /// <summary>
        /// Guards NewInstrumentConnectionFound so that a further notification during
        /// InitializeConnection returns instead of starting another initialization.
        /// </summary>
        private bool m_bConnecting = false;                                          // Update this variable to avoid reconnect problem.

        private void NewInstrumentConnectionFound(object sender, InstrumentsInterface.InstrumentConnectionEventArgs args)
        {
            if (m_bConnecting)
                return;

            m_bConnecting = true;
            {
                InstrumentsInterface.TheInstruments.InitializeConnection(args.Connection);
            }
            m_bConnecting = false;
            // Refreshes after the flag is cleared, so the display reflects the connection just
            // initialized.
            UpdateTSStatus();
        }

        /// <summary>
        /// Handles both the NewHA and the NewVA events. It reads both last-taken angles from the
        /// instrument instead of the event value, so either event refreshes HA and VA together.
        /// </summary>
        private void NewHA(object sender, InstrumentsInterface.DoubleValueEventArg args)
        {
            // hz value and vz value
            double hz = InstrumentsInterface.TheInstruments.LastTakenHAngle;
            double vz = InstrumentsInterface.TheInstruments.LastTakenVAngle;

            // measurement hz and vz values are set. 
            m_InstrumentMeasurement.SetRawHA(hz);
            m_InstrumentMeasurement.SetRawVA(vz);
            UpdateTSStatus();
        }

        private void NewSD(object sender, InstrumentsInterface.DoubleValueEventArg args)
        {
            // Only SD comes from the event value; the other fields of the stored measurement are
            // kept.
            m_InstrumentMeasurement.SetSD(args.Value);
            UpdateTSStatus();
        }

        private void NewShotData(object sender, InstrumentsInterface.NewShotDataEventArgs args)
        {
            // Stores the whole shot in the measurement before the refresh displays it.
            m_InstrumentMeasurement.SetShot(args.ShotData);
            UpdateTSStatus();
        }
        #endregion

        #region UI Event Handlers
        /// <summary>
        /// Toggles the laser pointer with two guards. Turning it on is refused on instruments with
        /// a third-party laser pointer unless they are in DR mode. Turning it off is refused on
        /// AdvancedWork instruments whose EDM mode is DR. Both refusals show an error and leave the
        /// state unchanged.
        /// </summary>
        protected void LaserClicked(object sender, EventArgs e)
        {
            bool bOn = false;
            InstrumentsInterface.TheInstruments.GetLaserPointerState(out bOn);

            if (!bOn)
            {
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.ThirdPartyLaserPointer))
                {
                    if (!InstrumentsInterface.TheInstruments.IsInDRMode)
                    {
                        base.ShowErrorMessage(SCS900Strings.Info_No3RLaserInPrismMode);
                        return;
                    }
                }
            }

            if (bOn
                && InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.AdvancedWork))
            {
                InstrumentsInterface.EdmModes eMode;
                if (InstrumentsInterface.TheInstruments.GetEdmMode(out eMode) && (InstrumentsInterface.EdmModes.DR == eMode))
                {
                    base.ShowErrorMessage(SCS900Strings.Err_InstrumentNeedsLaserInDRTrk);
                    return;
                }
            }

            // The button is updated only when the instrument accepts the new state, so a rejected
            // change leaves the old display.
            if (InstrumentsInterface.TheInstruments.SetLaserPointerState(!bOn))
                SetLaser(!bOn);
        }

        /// <summary>
        /// Reads autolock back after setting it, so the button shows what the instrument actually
        /// reports even if the set had no effect.
        /// </summary>
        protected void AutoLockClicked(object sender, EventArgs e)
        {
            bool bOn = !InstrumentsInterface.TheInstruments.IsAutolockOn();
            InstrumentsInterface.TheInstruments.SetAutolock(bOn);
            SetAutoLock(InstrumentsInterface.TheInstruments.IsAutolockOn());
        }

        /// <summary>
        /// Does nothing when the current DR state cannot be read; otherwise toggles it and updates
        /// the button only if the instrument accepts the change.
        /// </summary>
        protected void DRModeClicked(object sender, EventArgs e)
        {
            bool bOn;
            if (InstrumentsInterface.TheInstruments.GetDRState(out bOn))
            {
                if (InstrumentsInterface.TheInstruments.SetDRMode(!bOn))
                    SetDRMode(!bOn);
            }
        }

        /// <summary>
        /// Switches Standard to DR and every other mode to Standard. The button is updated only
        /// when SetShotEdmMode succeeds, but SetEdmMode is called either way.
        /// </summary>
        protected void EdmModeClicked(object sender, EventArgs e)
        {
            // Rotate modes cycling through standard and DR
            InstrumentsInterface.EdmModes currMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            InstrumentsInterface.EdmModes newMode = InstrumentsInterface.EdmModes.Standard;
            switch (currMode)
            {
                case InstrumentsInterface.EdmModes.Standard:
                    newMode = InstrumentsInterface.EdmModes.DR;
                    break;

                case InstrumentsInterface.EdmModes.DR:
                default:
                    newMode = InstrumentsInterface.EdmModes.Standard;
                    break;
            }

            // make sure it gets set on the instrument 
            if (InstrumentsInterface.TheInstruments.SetShotEdmMode(newMode))
                UpdateEDMMode(newMode);

            // set the singleton measurement and display state the same
            InstrumentsInterface.TheInstruments.SetEdmMode(newMode, true, false);

            // there could be some old sd data in the measurement, need to be clear when the mode changes
            if (newMode == InstrumentsInterface.EdmModes.Standard)
            {
                // Switching to Standard clears the stored SD, so a DR-tracking distance is not
                // shown as current. Switching to DR keeps the old SD.
                m_InstrumentMeasurement.SetSD(NLConstants.MissingValue);
            }

            // store result in args.. checks this first
            MEASUREMODE walkMode = InstrumentsInterface.TheInstruments.CurrentMeasureMode;
            WorkflowArgsQuickModifier modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(Framework.WorkflowArgs.ConnectInstrumentArgs));

            switch (walkMode) 
            {
                case MEASUREMODE.grdfl_Shot:
                    modifier.SetIntValue(Framework.WorkflowArgs.ConnectInstrumentArgs.StandingShotEdmMode, (int)InstrumentsInterface.TheInstruments.ShotEdmMode);
                break;

                case MEASUREMODE.grdfl_Walk:            
                    modifier.SetIntValue(Framework.WorkflowArgs.ConnectInstrumentArgs.WalkingShotEdmMode, (int)InstrumentsInterface.TheInstruments.ShotEdmMode);
                    break;

                case MEASUREMODE.grdfl_Move:
                case MEASUREMODE.grdfl_Vehicle:
                    modifier.SetIntValue(Framework.WorkflowArgs.ConnectInstrumentArgs.VehicleShotEdmMode, (int)InstrumentsInterface.TheInstruments.ShotEdmMode);
                    break;

                case MEASUREMODE.grdfl_Setups:
                    modifier.SetIntValue(Framework.WorkflowArgs.ConnectInstrumentArgs.DrSingleShotEdmMode, (int)InstrumentsInterface.TheInstruments.ShotEdmMode);
                    break;
            }

        }

        /// <summary>
        /// Cycles Off to On, On to High when the instrument supports it, otherwise On to Off, and
        /// High or any other value to Off. Nothing happens when the current state cannot be read.
        /// </summary>
        protected void TrackLightClicked(object sender, EventArgs e)
        {
            InstrumentsInterface.TrackLight trackLight;
            if (!InstrumentsInterface.TheInstruments.GetTracklightState(out trackLight))
                return;

            switch (trackLight)
            {
                case InstrumentsInterface.TrackLight.Off:
                    trackLight = InstrumentsInterface.TrackLight.On;
                    break;

                case InstrumentsInterface.TrackLight.On:
                    if (InstrumentsInterface.TheInstruments.SupportsTracklightHighMode())
                    {
                        trackLight = InstrumentsInterface.TrackLight.High;
                    }
                    else
                    {
                        trackLight = InstrumentsInterface.TrackLight.Off;
                    }
                    break;

                case InstrumentsInterface.TrackLight.High:
                default:
                    trackLight = InstrumentsInterface.TrackLight.Off;
                    break;
            }

            // The display and the saved TracklightState change only when the instrument accepts
            // the new state.
            if (InstrumentsInterface.TheInstruments.SetTracklightState(trackLight))
            {
                SetTrackLight(trackLight);

                // store result in args..
                WorkflowArgsQuickModifier modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(Framework.WorkflowArgs.ConnectInstrumentArgs));
                modifier.SetIntValue(Framework.WorkflowArgs.ConnectInstrumentArgs.TracklightState, (int)trackLight);
            }
        }

        protected void HDVDClicked(object sender, EventArgs e)
        {
            SetHDVDFlag(!m_bShowHDVD);
        }

        /// <summary>
        /// Serves as the input handler for the Set HA workflow. It returns false when the input is
        /// null, empty, or does not parse as an angle in the HA delta format; in each of those
        /// cases it first sets DataObjectSaveFlag to DataObjectToUISave in the workflow args. Any
        /// parseable angle returns true.
        /// </summary>
        protected bool CheckEnteredAngle(object inputObj, IWorkflow workflow)
        {
            // Get existing angle
            Object defaultAngle = workflow.Args.GetData("HAAngle");

            if ((inputObj == null) || (string.IsNullOrEmpty(inputObj.ToString())))
            {
                workflow.Args.SetData(WorkflowArgs.DataObjectSaveFlag, WorkflowArgs.DataObjectToUISave);
                return false;
            }

            // Check if it's a valid value
            double fltAngle = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser).FromString(inputObj.ToString());
            if (NLConstants.IsMissingValue(fltAngle))
            {
                // invalid value
                workflow.Args.SetData(WorkflowArgs.DataObjectSaveFlag, WorkflowArgs.DataObjectToUISave);
                return false;
            }

            // Else all ok
            return true;
        }

        /// <summary>
        /// Lets the user enter the angle the current direction should read, then stores the
        /// difference from the raw HA as the offset. For example, raw HA 10° with entry 90° gives
        /// an offset of 80°, and later shots show raw + 80°.
        /// </summary>
        protected void SetHAClicked(object sender, EventArgs e)
        {
            //ask user enter the HA angle

            if (m_dHA == NLConstants.MissingValue)
            {
                // Without a raw angle no offset can be computed, so no prompt is shown.
                return;
            }

            // Define work flow type.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ENTER_REAL_TIME_HA_VALUE);

            // define special handler to do some inspection on the input angle value.
            workflow.Args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.INPUTED_OBJECT_HANDLER, delegate(object inputObj)
            {
                return CheckEnteredAngle(inputObj, workflow);
            });

            // hide the battery timer
            m_TimerForUpdatingBatteryStatus.Enabled = false;

            // Default value 
            workflow.Args.SetData(WorkflowArgs.DefaultValueString, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser).ToString(0, true, false));

            // prompt..
            workflow.Args.SetData(WorkflowArgs.PromptString, SCS900Strings.Msg_PromptEnterAngle);

            // execute..
            bool bRet = ExecuteWorkflow(workflow);
            
            // enable the battery timer
            m_TimerForUpdatingBatteryStatus.Enabled = true;
            
            // bail out if no value was entered
            object angstr = workflow.Args.GetData(WorkflowArgs.DataObjectToshow);
            // No result object means the user entered nothing, so the offset is kept.
            if (angstr == null)
                return;

            // Update UI..
            double fltAngle = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser).FromString(angstr.ToString());

            // Unparseable entries also keep the previous offset.
            if (fltAngle == NLConstants.MissingValue)
            {
                return;
            }

            // update offset info
            m_dHAOffset = fltAngle - m_dHA;

            // Shows the new value immediately, without waiting for the next instrument event; the
            // displayed value equals the angle just entered.
            SetHA(SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HA,
                   Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TSMeasAngleDeltaToUser)
                   .ToString(m_dHA + m_dHAOffset, false, false)));
        }

        /// <summary>
        /// Returns before touching the timer when the connection is lost; otherwise runs the
        /// joystick workflow with the timer paused.
        /// </summary>
        protected void JoystickClicked(object sender, EventArgs e)
        {
            if (InstrumentsInterface.TheInstruments.IsConnectionLost())
                return;

            m_TimerForUpdatingBatteryStatus.Enabled = false;
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.JoyStick);
            base.ExecuteWorkflow(workflow);
            m_TimerForUpdatingBatteryStatus.Enabled = true;
        }

        /// <summary>
        /// Passes the current HA offset to the turn-to workflow, so it works with the same
        /// offset-adjusted horizontal angle this panel shows.
        /// </summary>
        protected void TurnToClicked(object sender, EventArgs e)
        {
            // hide battery timer
            m_TimerForUpdatingBatteryStatus.Enabled = false;
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TURN_TO_TARGET);
            workflow.Args.SetData(TurnToTargetArgs.HAOffsetInControlPanel, m_dHAOffset);
            bool bRet = base.ExecuteWorkflow(workflow);
            // show battery timer
            m_TimerForUpdatingBatteryStatus.Enabled = true;
        }

        /// <summary>
        /// With a valid station setup it runs a target search; without one it runs the locate-point
        /// workflow with SaveSettingsOnly false. The timer is paused for either.
        /// </summary>
        protected void SearchClicked(object sender, EventArgs e)
        {
            m_TimerForUpdatingBatteryStatus.Enabled = false;
            if (InstrumentsInterface.TheInstruments.StationSetupValid)
            {
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SEARCH_TARGET);
                ExecuteWorkflow(workflow);
            }
            else
            {
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.RESULT_POINT_TO_LOCATE);
                workflow.Args.SetData(SearchTargetArgs.SaveSettingsOnly, false);
                ExecuteWorkflow(workflow);
            }
            m_TimerForUpdatingBatteryStatus.Enabled = true;
        }

        /// <summary>
        /// Runs the levelling workflow with the battery timer paused.
        /// </summary>
        protected void LevelClicked(object sender, EventArgs e)
        {
            m_TimerForUpdatingBatteryStatus.Enabled = false;
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.LEVEL_INSTRUMENT);
            base.ExecuteWorkflow(workflow);
            m_TimerForUpdatingBatteryStatus.Enabled = true;
        }
        #endregion

        /// <summary>
        /// Applies the shared width of 33, wires the click handler, adds the button to the panel,
        /// and only then applies the enabled flag.
        /// </summary>
        protected IGCBitmapButtonControl AddButton(IGCExpandablePanel panel, IGCBitmapButtonControl button, bool enabled, EventHandler clickHandler)
        {
            // same action for all
            button.AutoWidth = 33;
            button.Click += clickHandler;
            // Place the button
            panel.AddControl(button);
            button.Enabled = enabled;
            return button;
        }

        /// <summary>
        /// Builds the panel in a fixed order. The buttons go first, and their enabled states come
        /// from TSStatusArgs. Then come the HA row and the VA/SD rows, sized and arranged for
        /// portrait or landscape. Next, the stored measurement is seeded with the last taken angles
        /// and everything is painted once. Only after that are the instrument events subscribed and
        /// m_bIsInitializing cleared.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // prevent events from being handled before all the controls are created
            m_bIsInitializing = true;
            // Change width of the buttons irrespective of orientation
            m_DRControl = AddButton(panel, UIFactory.CreateDRControlPanelButton(), TSStatusArgs.EnableDRButton, DRModeClicked);
            m_EdmModeControl = AddButton(panel, UIFactory.CreateEdmModeControlPanelButton(), TSStatusArgs.EnableEDMButton, EdmModeClicked);
            m_TracklightControl = AddButton(panel, UIFactory.CreateTracklightControlPanelButton(), TSStatusArgs.EnableTracklightButton, TrackLightClicked);
            m_LevelControl = AddButton(panel, UIFactory.CreateLevelControlPanelButton(), TSStatusArgs.EnableLevelingButton, LevelClicked);
            m_AutoLockControl = AddButton(panel, UIFactory.CreateAutoLockControlPanelButton(), TSStatusArgs.EnableAutoLockButton, AutoLockClicked);
            m_TurnToControl = AddButton(panel, UIFactory.CreateTurnToControlPanelButton(), TSStatusArgs.EnableTurnToButton, TurnToClicked);
            m_SearchControl = AddButton(panel, UIFactory.CreateSearchControlPanelButton(), TSStatusArgs.EnableSearchButton, SearchClicked);
            m_LaserControl = AddButton(panel, UIFactory.CreateLaserControlPanelButton(), TSStatusArgs.EnableLaserButton, LaserClicked);
            m_JoystickControl = AddButton(panel, UIFactory.CreateJoystickControlPanelButton(), TSStatusArgs.EnableJoystickButton, JoystickClicked);

            // HA, SetHA
            m_ButtonGroupHA = UIFactory.CreateButtonGroupControl();
            // Portrait gives the button group 40 and the value 60 and places the value in the
            // right column; landscape uses 24 and 38 and places both on the left.
            if (UIFactory.IsPortrait)
            {
                m_ButtonGroupHA.AutoWidth = 40;
            }
            else
            {
                m_ButtonGroupHA.AutoWidth = 24;
            }
            m_ButtonGroupHA.AddButton(SCS900Strings.Btn_SetHA, SetHAClicked);
            if (UIFactory.IsPortrait)
            {
                m_HA = UIFactory.CreateDialogStaticTextControl();
                // The value text starts from the cached missing-value string until the first
                // update.
                m_HA.StaticText = m_HAText;
                m_HA.AutoWidth = 60;
            }
            else
            {
                m_HA = UIFactory.CreateDialogStaticTextControl();
                m_HA.StaticText = m_HAText;
                m_HA.AutoWidth = 38;
            }

            // 3row * 2col line
            m_RowHA = UIFactory.CreateCompoundControl();
            if (UIFactory.IsPortrait)
            {
                m_RowHA.AddLeftControl(m_ButtonGroupHA);
                m_RowHA.AddRightControl(m_HA);
            }
            else
            {
                m_RowHA.AddLeftControl(m_ButtonGroupHA);
                m_RowHA.AddLeftControl(m_HA);
            }

            panel.AddControl(m_RowHA);

            // VA,SD, XING button
            m_ButtonGroupVASD = UIFactory.CreateButtonGroupControl();
            if (UIFactory.IsPortrait)
            {
                m_ButtonGroupVASD.AutoWidth = 40;
            }
            else
            {
                m_ButtonGroupVASD.AutoWidth = 24;
            }
            // The button starts as HD/VD because the panel first shows VA and SD.
            m_ButtonGroupVASD.AddButton(SCS900Strings.Btn_HD_VD, HDVDClicked);

            // VA HD values
            m_RowVAHDV = UIFactory.CreateCompoundControl();

            if (UIFactory.IsPortrait)
            {
                m_RowVAHDV.AddLeftControl(m_ButtonGroupVASD);
                m_VA = UIFactory.CreateDialogStaticTextControl();
                m_VA.StaticText = m_VAText;
                m_VA.AutoWidth = 60;
                m_RowVAHDV.AddRightControl(m_VA);
            }
            else
            {
                m_RowVAHDV.AddLeftControl(m_ButtonGroupVASD);
                m_VA = UIFactory.CreateDialogStaticTextControl();
                m_VA.StaticText = m_VAText;
                m_VA.AutoWidth = 38;
                m_RowVAHDV.AddLeftControl(m_VA);
            }

            // SD VD values
            m_SD = UIFactory.CreateDialogStaticTextControl();
            m_SD.StaticText = m_SDText;
            if (UIFactory.IsPortrait)
            {
                m_SD.AutoWidth = 60;
            }
            else
            {
                m_SD.AutoWidth = 38;
            }



            // lay out 3 rows of 2 columns with a button,value,value
            m_RowVASD = UIFactory.CreateCompoundControl();
            // Portrait adds the SD/VD value as a separate row; landscape appends it to the VA row,
            // leaving m_RowVASD empty.
            if (UIFactory.IsPortrait)
            {
                panel.AddControl(m_RowVAHDV);
                m_RowVASD.AddRightControl(m_SD);
                panel.AddControl(m_RowVASD);
            }
            else
            {
                m_RowVAHDV.AddLeftControl(m_SD);
                panel.AddControl(m_RowVAHDV);
            }
            // Show VA and SD values first
            SetHDVDFlag(false);
            m_InstrumentMeasurement.Initialize();

            // Seeds HA and VA from the last taken angles, so the first paint shows known angles
            // before any new event.
            double hz = InstrumentsInterface.TheInstruments.LastTakenHAngle;
            double vz = InstrumentsInterface.TheInstruments.LastTakenVAngle;
            m_InstrumentMeasurement.SetRawHA(hz);
            m_InstrumentMeasurement.SetRawVA(vz);

            // This runs with m_bIsInitializing still true, so every button is painted even when
            // its state equals the cached default.
            NewTSStatusAndData();

            // Hook status events for a response to non-UI instrument changes
            InstrumentsInterface.TheInstruments.NewLaserPointerState += new InstrumentsInterface.NewLaserPointerStateDelegate(NewLaserPointerState);
            InstrumentsInterface.TheInstruments.NewInstrumentConnectionFound += new InstrumentsInterface.InstrumentConnectionEventHandler(NewInstrumentConnectionFound);
            InstrumentsInterface.TheInstruments.NewPrismLockedState += new Driver.Instrument.InstrumentConnection.NewOnOffEventHandler(NewPrismLockedState);
            InstrumentsInterface.TheInstruments.NewEdmMode += new InstrumentsInterface.NewEdmModeDelegate(NewEdmMode);
            InstrumentsInterface.TheInstruments.NewTrackLight += new InstrumentsInterface.NewTrackLightDelegate(NewTrackLight);
            InstrumentsInterface.TheInstruments.NewTargetMode += new InstrumentsInterface.NewTargetModeDelegate(NewTargetMode);
            InstrumentsInterface.TheInstruments.NewAutoLockState += new InstrumentsInterface.NewAutoLockStateDelegate(NewAutoLockState);
            InstrumentsInterface.TheInstruments.NewHasTiltData += new Driver.Instrument.InstrumentConnection.NewOnOffEventHandler(NewHasTiltData);
            InstrumentsInterface.TheInstruments.NewInstrumentConnectionState += new InstrumentsInterface.InstrumentConnectionStateHandler(NewInstrumentConnectionState);

            // Hook provided data events..
            InstrumentsInterface.TheInstruments.NewHA += new InstrumentsInterface.NewHADelegate(NewHA);
            InstrumentsInterface.TheInstruments.NewSD += new InstrumentsInterface.NewSDDelegate(NewSD);
            // NewVA uses the NewHA handler, which refreshes both angles.
            InstrumentsInterface.TheInstruments.NewVA += new InstrumentsInterface.NewVADelegate(NewHA);
            InstrumentsInterface.TheInstruments.NewShotData += new InstrumentsInterface.NewShotDataDelegate(NewShotData);
            InstrumentsInterface.TheInstruments.LevelingData += new InstrumentsInterface.LevelingDataDelegate(NewLevelingData);

            // Cleared after the subscriptions, so later updates skip unchanged values.
            m_bIsInitializing = false;

            // If in DR mode always set it to WALK-DR and avoid confusion
            if (InstrumentsInterface.TheInstruments.ShotEdmMode == InstrumentsInterface.EdmModes.DR)
                InstrumentsInterface.TheInstruments.SetEdmMode(InstrumentsInterface.EdmModes.DR, true, false);

            return true;
        }

        /// <summary>
        /// Removes the subscriptions made in OnCreatePanel, one for one. New delegate instances
        /// work for removal because .NET delegates compare equal when their target and method
        /// match.
        /// </summary>
        protected override void OnDestroyPanel()
        {
            // remove the delegate and any additional resources you need to
            // release after your current panel cease to exist..

            InstrumentsInterface.TheInstruments.NewLaserPointerState -= new InstrumentsInterface.NewLaserPointerStateDelegate(NewLaserPointerState);
            InstrumentsInterface.TheInstruments.NewInstrumentConnectionFound -= new InstrumentsInterface.InstrumentConnectionEventHandler(NewInstrumentConnectionFound);
            InstrumentsInterface.TheInstruments.NewPrismLockedState -= new Driver.Instrument.InstrumentConnection.NewOnOffEventHandler(NewPrismLockedState);
            InstrumentsInterface.TheInstruments.NewEdmMode -= new InstrumentsInterface.NewEdmModeDelegate(NewEdmMode);
            InstrumentsInterface.TheInstruments.NewTrackLight -= new InstrumentsInterface.NewTrackLightDelegate(NewTrackLight);
            InstrumentsInterface.TheInstruments.NewTargetMode -= new InstrumentsInterface.NewTargetModeDelegate(NewTargetMode);
            InstrumentsInterface.TheInstruments.NewAutoLockState -= new InstrumentsInterface.NewAutoLockStateDelegate(NewAutoLockState);
            InstrumentsInterface.TheInstruments.NewHasTiltData -= new Driver.Instrument.InstrumentConnection.NewOnOffEventHandler(NewHasTiltData);
            InstrumentsInterface.TheInstruments.NewInstrumentConnectionState -= new InstrumentsInterface.InstrumentConnectionStateHandler(NewInstrumentConnectionState);

            // Unhook provided data events..
            InstrumentsInterface.TheInstruments.NewHA -= new InstrumentsInterface.NewHADelegate(NewHA);
            InstrumentsInterface.TheInstruments.NewSD -= new InstrumentsInterface.NewSDDelegate(NewSD);
            // Matches the NewVA subscription, which was made with NewHA.
            InstrumentsInterface.TheInstruments.NewVA -= new InstrumentsInterface.NewVADelegate(NewHA);
            InstrumentsInterface.TheInstruments.NewShotData -= new InstrumentsInterface.NewShotDataDelegate(NewShotData);
            InstrumentsInterface.TheInstruments.LevelingData -= new InstrumentsInterface.LevelingDataDelegate(NewLevelingData);

            base.OnDestroyPanel();
        }

        /// <summary>
        /// The panel has no input to validate, so validation always passes with no message.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// The action does nothing here; measuring is handled by the post command set in the
        /// constructor.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }
}
