/*
 * Builds and validates the line-options panel of a line-measuring workflow. OnCreatePanel reads
 * the FXL flag, feature and location from Args. It then builds the attribute controls from either
 * the default or the current code attribute, depending on ShowOnlyFXLAttributes. For FXL lines it
 * also forces LinePointSubType into a type allowed for the active code, and it adds name, offset,
 * show-every-time and attribute controls. OnValidateData reads those controls back into
 * SaveObjectWorkflowArgs settings, so it depends on OnCreatePanel having run first. OnAction
 * records the last object type.
 */
using System;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Status;
using Brimeto.SCS900.Framework.SystemConfig;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class LineOptionsTask : WorkflowPanelTask
{
    /// <summary>
    /// Built in OnCreatePanel, where it supplies the attribute controls. OnValidateData later
    /// either clears or validates the entries of this same collection.
    /// </summary>
    private FxlEntryCollection m_codeAttribute;
    /// <summary>
    /// This field and m_cboOffset are null when the offset row is not built; OnValidateData then
    /// skips saving offset values, and the show-option label changes.
    /// </summary>
    private IGCEditableTextControl m_txtOffset;
    private IGCComboBoxControl m_cboOffset;
    /// <summary>
    /// Created only when the line uses an FXL code and the task is not limited to FXL attributes.
    /// OnValidateData reads it only under the same condition.
    /// </summary>
    private IGCEditableTextControl m_nameControl;
    private IGCComboBoxControl m_showOptions;

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Menu_LineOptions; }
    }

    public LineOptionsTask(IWorkflowArgs e)
        : base(e)
    {
    }

    /// <summary>
    /// Line and Area are the two subtypes that OnCreatePanel keeps for FXL lines whose active code
    /// is not in the surface.
    /// </summary>
    internal static PointSubTypeFormatWrapper[] SecondaryLineSubTypes = new PointSubTypeFormatWrapper[2]
    {
        new PointSubTypeFormatWrapper(jobPointSubType.Line),
        new PointSubTypeFormatWrapper(jobPointSubType.Area)
    };
    /// <summary>
    /// BreakLine, VolumeBoundary and OuterBoundary are the three subtypes that OnCreatePanel keeps
    /// for FXL lines whose active code is in the surface.
    /// </summary>
    internal static PointSubTypeFormatWrapper[] PrimaryLineSubTypes = new PointSubTypeFormatWrapper[3]
    {
        new PointSubTypeFormatWrapper(jobPointSubType.BreakLine),
        new PointSubTypeFormatWrapper(jobPointSubType.VolumeBoundary),
        new PointSubTypeFormatWrapper(jobPointSubType.OuterBoundary)
    };

    public NLSmartString LineTypeDescription
    {
        get
        {
            // Only BreakLine consults CloseOnCompletion to choose between the closed and open
            // labels. Any value not listed falls back to the same label as Line.
            switch (SaveObjectWorkflowArgs.LinePointSubType.IntValue)
            {
                case (int)jobPointSubType.BreakLine:
                    if (SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue)
                    {
                        return SCS900Strings.Value_LineType_Breakline_Closed;
                    }
                    return SCS900Strings.Value_LineType_Breakline_Open;
                case (int)jobPointSubType.VolumeBoundary:
                    return SCS900Strings.Value_LineType_VolumeBndry;
                case (int)jobPointSubType.OuterBoundary:
                    return SCS900Strings.Value_LineType_OuterBndry;
                case (int)jobPointSubType.Line:
                    return SCS900Strings.Value_LineType_Line;
                case (int)jobPointSubType.Area:
                    return SCS900Strings.Value_LineType_Area;
                default:
                    return SCS900Strings.Value_LineType_Line;
            }
        }
    }

    private void BackButton_Clicked(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Returns the default code attribute when only FXL attributes are shown and the current one
    /// otherwise. The line-name suggestion and the surface check both use it, so they follow the
    /// same choice as the panel.
    /// </summary>
    private FxlCodeAttribute GetDefaultFXlSettings()
    {
        if (SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            return SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute;
        }
        else
        {
            return SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;
        }
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        {
            object fxlData = Args.GetData(WorkflowArgsKeywords.GENERIC_FXL);
            // A missing GENERIC_FXL entry counts as false, and a present entry is cast to bool.
            bool isFxlCode = fxlData != null && (bool)fxlData;
            IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
            NLGeodeticLocation geoLocation = ((SaveObjectWorkflowArgs)Args).GeoLocation;

            if (!SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
            {
                // The repopulate call must come before the collection is built, because the
                // collection is handed CurrentCodeAttribute right after it.
                SCS900ShapeObjectDB.Instance.GetFxlFile().RePopulateCurrentCodeAttribute();
                m_codeAttribute = new FxlEntryCollection(UIFactory, SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute, feature, false, geoLocation);
            }
            else
            {
                m_codeAttribute = new FxlEntryCollection(UIFactory, SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute, feature, false, geoLocation);
            }


            if (isFxlCode && !SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
            {
                if (IsActiveCodeInSurface())
                {
                    // When the code is in the surface, an OuterBoundary request becomes BreakLine
                    // if the database already holds an outer boundary. Any subtype outside the
                    // three surface types is also forced to BreakLine; for example, a stored Area
                    // becomes BreakLine.
                    if ((int)jobPointSubType.OuterBoundary == SaveObjectWorkflowArgs.LinePointSubType.IntValue
                        && SCS900ShapeObjectDB.Instance.OuterBoundary != null)
                    {
                        SetIntParamValue(SaveObjectWorkflowArgs.LinePointSubType, (int)jobPointSubType.BreakLine);
                    }
                    if (SaveObjectWorkflowArgs.LinePointSubType.IntValue != (int)jobPointSubType.BreakLine
                        && SaveObjectWorkflowArgs.LinePointSubType.IntValue != (int)jobPointSubType.VolumeBoundary
                        && SaveObjectWorkflowArgs.LinePointSubType.IntValue != (int)jobPointSubType.OuterBoundary)
                    {
                        SetIntParamValue(SaveObjectWorkflowArgs.LinePointSubType, (int)jobPointSubType.BreakLine);
                    }
                }
                else
                {
                    // When the code is not in the surface, an open line is always set to Line. A
                    // closed line keeps Area or Line, and anything else becomes Line; for example,
                    // a closed BreakLine becomes Line, while a closed Area stays Area.
                    if (!SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue
                        && SaveObjectWorkflowArgs.LinePointSubType.IntValue != (int)jobPointSubType.Line)
                    {
                        SetIntParamValue(SaveObjectWorkflowArgs.LinePointSubType, (int)jobPointSubType.Line);
                    }
                    if (SaveObjectWorkflowArgs.LinePointSubType.IntValue != (int)jobPointSubType.Area
                        && SaveObjectWorkflowArgs.LinePointSubType.IntValue != (int)jobPointSubType.Line)
                    {
                        SetIntParamValue(SaveObjectWorkflowArgs.LinePointSubType, (int)jobPointSubType.Line);
                    }
                }

                m_nameControl = UIFactory.CreatePointNameEditControl();
                m_nameControl.LabelText = SCS900Strings.Lbl_LineName;
                // The suggested name comes from GetNextAvailableLineName applied to the chosen
                // attribute's code name. The control is disabled, so the user cannot type over the
                // suggestion.
                m_nameControl.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(GetDefaultFXlSettings().GetCodeName()));
                m_nameControl.Enabled = false;
                m_nameControl.MaxLength = 15;
                m_nameControl.ValueWidthType = UIControlWidthType.Long;
                m_nameControl.RefreshDisplay();

                panel.AddControl(m_nameControl);
            }
        }

        // The vertical-offset row appears only when the road measurement-offset option is on and
        // the task is not limited to FXL attributes. Otherwise both offset fields are set to null
        // so that later code can test for them.
        if (Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue
            && !SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            m_txtOffset = UIFactory.CreateEditableTextControl(true);

            IGCStaticTextControl staticText = UIFactory.CreateStaticTextControl();
            staticText.StaticTextLabel = SCS900Strings.Lbl_VerticalOffset;

            m_cboOffset = UIFactory.CreateComboBoxControl();
            m_cboOffset.AddItem(SCS900Strings.Lbl_VOffset);
            m_cboOffset.AddItem(SCS900Strings.Lbl_Elevation);
            m_cboOffset.WidthType = UIControlWidthType.AutoSize;
            // The index is restored from LastPointOffsetOption, so 0 selects VOffset and 1 selects
            // Elevation, matching the AddItem order above; OnValidateData saves the index back.
            m_cboOffset.SelectedIndex = SaveObjectWorkflowArgs.LastPointOffsetOption.IntValue;


            m_txtOffset.ValueText = SaveObjectWorkflowArgs.LastPointOffset.ValueWithUnit;

            IGCCompoundControl staticVOffsetControl = UIFactory.CreateCompoundControl();
            staticVOffsetControl.AddLeftControl(staticText);
            staticVOffsetControl.AddRightControl(m_cboOffset);
            staticVOffsetControl.AddRightControl(m_txtOffset);
            ((IGCLabeledControl)m_txtOffset).ValueWidthType = UIControlWidthType.Medium;
            panel.AddControl(staticVOffsetControl);
        }
        else
        {
            m_txtOffset = null;
            m_cboOffset = null;
        }

        m_showOptions = UIFactory.CreateComboBoxControl();
        // The label depends on whether the offset row was built, which is detected through
        // m_txtOffset being null.
        m_showOptions.LabelText = m_txtOffset == null ? SCS900Strings.Lbl_ShowAttributeEveryTime : SCS900Strings.Lbl_ShowEveryTime;
        m_showOptions.AddItem(new YesNoFormatWrapper(true));
        m_showOptions.AddItem(new YesNoFormatWrapper(false));
        m_showOptions.WidthType = UIControlWidthType.AutoSize;
        // Item 0 is Yes and item 1 is No, so true maps to index 0. OnValidateData reads the choice
        // back by comparing the selected item's text with Value_Yes.
        m_showOptions.SelectedIndex = SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue ? 0 : 1;
        panel.AddControl(m_showOptions);


        //FXL Template
        if (m_codeAttribute.EnumerateControls().Count() > 0)
        {
            // The spacer and bold header are added only when the collection yields at least one
            // control, so an empty code attribute adds nothing after the show option.
            IGCUIControl spacer = UIFactory.CreateStaticVerticalSpacerControl(15);
            panel.AddControl(spacer);

            IGCStaticTextControl header = UIFactory.CreateStaticTextControl();
            header.TextFontType = UIFontType.NormalBold;
            header.StaticText = SCS900Strings.Lbl_Line_FXL_Attributes;
            header.HasBorder = false;
            panel.AddControl(header);

            foreach (IGCUIControl ctrl in m_codeAttribute.EnumerateControls())
            {
                panel.AddControl(ctrl);
            }
        }

        return true;
    }

    protected bool IsActiveCodeInSurface()
    {
        // Uses the attribute picked by GetDefaultFXlSettings, so the surface test follows the same
        // default-or-current choice as the line name.
        return GetDefaultFXlSettings().GetFxlCode().IsCodeInSurface();
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        // The method returns false on the first failure with errorMsg set. Any settings written
        // before that point, such as LastLineName, remain written.
        errorMsg = NLSmartString.Empty;

        object fxlData = Args.GetData(WorkflowArgsKeywords.GENERIC_FXL);
        bool isFxlCode = fxlData != null && (bool)fxlData;
        if (isFxlCode && !SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            SetParamValue(SaveObjectWorkflowArgs.LastLineName, m_nameControl.ValueText);
            // If the shown name is already taken, the next free name is stored and displayed and
            // validation fails, so the user sees the replacement and must confirm again. For
            // example, an existing name is passed to GetNextAvailableLineName, and its result
            // replaces the name in both the setting and the control.
            if (SCS900ShapeObjectDB.Instance.GetLineByName(SaveObjectWorkflowArgs.LastLineName.StringValue) != null)
            {
                string nextName = SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(SaveObjectWorkflowArgs.LastLineName.StringValue);
                SetParamValue(SaveObjectWorkflowArgs.LastLineName, NLSmartString.FromFixedText(nextName));
                m_nameControl.ValueText = SaveObjectWorkflowArgs.LastLineName.Value;
                errorMsg = SCS900Strings.Err_LineNameExistNextNameFormat(m_nameControl.ValueText);
                return false;
            }

            // Validity is checked only after uniqueness, and it is checked on the stored name
            // rather than on the control text.
            if (!SCS900ShapeObjectDB.Instance.IsValidPointName(SaveObjectWorkflowArgs.LastLineName.StringValue, true))
            {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_line);
                return false;
            }
        }

        bool showEveryTime = false;
        if (m_showOptions.SelectedItem.ToSmartString() == SCS900Strings.Value_Yes)
        {
            showEveryTime = true;
        }

        SetBoolParamValue(SaveObjectWorkflowArgs.ShowEveryTimeLine, showEveryTime);

        // Each offset value is saved only when its control was built, which keeps the previous
        // setting when the offset row is hidden.
        if (m_txtOffset != null)
        {
            SetParamValue(SaveObjectWorkflowArgs.LastPointOffset, m_txtOffset.ValueText);
        }
        if (m_cboOffset != null)
        {
            SetIntParamValue(SaveObjectWorkflowArgs.LastPointOffsetOption, m_cboOffset.SelectedIndex);
        }

        if (SaveObjectWorkflowArgs.ShowOnlyFXLAttributes.BoolValue)
        {
            // In FXL-attributes-only mode, the user values are cleared and the current attribute
            // is repopulated instead of validated, so no attribute error can stop this path.
            // Otherwise ValidateEntries overwrites errorMsg with its own result.
            m_codeAttribute.ClearUserValues();
            SCS900ShapeObjectDB.Instance.GetFxlFile().RePopulateCurrentCodeAttribute();
        }
        else if (!m_codeAttribute.ValidateEntries(out errorMsg))
        {
            return false;
        }

        return true;
    }

    protected override bool OnAction()
    {
        // Records 1 as LastObjectType and always reports success.
        this.SetIntParamValue(SaveObjectWorkflowArgs.LastObjectType, 1);

        return true;
    }
}
