/*
 * Adds offset-line handling, FXL attribute prompting and status-bar selection to the map measuring
 * feature. Each new measurement enters through AddMeasuredPoint, which stores it and calls
 * UpdateOffsetLine. That call extends a reference polyline and moves or re-measures the last two
 * points onto offset positions. The resulting points are then joined into the measured line. While
 * MeasureOffsetPoint runs, m_returnLineOffsetSuffix makes GetPointNameSuffix return the horizontal
 * offset, and m_previousRawData carries the raw device data into that call. The m_bMeasurePoint
 * flag picks point or line behaviour in both OnFxlAttributes and GetFeatureStatusItem.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.TemplateFile;
using Brimeto.SCS900.Framework.Language;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Messaging;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Data.JobData;

namespace Brimeto.SCS900.FeatureSet
{
	public partial class MeasureFXLMapFeature : MeasurePointFeature
	{
        #region FXL
        /// <summary>
        /// Does nothing when the FXL file has no default code attribute. If that code supports no
        /// attributes, an info message names it. Otherwise the point or line variant of the
        /// attribute workflow runs.
        /// </summary>
        protected override void OnFxlAttributes()
        {
            if (m_bMeasurePoint)
            {
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute != null)
                {
                    if (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetSupportedAttributeCount() > 0)
                    {
                        WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
                        // ShowOnlyFXLAttributes is raised only for the duration of the workflow
                        // and reset afterwards, so the shared args return to false whatever the
                        // workflow result.
                        argsModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, true);
                        IWorkflow attributesWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FEATURE_STRINGATTRIBUTES_MEASURE_FXL);
                        // m_FXLParameterDialogWasShown is only set on a true result; a false
                        // result leaves it unchanged.
                        if (ExecuteWorkflow(attributesWorkflow))
                        {
                            m_FXLParameterDialogWasShown = true;
                        }

                        argsModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, false);
                    }
                    else
                    {
                        m_UIFactory.ShowInfoMessage(SCS900Strings.Info_FxlContainsNoAttributeFormat(NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetCodeName())));
                    }
                }
            }
            else
            {
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute != null)
                {
                    if (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetSupportedAttributeCount() > 0)
                    {
                        // Same sequence as the point branch, but with the line FXL workflow type.
                        WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
                        argsModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, true);
                        IWorkflow attributesWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FEATURE_STRINGATTRIBUTES_LINE_FXL);
                        if (ExecuteWorkflow(attributesWorkflow))
                        {
                            m_FXLParameterDialogWasShown = true;
                        }

                        argsModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, false);
                    }
                    else
                    {
                        m_UIFactory.ShowInfoMessage(SCS900Strings.Info_FxlContainsNoAttributeFormat(NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetCodeName())));
                    }
                }
            }
        }
        #endregion

        #region Curve Point Handling
    /// <summary>
    /// Measures a replacement point at the given position and returns it, so the caller can store
    /// it in place of the old entry in m_measuredPoints. The new point takes the overlaid point's
    /// name and the curve point name type.
    /// </summary>
    private IGCPoint MeasureOffsetPoint(IGCPoint overlayingCurvePointForInterpolation, NLLocation positionCurvePointGotMeasured, bool markAsCurvePoint, bool visualOnly)
    {
        // While this flag is set, GetPointNameSuffix returns the formatted horizontal offset, so
        // the new point's name carries it. The flag is cleared right after MeasurePoint.
        m_returnLineOffsetSuffix = true;

        NLSmartString lastName = SaveObjectWorkflowArgs.LastLinePointName.Value;
        WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
        // LastLinePointName is swapped to the overlaid point's name for this one measurement and
        // restored afterwards, so the shared args keep the value they had before the call.
        argsModifier.SetValue(SaveObjectWorkflowArgs.LastLinePointName, NLSmartString.FromFixedText(overlayingCurvePointForInterpolation.Name));

        // m_previousRawData holds the raw device data that AddMeasuredPoint stored for the current
        // measurement.
        IGCPoint resultPoint = MeasurePoint(false, GetLinePointSubType(), positionCurvePointGotMeasured, m_previousRawData, PointNameTypes.CurvePoint, overlayingCurvePointForInterpolation, true, true, false, visualOnly);

        argsModifier.SetValue(SaveObjectWorkflowArgs.LastLinePointName, lastName);
        m_returnLineOffsetSuffix = false;

        // The Curve attribute is only set when curve mode is on and the caller asks for it. The
        // re-measured first point passes its own Curve flag, while the newest offset point always
        // passes true.
        if (m_bMeasureCurvePoint)
        {
            if (markAsCurvePoint)
            {
                SCS900ShapeObjectDB.Instance.SetAttributeValue(resultPoint, PointAttributes.Curve, true);
            }
        }

        // Counts offset points; UpdateOffsetLine also bumps it for the first point and checks it
        // before re-measuring that point.
        m_iOffsetLinePointCount++;

        return resultPoint;
    }

        /// <summary>
        /// Returns the stored reference line when it has segments. Otherwise it builds a temporary
        /// copy with one segment between the last two measured points and leaves
        /// m_offsetReferenceLine unchanged. That fallback needs at least two measured points.
        /// </summary>
        private SCS900Polyline GetOffsetReferenceLine()
        {
            int nSegmentCount = m_offsetReferenceLine.SegmentCount;
            if (0 < nSegmentCount)
            {
                return m_offsetReferenceLine;
            }

            SCS900Polyline slopingLine = new SCS900Polyline();
            slopingLine.Copy(m_offsetReferenceLine);
            slopingLine.AddSegment((IGCSegment)new NLLineSegment(((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 2]).Location, ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 1]).Location, true, 0, 0));
            // Restationing after the added segment makes the stations of the copy cover it.
            slopingLine.ReStation();

            return slopingLine;
        }

        private bool HasOffsetReferenceLine
        {
            get { return m_offsetReferenceLine != null; }
        }

        private void CopyLocations(NLLocation createdFlushPointLocation, NLLocation createdOffsetPointLocation)
        {
            NLLocation lastDriverPointLocation = new NLLocation(createdFlushPointLocation.x, createdFlushPointLocation.y, createdFlushPointLocation.z);
            NLLocation firstDriverPointLocation = new NLLocation(createdOffsetPointLocation.x, createdOffsetPointLocation.y, createdOffsetPointLocation.z);
        }
        
        /// <summary>
        /// Grows the offset reference line from the newest measurement, then moves or replaces the
        /// last two measured points with their reference-line and offset positions. Example with
        /// RecordPoint set: after A, only A is remembered. After B, segment A to B is added, A is
        /// re-measured at the reference position, and B is replaced by an offset point.
        /// </summary>
        private void UpdateOffsetLine()
        {
            if (!HasOffsetReferenceLine)
            {
                return;
            }

            // One location is not enough for an offset, so the first point only becomes the
            // remembered start.
            if (m_measuredPoints.Count == 1)
            {
                m_iOffsetLinePointCount++;
                m_1stPointOfOffsetReferenceLine = m_measuredPoints[0];
                return;
            }

            // A new reference line starts when no start is remembered and offsetting was
            // re-enabled. In that case no segment is added this round, and GetOffsetReferenceLine
            // supplies the stored line, or the last two points if it is still empty.
            bool startNewReferenceLine = m_1stPointOfOffsetReferenceLine == null && OffsetReEnabled;

            NLLocation driveFlushPointLocation = null;
            NLLocation driveOffsetPointLocation = ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 1]).Location.Copy;

            if (startNewReferenceLine)
            {
                // With RecordPoint the measured point object itself becomes the start; otherwise
                // only a copy of its location is kept.
                m_1stPointOfOffsetReferenceLine = OffsetLineWorkflowArgs.RecordPoint.BoolValue
                    ? m_measuredPoints[m_measuredPoints.Count - 1]
                    : new LocationPoint(((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 1]).Location.Copy);
                driveFlushPointLocation = ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 2]).Location.Copy;
            }
            else if (m_1stPointOfOffsetReferenceLine != null)
            {
                // A remembered start anchors the new segment, so it spans from that start to the
                // newest point.
                driveFlushPointLocation = ((INLPointLocation)m_1stPointOfOffsetReferenceLine).Location.Copy;
            }
            else if (m_measuredPoints.Count == 2)
            {
                // With exactly two points and no remembered start, the segment runs from the first
                // to the second point.
                driveFlushPointLocation = ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 2]).Location.Copy;
            }
            else
            {
                // Otherwise the segment continues from the end of the last reference-line segment,
                // keeping the polyline connected.
                driveFlushPointLocation = ((INLPointLocation)m_offsetReferenceLine.GetSegment(m_offsetReferenceLine.SegmentCount - 1).Point2).Location.Copy;
            }

            if (!startNewReferenceLine)
            {
                m_offsetReferenceLine.AddSegment((IGCSegment)new NLLineSegment(driveFlushPointLocation, driveOffsetPointLocation, true, 0, 0));
                m_offsetReferenceLine.ReStation();
                SaveOffsetReferenceLine();
            }

            NLLocation referenceLinePosition;
            NLLocation newOffsetPosition;

            // The helper derives both the position on the reference line and the offset position;
            // AdvanceOffsets is called after every such computation.
            m_offsetLineHelper.OffsetLineLocation(GetOffsetReferenceLine(), out referenceLinePosition, out newOffsetPosition, true);
            m_offsetLineHelper.AdvanceOffsets();

            if (OffsetLineWorkflowArgs.RecordPoint.BoolValue) //Record point selected: offset is between 2 recorded points
            {
                if (m_measuredPoints.Count == 2)
                {
                    bool isCurvePoint = false;
                    // The re-measured first point keeps curve status only if it already carried
                    // the Curve attribute.
                    if ((bool)m_measuredPoints[0][PointAttributes.Curve])
                    {
                        isCurvePoint = true;
                    }

                    // The count was already bumped when the first point arrived, so this guard
                    // passes in the normal two-point sequence.
                    if (m_iOffsetLinePointCount > 0)
                    {
                        m_measuredPoints[m_measuredPoints.Count - 2] = MeasureOffsetPoint(m_measuredPoints[m_measuredPoints.Count - 2], referenceLinePosition, isCurvePoint, false);
                    }
                }
                else if (!startNewReferenceLine)
                {
                    ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 2]).Location = referenceLinePosition;
                    // The moved point leaves the changing points before it is saved and redrawn at
                    // its reference-line position.
                    SCS900ShapeObjectDB.Instance.RemoveChangingPoint(m_measuredPoints[m_measuredPoints.Count - 2]);
                    SCS900ShapeObjectDB.Instance.SavePoint(m_measuredPoints[m_measuredPoints.Count - 2]);
                    DrawNewPoint(m_measuredPoints[m_measuredPoints.Count - 2]);
                }

                // The newest point is always replaced by a visual-only offset point. It gets the
                // Curve attribute only when curve mode is on.
                m_measuredPoints[m_measuredPoints.Count - 1] = MeasureOffsetPoint(m_measuredPoints[m_measuredPoints.Count - 1], newOffsetPosition, true, true);
            }
            else
            {
                // Without RecordPoint no new points are measured; the existing ones are moved in
                // place and saved.
                if (!startNewReferenceLine)
                {
                    ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 2]).Location = referenceLinePosition;
                    SCS900ShapeObjectDB.Instance.RemoveChangingPoint(m_measuredPoints[m_measuredPoints.Count - 2]);
                    SCS900ShapeObjectDB.Instance.SavePoint(m_measuredPoints[m_measuredPoints.Count - 2]);
                    DrawNewPoint(m_measuredPoints[m_measuredPoints.Count - 2]);
                }

                ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 1]).Location = newOffsetPosition;

                SCS900ShapeObjectDB.Instance.SavePoint(m_measuredPoints[m_measuredPoints.Count - 1]);
            }

            // Unless offset-line saving is selected, the start is dropped after a normal update.
            // The next update then either starts a new reference line, when OffsetReEnabled, or
            // continues from the end of the last segment.
            if (!startNewReferenceLine && !SaveOffsetLineSelected)
            {
                m_1stPointOfOffsetReferenceLine = null;
            }
        }
        /// <summary>
        /// Point mode shows the surface item only when the last point type is valid and SURFACE;
        /// line mode chooses by IsSurfaceLine.
        /// </summary>
        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            if (m_bMeasurePoint)
            {
                var pointType = SaveObjectWorkflowArgs.LastPointType;
                return (pointType.IsValid && (SaveObjectWorkflowArgs.LastPointType.IntValue == (int)TP_PointType.SURFACE))
                    ? m_UIFactory.CreateSurfaceMeasurePointStatusItem()
                    : m_UIFactory.CreateNonSurfaceMeasurePointStatusItem();
            }
            
            {
                var lineType = SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue;
                return lineType
                    ? m_UIFactory.CreateMeasureSurfaceLineStatusItem()
                    : m_UIFactory.CreateMeasureNonSurfaceLineStatusItem();
            }
        }

        protected override void RemoveMapFrames()
        {
            base.RemoveMapFrames();
        }

        private void AddMeasuredPoint(IGCPoint pointMeasured, IDeviceData previousRawData)
        {
            // The raw data is held only while UpdateOffsetLine runs, so that MeasureOffsetPoint
            // can pass it to MeasurePoint.
            m_previousRawData = previousRawData;
            m_measuredPoints.Add(pointMeasured);

            // UpdateOffsetLine runs under the abs lock and may replace the last two entries of
            // m_measuredPoints, so the segment below is built from the adjusted points.
            lock (abs)
            {
                UpdateOffsetLine();
            }

            m_previousRawData = null;

            if (m_measuredPoints.Count >= 2)
            {
                if (m_line == null)
                {
                    // The line is created on the second point, named after the first point, and
                    // made the plan map's active measured line.
                    CreateNewLine(out m_line, (jobDataGroup)SaveObjectWorkflowArgs.LineDataGroup.IntValue, m_measuredPoints[0].Name);
                    MapManager.GetPlanMap().SetActiveMeasuredLine(m_line);
                }

                m_line.AddSegment((IGCSegment)SCS900ShapeObjectDB.Instance.CreateLineSegment(m_line, m_measuredPoints[m_measuredPoints.Count - 2], m_measuredPoints[m_measuredPoints.Count - 1], true));
                DrawNewLine(m_line);
            }

            // In curve mode the new point gets the Curve attribute, and the toggle button's icon
            // and pressed state are refreshed.
            if (m_bMeasureCurvePoint)
            {
                SCS900ShapeObjectDB.Instance.SetAttributeValue(pointMeasured, PointAttributes.Curve, true);

                int iconId = GetNewCurvePointIconId();
                m_changeToggleCurvePointBitmapAction(GetCurveIcon(iconId));
                ((IGCBitmapButtonControl)m_toggleCurvePointButton).Pressed = m_bMeasureCurvePoint;
            }
        }
        #endregion
        /// <summary>
        /// While MeasureOffsetPoint runs, the suffix is the horizontal offset formatted with the
        /// NO_SIGN formatter; otherwise the base suffix applies.
        /// </summary>
        protected override string GetPointNameSuffix()
        {
            if (m_returnLineOffsetSuffix)
            {
                IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NO_SIGN);
            
                return doubleFormatter.ToString(OffsetLineWorkflowArgs.HOffset.DoubleValue, false, false).ToString();
            }

            return base.GetPointNameSuffix();
        }
	}
}
