using System;

using Brimeto.Notelib;
using Brimeto.Notelib.Units;

using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

using Brimeto.SCS900.Resources;

using Brimeto.SCS900.UI;

using Brimeto.SCS900.Driver.Instrument;

internal class AtmosphericCorrectionsTask : WorkflowPanelTask
{
    #region Controls

    IGCEnterPressureControl pressureControl;
    IGCEnterTemperatureControl temperatureControl;
    IGCEditableTextControl ppmControl;

    IGCCheckBoxGroupControl readFromInstrumentCheckBox;
    IGCCheckBoxGroupControl showCorrectionsAtStartup;

    #endregion
    #region Curr Vars

    /// <summary>
    /// Value that leaves a numeric control without a value.
    /// </summary>
    private const double UnsetValue = NLConstants.MissingValue;

    /// <summary>
    /// Flag to indicate whether the PPM was entered by the user rather than computed.
    /// </summary>
    bool isCustomPPM = false;

    /// <summary>
    /// Flag indicating whether a change event that is being processed is triggered
    /// by a user input or it is triggered by the code that is filling the values in
    /// the appropriate controls. e.g., If the user modified the pressure control, 
    /// then this flag will be false. In case, the code modifies the pressure control
    /// by itself, this flag will be true.
    /// </summary>
    bool inSetValueMode = false;

    /// <summary>
    /// Pressure in the current unit -- GetCurrentUnit() unit of the control
    /// </summary>
    double pressure;

    /// <summary>
    /// Temperature in the current unit -- GetCurrentUnit() unit of teh control
    /// </summary>
    double temperature;

    #endregion

