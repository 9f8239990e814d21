using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.UI;

/// <summary>
/// Save Line workflow task.
/// </summary>
internal class LinePointTask : WorkflowPanelTask
{
    #region Private Fields

    /// <summary>
    /// The line types that can be offered, in display order.
    /// </summary>
    internal static PointSubTypeFormatWrapper[] LineTypes = new PointSubTypeFormatWrapper[]
    {
        new PointSubTypeFormatWrapper(jobPointSubType.Line_Survey),
        new PointSubTypeFormatWrapper(jobPointSubType.Area),
        new PointSubTypeFormatWrapper(jobPointSubType.Breakline),
        new PointSubTypeFormatWrapper(jobPointSubType.VolumeBoundary),
        new PointSubTypeFormatWrapper(jobPointSubType.OuterBoundary)
    };

    /// <summary>
    /// Field for line name edit control.
    /// </summary>
    private IGCEditableTextControl lineName;

    /// <summary>
    /// Field for line type combo box control.
    /// </summary>
    private IGCComboBoxControl linePointTypeBox;

    /// <summary>
    /// Field for job label expander control.
    /// </summary>
    private IGCExpandablePanel jobLabel;

    /// <summary>
    /// Field for vertical offset always show combo box.
    /// </summary>
    private IGCComboBoxControl vertOffsetAlwaysShowBox;

    /// <summary>
    /// Field for vertical offset updatable editable text.
    /// </summary>
    private IGCEditableTextControl vertOffsetUpdatableEdit;

    /// <summary>
    /// Field for vertical offset combo box.
    /// </summary>
    private IGCComboBoxControl vertOffsetBox;

    /// <summary>
    /// Collection of provided point types
    /// </summary>
    private List<PointSubTypeFormatWrapper> pointTypes = new List<PointSubTypeFormatWrapper>();
    #endregion

    #region Constructor and Cloner

    /// <summary>
    /// Initializes a new instance of the <see cref="LinePointTask"/> class.
    /// </summary>
    /// <param name="workflowArgs">The workflow arguments.</param>
    public LinePointTask(IWorkflowArgs workflowArgs)
        : base(workflowArgs)
    {
    }
    #endregion
    #region public properties

