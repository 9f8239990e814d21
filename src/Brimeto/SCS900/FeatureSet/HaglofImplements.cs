/*
 * Lets the user pick a reference polyline and edit road stakeout offset and measurement settings.
 * FeatureVariantEleven keeps its polyline in GlobalData.LastReferenceLine, so every instance reads
 * and writes one shared selection. On entry it selects that line through the previously active
 * feature when that feature implements IFeatureUsingReferenceLine, and through TapHoldHelper
 * otherwise; on cancel it restores ReferencePolyline by the same route. RoadReferenceLineFeature
 * limits selection to polylines and resets its title when the shared line is cleared.
 * StakeoutRoadSettingsTask fills its controls from workflow arguments in OnCreatePanel, then
 * writes them back and logs the offset in OnValidateData.
 */
using System;

using Brimeto.SCS900;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.FeatureSet;

using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Sensor;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Log;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Data.DataModel;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data.JobData;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    #region Haglof Vertex

    internal class FeatureVariantEleven : PolylineFeaturePanel, IMeasureFeature, ISelectReferenceLine
    {
        /// <summary>
        /// Set by Activate only when base activation succeeds. OnEnter and OnCancel use it to route
        /// reference-line selection through the earlier feature when it implements
        /// IFeatureUsingReferenceLine.
        /// </summary>
        protected IFeature PreviousFeature;

        public override FEATURE_TYPE FeatureID { get { return FEATURE_TYPE.SZ; } }
        /// <summary>
        /// OnEnter passes this to the selection calls when a line already exists; subclasses can
        /// override it. The unselect and cancel paths always pass false.
        /// </summary>
        protected virtual bool AllowReselect { get { return true; } }

        public FeatureVariantEleven()
        {
            HasItemSelected = true;
        }

        /// <summary>
        /// Backed by a global rather than a field, so a line chosen through one instance is seen by
        /// every other instance and by any other code reading GlobalData.LastReferenceLine.
        /// </summary>
        protected override IGCPolyline Polyline
        {
            get { return GlobalData.LastReferenceLine; }
            set { GlobalData.LastReferenceLine = value; }
        }

        public override string GetAlignmentName()
        {
            return SCS900Strings.Haglof_Vertex_SelectRoadAlignmentField;
        }

        /// <summary>
        /// Reports success without storing anything, so any caller that depends on this step always
        /// continues.
        /// </summary>
        protected override bool SaveCurrentPosition()
        {
            return true;
        }

        /// <summary>
        /// Before the base setter runs, it removes the map alignment registered under the same name
        /// that GetAlignmentName returns. Only the setter is overridden here.
        /// </summary>
        public override IGCPolyline ActivePolyline
        {
            set
            {
                RemoveMapAlignment(SCS900Strings.Haglof_Vertex_SelectRoadAlignmentField);
                base.ActivePolyline = value;
            }
        }

        protected override void OnEnter()
        {
            // A failed name selection leaves the feature without running base.OnEnter.
            if (!TrySelectByName())
            {
                return;
            }

            bool bSelected;
            IFeatureUsingReferenceLine oMode = PreviousFeature as IFeatureUsingReferenceLine;
            if (oMode != null)
            {
                // With a previous reference-line feature, an existing line is re-selected through
                // it. When there is no line, it is told to unselect, with reselection off.
                if (Polyline != null)
                {
                    bSelected = oMode.SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, Polyline, null, AllowReselect);
                }
                else
                {
                    bSelected = oMode.SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constUnselectRefLine, null, null, false);
                }
            }
            else
            {
                // With no such previous feature, the fallback is TapHoldHelper, given the map
                // manager, the current line, this feature's ExecuteWorkflow and the UI factory.
                bSelected = TapHoldHelper.SelectReferenceLine(MapManager, Polyline, false, this.ExecuteWorkflow, AllowReselect, UIFactory);
            }

            // If no line was selected, focus returns to the map frame and base.OnEnter is skipped,
            // so the feature's normal entry steps do not run.
            if (!bSelected)
            {
                CurrentMapFrame().Focus();
                return;
            }

            base.OnEnter();
        }

        public override bool Activate(IFeature pPreviousMode)
        {
            // A failed base activation returns early, so PreviousFeature keeps whatever an earlier
            // successful activation stored.
            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            PreviousFeature = pPreviousMode;
            return true;
        }

        #region ITapHold Interface

        /// <summary>
        /// Only tap-holds the base accepts are acted on. For the select-as-reference-line code,
        /// shObj is cast to IGCPolyline; an object that is not a polyline makes ActivePolyline
        /// null.
        /// </summary>
        protected override bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
        {
            if (base.ProcessTapHold(iCode, shObj, locTap))
            {
                // Process the line select code explicitly
                if (iCode == TapHoldHelper.constSelectAsReferenceLine)
                {
                    ActivePolyline = shObj as IGCPolyline;
                }

                return true;
            }

            return false;
        }

        #endregion

        #region IFeature Interface Ovrloading

        /// <summary>
        /// Restores ReferencePolyline, not the shared Polyline. Through a previous reference-line
        /// feature, it unselects when that line is null and re-selects it otherwise. Without such a
        /// feature, TapHoldHelper is called only for a non-null line. Reselection is always false
        /// here, and base.OnCancel runs in every case.
        /// </summary>
        protected override void OnCancel()
        {
            IFeatureUsingReferenceLine oMode = PreviousFeature as IFeatureUsingReferenceLine;
            if (oMode != null)
            {
                if (ReferencePolyline == null)
                {
                    oMode.SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constUnselectRefLine, null, null, false);
                }
                else
                {
                    oMode.SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, ReferencePolyline, null, false);
                }
            }
            else if (ReferencePolyline != null)
            {
                TapHoldHelper.SelectReferenceLine(MapManager, ReferencePolyline, false, this.ExecuteWorkflow, false, UIFactory);
            }

            base.OnCancel();
        }

        #endregion
    }

    internal class RoadReferenceLineFeature : FeatureVariantEleven, IMeasureFeature, ISelectReferenceLine
    {
        public override FEATURE_TYPE FeatureID { get { return FEATURE_TYPE.TA; } }

        /// <summary>
        /// Restricts map selection to polylines and starts with the select-road prompt as the
        /// title. OnEnter and the ActivePolyline setter depend on these values.
        /// </summary>
        public RoadReferenceLineFeature()
        {
            FeatureName = SCS900Strings.Report_SelectRoadJob;
            FeatureNameSecondary = SCS900Strings.Lbl_RoadName;
            IsLineType = false;
            SetSelectionFilter(SelectObjectsWorkflowArgs.SelectionFilters.Polyline);
        }

        protected override WORKFLOW_TYPE GetWorkflowType()
        {
            return WORKFLOW_TYPE.SELECT_ROAD_JOB;
        }

        /// <summary>
        /// The getter exposes the shared global line. The setter first runs the inherited setter,
        /// which removes the old alignment. It then checks the shared Polyline rather than value:
        /// if the line is empty afterwards, the title goes back to the select-road prompt and the
        /// top bars are redrawn.
        /// </summary>
        public override IGCPolyline ActivePolyline
        {
            get { return Polyline; }
            set
            {
                IGCPolyline pl = value;

                base.ActivePolyline = pl;

                if (Polyline == null)
                {
                    FeatureName = SCS900Strings.Report_SelectRoadJob;
                    m_mainForm.RefreshTopBars(false);
                }
            }
        }
    }

    #endregion Haglof Vertex

    #region OffsetSettingTask

    ///////////////////////////////////////////////////////////////////////////
    //
    // Class StakeoutRoadSettingsTask
    //
    ///////////////////////////////////////////////////////////////////////////
    internal class StakeoutRoadSettingsTask : WorkflowPanelTask
    {
        /// <summary>
        /// These controls are created in OnCreatePanel and read in OnValidateData, so validation
        /// assumes the panel has already been built.
        /// </summary>
        private IGCEditableTextControl m_wndOffsetEditText;
        private IGCComboBoxControl m_wndOffsetDirectionComboBox;
        private IGCComboBoxControl m_wndOffsetTypeComboBox;
        private IGCComboBoxControl m_wndMeasurementComboBox;
        private IGCEditableTextControl m_wndHighMeasurementTolerance;
        private IGCEditableTextControl m_wndLowMeasurementTolerance;
        private IGCEditableTextControl m_wndCutDisplayText;
        private IGCEditableTextControl m_wndFillDisplayText;
        private IGCBitmapButtonControl m_wndShowDisplayTextButton;
        private IGCBitmapButtonControl m_wndHideDisplayTextButton;
        private IGCCheckBoxGroupControl m_wndMachineMeasureupCheckBox;
        private IGCComboBoxControl m_wndDefPointTypeCombo;

        public StakeoutRoadSettingsTask(IWorkflowArgs wfArgs)
            : base(wfArgs)
        {
        }

        public override NLSmartString TaskName
        {
            get
            {
                // The title combines the subgrade offset label with the current RoadSubgrade
                // parameter, through GetDefaultSettingTaskName.
                return GetDefaultSettingTaskName(SCS900Strings.Lbl_SubgradeOffset, WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade);
            }
        }

        /// <summary>
        /// Controls appear in the order they are added: offset, direction, method, the two
        /// tolerances, the cut and fill intervals, measurement offset, point input, then machine
        /// measureup. The combo box indices used below depend on the order in which items are
        /// added.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_wndOffsetEditText = UIFactory.CreateEditableTextControl(true);
            m_wndOffsetEditText.LabelText = SCS900Strings.Lbl_SubgradeOffset;
            m_wndOffsetEditText.ValueWidthType = UIControlWidthType.Normal;
            m_wndOffsetEditText.RefreshDisplay();
            panel.AddControl(m_wndOffsetEditText);

            m_wndOffsetDirectionComboBox = UIFactory.CreateComboBoxControl();
            m_wndOffsetDirectionComboBox.LabelText = SCS900Strings.Lbl_ApplySubgradeOffset;
            m_wndOffsetDirectionComboBox.WidthType = UIControlWidthType.Normal;
            m_wndOffsetDirectionComboBox.AddItem(SCS900Strings.Value_Above);
            m_wndOffsetDirectionComboBox.AddItem(SCS900Strings.Value_Below);
            panel.AddControl(m_wndOffsetDirectionComboBox);

            m_wndOffsetTypeComboBox = UIFactory.CreateComboBoxControl();
            m_wndOffsetTypeComboBox.LabelText = SCS900Strings.OffsetMethod;
            m_wndOffsetTypeComboBox.WidthType = UIControlWidthType.Normal;
            m_wndOffsetTypeComboBox.AddItem(SCS900Strings.Value_Vertical);
            m_wndOffsetTypeComboBox.AddItem(SCS900Strings.Value_Perpendicular);
            panel.AddControl(m_wndOffsetTypeComboBox);

            m_wndHighMeasurementTolerance = UIFactory.CreateEditableTextControl(true);
            m_wndHighMeasurementTolerance.ValueText = WorkflowArgs.MeasurementSettingWorkflowArgs.HighTolerance.ValueWithUnit;
            m_wndHighMeasurementTolerance.LabelText = SCS900Strings.Lbl_ToleranceAbove;
            m_wndHighMeasurementTolerance.ValueWidthType = UIControlWidthType.Normal;
            m_wndHighMeasurementTolerance.RefreshDisplay();
            panel.AddControl(m_wndHighMeasurementTolerance);

            m_wndLowMeasurementTolerance = UIFactory.CreateEditableTextControl(true);
            m_wndLowMeasurementTolerance.ValueText = WorkflowArgs.MeasurementSettingWorkflowArgs.LowTolerance.ValueWithUnit;
            m_wndLowMeasurementTolerance.LabelText = SCS900Strings.Lbl_ToleranceBelow;
            m_wndLowMeasurementTolerance.ValueWidthType = UIControlWidthType.Normal;
            m_wndLowMeasurementTolerance.RefreshDisplay();
            panel.AddControl(m_wndLowMeasurementTolerance);

            m_wndCutDisplayText = UIFactory.CreateEditableTextControl(true);
            m_wndCutDisplayText.ValueText = WorkflowArgs.MeasurementSettingWorkflowArgs.CutDisplayInterval.ValueWithUnit;
            m_wndCutDisplayText.LabelText = SCS900Strings.Lbl_CutDisplayInterval;
            m_wndCutDisplayText.ValueWidthType = UIControlWidthType.Normal;
            m_wndCutDisplayText.RefreshDisplay();
            panel.AddControl(m_wndCutDisplayText);

            // The cut and fill interval fields each carry a button wired to OnShowDisplaySetting,
            // so both open the same display-settings workflow.
            m_wndShowDisplayTextButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ShowDisplayRange, false);
            m_wndShowDisplayTextButton.Click += OnShowDisplaySetting;

            m_wndCutDisplayText.AddBitmapButton(m_wndShowDisplayTextButton);

            m_wndFillDisplayText = UIFactory.CreateEditableTextControl(true);
            m_wndFillDisplayText.ValueText = WorkflowArgs.MeasurementSettingWorkflowArgs.FillDisplayInterval.ValueWithUnit;
            m_wndFillDisplayText.LabelText = SCS900Strings.Lbl_FillDisplayInterval;
            m_wndFillDisplayText.ValueWidthType = UIControlWidthType.Normal;
            m_wndFillDisplayText.RefreshDisplay();
            panel.AddControl(m_wndFillDisplayText);

            m_wndHideDisplayTextButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ShowDisplayRange, false);
            m_wndHideDisplayTextButton.Click += OnShowDisplaySetting;

            m_wndFillDisplayText.AddBitmapButton(m_wndHideDisplayTextButton);

            // The stored subgrade is signed, but the panel shows its magnitude and puts the sign
            // in the direction combo. Zero or positive selects Above (0) and negative selects
            // Below (1). For example, -0.15 is shown as 0.15 with Below selected.
            double dSubgrade = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            if (dSubgrade < 0)
            {
                dSubgrade *= -1;
                m_wndOffsetDirectionComboBox.SelectedIndex = 1;
            }
            else
            {
                m_wndOffsetDirectionComboBox.SelectedIndex = 0;
            }

            m_wndOffsetEditText.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.Formatter.ToString(dSubgrade);

            // The stored integer is used directly as the index, so 0 maps to Vertical and 1 to
            // Perpendicular, matching the add order above.
            m_wndOffsetTypeComboBox.SelectedIndex = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;

            m_wndMeasurementComboBox = UIFactory.CreateComboBoxControl();
            m_wndMeasurementComboBox.LabelText = SCS900Strings.Lbl_MeasurementOffset;
            m_wndMeasurementComboBox.AddItem(SCS900Strings.Value_Enabled);
            m_wndMeasurementComboBox.AddItem(SCS900Strings.Value_Disabled);
            // Index 0 is Enabled, so a true flag selects 0 and a false flag selects 1.
            m_wndMeasurementComboBox.SelectedIndex = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue ? 0 : 1;
            panel.AddControl(m_wndMeasurementComboBox);

            m_wndDefPointTypeCombo = UIFactory.CreateComboBoxControl();
            m_wndDefPointTypeCombo.WidthType = UIControlWidthType.Wide;
            m_wndDefPointTypeCombo.LabelText = NLFixedTextSmartString.ConvertFixedText(SCS900Strings.HaglofVertex_StakeoutNameOrCode);
            m_wndDefPointTypeCombo.AddItem(SCS900Strings.Lbl_PointName);
            m_wndDefPointTypeCombo.AddItem(SCS900Strings.Lbl_PointCode);
            // False selects the point-name entry (0) and true selects the point-code entry (1).
            m_wndDefPointTypeCombo.SelectedIndex = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDefaultPointInput.BoolValue == false ? 0 : 1;
            panel.AddControl(m_wndDefPointTypeCombo);

            m_wndMachineMeasureupCheckBox = UIFactory.CreateCheckBoxGroupControl();
            m_wndMachineMeasureupCheckBox.AddCheckBox(SCS900Strings.Item_EnableMachineMeasureup);
            // Index 0 refers to the single checkbox added just above.
            m_wndMachineMeasureupCheckBox.SetChecked(0, WorkflowArgs.MeasurementSettingWorkflowArgs.EnableMachineMeasureup.BoolValue);
            panel.AddControl(m_wndMachineMeasureupCheckBox);

            return true;
        }

        /// <summary>
        /// Runs the stakeout line display-settings workflow. The cut and fill fields on this panel
        /// still hold the values read when it was created.
        /// </summary>
        private void OnShowDisplaySetting(object sender, EventArgs e)
        {
            IWorkflow wf =
                WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_LINE_DISPLAYING_SETTING);
            ExecuteWorkflow(wf);
        }

        /// <summary>
        /// Never rejects input: it always returns true with an empty message and serves to write
        /// the controls back into parameters. The offset text is parsed with m_dFormatter; a parse
        /// result equal to NLConstants.MissingValue is stored unchanged, so that marker is not
        /// negated.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = NLSmartString.Empty;

            double dOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.m_dFormatter.FromString(m_wndOffsetEditText.ValueText);

            double dDefault = NLConstants.MissingValue;

            if (dOffset != dDefault)
            {
                // Any direction other than Above negates the value. For example, "0.15" with Below
                // stores -0.15 in RoadSubgrade.
                if (m_wndOffsetDirectionComboBox.SelectedIndex != 0)
                {
                    dOffset *= -1;
                }
            }

            SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade, dOffset);

            // The direction index is stored separately as well, even though RoadSubgrade's sign
            // already reflects it.
            SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection, m_wndOffsetDirectionComboBox.SelectedIndex);
            SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType, m_wndOffsetTypeComboBox.SelectedIndex);
            // Tolerance and interval texts are passed as raw strings, and SetParamValue handles
            // their conversion.
            SetParamValue(WorkflowArgs.MeasurementSettingWorkflowArgs.HighTolerance, m_wndHighMeasurementTolerance.ValueText);
            SetParamValue(WorkflowArgs.MeasurementSettingWorkflowArgs.LowTolerance, m_wndLowMeasurementTolerance.ValueText);
            SetParamValue(WorkflowArgs.MeasurementSettingWorkflowArgs.CutDisplayInterval, m_wndCutDisplayText.ValueText);
            SetParamValue(WorkflowArgs.MeasurementSettingWorkflowArgs.FillDisplayInterval, m_wndFillDisplayText.ValueText);
            SetBoolParamValue(WorkflowArgs.MeasurementSettingWorkflowArgs.EnableMachineMeasureup, m_wndMachineMeasureupCheckBox.IsChecked(0));
            // These two flags come from comparing the selected item with resource strings, while
            // OnCreatePanel sets the selection by index. The item lists and these comparisons must
            // stay in step.
            NLSmartString measurementSelected = m_wndMeasurementComboBox.SelectedItem as NLSmartString;
            SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled, 
                measurementSelected == SCS900Strings.Value_Enabled);

            NLSmartString typeSelected = m_wndDefPointTypeCombo.SelectedItem as NLSmartString;
            SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDefaultPointInput, (typeSelected == SCS900Strings.Lbl_PointCode));

            // A field-log section records only the signed offset, for example -0.15, and the
            // offset method. Index 0 is logged as Vertical and anything else as Perpendicular.
            // Save commits the section.
            IGCTaskSection taskSection =
             GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_RoadSubgradeOffset, LoggerFlags.FieldLog);

            taskSection.AddSingleDistance(SCS900Strings.Log_SubgradeOffset, dOffset, false);
            taskSection.AddText(SCS900Strings.Log_OffsetType, (m_wndOffsetTypeComboBox.SelectedIndex == 0) ? SCS900Strings.Value_Vertical : SCS900Strings.Value_Perpendicular);
            taskSection.Save();

            return true;
        }

        /// <summary>
        /// Reports success with no further work, since OnValidateData has already written every
        /// parameter.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }

    #endregion OffsetSettingTask
}