    #region Atmospheric corrections task
    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get { return Brimeto.SCS900.Resources.SCS900Strings.Workflow_AtmosphericCorrections; }
    }

    public AtmosphericCorrectionsTask(IWorkflowArgs args) :
        base(args)
    {
        // Add command that is executed when the data input screen goes back.
        SetPostCommand(new ConfigureInstrumentCommand(this));
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        inSetValueMode = true;

        if (WorkflowArgs.AtmosphericCorrectionsArgs.PressureUnit.IntValue == (int)PressureUnits.mbar ||
            WorkflowArgs.AtmosphericCorrectionsArgs.PressureUnit.IntValue == (int)PressureUnits.hPa)
        {
            // pressure conversion unit in unit manager is mismatched with 
            // actual entering and displaying unit.
            SetIntParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.PressureUnit,
                (int)PressureUnits.inHg);
        }

        pressureControl = UIFactory.CreateEnterPressureControl((PressureUnits)WorkflowArgs.AtmosphericCorrectionsArgs.
                                                        PressureUnit.IntValue);
        pressureControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_Pressure;
        pressureControl.ValueEdited += new EventHandler(OnPressureValueEdited);
        pressureControl.TextChanged += new EventHandler(OnPressureTextChanged);
        pressureControl.ValueWidthType = UIControlWidthType.LongControl;

        panel.AddControl(pressureControl);

        if (InstrumentsInterface.TheInstruments.
                IsInstrumentCapable(InstrumentCapabilities.AtmCorrectable)) {
            readFromInstrumentCheckBox = UIFactory.CreateCheckBoxGroupControl();
            readFromInstrumentCheckBox.AddCheckBox(SCS900Strings.Lbl_ReadPressureFromInstrument);
            readFromInstrumentCheckBox.SetChecked(0,
                WorkflowArgs.AtmosphericCorrectionsArgs.PressureReadFromInstrument.BoolValue);
            readFromInstrumentCheckBox.ItemClick += new ItemClickHandler(OnReadFromInstrumentCheckBoxClicked);
            panel.AddControl(readFromInstrumentCheckBox);
        }

        temperatureControl = UIFactory.CreateEnterTemperatureControl((TemperatureUnits)WorkflowArgs.AtmosphericCorrectionsArgs.
                                                            TemperatureUnit.IntValue);
        temperatureControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_Temperature;
        temperatureControl.ValueEdited += new EventHandler(OnTemperatureValueEdited);
        temperatureControl.TextChanged += new EventHandler(OnTemperatureTextChanged);
        temperatureControl.ValueWidthType = UIControlWidthType.LongControl;

        panel.AddControl(temperatureControl);

        ppmControl = UIFactory.CreateEditableTextControl(lineBreakingDisabled: true); // no line breaking on entered num.
        ppmControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_PPMComputed;
        ppmControl.ValueEdited += new EventHandler(OnPpmValueEdited);
        ppmControl.TextChanged += new EventHandler(OnPpmTextChanged);
        ppmControl.ValueWidthType = UIControlWidthType.LongControl;

        panel.AddControl(ppmControl);

        showCorrectionsAtStartup = UIFactory.CreateCheckBoxGroupControl();
        showCorrectionsAtStartup.AddCheckBox(SCS900Strings.Lbl_ShowCorrectionsAtStartup);
        showCorrectionsAtStartup.SetChecked(0,
            WorkflowArgs.AtmosphericCorrectionsArgs.ShowCorrectionsAtStartup.BoolValue);
        panel.AddControl(showCorrectionsAtStartup);

        // The pressure setting is dependant app settings
        if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.AtmCorrectable) &&
            WorkflowArgs.AtmosphericCorrectionsArgs.PressureReadFromInstrument.BoolValue)
        {
            // Suppose the pressure reading provided by the instrument has not changed from
            // the last time the user has retrieved it, then there ought to be no need
            // for the user to retrieve the pressure. In such circumstances, keep the text box
            // for entering the pressure to be disabled. If the user try to press the button
            // atm corrections, then the last reading will be displayed.
            pressure = InstrumentsInterface.TheInstruments.GetPressure();
            pressureControl.Enabled = false;
        }
        else
        {
            pressure = WorkflowArgs.AtmosphericCorrectionsArgs.LastPressure.DoubleValue;
            pressureControl.Enabled = true;
        }

        if (WorkflowArgs.AtmosphericCorrectionsArgs.LastIsCustomPPM.BoolValue == false)
        {
            // Last time user was in calculated PPM.  So we want to recalculate anyway (if the pressure
            // and temperatures have not changed).  This is simpler than trying to keep track of IsDirty.

            pressureControl.SetValue(pressure);
            temperatureControl.SetValue(WorkflowArgs.AtmosphericCorrectionsArgs.LastTemperature.DoubleValue);
            RecalculatePpm();
        }
        else
        {
            // Last time user was in Custom PPM.
            // Just put their custom value up there.
            ppmControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_PPMEntered;
            ppmControl.ValueText = WorkflowArgs.AtmosphericCorrectionsArgs.LastCustomPPM.Value;
            if (readFromInstrumentCheckBox != null)
                readFromInstrumentCheckBox.SetChecked(0, false);
            pressureControl.Enabled = true;
        }

        // save the values
        isCustomPPM = WorkflowArgs.AtmosphericCorrectionsArgs.LastIsCustomPPM.BoolValue;

        Formatters.Instance.ChangeTemperatureUnit((TemperatureUnits)WorkflowArgs.AtmosphericCorrectionsArgs.
                            TemperatureUnit.IntValue);

        Formatters.Instance.ChangePressureUnit((PressureUnits)WorkflowArgs.AtmosphericCorrectionsArgs.
                            PressureUnit.IntValue);

        inSetValueMode = false;
        return true;
    }

    protected void ApplyPressureSource()
    {
        if (readFromInstrumentCheckBox.IsChecked(0))
        {
            // Pressure has been really changed since last readout when the user
            // presses the readout button.
            pressure = InstrumentsInterface.TheInstruments.GetPressure();
            pressureControl.Enabled = false;
            pressureControl.SetValue(pressure);
        }
        else
        {
            pressureControl.Enabled = true;
        }
        pressureControl.RefreshDisplay();
    }

    protected void OnPressureValueEdited(object sender, EventArgs e)
    {
        // Convert what is in the pressure control text to a number - update the control to ensure that
        // the number format is what we expect.
        double pr;
        if (!pressureControl.Parse(out pr)) return;

        // Set the pressure so that labels may be updated
        pressureControl.SetValue(pr);
    }

    protected void OnPressureTextChanged(object sender, EventArgs e)
    {
        // If we're resetting the controls, there is no point doing this.
        if (inSetValueMode) return;
        RecalculatePpm();
    }

    protected void OnTemperatureValueEdited(object sender, EventArgs e)
    {
        // Convert what is in the temperature control text to a number - update the control to ensure that
        // the number format is what we expect.
        double temp;
        if (!temperatureControl.Parse(out temp)) return;

        temperatureControl.SetValue(temp);
    }

    protected void OnPpmTextChanged(object sender, EventArgs e)
    {
        if (inSetValueMode) return;

        // set up a flag to say where the PPM came from - should be updated whenever
        // temperature/pressure change.
        isCustomPPM = true;

        // Clear the temperature and pressure, which do not apply to an entered PPM.
        inSetValueMode = true;
        ppmControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_PPMEntered;
        if (readFromInstrumentCheckBox != null)
            readFromInstrumentCheckBox.SetChecked(0, false);
        pressureControl.Enabled = true;
        pressureControl.RefreshDisplay();
        temperatureControl.SetValue(UnsetValue);
        pressureControl.SetValue(UnsetValue);
        inSetValueMode = false;
    }

    protected void OnPpmValueEdited(object sender, EventArgs e)
    {
    }
    #endregion

    #region Helpers

    protected void RecalculatePpm()
    {
        // set up a flag to say where the PPM came from - this will make the focus konw whether to recalculate the value or not when custom
        // ppm value is entered on the full screen.
        isCustomPPM = false;

        NLSmartString errorMsg;
        if (TryParseConditions(out errorMsg))
        {
            Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.CalculatePPM(
                temperature, pressure, out double ppm);

            //set a flag so value changed event will not refresh back the ppm to custom ppm value;
            inSetValueMode = true;
            ppmControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_PPMComputed;
            ppmControl.ValueText = NLSmartString.From(Math.Round(ppm));
            ppmControl.RefreshDisplay();
            inSetValueMode = false;
        }
        else
        {
            inSetValueMode = true;
            ppmControl.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_PPMComputed;
            ppmControl.ValueText = NLSmartString.Empty;
            ppmControl.RefreshDisplay();
            inSetValueMode = false;
        }
    }


    protected void OnTemperatureTextChanged(object sender, EventArgs e)
    {
        // If we're resetting the controls, there is no point doing this.  It also causes
        // significant problems with sorting out isCustomPPM.
        if (inSetValueMode) return;
        RecalculatePpm();
    }

    protected bool TryParseConditions(out NLSmartString errorMsg)
    {
        errorMsg = null;

        // Check Temperature
        if (!temperatureControl.Parse(out temperature))
        {
            errorMsg = SCS900Strings.Err_InvalidNumber;
            return false;
        }

        if (!pressureControl.Parse(out pressure))
        {
            errorMsg = SCS900Strings.Err_InvalidNumber;
            return false;
        }
        return true;
    }


    /// <summary>
    /// Occurs when the check box is clicked.
    /// </summary>
    private void OnReadFromInstrumentCheckBoxClicked(int id)
    {
        ApplyPressureSource();
    }
    #endregion


    #region AsyncHandlers

    internal class ConfigureInstrumentCommand : AsynchronousCommand
    {
        public override bool IsCancelEnabled
        {
            get { return false; }
        }
        public ConfigureInstrumentCommand(WorkflowPanelTask theTask)
            : base(theTask)
        {
        }

        protected override bool OnStart()
        {
            object dataf = Args.GetData("applyConfigFunc");
            var applyFunc = dataf as Action;
            if (applyFunc != null)
                UpdateWaitMessageBox(SCS900Strings.Lbl_ConfiguringInstrument);
            return true;
        }

        protected override bool OnExecute()
        {
            object dataf = Args.GetData("applyConfigFunc");
            var applyFunc = dataf as Action;
            if (applyFunc != null)
                applyFunc();
            System.Threading.Thread.Sleep(300);
            return true;
        }

        protected override bool OnCancel()
        {
            return true;
        }

        protected override bool OnFinish()
        {
            return true;
        }
    }

    #endregion        

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        if (isCustomPPM)
        {
            try
            {
                SetIntParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.LastCustomPPM,
                    Formatters.Instance.GetIntFormatter(IntFormatTypes.Regular, new MinMaxValidator<int>(-1000, 1000))
                        .FromString(ppmControl.ValueText.ToString()));
            }
            catch (Exception)
            {
                errorMsg = SCS900Strings.Err_InvalidNumber;
                return false;
            }
        }
        else
        {
            if (InstrumentsInterface.TheInstruments.
                IsInstrumentCapable(InstrumentCapabilities.AtmCorrectable))
            {
                SetBoolParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.PressureReadFromInstrument,
                                                    readFromInstrumentCheckBox.IsChecked(0));
            }

            // save the units used for display for next time
            SetIntParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.PressureUnit,
                (int)pressureControl.GetCurrentUnit());
            SetIntParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.TemperatureUnit,
                (int)temperatureControl.GetCurrentUnit());

            // Check Temperature
            if (!TryParseConditions(out errorMsg))
                return false;

            // We have now checked that the temperature and pressure are okay.  Store these values.
            SetDoubleParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.LastTemperature, temperature);
            SetDoubleParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.LastPressure, pressure);

            SetIntParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.LastCalculatedPPM,
                Formatters.Instance.GetIntFormatter(IntFormatTypes.Regular, new MinMaxValidator<int>(-1000, 1000))
                    .FromString(ppmControl.ValueText.ToString()));
        }

        // save the is custom value
        SetBoolParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.LastIsCustomPPM, isCustomPPM);

        // save if the show corrections are needed
        SetBoolParamValue(WorkflowArgs.AtmosphericCorrectionsArgs.ShowCorrectionsAtStartup,
                    showCorrectionsAtStartup.IsChecked(0));


        return true;
    }

    /// <summary>
    /// Called when the user finally clicks on Action.
    /// Use the data that has been read on the pages to accomplish the task.
    /// </summary>
    protected override bool OnAction()
    {
        Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.SetPPM(
            (isCustomPPM ? WorkflowArgs.AtmosphericCorrectionsArgs.LastCustomPPM.IntValue :
            WorkflowArgs.AtmosphericCorrectionsArgs.LastCalculatedPPM.IntValue));

        return true;
    }
}