    /// <summary>
    /// Gets the name of the task.
    /// </summary>
    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Menu_Measuring_NewLine;
        }
    }

    /// <summary>
    /// Gets the default line type label.
    /// </summary>
    public NLSmartString LineTypeLabel
    {
        get
        {
            switch (SaveObjectWorkflowArgs.LinePointSubType.IntValue)
            {
                case (int)jobPointSubType.Breakline:
                    // Breakline is the only type whose label depends on CloseOnCompletion.
                    return SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue
                               ? SCS900Strings.Value_LineType_Breakline_Closed
                               : SCS900Strings.Value_LineType_Breakline_Open;

                case (int)jobPointSubType.VolumeBoundary:
                    return SCS900Strings.Value_LineType_VolumeBndry;

                case (int)jobPointSubType.OuterBoundary:
                    return SCS900Strings.Value_LineType_OuterBndry;

                case (int)jobPointSubType.Line_Survey:
                    return SCS900Strings.Value_LineType_Line;

                case (int)jobPointSubType.Area:
                    return SCS900Strings.Value_LineType_Area;

                // Any unknown subtype is labelled as a plain line.
                default:
                    return SCS900Strings.Value_LineType_Line;
            }
        }
    }
    #endregion
    #region Data Access Methods

    /// <summary>
    /// Gets the line types to offer, leaving out the outer boundary when one
    /// already exists and the line settings are not locked.
    /// </summary>
    /// <returns>The line types.</returns>
    internal IEnumerable<PointSubTypeFormatWrapper> GetLineTypes()
    {
        foreach (PointSubTypeFormatWrapper lineType in LineTypes)
        {
            // The outer boundary is left out only when the settings are not locked. When they are
            // locked, the stored type has to stay in the list so the combo box can show it as the
            // fixed selection.
            if (!SaveObjectWorkflowArgs.DisableForLine.BoolValue &&
                lineType.Value == jobPointSubType.OuterBoundary &&
                SCS900ShapeObjectDB.Instance.OuterBoundary != null)
            {
                continue;
            }

            yield return lineType;
        }
    }

    /// <summary>
    /// Create the Ui for the Panel. This is optional.
    /// </summary>
    /// <param name="panel">The panel.</param>
    /// <param name="UIFactory">The UI factory.</param>
    /// <returns>
    /// If the UI creation fails, return false.
    /// </returns>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        if (SaveObjectWorkflowArgs.DisableForLine.BoolValue)
        {
            // Specify the fixed surface type instead
            if (SaveObjectWorkflowArgs.LinePointSubType.IntValue == (int)jobPointSubType.OuterBoundary &&
                SCS900ShapeObjectDB.Instance.OuterBoundary != null)
            {
                // When the line settings are locked and an outer boundary already exists, the
                // stored subtype is switched to Breakline before the combo box is built. The combo
                // box then preselects Breakline instead of adding a second outer boundary.
                this.SetIntParamValue(SaveObjectWorkflowArgs.LinePointSubType, (int)jobPointSubType.Breakline);
            }
        }

        this.jobLabel = panel;

        // Line type
        // First, let's find out the code on the Workflow Parameter
        FxlCode passedInCode = null;

        // Line name
        this.lineName = UIFactory.CreatePointNameEditControl();
        this.lineName.ValueWidthType = UIControlWidthType.Shortest;
        // Line names are limited to 15 characters.
        this.lineName.MaxLength = 15;

        if (SaveObjectWorkflowArgs.DisableForLine.BoolValue)
        {
            // In locked mode the last line name is reused as is, since the edit box is disabled on
            // the following lines.
            this.lineName.ValueText = SaveObjectWorkflowArgs.LastLineName.Value;
        }
        else
        {
            // Outside locked mode the default name is the next free name based on the last line
            // name. This avoids proposing a name that already exists.
            this.lineName.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(
                    SaveObjectWorkflowArgs.LastLineName.StringValue));
        }

        NLSmartString passedInTextValue = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;

        // Locked settings make the name read only. The code check below can also disable it.
        this.lineName.Enabled = !SaveObjectWorkflowArgs.DisableForLine.BoolValue;

        // Find out the corresponding FxlCode
        if (!passedInTextValue.IsEmpty())
        {
            SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(passedInTextValue.ToString(), out passedInCode);
        }

        // If the code was found and if point type then
        if (passedInCode != null)
        {
            // A line code other than a point feature code fixes the name to the next free name
            // built from the code's mnemonic. The edit box is disabled so that name cannot be
            // changed.
            if (!passedInCode.IsPointFeatureCode())
            {
                // Set the default Line Name to the Code Mnemonic
                this.lineName.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(
                        passedInTextValue.ToString()));

                // Force the user to use the mnemonic as the line name
                this.lineName.Enabled = false;
            }
        }

        this.lineName.LabelText = SCS900Strings.Lbl_LineName;
        this.lineName.RefreshDisplay();
        panel.AddControl(this.lineName);

        // line type
        // Do not show line type if we are dealing with a point code.
        if (passedInCode == null || !passedInCode.IsPointFeatureCode())
        {
            this.linePointTypeBox = UIFactory.CreateComboBoxControl();
            this.linePointTypeBox.LabelText = SCS900Strings.Lbl_LineType_Job;

            // Load point Type combobox
            foreach (PointSubTypeFormatWrapper pointType in this.GetLineTypes())
            {
                // exclude the point types not need to show
                if (SaveObjectWorkflowArgs.DisableForLine.BoolValue ||
                    pointType.Value != jobPointSubType.OuterBoundary ||
                    SCS900ShapeObjectDB.Instance.OuterBoundary == null)
                {
                    this.pointTypes.Add(pointType);
                    int nIndex = this.linePointTypeBox.AddItem(pointType);
                    if ((int)pointType.Value == SaveObjectWorkflowArgs.LinePointSubType.IntValue)
                    {
                        this.linePointTypeBox.SelectedIndex = nIndex;
                    }
                }
            }

            // Fall back to the first offered type when the stored type is not in the list.
            if (this.linePointTypeBox.SelectedIndex < 0)
            {
                this.linePointTypeBox.SelectedIndex = 0;
            }

            // Locked settings show the type but do not let the user change it.
            this.linePointTypeBox.Enabled = !SaveObjectWorkflowArgs.DisableForLine.BoolValue;
            panel.AddControl(this.linePointTypeBox);

            // Track changes of the line name
            this.lineName.TextChanged += new EventHandler(this.Line_Type_Changed);

            // This handler call is made only when the current name is itself a line code. FindCode
            // is called with the name, not with the selected code.
            if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(this.lineName.ValueText.ToString(), out passedInCode))
            {
                if (passedInCode != null && !passedInCode.IsPointFeatureCode())
                {
                    this.Line_Type_Changed(this, EventArgs.Empty);
                }
            }
        }

        // Vertical offset control(s) for stakeout
        if (StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue)
        {
            this.vertOffsetUpdatableEdit = UIFactory.CreateEditableTextControl(updatable: true);
            this.vertOffsetUpdatableEdit.ValueText = SaveObjectWorkflowArgs.LastPointOffset.ValueWithUnit;
            this.vertOffsetUpdatableEdit.ValueWidthType = UIControlWidthType.Short;

            this.vertOffsetBox = UIFactory.CreateComboBoxControl();
            this.vertOffsetBox.AddItem(SCS900Strings.Lbl_VOffset);
            this.vertOffsetBox.AddItem(SCS900Strings.Lbl_Elevation);

            // Default the control to the previously used option
            this.vertOffsetBox.SelectedIndex = SaveObjectWorkflowArgs.LastPointOffsetOption.IntValue;
            this.vertOffsetBox.WidthType = UIControlWidthType.Medium;

            // Create a compound control for the vertical offset
            IGCStaticTextControl vOffsetLabel = UIFactory.CreateStaticTextControl();
            vOffsetLabel.StaticTextLabel = SCS900Strings.Lbl_VerticalOffset;

            IGCCompoundControl vOffsetCompound = UIFactory.CreateCompoundControl();
            vOffsetCompound.AddLeftControl(vOffsetLabel);
            vOffsetCompound.AddRightControl(this.vertOffsetBox);
            vOffsetCompound.AddRightControl(this.vertOffsetUpdatableEdit);

            panel.AddControl(vOffsetCompound);

            this.vertOffsetAlwaysShowBox = UIFactory.CreateComboBoxControl();
            this.vertOffsetAlwaysShowBox.WidthType = UIControlWidthType.Shortest;
            panel.AddControl(this.vertOffsetAlwaysShowBox);
            this.vertOffsetAlwaysShowBox.LabelText = SCS900Strings.Lbl_ShowEveryTime;
            this.vertOffsetAlwaysShowBox.AddItem(new YesNoFormatWrapper(true));
            this.vertOffsetAlwaysShowBox.AddItem(new YesNoFormatWrapper(false));

            // Default this combo item to the last used
            this.vertOffsetAlwaysShowBox.SelectedIndex = SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue ? 0 : 1;
        }
        else
        {
            // Null controls tell OnValidateData to leave the offset arguments unchanged when the
            // measurement offset option is off.
            this.vertOffsetUpdatableEdit = null;
            this.vertOffsetBox = null;
            this.vertOffsetAlwaysShowBox = null;
        }

        return true;
    }

    /// <summary>
    /// Event handler for the line type.
    /// </summary>
    /// <param name="sender">Source of event</param>
    /// <param name="args">Event information.</param>
    private void Line_Type_Changed(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Determines whether [is valid data] [the specified out error MSG].
    /// </summary>
    /// <param name="errorMsg">The error MSG.</param>
    /// <returns>
    /// <c>true</c> if [is valid data] [the specified out error MSG]; otherwise, <c>false</c>.
    /// </returns>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = NLSmartString.Empty;

        // The choice is taken from the displayed text, so it depends on the wrapper showing the
        // Value_Yes string for true.
        if (this.vertOffsetAlwaysShowBox != null)
        {
            if (this.vertOffsetAlwaysShowBox.SelectedItem.ToSmartString() == SCS900Strings.Value_Yes)
            {
                this.SetBoolParamValue(SaveObjectWorkflowArgs.ShowEveryTimeLine, true);
            }
            else
            {
                this.SetBoolParamValue(SaveObjectWorkflowArgs.ShowEveryTimeLine, false);
            }
        }

        // Perform input data validation checks
        FxlCode passedInCode = null;
        NLSmartString passedInString = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;
        if (!passedInString.IsEmpty())
        {
            SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(passedInString.ToString(), out passedInCode);
        }

        // Check for valid name.
        this.SetParamValue(SaveObjectWorkflowArgs.LastLineName, this.lineName.ValueText);

        // Find out if a line with this name already exists
        if (SCS900ShapeObjectDB.Instance.GetLineByName(SaveObjectWorkflowArgs.LastLineName.StringValue) != null)
        {
            // A name clash is reported only when the settings are not locked. Locked settings keep
            // the existing name unchanged. On a clash the next free name is written both to the
            // argument and to the edit box, and false is returned. The user then sees the proposed
            // name in the error and can accept it by validating again.
            if (!SaveObjectWorkflowArgs.DisableForLine.BoolValue)
            {
                string sNextAvailLineName = SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(SaveObjectWorkflowArgs.LastLineName.StringValue);
                this.SetParamValue(SaveObjectWorkflowArgs.LastLineName, NLSmartString.FromFixedText(sNextAvailLineName));
                this.lineName.ValueText = SaveObjectWorkflowArgs.LastLineName.Value;
                errorMsg = SCS900Strings.Err_LineNameExistNextNameFormat(this.lineName.ValueText);
                return false;
            }
        }

        // Do not allow the user to select a point code or shop code as a line name
        if (!SCS900ShapeObjectDB.Instance.IsValidPointName(SaveObjectWorkflowArgs.LastLineName.StringValue, isCheckLineName: true))
        {
            errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_line);
            return false;
        }

        // Do not save the line type if we are dealing with a point code
        if (passedInCode == null || !passedInCode.IsPointFeatureCode())
        {
            // Test to see if this point is a valid Job point type (and not a raw point type)
            this.SetIntParamValue(SaveObjectWorkflowArgs.LinePointSubType, (int)this.pointTypes[this.linePointTypeBox.SelectedIndex].Value);
        }

        if (this.vertOffsetUpdatableEdit != null)
        {
            this.SetParamValue(SaveObjectWorkflowArgs.LastPointOffset, this.vertOffsetUpdatableEdit.ValueText);
        }

        if (this.vertOffsetBox != null)
        {
            this.SetIntParamValue(SaveObjectWorkflowArgs.LastPointOffsetOption, this.vertOffsetBox.SelectedIndex);
        }

        // Obtain the line data group, now that the data is validated.
        // Do not save the line type if we are dealing with a point code.
        if (passedInCode == null || !passedInCode.IsPointFeatureCode())
        {
            // Only Line and Area lines go into the TS line group and are not surface lines.
            // Breaklines and both boundary kinds are flagged as surface lines, each with its own
            // data group.
            switch (((PointSubTypeFormatWrapper)this.linePointTypeBox.SelectedItem).Value)
            {
                case jobPointSubType.Line_Survey:
                case jobPointSubType.Area:

                    // the line data group is always TS line for the line under a group, the group name would be surface line or line depends on the line type
                    this.SetIntParamValue(SaveObjectWorkflowArgs.LineDataGroup, (int)DataGroup.TSLine);
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.IsSurfaceLine, false);
                    break;

                case jobPointSubType.Breakline:

                    // the line data group is always surface line for the breakline
                    this.SetIntParamValue(SaveObjectWorkflowArgs.LineDataGroup, (int)DataGroup.SurfaceLine);
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.IsSurfaceLine, true);
                    break;

                case jobPointSubType.VolumeBoundary:

                    // the line data group is always volume boundary for the volume boundary line
                    this.SetIntParamValue(SaveObjectWorkflowArgs.LineDataGroup, (int)DataGroup.VolumeBoundaryLine);
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.IsSurfaceLine, true);
                    break;

                case jobPointSubType.OuterBoundary:
                    // the line data group is always outer boundary for the outer boundary line
                    this.SetIntParamValue(SaveObjectWorkflowArgs.LineDataGroup, (int)DataGroup.OuterBoundaryLine);
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.IsSurfaceLine, true);
                    break;
            }

            // the line end condition property always displayed in the file.
            switch (((PointSubTypeFormatWrapper)this.linePointTypeBox.SelectedItem).Value)
            {
                case jobPointSubType.Area:
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.CloseOnCompletion, true);
                    break;
                case jobPointSubType.Line_Survey:
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.CloseOnCompletion, false);
                    break;
                case jobPointSubType.Breakline:

                    // Breaklines are written as open lines.
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.CloseOnCompletion, false);
                    break;
                case jobPointSubType.VolumeBoundary:
                case jobPointSubType.OuterBoundary:
                    this.SetBoolParamValue(SaveObjectWorkflowArgs.CloseOnCompletion, true);
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Called when the action is performed.
    /// </summary>
    /// <returns>
    /// If the action fails return false.
    /// </returns>
    protected override bool OnAction()
    {
        // this is to record the new object type created last time ,there're four types :internal point.survey point,line and surface
        this.SetIntParamValue(SaveObjectWorkflowArgs.LastObjectType, 1);
        return true;
    }
    #endregion
}
