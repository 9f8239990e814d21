/*
 * Provides a settings screen for how stake-report slopes are displayed. The static class holds the
 * option lists that fill the two combo boxes. The task builds the panel from those lists, attaches
 * dependent controls to method entries and preloads choices from the stored parameters.
 * OnValidateData checks the tolerance slope only for the slope-and-ratio method. OnAction writes
 * the method, and only the settings that method uses, back to the parameters. The workflow wraps
 * the task as its single task.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.General;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public static class SlopeDisplayValueSettings
    {
        public static readonly EntryItemList<int> SlopeDisplayMethods;
        public static readonly EntryItemList<int> DisplayRatioTypes;

        /// <summary>
        /// A static constructor runs once, before the lists are first used. The order of the Add
        /// calls here fixes the order in which entries appear in the combos.
        /// </summary>
        static SlopeDisplayValueSettings()
        {
            SlopeDisplayMethods = new EntryItemList<int>();
            DisplayRatioTypes = new EntryItemList<int>();
            SlopeDisplayMethods.Add((int)SlopeDisplayMethodType.Always_DisplaySlopePercentage, SCS900Strings.Item_AlwaysDisplaySlopePercentage);
            SlopeDisplayMethods.Add((int)SlopeDisplayMethodType.Always_DisplayRatio, SCS900Strings.Item_AlwaysDisplayRatio);
            SlopeDisplayMethods.Add((int)SlopeDisplayMethodType.BySlopeAndRatio_DisplaySlopePercentage, SCS900Strings.Item_SlopeAndRatio);
            
            // The keys 0 and 1 are also the entries' positions. This is why the task can use a
            // stored ratio key directly as a combo SelectedIndex.
            DisplayRatioTypes.Add(0, SCS900Strings.Item_RiseToRun);

            DisplayRatioTypes.Add(1, SCS900Strings.Item_RunToRise);
        }
    }


    public class DisplaySlopeValueSettingsTask : WorkflowPanelTask
    {
        private IGCComboBoxControl m_SlopeDisplayMethodCombo;
        private IGCStaticTextControl m_StaticText;
        private IGCLabeledValueControl m_TolerancePanel;
        private IGCEnterSlopeControl m_SlopeControl;
        private IGCComboBoxControl m_RatioTypeCombo;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_DisplaySlopeValueSettings; }
        }

        public DisplaySlopeValueSettingsTask(IWorkflowArgs args) : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_StaticText = UIFactory.CreateStaticTextControl();
            m_StaticText.StaticText = SCS900Strings.Lbl_DisplaySlopeValueMsg;
            m_StaticText.IsMultiLine = true;
            m_SlopeControl = UIFactory.CreateEnterSlopeControl(false);
            // The stored tolerance is loaded here without checking that it is valid. The later
            // preload sets it again only when it is valid and the method is slope-and-ratio.
            m_SlopeControl.Slope = DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeTolerance.DoubleValue;
            m_TolerancePanel = UIFactory.CreateLabeledValueControl(
                SCS900Strings.Lbl_DisplayTolerance,
                m_SlopeControl);
            m_TolerancePanel.DisplayCheckbox = false;
            m_TolerancePanel.ValueWidthType = UIControlWidthType.Half;

            m_RatioTypeCombo = UIFactory.CreateComboBoxControl();
            m_RatioTypeCombo.LabelText = SCS900Strings.Lbl_DisplayRatioAs;
            m_RatioTypeCombo.WidthType = UIControlWidthType.Half;
            foreach (EntryItem<int> shownType in SlopeDisplayValueSettings.DisplayRatioTypes)
            {
                m_RatioTypeCombo.AddItem(shownType);
            }

            m_SlopeDisplayMethodCombo = UIFactory.CreateComboBoxControl();
            m_SlopeDisplayMethodCombo.LabelText = SCS900Strings.Lbl_SlopeDisplayMethod;
            m_SlopeDisplayMethodCombo.WidthType = UIControlWidthType.Half;
            foreach (EntryItem<int> slopeDisplayMethod in SlopeDisplayValueSettings.SlopeDisplayMethods)
            {
                m_SlopeDisplayMethodCombo.AddItem(slopeDisplayMethod);
            }

            // The numbers 1 and 2 line up with the second and third entries added to
            // SlopeDisplayMethods: always-ratio and slope-and-ratio. The ratio combo is attached
            // to both, matching the two methods for which OnAction saves a ratio type.
            m_SlopeDisplayMethodCombo.AttachControls(1, m_RatioTypeCombo);
            m_SlopeDisplayMethodCombo.AttachControls(2, m_StaticText, m_TolerancePanel, m_RatioTypeCombo);

            // If no valid method is stored, no selection is preloaded, and every combo keeps its
            // default selection.
            if (DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType.IsValid)
            {
                // The stored method value is used as a list position. This selects the right entry
                // only while each method's position in SlopeDisplayMethods equals its enum value.
                m_SlopeDisplayMethodCombo.SelectedIndex = DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType.IntValue;
                // A stored ratio type is restored only for methods that show a ratio. It is used
                // directly as an index, which holds for the 0/1 keys.
                if(DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType.IntValue != (int)SlopeDisplayMethodType.Always_DisplaySlopePercentage &&
                    DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeRatioType.IsValid)
                    m_RatioTypeCombo.SelectedIndex = DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeRatioType.IntValue;

                if (DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType.IntValue == (int)SlopeDisplayMethodType.BySlopeAndRatio_DisplaySlopePercentage &&
                    DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeTolerance.IsValid)
                    m_SlopeControl.Slope = DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeTolerance.DoubleValue;
            }

            panel.AddControl(m_SlopeDisplayMethodCombo);
            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // Because && short-circuits, RecalculateSlope is called only for the slope-and-ratio
            // method, so the tolerance is ignored for the other two methods. The cast assumes the
            // selected item is an EntryItem<int>.
            if ( ((EntryItem<int>)m_SlopeDisplayMethodCombo.SelectedItem).Key == (int)SlopeDisplayMethodType.BySlopeAndRatio_DisplaySlopePercentage &&
                !m_SlopeControl.RecalculateSlope())
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            return true;
        }

        protected override bool OnAction()
        {
            // This relies on a method being selected. It is the same item that OnValidateData has
            // already cast.
            EntryItem<int> slopeType = m_SlopeDisplayMethodCombo.SelectedItem as EntryItem<int>;
            SlopeDisplayMethodType type = (SlopeDisplayMethodType)slopeType.Key;

            // The method is always saved. Tolerance and ratio type are written only for the
            // methods that use them, so their earlier stored values remain otherwise. For example,
            // choosing always-percentage writes only the method.
            SetIntParamValue(DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType, (int)type);
            if ( type == SlopeDisplayMethodType.BySlopeAndRatio_DisplaySlopePercentage)
            {
                SetDoubleParamValue(DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeTolerance, m_SlopeControl.Slope);
            }

            //ratio settings
            if ( type == SlopeDisplayMethodType.BySlopeAndRatio_DisplaySlopePercentage ||
                type == SlopeDisplayMethodType.Always_DisplayRatio)
            {
                EntryItem<int> ratioType = m_RatioTypeCombo.SelectedItem as EntryItem<int>;
                SetIntParamValue(DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeRatioType, ratioType.Key);
            }

            return true;
        }

    }


    /// <summary>
    /// The task is built from the same args as the workflow, so both read and write the same
    /// parameter set.
    /// </summary>
    public class DisplaySlopeValueSettingsWorkflow : FeatureSingleTaskWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_DisplaySlopeValueSettings; }
        }

        public DisplaySlopeValueSettingsWorkflow(IWorkflowArgs args)
            : base(args, new DisplaySlopeValueSettingsTask(args))
        {
        }
    }
}
