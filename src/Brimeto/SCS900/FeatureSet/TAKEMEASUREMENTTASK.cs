/*
 * Builds and runs a total-station measurement settings panel inside a workflow task. OnCreatePanel
 * creates the controls, fills them from saved setup and averaging parameters and from what the
 * connected instrument can do, and ties groups of controls to each of the five measure-mode combo
 * items. Changing the mode reconfigures the instrument, toggles the laser controls and reloads the
 * mode-specific values. OnValidateData writes the panel back into the parameters. OnAction then
 * checks the DR range, sends the DR settings and calls TakeMeasurement, which reads those saved
 * parameters, runs a shot-collection or averaging workflow and leaves the shot data in Args.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Config = Brimeto.SCS900.UI.IGCConfig;
using UIFactory = Brimeto.SCS900.UI.IGCUIFactory;
using UIBitmapButton = Brimeto.SCS900.UI.UIBitmapButton;
using StringParam = Brimeto.SCS900.Framework.Workflow.StringParam;
using BoolParam = Brimeto.SCS900.Framework.Workflow.BoolParam;
using DoubleParam = Brimeto.SCS900.Framework.Workflow.DoubleParam;
using IntParam = Brimeto.SCS900.Framework.Workflow.IntParam;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;






namespace Brimeto.SCS900.FeatureSet
{
    public class TakeMeasurementTask : WorkflowPanelTask
    {
        #region Fields

        /// <summary>
        /// Combo whose item order defines the mode indices used with AttachControls: 0 Standing, 1
        /// Averaging, 2 Standing DR, 3 DR Target, 4 DR Averaging.
        /// </summary>
        private Brimeto.SCS900.UI.IGCComboBoxControl m_measureModeCtrl;
        /// <summary>
        /// Height control used by Standing and Averaging; it shows a slope height instead of a
        /// target height when the target type is no-prism.
        /// </summary>
        private Brimeto.SCS900.UI.IGCEditableTextControl m_targetHeightCtrl;
        /// <summary>
        /// Holds the single angle-only checkbox; it is created in every case but only added to the
        /// panel in some.
        /// </summary>
        private Brimeto.SCS900.UI.IGCCheckBoxGroupControl m_AngleOnlyCtrl;
        private Brimeto.SCS900.UI.IGCClickableTextControl m_targetTypeCtrl;
        /// <summary>
        /// Autolock checkbox for Standing mode. It is created together with m_autoLockCtrl only
        /// when the instrument reports autolock capability, so both stay null otherwise.
        /// </summary>
        private Brimeto.SCS900.UI.IGCCheckBoxGroupControl m_standingModeAutolockCtrl;
        /// <summary>
        /// Shared by Averaging and DR Averaging; UpdateModeSettingsControls reloads it from the
        /// parameter set of whichever of the two modes is selected.
        /// </summary>
        private Brimeto.SCS900.UI.IGCEditableTextControl m_measurementSetsCtrl;
        private Brimeto.SCS900.UI.IGCEditableTextControl m_angleToleranceCtrl;
        private Brimeto.SCS900.UI.IGCEditableTextControl m_distToleranceCtrl;
        /// <summary>
        /// Autolock checkbox for Averaging mode; its saved value is applied to the instrument when
        /// the panel opens in Averaging.
        /// </summary>
        private Brimeto.SCS900.UI.IGCCheckBoxGroupControl m_autoLockCtrl;
        /// <summary>
        /// Height control for the three DR modes; it is filled from LastDRTargetHt and never shows
        /// a slope height.
        /// </summary>
        private Brimeto.SCS900.UI.IGCEditableTextControl m_targetHeightStandingDR1Ctrl;
        /// <summary>
        /// Offset control shared by DR Target and DR Averaging, each backed by its own saved offset
        /// parameter.
        /// </summary>
        private Brimeto.SCS900.UI.IGCEditableTextControl m_offsetCtrl;
        /// <summary>
        /// Created only when the instrument reports weak-signal capability; the null checks
        /// elsewhere treat null as "not supported".
        /// </summary>
        private Brimeto.SCS900.UI.IGCCheckBoxGroupControl m_weakSignalCtrl;
        /// <summary>
        /// Created together with m_maxRangeCtrl only for instruments with range-limit control.
        /// </summary>
        private Brimeto.SCS900.UI.IGCEditableTextControl m_minRangeCtrl;
        private Brimeto.SCS900.UI.IGCEditableTextControl m_maxRangeCtrl;
        /// <summary>
        /// Created only for instruments with standard-deviation limit control.
        /// </summary>
        private Brimeto.SCS900.UI.IGCEditableTextControl m_standardDeviationCtrl;
        /// <summary>
        /// Button inside the max-range control that measures a distance and copies it into that
        /// control.
        /// </summary>
        protected Brimeto.SCS900.UI.IGCBitmapButtonControl m_bitmapCtrlMax;
        protected Brimeto.SCS900.UI.IGCBitmapButtonControl m_bitmapCtrlMin;

        /// <summary>
        /// Set in OnCreatePanel: true only for a benchmark measurement. When true, the angle-only
        /// checkbox is not shown as a user choice, and TakeMeasurement always runs the lock checks
        /// and never asks for a settings-only run.
        /// </summary>
        private bool m_bIsAngleOnlyAvailable=false;
        /// <summary>
        /// True only for a plain measurement whose last setup method value is 0. It keeps the
        /// height fields enabled under angle-only and skips the instrument-height setup in
        /// TakeMeasurement.
        /// </summary>
        private bool m_bCanHideRecheckAngleOnlyOption = false;


        /// <summary>
        /// Read in OnCreatePanel before any other setting, so it must be assigned before the panel
        /// is created; it disables angle-only and the instrument-height setup.
        /// </summary>
        protected bool m_bIsRecheckSystem = false;
        /// <summary>
        /// Like m_bIsRecheckSystem, read in OnCreatePanel and TakeMeasurement; when set, angle-only
        /// is treated as available and HI comes from MeasureBenchmarkHI if there are no control
        /// points.
        /// </summary>
        protected bool m_bIsMeasureBenchmark = false;
        /// <summary>
        /// Laser on/off checkbox, visible only in the DR modes.
        /// </summary>
        protected Brimeto.SCS900.UI.IGCCheckBoxGroupControl LaserCheckBoxesControl;
        protected Brimeto.SCS900.UI.IGCStaticTextControl LaserWarningControl;
        /// <summary>
        /// Text of the mode that was active before the latest mode change. ChangeInstrumentMode
        /// uses it to decide whether to show the laser notice and updates it as its last step.
        /// </summary>
        protected string previousMeasureMode;


        /// <summary>
        /// Index returned when the angle-only checkbox is added; -1 means no checkbox was added,
        /// and every read or save of the angle-only choice is skipped.
        /// </summary>
        private int m_iAngleOnlyCBIndex = -1;

        #endregion Fields

        #region Constructor/Destructor

        /// <summary>
        /// All setup happens in OnCreatePanel; the constructor only passes the workflow arguments
        /// to the base task.
        /// </summary>
        public TakeMeasurementTask(IWorkflowArgs args) : base(args) { }
        #endregion Constructor/Destructor

        #region Base class overrides

        /// <summary>
        /// Display name of the task, taken from the localized string table.
        /// </summary>
        public override Brimeto.Notelib.NLSmartString TaskName
        {
            get { return SCS900Strings.Task_TakeMeasurement; }
        }

        #endregion Base class overrides

        /// <summary>
        /// Creates every control in a fixed order. The angle-only box and mode combo come first,
        /// then the mode-specific controls that are only attached to combo items, then the laser
        /// controls. It finally applies the selected mode to the instrument without showing the
        /// laser notice. It always returns true.
        /// </summary>
        protected override bool OnCreatePanel(Brimeto.SCS900.UI.IGCExpandablePanel panel, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
        {
            // Recheck takes precedence over benchmark. In those two branches
            // m_bCanHideRecheckAngleOnlyOption keeps whatever value it already had, which is false
            // on a fresh instance.
            if (m_bIsRecheckSystem)
            {
                m_bIsAngleOnlyAvailable = false;
            }
            else if (m_bIsMeasureBenchmark)
            {
                m_bIsAngleOnlyAvailable = true;
            }
            else
            {
                m_bIsAngleOnlyAvailable = false;
                // Only a plain measurement looks at the last setup method; a stored value of 0
                // lets angle-only keep the height fields editable.
                if (WorkflowArgs.TsSetupArgs.LastSetupMethod.IntValue == 0)
                {
                    m_bCanHideRecheckAngleOnlyOption = true;
                }
                else
                {
                    m_bCanHideRecheckAngleOnlyOption = false;
                }
            }

            // The control is created even when no checkbox is added to it, because the click
            // handler below is attached unconditionally.
            m_AngleOnlyCtrl = UIFactory.CreateCheckBoxGroupControl();
            // Three cases add the angle-only box. In this one, angle-only is not available and the
            // point is not an existing point, so the box is shown. When none of the cases match
            // (angle-only available and no existing point), the index stays -1 and the control
            // never reaches the panel.
            if (!m_bIsAngleOnlyAvailable && !WorkflowArgs.ControlPointArgs.ExistingPoint.BoolValue)
            {
                m_iAngleOnlyCBIndex = m_AngleOnlyCtrl.AddCheckBox(SCS900Strings.Item_Ts_AngleOnly);
                panel.AddControl(m_AngleOnlyCtrl);
            }
            else if (!m_bIsAngleOnlyAvailable && WorkflowArgs.ControlPointArgs.StationSetup.BoolValue)
            {
                // Reached only for an existing point, because the first test failed; with station
                // setup also set, the box is shown as a normal choice.
                m_iAngleOnlyCBIndex = m_AngleOnlyCtrl.AddCheckBox(SCS900Strings.Item_Ts_AngleOnly);
                panel.AddControl(m_AngleOnlyCtrl);
            }
            else if (WorkflowArgs.ControlPointArgs.ExistingPoint.BoolValue)
            {
                // Existing point where angle-only is available or there is no station setup: the
                // box is added but hidden from the layout. The restore step further down then
                // skips it, so it stays at its default state.
                m_iAngleOnlyCBIndex = m_AngleOnlyCtrl.AddCheckBox(SCS900Strings.Item_Ts_AngleOnly);
                panel.AddControl(m_AngleOnlyCtrl);
                m_AngleOnlyCtrl.VisibleInLayout = false;
            }
            


            // The order of the AddItem calls below fixes the indices 0 to 4 passed to
            // AttachControls later; inserting an item shifts every attachment.
            m_measureModeCtrl = UIFactory.CreateComboBoxControl();
   
            m_measureModeCtrl.LabelText = SCS900Strings.Lbl_MeasureMode;
            m_measureModeCtrl.WidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
            m_measureModeCtrl.AddItem(SCS900Strings.Menu_Standing); 
            m_measureModeCtrl.AddItem(SCS900Strings.Menu_Averaging); 
            m_measureModeCtrl.AddItem(SCS900Strings.Menu_Standing_DR);
            m_measureModeCtrl.AddItem(SCS900Strings.Menu_DR_Target);
            m_measureModeCtrl.AddItem(SCS900Strings.Menu_DRAveraging); 
            // Restores the last saved mode by its text; an empty saved value falls back to
            // Standing.
            if(WorkflowArgs.TsSetupArgs.LastMeasureMode.Value.IsEmpty())
                m_measureModeCtrl.SelectedItem = SCS900Strings.Menu_Standing;
            else
                m_measureModeCtrl.SelectedItem = WorkflowArgs.TsSetupArgs.LastMeasureMode.Value;
            //by default if there is no previous measure mode
            if (m_measureModeCtrl.SelectedItem == null)
            {
                // The null test covers a saved mode text that matches no combo item. Standing is
                // then used, and previousMeasureMode is kept in step with the selection.
                previousMeasureMode = SCS900Strings.Menu_Standing.ToString();
                m_measureModeCtrl.SelectedItem = SCS900Strings.Menu_Standing;
            }
            else
                previousMeasureMode =m_measureModeCtrl.SelectedItem.ToString();
            // Subscribed only after the initial selection, so that setting SelectedItem above does
            // not run ChangeInstrumentMode(true) and its laser notice while the panel is still
            // being built.
            m_measureModeCtrl.OnSelectedItemChanged += new EventHandler(m_measureModeCtrl_OnSelectedItemChanged);
            panel.AddControl(m_measureModeCtrl);

            // The sets and tolerance controls are shared by Averaging and DR Averaging. Only DR
            // Averaging loads the DR-specific parameters here; every other mode starts with the
            // Averaging values.
            m_measurementSetsCtrl = UIFactory.CreateEditableTextControl(true);
            m_measurementSetsCtrl.LabelText= SCS900Strings.Lbl_MeasurementSets; 
            m_measurementSetsCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                m_measurementSetsCtrl.ValueText=NLSmartString.From(WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeMeasurementSets.IntValue);
            }
            else
            {
                m_measurementSetsCtrl.ValueText = NLSmartString.From(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeMeasurementSets.IntValue);
            }
            m_angleToleranceCtrl = UIFactory.CreateEditableTextControl(true);
            m_angleToleranceCtrl.LabelText=SCS900Strings.Lbl_AngleTolerance;
            m_angleToleranceCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                m_angleToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeAngleTolerance.ValueWithUnit;
            }
            else
            {
                m_angleToleranceCtrl.ValueText=WorkflowArgs.AveragingModeSettingsArgs.AveragingModeAngleTolerance.ValueWithUnit;
            }
            m_distToleranceCtrl = UIFactory.CreateEditableTextControl(true);
            m_distToleranceCtrl.LabelText=SCS900Strings.Lbl_DistanceTolerance;
            m_distToleranceCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                m_distToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeDistanceTolerance.ValueWithUnit;
            }
            else
            {
                m_distToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.AveragingModeDistanceTolerance.ValueWithUnit;
            }
            // Both autolock boxes exist only for autolock-capable instruments. Their initial
            // checked state comes from separate parameters for Standing and Averaging, and clicks
            // go straight to the instrument.
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Autolock))
            {
                m_autoLockCtrl = UIFactory.CreateCheckBoxGroupControl();
                m_autoLockCtrl.AddCheckBox(SCS900Strings.Item_UseAutolock);
                m_standingModeAutolockCtrl = UIFactory.CreateCheckBoxGroupControl();
                m_standingModeAutolockCtrl.AddCheckBox(SCS900Strings.Item_UseAutolock);

                //Initialize checkbox's setting.
                m_standingModeAutolockCtrl.SetChecked(0,WorkflowArgs.TsSetupArgs.StandingModeUseAutolock.BoolValue);
                // Index 0 is the single checkbox added just above.
                m_autoLockCtrl.SetChecked(0,WorkflowArgs.AveragingModeSettingsArgs.AveragingModeUseAutolock.BoolValue);

                m_autoLockCtrl.ItemClick += new ItemClickHandler(AutolockCtrl_ItemClick);
                m_standingModeAutolockCtrl.ItemClick += new ItemClickHandler(StandingModeAutolockCtrl_ItemClick);

            }

            // The DR height control is always created, unlike the capability-dependent DR
            // controls, so angleOnlyChanged and ChangeInstrumentMode can use it without a null
            // check.
            m_targetHeightStandingDR1Ctrl = UIFactory.CreateEditableTextControl(true);
            m_targetHeightStandingDR1Ctrl.LabelText = SCS900Strings.Lbl_TargetHeight;
            m_targetHeightStandingDR1Ctrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
            m_targetHeightStandingDR1Ctrl.ValueText = WorkflowArgs.TsSetupArgs.LastDRTargetHt.ValueWithUnit;
            // Both branches build the same offset control and differ only in the saved offset used
            // as its first value: DR Averaging uses LastDRAveragingOffset, and every other mode
            // uses LastDrOffset.
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                m_offsetCtrl = UIFactory.CreateEditableTextControl(true);
                m_offsetCtrl.LabelText = SCS900Strings.Lbl_Offset;
                m_offsetCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
                m_offsetCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDRAveragingOffset.ValueWithUnit;
            }
            else
            {
                m_offsetCtrl = UIFactory.CreateEditableTextControl(true);
                m_offsetCtrl.LabelText = SCS900Strings.Lbl_Offset;
                m_offsetCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;
                m_offsetCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrOffset.ValueWithUnit;
            }

            // Weak-signal state is loaded from UseWeakSignal and saved back in OnValidateData only
            // for DR modes.
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.WeakSignal))
            {
                m_weakSignalCtrl = UIFactory.CreateCheckBoxGroupControl();
                m_weakSignalCtrl.AddCheckBox(SCS900Strings.Lbl_WeakSignal);

                m_weakSignalCtrl.SetChecked(0, WorkflowArgs.TsSetupArgs.UseWeakSignal.BoolValue);
            }
            
            // Min and max range controls are created as a pair with their measure buttons;
            // OnValidateData reads both whenever this capability is reported.
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.RangeLimitControl))
            {              
                m_minRangeCtrl = UIFactory.CreateEditableTextControl(true);
                m_minRangeCtrl.LabelText = SCS900Strings.Lbl_MinDistance;
                m_minRangeCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;

                m_minRangeCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrMinDist.ValueWithUnit;

                //Search Button for shot distance for min distance
                m_bitmapCtrlMin = UIFactory.CreateBitmapButtonControl(UIBitmapButton.CheckersBtn);
                // The min button runs minMeasure_Click, which takes a shot and writes its slope
                // distance into this control.
                m_bitmapCtrlMin.Click += new EventHandler(minMeasure_Click);
                m_minRangeCtrl.AddBitmapButton(m_bitmapCtrlMin);

                m_maxRangeCtrl = UIFactory.CreateEditableTextControl(true);
                m_maxRangeCtrl.LabelText = SCS900Strings.Lbl_MaxDistance;
                m_maxRangeCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;

                m_maxRangeCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrMaxDist.ValueWithUnit;

                //Search Button for shot distance for max distance
                m_bitmapCtrlMax = UIFactory.CreateBitmapButtonControl(UIBitmapButton.CheckersBtn);
                // Same arrangement for the maximum, handled by maxMeasure_Click.
                m_maxRangeCtrl.AddBitmapButton(m_bitmapCtrlMax);
                m_bitmapCtrlMax.Click += new EventHandler(maxMeasure_Click);
            }
            
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.StandardDeviationLimitControl))
            {
                m_standardDeviationCtrl = UIFactory.CreateEditableTextControl(true);
                m_standardDeviationCtrl.LabelText = SCS900Strings.LblStandardDeviation;
                m_standardDeviationCtrl.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.Wide;

                m_standardDeviationCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrStdDev.ValueWithUnit;
            }
            // The Standing/Averaging height control has its label set below, because the label
            // depends on the target type.
            m_targetHeightCtrl = UIFactory.CreateEditableTextControl(true);
            m_targetHeightCtrl.ValueWidthType = UIControlWidthType.Wide;

            // Extend_Receding length format with three decimals; ChangeInstrumentMode and
            // OnValidateData use the same format for this height text.
            IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals_Extend_Receding);

            // The saved LastHR is a vertical height. For a no-prism target it is converted to a
            // slope height for display, and OnValidateData converts it back before saving.
            if (WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)EnumPrismType.PRISM_NO_PRISM)
            {
                m_targetHeightCtrl.LabelText = SCS900Strings.lbl_SlopeHeight;
                double height = NLHelper.ConvertVerticalToSlopeHeight(WorkflowArgs.TsSetupArgs.LastHR.DoubleValue);

                m_targetHeightCtrl.ValueText = df.ToString(height, true, true);
            }
            else
            {
                m_targetHeightCtrl.LabelText = SCS900Strings.Lbl_TargetHeight;
                m_targetHeightCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastHR.ValueWithUnit;
            }

            // Shows the name of the current target type; clicking its button opens the custom
            // prism workflow.
            m_targetTypeCtrl = UIFactory.CreateClickableTextControl();
            m_targetTypeCtrl.LabelText=SCS900Strings.Lbl_TargetType;
            m_targetTypeCtrl.ValueText = InstrumentsInterface.TheInstruments.GetPrismName(
                (PrismTypes)(WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue));
            m_targetTypeCtrl.ValueWidthType = UIControlWidthType.Wide;
            m_targetTypeCtrl.ButtonClicked += new EventHandler(m_targetTypeCtrl_ButtonClicked);

            // The saved angle-only choice is restored only when the box was added and is visible.
            // angleOnlyChanged is then called directly, so the enabled state of the controls
            // matches the restored check before the first click.
            if (m_iAngleOnlyCBIndex != -1)
            {
                if (m_AngleOnlyCtrl.VisibleInLayout)
                {
                    m_AngleOnlyCtrl.SetChecked(m_iAngleOnlyCBIndex, 
                        WorkflowArgs.TsSetupArgs.LastIsAngleOnly.BoolValue);
                    angleOnlyChanged(m_iAngleOnlyCBIndex);
                }
            }
            // Clicks on an empty or hidden angle-only control still arrive here. angleOnlyChanged
            // ignores any index other than m_iAngleOnlyCBIndex.
            m_AngleOnlyCtrl.ItemClick += new ItemClickHandler(angleOnly_ItemClick);

            // Items 0 (Standing) and 1 (Averaging) both get the height and target-type controls.
            // Averaging adds the sets, tolerances and, on autolock-capable instruments, its own
            // autolock box; Standing gets the standing autolock box.
            if (m_autoLockCtrl != null)
            {
                if (m_standingModeAutolockCtrl != null)
                {
                    m_measureModeCtrl.AttachControls(0, 
                        m_targetHeightCtrl, m_targetTypeCtrl, m_standingModeAutolockCtrl);
                }
                else
                {
                    m_measureModeCtrl.AttachControls(0, 
                        m_targetHeightCtrl, m_targetTypeCtrl);
                }
                m_measureModeCtrl.AttachControls(1, m_targetHeightCtrl, m_targetTypeCtrl, m_measurementSetsCtrl, m_angleToleranceCtrl, m_distToleranceCtrl, m_autoLockCtrl);
            }
            else
            {
                // Without autolock capability the same attachments are made without the autolock
                // boxes.
                m_measureModeCtrl.AttachControls(0, m_targetHeightCtrl, m_targetTypeCtrl);
                m_measureModeCtrl.AttachControls(1, m_targetHeightCtrl, m_targetTypeCtrl, m_measurementSetsCtrl, m_angleToleranceCtrl, m_distToleranceCtrl);
            }

            // Three lists build the DR attachments. Item 2 gets the DR height plus whichever of
            // weak signal, range and standard deviation exist. Item 3 also gets the offset. Item 4
            // gets the offset, the sets and both tolerances as well.
            List<IGCUIControl> allMeasureModeControls = new List<IGCUIControl>();
            List<IGCUIControl> modesWithOffset = new List<IGCUIControl>();
            List<IGCUIControl> modesWithoutOffset = new List<IGCUIControl>();

            // Only controls that exist are added, so an instrument without a capability simply
            // shows fewer controls in the DR modes.
            if (m_targetHeightStandingDR1Ctrl != null)
            {
                allMeasureModeControls.Add(m_targetHeightStandingDR1Ctrl);
                modesWithOffset.Add(m_targetHeightStandingDR1Ctrl);
                modesWithoutOffset.Add(m_targetHeightStandingDR1Ctrl);
            }
            if (m_offsetCtrl != null)
            {
                modesWithOffset.Add(m_offsetCtrl);
                modesWithoutOffset.Add(m_offsetCtrl);
            }
            // Sets and tolerances go only into the item-4 list, so DR Averaging is the only DR
            // mode that shows them.
            modesWithoutOffset.Add(m_measurementSetsCtrl);
            modesWithoutOffset.Add(m_angleToleranceCtrl);
            modesWithoutOffset.Add(m_distToleranceCtrl);

            if (m_weakSignalCtrl != null)
            {
                allMeasureModeControls.Add(m_weakSignalCtrl);
                modesWithOffset.Add(m_weakSignalCtrl);
                modesWithoutOffset.Add(m_weakSignalCtrl);
            }
            if (m_minRangeCtrl != null)
            {
                allMeasureModeControls.Add(m_minRangeCtrl);
                modesWithOffset.Add(m_minRangeCtrl);
                modesWithoutOffset.Add(m_minRangeCtrl);
            }
            if (m_maxRangeCtrl != null)
            {
                allMeasureModeControls.Add(m_maxRangeCtrl);
                modesWithOffset.Add(m_maxRangeCtrl);
                modesWithoutOffset.Add(m_maxRangeCtrl);
            }
            if (m_standardDeviationCtrl != null)
            {
                allMeasureModeControls.Add(m_standardDeviationCtrl);
                modesWithOffset.Add(m_standardDeviationCtrl);
                modesWithoutOffset.Add(m_standardDeviationCtrl);
            }

            // Attached from index 4 down to 2; each call passes a fresh array copy of its list.
            m_measureModeCtrl.AttachControls(4, modesWithoutOffset.ToArray());
            m_measureModeCtrl.AttachControls(3, modesWithOffset.ToArray());
            m_measureModeCtrl.AttachControls(2, allMeasureModeControls.ToArray());

            // The laser controls are added directly to the panel rather than attached to a combo
            // item; InstrumentModeControls_Visibility shows them only in DR modes.
            LaserCheckBoxesControl = UIFactory.CreateCheckBoxGroupControl();
            LaserCheckBoxesControl.AddCheckBox(SCS900Strings.Lbl_LaserOn);
            LaserCheckBoxesControl.ItemClick += new ItemClickHandler(laserCheckBoxesControl_ItemClick);
            LaserWarningControl = UIFactory.CreateStaticTextControl();
            LaserWarningControl.StaticText = SCS900Strings.Info_LaserSettingEffectsRightNow;
            LaserWarningControl.IsMultiLine = true;
            panel.AddControl(LaserCheckBoxesControl);
            panel.AddControl(LaserWarningControl);

            // Visibility is set before the mode is applied, so the laser controls match the
            // restored selection.
            InstrumentModeControls_Visibility();
            // Passing false applies the restored mode to the instrument and fills the height
            // fields without showing the laser notice on open.
            ChangeInstrumentMode(false);

            // Only Standing and Averaging push their saved autolock choice to the instrument when
            // the panel opens; the DR modes leave the instrument's current autolock state
            // unchanged.
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Averaging )
            {
                InstrumentsInterface.TheInstruments.SetAutolock(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeUseAutolock.BoolValue);
            }
            else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing)
            {
                InstrumentsInterface.TheInstruments.SetAutolock(WorkflowArgs.TsSetupArgs.StandingModeUseAutolock.BoolValue);
            }
            // Panel creation always succeeds; invalid input is reported only by OnValidateData.
            return true;
        }
        /// <summary>
        /// Shows the laser checkbox and its notice only for Standing DR, DR Target and DR
        /// Averaging, then redraws the panel.
        /// </summary>
        private void InstrumentModeControls_Visibility()
        {
            bool visible = m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing_DR
                || m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target
                || m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging;

            // Both Visible and VisibleInLayout are set, so a hidden control is also left out of
            // the layout instead of leaving a gap.
            LaserCheckBoxesControl.Visible = visible;
            LaserCheckBoxesControl.VisibleInLayout = visible;

            LaserWarningControl.Visible = visible;
            LaserWarningControl.VisibleInLayout = visible;

            //RefreshPanelDisplay() must proceed after the controls' Visibility-related property updated. 
            RefreshPanelDisplay();
        }

        /// <summary>
        /// Reloads the values of the shared controls after a mode change, because one control
        /// serves two parameter sets. Standing and Standing DR change nothing here.
        /// </summary>
        private void UpdateModeSettingsControls()
        {
            // Averaging and DR Averaging each load their own sets, angle tolerance and distance
            // tolerance into the same three controls.
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Averaging)
            {
                m_measurementSetsCtrl.ValueText = NLSmartString.From(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeMeasurementSets.IntValue);
                m_angleToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.AveragingModeAngleTolerance.ValueWithUnit;
                m_distToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.AveragingModeDistanceTolerance.ValueWithUnit;
            }
            else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                m_measurementSetsCtrl.ValueText = NLSmartString.From(WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeMeasurementSets.IntValue);
                m_angleToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeAngleTolerance.ValueWithUnit;
                m_distToleranceCtrl.ValueText = WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeDistanceTolerance.ValueWithUnit;
            }

            // The offset control follows the same rule: DR Averaging shows LastDRAveragingOffset
            // and DR Target shows LastDrOffset.
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                m_offsetCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDRAveragingOffset.ValueWithUnit;
            }
            else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target)
            {
                m_offsetCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrOffset.ValueWithUnit;
            }
        }

        /// <summary>
        /// Switches the laser pointer and then shows the state the instrument reports, not the
        /// requested one. It does nothing when the instrument connection is lost.
        /// </summary>
        private void LaserInfo_Add_Remove_VisibilityChanged(bool bLaserOn)
        {
            // It returns before the wait cursor is set, so no cursor reset is needed on this path.
            if (InstrumentsInterface.TheInstruments.IsConnectionLost())
                return;

            Cursor.Current = Cursors.WaitCursor;
            // On instruments that support the laser pointer in DR mode, the EDM is moved to DR
            // mode first. The switch happens only when the current mode can be read and is
            // different.
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.LaserPointerInDrMode))
            {
                InstrumentsInterface.EdmModes edmMode;
                if (InstrumentsInterface.TheInstruments.GetEdmMode(out edmMode) &&
                    edmMode != InstrumentsInterface.EdmModes.MODE_DR)
                {
                    InstrumentsInterface.TheInstruments.SetEdmMode(InstrumentsInterface.EdmModes.MODE_DR, true, true);
                }
            }
            // After a 500 ms pause the actual IsLaserOn state is stored under INST_LaserState and
            // mirrored into the checkbox, so a request the instrument refused shows up unchecked.
            InstrumentsInterface.TheInstruments.SetLaserPointerState(bLaserOn);
            System.Threading.Thread.Sleep(500);
            SetData(DataID.INST_LaserState, InstrumentsInterface.TheInstruments.IsLaserOn);
            LaserCheckBoxesControl.SetChecked(0, InstrumentsInterface.TheInstruments.IsLaserOn);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The clicked index is ignored, because the group holds only the laser checkbox.
        /// </summary>
        private void laserCheckBoxesControl_ItemClick(int i)
        {
            // The laser is toggled from the instrument's own state rather than from the checkbox,
            // so the two cannot drift apart: if the laser is on, a click turns it off.
            LaserInfo_Add_Remove_VisibilityChanged(!InstrumentsInterface.TheInstruments.IsLaserOn);//true:turn the laser on, false:turn the laser off
        }


        /// <summary>
        /// Sends the Averaging autolock choice to the instrument at once. The parameter is saved
        /// only later in OnValidateData.
        /// </summary>
        protected void AutolockCtrl_ItemClick(int i)
        {
            if (m_autoLockCtrl.IsChecked(0))
                InstrumentsInterface.TheInstruments.SetAutolock(true);
            else
                InstrumentsInterface.TheInstruments.SetAutolock(false);
        }

        /// <summary>
        /// Same as AutolockCtrl_ItemClick, but for the Standing-mode box.
        /// </summary>
        protected void StandingModeAutolockCtrl_ItemClick(int i)
        {
            if (m_standingModeAutolockCtrl.IsChecked(0))
                InstrumentsInterface.TheInstruments.SetAutolock(true);
            else
                InstrumentsInterface.TheInstruments.SetAutolock(false);
        }

        /// <summary>
        /// Puts the instrument into the selected measure mode and shows that mode's saved height in
        /// the matching height control. When bShowWarningMessage is true, it may show a notice that
        /// the laser will be on. GetData(INST_LaserState) must already hold a bool, because it is
        /// unboxed directly.
        /// </summary>
        protected void ChangeInstrumentMode(bool bShowWarningMessage)
        {
            // Picks the saved height for the mode: LastAveragingModeHt for Averaging,
            // LastDRTargetHt for the DR modes and LastHR for Standing.
            double userHeight = 0.0;
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Averaging) //Averaging mode
            {
                InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.MODE_AVERAGING);
                userHeight = WorkflowArgs.TsSetupArgs.LastAveragingModeHt.DoubleValue;
            }
            else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing_DR ||
                        m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target ||
                        m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                // The laser state is read before the mode switch so that it can be reapplied
                // afterwards.
                bool bLaserState = (bool)GetData(DataID.INST_LaserState);
                // The notice appears only on a user mode change, with the laser on, and when the
                // mode being left is neither Standing DR nor DR Target. For example, Averaging to
                // DR Target with the laser on shows it, while DR Target to Standing DR does not.
                if (bShowWarningMessage && bLaserState)
                {
                    if (previousMeasureMode != SCS900Strings.Menu_Standing_DR.ToString() &&
                        previousMeasureMode != SCS900Strings.Menu_DR_Target.ToString())
                        ShowInfoMessage(SCS900Strings.Info_LaserWillBeOn);
                }
                
                if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing_DR)//Standing mode DR
                {
                    InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.MODE_DR);
                }
                else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target) //DR Target mode
                {
                    // DR Target and DR Averaging pass their own saved offset along with the mode;
                    // Standing DR takes none.
                    InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.MODE_DR_TARGET, WorkflowArgs.TsSetupArgs.LastDrOffset.DoubleValue);
                }
                else //DR Averaging mode
                {
                    InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.MODE_DR_AVERAGING, WorkflowArgs.TsSetupArgs.LastDRAveragingOffset.DoubleValue);
                }
                // After a 500 ms pause the laser is set back to the state read before the switch,
                // so changing between DR modes keeps the laser as it was.
                System.Threading.Thread.Sleep(500);
                LaserInfo_Add_Remove_VisibilityChanged(bLaserState);
                userHeight = WorkflowArgs.TsSetupArgs.LastDRTargetHt.DoubleValue;
            }
            else //Standing mode
            {
                InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.MODE_STANDING);
                userHeight=WorkflowArgs.TsSetupArgs.LastHR.DoubleValue;
            }
            IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals_Extend_Receding);

            // DR modes write the height into the DR height control. Standing and Averaging write
            // it into the other height control and convert it to a slope height for a no-prism
            // target.
            if (m_measureModeCtrl.SelectedItem != SCS900Strings.Menu_Averaging&& m_measureModeCtrl.SelectedItem != SCS900Strings.Menu_Standing) //Standing mode DR,DR Target & DR Averaging.
            {
                m_targetHeightStandingDR1Ctrl.ValueText = df.ToString(userHeight, true, true);
            }
            else//Standing mode & Averaging mode
            {
                // The label is re-chosen here as well, because the target type may have changed
                // since the panel was created.
                if (WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)EnumPrismType.PRISM_NO_PRISM)
                {
                    m_targetHeightCtrl.LabelText = SCS900Strings.lbl_SlopeHeight;
                    userHeight = NLHelper.ConvertVerticalToSlopeHeight(userHeight);
                }
                else
                {
                    m_targetHeightCtrl.LabelText = SCS900Strings.Lbl_TargetHeight;
                }
                m_targetHeightCtrl.ValueText = df.ToString(userHeight, true, true);
            }
            // Updated last, so the next call compares against the mode being left, not the one
            // just selected.
            previousMeasureMode = m_measureModeCtrl.SelectedItem.ToString();
        }

        /// <summary>
        /// Order matters: the instrument is switched, and the laser state reapplied, before the
        /// controls are shown or hidden and the shared controls reloaded.
        /// </summary>
        protected void m_measureModeCtrl_OnSelectedItemChanged(object sender, EventArgs e)
        {
            ChangeInstrumentMode(true);

            InstrumentModeControls_Visibility();
            UpdateModeSettingsControls();
        }

        /// <summary>
        /// Copies the panel into the workflow parameters and returns false only for an empty
        /// Standing/Averaging height. The measure mode is saved first, so it is kept even when
        /// validation fails. The angle-only choice is saved whenever its box was added, and
        /// UseAveragingMode is set for the later TakeMeasurement call.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // The selected combo item is saved by its text; OnCreatePanel restores the selection
            // by matching that text.
            StringParam tsParam = WorkflowArgs.TsSetupArgs.LastMeasureMode;
            NLSmartString value = m_measureModeCtrl.SelectedItem.ToSmartString();
            SetParamValue(tsParam, value);

            //if the value is "4 Standing (DR)" or "Target 5 Angle Only" or "5 DR Averaging"
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing_DR 
                || m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target
                || m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                // Range and standard-deviation texts are parsed with the 4-decimal length format,
                // and the DR height with the Extend_Receding 3-decimal format.
                IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_4_Decimals);
                IDoubleFormatter heightFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals_Extend_Receding);
                // In DR modes the height text is parsed and saved without an empty check, unlike
                // in the Standing/Averaging branch.
                SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastDRTargetHt, heightFormatter.FromString(m_targetHeightStandingDR1Ctrl.ValueText.ToString()));
                if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target)//DR Target mode
                {
                    // The DR Target offset is saved and sent to the instrument here; DR Averaging
                    // does the same with its own offset parameter.
                    SetParamValue(WorkflowArgs.TsSetupArgs.LastDrOffset, m_offsetCtrl.ValueText);
                    InstrumentsInterface.TheInstruments.SetTsDrOffset(WorkflowArgs.TsSetupArgs.LastDrOffset.DoubleValue);
                }
                else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
                {
                    // DR Averaging also saves its sets and its angle and distance tolerances,
                    // parsed with the Angle and 3-decimal length formats.
                    SetParamValue(WorkflowArgs.TsSetupArgs.LastDRAveragingOffset, m_offsetCtrl.ValueText);
                    InstrumentsInterface.TheInstruments.SetTsDrOffset(WorkflowArgs.TsSetupArgs.LastDRAveragingOffset.DoubleValue);
                    SetParamValue(WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeMeasurementSets, m_measurementSetsCtrl.ValueText);
                    SetDoubleParamValue(WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeAngleTolerance, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).FromString(m_angleToleranceCtrl.ValueText.ToString()));
                    SetDoubleParamValue(WorkflowArgs.AveragingModeSettingsArgs.DRAveragingModeDistanceTolerance, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals).FromString(m_distToleranceCtrl.ValueText.ToString()));
                }

                /// Save Weak Signal mode
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.WeakSignal))
                {
                    // Weak-signal and the DR limits are saved only for capable instruments,
                    // matching the cases where their controls were created.
                    SetBoolParamValue(WorkflowArgs.TsSetupArgs.UseWeakSignal, m_weakSignalCtrl.IsChecked(0));
                }

                /// Save Dr Restriction setting
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.RangeLimitControl))
                {
                    // OnAction later rejects these values when min is greater than or equal to
                    // max.
                    double max = df.FromString(m_maxRangeCtrl.ValueText.ToString());
                    double min = df.FromString(m_minRangeCtrl.ValueText.ToString());
                    SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastDrMaxDist, max);
                    SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastDrMinDist, min);
                }

                /// Save Dr Standard Deviation data
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.StandardDeviationLimitControl))
                {
                    double standardDeviation = df.FromString(m_standardDeviationCtrl.ValueText.ToString());
                    SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastDrStdDev, standardDeviation);
                }
            }
            else//For STANDING & AVERAGING:
            {
                ///Handle Targert Height input & Save Target Height data
                if (m_targetHeightCtrl.ValueText.IsEmpty())
                {
                    // An empty height is rejected with the generic invalid-value message before
                    // any height parameter is written.
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return false;
                }
                double slopeHeight = 0;
                IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals_Extend_Receding);

                // For a no-prism target, the parser gets a minimum validator set to the smallest
                // allowed slope height, and the parsed value is treated as a slope height.
                if (WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)EnumPrismType.PRISM_NO_PRISM)
                {
                    slopeHeight = NLHelper.GetMinSlopeHeight();
                    df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals_Extend_Receding, new MinValidator<double>(slopeHeight));
                }

                // The text is parsed with the same Extend_Receding format used to display it.
                double height = df.FromString(m_targetHeightCtrl.ValueText.ToString());

                if (WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)EnumPrismType.PRISM_NO_PRISM)
                {
                    // Converted back to vertical, so LastHR and LastAveragingModeHt always hold
                    // vertical heights whatever the target type.
                    height = NLHelper.ConvertSlopeToVerticalHeight(height);
                }
                
                // Averaging saves the height to LastAveragingModeHt along with its sets and
                // tolerances; Standing saves it to LastHR.
                if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Averaging)
                {
                    SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastAveragingModeHt, height);
                    SetParamValue(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeMeasurementSets, m_measurementSetsCtrl.ValueText);
                    SetDoubleParamValue(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeAngleTolerance, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).FromString(m_angleToleranceCtrl.ValueText.ToString()));
                    SetDoubleParamValue(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeDistanceTolerance, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Length_3_Decimals).FromString(m_distToleranceCtrl.ValueText.ToString()));
                    // An autolock choice is saved only when its box exists and is enabled;
                    // otherwise the stored value stays as it was.
                    if (m_autoLockCtrl != null)
                    {
                        if (m_autoLockCtrl.Enabled)
                        {
                            SetBoolParamValue(WorkflowArgs.AveragingModeSettingsArgs.AveragingModeUseAutolock, m_autoLockCtrl.IsChecked(0));
                        }
                    }
                }
                else
                {
                    if (m_standingModeAutolockCtrl != null)
                    {
                        if (m_standingModeAutolockCtrl.Enabled)
                        {
                            SetBoolParamValue(WorkflowArgs.TsSetupArgs.StandingModeUseAutolock, m_standingModeAutolockCtrl.IsChecked(0));
                        }
                    }
                    // Standing mode keeps its height in LastHR, the same parameter
                    // ChangeInstrumentMode reads for Standing.
                    SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastHR, height);
                }

            }
            ///
            /// Save Angle Only setting
            /// 
            if (m_iAngleOnlyCBIndex != -1)
                SetBoolParamValue(WorkflowArgs.TsSetupArgs.LastIsAngleOnly, m_AngleOnlyCtrl.IsChecked(m_iAngleOnlyCBIndex));

            // Both averaging modes set UseAveragingMode, which makes TakeMeasurement run the
            // averaging workflow instead of a single shot.
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Averaging ||
                m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                SetBoolParamValue(WorkflowArgs.TsSetupArgs.UseAveragingMode, true);
            }
            else
            {
                SetBoolParamValue(WorkflowArgs.TsSetupArgs.UseAveragingMode, false);
            }
            return true;
        }

        /// <summary>
        /// After a click, the enabled state is updated and the panel redrawn so the change shows at
        /// once.
        /// </summary>
        protected void angleOnly_ItemClick(int i)
        {
            angleOnlyChanged(i);
            RefreshPanelDisplay();
        }

        /// <summary>
        /// Enables or disables the height and DR controls to match the angle-only checkbox. It also
        /// runs once at panel creation to apply the restored value.
        /// </summary>
        protected void angleOnlyChanged(int i)
        {
            // Ignores any index other than the one returned by AddCheckBox.
            if (i != m_iAngleOnlyCBIndex)
                return;

            bool bAngleOnlyChecked = m_AngleOnlyCtrl.IsChecked(m_iAngleOnlyCBIndex);

            // Angle-only restricts the controls only for a new point, or for an existing point
            // used for station setup; an existing point without station setup keeps everything
            // enabled.
            if (bAngleOnlyChecked &&
                    (WorkflowArgs.ControlPointArgs.ExistingPoint.BoolValue == false ||
                    WorkflowArgs.ControlPointArgs.StationSetup.BoolValue == true))
            {
                // When m_bCanHideRecheckAngleOnlyOption is set, both height fields stay editable
                // under angle-only; otherwise both are disabled.
                if (m_bCanHideRecheckAngleOnlyOption)
                {
                    m_targetHeightStandingDR1Ctrl.Enabled = true;
                    m_targetHeightCtrl.Enabled = true;
                }
                else
                {
                    m_targetHeightStandingDR1Ctrl.Enabled = false;
                    m_targetHeightCtrl.Enabled = false;
                }
                // Under angle-only the offset and the capability-dependent DR controls are
                // disabled; each is null-checked because it may not exist.
                if (m_offsetCtrl != null)
                    m_offsetCtrl.Enabled = false;
                if (m_weakSignalCtrl != null)
                    m_weakSignalCtrl.Enabled = false;
                if (m_minRangeCtrl != null)
                    m_minRangeCtrl.Enabled = false;
                if (m_maxRangeCtrl != null)
                    m_maxRangeCtrl.Enabled = false;
                if (m_standardDeviationCtrl != null)
                    m_standardDeviationCtrl.Enabled = false;
            }
            else
            {
                // Unchecking re-enables every control the checked branch may disable, plus the
                // target type control.
                m_targetHeightCtrl.Enabled = true;
                m_targetTypeCtrl.Enabled = true;
                m_targetHeightStandingDR1Ctrl.Enabled = true;
                if (m_offsetCtrl != null)
                    m_offsetCtrl.Enabled = true;
                if (m_weakSignalCtrl != null)
                    m_weakSignalCtrl.Enabled = true;
                if (m_minRangeCtrl != null)
                    m_minRangeCtrl.Enabled = true;
                if (m_maxRangeCtrl != null)
                    m_maxRangeCtrl.Enabled = true;
                if (m_standardDeviationCtrl != null)
                    m_standardDeviationCtrl.Enabled = true;
            }
        }

        /// <summary>
        /// Measures a distance to use as the DR minimum. It temporarily sets the instrument range
        /// to 2 and 5000 so the shot itself is not limited, then restores the shot EDM mode.
        /// ResetRangeLimit also stores 2 and 5000 as the saved limits, which the control texts
        /// replace only when OnValidateData runs.
        /// </summary>
        protected void minMeasure_Click(object sender, EventArgs e)
        {
            //store the original setttings to restore later
            InstrumentsInterface.EdmModes origMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            
            //set DR Setting temporaryly so that the shooting range is unbound
            ResetRangeLimit(2, 5000);

            //prepare to call measurement workflow
            IWorkflow searchTargetWorkflow = WorkflowManager.Instance.CreateWorkflow(
                WORKFLOW_TYPE.TS_SHOT_COLLECTION);
            // The shot is not saved to the job; its data is sent back to the TS setup instead, and
            // read from the workflow's Args after it ends.
            searchTargetWorkflow.Args.SetData(DataID.RECORDSHOT_SAVEDATATOJOB, false);
            searchTargetWorkflow.Args.SetData(DataID.RECORDSHOT_REDIRECTSHOTDATATOTSSETUP, true);
            
            //measure min DR distance
            bool bExecSearchSuccess = ExecuteWorkflow(searchTargetWorkflow);

            // The shot EDM mode is set to DR and then restored to the saved mode, on both the
            // failure and the success path.
            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.MODE_DR);

            // On failure or cancel, the min control keeps its old text.
            if (!bExecSearchSuccess)
            {
                //restore the original setttings
                InstrumentsInterface.TheInstruments.SetShotEdmMode(origMode);
                return;
            }
            // The slope distance of the shot becomes the new minimum, formatted with three
            // decimals.
            TSShotData shotdata = (TSShotData)searchTargetWorkflow.Args.GetData(DataID.RECORDSHOT_TSSHOTDATA);
            m_minRangeCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(
                Framework.Converter.DoubleFormatTypes.Length_3_Decimals).ToString(
                shotdata.m_dSlopeDistance);

            //restore the original setttings
            InstrumentsInterface.TheInstruments.SetShotEdmMode(origMode);

        }

        /// <summary>
        /// Same sequence as minMeasure_Click, but the measured slope distance is written into the
        /// max-range control.
        /// </summary>
        protected void maxMeasure_Click(object sender, EventArgs e)
        {
            //store the original setttings to restore later
            InstrumentsInterface.EdmModes origMode = InstrumentsInterface.TheInstruments.ShotEdmMode;

            //set DR Setting temporaryly so that the shooting range is unbound
            ResetRangeLimit(2, 5000);

            //prepare to call measurement workflow
            IWorkflow searchTargetWorkflow = WorkflowManager.Instance.CreateWorkflow(
                WORKFLOW_TYPE.TS_SHOT_COLLECTION);
            searchTargetWorkflow.Args.SetData(DataID.RECORDSHOT_SAVEDATATOJOB, false);
            searchTargetWorkflow.Args.SetData(DataID.RECORDSHOT_REDIRECTSHOTDATATOTSSETUP, true);

            //measure max DR distance
            bool bExecSearchSuccess = ExecuteWorkflow(searchTargetWorkflow);

            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.MODE_DR);

            if (!bExecSearchSuccess)
            {
                //restore the original setttings
                InstrumentsInterface.TheInstruments.SetShotEdmMode(origMode);
                return;
            }
            TSShotData shotdata = (TSShotData)searchTargetWorkflow.Args.GetData(DataID.RECORDSHOT_TSSHOTDATA);
            m_maxRangeCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(
                Framework.Converter.DoubleFormatTypes.Length_3_Decimals).ToString(
                shotdata.m_dSlopeDistance);

            //restore the original setttings
            InstrumentsInterface.TheInstruments.SetShotEdmMode(origMode);
        }

        /// <summary>
        /// Sends the given min and max to the instrument with NLConstants.MissingValue as the third
        /// DR setting. The parameters are updated only when the instrument accepts the call.
        /// </summary>
        public void ResetRangeLimit(double dMin, double dMax)
        {
            if (InstrumentsInterface.TheInstruments.SetDRSettings(
                dMin, dMax, NLConstants.MissingValue))
            {

                SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastDrMaxDist, dMax);
                SetDoubleParamValue(WorkflowArgs.TsSetupArgs.LastDrMinDist, dMin);

            }
        }
        
        /// <summary>
        /// Returns true when the target search, or the station-setup redo, succeeds.
        /// </summary>
        public bool SearchTarget()
        {
            //check the instrument station setup 
            if (InstrumentsInterface.TheInstruments.StationSetupValid)
            {
                //show dialog because of existing station setup values
                IWorkflow redoWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_STATION_SETUP_REDO);
                // With a valid station setup, the redo workflow runs instead of the search, and
                // its result is returned.
                return ExecuteWorkflow(redoWorkflow);
            }

            //bring up search target dialog
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_SEARCH);
            // false asks the search workflow to search, not just to save its settings.
            workflow.Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, false);
            if (ExecuteWorkflow(workflow))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs the measurement with the values saved by OnValidateData. It checks lock and
        /// dual-EDM state unless angle-only applies, sets instrument and target heights, runs the
        /// shot or averaging workflow, and leaves the shot data in Args for the next workflow step.
        /// It returns false on any refusal, cancel or failed workflow.
        /// </summary>
        public bool TakeMeasurement()
        {
            //check if already locked onto target
            if(m_bIsAngleOnlyAvailable || WorkflowArgs.TsSetupArgs.LastIsAngleOnly.BoolValue == false)
            {
                // Lock checks are skipped only when angle-only is not available and
                // LastIsAngleOnly is true. A detected dual EDM echo stops the measurement with a
                // message.
                if (InstrumentsInterface.TheInstruments.GetDualEdmEchoDetectedFlag())
                {
                    MessageBoxResultType ret = ShowInfoMessage(SCS900Strings.Err_UnableToMeasureDualEdmDetected);
                    return false;
                }
                else
                {
                // Autolock has to be ON for this to mean anything
                    if (InstrumentsInterface.TheInstruments.IsAutolockOn())
                    {
                        // When autolock is on but no target is locked, OK starts a target search
                        // and Cancel stops the measurement; a failed search also stops it.
                        if (!InstrumentsInterface.TheInstruments.IsLockedOnTarget())
                        {
                            if (ShowMessageBox(SCS900Strings.Title_Info,
                                SCS900Strings.Err_TargetNotLockedFormat(
                                SCS900Strings.Btn_OK), MessageBoxType.OKCancel) == MessageBoxResultType.OK)
                            {
                                // After a successful search the measurement goes ahead without
                                // checking the lock again.
                                if (!SearchTarget())
                                    return false;
                            }
                            else
                                return false;
                        }
                    }
                }
            }

            //setup instrument settings
            if (!m_bCanHideRecheckAngleOnlyOption && !m_bIsRecheckSystem)
            {
                // Recheck runs and plain measurements with setup method 0 skip this block and
                // leave HI unchanged.
                if (InstrumentsInterface.TheInstruments.GetTsSetupHelper() != null)
                    InstrumentsInterface.TheInstruments.GetTsSetupHelper().SetInstHeight(
                        WorkflowArgs.TsSetupArgs.LastHI.DoubleValue);

                // For a benchmark, HI comes from MeasureBenchmarkHI when no control points exist
                // and from LastHI when the setup is not a resection; a resection keeps the
                // instrument's HI.
                if (m_bIsMeasureBenchmark)
                {
                    if (InstrumentsInterface.TheInstruments.GetControlPoints().Count == 0)
                        InstrumentsInterface.TheInstruments.HI = WorkflowArgs.TsSetupArgs.MeasureBenchmarkHI.DoubleValue;
                    else if (!InstrumentsInterface.TheInstruments.GetTsSetupHelper().IsResection)
                        InstrumentsInterface.TheInstruments.HI = WorkflowArgs.TsSetupArgs.LastHI.DoubleValue;
                        
                }
                else
                    InstrumentsInterface.TheInstruments.HI = WorkflowArgs.TsSetupArgs.LastHI.DoubleValue;
            }

            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing_DR ||
                m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target || 
                m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                // The target height sent to the instrument follows the same per-mode parameters as
                // the display: LastDRTargetHt for DR modes, LastAveragingModeHt for Averaging and
                // LastHR otherwise.
                InstrumentsInterface.TheInstruments.HR = WorkflowArgs.TsSetupArgs.LastDRTargetHt.DoubleValue;
            }
            else if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Averaging)
            {
                InstrumentsInterface.TheInstruments.HR = WorkflowArgs.TsSetupArgs.LastAveragingModeHt.DoubleValue;
            }
            else
            {
                InstrumentsInterface.TheInstruments.HR = WorkflowArgs.TsSetupArgs.LastHR.DoubleValue;
            }

            //Measure to the selected target regardless its type
            InstrumentsInterface.TheInstruments.SetCurrentPrismType((PrismTypes)WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue);
            //with averaging mode
            if (WorkflowArgs.TsSetupArgs.UseAveragingMode.BoolValue)
            {
                // The averaging path runs the averaging workflow and then the BK_SITE_RECHECK
                // workflow, and fails if either one fails.
                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_AVERAGING_MODE);
                // Angle-only on a new point asks the averaging workflow to save settings only.
                if (!m_bIsAngleOnlyAvailable &&
                    WorkflowArgs.TsSetupArgs.LastIsAngleOnly.BoolValue == true &&
                    WorkflowArgs.ControlPointArgs.ExistingPoint.BoolValue == false)
                    wf.Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, true);
                else
                    wf.Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, false);
                if (!ExecuteWorkflow(wf))
                {
                    return false;
                }

                IWorkflow bkSiteRecheckWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.BK_SITE_RECHECK);
                if (!ExecuteWorkflow(bkSiteRecheckWf))
                {
                    return false;
                }

                // The single shot and the list of repeated shots are copied from the averaging
                // workflow into this task's Args.
                TSShotData shotdata = (TSShotData)wf.Args.GetData(DataID.RECORDSHOT_TSSHOTDATA);
                List<TsRepShotData> shotlist = (List<TsRepShotData>)wf.Args.GetData(DataID.RECORDSHOT_TSREPSHOTDATALIST);

                Args.SetData(DataID.RECORDSHOT_TSSHOTDATA, shotdata);
                Args.SetData(DataID.RECORDSHOT_TSREPSHOTDATALIST, shotlist);
            }
            else
            {
                // The single-shot path uses shot collection without saving to the job.
                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_SHOT_COLLECTION);

                // SaveSettingsOnly is set to true for angle-only on a new point, and for
                // angle-only on an existing point used for station setup. Every other case
                // performs a normal shot.
                wf.Args.SetData(DataID.RECORDSHOT_SAVEDATATOJOB, false);

                //if doing angle only or doing control point, no target search 

                if (!m_bIsAngleOnlyAvailable &&
                    WorkflowArgs.TsSetupArgs.LastIsAngleOnly.BoolValue == true &&
                    WorkflowArgs.ControlPointArgs.ExistingPoint.BoolValue == false)
                    wf.Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, true);
                else if (!m_bIsAngleOnlyAvailable &&
                    WorkflowArgs.TsSetupArgs.LastIsAngleOnly.BoolValue == true &&
                    WorkflowArgs.ControlPointArgs.ExistingPoint.BoolValue == true &&
                    WorkflowArgs.ControlPointArgs.StationSetup.BoolValue == true)
                    wf.Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, true);
                else
                    wf.Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, false);

                if (!ExecuteWorkflow(wf))
                {
                    return false;
                }

                // Read after a successful run; the cast expects the workflow to have stored a
                // TSShotData under this id.
                TSShotData shotdata = (TSShotData)wf.Args.GetData(DataID.RECORDSHOT_TSSHOTDATA);

                //store the shot data 
                //the data will be picked up by the calc workflow
                Args.SetData(DataID.RECORDSHOT_TSSHOTDATA, shotdata);
                // The repeated-shot list is cleared, so a list stored by an earlier averaging run
                // is not passed on with a single shot.
                Args.SetData(DataID.RECORDSHOT_TSREPSHOTDATALIST, null);
            }

            return true;
        }

        /// <summary>
        /// Runs when the user triggers the action. DR modes first check the saved range and push
        /// the DR settings to the instrument; then the measurement runs.
        /// </summary>
        protected override bool OnAction()
        {
            if (m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_Standing_DR || m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DR_Target || m_measureModeCtrl.SelectedItem == SCS900Strings.Menu_DRAveraging)
            {
                // Uses the saved parameters, not the control texts. Equal values fail as well, for
                // example min 50 and max 50.
                if (WorkflowArgs.TsSetupArgs.LastDrMinDist.DoubleValue >= WorkflowArgs.TsSetupArgs.LastDrMaxDist.DoubleValue)
                {
                    ShowErrorMessage(SCS900Strings.Err_MinDistGreaterThanMax);
                    return false;
                }
                // The DR settings go to the instrument before the shot, so it measures with the
                // saved weak-signal and limit values.
                SetDRSettingsToInstrument();
            }
            // The result of TakeMeasurement becomes the action result.
            if (TakeMeasurement())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the saved DR settings to the instrument: weak-signal mode when supported, and the
        /// range and standard-deviation values when either capability is supported.
        /// </summary>
        private void SetDRSettingsToInstrument()
        {
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.WeakSignal))
            {
                InstrumentsInterface.TheInstruments.SetWeakSignalMode(WorkflowArgs.TsSetupArgs.UseWeakSignal.BoolValue);
            }
            // If only one of the two capabilities is reported, all three saved values are still
            // sent in one call.
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.RangeLimitControl) ||
                InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.StandardDeviationLimitControl))
            {
                InstrumentsInterface.TheInstruments.SetDRSettings(WorkflowArgs.TsSetupArgs.LastDrMinDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrMaxDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrStdDev.DoubleValue);
            }

        }

        /// <summary>
        /// Opens the custom prism workflow and then shows whichever target type it leaves in
        /// ChangeTargetType.
        /// </summary>
        private void m_targetTypeCtrl_ButtonClicked(object sender, EventArgs arg)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_CUSTOM_PRISM);

            // The workflow result is not checked; the display is refreshed from the parameter
            // either way.
            ExecuteWorkflow(workflow);

            m_targetTypeCtrl.ValueText = InstrumentsInterface.TheInstruments.GetPrismName(
                (PrismTypes)(WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue));

            // Only the height label is switched between slope and target height here; the height
            // text keeps its current value.
            if (WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)EnumPrismType.PRISM_NO_PRISM)
            {
                m_targetHeightCtrl.LabelText = SCS900Strings.lbl_SlopeHeight;
            }
            else
            {
                m_targetHeightCtrl.LabelText = SCS900Strings.Lbl_TargetHeight;
            }
            // Redraws so the new name and label show at once.
            RefreshPanelDisplay();
        }

        /// <summary>
        /// Clears the DR height control and the capability-dependent DR controls before the base
        /// teardown; the other control references keep their values.
        /// </summary>
        protected override void OnDestroyPanel()
        {
            m_targetHeightStandingDR1Ctrl = null;
            m_weakSignalCtrl = null;
            m_minRangeCtrl = null;
            m_maxRangeCtrl = null;
            m_standardDeviationCtrl = null;
            // The base teardown runs after the fields are cleared.
            base.OnDestroyPanel();
        }


    }//TakeMeasurementTask
}
