/*
 * Runs the build-inspection step that measures the outer edge of a manhole: one edge point for a
 * cylinder, or three for a junction box. OnInit creates a ManholeInspectionModel sized for the
 * manhole type and loads design values from the workflow args. Each OnAction either takes a GPS
 * measurement at the current point index and moves on, or, once the model is ready to save,
 * appends the points to the shared point list in Args and returns true. For eccentric shapes the
 * manhole center is recomputed from the measured points and written back to Args. Edge buttons,
 * map clicks, undo and reset all change the model's current point index and then refresh prompts,
 * plan objects and buttons through the same helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.DataModel.Net;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Images;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class ManholeOuterEdgePointTask : ManholeInspectionTask
    {
        /// <summary>
        /// Manhole center. OnInit reads it from Args, undo and reset of a box reload it from the
        /// design center point, and OnAction recomputes it for eccentric shapes. Each change is
        /// copied into the model's ManholeCenterMeasuredLoc, and Args is updated at every site
        /// except OnInit.
        /// </summary>
        protected NLLocation m_bcManholeCenterLoc;

        protected double m_bcManholeCenterTolerance;

        /// <summary>
        /// For cylinders this starts as the design radius from Args. After a cylinder measurement
        /// it takes the model's measured radius, which is also written back to Args under
        /// ManholePrdRadius.
        /// </summary>
        protected double m_bcManholeRadius;

        protected double m_bcManholeRadiusTolerance;

        /// <summary>
        /// Design cover center. It is given to the model as the cover location and serves as the
        /// fixed point when an eccentric cylinder's center is computed.
        /// </summary>
        protected NLLocation m_bcManholeCoverCenterLoc;

        protected double m_bcManholeCoverRadius;

        protected double m_bcManholeCoverRadiusTolerance;

        /// <summary>
        /// The three box values are read from Args into the model on init, undo and reset, so the
        /// model always starts again from the design box.
        /// </summary>
        protected double m_bcBoxWidth;

        protected double m_bcBoxLength;

        protected double m_bcBoxOrientation;

        /// <summary>
        /// Sticky edge buttons, one for each junction-box point index 0, 1 and 2.
        /// OnUpdateSecondTopControl creates them on first use, and OnDestroy drops them.
        /// </summary>
        private IGCBitmapButtonControl m_firstEdgeButton;
        private IGCBitmapButtonControl m_secondEdgeButton;
        private IGCBitmapButtonControl m_thirdEdgeButton;

        /// <summary>
        /// The edge button now shown pressed. It is remembered so the next selection can release it
        /// before pressing another.
        /// </summary>
        private IGCBitmapButtonControl m_pressedEdgeButton;

        /// <summary>
        /// Null before OnInit and after OnDestroy. Most handlers return early while it is null.
        /// </summary>
        private ManholeInspectionModel m_model = null;

        /// <summary>
        /// The host panel workflow. Its action button text is kept the same as this task's.
        /// </summary>
        private PanelBasedWorkflow m_panelWorkflow = null;

        private PanelBasedWorkflow PanelWorkflow
        {
            get { return m_panelWorkflow; }
            set { m_panelWorkflow = value; }
        }

        /// <summary>
        /// Gives the base inspection task access to the model this class creates in OnInit.
        /// </summary>
        protected override IManholeInspectionModel DataModel
        {
            get { return m_model; }
        }

        /// <summary>
        /// Picks the title from the manhole type. When the model is null or the type is
        /// ConcentricCylinder, the switch matches nothing and the concentric cylinder title is
        /// used.
        /// </summary>
        protected override NLSmartString InitFirstRowText
        {
            get
            {
                if (m_model != null)
                    switch (m_model.CurrentManholeType)
                    {
                        case ManholeInspectionModel.ManholeType.EccentricCylinder:
                            return SCS900Strings.Title_EccentricCylinder;
                        case ManholeInspectionModel.ManholeType.ConcentricJunctionBox:
                            return SCS900Strings.Title_ConcentricJunctionBox;
                        case ManholeInspectionModel.ManholeType.EccentricJunctionBox:
                            return SCS900Strings.Title_EccentricJunctionBox;
                    }

                return SCS900Strings.Title_ConcentricCylinder;
            }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return MeasurePrompt; }
        }

        /// <summary>
        /// The plan-map location taken for the latest measurement attempt. It starts invalid until
        /// OnAction stores a valid 3D location.
        /// </summary>
        protected NLLocation m_currentLocation = Brimeto.Notelib.NLLocation.GetInvalidLoc();

        /// <summary>
        /// The panel workflow must be assigned before UpdateButtons, because UpdateButtons sets its
        /// button text. The model does not exist yet, so the label starts as Measure.
        /// </summary>
        public ManholeOuterEdgePointTask(IWorkflowArgs args, PanelBasedWorkflow panelWorkflow) : base(args)
        {
            PanelWorkflow = panelWorkflow;
            UpdateButtons();
        }

        /// <summary>
        /// Shows Next only when the model is ready to save and every required point exists: all
        /// three for a junction box, the first for a cylinder. In every other case, including a
        /// null model, the label stays Measure.
        /// </summary>
        protected void UpdateButtons()
        {
            NLSmartString buttonText = SCS900Strings.Btn_Measure;
            if (m_model != null)
            {
                if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                    m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
                {
                    if (m_model.IsReadyToSave && m_model.FirstPoint != null && m_model.SecondPoint != null &&
                        m_model.ThirdPoint != null)
                        buttonText = SCS900Strings.Btn_Next;
                }
                else
                {
                    if (m_model.IsReadyToSave && m_model.FirstPoint != null)
                        buttonText = SCS900Strings.Btn_Next;
                }
            }

            // The same text goes to this task and to the panel workflow, so both action buttons
            // show the same label.
            SetActionButtonText(buttonText);
            PanelWorkflow.SetActionButtonText(buttonText);
            RefreshPanelButtons();
        }

        /// <summary>
        /// Uses the same type-to-title mapping as InitFirstRowText, again with the concentric
        /// cylinder title as the fallback.
        /// </summary>
        public override NLSmartString TaskName
        {
            get
            {
                if (m_model != null)
                    switch (m_model.CurrentManholeType)
                    {
                        case ManholeInspectionModel.ManholeType.EccentricCylinder:
                            return SCS900Strings.Title_EccentricCylinder;
                        case ManholeInspectionModel.ManholeType.ConcentricJunctionBox:
                            return SCS900Strings.Title_ConcentricJunctionBox;
                        case ManholeInspectionModel.ManholeType.EccentricJunctionBox:
                            return SCS900Strings.Title_EccentricJunctionBox;
                    }

                return SCS900Strings.Title_ConcentricCylinder;
            }
        }

        /// <summary>
        /// The first row holds help, reset and undo. The second holds the junction-box edge
        /// buttons.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 2; }
        }

        /// <summary>
        /// Help and reset depend only on the base flags. Undo is added only for junction boxes,
        /// because a cylinder has a single point to measure.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateFirstTopControl(topControl, UIFactory);
            if (ShouldShowHelpButton)
            {
                AddHelpButton(topControl, UIFactory);
            }

            if (ShouldShowResetButton)
            {
                AddResetButton(topControl, UIFactory);
            }

            if (m_model != null)
            {
                if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                    m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
                {
                    if (ShouldShowUndoButton)
                    {
                        AddUndoButton(topControl, UIFactory);
                    }
                }
            }
        }

        /// <summary>
        /// Cylinders get no edge buttons. For boxes, each button is created and wired once, then
        /// added again on every refresh, in the order third, second, first. The pressed state is
        /// restored at the end.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateSecondTopControl(topControl, UIFactory);
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType != ManholeInspectionModel.ManholeType.ConcentricJunctionBox &&
                m_model.CurrentManholeType != ManholeInspectionModel.ManholeType.EccentricJunctionBox)
                return;

            if (m_thirdEdgeButton == null)
            {
                m_thirdEdgeButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.StakeOuterEdge3);
                m_thirdEdgeButton.Click += OnThirdEdgeButtonClick;
                m_thirdEdgeButton.IsStickyButton = true;
            }

            topControl.AddRightControl(m_thirdEdgeButton);
            if (m_secondEdgeButton == null)
            {
                m_secondEdgeButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.StakeOuterEdge2);
                m_secondEdgeButton.Click += OnSecondEdgeButtonClick;
                m_secondEdgeButton.IsStickyButton = true;
            }

            topControl.AddRightControl(m_secondEdgeButton);
            if (m_firstEdgeButton == null)
            {
                m_firstEdgeButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.StakeOuterEdge1);
                m_firstEdgeButton.Click += OnFirstEdgeButtonClick;
                m_firstEdgeButton.IsStickyButton = true;
            }

            topControl.AddRightControl(m_firstEdgeButton);
            UpdatePressedEdgeButton();
        }

        /// <summary>
        /// Creates the help button once. It is added only if the row does not already hold it, so
        /// repeated refreshes do not add it twice.
        /// </summary>
        protected void AddHelpButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_helpButtonCtrl == null)
            {
                m_helpButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.GenericPurpleQuestion);
                m_helpButtonCtrl.Visible = true;
                m_helpButtonCtrl.Click += OnHelpButtonClick;
            }

            if (!topControl.ContainsControl(m_helpButtonCtrl))
            {
                topControl.AddRightControl(m_helpButtonCtrl);
            }
        }

        /// <summary>
        /// Same lazy creation and contains-check as the help button, wired to OnResetButtonClick.
        /// </summary>
        protected void AddResetButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_resetButtonCtrl == null)
            {
                m_resetButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.SwitchReset);
                m_resetButtonCtrl.Visible = true;
                m_resetButtonCtrl.Click += OnResetButtonClick;
            }

            if (!topControl.ContainsControl(m_resetButtonCtrl))
            {
                topControl.AddRightControl(m_resetButtonCtrl);
            }
        }

        /// <summary>
        /// Same lazy creation and contains-check, wired to OnUndoButtonClick.
        /// OnUpdateFirstTopControl calls this only for junction boxes.
        /// </summary>
        protected void AddUndoButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_undoButtonCtrl == null)
            {
                m_undoButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.TextUndo);
                m_undoButtonCtrl.Visible = true;
                m_undoButtonCtrl.Click += OnUndoButtonClick;
            }

            if (!topControl.ContainsControl(m_undoButtonCtrl))
            {
                topControl.AddRightControl(m_undoButtonCtrl);
            }
        }

        /// <summary>
        /// Opens the selection help workflow at the Build measurement entry, matching the
        /// measurement type set in OnInit.
        /// </summary>
        private void OnHelpButtonClick(object sender, EventArgs e)
        {
            if (m_model == null)
                return;

            // The index is passed through the new workflow's own Args before it runs.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SelectionHelpWorkflow);
            workflow.Args.SetData(SelectionHelpArgs.MenuSelectionIndex,
                ManholeInspectionSettingsArgs.MeasurementType.Build);
            ExecuteWorkflow(workflow);
        }

        /// <summary>
        /// Undo applies only to junction boxes. After the model steps back, the design box values
        /// and design center are restored, so later measurements and eccentric recomputation start
        /// from design values, not from an earlier computed center.
        /// </summary>
        private void OnUndoButtonClick(object sender, EventArgs e)
        {
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                return;
            }

            m_model.Undo();
            // Once nothing is left measured, undo and reset are hidden, since there is nothing
            // more to take back.
            if (m_model.IsIntialState ||
                (m_model.FirstPoint == null && m_model.SecondPoint == null && m_model.ThirdPoint == null))
            {
                ShouldShowUndoButton = false;
                ShouldShowResetButton = false;
            }

            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                // Only the eccentric box carries a cover-to-center distance, so only it is
                // reloaded.
                m_model.ManholeCoverCenterDistance = (double) Args.GetData(ConstWorkFlowArgsStr.ManholeCoverDist);
            }

            m_bcBoxWidth = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdBoxWidth);
            m_model.BoxMeasuredWidth = m_bcBoxWidth;
            m_bcBoxLength = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdBoxLength);
            m_model.BoxMeasuredLength = m_bcBoxLength;
            m_bcBoxOrientation = (double) Args.GetData(ConstWorkFlowArgsStr.ManholeBoxOrientation);
            m_model.BoxOrientation = m_bcBoxOrientation;
            ManholeInspectionSettingsArgs settingsArgs = (ManholeInspectionSettingsArgs) Args;
            // The chained assignment sets the field and the model together. Writing the same value
            // to Args lets later steps see the design center again.
            m_model.ManholeCenterMeasuredLoc = m_bcManholeCenterLoc = settingsArgs.CenterDesignPoint.Location;
            Args.SetData(ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg, m_bcManholeCenterLoc);

            // The prompt numbers points from one. For example, CurrentPointIndex 1 gives a prompt
            // for point 2.
            SetPromptText(SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(m_model.CurrentPointIndex + 1)));
            UpdatePressedEdgeButton();
            base.UpdatePlanObjects();
            UpdateButtons();
        }

        /// <summary>
        /// The opening prompt. Junction boxes always start at point 1, eccentric cylinders get
        /// their own wording, and concentric cylinders or a null model get the plain outer-edge
        /// prompt.
        /// </summary>
        private NLSmartString MeasurePrompt
        {
            get
            {
                if (m_model == null)
                    return SCS900Strings.Prompt_MeasureOuterEdgePt;
                switch (m_model.CurrentManholeType)
                {
                    case ManholeInspectionModel.ManholeType.ConcentricJunctionBox:
                    case ManholeInspectionModel.ManholeType.EccentricJunctionBox:
                        return SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(1));
                    case ManholeInspectionModel.ManholeType.EccentricCylinder:
                        return SCS900Strings.Prompt_EccentricOuterEdge;
                }

                return SCS900Strings.Prompt_MeasureOuterEdgePt;
            }
        }

        /// <summary>
        /// Clears the whole measurement and shows the opening prompt again with undo and reset
        /// hidden. For junction boxes it reloads the same design values and center that undo
        /// restores. OnNewMapPosition also calls this for cylinders after the user confirms.
        /// </summary>
        private void OnResetButtonClick(object sender, EventArgs e)
        {
            if (m_model == null)
                return;
            m_model.Reset();
            SetPromptText(MeasurePrompt);
            ShouldShowUndoButton = false;
            ShouldShowResetButton = false;

            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
                {
                    m_model.ManholeCoverCenterDistance = (double) Args.GetData(ConstWorkFlowArgsStr.ManholeCoverDist);
                }

                m_bcBoxWidth = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdBoxWidth);
                m_model.BoxMeasuredWidth = m_bcBoxWidth;
                m_bcBoxLength = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdBoxLength);
                m_model.BoxMeasuredLength = m_bcBoxLength;
                m_bcBoxOrientation = (double) Args.GetData(ConstWorkFlowArgsStr.ManholeBoxOrientation);
                m_model.BoxOrientation = m_bcBoxOrientation;
                ManholeInspectionSettingsArgs settingsArgs = (ManholeInspectionSettingsArgs) Args;
                m_model.ManholeCenterMeasuredLoc = m_bcManholeCenterLoc = settingsArgs.CenterDesignPoint.Location;
                Args.SetData(ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg, m_bcManholeCenterLoc);
            }

            UpdatePressedEdgeButton();
            base.UpdatePlanObjects();
            UpdateButtons();
        }

        /// <summary>
        /// For an empty first slot, this only makes index 0 current. For a filled slot, it asks
        /// whether to measure point 1 again. Yes clears both the stored and the measured point and
        /// keeps the button pressed; No releases the press. Both paths end in
        /// RefreshAfterPointSelection.
        /// </summary>
        private void OnFirstEdgeButtonClick(object sender, EventArgs e)
        {
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                return;
            }

            if (m_model.FirstPoint == null)
            {
                m_model.SetCurrentPointIndex(0);
                RefreshAfterPointSelection();
                return;
            }

            NLSmartString message =
                SCS900Strings.Prompt_MeasureOuterPtAgainFormat(NLSmartString.From(1));
            MessageBoxResultType result = ShowYesNoMessage(message);
            if (result == MessageBoxResultType.Yes)
            {
                m_model.SetCurrentPointIndex(0);
                // Clears the display point and then the measured point with null raw data, so
                // neither copy of the old measurement remains at index 0.
                m_model.ReplaceCurrentIndexPoint(null, true);
                m_model.ReplaceMeasuredCurrentIndexPoint(null, null, true);
                m_firstEdgeButton.Pressed = true;
            }
            else
            {
                m_firstEdgeButton.Pressed = false;
            }

            RefreshAfterPointSelection();
        }

        /// <summary>
        /// Same flow as the first edge button, for index 1 and point number 2.
        /// </summary>
        private void OnSecondEdgeButtonClick(object sender, EventArgs e)
        {
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                return;
            }

            if (m_model.SecondPoint == null)
            {
                m_model.SetCurrentPointIndex(1);
                RefreshAfterPointSelection();
                return;
            }

            NLSmartString message =
                SCS900Strings.Prompt_MeasureOuterPtAgainFormat(NLSmartString.From(2));
            MessageBoxResultType result = ShowYesNoMessage(message);
            if (result == MessageBoxResultType.Yes)
            {
                m_model.SetCurrentPointIndex(1);
                m_model.ReplaceCurrentIndexPoint(null, true);
                m_model.ReplaceMeasuredCurrentIndexPoint(null, null, true);
                m_secondEdgeButton.Pressed = true;
            }
            else
            {
                m_secondEdgeButton.Pressed = false;
            }

            RefreshAfterPointSelection();
        }

        /// <summary>
        /// Same flow as the first edge button, for index 2 and point number 3.
        /// </summary>
        private void OnThirdEdgeButtonClick(object sender, EventArgs e)
        {
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                return;
            }

            if (m_model.ThirdPoint == null)
            {
                m_model.SetCurrentPointIndex(2);
                RefreshAfterPointSelection();
                return;
            }

            NLSmartString message =
                SCS900Strings.Prompt_MeasureOuterPtAgainFormat(NLSmartString.From(3));
            MessageBoxResultType result = ShowYesNoMessage(message);
            if (result == MessageBoxResultType.Yes)
            {
                m_model.SetCurrentPointIndex(2);
                m_model.ReplaceCurrentIndexPoint(null, true);
                m_model.ReplaceMeasuredCurrentIndexPoint(null, null, true);
                m_thirdEdgeButton.Pressed = true;
            }
            else
            {
                m_thirdEdgeButton.Pressed = false;
            }

            RefreshAfterPointSelection();
        }

        /// <summary>
        /// Shared refresh after a point is selected or cleared. For boxes, it hides undo and reset
        /// when nothing is measured, prompts for the current point and moves the pressed highlight.
        /// For cylinders, it only hides reset when the first point is missing. Then it rebuilds
        /// plan objects and buttons, and finally the first and second top rows.
        /// </summary>
        private void RefreshAfterPointSelection()
        {
            if (m_model == null)
                return;

            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                if (m_model.IsIntialState ||
                    (m_model.FirstPoint == null && m_model.SecondPoint == null && m_model.ThirdPoint == null))
                {
                    ShouldShowUndoButton = false;
                    ShouldShowResetButton = false;
                }

                SetPromptText(SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(m_model.CurrentPointIndex + 1)));
                UpdatePressedEdgeButton();
            }
            else
            {
                if (m_model.IsIntialState || m_model.FirstPoint == null)
                {
                    ShouldShowResetButton = false;
                }
            }

            base.UpdatePlanObjects();
            UpdateButtons();
            UpdateTopControls(new TopControlType[]
            {
                TopControlType.FirstTopControl
            });
            UpdateTopControls(new TopControlType[]
            {
                TopControlType.SecondTopControl
            });
        }

        /// <summary>
        /// Does nothing for cylinders or a null model. For boxes, it releases the previous button
        /// and presses the one matching CurrentPointIndex 0, 1 or 2, then redraws only the second
        /// row.
        /// </summary>
        private void UpdatePressedEdgeButton()
        {
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
                return;
            if (m_pressedEdgeButton != null)
            {
                m_pressedEdgeButton.Pressed = false;
            }

            switch (m_model.CurrentPointIndex)
            {
                case 0:
                    m_pressedEdgeButton = m_firstEdgeButton;
                    break;
                case 1:
                    m_pressedEdgeButton = m_secondEdgeButton;
                    break;
                case 2:
                    m_pressedEdgeButton = m_thirdEdgeButton;
                    break;
            }

            m_pressedEdgeButton.Pressed = true;
            RefreshTopControls(new TopControlType[]
            {
                TopControlType.SecondTopControl
            });
        }

        /// <summary>
        /// Passes every map click to the instrument and receiver interfaces first. Then, if some
        /// points are measured, it checks whether the click lands within SearchRadius of a measured
        /// point and, if so, offers to measure that point again.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            base.OnNewMapPosition(loc, ref handled);
            InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(loc);
            GPSInterface.TheReceivers.UpdateMouseClickedPosition(loc);

            if (m_model == null)
                return;
            bool isBox = m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                         m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox;
            if (isBox)
            {
                if (m_model.IsIntialState ||
                    (m_model.FirstPoint == null && m_model.SecondPoint == null && m_model.ThirdPoint == null))
                {
                    return;
                }
            }
            else if (m_model.IsIntialState || m_model.FirstPoint == null)
            {
                return;
            }

            // Nearest-point search. It starts at double.MaxValue and keeps a point only if it is
            // within SearchRadius and strictly closer. For example, with a radius of 0.5,
            // distances of 0.3 to point 1 and 0.2 to point 2 select point 2; on a tie, the earlier
            // point wins.
            NLLocation nearestLocation = null;
            double nearestDistance = double.MaxValue;
            if (m_model.FirstPoint != null)
            {
                double firstDistance = m_model.FirstPoint.Location.Inverse(loc);
                if (firstDistance <= SearchRadius && firstDistance < nearestDistance)
                {
                    nearestLocation = m_model.FirstPoint.Location;
                    nearestDistance = firstDistance;
                }
            }

            // Cylinders have only the first point, so the second and third are searched only for
            // junction boxes.
            if (isBox)
            {
                if (m_model.SecondPoint != null)
                {
                    double secondDistance = m_model.SecondPoint.Location.Inverse(loc);
                    if (secondDistance <= SearchRadius && secondDistance < nearestDistance)
                    {
                        nearestLocation = m_model.SecondPoint.Location;
                        nearestDistance = secondDistance;
                    }
                }

                if (m_model.ThirdPoint != null)
                {
                    double thirdDistance = m_model.ThirdPoint.Location.Inverse(loc);
                    if (thirdDistance <= SearchRadius && thirdDistance < nearestDistance)
                    {
                        nearestLocation = m_model.ThirdPoint.Location;
                        nearestDistance = thirdDistance;
                    }
                }
            }

            if (nearestLocation == null)
                return;

            // For a cylinder, choosing its single point and answering Yes resets the whole
            // measurement. In either case the method ends here.
            if (!isBox)
            {
                if (m_model.FirstPoint != null && ReferenceEquals(nearestLocation, m_model.FirstPoint.Location))
                {
                    if (ShowYesNoMessage(SCS900Strings.Prompt_MeasureOuterEdgePtAgain) ==
                        MessageBoxResultType.Yes)
                    {
                        OnResetButtonClick(null, EventArgs.Empty);
                    }
                }

                return;
            }

            // The chosen point is found by reference, matching the Location instance kept during
            // the search. The matching edge-button handler then asks for confirmation.
            if (m_model.FirstPoint != null && ReferenceEquals(nearestLocation, m_model.FirstPoint.Location))
            {
                OnFirstEdgeButtonClick(null, EventArgs.Empty);
                return;
            }

            if (m_model.SecondPoint != null && ReferenceEquals(nearestLocation, m_model.SecondPoint.Location))
            {
                OnSecondEdgeButtonClick(null, EventArgs.Empty);
                return;
            }

            if (m_model.ThirdPoint != null && ReferenceEquals(nearestLocation, m_model.ThirdPoint.Location))
            {
                OnThirdEdgeButtonClick(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The type is read into a one-point model first. For junction-box types, the model is
        /// rebuilt with three points and the type is set again. Design values are then loaded by
        /// type: radius for cylinders, cover distance for eccentric types, box size for junction
        /// boxes.
        /// </summary>
        protected override void OnInit()
        {
            ManholeInspectionSettingsArgs settingsArgs = (ManholeInspectionSettingsArgs) Args;
            m_model = new ManholeInspectionModel(1);
            m_model.CurrentManholeType = (ManholeInspectionModel.ManholeType) Args.GetData(
                ConstWorkFlowArgsStr.ManholeType);
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_model = new ManholeInspectionModel(3);
                m_model.CurrentManholeType = (ManholeInspectionModel.ManholeType) Args.GetData(
                    ConstWorkFlowArgsStr.ManholeType);
            }

            m_model.CurrentMeasurementType = ManholeInspectionModel.MeasurementType.Build;
            // These Args entries are cast without checks, so they must already hold an NLLocation
            // and doubles when this task starts.
            m_bcManholeCenterLoc = (NLLocation) Args.GetData(ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg);
            m_model.ManholeCenterMeasuredLoc = m_bcManholeCenterLoc;
            m_bcManholeCoverCenterLoc =
                (NLLocation) Args.GetData(ConstWorkFlowArgsStr.ManholePrdCoverCenterLocation);
            m_model.ManholeCoverMeasuredLoc = m_bcManholeCoverCenterLoc;
            m_bcManholeCenterTolerance = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdCenterTol);
            m_bcManholeCoverRadius = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdCoverRadius);
            m_model.ManholeCoverMeasuredRadius = m_bcManholeCoverRadius;
            m_bcManholeCoverRadiusTolerance =
                (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdCoverRadiusTol);

            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                m_bcManholeRadius = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdRadius);
                m_model.ManholeMeasuredRadius = m_bcManholeRadius;
                m_bcManholeRadiusTolerance = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdRadiusTol);
            }

            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_model.ManholeCoverCenterDistance = (double) Args.GetData(ConstWorkFlowArgsStr.ManholeCoverDist);
            }

            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_bcBoxWidth = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdBoxWidth);
                m_model.BoxMeasuredWidth = m_bcBoxWidth;
                m_bcBoxLength = (double) Args.GetData(ConstWorkFlowArgsStr.ManholePrdBoxLength);
                m_model.BoxMeasuredLength = m_bcBoxLength;
                m_bcBoxOrientation = (double) Args.GetData(ConstWorkFlowArgsStr.ManholeBoxOrientation);
                m_model.BoxOrientation = m_bcBoxOrientation;
            }

            // In the initial state, points saved by earlier steps under ManholeFirstSecondThirdPts
            // are added to the model for display, and reset stays hidden.
            if (m_model.IsIntialState)
            {
                ShouldShowResetButton = false;
                List<IGCPoint> savedPoints =
                    GetData(ConstWorkFlowArgsStr.ManholeFirstSecondThirdPts) as List<IGCPoint>;

                foreach (IGCPoint savedPoint in savedPoints)
                {
                    m_model.AddDisplayPoint(savedPoint);
                }
            }

            // The base initialisation runs only after the model exists. This matters because
            // DataModel and the row texts read it.
            base.OnInit();
            UpdateButtons();
        }

        /// <summary>
        /// Dropping the junction-box button references means a later OnUpdateSecondTopControl
        /// creates fresh buttons. The model is cleared before the base class tears down.
        /// </summary>
        protected override void OnDestroy()
        {
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                m_firstEdgeButton = null;
                m_secondEdgeButton = null;
                m_thirdEdgeButton = null;
                m_pressedEdgeButton = null;
            }

            m_model = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Cancel only resets the model. The shared point list in Args is left unchanged.
        /// </summary>
        protected override void OnCancel()
        {
            if (m_model != null)
            {
                m_model.Reset();
            }
        }

        /// <summary>
        /// Going back always succeeds. A shared point list of exactly four entries loses the entry
        /// at index 3. The list is written back and the model is reset.
        /// </summary>
        protected override bool OnBack()
        {
            if (m_model == null)
                return true;
            List<IGCPoint> savedPoints = new List<IGCPoint>();
            object pointsKey = ConstWorkFlowArgsStr.ManholeFirstSecondThirdPts;
            savedPoints = GetData(pointsKey) as List<IGCPoint>;

            if (savedPoints.Count == 4)
            {
                savedPoints.RemoveAt(3);
            }

            Args.SetData(pointsKey, savedPoints);
            m_model.Reset();
            return true;
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
        }

        /// <summary>
        /// No extra validation is done at this step, so the base flow always continues.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// Junction boxes and cylinders each have two phases. When ready to save, the points are
        /// appended and true moves the workflow on. Otherwise one point is measured and false keeps
        /// the task open for the next point.
        /// </summary>
        protected override bool OnAction()
        {
            if (m_model == null)
                return false;

            object pointsKey = ConstWorkFlowArgsStr.ManholeFirstSecondThirdPts;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                if (m_model.IsReadyToSave && m_model.FirstPoint != null && m_model.SecondPoint != null &&
                    m_model.ThirdPoint != null)
                {
                    // The three edge points are appended to the list kept in Args, after any
                    // points already saved by earlier steps.
                    List<IGCPoint> savedPoints = GetData(pointsKey) as List<IGCPoint>;
                    savedPoints.Add(m_model.FirstPoint);
                    savedPoints.Add(m_model.SecondPoint);
                    savedPoints.Add(m_model.ThirdPoint);
                    Args.SetData(pointsKey, savedPoints);

                    // For an eccentric box, the center's x and y come from the three edge points.
                    // The elevation is kept from the previous center, so the computed center has
                    // the measured z.
                    if (m_model.IsEccentric)
                    {
                        NLLocation measuredCenter = m_model.ManholeCenterMeasuredLoc;
                        m_bcManholeCenterLoc =
                            ManholeInspectionModel.ComputeEccentricBoxedManholeCenter(m_model.FirstPoint.Location,
                                m_model.SecondPoint.Location, m_model.ThirdPoint.Location);
                        NLLocation computedCenter = m_bcManholeCenterLoc;
                        m_bcManholeCenterLoc =
                            new NLLocation(computedCenter.x, computedCenter.y, measuredCenter.z);
                        m_model.ManholeCenterMeasuredLoc = m_bcManholeCenterLoc;
                        Args.SetData(ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg,
                            m_bcManholeCenterLoc);
                    }

                    return true;
                }

                // A measurement needs a valid 3D plan-map location. Without one, the user sees an
                // error and nothing changes.
                NLLocation boxLocation = MapManager.GetPlanMap().GetCurrentLocation();
                if (boxLocation == null || !boxLocation.IsValid() || !boxLocation.Is3d())
                {
                    base.ShowErrorMessage(SCS900Strings.Err_CannotMeasure_LocUnknown);
                    return false;
                }

                m_currentLocation = boxLocation;

                // Records whether the current slot was already in the Measured state and passes
                // that flag with the new point.
                bool wasMeasured = false;
                if (m_model.CurrentPointIndex == 0)
                {
                    wasMeasured = m_model.FirstPointState == ManholeInspectionModel.MeasurementState.Measured;
                }
                else if (m_model.CurrentPointIndex == 1)
                {
                    wasMeasured = m_model.SecondPointState == ManholeInspectionModel.MeasurementState.Measured;
                }
                else if (m_model.CurrentPointIndex == 2)
                {
                    wasMeasured = m_model.ThirdPointState == ManholeInspectionModel.MeasurementState.Measured;
                }

                IGCPoint boxPoint = new LocationPoint(m_currentLocation);
                m_model.ReplaceCurrentIndexPoint(boxPoint, wasMeasured);
                // If the GPS measurement fails, the point just placed is cleared again, so the
                // slot returns to empty.
                if (!PerformMeasuringAction())
                {
                    m_model.ReplaceCurrentIndexPoint(null, true);
                    return false;
                }

                Args.SetData(ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg, m_bcManholeCoverCenterLoc);
                // After point 1 with point 2 empty, or point 2 with point 3 empty, the model
                // advances by itself. Otherwise the first empty slot is chosen, in the order 1, 2,
                // 3. For example, measuring point 1 again while 2 exists and 3 is empty moves to
                // index 2.
                if ((m_model.CurrentPointIndex == 0 && m_model.SecondPoint == null) ||
                    (m_model.CurrentPointIndex == 1 && m_model.ThirdPoint == null))
                {
                    if (m_model.AutoAdvanceToNextItem())
                    {
                        if (m_model.CurrentPointIndex == 1 || m_model.CurrentPointIndex == 2)
                        {
                            SetPromptText(SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(m_model.CurrentPointIndex + 1)));
                        }
                    }
                }
                else if (m_model.FirstPoint == null)
                {
                    m_model.SetCurrentPointIndex(0);
                    SetPromptText(SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(m_model.CurrentPointIndex + 1)));
                }
                else if (m_model.SecondPoint == null)
                {
                    m_model.SetCurrentPointIndex(1);
                    SetPromptText(SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(m_model.CurrentPointIndex + 1)));
                }
                else if (m_model.ThirdPoint == null)
                {
                    m_model.SetCurrentPointIndex(2);
                    SetPromptText(SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(m_model.CurrentPointIndex + 1)));
                }

                // Any box measurement makes undo and reset available. Returning false keeps this
                // task active for the next point.
                ShouldShowUndoButton = true;
                ShouldShowResetButton = true;
                UpdatePressedEdgeButton();
                base.UpdatePlanObjects();
                UpdateButtons();
                UpdateTopControls(new TopControlType[]
                {
                    TopControlType.FirstTopControl
                });
                UpdateTopControls(new TopControlType[]
                {
                    TopControlType.SecondTopControl
                });
                return false;
            }

            // Cylinder path. Once ready, only the single edge point is appended to the shared
            // list.
            if (m_model.IsReadyToSave && m_model.FirstPoint != null)
            {
                List<IGCPoint> savedPoints = GetData(pointsKey) as List<IGCPoint>;
                savedPoints.Add(m_model.FirstPoint);
                Args.SetData(pointsKey, savedPoints);
                return true;
            }

            NLLocation currentLocation = MapManager.GetPlanMap().GetCurrentLocation();
            if (currentLocation == null || !currentLocation.IsValid() || !currentLocation.Is3d())
            {
                base.ShowErrorMessage(SCS900Strings.Err_CannotMeasure_LocUnknown);
                return false;
            }

            m_currentLocation = currentLocation;
            IGCPoint edgePoint = new LocationPoint(m_currentLocation);
            // A cylinder point is always placed with false for the measured-state flag.
            m_model.ReplaceCurrentIndexPoint(edgePoint, false);
            if (!PerformMeasuringAction())
            {
                m_model.ReplaceCurrentIndexPoint(null, true);
                return false;
            }

            // An eccentric cylinder's center comes from the cover center, the measured edge point
            // and the cover-to-center distance. The previous center's elevation is kept.
            if (m_model.IsEccentric)
            {
                NLLocation measuredCenter = m_model.ManholeCenterMeasuredLoc;
                m_bcManholeCenterLoc = ManholeInspectionModel.ComputeEccentricCircularManholeCenter(
                    m_bcManholeCoverCenterLoc, m_model.FirstMeasuredPoint.Location,
                    m_model.ManholeCoverCenterDistance);
                NLLocation computedCenter = m_bcManholeCenterLoc;
                m_bcManholeCenterLoc = new NLLocation(computedCenter.x, computedCenter.y, measuredCenter.z);
                m_model.ManholeCenterMeasuredLoc = m_bcManholeCenterLoc;
                Args.SetData(ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg,
                    m_bcManholeCenterLoc);
            }

            // The model derives the outer edge from the center just set. The resulting radius is
            // kept here and published to Args.
            m_model.UpdateOuterEdge(m_bcManholeCenterLoc);
            m_bcManholeRadius = m_model.ManholeMeasuredRadius;
            Args.SetData(ConstWorkFlowArgsStr.ManholePrdRadius, m_bcManholeRadius);
            ShouldShowResetButton = true;
            base.UpdatePlanObjects();
            UpdateButtons();
            UpdateTopControls(new TopControlType[]
            {
                TopControlType.FirstTopControl
            });
            UpdateTopControls(new TopControlType[]
            {
                TopControlType.SecondTopControl
            });
            return false;
        }

        /// <summary>
        /// Read straight from the model. There is no null check on the model.
        /// </summary>
        public double? MeasuredOrientation
        {
            get { return m_model.MeasuredOrientation; }
        }

        /// <summary>
        /// Twice the measured radius. For example, a radius of 0.6 gives a diameter of 1.2.
        /// </summary>
        public double? MeasuredDiameter
        {
            get { return 2.0 * m_model.ManholeMeasuredRadius; }
        }

        /// <summary>
        /// Only junction boxes have a length. Cylinders get a null value.
        /// </summary>
        public double? MeasuredLength
        {
            get
            {
                if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox ||
                    m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox)
                {
                    return m_model.BoxMeasuredLength;
                }

                return new double?();
            }
        }

        /// <summary>
        /// Only junction boxes have a width. Cylinders get a null value.
        /// </summary>
        public double? MeasuredWidth
        {
            get
            {
                if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox ||
                    m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox)
                {
                    return m_model.BoxMeasuredWidth;
                }

                return new double?();
            }
        }

        /// <summary>
        /// Gets one GPS position for the current point index. It fails when no receiver is
        /// connected. In static mode it can run the survey-mode logging workflow, then runs the
        /// connect-GPS workflow and reads the last static fix. Other modes read the last fix
        /// directly.
        /// </summary>
        protected override bool PerformMeasuringAction()
        {
            NLLocation measuredLocation = new NLLocation();
            if (!GPSInterface.TheReceivers.IsReceiverConnected())
            {
                base.ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                return false;
            }

            IDeviceData rawPosition;
            MEASUREMODE measureMode = GPSInterface.TheReceivers.currentMeasureMode();
            if (measureMode == MEASUREMODE.MEASUREMODE_STATIC)
            {
                bool dataLoggingEnabled = ConnectGPSArgs.DataLoggingEnabled.BoolValue;
                if (dataLoggingEnabled)
                {
                    IWorkflow surveyModeWorkflow =
                        WorkflowManager.Instance.CreateWorkflow(
                            WORKFLOW_TYPE.ConnectSurveyModeWorkflow);
                    surveyModeWorkflow.Args.SetData(ConstWorkFlowArgsStr.EnableDataLogging, true);
                    surveyModeWorkflow.Args.SetData(ConstWorkFlowArgsStr.LastPointName,
                        SaveObjectWorkflowArgs.LastPointName.StringValue);
                    if (!base.ExecuteWorkflow(surveyModeWorkflow))
                    {
                        return false;
                    }
                }

                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ConnectGpsWorkflow);
                workflow.Args.SetData(ConstWorkFlowArgsStr.LastPointName,
                    ConnectGPSArgs.DataLoggingPointName.StringValue);
                if (!base.ExecuteWorkflow(workflow))
                {
                    return false;
                }

                GPSInterface.TheReceivers.GetLastStaticMapLocation(ref measuredLocation);
                GPSInterface.TheReceivers.GetLastStaticRawPosition(out rawPosition);
            }
            else
            {
                GPSInterface.TheReceivers.GetLastMapLocation(ref measuredLocation);
                GPSInterface.TheReceivers.GetLastRawPosition(out rawPosition);
            }

            // GPS data from fewer than four satellites is rejected, because a 3D position fix
            // needs at least four.
            if (rawPosition.GetDataType() == DeviceDataType.GpsDeviceDataType)
            {
                GpsDeviceData gpsData = (GpsDeviceData) rawPosition;
                if (gpsData.GPSData.m_iNumSatsUsedInPos < 4)
                {
                    base.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                    return false;
                }
            }

            // The measured location and its raw data are stored at the current point index, apart
            // from the display point placed before.
            IGCPoint measuredPoint = new LocationPoint(measuredLocation);
            m_model.ReplaceMeasuredCurrentIndexPoint(measuredPoint, rawPosition, false);
            return true;
        }

        /// <summary>
        /// Hands the tap-and-hold choice to the shared helper. It uses this task's UI factory and
        /// map manager, with callbacks that cancel the task or run a chosen workflow.
        /// </summary>
        protected bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            return TapHoldHelper.WorkflowProcessTapAndHold(id, tappedObject, locTap, GetUIFactory(), m_mapManager,
                new Action(SendCancelEvent), (IWorkflow w) => ExecuteWorkflow(w), null);
        }

        /// <summary>
        /// Turns off the listed stake, check, continue-measuring and roadway operations. Any other
        /// id stays enabled.
        /// </summary>
        protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
        {
            if (id == TapHoldHelper.constStakeLine)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakePoint)
            {
                return false;
            }

            if (id == TapHoldHelper.constCheckLine)
            {
                return false;
            }

            if (id == TapHoldHelper.constCheckPoint)
            {
                return false;
            }

            if (id == TapHoldHelper.constContinueMeasuring)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakeoutRoadway)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakeRoadSurface)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakeNonRoadSurface)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the shared tap-and-hold menu at the tapped location. TapHoldProcess handles the
        /// choice, and EnableTapHoldOperation filters the options.
        /// </summary>
        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            TapHoldHelper.onTapAndHold(tapLoc, null, CurrentMapControl.MapFrame, GetUIFactory(),
                TapHoldProcess, EnableTapHoldOperation);
        }

        /// <summary>
        /// Writes the measured points to the job as check points. Junction boxes get one outer
        /// point per measured index. Cylinders get one edge point, saved as an eccentric or
        /// concentric feature type.
        /// </summary>
        public void SaveJobData(Guid syncId, Guid resultId, IWorkflowArgs reportArgs)
        {
            int index;
            if (m_model == null)
                return;
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.ConcentricJunctionBox ||
                m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricJunctionBox)
            {
                ManholePtInfo boxPointInfo;
                boxPointInfo = new ManholePtInfo();
                boxPointInfo.DescriptionSuffix = SCS900Strings.Value_CheckPtDesc_JBEdge;
                // One ManholePtInfo is reused. Each pass overwrites its name, location and raw
                // data and gets the next free point name before saving.
                for (index = 0; index < m_model.MeasurementPointCount; index++)
                {
                    boxPointInfo.Name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SCS900Strings.LP_Head_Outer_PtName);
                    boxPointInfo.MeasuredLocation = m_model.GetMeasuredPoint(index).Location;
                    boxPointInfo.MeasuredPosRawData = m_model.GetMeasuredRawData(index);
                    SaveJobPointData(boxPointInfo, reportArgs, false, syncId, resultId, FEATURE_TYPE.ChkpJbOuter, null);
                }

                return;
            }

            ManholePtInfo pointInfo;
            pointInfo = new ManholePtInfo();
            pointInfo.DescriptionSuffix = SCS900Strings.Value_CheckPtDesc_ManEdge;
            pointInfo.Name =
                SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SCS900Strings.LP_Head_ManholeOuter_PtName);
            pointInfo.MeasuredLocation = m_model.FirstMeasuredPoint.Location;
            pointInfo.MeasuredPosRawData = m_model.FirstMeasuredPointRawData;
            // Eccentric cylinders use their own feature type. All other cylinders fall through to
            // the plain outer-edge type.
            if (m_model.CurrentManholeType == ManholeInspectionModel.ManholeType.EccentricCylinder)
            {
                SaveJobPointData(pointInfo, reportArgs, false, syncId, resultId, FEATURE_TYPE.ChkpMhOuterEcc, null);
                return;
            }

            SaveJobPointData(pointInfo, reportArgs, false, syncId, resultId, FEATURE_TYPE.ChkpMhOuter, null);
        }
    }
}
