/*
 * Lets the user pick an alignment line on the map, with an option to reverse it or to rebuild it
 * with adjusted elevations, and keeps the map drawing in step with the selection. OnInit turns on
 * line picking and creates the AlignmentSelectionModel, which is then exposed as DataModel. Each
 * data update calls UpdateMapAlignment, which redraws the map only when the model's alignment
 * object changes. CreateLineFromAlignment records the current polyline before replacing it, so
 * that RestoreSelectedLine can put the original back.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    internal abstract class AlignmentLineSelectionTask : PointCreationBaseTask
    {
        /// <summary>
        /// Sentinel meaning no station point was selected; CreateLineFromAlignment compares against
        /// it to decide whether to re-place the station point.
        /// </summary>
        private const double NoStation = NLConstants.MissingValue;

        private IGCBitmapButtonControl reverseLineButton;
        /// <summary>
        /// Alignment last pushed to the map. UpdateMapAlignment compares the model's alignment
        /// against it by reference to skip redundant redraws.
        /// </summary>
        private IGCAlignment displayedAlignment;
        protected AlignmentSelectionModel SelectionModel;
        /// <summary>
        /// Polyline the model held when CreateLineFromAlignment last ran; RestoreSelectedLine
        /// compares against it by reference.
        /// </summary>
        private IGCPolyline originalPolyline;
        private bool showNewLineButton;
        private bool showReverseLineButton;
        protected override NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TapALine; }
        }
        protected override ICogoModel DataModel
        {
            get { return SelectionModel; }
        }

        protected bool ShowNewLineButton
        {
            get { return showNewLineButton; }
            set { showNewLineButton = value; }
        }

        protected bool ShowReverseLineButton
        {
            get { return showReverseLineButton; }
            set { showReverseLineButton = value; }
        }

        /// <summary>
        /// Defaults to showing the new-line and reverse buttons, hiding undo and focusing the map.
        /// Subclasses can change the Show flags before the top controls are built.
        /// </summary>
        public AlignmentLineSelectionTask(IWorkflowArgs e)
            : base(e)
        {
            ShowNewLineButton = true;
            ShouldShowUndoButton = false;
            ShowReverseLineButton = true;
            base.InitialFocusOnMap = true;
            displayedAlignment = null;
        }

        protected virtual AlignmentSelectionModel CreateSelectionModel()
        {
            return new AlignmentSelectionModel();
        }

        protected virtual void SwitchToLineSelection()
        {
            // Point picking is turned off before line picking is turned on, so the two modes are
            // swapped rather than combined.
            DisablePointSelection();
            EnableLineSelection(UInt32.MaxValue, false);
        }

        protected virtual void SwitchToPointSelection()
        {
            DisableLineSelection();
            EnablePointSelection(0, true);
        }

        protected override void OnInit()
        {
            base.OnInit();
            SwitchToLineSelection();
            SetActionButtonText(SCS900Strings.Btn_Next);
            // SelectionModel stays null until this point. AddReverseLineButton and
            // UpdateMapAlignment dereference it, so they depend on OnInit having run.
            SelectionModel = CreateSelectionModel();
        }

        protected override void OnInitMap(IGCMap map)
        {
            // Clearing the cache forces the next UpdateMapAlignment to draw on the new map, even
            // when the model's alignment is unchanged.
            displayedAlignment = null;
        }

        protected override void OnDestroy()
        {
            if (reverseLineButton != null)
            {
                // The handler is detached before the reference is dropped, so a click arriving
                // after destroy cannot reach this task.
                reverseLineButton.Click -= OnReverseLineClick;
            }
            reverseLineButton = null;
            SelectionModel = null;
            originalPolyline = null;
            displayedAlignment = null;
            base.OnDestroy();
        }

        protected override void OnUseList()
        {
            OnUseLineList();
        }

        protected void AddReverseLineButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // The button is created only once; later calls add the same instance to the top
            // control again. It starts visible only when an alignment is selected.
            if (reverseLineButton == null)
            {
                reverseLineButton = UIFactory.CreateReverseLineButtonControl();
                reverseLineButton.Click += OnReverseLineClick;
                reverseLineButton.Visible = SelectionModel.Alignment != null;
            }
            topControl.AddRightControl(reverseLineButton);
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl,
                                                         IGCUIFactory UIFactory)
        {
            base.OnUpdateSecondTopControl(topControl, UIFactory);

            if (ShowNewLineButton)
            {
                AddNewLineButtonControl(topControl, UIFactory);
            }

            if (ShowReverseLineButton)
            {
                AddReverseLineButton(topControl, UIFactory);
            }
        }

        private void OnReverseLineClick(Object sender, EventArgs e)
        {
            if (SelectionModel.Alignment == null)
            {
                return;
            }

            SelectionModel.ReverseAlignment();
            // OnUpdateData ends in UpdateMapAlignment, which redraws the map and syncs the
            // button's visibility.
            OnUpdateData();
        }

        /// <summary>
        /// Returns false only when an elevation adjustment or AddNewLine fails. It returns true
        /// without changing anything when the alignment isn't an SCS900PolyAlignment or has no 2D
        /// point.
        /// </summary>
        protected bool CreateLineFromAlignment()
        {
            // Saved before the early returns, so RestoreSelectedLine can always compare against
            // the polyline held at call time.
            originalPolyline = SelectionModel.Polyline;
            var line = SelectionModel.Alignment as SCS900PolyAlignment;

            if (line == null)
            {
                return true;
            }

            if (!line.AlignmentHas2DPoint())
            {
                return true;
            }

            // The station is read before the line is replaced, because the new alignment no longer
            // carries this StationPoint.
            var oldStation = (SelectionModel.StationPoint == null) ? NoStation : SelectionModel.StationPoint.Station;

            if (!AdjustLineElev(line, true, true))
            {
                return false;
            }

            var pts = new List<IGCPoint>();
            // Each vertex is copied with x and y only; AdjustPointsElev then supplies the
            // elevations.
            for (int i = 0; i < SelectionModel.Alignment.PolyLine.PointCount; i++)
            {
                var newPt = SelectionModel.Alignment.PolyLine.GetPoint(i);
                var pt = new LocationPoint(new NLLocation(newPt.Location.x, newPt.Location.y));
                pts.Add(pt);
            }

            if (!AdjustPointsElev(ref pts, false, true))
            {
                return false;
            }

            var newLine = new SCS900Polyline();
            newLine.SetPOB(pts[0].Location);
            // Segment i joins pts[i] to pts[i + 1], so this assumes PointCount equals SegmentCount
            // + 1. For example, with 3 points, segment 0 runs from pts[0] to pts[1] and segment 1
            // from pts[1] to pts[2]. Arcs keep the old radius point, side and stations, while
            // straight segments are built fresh.
            for (int i = 0; i < SelectionModel.Alignment.PolyLine.SegmentCount; i++)
            {
                var curSeg = SelectionModel.Alignment.PolyLine.GetSegment(i);
                if (curSeg is IGCArcSegment)
                {
                    IGCArcSegment oldArc = (IGCArcSegment)curSeg;
                    IGCSegment seg = new NLArcSegment(pts[i].Location, oldArc.RadiusPoint, pts[i + 1].Location, oldArc.Left, false, oldArc.StartStation, oldArc.EndStation);
                    newLine.AddSegment(seg);
                }
                else
                {
                    IGCSegment seg = new NLLineSegment(pts[i].Location, pts[i + 1].Location, false, 0, 0);
                    newLine.AddSegment(seg);
                }
            }
            // Stationing is recomputed once every segment exists.
            newLine.ReStation();

            NLSmartString message;
            if (!SelectionModel.AddNewLine(newLine, out message))
            {
                return false;
            }

            if (oldStation != NoStation)
            {
                // Re-places the station point at the same station on the rebuilt alignment, with
                // zero offset.
                var loc = SelectionModel.Alignment.GetOffsetLocToOriginal(oldStation, 0);
                SelectionModel.StationPoint = new StationPoint(loc, oldStation);
            }

            UpdateMapAlignment();

            return true;
        }

        protected void RestoreSelectedLine()
        {
            // Reference comparison: the original polyline goes back only if
            // CreateLineFromAlignment replaced it. The returned message is ignored.
            if (SelectionModel.Polyline != originalPolyline)
            {
                NLSmartString message;
                SelectionModel.AddNewLine(originalPolyline, out message);
            }
        }

        protected virtual void UpdateMapAlignment()
        {
            // With no alignment or polyline, the map alignment is cleared and the cache reset, so
            // a later selection is always drawn.
            if (SelectionModel.Alignment == null || SelectionModel.Alignment.PolyLine == null)
            {
                this.SetMapAlignment(XorStringDecoder.Decode("", 58033), null, null, null);
                displayedAlignment = null;
            }
            else if (displayedAlignment != SelectionModel.Alignment)
            {
                // SCS900Polyline is used directly; any other polyline type is converted with
                // ConvertToPolySeg.
                var line = SelectionModel.Alignment.PolyLine as SCS900Polyline;
                SCS900Polyline poly;

                if (line != null)
                {
                    poly = line;
                }
                else
                {
                    poly = SelectionModel.Alignment.PolyLine.ConvertToPolySeg();
                }

                // Cross-section lines and tangent points are passed along with the polyline, so
                // the map draws them together.
                var lines = SelectionModel.Alignment.GetXSectionLines();
                this.SetMapAlignment(XorStringDecoder.Decode("", 58033), poly, SelectionModel.TangentPoints, lines);
                displayedAlignment = SelectionModel.Alignment;
            }

            if (ShowReverseLineButton)
            {
                // Top controls are refreshed only when visibility actually changes, which avoids a
                // relayout on every data update.
                if (reverseLineButton.Visible != (SelectionModel.Alignment != null))
                {
                    reverseLineButton.Visible = SelectionModel.Alignment != null;
                    RefreshTopControls(TopControlType.Type2);
                }
            }
        }

        protected override void OnUpdateData()
        {
            base.OnUpdateData();
            UpdateMapAlignment();
        }

        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            var helpIconList = base.GetHelpIconList();

            // The reverse-line entry appears in the help list only when the button is visible in
            // the top controls.
            if (IsTopControlVisible(reverseLineButton))
            {
                helpIconList.AddToTop(reverseLineButton.Image, SCS900Strings.Lbl_ReverseLine,
                                      UIBitmapButton.AlignmentMode);
            }

            return helpIconList;
        }
    }
}
