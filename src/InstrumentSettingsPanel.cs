/*
 * Shows and edits instrument settings in a workflow panel. These are a read-only report of
 * instrument type and firmware, the instrument name, reticle illumination, and raw-data output
 * options. OnCreatePanel builds the controls and fills them from the instrument and the
 * AtmosphericCorrectionsArgs parameters. OnValidateData parses and checks the inputs, writes
 * parameters and caches the name and reticle value in fields. OnAction then pushes those cached
 * values to the instrument and reopens the raw-data port, so it relies on OnValidateData having
 * run successfully first. The reticle arrow buttons bypass this sequence and send each stepped
 * value to the instrument as soon as they are clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.Instrument;
using BaseResources = Brimeto.SCS900.Resources.SCS900Strings;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.Instrument.Interface;

class InstrumentSettingsPanel : WorkflowPanelTask
{
    private IGCEditableTextControl m_Name;
    private IGCReportControl m_Report;
    private IGCStaticTextControl m_LblReticle;
    private IGCEditableTextControl m_Reticle;
    private IGCBitmapButtonControl m_btnReticle;
    private IGCBitmapButtonControl m_btnReticleDec;
    private IGCCompoundControl m_ctrlReticle;

    /// <summary>
    /// Instrument name and reticle percentage as accepted by OnValidateData. OnAction sends these
    /// to the instrument, so until validation runs they hold a default or an earlier value.
    /// </summary>
    private String m_strInstrumentName;
    private int m_iReticle;

    private IGCComboBoxControl m_Output;
    private IGCComboBoxControl m_OutputFormat;
    private IGCComboBoxControl m_OutputMode;
    private IGCComboBoxControl m_Baudrate;
    private IGCComboBoxControl m_COMPort;

    /// <summary>
    /// Port numbers returned by the application when the panel was built. The COM combo items are
    /// added in the same order, so a combo index maps directly to an entry here.
    /// </summary>
    private List<int> m_iComPortList;


    public override NLSmartString TaskName
    {
        get
        {
            return BaseResources.Btn_Settings;
        }
    }

    /// <summary>
    /// Creates new instance of the instrument settings task. 
    /// </summary>
    /// <param name="e">Workflow args</param>
    public InstrumentSettingsPanel(IWorkflowArgs e)
        : base(e)
    {
    }


    /// <summary>
    /// Builds the controls in display order and reads their current values from the instrument and
    /// the stored parameters; always returns true.
    /// </summary>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_Report = UIFactory.CreateReportControl();

        //Instrument type
        ReportGroupItem InstrumentInformationGroup = new ReportGroupItem(0, NLSmartString.NULL, NLSmartString.NULL);
        InstrumentInformationGroup.AddItem(BaseResources.Log_InstrumentType,
            NLSmartString.FromFixedText(InstrumentsInterface.TheInstruments.GetInstrumentName()));

        //FirmwareVersion
        InstrumentInformationGroup.AddItem(BaseResources.Lbl_FirmwareVersion,
            NLSmartString.FromFixedText(InstrumentsInterface.TheInstruments.GetFirmwareVersion()));

        m_Report.AddReportItem(InstrumentInformationGroup);

        panel.AddControl(m_Report);


        //Instrument Name
        m_Name = UIFactory.CreateEditableTextControl();
        m_Name.LabelText = BaseResources.Lbl_InstrumentName;
        m_Name.ValueText = NLSmartString.FromFixedText(InstrumentsInterface.TheInstruments.GetInstrumentId());
        m_Name.ValueWidthType = UIControlWidthType.WiderNarrowValue;
        panel.AddControl(m_Name);

        //Reticle Illumination
        m_LblReticle = UIFactory.CreateStaticTextControl();
        m_ctrlReticle = UIFactory.CreateCompoundControl();
        m_LblReticle.StaticTextLabel = BaseResources.Lbl_ReticleIllumination;

        m_Reticle = UIFactory.CreateEditableTextControl(true);
        // Reads the current percentage from the instrument into m_iReticle, so this value is what
        // OnAction would resend if validation never replaced it.
        InstrumentsInterface.TheInstruments.GetReticlePercentage(out m_iReticle);
        m_Reticle.ValueText = NLSmartString.From(m_iReticle);

        // Each arrow button calls AdjustReticlePercentage through its handler, which steps the
        // value by 5.
        m_btnReticle = UIFactory.CreateBitmapButtonControl(UIBitmapButton.AngleDecrement);
        m_btnReticle.Click += new System.EventHandler(OnDecreaseReticlePercentage);

        m_btnReticleDec = UIFactory.CreateBitmapButtonControl(UIBitmapButton.AngleIncrement);
        m_btnReticleDec.Click += new System.EventHandler(OnIncreaseReticlePercentage);

        // The label goes on the left. The right-side controls are added as m_btnReticleDec,
        // m_Reticle, m_btnReticle, which puts the text box between the two buttons.
        m_ctrlReticle.AddLeftControl(m_LblReticle);
        m_ctrlReticle.AddRightControl(m_btnReticleDec);
        m_ctrlReticle.AddRightControl(m_Reticle);
        m_ctrlReticle.AddRightControl(m_btnReticle);
        panel.AddControl(m_ctrlReticle);

        //Enable Raw Data
        m_Output = UIFactory.CreateComboBoxControl();
        m_Output.LabelText = BaseResources.Lbl_RawDataOutput;
        m_Output.AddItem(BaseResources.Value_Enabled);
        m_Output.AddItem(BaseResources.Value_Disabled);
        m_Output.WidthType = UIControlWidthType.WiderNarrowValue;
        panel.AddControl(m_Output);

        // The selection is set by the resource string itself, and OnValidateData compares against
        // the same Value_Enabled string when reading it back.
        if (AtmosphericCorrectionsArgs.RawDataOutputEnabled.BoolValue)
        {
            m_Output.SelectedItem = BaseResources.Value_Enabled;
        }
        else
        {
            m_Output.SelectedItem = BaseResources.Value_Disabled;
        }

        //Raw Data Output Format
        m_OutputFormat = UIFactory.CreateComboBoxControl();
        // Unlike the earlier controls, this combo is not added to the panel directly; it is only
        // passed to m_Output.AttachControls below, as are the mode, baud rate and COM port combos.
        m_OutputFormat.LabelText = BaseResources.Lbl_OutputFormat;
        m_OutputFormat.AddItem(BaseResources.Txt_OutputHAVASD);
        m_OutputFormat.AddItem(BaseResources.Txt_XYZ);
        m_OutputFormat.WidthType = UIControlWidthType.WiderNarrowValue;
        // A stored format of 0 selects HAVASD, and any other value, not only 1, selects XYZ.
        // OnValidateData saves the selected index, so the item order must match these stored
        // values.
        if (AtmosphericCorrectionsArgs.RawDataOutputFormat.IntValue == 0)
        {
            m_OutputFormat.SelectedItem = BaseResources.Txt_OutputHAVASD;
        }
        else
        {
            m_OutputFormat.SelectedItem = BaseResources.Txt_XYZ;
        }

        //Raw Data Output Mode
        m_OutputMode = UIFactory.CreateComboBoxControl();
        m_OutputMode.LabelText = BaseResources.Lbl_OutputMode;
        m_OutputMode.AddItem(BaseResources.Txt_AfterRecording);
        m_OutputMode.AddItem(BaseResources.Txt_Continuous);
        m_OutputMode.WidthType = UIControlWidthType.WiderNarrowValue;
        // Same pattern as the format: 0 means after recording, and anything else means continuous.
        if (AtmosphericCorrectionsArgs.RawDataOutputMode.IntValue == 0)
        {
            m_OutputMode.SelectedItem = BaseResources.Txt_AfterRecording;
        }
        else
        {
            m_OutputMode.SelectedItem = BaseResources.Txt_Continuous;
        }

        //Raw Data Output Baudrate
        m_Baudrate = UIFactory.CreateComboBoxControl();
        m_Baudrate.LabelText = BaseResources.Lbl_Baudrate;
        // Rates are listed in the same order as the index switch in OnValidateData, so reordering
        // them here requires changing that switch too.
        m_Baudrate.AddItem(NLSmartString.From(38400));
        m_Baudrate.AddItem(NLSmartString.From(19200));
        m_Baudrate.AddItem(NLSmartString.From(9600));
        m_Baudrate.AddItem(NLSmartString.From(4800));
        m_Baudrate.AddItem(NLSmartString.From(2400));
        m_Baudrate.WidthType = UIControlWidthType.WiderNarrowValue;
        // A stored rate not in the list falls through to 2400. For example, 115200 would display
        // as 2400 and be saved as 2400 if raw output stays enabled.
        if (AtmosphericCorrectionsArgs.RawDataOutputBaudRate.IntValue == 38400)
        {
            m_Baudrate.SelectedItem = NLSmartString.From(38400);
        }
        else if (AtmosphericCorrectionsArgs.RawDataOutputBaudRate.IntValue == 19200)
        {
            m_Baudrate.SelectedItem = NLSmartString.From(19200);
        }
        else if (AtmosphericCorrectionsArgs.RawDataOutputBaudRate.IntValue == 9600)
        {
            m_Baudrate.SelectedItem = NLSmartString.From(9600);
        }
        else if (AtmosphericCorrectionsArgs.RawDataOutputBaudRate.IntValue == 4800)
        {
            m_Baudrate.SelectedItem = NLSmartString.From(4800);
        }
        else
        {
            m_Baudrate.SelectedItem = NLSmartString.From(2400);
        }

        //Raw Data Output COM Port
        m_COMPort = UIFactory.CreateComboBoxControl();
        m_COMPort.LabelText = BaseResources.Lbl_COMPort;
        m_COMPort.WidthType = UIControlWidthType.WiderNarrowValue;
        // Items are numbered from this list; if it is empty, the combo stays empty.
        m_iComPortList = InstrumentsInterface.TheInstruments.Application.GetAvailableComPorts();

        for (int i = 0; i < m_iComPortList.Count; i++)
        {
            // Each item is composed from two fixed-text pieces and the port number, and the
            // selection below is built in the same form from the stored port.
            m_COMPort.AddItem(NLSmartString.FromFixedText(XorStringDecoder.Decode("", 58071),
                NLSmartString.FromFixedText(XorStringDecoder.Decode("", 63607)),
                NLSmartString.From(m_iComPortList[i])));
        }

        m_COMPort.SelectedItem = NLSmartString.FromFixedText(XorStringDecoder.Decode("", 58071),
            NLSmartString.FromFixedText(XorStringDecoder.Decode("", 63607)),
            AtmosphericCorrectionsArgs.RawDataOutputComPort.Value);

        // With exactly one port, the COM combo is left out of the attached controls, and
        // OnValidateData then stores that single port without asking.
        if (m_iComPortList.Count == 1)
        {
            m_Output.AttachControls(0, m_OutputFormat, m_OutputMode, m_Baudrate);
        }
        else
        {
            m_Output.AttachControls(0, m_OutputFormat, m_OutputMode, m_Baudrate, m_COMPort);
        }

        return true;
    }

    /// <summary>
    /// Checks run in order and return at the first failure. Parameters written by earlier steps,
    /// such as the reticle percentage, stay written when a later check fails.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        try
        {
            // Text that the formatter or the 0 to 100 validator rejects throws
            // NLSmartStringException, whose message becomes the returned error.
            m_iReticle = Formatters.Instance.GetIntFormatter(IntFormatTypes.None,
                new MinMaxValidator<int>(0, 100)).FromString(m_Reticle.ValueText.ToString());
        }
        catch (NLSmartStringException ex)
        {
            errorMsg = ex.SmartMessage;
            return false;
        }
        SetIntParamValue(AtmosphericCorrectionsArgs.ReticlePercentage, m_iReticle);

        m_strInstrumentName = m_Name.ValueText.ToString();
        // Accepted names are 1 to 29 characters: 29 passes, while 30 and empty both fail with the
        // same message.
        if (m_strInstrumentName.Length > 29)
        {
            errorMsg = BaseResources.Err_InvalidInstrumentName;
            return false;
        }
        else if (m_strInstrumentName.Length < 1)
        {
            errorMsg = BaseResources.Err_InvalidInstrumentName;
            return false;
        }

        //Raw Data Output
        bool bEnabledRawData = false;
        // Raw data counts as enabled only when the selected text is the Enabled resource; any
        // other selection counts as disabled.
        if (m_Output.SelectedItem == BaseResources.Value_Enabled)
        {
            bEnabledRawData = true;
        }
        SetBoolParamValue(AtmosphericCorrectionsArgs.RawDataOutputEnabled, bEnabledRawData);

        //Raw Data Output Format, Mode and Baudrate
        if (bEnabledRawData == true)
        {
            // Format, mode, port and baud rate are stored only when output is enabled; when it is
            // disabled, their previous values are kept.
            int iOutputFormat = m_OutputFormat.SelectedIndex;
            SetIntParamValue(AtmosphericCorrectionsArgs.RawDataOutputFormat, iOutputFormat);

            int iOutputMode = m_OutputMode.SelectedIndex;
            SetIntParamValue(AtmosphericCorrectionsArgs.RawDataOutputMode, iOutputMode);

            if (m_iComPortList.Count > 1)
            {
                int iSelectedItem = 0;
                // A negative index (no selection) and index 0 both pick the first port; for
                // example, SelectedIndex 2 stores m_iComPortList[2]. With no ports at all, neither
                // branch runs and the stored port is unchanged.
                if (m_COMPort.SelectedIndex > 0)
                {
                    iSelectedItem = m_COMPort.SelectedIndex;
                }

                SetIntParamValue(AtmosphericCorrectionsArgs.RawDataOutputComPort, m_iComPortList[iSelectedItem]);
            }
            else if (m_iComPortList.Count == 1)
            {
                SetIntParamValue(AtmosphericCorrectionsArgs.RawDataOutputComPort, m_iComPortList[0]);
            }

            // Indexes 0 to 4 map to the rates listed in OnCreatePanel; any other index, such as -1
            // for no selection, keeps the 38400 default.
            int iIndex = m_Baudrate.SelectedIndex;
            int iBaudrate = 38400;
            switch (iIndex)
            {
                case 0:
                    iBaudrate = 38400;
                    break;
                case 1:
                    iBaudrate = 19200;
                    break;
                case 2:
                    iBaudrate = 9600;
                    break;
                case 3:
                    iBaudrate = 4800;
                    break;
                case 4:
                    iBaudrate = 2400;
                    break;
            }
            SetIntParamValue(AtmosphericCorrectionsArgs.RawDataOutputBaudRate, iBaudrate);
        }

        errorMsg = NLSmartString.NULL;
        return true;
    }


    /// <summary>
    /// Sends the cached name and reticle to the instrument, then closes the raw-data port and
    /// reopens it only when output is enabled and an instrument is connected. If output is enabled
    /// but no instrument is connected, the port stays closed and the method still returns true.
    /// </summary>
    protected override bool OnAction()
    {
        InstrumentsInterface.TheInstruments.SetInstrumentId(m_strInstrumentName);
        InstrumentsInterface.TheInstruments.SetReticlePercentage(m_iReticle);
        InstrumentsInterface.TheInstruments.CloseRawDataOutputPort();

        if (AtmosphericCorrectionsArgs.RawDataOutputEnabled.BoolValue)
        {
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                //Enable raw data in the instrument
                if (false == InstrumentsInterface.TheInstruments.OpenRawDataOutputPort())
                {
                    // On failure the enabled flag is cleared, so the stored setting matches the
                    // closed port, and false is returned.
                    ShowErrorMessage(BaseResources.Err_UnableToOpenComPort);
                    SetParamBoolValue(AtmosphericCorrectionsArgs.RawDataOutputEnabled, false);
                    return false;
                }
                else
                {
                    SetParamBoolValue(AtmosphericCorrectionsArgs.RawDataOutputEnabled, true);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Starts from the text box rather than m_iReticle, so typed but unvalidated text is the base
    /// value; invalid text shows an error and changes nothing.
    /// </summary>
    protected void AdjustReticlePercentage(AngleButtonDirections direction)
    {
        //Refresh data from controls
        int iReticlePercentVal = 0;
        try
        {
            iReticlePercentVal = Formatters.Instance.GetIntFormatter(IntFormatTypes.None,
                new MinMaxValidator<int>(0, 100)).FromString(m_Reticle.ValueText.ToString());
        }
        catch (NLSmartStringException ex1)
        {
            ShowErrorMessage(ex1.SmartMessage);
            return;
        }

        switch (direction)
        {
            case AngleButtonDirections.UpClicked:
                // Steps are 5 percent; any other direction value leaves the number unchanged.
                iReticlePercentVal += 5;
                break;
            case AngleButtonDirections.DownClicked:
                iReticlePercentVal -= 5;
                break;
        }

        // Clamps after stepping. For example, 98 plus 5 gives 103 and becomes 100, and 3 minus 5
        // gives -2 and becomes 0.
        if (iReticlePercentVal > 100)
            iReticlePercentVal = 100;
        if (iReticlePercentVal < 0)
            iReticlePercentVal = 0;

        // Update display
        InstrumentsInterface.TheInstruments.SetReticlePercentage(iReticlePercentVal);
        // The clamped value has just been sent to the instrument, outside OnValidateData and
        // OnAction. It is then written back to the box so that later validation reads it.
        m_Reticle.ValueText = Formatters.Instance.GetIntFormatter(IntFormatTypes.None,
            new MinMaxValidator<int>(0, 100)).ToString(iReticlePercentVal);
    }

    /// <summary>
    /// Both handlers ignore sender and args and differ only in the direction they pass.
    /// </summary>
    private void OnDecreaseReticlePercentage(object sender, EventArgs e)
    {
        AdjustReticlePercentage(AngleButtonDirections.DownClicked);
    }

    private void OnIncreaseReticlePercentage(object sender, EventArgs e)
    {
        AdjustReticlePercentage(AngleButtonDirections.UpClicked);
    }


}
