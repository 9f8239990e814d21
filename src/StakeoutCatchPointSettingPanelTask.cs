/*
 * Builds a settings panel in which a combo box picks one of three catch point staking methods:
 * single stake, dual stake or batter rail. Each item index has its own group of edit fields,
 * seeded from the StakeoutCatchPointSettingWorkflowArgs parameters. OnValidateData stores the
 * chosen index, then checks only that method's fields, parses them with the horizontal or vertical
 * formatter and writes them back as parameters. A bitmap button beside the combo box stores the
 * current method and traveler choices under separate parameters and launches another settings
 * workflow.
 */
#region Using Directives

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.UI.WorkflowPanel;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Enums;
using Brimeto.SCS900.Framework.Converter;
#endregion

/// <summary>
/// Every control field is created in OnCreatePanel and read later by OnValidateData and
/// OnConfigBtnClicked, so both handlers rely on the panel having been built first.
/// </summary>
internal class StakeoutCatchPointSettingPanelTask : WorkflowPanelTask
{
    #region Fields

    /// <summary>
    /// The item order single, dual, batter rail fixes indexes 0, 1 and 2, which AttachControls and
    /// the switch in OnValidateData both use; reordering the items means changing both places.
    /// </summary>
    private IGCComboBoxControl m_stakeCPSelectComboBox;
    private IGCBitmapButtonControl m_anotherStakeoutSettingsBitmapBtn;

    private IGCEditableTextControl m_stakeCPSingleVOffsetToNailEditText;
    private IGCEditableTextControl m_stakeCPDualLateralOffsetEditText;
    private IGCEditableTextControl m_stakeCPDualVOffsetToNailEditText;
    private IGCEditableTextControl m_stakeCPBatterRailCutRailWidthEditText;
    private IGCEditableTextControl m_stakeCPBatterRailCutInnerOffsetEditText;
    private IGCEditableTextControl m_stakeCPBatterRailFillRailWidthEditText;
    private IGCEditableTextControl m_stakeCPBatterRailFillInnerOffsetEditText;
    private IGCEditableTextControl m_stakeCPBatterRailTravelerLengthEditText;

    /// <summary>
    /// Index 0 is vertical and 1 is perpendicular, matching the order of the AddRadioButton calls;
    /// the index is stored as an int parameter.
    /// </summary>
    private IGCRadioButtonGroupControl m_stakeCPBatterRailTravelerRadioGroup;

    #endregion

    #region Constructors

    public StakeoutCatchPointSettingPanelTask(IWorkflowArgs args)
        : base(args)
    { }

    #endregion

