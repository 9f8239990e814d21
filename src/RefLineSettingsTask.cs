/*
 * Edits a reference line's start station and horizontal offset and writes the results into the two
 * DoubleParam objects passed to the constructor. OnCreatePanel shows the station with its unit,
 * the offset as an absolute value, and a left/right radio pair set from the offset's sign.
 * OnValidateData parses both fields back. The offset text must be non-negative and is negated when
 * "left" is selected, so the direction comes only from the radio buttons. OnAction just returns
 * true, so the param updates made during validation are the task's result.
 */
using System;
using Brimeto.Notelib;

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;

#region RefLineSettingsTask
/// <summary>
/// Reference line settings task
/// </summary>
internal class RefLineSettingsTask : WorkflowPanelTask
{   
    #region Private Fields
    private IGCEditableTextControl m_HorizontalOffsetControl;
    private IGCEditableTextControl m_StartStationControl;
    private IGCRadioButtonGroupControl m_RadioButtons;

    /// <summary>
    /// The caller's parameter objects are updated in place. The reference is readonly, but the
    /// value it holds is still changed in OnValidateData.
    /// </summary>
    private readonly DoubleParam m_HorizontalOffset;
    private DoubleParam m_StartStation;
    #endregion

    private DoubleParam StartStation
    {
        get
        {
            return m_StartStation;
        }
        set
        {
            m_StartStation = value;
        }
    }

    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_RefLineSettings;
        }
    }
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="args">Workflow Args</param>
    public RefLineSettingsTask(IWorkflowArgs args, DoubleParam startStation, DoubleParam horizontalOffset)
        : base(args)
    {
        StartStation = startStation;
        m_HorizontalOffset = horizontalOffset;
    }
    /// <summary>
    /// Create the panel
    /// </summary>
    /// <param name="panel"></param>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_StartStationControl = UIFactory.CreateEditableTextControl(true);
        m_StartStationControl.LabelText = SCS900Strings.Lbl_LineStartStation;
        m_StartStationControl.ValueText = StartStation.ValueWithUnit;
        panel.AddControl(m_StartStationControl);
        

        m_HorizontalOffsetControl = UIFactory.CreateEditableTextControl(true);
        m_HorizontalOffsetControl.LabelText = SCS900Strings.Lbl_HorizontalOffset;
        // AbsValue drops the sign; the left/right choice below shows the direction instead.
        m_HorizontalOffsetControl.ValueText = m_HorizontalOffset.AbsValue;
        panel.AddControl(m_HorizontalOffsetControl);

        m_RadioButtons = UIFactory.CreateRadioButtonGroupControl();
        m_RadioButtons.AddRadioButton(SCS900Strings.Value_LeftOfLine);
        m_RadioButtons.AddRadioButton(SCS900Strings.Value_RightOfLine);
        // Index 0 is left and 1 is right, following the order of the AddRadioButton calls.
        // OnValidateData depends on the same order.
        m_RadioButtons.SelectedIndex = (NLMath.IsLeftOffset(m_HorizontalOffset.DoubleValue)) ? 0 : 1;

        panel.AddControl(m_RadioButtons);

        return true;
    }

    /// <summary>
    /// On Validate Data
    /// </summary>
    /// <param name="errorMsg">Error Message</param>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        try
        {
            double stationValue;

            // Start Station
            SetParamValue(StartStation, m_StartStationControl.ValueText);

            // Horizontal offset
            if (m_HorizontalOffset != null)
            {
                // The MinValidator with 0.0 rejects a negative entry. For example, "2.5" with
                // "left" selected is stored as -2.5, and with "right" it is stored as 2.5.
                stationValue = Formatters.Instance.GetDoubleFormatter(
                                 DoubleFormatTypes.Distance,
                                 new MinValidator<double>(
                                     0.0)).FromString(m_HorizontalOffsetControl.ValueText.ToString());

                if (m_RadioButtons.SelectedIndex == 0) 
                {
                    stationValue = stationValue * -1;
                }
                
                SetDoubleParamValue(m_HorizontalOffset, stationValue);
            }
        }
        catch (FormatException)
        {
            // Any FormatException from either field is rethrown as FormatInvalidValueException. In
            // that case errorMsg stays null and the method does not return false.
            throw new FormatInvalidValueException();
        }  

        return true;
    }

    /// <summary>
    /// On Action
    /// </summary>
    protected override bool OnAction()
    {
        // Nothing is done here; the values were already applied in OnValidateData.
        return true;
    }
}
#endregion
