/*
 * Gives coordinate-geometry tasks a map-driven base. A tap on the map is resolved to a stored
 * point, DXF line point, polyline, road, segment or free location, and handed to the derived
 * task's ICogoModel. The top panel, the OK button and the temporary map objects are then refreshed
 * from that model. Derived classes choose what can be picked through the Enable/Disable selection
 * methods, supply the model and the two default rows of text, and override hooks such as OnReset,
 * OnSaveData, OnUseList and OnChangeSetting. Accept verifies the model, builds a final report (on
 * a wait-box command when the model allows it) and opens the report workflow. Three static handler
 * tables, shared by every instance, let the icon help screen trigger actions this class does not
 * own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet {
    // Base class for cogo tasks that pick points, lines and segments on the map
    public abstract class BaseCogoTask : MapBasedWorkflowTaskWithTopControls {
        #region --------- Data ---------
        /// <summary>
        /// Title text kept here so it survives while the title control does not exist yet;
        /// OnUpdateFirstTopControl copies it into the control when the control is built.
        /// </summary>
        private NLSmartString m_topTitle;
        /// <summary>
        /// Prompt text for the second row, cached the same way as the title and applied when
        /// OnUpdateSecondTopControl creates the prompt control.
        /// </summary>
        private NLSmartString m_topText;
        #endregion

        #region --------- Controls ---------
        /// <summary>
        /// These controls are created lazily by the OnUpdate*TopControl and Add*Button methods and
        /// reset to null in OnDestroy, so they are rebuilt on the next update.
        /// </summary>
        private IGCStaticTextControl m_topTitleText;
        private IGCStaticTextControl m_topPromptText;
        private IGCBitmapButtonControl m_resetButton;
        private IGCBitmapButtonControl m_undoButton;
        private IGCBitmapButtonControl m_helpButton;
        private IGCBitmapButtonControl m_listButton;
        private IGCBitmapButtonControl m_settingButton;
        #endregion

        #region --------- More Data ---------
        /// <summary>
        /// Visibility flags read by the top-control builders; each ShouldShow* setter writes its
        /// flag and, once the button exists, the button's Visible state.
        /// </summary>
        private bool m_showListButton;
        private bool m_showHelpButton;
        private bool m_showUndoButton;
        private bool m_showResetButton;
        private bool m_showSettingButton;
        /// <summary>
        /// When true, a tap that selects nothing becomes a LocationPoint at the tapped location,
        /// and SearchRadius switches to a device-based radius.
        /// </summary>
        private bool m_freePointPickEnabled;
        /// <summary>
        /// Bit mask of PointSelectionTypes passed to the point search; PointSelectionTypes.None
        /// turns point picking off, and the constructor's uint.MaxValue sets every bit.
        /// </summary>
        private uint m_pointSelectionTypes;
        /// <summary>
        /// Bit mask of PolylineType values for whole-line picking; PolylineType.None disables it.
        /// </summary>
        private uint m_lineSelectionTypes;
        /// <summary>
        /// When set, picking a whole line also feeds each of its vertices to the model before the
        /// line itself.
        /// </summary>
        private bool m_linePointSelectionEnabled;
        /// <summary>
        /// Bit mask of PolylineType values for single-segment picking; OnNewMapPosition only uses
        /// it when whole-line picking is off, because m_lineSelectionTypes takes priority.
        /// </summary>
        private uint m_lineSegmentSelectionTypes;
        /// <summary>
        /// When segment picking is active, limits candidate polylines to those whose segment
        /// nearest the tap is an IGCArcSegment.
        /// </summary>
        private bool m_lineSegmentArcOnly;
        private bool m_roadSelectionEnalbed;
        private bool m_dxfPointPickEnabled;
        /// <summary>
        /// When true, OnUpdateData builds a view report as soon as the model is ready and shows its
        /// group names in the top rows.
        /// </summary>
        private bool m_ShouldGenerateReportWhenReady;
        #endregion

        #region --------- Life Help icon handlers ---------
        /// <summary>
        /// Static, so registrations are shared by every cogo task and outlive a single instance
        /// until the matching Clear method sets the table to null. liveHelpIconHandler searches the
        /// task table first, then the workflow table, then the special task table.
        /// </summary>
        private static Dictionary <UIBitmapButton, EventHandler> m_taskEventHandlerTable;
        private static Dictionary <UIBitmapButton, EventHandler> m_workflowEventHandlerTable;
        private static Dictionary <UIBitmapButton, EventHandler> m_spTaskEventHandlerTable;
        #endregion

        /// <summary>
        /// Default title row, restored by UpdateTopText whenever the model is not ready to save.
        /// </summary>
        protected abstract NLSmartString InitFirstRowText {
            get;
        }

        protected abstract NLSmartString InitSecondRowText {
            get;
        }

        /// <summary>
        /// Model that receives every pick; several paths stop early when it is null.
        /// OnUpdatePlanObjects, OnUpdateXSectionObjects and the report command also cast it to
        /// IMapModel, which throws InvalidCastException if the model does not implement that
        /// interface.
        /// </summary>
        protected abstract ICogoModel DataModel {
            get;
        }

        protected override bool ShouldShowKeyboard {
            get { return false; }
        }

        public override NLSmartString TaskName {
            get { return NLSmartString.Empty; }
        }

        protected override bool HasZoomToHereButton() {
            return false;
        }

        protected override bool HasXSectionButton() {
            return false;
        }

        protected override bool HasVProfileButton() {
            return false;
        }

        /// <summary>
        /// Two rows: the first holds the title with the help, reset, undo and setting buttons, the
        /// second holds the prompt with the list button.
        /// </summary>
        protected override int NumberOfTopControls {
            get {
                return 2;
            }
        }

        protected bool ShouldGenerateReportWhenReady {
            get {
                return m_ShouldGenerateReportWhenReady;
            }
            set {
                m_ShouldGenerateReportWhenReady = value;
            }
        }

        /// <summary>
        /// The setter can run before the button exists, as it does in the constructor; then only
        /// the flag is stored, and AddListButton uses it as the initial visibility.
        /// </summary>
        protected bool ShouldShowListButton {
            get {
                return m_showListButton;
            }
            set {
                m_showListButton = value;
                if (m_listButton != null) {
                    m_listButton.Visible = value;
                }
            }
        }

        /// <summary>
        /// Besides toggling an existing button, this flag decides whether OnUpdateFirstTopControl
        /// adds the help button at all; a newly created help button starts visible.
        /// </summary>
        protected bool ShouldShowHelpButton {
            get {
                return m_showHelpButton;
            }
            set {
                m_showHelpButton = value;
                if (m_helpButton != null) {
                    m_helpButton.Visible = value;
                }
            }
        }

        /// <summary>
        /// A newly created undo button starts hidden whatever this flag says; OnUpdateData then
        /// shows or hides it from the model's initial state.
        /// </summary>
        protected bool ShouldShowUndoButton {
            get {
                return m_showUndoButton;
            }
            set {
                m_showUndoButton = value;
                if (m_undoButton != null) {
                    m_undoButton.Visible = value;
                }
            }
        }

        /// <summary>
        /// Like the undo button, a new reset button starts hidden and is made visible by
        /// OnUpdateData once the model leaves its initial state.
        /// </summary>
        protected bool ShouldShowResetButton {
            get {
                return m_showResetButton;
            }
            set {
                m_showResetButton = value;
                if (m_resetButton != null) {
                    m_resetButton.Visible = value;
                }
            }
        }

        /// <summary>
        /// Defaults to false in the constructor, so the setting button and its live-help
        /// registration appear only when a derived task turns this on before the top controls are
        /// built.
        /// </summary>
        protected bool ShouldShowSettingButton {
            get {
                return m_showSettingButton;
            }
            set {
                m_showSettingButton = value;
                if (m_settingButton != null) {
                    m_settingButton.Visible = value;
                }
            }
        }

        /// <summary>
        /// True when any point type bit is set in the mask.
        /// </summary>
        protected bool PointSelectionEnabled {
            get {
                return m_pointSelectionTypes != (uint)PointSelectionTypes.None;
            }
        }

        protected bool LineSelectionEnabled {
            get {
                return m_lineSelectionTypes != (uint)PolylineType.None;
            }
        }

        protected bool LinePointSelectionEnabled {
            get {
                return m_linePointSelectionEnabled;
            }
        }

        /// <summary>
        /// True when segment picking has a non-empty type mask, whether or not whole-line picking
        /// is also on.
        /// </summary>
        protected bool LineSegmentSelectionEnabled {
            get {
                return m_lineSegmentSelectionTypes != (uint)PolylineType.None;
            }
        }

        protected bool RoadSelectionEnabled {
            get {
                return m_roadSelectionEnalbed;
            }
        }

        protected bool DXFPointPickEnabled {
            get {
                return m_dxfPointPickEnabled;
            }
        }
        
        /// <summary>
        /// With free point picking on, the radius is one line-thickness width in device pixels
        /// converted to map units. It uses the touch thickness when the platform's internal name
        /// matches the WinMo application name, and the thick width otherwise. Without free picking
        /// the base radius is used. The same radius bounds the DXF line point search in
        /// SelectPointOrLineFromLoc.
        /// </summary>
        public override double SearchRadius {
            get {
                if (m_freePointPickEnabled) {
                    if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, WinMo_App.c_WinMo_App_Name) == 0) {
                        return CurrentMapControl.DeviceDistanceToView((int)LineThickness.LineThicknessTouch);
                    } else {
                        return CurrentMapControl.DeviceDistanceToView((int)LineThickness.LineThicknessThick);
                    }
                } else {
                    return base.SearchRadius;
                }
            }
        }

        #region --------- Life Cycle Functions ---------
        /// <summary>
        /// Defaults are free picking and DXF point picking on, every point type selectable, and
        /// lines, segments and roads off. The button flags are set before any control exists, so
        /// they only take effect when the top controls are built.
        /// </summary>
        public BaseCogoTask(IWorkflowArgs args)
            : base(args) {
                m_freePointPickEnabled = true;
                m_pointSelectionTypes = uint.MaxValue;
                m_lineSelectionTypes = (uint)PolylineType.None;
                m_linePointSelectionEnabled = false;
                m_lineSegmentSelectionTypes = (uint)PolylineType.None;
                m_roadSelectionEnalbed = false;
                m_dxfPointPickEnabled = true;
                m_lineSegmentArcOnly = false;

                ShouldShowResetButton = true;
                ShouldShowSettingButton = false;
                ShouldShowHelpButton = true;
                SetCancelButtonText(SCS900Strings.Btn_Close);
                ShouldShowListButton = true;
                ShouldGenerateReportWhenReady = true;
                ShouldShowUndoButton = true;
        }

        /// <summary>
        /// Keeps the current DXF point pick setting; use the three-argument overload to change it.
        /// </summary>
        protected void EnablePointSelection(uint pointSelectionTypes, bool bFreePointPickEnabled) {
            m_pointSelectionTypes = pointSelectionTypes;
            m_freePointPickEnabled = bFreePointPickEnabled;
        }

        protected void EnablePointSelection(uint pointSelectionTypes, bool bFreePointPickEnabled, bool bDXFPointPickEnabled) {
            m_pointSelectionTypes = pointSelectionTypes;
            m_freePointPickEnabled = bFreePointPickEnabled;
            m_dxfPointPickEnabled = bDXFPointPickEnabled;
        }

        /// <summary>
        /// Leaves the DXF flag unchanged, but SelectPointOrLineFromLoc only searches DXF points
        /// when point types are set, so DXF picking stops as well.
        /// </summary>
        protected void DisablePointSelection() {
            m_pointSelectionTypes = (uint)PointSelectionTypes.None;
            m_freePointPickEnabled = false;
        }

        /// <summary>
        /// This overload makes line vertices selectable.
        /// </summary>
        protected void EnableLineSelection(uint lineSelectionTypes) {
            EnableLineSelection(lineSelectionTypes, true);
        }

        protected void EnableLineSelection(uint lineSelectionTypes, bool bLinePointSelectionEnabled) {
            m_lineSelectionTypes = lineSelectionTypes;
            m_linePointSelectionEnabled = bLinePointSelectionEnabled;
        }

        protected void DisableLineSelection() {
            m_lineSelectionTypes = (uint)PolylineType.None;
            m_linePointSelectionEnabled = false;
        }

        /// <summary>
        /// Does not touch whole-line settings; if whole-line picking is also enabled, it takes
        /// priority over segment picking in OnNewMapPosition.
        /// </summary>
        protected void EnableLineSegmentSelection(uint lineSegmentSelectionTypes, bool bLineSegmentArcOnly) {
            m_lineSegmentSelectionTypes = lineSegmentSelectionTypes;
            m_lineSegmentArcOnly = bLineSegmentArcOnly;
        }

        protected void EnableLineSegmentSelection(uint lineSegmentSelectionTypes) {
            EnableLineSegmentSelection(lineSegmentSelectionTypes, false);
        }

        /// <summary>
        /// Leaves m_lineSegmentArcOnly as it was; it is only read while segment picking is enabled.
        /// </summary>
        protected void DisableLineSegmentSelection() {
            m_lineSegmentSelectionTypes = (uint)PolylineType.None;
        }

        protected void EnableRoadSelection() {
            m_roadSelectionEnalbed = true;
        }

        protected void DisableRoadSelection() {
            m_roadSelectionEnalbed = false;
        }

        /// <summary>
        /// Restores both rows to the derived task's default text, replacing any report names
        /// written by OnUpdateData.
        /// </summary>
        private void UpdateTopText() {
            SetTitleText(InitFirstRowText);
            SetPromptText(InitSecondRowText);
        }

        /// <summary>
        /// The OK button stays hidden until OnUpdateData sees the model ready to save. DXF caching
        /// is turned on for the task's lifetime and turned off again in OnDestroy.
        /// </summary>
        protected override void OnInit() {
            SetActionButtonText(SCS900Strings.Btn_Accept);

            ShowOkButton(false);

            SCS900DxfUnmanaged.SCS900DxfUnmanagedLib.EnableCache(true);
            
            UpdateTopText();
        }

        /// <summary>
        /// Control references are dropped so that a later build of the top controls creates fresh
        /// controls instead of reusing those of the destroyed panel.
        /// </summary>
        protected override void OnDestroy() {
            SCS900DxfUnmanaged.SCS900DxfUnmanagedLib.EnableCache(false);

            m_helpButton = null;
            m_listButton = null;
            m_resetButton = null;
            m_undoButton = null;
            m_settingButton = null;
            m_topPromptText = null;
            m_topTitleText = null;
        }

        protected override void OnCancel() {

        }

        protected virtual void OnSaveData() {

        }
        #endregion

        /// <summary>
        /// Marks the model for a final report, verifies it, generates the report, then opens the
        /// report workflow with it. A verification message is shown whenever one is returned, even
        /// when verification passes. Every path returns false; OnSaveData runs only when the report
        /// workflow returns true.
        /// </summary>
        protected override bool OnAction() {
            ICogoModel dataModel = DataModel;

            dataModel.ReportType = ReportType.FinalReport;
            NLSmartString cError;
            bool bVerified = DataModel.VerifyReportData(out cError);
            if (cError != null) {
                ShowErrorMessage(cError);
            }
            if (!bVerified) {
                return false;
            }

            // Cancellable models run generation on ReportGenerationCommand, which shows the
            // model's progress message while it waits; an unsuccessful command aborts the action.
            // Other models generate synchronously.
            Report report;
            if (DataModel.IsCancellableReportGeneration) {
                ReportGenerationCommand commmand = new ReportGenerationCommand(this);
                RunCommandUntilFinish(commmand);
                if (!commmand.IsSuccess) {
                    return false;
                }
                report = commmand.Report;
            } else {
                report = DataModel.GenerateReport();
            }

            // A null report means generation failed; the model's last report error is shown if it
            // has one.
            if (report == null) {
                cError = DataModel.GetLastReportErrorMsg();
                if (cError != null) {
                    ShowErrorMessage(cError);
                }
                return false;
            }

            IWorkflow reportWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_REPORT);
            reportWorkflow.Args.SetData(WorkflowParameterKey.WORKFLOW_PARAM_REPORT, report);
            if (ExecuteWorkflow(reportWorkflow)) {
                OnSaveData();
            }

            return false;
        }

        /// <summary>
        /// The button is created once per task instance with its click handler. It is then added to
        /// the row only if it is not already there, so repeated top-control refreshes neither stack
        /// duplicates nor attach the handler twice.
        /// </summary>
        protected void AddResetButton(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_resetButton == null) {
                m_resetButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Button_Reset);
                m_resetButton.Visible = false;
                m_resetButton.Click += new EventHandler(HandleResetButtonClick);
            }

            if (!topControl.ContainsControl(m_resetButton)) {
                topControl.AddRightControl(m_resetButton);
            }
        }

        protected void AddUndoButton(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_undoButton == null) {
                m_undoButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Button_Undo);
                m_undoButton.Visible = false;
                m_undoButton.Click += new EventHandler(HandleUndoButtonClick);
            }

            if (!topControl.ContainsControl(m_undoButton)) {
                topControl.AddRightControl(m_undoButton);
            }
        }

        /// <summary>
        /// Same create-once and add-once pattern as AddResetButton, but the help button starts
        /// visible.
        /// </summary>
        protected void AddHelpButton(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_helpButton == null) {
                m_helpButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Button_Help);
                m_helpButton.Visible = true;
                m_helpButton.Click += new EventHandler(HelpButton_Click);
            }

            if (!topControl.ContainsControl(m_helpButton)) {
                topControl.AddRightControl(m_helpButton);
            }
        }

        protected void AddListButton(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_listButton == null) {
                m_listButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Button_OptionList);
                m_listButton.Visible = ShouldShowListButton;
                m_listButton.Click += new EventHandler(ListButton_Click);
            }

            if (!topControl.ContainsControl(m_listButton)) {
                topControl.AddRightControl(m_listButton);
            }
        }

        /// <summary>
        /// Besides the click handler, the setting handler is registered in the static task table so
        /// the icon help screen can open settings. Because AddLiveHelpIconEventForTask checks
        /// ContainsKey, the first handler registered for Button_Setting2 stays until the table is
        /// cleared.
        /// </summary>
        protected void AddSettingButton(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_settingButton == null) {
                m_settingButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Button_Setting2);
                m_settingButton.Visible = ShouldShowSettingButton;
                m_settingButton.Click += new EventHandler(SettingButton_Click);
                AddLiveHelpIconEventForTask(UIBitmapButton.Button_Setting2, new EventHandler(SettingButton_Click));
            }

            if (!topControl.ContainsControl(m_settingButton)) {
                topControl.AddRightControl(m_settingButton);
            }
        }

        /// <summary>
        /// The title control is created once and seeded from the cached m_topTitle. Buttons are
        /// added only when their ShouldShow flag is set at build time, so turning a flag on later
        /// affects only buttons that already exist, or the next build.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_topTitleText == null) {
                m_topTitleText = UIFactory.CreateStaticTextControl();
                m_topTitleText.StaticText = m_topTitle;
                m_topTitleText.IsMultiLine = true;
            }
            topControl.AddLeftControl(m_topTitleText);

            if (ShouldShowHelpButton) {
                AddHelpButton(topControl, UIFactory);
            }

            if (ShouldShowResetButton) {
                AddResetButton(topControl, UIFactory);
            }

            if (ShouldShowUndoButton) {
                AddUndoButton(topControl, UIFactory);
            }

            if (ShouldShowSettingButton) {
                AddSettingButton(topControl, UIFactory);
            }
        }

        /// <summary>
        /// The list button is only added here, so ShouldShowListButton must be true when the second
        /// row is built for the button to appear.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            if (m_topPromptText == null) {
                m_topPromptText = CurrentUIFactory.CreateStaticTextControl();
                m_topPromptText.StaticText = m_topText;
                m_topPromptText.IsMultiLine = true;
            }
            topControl.AddLeftControl(m_topPromptText);

            if (ShouldShowListButton) {
                AddListButton(topControl, UIFactory);
            }
        }

        /// <summary>
        /// Called after every change to the model. It sets the OK button and top text by readiness,
        /// shows reset and undo only outside the initial state, and refreshes top controls only
        /// when something changed. It then redraws the temporary objects for the current map mode.
        /// </summary>
        protected virtual void OnUpdateData() {

            ICogoModel dataModel = DataModel;
            if (dataModel == null) return;
            bool needUpdateTopText = false;
            bool needCancelCommand = false;
            if (DataModel.IsReadyToSave) {
                ShowOkButton(true);

                // A ViewReport is generated and disposed only to read its group names. With one
                // group, its name becomes the prompt; with two, the first becomes the title and
                // the second the prompt, so both rows need a refresh. Any other count leaves the
                // text untouched.
                if (ShouldGenerateReportWhenReady) {
                    DataModel.ReportType = ReportType.ViewReport;
                    Report report = DataModel.GenerateReport();
                    if (report != null) {
                        List<ReportGroupItem> reportItems = report.GetReportGroupItems().ToList<ReportGroupItem>();

                        if (reportItems.Count == 1) {
                            SetPromptText(reportItems[0].Name);
                            needUpdateTopText = true;
                        } else if (reportItems.Count == 2) {
                            SetTitleText(reportItems[0].Name);
                            SetPromptText(reportItems[1].Name);
                            needCancelCommand = true;
                            needUpdateTopText = true;
                        }

                        report.Dispose();
                    }
                }
            } else {
                ShowOkButton(false);
                UpdateTopText();
            }

            // In the initial state the reset and undo buttons are hidden, otherwise they are shown
            if (DataModel.IsIntialState) {
                // Visibility is written only when it differs, so the top controls are refreshed
                // only on a real change; buttons not created yet are skipped.
                if (m_resetButton != null && m_resetButton.Visible) {
                    m_resetButton.Visible = false;
                    needCancelCommand = true;
                }
                if (m_undoButton != null && m_undoButton.Visible) {
                    m_undoButton.Visible = false;
                    needCancelCommand = true;
                }
            } else {
                if (m_resetButton != null && !m_resetButton.Visible) {
                    m_resetButton.Visible = true;
                    needCancelCommand = true;
                }

                if (m_undoButton != null && !m_undoButton.Visible) {
                    m_undoButton.Visible = true;
                    needCancelCommand = true;
                }
            }

            // A visibility change or a title change refreshes both rows, while a prompt-only
            // change refreshes just the second row. When both flags are set, both refreshes run,
            // and the panel is redrawn once afterwards.
            if (needCancelCommand) {
                TopControlType[] refreshType = new TopControlType[] {
    					               TopControlType.BothTopControls
    				    };
                RefreshTopControls(refreshType);

            }
            if (needUpdateTopText) {
                TopControlType[] refreshType = new TopControlType[] {
    					               TopControlType.SecondTopControl
    				    };
                RefreshTopControls(refreshType);
            }
            if (needUpdateTopText || needCancelCommand) {
                RefreshPanelDisplay();
            }

            // Only plan and cross-section views have temporary objects; any other map mode skips
            // the redraw.
            if (CurrentMap != null) {
                if (CurrentMap.MapMode == eMapViewMode.Plan) {
                    UpdatePlanObjects();
                } else if (CurrentMap.MapMode == eMapViewMode.XSection) {
                    UpdateXSectionObjects();
                }
            }
        }

        #region --------- Handle icon help related task event ---------
        /// <summary>
        /// Target for PerformAction in HelpButton_Click; it is set to this task the first time it
        /// is needed.
        /// </summary>
        private IActionRunner m_actionRunner;
        private IActionRunner ActionRunner {
            get { return m_actionRunner; }
            set { m_actionRunner = value; }
        }
        /// <summary>
        /// Opens the icon help workflow with the visible help icons. The shared
        /// IconHelpArgs.iconType is cleared to Button_None first, so a selection left from an
        /// earlier help session is not taken for a new one; Button_None after the workflow means
        /// nothing was chosen.
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e) {
            IWorkflow iconHelpWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_ICON_HELP);
            iconHelpWorkflow.Args.SetData(WorkflowParameterKey.WORKFLOW_PARAM_ICONHELP_LIST, GetHelpIconList());
            WorkflowArgs.IconHelpArgs.iconType = UIBitmapButton.Button_None;
            ExecuteWorkflow(iconHelpWorkflow);

            UIBitmapButton selectedButtonType = WorkflowArgs.IconHelpArgs.iconType;
            if (selectedButtonType == UIBitmapButton.Button_None) {
                return;
            }

            if (ActionRunner == null) {
                ActionRunner = this;
            }
            // Run the action in the UI thread
            ActionRunner.PerformAction(delegate {
                // If neither this class nor the static tables handle the chosen icon, the button
                // is activated on the left bar instead.
                if (!liveHelpIconHandler(WorkflowArgs.IconHelpArgs.iconType, sender, e)) {
                    ActivateLeftBarButton(WorkflowArgs.IconHelpArgs.iconType);
                }
            }, false);
        }

        /// <summary>
        /// Returns true when the icon was handled. List, undo and reset map to this task's own
        /// handlers. Other icons are looked up in the three static tables in order, and the first
        /// table with a non-null handler runs it and ends the search.
        /// </summary>
        private bool liveHelpIconHandler(UIBitmapButton buttonType, object sender, EventArgs e) {
            //we first registered all workflow action in the hash table
            //we then looked for whether it can be handled inside the hash table
            switch (buttonType) {
                case UIBitmapButton.Button_OptionList:
                    ListButton_Click(sender, e);
                    return true;
                case UIBitmapButton.Button_Undo:
                    HandleUndoButtonClick(sender, e);
                    return true;
                case UIBitmapButton.Button_Reset:
                    HandleResetButtonClick(sender, e);
                    return true;
                default:
                    if (checkHashTable(buttonType, m_taskEventHandlerTable)) {
                        return true;
                    }
                    if (checkHashTable(buttonType, m_workflowEventHandlerTable)) {
                        return true;
                    }
                    if (checkHashTable(buttonType, m_spTaskEventHandlerTable)) {
                        return true;
                    }
                    return false;
            }
        }

        /// <summary>
        /// A missing table, a missing key and a null handler all count as not handled. The handler
        /// is invoked with a null sender and null arguments, so registered handlers must not depend
        /// on them.
        /// </summary>
        private bool checkHashTable(UIBitmapButton buttonType, Dictionary<UIBitmapButton, EventHandler> eventHandlerTable) {
            EventHandler eventHandler;
            if (eventHandlerTable == null || !eventHandlerTable.TryGetValue(buttonType, out eventHandler) || eventHandler == null) {
                return false;
            }
            eventHandler(null, null);
            return true;
        }

        /// <summary>
        /// register event handler to global event table. if handler is in the table, it will execute firstly in liveHelpIconHandler function.
        /// </summary>
        /// <param name="buttonType">button event</param>
        /// <param name="eventHandler">event handler</param>
        public static void AddLiveHelpIconEventForTask(UIBitmapButton buttonType, EventHandler eventHandler) {
            // The table is created on first use, since ClearTaskEventHandlerTable sets it back to
            // null; an existing key is kept, so a second registration for the same button is
            // ignored.
            if (m_taskEventHandlerTable == null) {
                m_taskEventHandlerTable = new Dictionary<UIBitmapButton, EventHandler>();
            }
            if (!m_taskEventHandlerTable.ContainsKey(buttonType)) {
                m_taskEventHandlerTable.Add(buttonType, eventHandler);
            }
        }

        /// <summary>
        /// clear all the registered task event handler
        /// </summary>
        public static void ClearTaskEventHandlerTable() {
            // Dropping the whole static table discards the handlers registered by every task, not
            // just the current one.
            m_taskEventHandlerTable = null;
        }

        /// <summary>
        /// register event handler to workflow global event table. if handler is in the table, it will execute secondly in liveHelpIconHandler function.
        /// </summary>
        /// <param name="buttonType">button event</param>
        /// <param name="eventHandler">event handler</param>
        public static void AddWorkflowLiveHelpIconEvent(UIBitmapButton buttonType, EventHandler eventHandler) {
            // Created on first use like the task table; the first handler registered for a button
            // wins.
            if (m_workflowEventHandlerTable == null) {
                m_workflowEventHandlerTable = new Dictionary<UIBitmapButton, EventHandler>();
            }
            if (!m_workflowEventHandlerTable.ContainsKey(buttonType)) {
                m_workflowEventHandlerTable.Add(buttonType, eventHandler);
            }
        }

        /// <summary>
        /// clear all the registered workflow event handler
        /// </summary>
        public static void ClearWorkflowEventHandlerTable() {
            // Clears workflow registrations for every task at once, since the table is static.
            m_workflowEventHandlerTable = null;
        }

        /// <summary>
        /// register event handler to special task global event table. if handler is in the table, it will execute thirdly in liveHelpIconHandler function.
        /// </summary>
        /// <param name="buttonType">button event</param>
        /// <param name="eventHandler">event handler</param>
        public static void AddSpTaskLiveHelpIconEvent(UIBitmapButton buttonType, EventHandler eventHandler) {
            // Same lazy creation and first-registration-wins rule as the other two tables.
            if (m_spTaskEventHandlerTable == null) {
                m_spTaskEventHandlerTable = new Dictionary<UIBitmapButton, EventHandler>();
            }
            if (!m_spTaskEventHandlerTable.ContainsKey(buttonType)) {
                m_spTaskEventHandlerTable.Add(buttonType, eventHandler);
            }
        }

        /// <summary>
        /// clear all the registered special task event handler
        /// </summary>
        public static void ClearSpTaskEventHandlerTable() {
            m_spTaskEventHandlerTable = null;
        }
        #endregion

        /// <summary>
        /// Undo and reset both refresh the model-driven display through OnUpdateData, then redraw
        /// plan objects directly.
        /// </summary>
        void HandleUndoButtonClick(object sender, EventArgs e) {
            DataModel.Undo();
            OnUpdateData();
            UpdatePlanObjects();
        }

        private void HandleResetButtonClick(object sender, EventArgs e) {
            // The model is reset before OnReset, so a derived task sees the cleared model state in
            // its hook.
            DataModel.Reset();
            OnReset();
            OnUpdateData();
            UpdatePlanObjects();
        }

        protected virtual void OnReset() {
        }

        void ListButton_Click(object sender, EventArgs e) {
            OnUseList();
        }

        void SettingButton_Click(object sender, EventArgs e) {
            OnChangeSetting();
        }

        /// <summary>
        /// Returns false when the model is missing or rejects the point, showing the model's error
        /// message when one is given.
        /// </summary>
        protected bool OnAddNewPoint(IGCPoint point) {
            ICogoModel cogoModel = DataModel;
            if (cogoModel == null) return false;
            NLSmartString cError;
            bool bReady = DataModel.AddNewPoint(point, out cError);
            if (!bReady) {
                if (cError != null) {
                    ShowErrorMessage(cError);
                }
                return false;
            }
            return true;
        }

        protected bool OnAddNewLine(IGCPolyline polyline) {
            ICogoModel cogoModel = DataModel;
            if (cogoModel == null) return false;
            NLSmartString cError;
            bool bReady = DataModel.AddNewLine(polyline, out cError);
            if (!bReady) {
                if (cError != null) {
                    ShowErrorMessage(cError);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same contract as OnAddNewPoint, applied to a single segment.
        /// </summary>
        protected bool OnAddNewSegment(IGCSegment segment) {
            ICogoModel cogoModel = DataModel;
            if (cogoModel == null) return false;
            NLSmartString cError;
            bool bReady = DataModel.AddNewSegment(segment, out cError);
            if (!bReady) {
                if (cError != null) {
                    ShowErrorMessage(cError);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Utility node stations are removed from the stored mask itself, so later map picks also
        /// exclude them. A point chosen from the list goes through the same OnAddNewPoint path as a
        /// map pick, then the display is updated; a null choice does nothing.
        /// </summary>
        protected virtual void OnUseList() {
            m_pointSelectionTypes = m_pointSelectionTypes & (uint)~PointSelectionTypes.UtilityNodeStation;
            IGCPoint addedPoint = SelectPointFromList(m_pointSelectionTypes);
            if (addedPoint == null) return;
            OnAddNewPoint(addedPoint);
            OnUpdateData();
        }

        protected virtual void OnChangeSetting() {

        }

        /// <summary>
        /// With vertex selection on, each vertex is offered to the model in order. The first
        /// rejected vertex stops the loop and skips adding the line, yet the result is still true
        /// if an earlier vertex was accepted. The do/while(false) block serves as a scope that
        /// break can leave.
        /// </summary>
        private bool ProcessSelectedPolyline(IGCPolyline polyline, bool bPointSelectable) {
            bool bFound = false;
            do {
                if (polyline == null) {
                    break;
                }
                if (bPointSelectable) {
                    bool bPointFailed = false;
                    for (int i = 0; i < polyline.PointCount; ++i) {
                        if (!OnAddNewPoint(polyline.GetPoint(i))) {
                            bPointFailed = true;
                            break;
                        }
                        bFound = true;
                    }
                    if (bPointFailed) {
                        break;
                    }
                }
                if (OnAddNewLine(polyline)) {
                    bFound = true;
                }
            } while (false);
            return bFound;
        }

        /// <summary>
        /// Picks the polyline segment nearest the tap; returns true only if the model accepts it.
        /// </summary>
        private bool ProcessSelectSegment(NLLocation loc, IGCPolyline polyline) {
            bool bFound = false;
            do {
                IGCSegment segment = GetClosestSegment(loc, polyline);
                if (segment == null) {
                    break;
                }
                if (OnAddNewSegment(segment)) {
                    bFound = true;
                }
            } while (false);

            return bFound;
        }

        /// <summary>
        /// Returns true for any non-null point even when the model rejected it, so a rejected
        /// stored point does not fall through to a free point pick.
        /// </summary>
        private bool ProcessSelectedPoint(IGCPoint point) {
            do {
                if (point == null) {
                    break;
                }
                OnAddNewPoint(point);
            } while (false);
            return point != null;
        }

        #region --------- Tap & hold ----------
        protected virtual void OnTapAndHoldFinished(int id, Object tappedObject) {
        }

        /// <summary>
        /// Passes the tap-and-hold work to TapHoldHelper with this task's cancel and workflow
        /// callbacks; OnTapAndHoldFinished runs as the completion callback.
        /// </summary>
        protected bool TapHoldProcess(int id, Object tappedObject, NLLocation locTap) {
            return TapHoldHelper.WorkflowProcessTapAndHold(id,
                                                           tappedObject,
                                                           locTap,
                                                           CurrentUIFactory,
                                                           m_mapManager,
                                                           SendCancelEvent,
                                                           ExecuteWorkflow,
                                                           () => OnTapAndHoldFinished(id, tappedObject));
        }

        /// <summary>
        /// Derived tasks can return false to block tap-and-hold actions for a given object.
        /// </summary>
        protected virtual bool EnableTapHoldOperation(int id, Object tappedObject) {
            return true;
        }

        protected override void OnTapAndHold(NLLocation tapLoc) {
            TapHoldHelper.onTapAndHold(tapLoc,
                                        null,
                                        CurrentMapControl.MapFrame,
                                        CurrentUIFactory,
                                        TapHoldProcess,
                                        EnableTapHoldOperation);
        }
        #endregion

        #region --------- OnNew Map Position Tapped ----------
        /// <summary>
        /// The point and line type masks are narrowed to what is enabled, with whole-line types
        /// taking priority over segment types. If selection returns false because the choice dialog
        /// yielded no object, it returns without setting handled. A polyline counts as a line when
        /// line or road picking is on, and otherwise as a segment source. When nothing is found and
        /// free picking is on, the tap becomes a new point; the display is then refreshed.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled) {
            ICogoModel cogoModel = DataModel;
            if (cogoModel == null) {
                return;
            }
            bool bPointSelectionEnabled = PointSelectionEnabled;
            uint pointSelectionTypes;
            if (bPointSelectionEnabled) {
                pointSelectionTypes = m_pointSelectionTypes;
            } else {
                pointSelectionTypes = (uint)PointSelectionTypes.None;
            }
            uint polylineTypes;
            bool bLineSelectionEnabled = LineSelectionEnabled;
            if (bLineSelectionEnabled) {
                polylineTypes = m_lineSelectionTypes;
            } else if (LineSegmentSelectionEnabled) {
                polylineTypes = m_lineSegmentSelectionTypes;
            } else {
                polylineTypes = (uint)PolylineType.None;
            }
            IGCShapeObject selectedObj;
            if (!SelectPointOrLineFromLoc(loc,
                                          pointSelectionTypes,
                                          polylineTypes,
                                          RoadSelectionEnabled,
                                          DXFPointPickEnabled,
                                          LineSegmentSelectionEnabled,
                                          m_lineSegmentArcOnly,
                                          SCS900ShapeObjectDB.Instance,
                                          out selectedObj)) {
                return;
            }
            bool bFoundSomething;
            if (selectedObj is IGCPoint) {
                bFoundSomething = ProcessSelectedPoint((IGCPoint)selectedObj);
            } else if (selectedObj is IGCPolyline) {
                if (bLineSelectionEnabled || RoadSelectionEnabled) {
                    bFoundSomething = ProcessSelectedPolyline((IGCPolyline)selectedObj, LinePointSelectionEnabled);
                } else if (LineSegmentSelectionEnabled) {
                    bFoundSomething = ProcessSelectSegment(loc, (IGCPolyline)selectedObj);
                } else {
                    bFoundSomething = false;
                }
            } else {
                bFoundSomething = false;
            }
            if (!bFoundSomething) {
                if (m_freePointPickEnabled) {
                    // Only the x and y of the tap are passed to the new location.
                    OnAddNewPoint(new LocationPoint(new NLLocation(loc.x, loc.y)));
                }

            }
            OnUpdateData();
            handled = true;
        }

        /// <summary>
        /// Collects candidates near loc: stored points, lines of the requested types, and roads.
        /// Returns true with selectedObj null when nothing is found. Returns false only when
        /// several candidates were offered and the choice dialog produced none.
        /// </summary>
        protected bool SelectPointOrLineFromLoc(NLLocation loc,
                                                        uint pointTypes,
                                                        uint lineTypes,
                                                        bool bRoadSelectionEnabled,
                                                        bool bDXFPointPickEnabled,
                                                        bool bUseLineSegment,
                                                        bool bLineSegmentArcOnly,
                                                        IShapeObjectDB shapeObjectDB,
                                                        out IGCShapeObject selectedObj) {
            selectedObj = null;
            List<IGCShapeObject> storages = new List<IGCShapeObject>(20);
            if (pointTypes != (uint)PointSelectionTypes.None) {
                IEnumerator<IGCPoint> pointEnumerator = GetPointEnumeratorFromLoc(loc,
                                                                                  pointTypes,
                                                                                  shapeObjectDB);

                // Utility node points are never candidates. Other points may be wrapped by
                // ConverterPointToOfficeTempPointIfNeeded and are unwrapped again before being
                // returned.
                while (pointEnumerator.MoveNext()) {
                    if (pointEnumerator.Current is IGCUtilityNodePoint) {
                        continue;
                    }
                    storages.Add((IGCShapeObject)OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded(pointEnumerator.Current));
                }
            }
            if (lineTypes != (uint)PolylineType.None) {
                IEnumerator<IGCPolyline> polylineEnumerator = GetPolylineEnumeratorFromLoc(loc,
                                                                                           lineTypes,
                                                                                           shapeObjectDB);

                // Utility lines and runs are skipped, and polylines whose Type is None are never
                // added. With arc-only segment picking, a polyline is dropped when its segment
                // nearest the tap is not an arc.
                while (polylineEnumerator.MoveNext()) {
                    if ((polylineEnumerator.Current is IGCUtilityLinePolyline) ||
                         (polylineEnumerator.Current is IGCUtilityRunPolyline)) {
                        continue;
                    }
                    if (bUseLineSegment) {
                        if (bLineSegmentArcOnly) {
                            IGCSegment closestSegment = GetClosestSegment(loc, polylineEnumerator.Current);
                            if ((closestSegment as IGCArcSegment) == null) {
                                continue;
                            }
                        }
                    }
                    if (polylineEnumerator.Current.Type != PolylineType.None) {
                        storages.Add((IGCShapeObject)polylineEnumerator.Current);
                    }
                }
            }
            // Roads are searched with every type bit set, then filtered to PolylineType.Road, so a
            // road already found by the line search can appear twice in the list.
            if (bRoadSelectionEnabled) {
                IEnumerator<IGCPolyline> polylineEnumerator = GetPolylineEnumeratorFromLoc(loc,
                                                                                           uint.MaxValue,
                                                                                           shapeObjectDB);

                while (polylineEnumerator.MoveNext()) {
                    if (polylineEnumerator.Current.Type == PolylineType.Road) {
                        storages.Add((IGCShapeObject)polylineEnumerator.Current);
                    }
                }
            }
            // With no candidates, this early return is skipped only when a DXF point search is
            // still possible, and that search returns on an empty list; so storages is never empty
            // when storages[0] is read below.
            if (storages.Count < 1) {
                if (pointTypes == (uint)PointSelectionTypes.None || !bDXFPointPickEnabled) {
                    return true;
                }
            }
            // The do/while(false) block lets break jump straight to the candidate choice. A
            // point-only search that found stored points skips the DXF search, so stored points
            // win.
            do {
                if (storages.Count > 0) {
                    if (pointTypes != (uint)PointSelectionTypes.None) {
                        if (lineTypes == (uint)PolylineType.None &&
                            !bRoadSelectionEnabled) {
                            break;
                        }
                    }
                }
                if (pointTypes != (uint)PointSelectionTypes.None) {

                    if (bDXFPointPickEnabled) {
                        NLLocation dxfPointLoc = null;
                        double closestDistance;
                        // closestDistance is the distance from the tap to the nearest DXF line
                        // point within SearchRadius.
                        shapeObjectDB.GetClosestDxfLinePoint(loc.x, loc.y, SearchRadius, out dxfPointLoc, out closestDistance);

                        if (storages.Count < 1) {
                            if (dxfPointLoc != null) {
                                selectedObj = new LocationPoint(dxfPointLoc);
                            }
                            return true;
                        }
                        // The DXF point wins when no stored point candidate lies within
                        // closestDistance of the tap. For example, if the DXF point is 0.4 away
                        // and a stored point is 0.3 away, the stored point stays in the list and
                        // the choice goes on. Lines and roads in the list do not block the DXF
                        // point.
                        if (dxfPointLoc != null) {
                            bool bAlreadyExist = true;
                            foreach (IGCShapeObject s in storages) {
                                if (!(s is IGCPoint)) {
                                    continue;
                                }
                                IGCPoint p = s as IGCPoint;
                                if (p.Location.Inverse(loc) <= closestDistance) {
                                    bAlreadyExist = false;
                                    break;
                                }
                            }
                            if (bAlreadyExist) {
                                selectedObj = new LocationPoint(dxfPointLoc);
                                return true;
                            }
                        }
                    }
                }
            } while (false);

            // A single candidate is taken directly. Several open a dialog where points show the
            // point icon with their name and formatted elevation, and lines show the line icon.
            selectedObj = storages[0];
            if (storages.Count > 1) {
                IGCSimpleChoiceDialog simpleChoiceDialog = GetUIFactory().CreateSimpleChoiceDialog();
                ImageList imageList = new ImageList();
                imageList.ImageSize = SCS900Bitmaps.PointObject.Size;
                SCS900Bitmaps.PointObject.AddToImageList(imageList);
                SCS900Bitmaps.LineObject.AddToImageList(imageList);

                simpleChoiceDialog.ImageList = imageList;
                foreach (IGCShapeObject s in storages) {
                    int index = 0;

                    if (s is IGCPoint) {
                        index = 0;
                        simpleChoiceDialog.AddChoiceWithImageAndLabel(s, index, SCS900Strings.Lbl_PointWithElevationFormat(NLSmartString.FromFixedText(((IGCPoint)s).Name), Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DoubleFormat_Coordinate).ToString(((IGCPoint)s).Location.z)));
                    } else if (s is IGCPolyline) {
                        index = 1;
                        simpleChoiceDialog.AddChoiceWithImage(s, index);
                    }
                }
                simpleChoiceDialog.ShowDialog(GetUIFactory().GetActiveForm().WinForm);
                selectedObj = (IGCShapeObject)simpleChoiceDialog.Choice;
            }
            
            // Office temporary wrappers are replaced by their Point, so callers receive the
            // wrapped point rather than the wrapper.
            if (selectedObj is OfficeTempControlPoint) {
                selectedObj = ((OfficeTempControlPoint)selectedObj).Point;
            }

            if (storages.Count > 0 && selectedObj == null) {
                return false;
            }
            return true;
        }

        #region --------- OnUpdatePlanObjects ----------
        /// <summary>
        /// Adds the model's plan-view objects to the temporary map layer; a null collection adds
        /// nothing.
        /// </summary>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB) {
            ICogoModel cogoModel = DataModel;
            if (cogoModel == null) return;
            IEnumerable<IMapObject> mapObjects = ((IMapModel)DataModel).GetPlanMapObjects(CurrentUIFactory);
            if (mapObjects == null) {
                return;
            }
            foreach (IMapObject mapObject in mapObjects) {
                mapTempDB.AddTempObject(mapObject);
            }
        }
        #endregion

        #region --------- OnUpdateXSectionObjects ----------
        /// <summary>
        /// Does the same for the model's cross-section view objects.
        /// </summary>
        protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB) {
            ICogoModel cogoModel = DataModel;
            if (cogoModel == null) return;
            IEnumerable<IMapObject> mapObjects = ((IMapModel)DataModel).GetXSectionMapObjects(CurrentUIFactory);
            if (mapObjects == null) {
                return;
            }
            foreach (IMapObject mapObject in mapObjects) {
                mapTempDB.AddTempObject(mapObject);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// The text is cached even before the control exists so that OnUpdateFirstTopControl can
        /// apply it. An existing control is updated at once, but the row still needs
        /// RefreshTopControls to redraw.
        /// </summary>
        protected void SetTitleText(NLSmartString text) {
            m_topTitle = text;
            if (m_topTitleText == null) {
                return;
            }
            m_topTitleText.StaticText = text;
        }

        /// <summary>
        /// Same caching as SetTitleText, for the second row.
        /// </summary>
        protected void SetPromptText(NLSmartString text) {
            m_topText = text;
            if (m_topPromptText == null) {
                return;
            }
            m_topPromptText.StaticText = text;
        }

        protected override EntryItemList<NLSmartBitmap> GetHelpIconList() {
            EntryItemList<NLSmartBitmap> iconList = base.GetHelpIconList();
            // Entries are added only for buttons currently visible in the top controls, so the
            // help list matches the buttons on screen.
            if (IsTopControlVisible(m_listButton)) {
                iconList.AddToTop(m_listButton.Image,
                                  SCS900Strings.Lbl_ListSelection,
                                  m_listButton.ButtonType);
            }
            if (IsTopControlVisible(m_resetButton)) {
                iconList.AddToTop(m_resetButton.Image,
                                  SCS900Strings.Lbl_Reset,
                                  m_resetButton.ButtonType);
            }
            if (IsTopControlVisible(m_undoButton)) {
                iconList.AddToTop(m_undoButton.Image,
                                    SCS900Strings.Lbl_Undo,
                                    m_undoButton.ButtonType);
            }
            if (IsTopControlVisible(m_settingButton)) {
                iconList.AddToTop(m_settingButton.Image,
                                    SCS900Strings.Btn_Settings,
                                    m_settingButton.ButtonType);
            }

            return iconList;
        }

        /// <summary>
        /// Runs OnAction's report generation through the asynchronous command framework. The task
        /// reference gives it the model, and Report stays null until OnExecute has run.
        /// </summary>
        private sealed class ReportGenerationCommand : AsynchronousCommand {
            private Report m_Report;
            private BaseCogoTask m_task;

            /// <summary>
            /// Cancelling from the wait box is turned off, even though OnCancel is implemented.
            /// </summary>
            public override bool IsCancelEnabled {
                get {
                    return false;
                }
            }

            public Report Report {
                get {
                    return m_Report;
                }
            }

            public ReportGenerationCommand(BaseCogoTask task)
                : base(task) {
                m_task = task;
                m_Report = null;
            }

            protected override bool OnStart() {
                UpdateWaitMessageBox(m_task.DataModel.ProgressMsg);
                return true;
            }

            protected override bool OnExecute() {
                m_Report = ((IMapModel)m_task.DataModel).GenerateReport();

                return true;
            }

            protected override bool OnFinish() {
                return true;
            }

            /// <summary>
            /// Asks the model to stop generating and switches the wait message to the cancelling
            /// text.
            /// </summary>
            protected override bool OnCancel() {
                NLSmartString waitTex = SCS900Strings.Wait_Cancelling;
                
                m_task.DataModel.CancelReportGeneration();
                UpdateWaitMessageBox(waitTex);

                return true;
            }
        }

        /// <summary>
        /// Ctrl+G opens the data tool workflow from within this task.
        /// </summary>
        protected override void OnCtrlGPressed(KeyEventArgs e) {
            IWorkflow gappDataReporter;
            gappDataReporter = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_DATA_TOOL);
            ExecuteWorkflow(gappDataReporter);
        }
    }
}
