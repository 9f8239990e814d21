/*
 * Toolbar click handlers for a map feature that measures coded lines. They toggle picking of
 * existing job polylines, close the measured line or offset mode, and run the offset line
 * workflow. Closing a coded line first validates the closing segment. Then, for surface codes, it
 * asks for a line type, which sets each point's record subtype and the polyline's data group. It
 * saves the line and, for breaklines and boundaries, also closes and saves the saved offset
 * reference line. Every successful close then clears the shared measuring state (m_line,
 * m_measuredPoints, the flags and the curve toggle) so the next line starts fresh.
 */
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Common;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Config;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Exceptions;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Navigation;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.TelescopeControl;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        protected void m_toggleSelectExistingLineButton_Click(object sender, EventArgs e)
        {
            // The button's state before the click decides the branch, so each click flips both the
            // button and m_bChooseExistingLine.
            bool pressed = m_toggleSelectExistingLineButton.Pressed;
            if (!pressed)
            {
                m_toggleSelectExistingLineButton.Pressed = true;

                {
                    m_bChooseExistingLine = true;
                    // The candidate list is rebuilt on each press, so it reflects lines saved
                    // since the last press rather than piling up duplicates.
                    if (m_existingLines.Count > 0) { m_existingLines.Clear(); }
                    //search for existing lines within map extents

                    foreach (IGCPolyline polyline in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), 15u))
                        m_existingLines.Add(polyline);
                }
            }
            else
            {
                m_toggleSelectExistingLineButton.Pressed = false;
                m_bChooseExistingLine = false;
            }
        }
        protected void m_closeLineButton_Click(object sender, EventArgs e)
        {
            // Closing with no measured points does nothing, including none of the state reset at
            // the end.
            if (!(m_measuredPoints.Count > 0)) { return; }
            FxlCode fxlCode;
            // With no selected code, or a code the FXL file doesn't define, the generic
            // TryCloseMeasuredLine path is used; if it fails the method returns before resetting
            // state. In the else branch both conditions were false, so FindCode returned true and
            // fxlCode is assigned.
            if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty() ||
                !SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue, out fxlCode))
            {
                if (!TryCloseMeasuredLine()) { return; }
            }
            else
            {
                // A closed line needs at least three points; with two, the closing segment would
                // just retrace the only segment.
                if (!(m_measuredPoints.Count >= 3))
                {
                    m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLineWithLessThan3Pts);
                    return;
                }
                IGCPoint fp = m_measuredPoints[0];
                IGCPoint lp = m_measuredPoints[m_measuredPoints.Count - 1];
                if ((SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue) && (m_measuredPoints.Count > 0))
                {
                    // For surface lines, the closing segment runs from the last point back to the
                    // first and must not cross existing segment lines.
                    if (SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(fp.Location, lp.Location))
                    {
                        m_application.SoundManager.PlayAsyncSound(SoundType.NoDataFound);
                        m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLine_CrossingSurface);
                        return;
                    }
                }
                IGCSimpleChoiceDialog dlg = null;
                jobPointSubType pointsubtype = 0;
                jobDataGroup datatype = 0;
                // Codes that aren't in the surface get no choice and are saved as
                // LINE_TYPE_NEITHER.
                if (!fxlCode.IsCodeInSurface())
                {
                    pointsubtype = jobPointSubType.LINE_TYPE_NEITHER;
                }
                else
                {
                    // in surface mode, put up the option buttons
                    do
                    {
                        // A new dialog is built on each pass because the loop repeats until the
                        // user picks OK; the close button is hidden, so a choice is forced.
                        dlg = UIFactory.CreateSimpleChoiceDialog();

                        dlg.AddChoice(SCS900Strings.Value_LineType_Breakline_Open, (int)jobPointSubType.LINE_TYPE_INNER_BOUNDARY);
                        dlg.AddChoice(SCS900Strings.Value_LineType_VolumeBndry, (int)jobPointSubType.LINE_TYPE_VOLUME_BOUNDARY);
                        // The outer boundary is offered only while none exists, so at most one
                        // outer boundary can be created this way.
                        if (SCS900ShapeObjectDB.Instance.OuterBoundary == null)
                            dlg.AddChoice(SCS900Strings.Value_LineType_OuterBndry, (int)jobPointSubType.LINE_TYPE_OUTER_BOUNDARY);

                        dlg.ShowCloseButton = false;

                    } while (dlg.ShowDialog(UIFactory.GetActiveForm().WinForm) != System.Windows.Forms.DialogResult.OK);

                    pointsubtype = (jobPointSubType)dlg.ChoiceID;
                }
                // Maps the chosen subtype to the polyline data group: BOTH and NEITHER give a
                // plain feature line, inner and volume boundary both give a breakline, and outer
                // boundary gives a boundary. Any other value leaves datatype at 0.
                switch (pointsubtype)
                {
                    case jobPointSubType.LINE_TYPE_BOTH:
                    case jobPointSubType.LINE_TYPE_NEITHER:
                        datatype = jobDataGroup.LANDXML_FEATURELINE_NEITHER;
                        break;
                    case jobPointSubType.LINE_TYPE_INNER_BOUNDARY:
                        datatype = jobDataGroup.LANDXML_BREAKLINE;
                        break;
                    case jobPointSubType.LINE_TYPE_VOLUME_BOUNDARY:
                        datatype = jobDataGroup.LANDXML_BREAKLINE;
                        break;
                    case jobPointSubType.LINE_TYPE_OUTER_BOUNDARY:
                        datatype = jobDataGroup.LANDXML_BOUNDARY;
                        break;
                }

                //Check that the new line doesn't cross another boundary line
                IGCPoint otherlp = null, otherfp = null;
                // For a breakline or boundary with a saved offset reference line, that line's
                // closing segment runs from the end of its last segment back to its first point.
                // Setting otherfp and otherlp here is also what triggers saving that line further
                // down.
                if (m_savedOffsetRefLine != null)
                {
                    if ((datatype == jobDataGroup.LANDXML_BREAKLINE) || (datatype == jobDataGroup.LANDXML_BOUNDARY))
                    {
                        otherfp = m_savedOffsetRefLine.GetSegment(m_savedOffsetRefLine.SegmentCount - 1).Point2;
                        otherlp = m_savedOffsetRefLine.GetPoint(0);
                        if (SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue)
                        {
                            if (SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(otherfp.Location, otherlp.Location))
                            {
                                m_application.SoundManager.PlayAsyncSound(SoundType.NoDataFound);
                                m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLine_CrossingSurface);
                                return;
                            }
                        }

                        // The two closing segments must neither coincide (in either direction) nor
                        // cross, or the two closed surface lines would overlap.
                        if (SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue)
                        {
                            // Check if the two boundaries perfectly overlap
                            bool overlap = (otherfp.Location == lp.Location && otherlp.Location == fp.Location) ||
                                           (otherfp.Location == fp.Location && otherlp.Location == lp.Location);
                            // Check if the new boundary lines (from the front of old and back of new line) cross each other
                            if (overlap || NLMath.SegmentsCrossH(otherfp.Location, otherlp.Location, lp.Location, fp.Location))
                            {
                                m_application.SoundManager.PlayAsyncSound(SoundType.NoDataFound);
                                m_UIFactory.ShowInfoMessage(SCS900Strings.Err_CannotCloseLine_CrossingSurface);
                                return;
                            }
                        }
                    }
                }

                //The checks are done
                using (IGCMapBatchedUpdateDrawing updator = MapManager.GetPlanMap().CreateJobUpdator())
                {
                    // All edits and saves happen inside this batched update, so the map redraws
                    // once at FinishUpdateDrawing.
                    updator.StartUpdateDrawing(CurrentMapFrame());

                    // The closing segment is appended from the last measured point to the first,
                    // which makes m_line a closed polygon.
                    m_line.AddSegment(SCS900ShapeObjectDB.Instance.CreateLineSegment(m_line, lp, fp, true));

                    // Each point's record type is read, given the chosen subtype, and written back
                    // through a fresh attribute map. For example, choosing "Volume Boundary" marks
                    // every vertex LINE_TYPE_VOLUME_BOUNDARY, and the polyline becomes
                    // LANDXML_BREAKLINE.
                    for (int i = 0; i < m_line.PointCount; i++)
                    {
                        IGCPoint point = m_line.GetPoint(i);
                        IShapeAttributeMap pointAttributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
                        JOB_POINT_RECORD_TYPE rt =
                            (JOB_POINT_RECORD_TYPE)point[PointAttributes.RecordType];
                        rt.ePointRecSubType = pointsubtype;
                        pointAttributes[PointAttributes.RecordType] = rt;
                        SCS900ShapeObjectDB.Instance.SetAttributeValues(point, pointAttributes);
                    }

                    SCS900ShapeObjectDB.Instance.SetPolylineAttributeValue(m_line,
                                                                           PolylineAttributes.DataGroup,
                                                                           datatype);
                    SCS900ShapeObjectDB.Instance.SaveJobPolyline(m_line, false);

                    // The reference line is closed the same way, but it is always tagged as a
                    // volume boundary breakline, whatever type was chosen for the new line.
                    if (otherlp != null && otherfp != null)
                    {
                        IGCLineSegment seg;
                        seg = SCS900ShapeObjectDB.Instance.CreateLineSegment(m_savedOffsetRefLine, otherfp, otherlp, true);
                        m_savedOffsetRefLine.AddSegment(seg);
                        for (int i = 0; i < m_savedOffsetRefLine.PointCount; i++)
                        {
                            var point = m_savedOffsetRefLine.GetPoint(i);
                            var pointAttributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
                            var rt = (JOB_POINT_RECORD_TYPE)point[PointAttributes.RecordType];
                            rt.ePointRecSubType = jobPointSubType.LINE_TYPE_VOLUME_BOUNDARY;
                            pointAttributes[PointAttributes.RecordType] = rt;
                            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, pointAttributes);
                        }
                        SCS900ShapeObjectDB.Instance.SetPolylineAttributeValue(m_savedOffsetRefLine,
                                                                               PolylineAttributes.DataGroup,
                                                                               jobDataGroup.LANDXML_BREAKLINE);
                        SCS900ShapeObjectDB.Instance.SaveJobPolyline(m_savedOffsetRefLine, false);
                    }

                    updator.FinishUpdateDrawing();
                }
            }

            // The reset below runs after both the coded path and a successful
            // TryCloseMeasuredLine.
            if (IsContinuousMode(BaseMeasureFeature.m_measureMode))
            {
                StopContinousMeasuring();
            }

            m_line = null;
            ResetMeasureLine();
            RangeOffSetButtons();
            m_measuredPoints.Clear();
            m_closeOnCompletion = false;
            m_bMeasurePoint = false;
            m_bMeasureCurvePoint = false;
            m_parameterDialogWasShown = false;
            m_FXLParameterDialogWasShown = false;
            // The default code attributes are reset so the next line doesn't inherit this line's
            // attribute values.
            SCS900ShapeObjectDB.Instance.GetFxlFile().ResetDefaultCodeAttributes();
            WorkflowArgsQuickModifier modifier =
                                            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            // Records that the last saved object was a line.
            modifier.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)(jobSHAPE.jobLINE));
            m_toggleCurvePointButton.Pressed = false;
            m_changeToggleCurvePointBitmapAction.Invoke(GetCurveIcon(0));
            m_leftToolBar.RefreshDisplay();
            MapManager.GetPlanMap().SetActiveMeasuredLine(null);
            MapManager.GetPlanMap().Redraw();
        }
        private bool RunOffsetLineWorkflow()
        {
            // A false result from the workflow (for example a cancel) is passed up unchanged, and
            // the saved reference line is then kept.
            bool workflowResult = ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.OffsetLineWorkflow));
            if (!workflowResult) return false;
            // If the workflow chose not to record the point, the previously saved reference line
            // is dropped, so closing later won't pair with it.
            if (!OffsetLineWorkflowArgs.RecordPoint.BoolValue) 
            {
                m_savedOffsetRefLine = null;
            }
            return true;
        }
        private void OnOffsetLineWorkflowRequested(object sender, EventArgs e)
        {
            // The result is ignored here, so the offset mode flags are left as they are; only
            // m_offsetLineButton_Click reverts the mode on cancel.
            RunOffsetLineWorkflow();
        }
        protected void m_offsetLineButton_Click(object sender, EventArgs e)
        {
            // It is impossible to offset AND measure a point, cancel the offset line mode
            if (m_referencePoint != null)
            {
                // The button is forced back to unpressed, and m_isInOffsetMode is left unchanged.
                m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_LineAndPointUsedAtSameTime);
                m_toggleOffsetLineButton.Pressed = false;
                return;
            }

            m_isInOffsetMode = !m_isInOffsetMode;

            if (m_isInOffsetMode)
            {
                // Load the reference line if there is one
                bool workflowResult = RunOffsetLineWorkflow();
                // On cancel the toggle is undone, so the button is synced back to unpressed below.
                if (!workflowResult)
                {
                    // User canceled out of the offset line workflow
                    m_isInOffsetMode = false;
                }
                else
                {
                    // Entering offset mode starts with an empty reference polyline, a new helper
                    // and a zero point count, so nothing carries over from an earlier offset
                    // session.
                    m_offsetReferenceLine = new SCS900Polyline();
                    // Create an offset line helper
                    m_offsetLineHelper = new OffsetLineHelper();
                    m_iOffsetLinePointCount = 0;
                }
            }
            else
            {
                // On leaving offset mode, the offset points are folded into the measured points
                // before the measure line is reset.
                UpdateMeasuredPointsFromOffsetLine();
                lock (abs)
                {
                    ResetMeasureLine();
                }
            }

            // The button is set from the final mode rather than toggled, so it also reflects a
            // cancelled workflow.
            m_toggleOffsetLineButton.Pressed = m_isInOffsetMode;

            RangeOffSetButtons();
        }
    }
}
