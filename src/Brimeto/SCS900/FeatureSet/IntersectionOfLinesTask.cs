/*
 * Lets the user define two lines, either by tapping four points (the start and end of each line)
 * or by picking two line segments on the map, and then hands the model's intersection points to a
 * new stakeout-point workflow. A drop-down picks the mode, and sticky bitmap buttons stand for the
 * point or segment slots. The model holds the current mode, the slot index and the picks.
 * UpdatePressedState keeps the pressed button in step with the model's index after each click, map
 * tap, mode change or data refresh. OnInit must run before any handler, since every handler reads
 * the model it creates.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Model;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class IntersectionOfLinesTask: PointCreationBaseTask
    {
        /// <summary>
        /// Elevation entries equal to this missing-value marker count as having no elevation when
        /// OnAction decides whether to pass an elevation list on.
        /// </summary>
        private const double NullElevation = NLConstants.MissingValue;

        /// <summary>
        /// Index 0 is the start/end points mode (PointPointMode) and index 1 is the line segment
        /// mode (LineLineMode); OnModeChanged and OnUpdateSecondTopControl both rely on this
        /// mapping.
        /// </summary>
        IGCDropDownMenuControl m_Mode;
        /// <summary>
        /// Each button is created once, on the first second-row update that needs it, and the same
        /// instance is re-added every time the row is rebuilt.
        /// </summary>
        IGCBitmapButtonControl m_Point1;
        IGCBitmapButtonControl m_Point2;
        IGCBitmapButtonControl m_Point3;
        IGCBitmapButtonControl m_Point4;
        IGCBitmapButtonControl m_Line1;
        IGCBitmapButtonControl m_Line2;

        /// <summary>
        /// Remembered so the previously pressed button can be released before another one is
        /// pressed, which keeps at most one slot looking active.
        /// </summary>
        private IGCBitmapButtonControl m_currentButton;

        /// <summary>
        /// Created in OnInit and cleared in OnDestroy; holds the mode, the current point or segment
        /// index and the picked data.
        /// </summary>
        private IntersectionOfLinesModel m_Model;

        /// <summary>
        /// Returns the text for the first row of the UI
        /// </summary>
        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_IntersectionOfLines; }
        }
        /// <summary>
        /// Returns the text for the second row of the UI
        /// </summary>
        protected override NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TapPointOrLineSegment; }
        }

        /// <summary>
        /// Cogo model for the task
        /// </summary>
        protected override ICogoModel DataModel
        {
            get { return m_Model; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args"></param>
        public IntersectionOfLinesTask(IWorkflowArgs args)
            : base (args)
        {
            // Undo and the elevation option are turned off for this task.
            ShouldShowUndoButton = false;
            ShouldShowElevationOption = false;
        }

        /// <summary>
        /// Called when the second row is to be updated.
        /// </summary>
        /// <param name="topControl"></param>
        /// <param name="UIFactory"></param>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // The drop-down and its handler are set up only on the first call, so later rebuilds
            // do not attach OnModeChanged a second time.
            if (m_Mode == null)
            {
                m_Mode = UIFactory.CreateDropDownMenuControl();
                m_Mode.AddItem(SCS900Strings.Item_StartEndPoints);
                m_Mode.AddItem(SCS900Strings.Item_LineSegment);

                m_Mode.TextDisplayPositionType = TextDisplayPositionType.RIGHT;

                m_Mode.OnSelectedItemChanged += new EventHandler(OnModeChanged);
                m_Mode.SelectedIndex = 0;
            }

            // The row is refilled on every update, so the drop-down and the buttons of the active
            // mode are added again each time.
            topControl.AddLeftControl(m_Mode);

            // Only the buttons of the active mode are added; the other mode's buttons keep their
            // instances but are left off the row.
            if (m_Mode.SelectedIndex == 0)
            {
                if (m_Point4 == null)
                {
                    m_Point4 = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NEW_COGO_POINT_INT_POINT4);
                    m_Point4.Click += new EventHandler(SetPoint4);
                    // Sticky, so the Pressed state set by UpdatePressedState stays visible and
                    // marks the slot the next pick will fill.
                    m_Point4.IsStickyButton = true;
                }
                topControl.AddRightControl(m_Point4);

                if (m_Point3 == null)
                {
                    m_Point3 = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NEW_COGO_POINT_INT_POINT3);
                    m_Point3.Click += new EventHandler(SetPoint3);
                    m_Point3.IsStickyButton = true;
                }
                topControl.AddRightControl(m_Point3);

                if (m_Point2 == null)
                {
                    m_Point2 = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NEW_COGO_POINT_INT_POINT2);
                    m_Point2.Click += new EventHandler(SetPoint2);
                    m_Point2.IsStickyButton = true;
                }
                topControl.AddRightControl(m_Point2);

                if (m_Point1 == null)
                {
                    m_Point1 = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NEW_COGO_POINT_INT_POINT1);
                    m_Point1.Click += new EventHandler(SetPoint1);
                    m_Point1.IsStickyButton = true;
                }
                topControl.AddRightControl(m_Point1);
            }
            else
            {
                if (m_Line2 == null)
                {
                    m_Line2 = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NEW_COGO_POINT_INT_LINE2);
                    m_Line2.Click += new EventHandler(SetLine2);
                    m_Line2.IsStickyButton = true;
                }
                topControl.AddRightControl(m_Line2);

                if (m_Line1 == null)
                {
                    m_Line1 = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NEW_COGO_POINT_INT_LINE1);
                    m_Line1.Click += new EventHandler(SetLine1);
                    m_Line1.IsStickyButton = true;
                }
                topControl.AddRightControl(m_Line1);
            }
            // Re-applies the pressed state, because the buttons may be new or newly added to the
            // row.
            UpdatePressedState();
        }
        /// <summary>
        /// Called when Set Point 1  is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetPoint1(object sender, EventArgs e)
        {
            // Button numbers are one-based and model indices zero-based, so Point 1 selects index
            // 0 and Point 4 selects index 3.
            m_Model.SetCurrentPointIndex(0);
            UpdatePressedState();
        }
        /// <summary>
        /// Called when Set Point 2 is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetPoint2(object sender, EventArgs e)
        {
            m_Model.SetCurrentPointIndex(1);
            UpdatePressedState();
        }
        /// <summary>
        /// Called when Set Point 3 is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetPoint3(object sender, EventArgs e)
        {
            m_Model.SetCurrentPointIndex(2);
            UpdatePressedState();
        }
        /// <summary>
        /// Called when Set Point 4 is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetPoint4(object sender, EventArgs e)
        {
            m_Model.SetCurrentPointIndex(3);
            UpdatePressedState();
        }
        /// <summary>
        /// Called when Set Line 1 is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetLine1(object sender, EventArgs e)
        {
            m_Model.SetCurrentSegmentIndex(0);
            UpdatePressedState();
        }
        /// <summary>
        /// Called when Set Line 2 is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetLine2(object sender, EventArgs e)
        {
            m_Model.SetCurrentSegmentIndex(1);
            UpdatePressedState();
        }
        /// <summary>
        /// Updates the pressed state of the control based on workflow state
        /// </summary>
        private void UpdatePressedState()
        {
            // Releases the old button first, so switching from Point 1 to Point 2 leaves only
            // Point 2 pressed.
            if (m_currentButton != null)
                m_currentButton.Pressed = false;

            // The mode decides which index is read. For example, with CurrentPointIndex 2 in point
            // mode, m_Point3 becomes the pressed button.
            if (m_Model.CurrentMode == IntersectionOfLinesModel.Mode.PointPointMode)
            {
                switch (m_Model.CurrentPointIndex)
                {
                    case 0:
                        m_currentButton = m_Point1;
                        break;
                    case 1:
                        m_currentButton = m_Point2;
                        break;
                    case 2:
                        m_currentButton = m_Point3;
                        break;
                    case 3:
                        m_currentButton = m_Point4;
                        break;
                }
            }
            else
            {
                switch (m_Model.CurrentSegmentIndex)
                {
                    case 0:
                        m_currentButton = m_Line1;
                        break;
                    case 1:
                        m_currentButton = m_Line2;
                        break;
                    // An index other than 0 or 1 leaves m_currentButton as it was, and that button
                    // is pressed again below; an index outside 0 to 3 in point mode does the same.
                    default:
                        break;
                }
            }

            m_currentButton.Pressed = true;
            // Redraws the second row so the new pressed state appears.
            RefreshTopControls(TopControlType.CONTROL_SECOND);
        }
        /// <summary>
        /// Called when a new position is obtained from the map
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="handled"></param>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            // The base class handles the tapped position first. After that the model decides
            // whether to move to the next slot, and the buttons are updated only when it reports
            // that it moved.
            base.OnNewMapPosition(loc, ref handled);

            if (m_Model.AutoAdvanceToNextItem() == true)
                UpdatePressedState();
        }
        /// <summary>
        /// Called when the mode is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModeChanged(object sender, EventArgs e)
        {
            // Ignore a repeated selection of the mode that is already active
            if (m_Mode.SelectedIndex == 0 && PointSelectionEnabled)
                return;
            if (m_Mode.SelectedIndex == 1 && !PointSelectionEnabled)
                return;

            // Clears the picks made in the previous mode, so points and segments are never mixed.
            m_Model.Reset();
            if (m_Mode.SelectedIndex == 0)
            {
                // Swaps the map selection type to match the new mode; point mode enables points
                // and disables segments, and segment mode does the reverse.
                EnablePointSelection(UInt32.MaxValue, true);
                DisableLineSegmentSelection();
                m_Model.CurrentMode = IntersectionOfLinesModel.Mode.PointPointMode;
            }
            else
            {
                DisablePointSelection();
                EnableLineSegmentSelection(UInt32.MaxValue);
                m_Model.CurrentMode = IntersectionOfLinesModel.Mode.LineLineMode;
            }
            // Rebuilds the second row, so OnUpdateSecondTopControl swaps the point buttons for the
            // line buttons or back.
            UpdateTopControls(TopControlType.CONTROL_SECOND);
            
            // After the reset the pick counts are zero, so this sets the first slot as current and
            // presses its button.
            OnUpdateData();
        }
        /// <summary>
        /// Called when the task is first initialized
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            // Point selection is on and segment selection off, which matches drop-down index 0,
            // the initial mode.
            EnablePointSelection(UInt32.MaxValue, true);
            DisableLineSegmentSelection();
            m_Model = new IntersectionOfLinesModel();
        }
        /// <summary>
        /// Called when the task is about to be destroyed
        /// </summary>
        protected override void OnDestroy()
        {
            // Drops the model and control references before the base class tears the task down.
            m_Model = null;

            m_Mode = null;
            m_Point1 = null;
            m_Point2 = null;
            m_Point3 = null;
            m_Point4 = null;
            m_Line1 = null;
            m_Line2 = null;
            m_currentButton = null;

            base.OnDestroy();

        }
        /// <summary>
        /// Called when the data for the control has to be updated
        /// </summary>
        protected override void OnUpdateData()
        {
            base.OnUpdateData();
            if (m_Model.CurrentMode == IntersectionOfLinesModel.Mode.PointPointMode)
            {
                if (m_Model.PointCount == 0)
                    m_Model.SetCurrentPointIndex(0);
            }
            else if (m_Model.CurrentMode == IntersectionOfLinesModel.Mode.LineLineMode)
            {
                if (m_Model.SegmentCount == 0)
                    m_Model.SetCurrentSegmentIndex(0);
            }
            UpdatePressedState();

        }
        
        /// <summary>
        /// Called when the action for the control is to be taken
        /// </summary>
        /// <returns></returns>
        protected override bool OnAction()
        {
            // Create endpoints list
            List<IGCPoint> endpoints = new List<IGCPoint>();
            // Each intersection point is wrapped in a new LocationPoint built from its location,
            // and the resulting list goes to the workflow.
            foreach (IGCPoint point in m_Model.IntersectionPoints)
            {
                endpoints.Add(new LocationPoint(point.Location));
            }

            // Create a workflow and populate it
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_STAKEOUT_POINT);
            workflow.Args.SetData(WorkflowKeys.PointArray, endpoints);
            // Asks the workflow to show its stakeout screen once the points are created.
            workflow.Args.SetData(WorkflowKeys.ShowStakeoutScreenAfterCreation, true);

            // Should show Surface option
            workflow.Args.SetData(WorkflowKeys.ShowSurfaceOption, ShouldShowSurfaceOption(endpoints));
            // The cast yields null when the current map is not alignment based.
            workflow.Args.SetData(WorkflowKeys.AlignmentMap, CurrentMap as IGCAlignmentBasedMap);
            
            // The list is passed on only if at least one entry is a real value. For example,
            // {missing, 102.5} is passed, while {missing} or an empty list leaves ElevationShown
            // and ElevationList unset.
            if (m_Model.Line1Elevations.Count > 0)
            {
                bool hasElevation = false;

                foreach (double elevation in m_Model.Line1Elevations)
                {
                    if (elevation != NullElevation)
                    {
                        hasElevation = true;
                        break;
                    }
                }
                if (hasElevation)
                {
                    workflow.Args.SetData(WorkflowKeys.ElevationShown, true);
                    workflow.Args.SetData(WorkflowKeys.ElevationList, m_Model.Line1Elevations);
                }
            }
            
            if (m_Model.Line2Elevations.Count > 0)
            {
                bool hasElevation = false;

                foreach (double elevation in m_Model.Line2Elevations)
                {
                    if (elevation != NullElevation)
                    {
                        hasElevation = true;
                        break;
                    }
                }
                if (hasElevation)
                {
                    workflow.Args.SetData(WorkflowKeys.ElevationShown, true);
                    workflow.Args.SetData(WorkflowKeys.ElevationList, m_Model.Line2Elevations);
                }
            }
            
            // Execute workflow
            if (ExecuteWorkflow(workflow))
            {
                // Only after the workflow succeeds are the picks cleared and the UI refreshed for
                // a new intersection; if it fails, the current picks are kept.
                m_Model.Reset();
                OnUpdateData();
            }

            // Returns false whether or not the workflow ran, since the outcome is already handled
            // above.
            return false;
        }
    }
}