    #region Properties

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Menu_CatchPointMarking; }
    }
    #endregion

    #region Overrides

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_stakeCPSelectComboBox = UIFactory.CreateComboBoxControl();
        m_stakeCPSelectComboBox.AddItem(SCS900Strings.Item_SingleStake);
        m_stakeCPSelectComboBox.AddItem(SCS900Strings.Item_DualStake);
        m_stakeCPSelectComboBox.AddItem(SCS900Strings.Item_BatterRail);
        m_stakeCPSelectComboBox.LabelText = SCS900Strings.Lbl_SelectCatchpointMethodPrompt;
        m_stakeCPSelectComboBox.WidthType = UIControlWidthType.Large;
        // Restores the saved method index, which only selects the intended item while it matches
        // the AddItem order above.
        m_stakeCPSelectComboBox.SelectedIndex = StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue;

        m_anotherStakeoutSettingsBitmapBtn = UIFactory.CreateBitmapButtonControl(UIBitmapButton.OpenSettings);
        m_anotherStakeoutSettingsBitmapBtn.Click += new System.EventHandler(OnConfigBtnClicked);

        m_stakeCPSelectComboBox.AddBitmapButton(m_anotherStakeoutSettingsBitmapBtn);

        panel.AddControl(m_stakeCPSelectComboBox);

        m_stakeCPSingleVOffsetToNailEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPSingleVOffsetToNailEditText.LabelText = SCS900Strings.Lbl_VerticalOffsetToNail;
        // Each field starts from its parameter's ValueWithUnit text, so the stored value is shown
        // with its unit.
        m_stakeCPSingleVOffsetToNailEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.ValueWithUnit;
        // AttachControls links this field to item 0, so it belongs to the single stake method.
        m_stakeCPSelectComboBox.AttachControls(0, m_stakeCPSingleVOffsetToNailEditText);

        m_stakeCPDualLateralOffsetEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPDualLateralOffsetEditText.LabelText = SCS900Strings.Lbl_InnerOuterLateralOffset;
        m_stakeCPDualLateralOffsetEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset.ValueWithUnit;
        m_stakeCPDualVOffsetToNailEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPDualVOffsetToNailEditText.LabelText = SCS900Strings.Lbl_VerticalOffsetToNail;
        m_stakeCPDualVOffsetToNailEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.ValueWithUnit;
        // Both dual stake fields are linked to item 1.
        m_stakeCPSelectComboBox.AttachControls(1, m_stakeCPDualLateralOffsetEditText, m_stakeCPDualVOffsetToNailEditText);

        m_stakeCPBatterRailCutRailWidthEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPBatterRailCutRailWidthEditText.LabelText = SCS900Strings.Lbl_CutBatterRailWidth;
        m_stakeCPBatterRailCutRailWidthEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth.ValueWithUnit;
        m_stakeCPBatterRailCutInnerOffsetEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPBatterRailCutInnerOffsetEditText.LabelText = SCS900Strings.Lbl_CutInnerStakeOffset;
        m_stakeCPBatterRailCutInnerOffsetEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset.ValueWithUnit;
        m_stakeCPBatterRailFillRailWidthEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPBatterRailFillRailWidthEditText.LabelText = SCS900Strings.Lbl_FillBatterRailWidth;
        m_stakeCPBatterRailFillRailWidthEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillRailWidth.ValueWithUnit;
        m_stakeCPBatterRailFillInnerOffsetEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPBatterRailFillInnerOffsetEditText.LabelText = SCS900Strings.Lbl_FillInnerStakeOffset;
        m_stakeCPBatterRailFillInnerOffsetEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset.ValueWithUnit;
        m_stakeCPBatterRailTravelerLengthEditText = UIFactory.CreateEditableTextControl(true);
        m_stakeCPBatterRailTravelerLengthEditText.LabelText = SCS900Strings.Lbl_BatterRailTravelerLength;
        m_stakeCPBatterRailTravelerLengthEditText.ValueText = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerLen.ValueWithUnit;
        m_stakeCPBatterRailTravelerRadioGroup = UIFactory.CreateRadioButtonGroupControl();
        m_stakeCPBatterRailTravelerRadioGroup.AddRadioButton(SCS900Strings.Value_Vertical);
        m_stakeCPBatterRailTravelerRadioGroup.AddRadioButton(SCS900Strings.Value_Perpendicular);
        // Restores the saved traveler direction index in the same way as the method combo box.
        m_stakeCPBatterRailTravelerRadioGroup.SelectedIndex = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerType.IntValue;
        // The five batter rail fields and the traveler radio group are linked to item 2; the radio
        // group's value is stored only when item 2 is validated.
        m_stakeCPSelectComboBox.AttachControls(2, m_stakeCPBatterRailCutRailWidthEditText,
                                              m_stakeCPBatterRailCutInnerOffsetEditText,
                                              m_stakeCPBatterRailFillRailWidthEditText,
                                              m_stakeCPBatterRailFillInnerOffsetEditText,
                                              m_stakeCPBatterRailTravelerLengthEditText,
                                              m_stakeCPBatterRailTravelerRadioGroup);

        return true;
    }

    private void OnConfigBtnClicked(object sender, System.EventArgs e)
    {
        var CPConfigPageflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WTStakeCPSetting);
        // The selections are written to SelectedCPMethod and SelectedCPBatterRailTravelerType, not
        // to StakeCPMethod and StakeCPBatterRailTravelerType, so opening the other settings leaves
        // the values saved by OnValidateData unchanged. They are written before ExecuteWorkflow
        // runs the workflow created above.
        SetIntParamValue(StakeoutCatchPointSettingWorkflowArgs.SelectedCPMethod, m_stakeCPSelectComboBox.SelectedIndex);
        SetIntParamValue(StakeoutCatchPointSettingWorkflowArgs.SelectedCPBatterRailTravelerType, m_stakeCPBatterRailTravelerRadioGroup.SelectedIndex);
        ExecuteWorkflow(CPConfigPageflow);
    }

    /// <summary>
    /// All values are written in OnValidateData; this step only returns true.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
       
        // The method index is written before any field is checked, so it is kept even when
        // validation then fails. An index outside 0 to 2 matches no case and returns success with
        // only this value written; for example, choosing batter rail stores 2 and runs case 2.
        SetIntParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod, m_stakeCPSelectComboBox.SelectedIndex);

        // One validator covering horizontal and vertical distances checks every field, whichever
        // formatter later parses it.
        IDataValidation doubleValidator = Validators.Instance.GetDoubleValidator(DoubleValidateTypes.HOrzDistance | DoubleValidateTypes.VVertDistance);
        
        switch (m_stakeCPSelectComboBox.SelectedIndex)
        {
            case 0:
                // Validation runs before parsing, so FromString only receives text the validator
                // accepted.
                if (!doubleValidator.Validate(m_stakeCPSingleVOffsetToNailEditText.ValueText.ToString()))
                {
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return false;
                }

                double singleVOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.VFormatter.FromString(m_stakeCPSingleVOffsetToNailEditText.ValueText.ToString());
                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail, singleVOffsetToNail);

                break;
            case 1:
                // With the || operator, checking stops at the first invalid field, and nothing for
                // this method is written unless every field passes.
                if (!doubleValidator.Validate(m_stakeCPDualLateralOffsetEditText.ValueText.ToString())
                    || !doubleValidator.Validate(m_stakeCPDualVOffsetToNailEditText.ValueText.ToString()))
                {
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return false;
                }

                // The lateral offset is parsed with the horizontal formatter and the nail offset
                // with the vertical one.
                double dualDistanceOffset = StakeoutCatchPointSettingWorkflowArgs.HFormatter.FromString(m_stakeCPDualLateralOffsetEditText.ValueText.ToString());
                double dualVerticalOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.VFormatter.FromString(m_stakeCPDualVOffsetToNailEditText.ValueText.ToString());

                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset, dualDistanceOffset);
                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail, dualVerticalOffsetToNail);
                break;
            case 2:
                if (!doubleValidator.Validate(m_stakeCPBatterRailCutRailWidthEditText.ValueText.ToString())
                    || !doubleValidator.Validate(m_stakeCPBatterRailCutInnerOffsetEditText.ValueText.ToString())
                    || !doubleValidator.Validate(m_stakeCPBatterRailFillRailWidthEditText.ValueText.ToString())
                    || !doubleValidator.Validate(m_stakeCPBatterRailFillInnerOffsetEditText.ValueText.ToString())
                    || !doubleValidator.Validate(m_stakeCPBatterRailTravelerLengthEditText.ValueText.ToString()))
                {
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return false;
                }
                // All five batter rail values, the traveler length included, are parsed with the
                // horizontal formatter.
                double batterRailCutRailWidth = StakeoutCatchPointSettingWorkflowArgs.HFormatter.FromString(m_stakeCPBatterRailCutRailWidthEditText.ValueText.ToString());
                double batterRailCutInnerOffset = StakeoutCatchPointSettingWorkflowArgs.HFormatter.FromString(m_stakeCPBatterRailCutInnerOffsetEditText.ValueText.ToString());
                double batterRailFillRailWidth = StakeoutCatchPointSettingWorkflowArgs.HFormatter.FromString(m_stakeCPBatterRailFillRailWidthEditText.ValueText.ToString());
                double batterRailFillInnerOffset = StakeoutCatchPointSettingWorkflowArgs.HFormatter.FromString(m_stakeCPBatterRailFillInnerOffsetEditText.ValueText.ToString());
                double batterRailToLen = StakeoutCatchPointSettingWorkflowArgs.HFormatter.FromString(m_stakeCPBatterRailTravelerLengthEditText.ValueText.ToString());

                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth, batterRailCutRailWidth);
                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset, batterRailCutInnerOffset);
                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillRailWidth, batterRailFillRailWidth);
                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset, batterRailFillInnerOffset);
                SetDoubleParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerLen, batterRailToLen);
                // The traveler direction is stored only on the batter rail branch.
                SetIntParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerType, m_stakeCPBatterRailTravelerRadioGroup.SelectedIndex);

                break;
        }

        // As an out parameter, errorMsg has to be assigned on every path; null goes with the true
        // result.
        errorMsg = null;
        return true;
    }
    #endregion
}
