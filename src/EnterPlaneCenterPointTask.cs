/*
 * Collects a plane center point as northing and easting text fields, which are filled from and
 * written back to the shared StakeoutPlaneCenterLocationArgs parameters reached through the
 * WorkflowArgs alias. Panel creation builds the controls, validation parses them with the
 * planar-coordinate formatter and stores the results, and the action step then only reports
 * success.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

class EnterPlaneCenterPointTask : WorkflowPanelTask
{
    /// <summary>
    /// Created in OnCreatePanel and read in OnValidateData, so validation depends on the panel
    /// having been built first.
    /// </summary>
    IGCEditableTextControl _textCntrl_Northing = null;
    IGCEditableTextControl _textCntrl_Easting = null;
    IGCStaticTextControl _textCntrlStaticText = null; 
    public EnterPlaneCenterPointTask(IWorkflowArgs e) : base(e) { }

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_EnterPlaneCenterPoint; }
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        _textCntrlStaticText = UIFactory.CreateStaticTextControl();
        _textCntrlStaticText.StaticText = SCS900Strings.Lbl_EnterCenterLocationForPlane;
        _textCntrlStaticText.HasBorder = false;
        _textCntrlStaticText.IsMultiLine = true;
        _textCntrlStaticText.TextColor = System.Drawing.Color.Black;
        panel.AddControl(_textCntrlStaticText);
        _textCntrl_Northing = UIFactory.CreateEditableTextControl(true);
        _textCntrl_Northing.LabelText = SCS900Strings.Lbl_Northing;
        _textCntrl_Northing.ValueWidthType = UIControlWidthType.Medium;
        // The field starts from the value the parameter currently holds, shown with its unit.
        _textCntrl_Northing.ValueText = WorkflowArgs.StakeoutPlaneCenterLocationArgs.PtNorthing.ValueWithUnit;
        _textCntrl_Easting = UIFactory.CreateEditableTextControl(true);
        _textCntrl_Easting.LabelText = SCS900Strings.Lbl_Easting;
        _textCntrl_Easting.ValueWidthType = UIControlWidthType.Medium;
        _textCntrl_Easting.ValueText = WorkflowArgs.StakeoutPlaneCenterLocationArgs.PtEasting.ValueWithUnit;
        // The work order's coordinate order setting decides the field order: northing first when
        // it equals norherIsFirst, otherwise easting first. Only the display order changes.
        if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == (int)CoordinateOrderEnum.norherIsFirst)
        {
            panel.AddControl(_textCntrl_Northing);
            panel.AddControl(_textCntrl_Easting);
        }
        else
        {
            panel.AddControl(_textCntrl_Easting);
            panel.AddControl(_textCntrl_Northing);
        }
        return true;
    }
        
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        IFormatter doubleFormatter = null;
        doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Planar_Coordinate);
        // Both parsed values are written into the shared parameters before the check, so the
        // parameters are updated even when validation then fails.
        SetDoubleParamValue(WorkflowArgs.StakeoutPlaneCenterLocationArgs.PtNorthing, doubleFormatter.FromString(_textCntrl_Northing.ValueText.ToString()));
        SetDoubleParamValue(WorkflowArgs.StakeoutPlaneCenterLocationArgs.PtEasting, doubleFormatter.FromString(_textCntrl_Easting.ValueText.ToString()));
        // The stored parameter values are checked, not the text. If either coordinate equals
        // BrimetoConstants.NullDouble, the whole entry fails with Err_NotAValidValue.
        if (WorkflowArgs.StakeoutPlaneCenterLocationArgs.PtEasting.DoubleValue == BrimetoConstants.NullDouble || WorkflowArgs.StakeoutPlaneCenterLocationArgs.PtNorthing.DoubleValue == BrimetoConstants.NullDouble)
        {
            errorMsg = SCS900Strings.Err_NotAValidValue;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Has nothing left to do, because the values were already stored during validation.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }

}
