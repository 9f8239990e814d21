/*
 * Builds a 2D map task panel for defining a horizontal feature offset. A compound control pairs a
 * drop-down, which chooses between a fixed and a random offset, with an editable distance
 * prefilled with 2.0. Validation succeeds with a null error message, and OnAction returns true.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using System.Windows.Forms;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Map.Stakeout;
using Brimeto.SCS900.Framework.Workflow.TaskListCoordinator;
using Brimeto.SCS900.Framework.Utilities;

internal class FeatureOffsetTask : MapBasedWorkflowTask
{
    #region Variables
    IGCCompoundControl m_HorzOffsetCompoundControl;
    IGCDropDownMenuControl m_HorzOffsetChoiceControl;
    IGCEditableTextControl m_HorzOffsetControl;
    #endregion

    #region Properties

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Lbl_DefineFeatureOffset; }
    }

    protected override eMapViewMode InitMapMode
    {
        get { return eMapViewMode.View2D; }
    }

    #endregion
    public FeatureOffsetTask(IWorkflowArgs args)
        : base(args)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // The base map panel is set up first; this method returns true whatever the base call
        // returns.
        base.OnCreatePanel(panel, UIFactory);

        panel.ShouldHideTitle = true;

        // --- Create the compound control
        m_HorzOffsetCompoundControl = UIFactory.CreateCompoundControl();
        // The compound control goes onto the panel before its children fill its left and right
        // slots. The drop-down items are added through the combo-box interface, and those casts
        // throw InvalidCastException if the created control does not implement it.
        panel.AddControl(m_HorzOffsetCompoundControl);

        // --- Create the offset choice control
        m_HorzOffsetChoiceControl = UIFactory.CreateDropDownMenuControl();
        ((IGCComboBoxControl)m_HorzOffsetChoiceControl).AddItem(SCS900Strings.Lbl_FixedHorzOffset);
        ((IGCComboBoxControl)m_HorzOffsetChoiceControl).AddItem(SCS900Strings.Lbl_RandomHorzOffset);
        ((IGCComboBoxControl)m_HorzOffsetChoiceControl).SelectedIndex = 0;
        // Index 0 was selected just before, so the fixed offset is the initial choice; its label
        // sits to the left of the box.
        m_HorzOffsetChoiceControl.TextDisplayPositionType = TextDisplayPositionType.LeftOfBox;
        m_HorzOffsetCompoundControl.AddLeftControl(m_HorzOffsetChoiceControl);

        // --- Create the offset distance control
        m_HorzOffsetControl = UIFactory.CreateEditableTextControl(true);
        ((IGCEditableValueControl)m_HorzOffsetControl).LeftAlignBox = true;
        // The default distance of 2.0 is turned into text by the easy-edit double formatter, so
        // the displayed string follows that formatter's rules rather than a fixed format.
        m_HorzOffsetControl.ValueText = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.Formatter_EasyEdit).ToString(2.0);
        m_HorzOffsetCompoundControl.AddRightControl(m_HorzOffsetControl);

        return true;
    }

    protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
    {
        // Any entry passes: errorMsg is null and the result is true.
        errorMsg = null;
        return true;
    }

    protected override bool OnAction()
    {
        return true;
    }
}
