/*
 * Shows two combo boxes for key-in road settings: the horizontal alignment segment entry method
 * and the vertical symmetrical parabola method. OnCreatePanel turns each stored integer parameter
 * into a combo index. OnValidateData turns the selected indices back into those integers. The
 * horizontal mapping is index 0 to 1 and index 1 to 2, and the vertical mapping is index 0 to 4
 * and index 1 to 8. OnAction adds nothing, so the values are saved only through validation.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;

    public class KeyInRoadSettingsTask : WorkflowPanelTask
    {
        /// <summary>
        /// Item order matters here. Index 0 is Segment and index 1 is PI, which matches the mapping
        /// in OnValidateData.
        /// </summary>
        private IGCComboBoxControl hal_SegmentEntryMethodCombo;
        /// <summary>
        /// Index 0 is Curve length and index 1 is Radius.
        /// </summary>
        private IGCComboBoxControl val_SymParabolaMethodCombo;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_KeyInRoadSettings; }
        }

        public KeyInRoadSettingsTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Horizontal alignment segment entry method
            this.hal_SegmentEntryMethodCombo = UIFactory.CreateComboBoxControl();
            this.hal_SegmentEntryMethodCombo.LabelText = SCS900Strings.Lbl_HalSegmentEntryMethod;
            int index = this.hal_SegmentEntryMethodCombo.AddItem(SCS900Strings.Item_HalSegmentEntryMethodSegment);
            this.hal_SegmentEntryMethodCombo.AddItem(SCS900Strings.Item_HalSegmentEntryMethodPI);

            // Any stored value other than 1 selects PI. For example, a stored 3 is shown as PI,
            // and it is saved as 2 the next time the panel is validated.
            if (KeyInRoadArgs.HalSegmentEntryMethod.IntValue == 1)
            {
                // Segment
                this.hal_SegmentEntryMethodCombo.SelectedIndex = 0;
            }
            else
            {
                // PI
                this.hal_SegmentEntryMethodCombo.SelectedIndex = 1;
            }

            panel.AddControl(this.hal_SegmentEntryMethodCombo);

            // Val symetrical method
            this.val_SymParabolaMethodCombo = UIFactory.CreateComboBoxControl();
            this.val_SymParabolaMethodCombo.LabelText = SCS900Strings.Lbl_ValSymmetricalParabolaMethod;
            this.val_SymParabolaMethodCombo.AddItem(SCS900Strings.Item_ValSymParabolaMethodCurveLeng);
            this.val_SymParabolaMethodCombo.AddItem(SCS900Strings.Item_ValSymParabolaMethodRadius);

            // Any stored value other than 4 selects Radius, so a stored 0 or 8 both show Radius
            // and are saved back as 8.
            if (KeyInRoadArgs.ValSymParabolaMethod.IntValue == 4)
            {
                // Curve length
                this.val_SymParabolaMethodCombo.SelectedIndex = 0;
            }
            else
            {
                // Radius
                this.val_SymParabolaMethodCombo.SelectedIndex = 1;
            }

            panel.AddControl(this.val_SymParabolaMethodCombo);

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Both parameters are written back every time validation runs, even if neither
            // selection changed. This is the inverse of the mapping in OnCreatePanel.
            this.SetIntParamValue(KeyInRoadArgs.HalSegmentEntryMethod, (this.hal_SegmentEntryMethodCombo.SelectedIndex == 0) ? 1 : 2);
            this.SetIntParamValue(KeyInRoadArgs.ValSymParabolaMethod, (this.val_SymParabolaMethodCombo.SelectedIndex == 0) ? 4 : 8);

            // Validation cannot fail: errorMsg is always null and the method returns true.
            errorMsg = null;

            return true;
        }

        protected override bool OnAction()
        {
            return true;
        }
    }
}
