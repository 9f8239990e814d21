/*
 * Drives a three-point manual measurement of a manhole or junction box cover. The user picks point
 * 1, 2 or 3 with sticky top buttons or by tapping near a measured point, and the action button
 * measures the selected one. OnInit copies design values from ManholeInspectionSettingsArgs into
 * the m_bc fields and a ManholeInspectionModel, and for eccentric types offsets the cover center
 * by a bearing and distance. Each measuring OnAction stores the plan-map location as the point,
 * records the receiver position and raw data through PerformMeasuringAction, lets the model
 * recompute radius and centers, and writes those back into Args. When the model is ready to save
 * and all three points exist, OnAction puts the point list into Args and returns true; SaveJobData
 * later logs each measured point as a job point.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task that collects the three cover points. ManholeModel is created in OnInit, so the click,
    /// undo, reset and map handlers return early while it is null.
    /// </summary>
    public class ManholeCoverPointTask : ManholeInspectionTask
    {
        /// <summary>
        /// Owning panel workflow. UpdateButtons sets its action text as well, so it must be
        /// non-null from construction on.
        /// </summary>
        private PanelBasedWorkflow m_PanelWorkflow;
        /// <summary>
        /// Reference distance taken from the out value of the first point's IsMinimumAngle call and
        /// passed into the checks for later points.
        /// </summary>
        protected double m_dInitialMinimumDistance;
        /// <summary>
        /// Out value of the latest IsMinimumAngle call; it is formatted into the too-close query
        /// shown to the user.
        /// </summary>
        protected double m_dMinimumDistance;
        /// <summary>
        /// Cover elevation copied from the model after each measurement and written to
        /// SetElevationToSPArgs.ElevationArg.
        /// </summary>
        protected double m_dCoverElevation;
        /// <summary>
        /// Manhole center: the design point at init, undo and reset, then the model's measured
        /// center after each measurement.
        /// </summary>
        protected NLLocation m_bcManholeCenterLoc;
        protected double m_bcManholeCenterTolerance;
        protected double m_bcManholeRadius;
        protected double m_bcManholeRadiusTolerance;
        /// <summary>
        /// Reference for UpdateRadius and the minimum-offset check. It equals the center for
        /// concentric types and is traversed from the center for eccentric ones.
        /// </summary>
        protected NLLocation m_bcManholeCoverCenterLoc;
        /// <summary>
        /// Starts as FoundPointRadius from Args, is set to 0 when no point remains, and takes the
        /// model's measured value after each measurement.
        /// </summary>
        protected double m_bcManholeCoverRadius;
        protected double m_bcManholeCoverRadiusTolerance;
        /// <summary>
        /// Read from Args only when the model is eccentric; undo and reset reuse this and the
        /// bearing to rebuild the cover center.
        /// </summary>
        protected double m_bcCoverCenterDistance;
        protected double m_bcCoverBearingOrientation;
        /// <summary>
        /// Box dimensions are read only for junction box types and stay 0 otherwise; OnInitMap
        /// falls back to a fixed view when width or length is 0.
        /// </summary>
        protected double m_bcBoxWidth;
        protected double m_bcBoxLength;
        protected double m_bcBoxOrientation;

        /// <summary>
        /// Sticky selectors for point indices 0, 1 and 2. They are created once in
        /// OnUpdateSecondTopControl, with Cen for index 1 and Cep for index 2.
        /// </summary>
        IGCBitmapButtonControl m_topControlButtonCoc;
        IGCBitmapButtonControl m_topControlButtonCen;
        IGCBitmapButtonControl m_topControlButtonCep;
        /// <summary>
        /// The selector currently shown pressed, kept so UpdateControlButtonsState can release it
        /// before pressing the new one.
        /// </summary>
        IGCBitmapButtonControl m_topControlButtonCurrent;
        internal ManholeInspectionModel ManholeModel;
        /// <summary>
        /// Last plan-map location accepted by OnAction; it stays invalid until the first
        /// measurement.
        /// </summary>
        protected NLLocation m_currentLocation = NLLocation.GetInvalidLoc();

        private PanelBasedWorkflow PanelWorkflow
        {
            get { return m_PanelWorkflow; }
            set { m_PanelWorkflow = value; }
        }

        #region constructor
        public ManholeCoverPointTask(IWorkflowArgs args, PanelBasedWorkflow panelWorkflow)
            : base(args)
        {
            PanelWorkflow = panelWorkflow;
            // This runs before OnInit creates ManholeModel, so the action text starts as
            // Btn_Measure.
            UpdateButtons();
        }
        /// <summary>
        /// Shows Btn_Next only when the model is ready to save and all three points exist, which is
        /// the state in which OnAction completes the task. Every other state shows Btn_Measure. The
        /// text goes to both the task and the panel workflow, and the panel buttons are refreshed
        /// afterwards.
        /// </summary>
        protected void UpdateButtons()
        {
            NLSmartString buttonText;
            if (ManholeModel == null || !ManholeModel.IsReadyToSave)
            {
                buttonText = SCS900Strings.Btn_Measure;
            }
            else if (ManholeModel.FirstPoint == null)
            {
                buttonText = SCS900Strings.Btn_Measure;
            }
            else if (ManholeModel.SecondPoint == null)
            {
                buttonText = SCS900Strings.Btn_Measure;
            }
            else if (ManholeModel.ThirdPoint == null)
            {
                buttonText = SCS900Strings.Btn_Measure;
            }
            else
            {
                buttonText = SCS900Strings.Btn_Next;
            }
            SetActionButtonText(buttonText);
            PanelWorkflow.SetActionButtonText(buttonText);
            RefreshPanelButtons();
        }
        #endregion

        #region properties

        /// <summary>
        /// Hands the concrete model to the base class through its interface. It is null before
        /// OnInit and after OnDestroy.
        /// </summary>
        protected override IManholeInspectionModel DataModel
        {
            get
            {
                return ManholeModel;
            }
        }

        /// <summary>
        /// Chooses the title by manhole type. It falls back to the concentric cylinder title when
        /// the model is missing or the type matches none of the four cases; TaskName uses the same
        /// mapping.
        /// </summary>
        protected override NLSmartString  InitFirstRowText
        {
            get
            {
                if (ManholeModel != null)
                {
                    switch (ManholeModel.CurrentManholeType)
                    {
                        case ManholeInspectionModel.ManholeType.ConcentricCylinder:
                            return SCS900Strings.Title_ConcentricCylinder;
                        case ManholeInspectionModel.ManholeType.EccentricCylinder:
                            return SCS900Strings.Title_EccentricCylinder;
                        case ManholeInspectionModel.ManholeType.ConcentricJunctionBox:
                            return SCS900Strings.Title_ConcentricJunctionBox;
                        case ManholeInspectionModel.ManholeType.EccentricJunctionBox:
                            return SCS900Strings.Title_EccentricJunctionBox;
                    }
                }
                return SCS900Strings.Title_ConcentricCylinder;
            }
        }

        protected override NLSmartString  InitSecondRowText
        {
            // The initial prompt always asks for point 1, which matches the state after OnInit and
            // after reset.
            get { return SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(1)); }

        }
        #endregion
        
        #region action event handlers

        public override NLSmartString TaskName
        {
            get
            {
                if (ManholeModel != null)
                {
                    switch (ManholeModel.CurrentManholeType)
                    {
                        case ManholeInspectionModel.ManholeType.ConcentricCylinder:
                            return SCS900Strings.Title_ConcentricCylinder;
                        case ManholeInspectionModel.ManholeType.EccentricCylinder:
                            return SCS900Strings.Title_EccentricCylinder;
                        case ManholeInspectionModel.ManholeType.ConcentricJunctionBox:
                            return SCS900Strings.Title_ConcentricJunctionBox;
                        case ManholeInspectionModel.ManholeType.EccentricJunctionBox:
                            return SCS900Strings.Title_EccentricJunctionBox;
                    }
                }
                return SCS900Strings.Title_ConcentricCylinder;
            }
        }
        protected override int NumberOfTopControls
        {
            // Two rows: the first holds the optional help, reset and undo buttons, and the second
            // holds the three point selectors.
            get { return 2; }
        }
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Each optional button is added only while its ShouldShow flag is set. OnAction turns
            // the reset and undo flags on, and undo, reset or an empty model turn them off before
            // this row is rebuilt.
            base.OnUpdateFirstTopControl(topControl, UIFactory);
            if (ShouldShowHelpButton)
            {
                AddHelpButton(topControl, UIFactory); 
            }
            if (ShouldShowResetButton)
            {
                AddResetButton(topControl, UIFactory);
            }
            if (ShouldShowUndoButton)
            {
                AddUndoButton(topControl, UIFactory);
            }
        }
        /// <summary>
        /// The buttons are created and their Click handlers attached only on the first call, so
        /// repeated rebuilds reuse the same instances without stacking handlers. They are added in
        /// the order third, second, first, and then the selector for CurrentPointIndex is pressed.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateSecondTopControl(topControl, UIFactory);
            if (m_topControlButtonCep == null)
            {
                m_topControlButtonCep = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eFindShpPointIndicator2);
                m_topControlButtonCep.Click += new EventHandler(m_topControlButtonCep_Click);
                // Sticky, so a selector stays pressed to mark the active point until
                // UpdateControlButtonsState releases it.
                m_topControlButtonCep.IsStickyButton = true;
            }
            topControl.AddRightControl(m_topControlButtonCep);

            if (m_topControlButtonCen == null)
            {
                m_topControlButtonCen = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eFindShpPointIndicator1);
                m_topControlButtonCen.Click += new EventHandler(m_topControlButtonCen_Click);
                m_topControlButtonCen.IsStickyButton = true;
            }
            topControl.AddRightControl(m_topControlButtonCen);

            if (m_topControlButtonCoc == null)
            {
                m_topControlButtonCoc = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eFindShpPointIndicator0);
                m_topControlButtonCoc.Click += new EventHandler(m_topControlButtonCoc_Click);
                m_topControlButtonCoc.IsStickyButton = true;
            }

            topControl.AddRightControl(m_topControlButtonCoc);
            UpdateControlButtonsState();
        }

        /// <summary>
        /// Creates the button once, and the ContainsControl check keeps repeated rebuilds from
        /// adding it to the row twice. AddResetButton and AddUndoButton follow the same pattern.
        /// </summary>
        protected void AddHelpButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_helpButtonCtrl == null)
            {
                m_helpButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eHelpButton);
                m_helpButtonCtrl.Visible = true;
                m_helpButtonCtrl.Click += new EventHandler(m_helpButtonCtrl_Click);
            }
            if (!topControl.ContainsControl(m_helpButtonCtrl))
            {
                topControl.AddRightControl(m_helpButtonCtrl); 
            }
        }

        protected void AddResetButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_resetButtonCtrl == null)
            {
                m_resetButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eClearAll);
                m_resetButtonCtrl.Visible = true;
                m_resetButtonCtrl.Click += new EventHandler(m_resetButtonCtrl_Click);
            }
            if (!topControl.ContainsControl(m_resetButtonCtrl))
            {
                topControl.AddRightControl(m_resetButtonCtrl);
            }
        }
        protected void AddUndoButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_undoButtonCtrl == null)
            {
                m_undoButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eUndoBtn);
                m_undoButtonCtrl.Visible = true;
                m_undoButtonCtrl.Click += new EventHandler(m_undoButtonCtrl_Click);
            }
            if (!topControl.ContainsControl(m_undoButtonCtrl))
            {
                topControl.AddRightControl(m_undoButtonCtrl);
            }
        }
        /// <summary>
        /// Opens the inspection settings workflow preset to the ManualPoint measurement type.
        /// </summary>
        void m_helpButtonCtrl_Click(object sender, EventArgs e)
        {
            if (ManholeModel == null)
                return;
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.workflowManholeInspectionSettings);
            workflow.Args.SetData(ManholeInspectionSettingsArgs.MeasurementTypeArg, ManholeInspectionSettingsArgs.MeasurementType.ManualPoint);
            ExecuteWorkflow(workflow);
        }
        /// <summary>
        /// Steps the model back one action and then rebuilds the reference geometry from the design
        /// center in Args. It does not keep the measured center from the last OnAction.
        /// </summary>
        void m_undoButtonCtrl_Click(object sender, EventArgs e)
        {

            if (ManholeModel == null)
                return;

            ManholeModel.Undo();
            // When no point is left, undo and reset are hidden and the cover radius is cleared in
            // both the task and the model.
            if (ManholeModel.IsIntialState
                || (ManholeModel.FirstPoint == null && ManholeModel.SecondPoint == null && ManholeModel.ThirdPoint == null))
            {
                ShouldShowUndoButton = false;
                ShouldShowResetButton = false;
                m_bcManholeCoverRadius = 0;
                ManholeModel.ManholeCoverMeasuredRadius = m_bcManholeCoverRadius;
            }

            // The cast requires the task's Args to be a ManholeInspectionSettingsArgs instance.
            ManholeInspectionSettingsArgs arg = (ManholeInspectionSettingsArgs)Args;

            NLLocation loc;
            // The center is restored from the design point and published again as both
            // CenterDesignPoint and ReferenceFromCenterLoc.
            m_bcManholeCenterLoc = loc = arg.CenterDesignPoint.Location;
            ManholeModel.ManholeCenterMeasuredLoc = loc;
            Args.SetData(ManholeInspectionSettingsArgs.CenterDesignPoint, m_bcManholeCenterLoc);
            Args.SetData(ManholeInspectionSettingsArgs.ReferenceFromCenterLoc, m_bcManholeCenterLoc);
            m_bcManholeCoverCenterLoc = m_bcManholeCenterLoc;
            ManholeModel.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;
            // For eccentric types the cover center is traversed from the center by
            // m_bcCoverBearingOrientation over m_bcCoverCenterDistance, and CenterDesignPoint in
            // Args is overwritten with that cover center.
            if (ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder
                || ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_bcManholeCoverCenterLoc = m_bcManholeCenterLoc.Traverse2D(m_bcCoverBearingOrientation, m_bcCoverCenterDistance);
                ManholeModel.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;
                Args.SetData(ManholeInspectionSettingsArgs.CenterDesignPoint, m_bcManholeCoverCenterLoc);
            }
            // Recomputes the radius from the points that remain around the cover center, then
            // prompts for the selected point as index + 1.
            ManholeModel.UpdateRadius(m_bcManholeCoverCenterLoc);
            SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));
            UpdateControlButtonsState();
            UpdatePlanObjects();
            UpdateButtons();
        }
        /// <summary>
        /// Clears every point and restores the same design geometry as undo. Unlike undo, it skips
        /// UpdateRadius and always prompts for point 1.
        /// </summary>
        void m_resetButtonCtrl_Click(object sender, EventArgs e)
        {
            if (ManholeModel == null)
                return;
            ManholeModel.Reset();

            SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(1)));
            ShouldShowUndoButton = false;
            ShouldShowResetButton = false;
            m_bcManholeCoverRadius = 0;
            ManholeModel.ManholeCoverMeasuredRadius = m_bcManholeCoverRadius;

            ManholeInspectionSettingsArgs arg = (ManholeInspectionSettingsArgs)this.Args;

            NLLocation loc;
            m_bcManholeCenterLoc = loc = arg.CenterDesignPoint.Location;
            ManholeModel.ManholeCenterMeasuredLoc = loc;
            Args.SetData(ManholeInspectionSettingsArgs.CenterDesignPoint, m_bcManholeCenterLoc);
            Args.SetData(ManholeInspectionSettingsArgs.ReferenceFromCenterLoc, m_bcManholeCenterLoc);
            m_bcManholeCoverCenterLoc = m_bcManholeCenterLoc;
            ManholeModel.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;

            if (ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder
                || ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_bcManholeCoverCenterLoc = m_bcManholeCenterLoc.Traverse2D(m_bcCoverBearingOrientation, m_bcCoverCenterDistance);
                ManholeModel.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;
                Args.SetData(ManholeInspectionSettingsArgs.CenterDesignPoint, m_bcManholeCoverCenterLoc);
            }

            UpdateControlButtonsState();
            UpdatePlanObjects();
            UpdateButtons();
        }
        /// <summary>
        /// Selects point 1 at index 0. If that point is already measured, the user must confirm
        /// re-measuring it. Yes clears the slot and keeps the button pressed; no releases the
        /// button without changing the index. An empty slot is simply selected.
        /// </summary>
        void m_topControlButtonCoc_Click(object sender, EventArgs e)
        {
            if (ManholeModel == null)
                return;
            IGCPoint point = ManholeModel.FirstPoint;
            if(point != null)
            {
                NLCompoundSmartString msg = SCS900Strings.Prompt_MeasureCovertPtAgainFormat(NLSmartString.From(1));
                MessageBoxResultType result = ShowYesNoMessage(msg);
                if(result == MessageBoxResultType.YES)
                {
                    ManholeModel.SetCurrentPointIndex(0);
                    point = null;
                    IDeviceData data = null;
                    // Both the stored point and the measured point with its device data are
                    // cleared, so FirstPoint reads as null in later checks.
                    ManholeModel.ReplaceCurrentIndexPoint(point, true);
                    ManholeModel.ReplaceMeasuredCurrentIndexPoint(point, data, true);
                    m_topControlButtonCoc.Pressed = true;
                }
                else
                {
                    // The index is unchanged, so UpdateCurrentUserOperation presses the previously
                    // selected button again.
                    m_topControlButtonCoc.Pressed = false;
                }
            }
            else
            {
                ManholeModel.SetCurrentPointIndex(0);
            }

            UpdateCurrentUserOperation();
        }
        /// <summary>
        /// Same flow as m_topControlButtonCoc_Click, applied to point 2 at index 1.
        /// </summary>
        void m_topControlButtonCen_Click(object sender, EventArgs e)
        {
            if (ManholeModel == null)
                return;
            IGCPoint point = ManholeModel.SecondPoint;
            if (point != null)
            {
                NLCompoundSmartString msg = SCS900Strings.Prompt_MeasureCovertPtAgainFormat(NLSmartString.From(2));
                MessageBoxResultType result = ShowYesNoMessage(msg);
                if (result == MessageBoxResultType.YES)
                {
                    ManholeModel.SetCurrentPointIndex(1);
                    point = null;
                    IDeviceData data = null;
                    ManholeModel.ReplaceCurrentIndexPoint(point, true);
                    ManholeModel.ReplaceMeasuredCurrentIndexPoint(point, data, true);
                    m_topControlButtonCen.Pressed = true;
                }
                else
                {
                    m_topControlButtonCen.Pressed = false;
                }
            }
            else
            {
                ManholeModel.SetCurrentPointIndex(1);
            }

            UpdateCurrentUserOperation();
        }
        /// <summary>
        /// Same flow as m_topControlButtonCoc_Click, applied to point 3 at index 2.
        /// </summary>
        void m_topControlButtonCep_Click(object sender, EventArgs e)
        {
            if (ManholeModel == null)
                return;

            IGCPoint point = ManholeModel.ThirdPoint;
            if (point != null)
            {
                NLCompoundSmartString msg = SCS900Strings.Prompt_MeasureCovertPtAgainFormat(NLSmartString.From(3));
                MessageBoxResultType result = ShowYesNoMessage(msg);
                if (result == MessageBoxResultType.YES)
                {
                    ManholeModel.SetCurrentPointIndex(2);
                    point = null;
                    IDeviceData data = null;
                    ManholeModel.ReplaceCurrentIndexPoint(point, true);
                    ManholeModel.ReplaceMeasuredCurrentIndexPoint(point, data, true);
                    m_topControlButtonCep.Pressed = true;
                }
                else
                {
                    m_topControlButtonCep.Pressed = false;
                }
            }
            else
            {
                ManholeModel.SetCurrentPointIndex(2);
            }
            UpdateCurrentUserOperation();
        }

        /// <summary>
        /// Update UI data for new operation
        /// </summary>
        void UpdateCurrentUserOperation()
        {
            // Shared refresh after a selection change. It clears undo, reset and the cover radius
            // when no point remains, prompts for the selected point, syncs the selectors, the plan
            // and the action text, and then rebuilds the top controls.
            if (ManholeModel == null) 
                return;
            if (ManholeModel.IsIntialState
                || (ManholeModel.FirstPoint == null && ManholeModel.SecondPoint == null && ManholeModel.ThirdPoint == null))
            {
                ShouldShowUndoButton = false;
                ShouldShowResetButton = false;
                m_bcManholeCoverRadius = 0;
                ManholeModel.ManholeCoverMeasuredRadius = m_bcManholeCoverRadius;
            }
            SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));
            UpdateControlButtonsState();
            UpdatePlanObjects();
            UpdateButtons();
            // The first call passes a one-element array holding the enum's default value. The
            // second call explicitly rebuilds the first row so that changed undo and reset flags
            // take effect.
            base.UpdateTopControls(new TopControlType[1]);
            TopControlType[] topcontrols = new TopControlType[1];
            topcontrols[0] = TopControlType.FirstTopControl;
            base.UpdateTopControls(topcontrols);
        }
        /// <summary>
        /// Releases the previously pressed selector and presses the one for CurrentPointIndex 0, 1
        /// or 2. It needs ManholeModel and the three buttons to exist already. An index outside
        /// 0..2 leaves m_topControlButtonCurrent on the previous button.
        /// </summary>
        void UpdateControlButtonsState()
        {
            IGCBitmapButtonControl pressedButton = m_topControlButtonCurrent;
            if (pressedButton != null)
                pressedButton.Pressed = false;

            switch (ManholeModel.CurrentPointIndex)
            {
                case 0:
                    m_topControlButtonCurrent = m_topControlButtonCoc;
                    break;
                case 1:
                    m_topControlButtonCurrent = m_topControlButtonCen;
                    break;
                case 2:
                    m_topControlButtonCurrent = m_topControlButtonCep;
                    break;
            }
            m_topControlButtonCurrent.Pressed = true;
            TopControlType[] topcontrols = new TopControlType[1];
            topcontrols[0] = TopControlType.FirstTopControl;
            base.RefreshTopControls(topcontrols);
        }
        #endregion

        #region action overrides
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            // The tapped location is first forwarded to instruments and receivers as the clicked
            // position, even when no point exists yet.
            base.OnNewMapPosition(loc, ref handled);
            InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(loc);
            GPSInterface.TheReceivers.UpdateMouseClickedPosition(loc);

            if (ManholeModel == null)
                return;
            // Selecting by tap only applies once at least one point is measured.
            if (ManholeModel.IsIntialState
                || (ManholeModel.FirstPoint == null && ManholeModel.SecondPoint == null && ManholeModel.ThirdPoint == null))
                return;

            NLLocation nearbyLoc = null;
            // Starting at MaxValue lets the first point inside SearchRadius win, and the strict <
            // keeps the earlier point on a tie. Example: with SearchRadius 0.5 and distances of
            // 0.3 to point 1 and 0.1 to point 2, point 2 is picked; with distances of 0.6 and 0.7,
            // nothing is picked.
            double nearbyDist = double.MaxValue;
            double curDist = 0.0;

            if (ManholeModel.FirstPoint != null)
            {
                curDist = ManholeModel.FirstPoint.Location.Inverse(loc);
                if (curDist < nearbyDist)
                {
                    if (curDist <= this.SearchRadius)
                    {
                        nearbyDist = curDist;
                        nearbyLoc = ManholeModel.FirstPoint.Location;
                    }
                }
            }

            if (ManholeModel.SecondPoint != null)
            {
                curDist = ManholeModel.SecondPoint.Location.Inverse(loc);
                if (curDist < nearbyDist)
                {
                    if (curDist <= this.SearchRadius)
                    {
                        nearbyDist = curDist;
                        nearbyLoc = ManholeModel.SecondPoint.Location;
                    }
                }
            }
            if (ManholeModel.ThirdPoint != null)
            {
                curDist = ManholeModel.ThirdPoint.Location.Inverse(loc);
                if (curDist < nearbyDist)
                {
                    if (curDist <= this.SearchRadius)
                    {
                        nearbyDist = curDist;
                        nearbyLoc = ManholeModel.ThirdPoint.Location;
                    }
                }
            }
            if (nearbyLoc != null)
            {
                // The chosen location is matched back to its point with == in the order first,
                // second, third. Only one selector handler runs, exactly as if its button had been
                // clicked.
                if (ManholeModel.FirstPoint != null && nearbyLoc == ManholeModel.FirstPoint.Location)
                {
                    m_topControlButtonCoc_Click(null,EventArgs.Empty);
                    return;
                }
                if (ManholeModel.SecondPoint != null && nearbyLoc == ManholeModel.SecondPoint.Location)
                {
                    m_topControlButtonCen_Click(null, EventArgs.Empty);
                    return;
                }
                if (ManholeModel.ThirdPoint != null && nearbyLoc == ManholeModel.ThirdPoint.Location)
                {
                    m_topControlButtonCep_Click(null, EventArgs.Empty);
                    return;
                }
            }
        }
        /// <summary>
        /// Builds a model for three points and copies design values from Args. Only the fields for
        /// the current manhole type are read, and the rest stay 0. base.OnInit runs after the model
        /// and the m_bc fields are set, followed by UpdateButtons.
        /// </summary>
        protected override void OnInit()
        {
            ManholeInspectionSettingsArgs arg = (ManholeInspectionSettingsArgs)this.Args;

            ManholeModel = new ManholeInspectionModel(3);
            // GetData returns object, so these casts throw if an entry is missing or holds another
            // type.
            ManholeModel.CurrentManholeType = (ManholeInspectionModel.ManholeType)Args.GetData(ManholeInspectionSettingsArgs.CurrentManholeTypeArg);
            ManholeModel.CurrentMeasurementType = ManholeInspectionModel.MeasurementType.ManualPoint;
            NLLocation loc;
            m_bcManholeCenterLoc = loc = arg.CenterDesignPoint.Location;
            ManholeModel.ManholeCenterMeasuredLoc = loc;
            m_bcManholeCoverCenterLoc = m_bcManholeCenterLoc;
            ManholeModel.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;
            m_bcManholeCenterTolerance = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointCenterToleranceArg);
            m_bcManholeCoverRadius = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.FoundPointRadius);
            ManholeModel.ManholeCoverMeasuredRadius = m_bcManholeCoverRadius;
            m_bcManholeCoverRadiusTolerance = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.FoundPointRadiusToleranceArg);
            // Cylinder radius and tolerance are read only for the two cylinder types, and box
            // width, length and orientation only for the two junction box types.
            if (ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder || ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                m_bcManholeRadius = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointRadiusArg);
                ManholeModel.ManholeMeasuredRadius = m_bcManholeRadius;
                m_bcManholeRadiusTolerance = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointRadiusToleranceArg);
            }
            if (ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox || ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_bcBoxWidth = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointJunctionBoxWidthArg);
                ManholeModel.BoxMeasuredWidth = m_bcBoxWidth;
                m_bcBoxLength = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointJunctionBoxLengthArg);
                ManholeModel.BoxMeasuredLength = m_bcBoxLength;
                m_bcBoxOrientation = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointJunctionBoxOrientationArg);
                ManholeModel.BoxOrientation = m_bcBoxOrientation;
            }
            // For eccentric types the cover center is traversed from the design center by the
            // stored bearing and distance. Concentric types keep the cover center equal to the
            // center.
            if (ManholeModel.IsEccentric)
            {
                m_bcCoverCenterDistance = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointPointDistanceArg);
                ManholeModel.ManholeCoverCenterDistance = m_bcCoverCenterDistance;
                m_bcCoverBearingOrientation = (Double)this.Args.GetData(ManholeInspectionSettingsArgs.CheckPointPointOrientationArg);
                ManholeModel.ManholeCoverBearingOrientation = m_bcCoverBearingOrientation;
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.BearingAngle).ToString(m_bcCoverBearingOrientation);
                m_bcManholeCoverCenterLoc = m_bcManholeCenterLoc.Traverse2D(m_bcCoverBearingOrientation, m_bcCoverCenterDistance);
                ManholeModel.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;
            }

            base.OnInit();
            UpdateButtons();
        }

        protected override void OnDestroy()
        {
            // References are dropped before the base teardown, so any handler that runs afterwards
            // sees ManholeModel as null and returns.
            ManholeModel = null;
            m_topControlButtonCoc = null;
            m_topControlButtonCen = null;
            m_topControlButtonCep = null;
            m_topControlButtonCurrent = null;
            base.OnDestroy();
        }

        protected override void OnCancel()
        {
            // Cancelling only clears the model's points. Unlike reset, Args, the prompt and the
            // buttons are left as they are.
            if (ManholeModel != null)
            {
                ManholeModel.Reset();
            }
        }

        protected override void OnInitMap(Brimeto.SCS900.Framework.Map.IGCMap map)
        {
            // Zooms around the center when both the model and the center exist. Cylinders get a
            // square of ±2 radii: a center at x 100, y 200 with radius 0.6 gives y from 198.8 to
            // 201.2 and x from 99.4 to 100.6. A radius of 0 falls back to ±5. Junction boxes get
            // ±length in y and ±width in x, or ±5 if either value is 0.
            base.OnInitMap(map);
            if (ManholeModel != null && m_bcManholeCenterLoc != null)
            {
                NLExtents extents = new NLExtents();
                switch (ManholeModel.CurrentManholeType)
                {
                    case ManholeInspectionModel.ManholeType.ConcentricCylinder:
                        {
                            extents = new NLExtents(m_bcManholeCenterLoc.y + 2 * m_bcManholeRadius,
                                m_bcManholeCenterLoc.y - 2 * m_bcManholeRadius,
                                m_bcManholeCenterLoc.x - 2 * m_bcManholeRadius,
                                m_bcManholeCenterLoc.x + 2 * m_bcManholeRadius);
                            if (m_bcManholeRadius == 0)
                            {
                                extents = new NLExtents(m_bcManholeCenterLoc.y + 5.0,
                                m_bcManholeCenterLoc.y - 5.0,
                                m_bcManholeCenterLoc.x - 5.0,
                                m_bcManholeCenterLoc.x + 5.0);
                            }
                            break;
                        }
                    case ManholeInspectionModel.ManholeType.EccentricCylinder:
                        {
                            extents = new NLExtents(m_bcManholeCenterLoc.y + 2 * m_bcManholeRadius,
                                m_bcManholeCenterLoc.y - 2 * m_bcManholeRadius,
                                m_bcManholeCenterLoc.x - 2 * m_bcManholeRadius,
                                m_bcManholeCenterLoc.x + 2 * m_bcManholeRadius);
                            if (m_bcManholeRadius == 0)
                            {
                                extents = new NLExtents(m_bcManholeCenterLoc.y + 5.0,
                                m_bcManholeCenterLoc.y - 5.0,
                                m_bcManholeCenterLoc.x - 5.0,
                                m_bcManholeCenterLoc.x + 5.0);
                            }
                            break;
                        }
                    case ManholeInspectionModel.ManholeType.ConcentricJunctionBox:
                    case ManholeInspectionModel.ManholeType.EccentricJunctionBox:
                        {
                            if (m_bcBoxWidth == 0 || m_bcBoxLength == 0)
                            {
                                extents = new NLExtents(m_bcManholeCenterLoc.y + 5.0,
                                m_bcManholeCenterLoc.y - 5.0,
                                m_bcManholeCenterLoc.x - 5.0,
                                m_bcManholeCenterLoc.x + 5.0);
                            }
                            else
                            {
                                extents = new NLExtents(m_bcManholeCenterLoc.y + m_bcBoxLength,
                                m_bcManholeCenterLoc.y - m_bcBoxLength,
                                m_bcManholeCenterLoc.x - m_bcBoxWidth,
                                m_bcManholeCenterLoc.x + m_bcBoxWidth);
                            }
                            break;
                        }
                }
                // For a type outside the four cases, the default extents built above remain.
                // ZoomRect runs only for non-empty extents, while plan objects are redrawn in
                // every case.
                if (!extents.IsEmpty())
                    CurrentMap.ZoomRect(extents);
                UpdatePlanObjects();
            }
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // No validation happens here; OnAction performs its own checks and reports errors
            // itself.
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// Has two roles. When the model is ready to save and all three points exist, it completes
        /// by putting them into MeasuredPointsArg and returning true. Otherwise it measures the
        /// selected point and returns false so the task stays open.
        /// </summary>
        protected override bool OnAction()
        {
            if (ManholeModel == null)
                return false;
            if (ManholeModel.IsReadyToSave)
            {
                //save data...
                if (ManholeModel.FirstPoint != null && ManholeModel.SecondPoint != null && ManholeModel.ThirdPoint != null)
                {
                    List<IGCPoint> lstPt = new List<IGCPoint>();
                    lstPt.Add(ManholeModel.FirstPoint);
                    lstPt.Add(ManholeModel.SecondPoint);
                    lstPt.Add(ManholeModel.ThirdPoint);
                    Args.SetData(ManholeInspectionSettingsArgs.MeasuredPointsArg, lstPt);
                    return true;
                }
            }
            #region measurement
            // The stored point comes from the plan map's current location and must be valid and
            // 3D. The receiver position is recorded separately in PerformMeasuringAction.
            NLLocation loc = MapManager.GetPlanMap().GetCurrentLocation();
            if (loc == null || !loc.IsValid() || !loc.Is3d())
            {
                ShowErrorMessage(SCS900Strings.Err_CannotMeasure_LocUnknown);
                return false;
            }
            m_currentLocation = loc;
            bool pointAlreadyExists = false;
            // A slot whose state is MOVEMENT is replaced with the flag true; a slot in any other
            // state uses false.
            if (ManholeModel.CurrentPointIndex == 0)
            {
                if (ManholeModel.FirstPointState == ManholeInspectionModel.MeasurementState.MOVEMENT)
                {
                    pointAlreadyExists = true;
                }
            }
            else if (ManholeModel.CurrentPointIndex == 1)
            {
                if (ManholeModel.SecondPointState == ManholeInspectionModel.MeasurementState.MOVEMENT)
                {
                    pointAlreadyExists = true;
                }
            }
            else if (ManholeModel.CurrentPointIndex == 2)
            {
                if (ManholeModel.ThirdPointState == ManholeInspectionModel.MeasurementState.MOVEMENT)
                {
                    pointAlreadyExists = true;
                }
            }

            // The model holds this map-based point; the receiver point for the same slot is added
            // in PerformMeasuringAction.
            IGCPoint pointMeasured = new LocationPoint(m_currentLocation);
            if (pointAlreadyExists)
            {
                ManholeModel.ReplaceCurrentIndexPoint(pointMeasured, true);
            }
            else
            {
                ManholeModel.ReplaceCurrentIndexPoint(pointMeasured, false);
            }

            //Min Offset Check
            if (ManholeModel.PointCount <= 1)
            {
                // For the first point the check's result is ignored, and its out distance becomes
                // the reference passed to the checks for later points.
                ManholeModel.IsMinimumAngle(m_bcManholeCoverCenterLoc, pointMeasured, 20, m_dInitialMinimumDistance, out m_dMinimumDistance);
                m_dInitialMinimumDistance = m_dMinimumDistance;
            }
            else if (!ManholeModel.IsMinimumAngle(m_bcManholeCoverCenterLoc, pointMeasured, 20, m_dInitialMinimumDistance, out m_dMinimumDistance))
            {
                // From the second point on, a failing check asks the user. Any answer other than
                // yes clears the new point and aborts.
                NLSmartString strQuery = SCS900Strings.Query_MessagePtTooCloseFormat(Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LengthShort).ToString(m_dMinimumDistance, false, true));
                if (ShowYesNoMessage(strQuery) != MessageBoxResultType.YES)
                {
                    ManholeModel.ReplaceCurrentIndexPoint(null, true);
                    return false;
                }
            }

            // If the receiver measurement fails or is cancelled, the stored point is cleared so
            // that the slot is empty again.
            if (!PerformMeasuringAction())
            {
                ManholeModel.ReplaceCurrentIndexPoint(null, true);
                return false;
            }
            // The model recomputes the geometry around the cover center. The task then copies back
            // the radius, center, cover center and elevation and publishes them to Args.
            ManholeModel.UpdateRadius(m_bcManholeCoverCenterLoc);
            m_bcManholeCoverRadius = ManholeModel.ManholeCoverMeasuredRadius;
            m_bcManholeCenterLoc = ManholeModel.ManholeCenterMeasuredLoc;
            m_bcManholeCoverCenterLoc = ManholeModel.ManholeCoverMeasuredLoc;
            m_dCoverElevation = ManholeModel.ManholeCoverElevation;
            Args.SetData(ManholeInspectionSettingsArgs.FoundPointRadius, m_bcManholeCoverRadius);
            Args.SetData(ManholeInspectionSettingsArgs.CenterDesignPoint, m_bcManholeCenterLoc);
            Args.SetData(ManholeInspectionSettingsArgs.ReferenceFromCenterLoc, m_bcManholeCoverCenterLoc);
            Args.SetData(SetElevationToSPArgs.ElevationArg, m_dCoverElevation);
            // Auto-advance applies only when the next slot is still empty: index 0 with no point
            // 2, or index 1 with no point 3. Otherwise the index jumps to the first missing point.
            // For example, measuring point 3 while point 1 is missing moves to index 0; with all
            // three present, the index and prompt stay unchanged.
            if ((ManholeModel.CurrentPointIndex == 0 && ManholeModel.SecondPoint == null) || (ManholeModel.CurrentPointIndex == 1 && ManholeModel.ThirdPoint == null))
            {
                if (ManholeModel.AutoAdvanceToNextItem())
                {
                    if (ManholeModel.CurrentPointIndex == 1)
                    {
                        SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));
                    }
                    else if (ManholeModel.CurrentPointIndex == 2)
                    {
                        SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));

                    }
                }
            }
            else
            {
                if (ManholeModel.FirstPoint == null)
                {
                    ManholeModel.SetCurrentPointIndex(0);
                    SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));
                }
                else if (ManholeModel.SecondPoint == null)
                {
                    ManholeModel.SetCurrentPointIndex(1);
                    SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));
                }
                else if (ManholeModel.ThirdPoint == null)
                {
                    ManholeModel.SetCurrentPointIndex(2);
                    SetPromptText(SCS900Strings.Prompt_MeasureCoverPtFormat(NLSmartString.From(ManholeModel.CurrentPointIndex + 1)));
                }
            }
            #endregion

            // A point now exists, so undo and reset appear once the first row is rebuilt below.
            ShouldShowUndoButton = true;
            ShouldShowResetButton = true;

            UpdateControlButtonsState();

            UpdatePlanObjects();

            UpdateButtons();

            // As in UpdateCurrentUserOperation, the first call passes the enum's default value,
            // and the second rebuilds the first row explicitly.
            TopControlType[] topcontrols = new TopControlType[1];
            UpdateTopControls(topcontrols);

            topcontrols = new TopControlType[1];
            topcontrols[0] = TopControlType.FirstTopControl;
            base.UpdateTopControls(topcontrols);

            return false; // Never return to MainMenu
        }

        /// <summary>
        /// Logs each measured point, meaning the receiver position and raw data, as a separate job
        /// point. Junction boxes use the check prefix, the JB cover description and fJXBoxCover;
        /// all other types use the man prefix, the man cover description and fPlanPt. One
        /// ManholePtInfo is reused, with its fields overwritten on each pass.
        /// </summary>
        public void SaveJobData(Guid syncId, Guid resultId, IWorkflowArgs reportArgs)
        {
            if(ManholeModel != null)
            {
                if (ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox || ManholeModel.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox)
                {
                    ManholePtInfo mcptInfo = new ManholePtInfo();
                    mcptInfo.DescriptionSuffix = SCS900Strings.Value_CheckPtDesc_JBCover;
                    for (int i = 0; i < ManholeModel.MeasurementPointCount; i++)
                    {
                        // A fresh point name is fetched for every measured point before it is
                        // saved.
                        mcptInfo.Name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(DataLogger.kCheckPrefix);
                        mcptInfo.MeasuredLocation = ManholeModel.GetMeasuredPoint(i).Location;
                        mcptInfo.MeasuredPosRawData = ManholeModel.GetMeasuredRawData(i);
                        SaveJobPointData(mcptInfo, reportArgs, false, syncId, resultId, FEATURE_TYPE.fJXBoxCover, null);
                    }
                }
                else
                {
                    ManholePtInfo mcptInfo = new ManholePtInfo();
                    mcptInfo.DescriptionSuffix = SCS900Strings.Value_CheckPtDesc_ManCover;
                    for (int i = 0; i < ManholeModel.MeasurementPointCount; i++)
                    {
                        mcptInfo.Name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(DataLogger.kManPrefix);
                        mcptInfo.MeasuredLocation = ManholeModel.GetMeasuredPoint(i).Location;
                        mcptInfo.MeasuredPosRawData = ManholeModel.GetMeasuredRawData(i);
                        SaveJobPointData(mcptInfo, reportArgs, false, syncId, resultId, FEATURE_TYPE.fPlanPt, null);
                    }
                }
            }
        }
        #endregion

        #region HelperMethods
        /// <summary>
        /// Records the receiver position for the current slot, and reports an error and fails when
        /// no receiver is connected. In static mode it runs the logging workflows first, and
        /// cancelling either of them fails without recording anything. In other modes it takes the
        /// last live position.
        /// </summary>
        protected override bool PerformMeasuringAction()
        {
            NLLocation location = new NLLocation();
            bool isReceiverConnected = GPSInterface.TheReceivers.IsReceiverConnected();
            if (isReceiverConnected)
            {
                IDeviceData deviceData;
                if (GPSInterface.TheReceivers.currentMeasureMode() == MEASUREMODE.STATIC)
                {
                    // The point-name workflow runs only when data logging is enabled, while the
                    // data-logging configuration workflow always runs in static mode.
                    if (ConnectGPSArgs.DataLoggingEnabled.BoolValue)
                    {
                        IWorkflow prevPointNameWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.workflowPointName);
                        prevPointNameWorkflow.Args.SetData(SaveObjectWorkflowArgs.IsStaticMode, true);
                        prevPointNameWorkflow.Args.SetData(SaveObjectWorkflowArgs.DefaultNameToShow, SaveObjectWorkflowArgs.LastPointName.StringValue);
                        if (!ExecuteWorkflow(prevPointNameWorkflow))
                            return false;
                    }

                    IWorkflow dataLoggingWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.workflowConfigureDataLogging);
                    dataLoggingWorkflow.Args.SetData(SaveObjectWorkflowArgs.DefaultNameToShow, ConnectGPSArgs.DataLoggingPointName.StringValue);
                    if (!ExecuteWorkflow(dataLoggingWorkflow))
                        return false;
                    GPSInterface.TheReceivers.GetLastStaticMapLocation(ref location);
                    GPSInterface.TheReceivers.GetLastStaticRawPosition(out deviceData);
                }
                else
                {
                    GPSInterface.TheReceivers.GetLastMapLocation(ref location);
                    GPSInterface.TheReceivers.GetLastRawPosition(out deviceData);
                }
                // GPS data with fewer than four satellites used in the position is rejected; other
                // device data types skip this check.
                if (deviceData.GetDataType() == DeviceDataType.GPS_DEVICE_DATA_T)
                {
                    GpsDeviceData gpsData = (GpsDeviceData)deviceData;
                    if (gpsData.GPSData.m_iNumSatsUsedInPos < 4)
                    {
                        ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                        return false;
                    }
                }
                IGCPoint point = new LocationPoint(location);
                // Stored together with its raw device data under the flag false; SaveJobData later
                // reads both back through GetMeasuredPoint and GetMeasuredRawData.
                ManholeModel.ReplaceMeasuredCurrentIndexPoint(point, deviceData, false);
            }
            else
            {
                ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                return false;
            }
            return true;
        }
        #endregion
        #region tap and hold
        protected bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            // Delegates tap-and-hold processing to TapHoldHelper, passing this task's UI factory,
            // map manager, a callback that sends the cancel event, and ExecuteWorkflow.
            return Brimeto.SCS900.Data.DataManagement.TapHoldHelper.WorkflowProcessTapAndHold(id, tappedObject, locTap, GetUIFactory(), base.m_mapManager, () => { base.SendCancelEvent(); }, ExecuteWorkflow, null);
        }
        /// <summary>
        /// Returns false for the eight listed operation ids and true for any other id.
        /// </summary>
        protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
        {
           if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constStakeLine)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constStakePoint)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constCheckLine)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constCheckPoint)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constContinueMeasuring)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constStakeoutRoadway)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constStakeRoadSurface)
            {
                return false;
            }
            else if (id == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constStakeNonRoadSurface)
            {
                return false;
            }
            return true;
        }
        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            // Hands TapHoldProcess and EnableTapHoldOperation to the helper as its two callbacks,
            // passing no tapped object.
            Brimeto.SCS900.Data.DataManagement.TapHoldHelper.onTapAndHold(tapLoc, null, this.CurrentMapControl.MapFrame,
                this.GetUIFactory(),
                new Func<int, object, NLLocation, bool>(this.TapHoldProcess),
                new Func<int, object, bool >(this.EnableTapHoldOperation));
        }
        #endregion
    }
}
