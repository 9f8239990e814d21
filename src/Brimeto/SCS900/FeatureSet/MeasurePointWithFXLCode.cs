/*
 * Builds the point-measuring task, which shows point fields and FXL attribute controls in one
 * panel, and the workflow that runs it as its only task. The ShowOnlyFXLAttributes setting
 * switches between two modes. When it is set, no point controls are built: the attribute group
 * uses DefaultCodeAttribute, and validation clears the user's values and saves nothing. Otherwise
 * CanCreatePanel builds the name, offset and show-every-time controls, and ValidateControlGroup
 * checks the name and writes each value back to SaveObjectWorkflowArgs parameters. The point type
 * is chosen from the selected code.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;

internal class PointWithFxlCodeTask : MenuPointTask
{
    /// <summary>
    /// These four controls are created only in CanCreatePanel when the attributes-only mode is off,
    /// and they stay null otherwise.
    /// </summary>
    private IGCComboBoxControl m_showEveryTimeCombo;
    private IGCEditableTextControl m_pointNameControl;
    private IGCEditableTextControl m_offsetControl;
    private IGCComboBoxControl m_offsetOptionCombo;

    public PointWithFxlCodeTask(IWorkflowArgs args)
        : base(args)
    {
    }

    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Menu_Point;
        }
    }

    protected override void InitializeParameters()
    {
        // Advances the stored last point name to the next name the database reports as available,
        // so a new point does not start with a name already in use.
        NLSmartString nextName = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastPointName.StringValue));
        SetParamValue(SaveObjectWorkflowArgs.LastPointName, nextName);
    }

    protected override FxlEntryCollection CreateControlGroup(IGCUIFactory factory)
    {
        IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
        NLGeodeticLocation location = ((SaveObjectWorkflowArgs)Args).GeoLocation;
        // Attributes-only mode uses the file's default code attribute. Otherwise the current
        // attribute is repopulated first, so the entries reflect fresh values.
        if (SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            return new FxlEntryCollection(factory, SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute, feature, false, location);
        }

        SCS900ShapeObjectDB.Instance.GetFxlFile().RePopulateCurrentCodeAttribute();
        return new FxlEntryCollection(factory, SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute, feature, false, location);
    }

    protected override bool ShouldAddControls(IGCExpandablePanel panel, IGCUIFactory factory)
    {
        // The spacer separates the attribute header from the point controls above it, so it is
        // skipped when those controls are absent.
        if (!SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            IGCStaticVerticalSpacerControl spacer = factory.CreateStaticVerticalSpacerControl(15);
            panel.AddControl(spacer);
        }

        IGCStaticTextControl label = factory.CreateStaticTextControl();
        label.HasBorder = false;
        label.StaticText = SCS900Strings.Lbl_Point_FXL_Attributes;
        label.TextFontType = UIFontType.Bold;
        panel.AddControl(label);
        return true;
    }

    protected override bool CanCreatePanel(IGCExpandablePanel panel, IGCUIFactory factory)
    {
        // In attributes-only mode the panel is accepted with no point controls added.
        if (SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            return true;
        }

        m_pointNameControl = factory.CreatePointNameEditControl();
        m_pointNameControl.ValueWidthType = UIControlWidthType.Half;
        string pointName = SaveObjectWorkflowArgs.LastPointName.Value.ToString();
        // Makes the name shown in the field unique from the start. The same call in validation
        // catches names the user types later.
        AddPointToDBWorkflow.FindUniqueConcatenatedPointName(ref pointName, XorStringDecoder.Decode("", 58556), (string)GetData(XorStringDecoder.Decode("", 61385)));
        m_pointNameControl.ValueText = NLSmartString.FromFixedText(pointName);
        m_pointNameControl.MaxLength = 15;
        m_pointNameControl.LabelText = SCS900Strings.Lbl_PointName;
        panel.AddControl(m_pointNameControl);

        m_offsetControl = factory.CreateEditableTextControl(true);
        m_offsetControl.ValueText = SaveObjectWorkflowArgs.LastPointOffset.ValueWithUnit;
        m_offsetControl.ValueWidthType = UIControlWidthType.Third;

        m_offsetOptionCombo = factory.CreateComboBoxControl();
        m_offsetOptionCombo.AddItem(SCS900Strings.Lbl_VOffset);
        m_offsetOptionCombo.AddItem(SCS900Strings.Lbl_Elevation);
        // Items are added in a fixed order, VOffset at index 0 and Elevation at index 1, so the
        // stored option index maps straight onto this order.
        m_offsetOptionCombo.SelectedIndex = SaveObjectWorkflowArgs.LastPointOffsetOption.IntValue;
        m_offsetOptionCombo.WidthType = UIControlWidthType.Full;

        IGCStaticTextControl offsetLabel = factory.CreateStaticTextControl();
        offsetLabel.StaticTextLabel = SCS900Strings.Lbl_VerticalOffset;

        IGCCompoundControl offsetGroup = factory.CreateCompoundControl();
        offsetGroup.AddLeftControl(offsetLabel);
        offsetGroup.AddRightControl(m_offsetOptionCombo);
        // The option combo is added before the value field, so it appears first on the right side.
        offsetGroup.AddRightControl(m_offsetControl);
        panel.AddControl(offsetGroup);

        m_showEveryTimeCombo = factory.CreateComboBoxControl();
        m_showEveryTimeCombo.WidthType = UIControlWidthType.Half;
        panel.AddControl(m_showEveryTimeCombo);
        m_showEveryTimeCombo.LabelText = SCS900Strings.Lbl_ShowEveryTime;
        m_showEveryTimeCombo.AddItem(new YesNoFormatWrapper(true));
        m_showEveryTimeCombo.AddItem(new YesNoFormatWrapper(false));
        // Matches the add order above: Yes is index 0 and No is index 1.
        m_showEveryTimeCombo.SelectedIndex = SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue ? 0 : 1;
        return true;
    }

    protected override bool ValidateControlGroup(out NLSmartString errorMessage, out bool saveAttributes, FxlEntryCollection entries)
    {
        errorMessage = NLSmartString.Empty;
        saveAttributes = true;

        // Nothing is saved in attributes-only mode. Clearing the entries and repopulating the
        // current attribute keeps typed values from carrying over.
        if (SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            saveAttributes = false;
            entries.ClearUserValues();
            SCS900ShapeObjectDB.Instance.GetFxlFile().RePopulateCurrentCodeAttribute();
            return true;
        }

        // m_pointNameControl is non-null here, because attributes-only mode has already returned
        // above.
        SetParamValue(SaveObjectWorkflowArgs.LastPointName, m_pointNameControl.ValueText);
        string pointName = SaveObjectWorkflowArgs.LastPointName.StringValue;
        bool nameChanged = AddPointToDBWorkflow.FindUniqueConcatenatedPointName(ref pointName, XorStringDecoder.Decode("", 58556), (string)GetData(XorStringDecoder.Decode("", 61385)));
        // When the typed name is taken, the suggested unique name is written to both the parameter
        // and the field, and validation fails with a message. Submitting again then passes this
        // check unless the name is changed once more.
        if (nameChanged)
        {
            NLSmartString uniqueName = NLSmartString.FromFixedText(pointName);
            SetParamValue(SaveObjectWorkflowArgs.LastPointName, uniqueName);
            m_pointNameControl.ValueText = uniqueName;
            errorMessage = SCS900Strings.Err_PtNameExistsNextIsFormat(uniqueName);
            return false;
        }

        if (!SCS900ShapeObjectDB.Instance.IsValidPointName(SaveObjectWorkflowArgs.LastPointName.StringValue, true))
        {
            errorMessage = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
            return false;
        }

        // The choice is read by comparing the selected item's text with the localized Yes value.
        bool showEveryTime = m_showEveryTimeCombo.SelectedItem.ToSmartString() == SCS900Strings.Value_Yes;
        SetBoolParamValue(SaveObjectWorkflowArgs.ShowEveryTimePoint, showEveryTime);

        if (m_offsetControl != null)
        {
            SetParamValue(SaveObjectWorkflowArgs.LastPointOffset, m_offsetControl.ValueText);
        }

        if (m_offsetOptionCombo != null)
        {
            SetIntParamValue(SaveObjectWorkflowArgs.LastPointOffsetOption, m_offsetOptionCombo.SelectedIndex);
        }

        // Type 4 is chosen when there are no entries or the selected code is a surface code; any
        // other code gives type 3.
        if (entries == null || entries.GetCodeAttribute().GetFxlCode().IsCodeInSurface())
        {
            SetIntParamValue(SaveObjectWorkflowArgs.LastPointType, 4);
        }
        else
        {
            SetIntParamValue(SaveObjectWorkflowArgs.LastPointType, 3);
        }

        // The last point code is cleared after each successful validation.
        SetParamValue(SaveObjectWorkflowArgs.LastPointCode, NLSmartString.Empty);
        return true;
    }
}

namespace Brimeto.SCS900.FeatureSet
{
    public class MeasurePointWithFXLCodeWorkflow : FeaturePanelBasedWorkflow
    {
        public MeasurePointWithFXLCodeWorkflow(IWorkflowArgs args)
            : base(args)
        {
            PointWithFxlCodeTask task = new PointWithFxlCodeTask(Args);
            this.AddInitialTask(task);
            this.SetFinalTask(task);
        }

        public override NLSmartString WorkflowName
        {
            get
            {
                // The workflow title is the value of the currently selected favorite code, not a
                // fixed string.
                return FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;
            }
        }
    }
}
