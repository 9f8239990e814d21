/*
 * Handles the close, reset and curve-point parts of measuring a line on the plan map, working on
 * state shared across the class: the in-progress polyline m_line, its point list m_measuredPoints,
 * an optional offset reference line m_savedOffsetRefLine, and the point and curve mode flags.
 * TryCloseMeasuredLine appends a last-to-first segment to the measured line, and to the reference
 * line when it has more than two points, but refuses surface lines whose closing segments would
 * cross. Reactivate later sees the closed flag in SaveObjectWorkflowArgs and clears all measuring
 * state for the next line. The curve button handler uses GetNewCurvePointIconId and GetCurveIcon
 * to pick the red or plain icon and flip curve mode.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.FXL;
using Brimeto.SCS900.Data.LandXML;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Data.CodeManager;
using Brimeto.SCS900.Framework.LandXML.Profile;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Position.BasePoints;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Units;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Capture.Points;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Create a MeasureFXLMapFeature class inherit from MeasurePointFeature
    /// </summary>
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        /// <summary>
        /// create function Reactivate
        /// </summary>
        /// <returns></returns>
        public override bool Reactivate()
        {
            // Only assigned and used inside the closed-line reset branch.
            WorkflowArgsQuickModifier args;

            // Puts any in-progress line back as the plan map's active measured line; if the
            // closed-line reset below runs, the active line is set to null again at its end.
            if (m_line != null)
            {
                IGCAlignmentBasedMap m = MapManager.GetPlanMap();
                IGCPolyline p = m_line;
                m.SetActiveMeasuredLine(p);
            }

            // The reset needs at least three measured points and the closed flag; with fewer
            // points a set IsClosedLine flag is left as it is.
            if (m_measuredPoints.Count >= 3)
            {
                bool isClosed = SaveObjectWorkflowArgs.IsClosedLine.BoolValue;
                if (isClosed)
                {
                    // Continuous measuring is stopped first, before the line and points it works
                    // on are cleared.
                    if (IsContinuousMode(m_measureMode))
                        StopContinousMeasuring();
                    m_line = null;

                    ResetMeasureLine();
                    RangeOffSetButtons();

                    m_measuredPoints.Clear();

                    m_closeOnCompletion = false;
                    m_bMeasurePoint = false;
                    m_bMeasureCurvePoint = false;

                    m_parameterDialogWasShown = false;
                    m_FXLParameterDialogWasShown = false;

                    SCS900ShapeObjectDB.Instance.GetFxlFile().ResetDefaultCodeAttributes();

                    // Writes back into SaveObjectWorkflowArgs: LastObjectType becomes 1 and
                    // IsClosedLine is cleared, so the next Reactivate doesn't run this reset
                    // again.
                    args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
                    args.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, 1);
                    args.SetBoolValue(SaveObjectWorkflowArgs.IsClosedLine, false);

                    // The curve toggle is released and shown with the plain icon (id 0), matching
                    // the cleared m_bMeasureCurvePoint.
                    if (m_toggleCurvePointButton != null)
                    {
                        m_toggleCurvePointButton.Pressed = false;
                        m_changeToggleCurvePointBitmapAction(GetCurveIcon(0));
                    }

                    MapManager.GetPlanMap().SetActiveMeasuredLine(null);
                    ((IGCMap)MapManager.GetPlanMap()).Redraw();
                }
            }
            // The base Reactivate runs on every path, after any reset here.
            return base.Reactivate();
        }

        /// <summary>
        /// create function PositionUpdated
        /// </summary>
        /// <param name="data"></param>
        /// <param name="lastData"></param>
        /// <param name="newLoc"></param>
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            // Both branches call the base; the temporary line is only updated when not in point
            // mode and not in the cross-section view.
            if (m_bMeasurePoint)
            {
                base.PositionUpdated(data, lastData, newLoc);
            }
            else
            {
                base.PositionUpdated(data, lastData, newLoc);
                if (!IsInXSView)
                {
                    UpdateTempLine(newLoc);
                }
            }
        }

        /// <summary>
        /// Closes the measured line by connecting its last point to its first point, after checking
        /// that the closing segments don't cross surface lines.
        /// </summary>
        /// <returns>true if the line was closed</returns>
        private bool TryCloseMeasuredLine()
        {
            int iIndex;
            IShapeAttributeMap attributeMap;
            JOB_POINT_RECORD_TYPE formattedRecordType;

            // Check if the current line is valid to close (less points than required)
            if (m_measuredPoints.Count < 3)
            {
                // Covers 0, 1 or 2 points: a message is shown and nothing is changed.
                m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLineWithLessThan3Pts);
                return false;
            }

            // The closing segment runs from the last point p2 back to the first point p1.
            IGCPoint p1 = m_measuredPoints[0];
            IGCPoint p2 = m_measuredPoints[m_measuredPoints.Count - 1];
            bool IsSurface = SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue;
            if (IsSurface)
            {
                // A crossing with existing surface segments plays a sound, shows a message and
                // returns false before any segment is added.
                if (SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(p1.Location, p2.Location))
                {
                    m_application.SoundManager.PlayAsyncSound(SoundType.PageNotFound);
                    m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLine_CrossingSurface);
                    return false;
                }
            }

            IGCPoint p3 = null;
            IGCPoint p4 = null;

            // The reference line is only closed when it has more than two points; p3 is the end of
            // its last segment and p4 its first point, so its closing segment is p3 to p4.
            if (null != m_savedOffsetRefLine && m_savedOffsetRefLine.PointCount > 2)
            {
                p3 = m_savedOffsetRefLine.GetSegment(m_savedOffsetRefLine.SegmentCount - 1).Point2;
                p4 = m_savedOffsetRefLine.GetPoint(0);

                if (IsSurface)
                {
                    if (SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(p3.Location, p4.Location))
                    {
                        m_application.SoundManager.PlayAsyncSound(SoundType.PageNotFound);
                        m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLine_CrossingSurface);
                        return false;
                    }
                }

                // At this point, if its a surface line, then we know the connecting segments don't cross any existing surface lines based on the check above
                // So we check to see if the end points are identical (i.e. touching/connected).
                // Lastly we check that the line segments don't cross otherwise the close can't be allowed.
                if (IsSurface)
                {
                    // Rejects closing segments that coincide in either direction or cross; for
                    // example p3 equal to p2 and p4 equal to p1 makes both closing segments the
                    // same.
                    if ((p3.Location == p2.Location && p4.Location == p1.Location) ||
                        (p3.Location == p1.Location && p4.Location == p2.Location) ||
                        (NLMath.SegmentsCrossH(p3.Location, p4.Location, p2.Location, p1.Location)))
                    {
                        m_application.SoundManager.PlayAsyncSound(SoundType.PageNotFound);
                        m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLine_CrossingSurface);
                        return false;
                    }
                }
            }

            // All edits sit between StartUpdateDrawing and FinishUpdateDrawing as one batch; the
            // finally block disposes the updator even if an edit throws, in which case
            // FinishUpdateDrawing is skipped.
            IGCMapBatchedUpdateDrawing updator = MapManager.GetPlanMap().CreateJobUpdator();
            try
            {
                // Start batch update
                updator.StartUpdateDrawing(CurrentMapFrame());

                IGCLineSegment connectSeg = SCS900ShapeObjectDB.Instance.CreateLineSegment(m_line, p2, p1, true);
                m_line.AddSegment(connectSeg);

                if (null != p3 && null != p4)
                {
                    IGCLineSegment surfaceSeg = SCS900ShapeObjectDB.Instance.CreateLineSegment(m_savedOffsetRefLine, p3, p4, true);
                    m_savedOffsetRefLine.AddSegment(surfaceSeg);

                    // For the line point subtype, every point of the reference line is moved to
                    // the raw point subtype, then the polyline is given the design point line data
                    // group and saved.
                    if (GetLinePointSubType() == jobPointSubType.LinePointSubType)
                    {
                        iIndex = 0;
                        IGCPoint point = null;
                        while (iIndex < m_savedOffsetRefLine.PointCount)
                        {
                            point = m_savedOffsetRefLine.GetPoint(iIndex);
                            attributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
                            // The record type is read from the point, only its subtype is changed,
                            // and it is written back through a fresh attribute map, so its other
                            // fields are kept.
                            formattedRecordType = (JOB_POINT_RECORD_TYPE)point[PointAttributes.RecordType];
                            formattedRecordType.ePointRecSubType = jobPointSubType.RawPointSubType;
                            attributeMap[PointAttributes.RecordType] = formattedRecordType;
                            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, attributeMap);
                            iIndex++;
                        }

                        SCS900ShapeObjectDB.Instance.SetPolylineAttributeValue(m_savedOffsetRefLine, PolylineAttributes.DataGroup, jobDataGroup.DesignPointLineDG);
                        SCS900ShapeObjectDB.Instance.SaveJobPolyline(m_savedOffsetRefLine, true);
                    }
                }

                // The last point is removed from the changing points once the line is closed.
                SCS900ShapeObjectDB.Instance.RemoveChangingPoint(p2);
                updator.FinishUpdateDrawing();
            }
            finally
            {
                if (updator != null)
                    updator.Dispose();
            }

            // Reached only after the closing segments were added.
            return true;
        }

        /// <summary>
        /// Method to handle the toggle curve point button being clicked. 
        /// </summary>
        protected void m_toggleCurvePointButton_Click(object sender, EventArgs e)
        {
            // The icon id is worked out before the curve flag flips; 1 selects the red icon.
            int nNewButtonId = GetNewCurvePointIconId();
            
            // Only when leaving curve mode with points measured: if the id is 1 the user is
            // warned, and answering Yes returns with curve mode unchanged.
            if (m_bMeasureCurvePoint && m_measuredPoints.Count() > 0)
            {
                if (nNewButtonId == 1 &&
                    UIFactory.ShowMessageBox(SCS900Strings.Warning_NotEnoughCurvePoint, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                    return;

                IGCPoint curPoint = m_measuredPoints.Last();
                // If the last measured point is curve-flagged, the flag is cleared on it and on
                // the last point of the reference line in one batched redraw.
                if ((bool)curPoint[PointAttributes.Curve])
                {
                    IGCMapBatchedUpdateDrawing updator = MapManager.GetPlanMap().CreateJobUpdator();
                    try
                    {
                        // Start batch update
                        updator.StartUpdateDrawing(CurrentMapFrame());

                        SCS900ShapeObjectDB.Instance.SetAttributeValue(m_measuredPoints.Last(), PointAttributes.Curve, false);

                        if (m_savedOffsetRefLine != null && m_savedOffsetRefLine.PointCount > 0)
                            SCS900ShapeObjectDB.Instance.SetAttributeValue(m_savedOffsetRefLine.GetPoint(m_savedOffsetRefLine.PointCount - 1), PointAttributes.Curve, false);
                        
                        updator.FinishUpdateDrawing();
                    }
                    finally
                    {
                        if (updator != null)
                            updator.Dispose();
                    }
                }
            }

            // Turning curve mode off always shows the plain icon (id 0); turning it on uses the id
            // computed above.
            m_bMeasureCurvePoint = !m_bMeasureCurvePoint;
            if (!m_bMeasureCurvePoint)
                nNewButtonId = 0;
            m_changeToggleCurvePointBitmapAction(GetCurveIcon(nNewButtonId));
            m_toggleCurvePointButton.Pressed = m_bMeasureCurvePoint;
        }

        /// <summary>
        /// Method used to return the correct curve point icon between Red and non-Red versions.
        /// </summary>
        /// <param name="nID">Which icon to use. 0 = non Red, All other = Red</param>
        /// <returns>NLSmartBimap containing the correct curve point icon</returns>
        protected NLSmartBitmap GetCurveIcon(int nID)
        {
            // Any id other than 0 gives the red icon.
            if (nID == 0)
            {
                return SCS900Bitmaps.Curve_Point_Vga;
            }
            else
            {
                return SCS900Bitmaps.Curve_Point_Red_Vga;                
            }
        }

        /// <summary>
        /// Method used to return the correct curve point icon index to use.
        /// </summary>
        protected int GetNewCurvePointIconId()
        {  
            // Point mode always gives the plain icon.
            if (m_bMeasurePoint)
                return 0;

            IGCPolyline line = m_line;
            // No line, or a line without points, gives the red icon.
            if (line == null || line.PointCount == 0)
                return 1;

            // A closed line needs no further curve points.
            if (line.GetPoint(0) == line.GetPoint(line.PointCount - 1))
                return 0;

            // Looks at the last two segments: curvePoint is the start of the second-to-last,
            // lastPoint the start of the last, currentPoint its end. Only with at least two
            // segments and both lastPoint and currentPoint curve-flagged is 0 returned; otherwise
            // 1. Example: segments A-B and B-C with B and C flagged give 0; if C is not flagged,
            // 1; a single segment gives 1 because curvePoint stays null.
            IGCPoint curvePoint = null;
            if (line.SegmentCount > 1)
            {
                curvePoint = line.GetSegment(line.SegmentCount - 2).Point1;
            }

            IGCPoint lastPoint = line.GetSegment(line.SegmentCount - 1).Point1;
            IGCPoint currentPoint = line.GetSegment(line.SegmentCount - 1).Point2;

            if (curvePoint == null)
                return 1;

            if (!(bool)currentPoint[PointAttributes.Curve])
                return 1;

            if (!(bool)lastPoint[PointAttributes.Curve])
                return 1;

            return 0;
        }
    }
}
