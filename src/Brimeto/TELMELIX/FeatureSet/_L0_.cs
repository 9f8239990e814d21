/*
 * Provides a single-task workflow that sets a road segment height offset and whether that offset
 * is applied vertically or perpendicularly. The panel task fills its two controls from the shared
 * StakeoutRoadSettingWorkflowArgs parameters. On validation it writes the values back to those
 * parameters. The wrapper workflow builds the task with its own args. OnAction does no further
 * work, so the updated parameters are the task's only result.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::Brimeto.Notelib;
using global::Brimeto.SCS900.FeatureSet;
using global::Brimeto.SCS900.Framework.Workflow;
using global::Brimeto.SCS900.Framework.WorkflowArgs;
using global::Brimeto.SCS900.Resources;
using global::Brimeto.SCS900.UI;

namespace Brimeto.TELMELIX.FeatureSet
{
    public class SelectHeightOffsetTask : WorkflowPanelTask
    {
        private IGCEditableTextControl offset;
        private IGCRadioButtonGroupControl type;

        public override NLSmartString TaskName => SCS900Strings.Workflow_SegmentHeightOffsetSetting;

        public SelectHeightOffsetTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            offset = UIFactory.CreateEditableTextControl(true);
            offset.LabelText = SCS900Strings.Lbl_HeightOffset;
            // The offset is shown only when a valid value is stored; otherwise the text control
            // keeps its default content.
            if (StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.IsValid)
            {
                offset.ValueText = StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.ValueWithUnit;
            }

            panel.AddControl(offset);
            type = UIFactory.CreateRadioButtonGroupControl();
            type.AddRadioButton(SCS900Strings.Value_Vertical);
            type.AddRadioButton(SCS900Strings.Value_Perpendicular);
            if (StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffsetType.IsValid)
            {
                // The stored integer is used directly as the radio index: 0 is Vertical and 1 is
                // Perpendicular, matching the order in which the buttons were added.
                type.SelectedIndex = StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffsetType.IntValue;
            }
            else
            {
                type.SelectedIndex = 0;
            }

            panel.AddControl(type);
            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // The typed text is stored first and then read back, so the field shows the value as
            // the parameter formats it with its unit rather than the raw input.
            SetParamValue(StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset, offset.ValueText);
            offset.ValueText = StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.ValueWithUnit;
            SetIntParamValue(StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffsetType, type.SelectedIndex);
            // Validation never rejects input here; errorMsg stays null and true is always
            // returned.
            return true;
        }

        protected override bool OnAction()
        {
            return true;
        }
    }

    public class SelectHeightOffsetWorkflow : FeatureSingleTaskWorkflow
    {
        public override NLSmartString WorkflowName => SCS900Strings.Workflow_SegmentHeightOffsetSetting;

        public SelectHeightOffsetWorkflow(IWorkflowArgs args)
            : base(args, new SelectHeightOffsetTask(args))
        {
        }
    }
}
