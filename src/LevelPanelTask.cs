/*
 * Builds and runs the level panel, which shows live trunnion and sighting tilt and lets the user
 * pick the compensator state and, where supported, laser plummet power. OnCreatePanel builds the
 * control, records the current compensator state in the workflow args, subscribes to tilt and
 * leveling events and starts the levelling data operation. OnDestroyPanel undoes this: it
 * unsubscribes, turns the plummet off, cancels the operation and clears the level-window flag. A
 * single floating message box carries the missing-tilt warning, opened and closed by
 * updateWarningMessages as TiltWarningActive toggles. OnValidateData saves the selected
 * compensator option for LevelCompensatorCommand to apply.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brimeto.Notelib;

using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet;

using Brimeto.SCS900.UI;

using Brimeto.SCS900.Resources;
using static Brimeto.SCS900.Driver.Instrument.InstrumentConnection;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

class LevelPanelTask : WorkflowPanelTask
{
    /// <summary>
    /// True while the missing-tilt warning is shown, so updateWarningMessages opens or closes the
    /// box once per change rather than on every event.
    /// </summary>
    protected bool TiltWarningActive;
    protected IGCLevelControl LevelControl;
    protected BooleanEnumFormatter EnabledOption;
    protected BooleanEnumFormatter DisabledOption;
    /// <summary>
    /// Handle returned by StartLevellingData, cancelled and disposed in OnDestroyPanel.
    /// </summary>
    protected InstrumentOperation LevellingOperation;
    protected IFloatingMessageBox TiltMessageBox;
    protected IGCUIFactory UiFactory;

    override public NLSmartString TaskName
    {
        get { return SCS900Strings.Task_Level; }
    }
    public LevelPanelTask(IWorkflowArgs e)
        : base(e)
    {
        TiltWarningActive = false;
    }
    /// <summary>
    /// Returns 2.5 degrees as radians, about 0.0436, the limit each absolute tilt axis is checked
    /// against in onNewLevelingData.
    /// </summary>
    double maxLdotWarnDEG
    {
        get { return NLMath.DEG2RAD(2.5); }
    }

    /// <summary>
    /// With tilt data, closes and drops an active warning box; without it, marks the warning
    /// active, blanks the tilt display with missing values and shows or updates the box. Repeating
    /// the same argument does nothing.
    /// </summary>
    void updateWarningMessages(bool bHasTiltData)
    {
        if (bHasTiltData)
        {
            if (TiltWarningActive)
            {
                TiltWarningActive = false;
                TiltMessageBox.EndAndDispose();
                TiltMessageBox = null;
            }
        }
        else
        {
            if (!TiltWarningActive)
            {
                TiltWarningActive = true;
                LevelControl.SetTiltData(NLConstants.MissingValue, NLConstants.MissingValue);
                if (TiltMessageBox == null)
                {
                    TiltMessageBox = UiFactory.ShowFloatingMessageBox(SCS900Strings.Err_NoTiltData);
                }
                else
                {
                    TiltMessageBox.UpdateText(SCS900Strings.Err_NoTiltData);
                }
            }
        }
    }

    private void onHasTiltDataChange(object sender, OnOffEventsArg e)
    {
        updateWarningMessages(e.On);
    }

    /// <summary>
    /// Writes both axes as formatted text, feeds them to the level graphic and, for this instrument
    /// type, also raises or clears the tilt warning from the tilt limit.
    /// </summary>
    private void onNewLevelingData(object sender, LevelingDataEventArgs e)
    {
        LevelControl.GetTrunnionControl().StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LinearLevelingControl).ToString(e.Trunnion);
        LevelControl.GetSightingControl().StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LinearLevelingControl).ToString(e.Sighting);

        LevelControl.SetTiltData(e.Trunnion, e.Sighting);

        if (TheInstruments.IsHiltiPOSInstrument)
        {
            // Both axes must be within the limit. For example, trunnion 0.01 and sighting 0.05 rad
            // raises the warning, since 0.05 exceeds about 0.0436.
            if (Math.Abs(LevelControl.Trunnion) <= maxLdotWarnDEG && Math.Abs(LevelControl.Sighting) <= maxLdotWarnDEG)
            {
                updateWarningMessages(true);
            }
            else
            {
                updateWarningMessages(false);
            }
        }
    }

    override protected bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        UiFactory = UIFactory;
        LevelControl = UIFactory.CreateLevelControl();

        ////trunnion
        LevelControl.GetTrunnionLabelControl().StaticTextLabel = SCS900Strings.Lbl_Trunnion;
        LevelControl.GetSightingLabelControl().StaticTextLabel = SCS900Strings.Lbl_Sighting;

        ////compensator
        LevelControl.GetCompensatorStatusLabelControl().StaticTextLabel = SCS900Strings.Lbl_CompensatorStatus;
        EnabledOption = new BooleanEnumFormatter(true);
        LevelControl.GetCompensatorStatusControl().AddRadioButton(EnabledOption);
        DisabledOption = new BooleanEnumFormatter(false);
        LevelControl.GetCompensatorStatusControl().AddRadioButton(DisabledOption);

        LevelControl.GetLaserPlummetControl().LabelText = SCS900Strings.Lbl_LaserPlummet;

        panel.AddControl(LevelControl);

        // The instrument's actual state is saved to the args before a radio button is selected, so
        // validation and the final command start from it.
        bool bEnabled = true;
        TheInstruments.GetCompensatorState(out bEnabled);
        base.SetBoolParamValue(WorkflowArgs.LevelArgs.LastLevelCompensatorEnabled, bEnabled);

        if (bEnabled)
            LevelControl.GetCompensatorStatusControl().SelectedItem = EnabledOption;
        else
            LevelControl.GetCompensatorStatusControl().SelectedItem = DisabledOption;

        // Both handlers are attached before the levelling operation starts, and each is detached
        // again in OnDestroyPanel.
        TheInstruments.NewHasTiltData += new NewOnOffEventHandler(onHasTiltDataChange);

        TheInstruments.LevelingData += new LevelingDataDelegate(onNewLevelingData);
        LevellingOperation = TheInstruments.StartLevellingData();

        if (TheInstruments.IsManualConnection())
            TheInstruments.SetManualLevelData(0.0, 0.0);

        GlobalData.IsInLevelWindow = true;

        IGCComboBoxControl laserPlumbComboBox;
        if (TheInstruments.IsInstrumentCapable(InstrumentCapabilities.LaserPlummet))
        {
            laserPlumbComboBox = LevelControl.GetLaserPlummetControl();

            laserPlumbComboBox.AddItem(SCS900Strings.Value_Off);
            laserPlumbComboBox.AddItem(SCS900Strings.Value_LowPower);
            laserPlumbComboBox.AddItem(SCS900Strings.Value_MediumPower);
            laserPlumbComboBox.AddItem(SCS900Strings.Value_HighPower);

            // Saved states map to list indexes: 0 to Off, 1–2 to low, 3–4 to medium, 5 to high.
            // Any value outside 0–5 is reset to 3 and shows medium.
            int plummetState = WorkflowArgs.LevelArgs.LastLaserPlummetState.IntValue;
            if (plummetState > 5 || plummetState < 0)
                plummetState = 3;

            switch (plummetState)
            {
                case 0:
                    laserPlumbComboBox.SelectedIndex = 0;
                    break;
                case 1:
                case 2:
                    laserPlumbComboBox.SelectedIndex = 1;
                    break;
                case 3:
                case 4:
                    laserPlumbComboBox.SelectedIndex = 2;
                    break;
                default:
                    laserPlumbComboBox.SelectedIndex = 3;
                    break;
            }

            // The handler is attached after the initial selection, and refreshLaserPlummetState is
            // called directly so the instrument and saved args match the shown choice from the
            // start.
            laserPlumbComboBox.OnSelectedItemChanged += new EventHandler(mcomboBox_OnSelectedItemChanged);
            refreshLaserPlummetState();
        }
        else
        {
            //Hide Laser Plummet since it is not supported.
            LevelControl.GetLaserPlummetControl().VisibleInLayout = false;
            LevelControl.GetLaserPlummetControl().Visible = false;
        }
        return true;
    }
    /// <summary>
    /// Maps the combo index back to an instrument state (0, 2, 3 or 5), sends it and saves it. For
    /// example, index 2 sends 3, which reloads as index 2. Any other index changes nothing.
    /// </summary>
    void refreshLaserPlummetState()
    {
        int index = LevelControl.GetLaserPlummetControl().SelectedIndex;
        uint plumbState;
        switch (index)
        {
            case 0: plumbState = 0u; break;
            case 1: plumbState = 2u; break;
            case 2: plumbState = 3u; break;
            case 3: plumbState = 5u; break;
            default: return;
        }
        TheInstruments.SetLaserPlummetState(plumbState);

        base.SetIntParamValue(WorkflowArgs.LevelArgs.LastLaserPlummetState, (int)plumbState);
        return;
    }

    override protected void OnDestroyPanel()
    {
        // The plummet is switched off on leaving the panel, while LastLaserPlummetState keeps the
        // last chosen power for the next visit.
        if (TheInstruments.IsInstrumentCapable(InstrumentCapabilities.LaserPlummet))
            TheInstruments.SetLaserPlummetState(0);

        // Removing a fresh delegate instance works because delegate equality compares target and
        // method.
        TheInstruments.NewHasTiltData -= new NewOnOffEventHandler(onHasTiltDataChange);
        TheInstruments.LevelingData -= new LevelingDataDelegate(onNewLevelingData);

        base.OnDestroyPanel();

        if (LevellingOperation != null)
        {
            LevellingOperation.Cancel();
            LevellingOperation.Dispose();
        }

        // Closes a tilt warning still open when the panel is destroyed.
        if (TiltMessageBox != null)
            TiltMessageBox.EndAndDispose();

        GlobalData.IsInLevelWindow = false;
    }

    override protected bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        // Stores the selected option's Value as the compensator setting that
        // LevelCompensatorCommand applies when the workflow finishes.
        base.SetBoolParamValue(WorkflowArgs.LevelArgs.LastLevelCompensatorEnabled, (LevelControl.GetCompensatorStatusControl().SelectedItem as BooleanEnumFormatter).Value);
        return true;
    }
    override protected bool OnAction()
    {
        return true;
    }
    void mcomboBox_OnSelectedItemChanged(object sender, EventArgs e)
    {
        refreshLaserPlummetState();
    }
}//end class
