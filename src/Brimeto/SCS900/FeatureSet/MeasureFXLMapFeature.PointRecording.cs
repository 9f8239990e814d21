/*
 * Handles one position measurement for the map feature. In point mode the fix is stored as a
 * single point. In line mode it becomes a vertex of the line being built, after crossing checks.
 * Both measurement entry points first decide whether to show the object-choice dialog from the
 * dialog-shown flags and saved workflow settings, and a cancelled dialog drops the measurement.
 * When a reference point is set, an offset point from GetOffsetLocation is recorded as well as, or
 * instead of, the raw point. The static m_ignoreData flag blocks re-entry while a measurement is
 * in progress.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.FileUtilities;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel.Measure;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Define;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.RawDataLibrary;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FileUtilities;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

#pragma warning disable 219

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        #region Events

        /// <summary>
        /// Receives a location and raw data that were already captured, so it reads nothing from
        /// the device. In point mode it applies the point prompt rules and records a SINGLE_POINT.
        /// In line mode it applies the line prompt rules, validates the vertex, records it as a
        /// line point and appends it to m_measuredPoints.
        /// </summary>
        protected override void RecordDualMeasurementPoint(NLLocation loc, IDeviceData rawData, bool bAdvanceToNext)
        {
            if (m_bMeasurePoint)
            {
                // The dialog always appears until it has been shown once. While a reference point
                // exists, m_isOffsetPoint is raised only for the length of the DisplayObjectChoice
                // call. Cancelling returns without recording anything.
                if (!m_parameterDialogWasShown)
                {
                    if (m_referencePoint != null)
                    {
                        m_isOffsetPoint = true;
                    }
                    if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                    {
                        return;
                    }
                    m_isOffsetPoint = false;
                }
                else
                {
                    // Once the dialog has been shown, it reappears for every point only when
                    // ShowEveryTimePoint is set.
                    if (WorkflowArgs.SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue)
                    {
                        if (m_referencePoint != null)
                        {
                            m_isOffsetPoint = true;
                        }
                        if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                        {
                            return;
                        }
                        m_isOffsetPoint = false;
                    }
                    else
                    {
                        // Otherwise it prompts only when an FXL code attribute is selected and its
                        // user data are not sufficient. A null attribute never triggers the dialog
                        // here.
                        if ((SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null) &&
                            (!AreFxlUserDataSufficient(SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute)))
                        {
                            if (m_referencePoint != null)
                            {
                                m_isOffsetPoint = true;
                            }
                            if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                            {
                                return;
                            }
                            m_isOffsetPoint = false;
                        }
                    }
                }
                // Point mode ends here, so the line-vertex checks and AddMeasuredPoint below never
                // run for single points.
                MeasurePoint(true, jobPointSubType.SINGLE_POINT, loc, rawData, null, bAdvanceToNext);
                return;
            }

            // In line mode the prompt rule depends on whether the last saved object type was
            // LINES.
            if (WorkflowArgs.SaveObjectWorkflowArgs.LastObjectType.IntValue != (int)saveObjectTypes.LINES)
            {
                if (!m_parameterDialogWasShown)
                {
                    if (m_referencePoint != null)
                    {
                        m_isOffsetPoint = true;
                    }
                    if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                    {
                        return;
                    }
                    m_isOffsetPoint = false;
                }
                else
                {
                    // For a non-LINES last type, either the road measurement-offset option or
                    // ShowEveryTimeLine forces the dialog on each vertex.
                    if ((WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue) ||
                       (WorkflowArgs.SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue))
                    {
                        if (m_referencePoint != null)
                        {
                            m_isOffsetPoint = true;
                        }
                        if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                        {
                            return;
                        }
                        m_isOffsetPoint = false;
                    }
                    else
                    {
                        // With neither setting on, it prompts only for a code with at least one
                        // supported attribute. Even then it needs either insufficient user data or
                        // an FXL parameter dialog that has not been shown yet.
                        if ((SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null) &&
                             SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetSupportedAttributeCount() > 0)
                        {
                            if (!(AreFxlUserDataSufficient(SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute)) ||
                                        (!(m_FXLParameterDialogWasShown)))
                            {
                                if (m_referencePoint != null)
                                {
                                    m_isOffsetPoint = true;
                                }
                                if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                                {
                                    return;
                                }
                                m_isOffsetPoint = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // When the last type was LINES, the dialog appears on the first use. After that it
                // appears only when both the road offset option and ShowEveryTimeLine are set,
                // unlike the "either" rule above.
                if ((!m_parameterDialogWasShown) ||
                    ((WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue) &&
                    (WorkflowArgs.SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue)))
                {
                    if (m_referencePoint != null)
                    {
                        m_isOffsetPoint = true;
                    }
                    if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                    {
                        return;
                    }
                    m_isOffsetPoint = false;
                }
            }

            // A rejected vertex returns silently, with no point stored and nothing added to
            // m_measuredPoints.
            if (!(IsValidLinePoint(loc)))
            {
                return;
            }

            // Uses the line-point overload, naming the point with PointNameTypes.LINE_POINT and
            // the sub type from GetLinePointSubType.
            IGCPoint pointValue = MeasurePoint(false, GetLinePointSubType(), loc, rawData,
                PointNameTypes.LINE_POINT, null, bAdvanceToNext);

            AddMeasuredPoint(pointValue, rawData);

            // After a line vertex is recorded relative to a reference point, the offset buttons
            // are switched off.
            if (!m_bMeasurePoint)
            {
                if (m_referencePoint != null)
                {
                    SetOffsetButtons(false);
                }
            }
        }
        /// <summary>
        /// Returns false when a new line vertex would make a surface line cross itself or an offset
        /// reference. It returns true for lines that are not surface lines and for the first
        /// vertex, since an empty m_measuredPoints skips every check.
        /// </summary>
        private bool IsValidLinePoint(NLLocation location)
        {
            if (WorkflowArgs.SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue)
            {
                if (m_measuredPoints.Count > 0)
                {
                    // Tested first, so a crossing of the offset reference rejects the point before
                    // the segment checks run.
                    var isCrossingOffsetReference = IsCrossingOffsetReference(location);
                    if (isCrossingOffsetReference)
                    {
                        return false;
                    }

                    if (CrossesPreviousSegment(location))
                    {
                        return false;
                    }

                    // See if this line is crossing edges
                    if (!(HasOffsetReferenceLine))
                    {
                        // The final edge-crossing test runs only when there is neither an offset
                        // reference line nor a reference point.
                        if (m_referencePoint == null)
                        {
                            // The segment tested runs from the last measured point to the new
                            // location, so each entry in m_measuredPoints must implement
                            // INLPointLocation.
                            if (LineCrossed(
                                ((INLPointLocation)m_measuredPoints[m_measuredPoints.Count - 1]).Location, location))
                            {

                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Measures from the connected device and records either a single point or a line vertex,
        /// depending on m_bMeasurePoint. Returns false on a device, readiness or data failure, on a
        /// cancelled dialog or on a rejected vertex. Returns true when work was done or when the
        /// call was ignored.
        /// </summary>
        protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
        {
            if (m_bMeasurePoint)
            {
                // A call made while another measurement holds m_ignoreData returns true at once
                // without measuring. One example is a second click while the dialog from the first
                // is still open.
                if (BaseMeasurePointFeature.m_ignoreData)
                {
                    return true;
                }

                // The flag is cleared in the finally block, so every return path below releases
                // it.
                BaseMeasurePointFeature.m_ignoreData = true;

                try
                {
                    if (!EnsureDeviceConnected())
                    {
                        return false;
                    }

                    if (m_bIsDualMeasurement)
                    {
                        // In point mode the dual-measurement result is returned directly, whereas
                        // the line-mode branch further down ignores it and returns true.
                        return HandleDualMeasurement(bAdvanceToNext);
                    }

                #region == INDIVIDUAL QUEUING - MEASURE SINGLE POINT ==

                    if (!(EnsureReadyToMeasure(bManualClick)))
                    {
                        return false;
                    }

                    // Read Raw Data
                    IDeviceData rawData;
                    NLLocation rawLocation = GetMeasurement(bManualClick, out rawData);
                    // EnsureDataValid is checked first, and a null location is still rejected
                    // afterwards as a separate case.
                    if ((!(EnsureDataValid(rawLocation, rawData, bManualClick))))
                    {
                        return false;
                    }
                    if (rawLocation == null)
                    {
                        return false;
                    }

                    // Same point prompt rules as RecordDualMeasurementPoint, but here they run
                    // after the device has been read.
                    if (!m_parameterDialogWasShown)
                    {
                        if (m_referencePoint != null)
                        {
                            m_isOffsetPoint = true;
                        }
                        if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                        {
                            return false;
                        }
                        m_isOffsetPoint = false;
                    }
                    else
                    {
                        if (WorkflowArgs.SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue)
                        {
                            if (m_referencePoint != null)
                            {
                                m_isOffsetPoint = true;
                            }
                            if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                            {
                                return false;
                            }
                            m_isOffsetPoint = false;
                        }
                        else
                        {
                            if ((SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null) &&
                                (!AreFxlUserDataSufficient(SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute)))
                            {
                                if (m_referencePoint != null)
                                {
                                    m_isOffsetPoint = true;
                                }
                                if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                                {
                                    return false;
                                }
                                m_isOffsetPoint = false;
                            }
                        }
                    }

                    // With no reference point the raw point is always stored. With one, it is
                    // stored only when OffsetPointWorkflowArgs.RecordPoint is set, and raw data
                    // output follows only that stored point.
                    if ((m_referencePoint == null) || (OffsetPointWorkflowArgs.RecordPoint.BoolValue))
                    {
                        MeasurePoint(true, jobPointSubType.SINGLE_POINT, rawLocation, rawData, null, bAdvanceToNext);
                        OutputTsRawDataIfNeeded(bManualClick, rawData, rawLocation);
                    }
                    // The offset point is always recorded when a reference point exists, with
                    // m_isOffsetPoint held true only during that MeasurePoint call.
                    if (m_referencePoint != null)
                    {
                        m_isOffsetPoint = true;
                        MeasurePoint(false, GetOffsetLocation(rawLocation), rawData, m_referencePoint, bAdvanceToNext);
                        m_isOffsetPoint = false;
                    }
                #endregion

                    return true;
                }
                finally
                {
                    BaseMeasurePointFeature.m_ignoreData = false;
                    // The selected FXL code is reset even after a failure or a cancelled dialog,
                    // and the flag is cleared so the reset happens once.
                    if (m_bResetFxlCodeAfterSaving)
                    {
                        ResetSelectedFxlCode();
                        m_bResetFxlCodeAfterSaving = false;
                    }
                }
            }

            // Line mode uses the same re-entry guard as point mode.
            if (BaseMeasurePointFeature.m_ignoreData)
            {
                return true;
            }

            BaseMeasurePointFeature.m_ignoreData = true;
            try
            {
                if (!EnsureDeviceConnected())
                {
                    return false;
                }

                if (m_bIsDualMeasurement)
                {
                    // The return value is discarded here, and the method returns true below.
                    HandleDualMeasurement(bAdvanceToNext);
                }
                else
                {
                #region == INDIVIDUAL QUEUING - MEASURE SINGLE POINT ==

                    if (!(EnsureReadyToMeasure(bManualClick)))
                    {
                        return false;
                    }

                    // Read Raw Data
                    IDeviceData rawData;
                    NLLocation rawLocation = GetMeasurement(bManualClick, out rawData);
                    if (!(EnsureDataValid(rawLocation, rawData, bManualClick)))
                    {
                        return false;
                    }
                    if (rawLocation == null)
                    {
                        return false;
                    }

                    // These are the line prompt rules again, except that the already-shown,
                    // non-LINES case tests only ShowEveryTimeLine and not the road offset option.
                    if (WorkflowArgs.SaveObjectWorkflowArgs.LastObjectType.IntValue != (int)saveObjectTypes.LINES)
                    {
                        if (!m_parameterDialogWasShown)
                        {
                            if (m_referencePoint != null)
                            {
                                m_isOffsetPoint = true;
                            }
                            if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                            {
                                return false;
                            }
                            m_isOffsetPoint = false;
                        }
                        else
                        {
                            if (WorkflowArgs.SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue)
                            {
                                if (m_referencePoint != null)
                                {
                                    m_isOffsetPoint = true;
                                }
                                if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                                {
                                    return false;
                                }
                                m_isOffsetPoint = false;
                            }
                            else
                            {
                                if ((SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null) &&
                                     SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetSupportedAttributeCount() > 0)
                                {
                                    if (!(AreFxlUserDataSufficient(SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute)) ||
                                                (!(m_FXLParameterDialogWasShown)))
                                    {
                                        if (m_referencePoint != null)
                                        {
                                            m_isOffsetPoint = true;
                                        }
                                        if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                                        {
                                            return false;
                                        }
                                        m_isOffsetPoint = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if ((!m_parameterDialogWasShown) ||
                            ((WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue) &&
                            (WorkflowArgs.SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue)))
                        {
                            if (m_referencePoint != null)
                            {
                                m_isOffsetPoint = true;
                            }
                            if (!(DisplayObjectChoice(showSwitchStakeoutButton: true)))
                            {
                                return false;
                            }
                            m_isOffsetPoint = false;
                        }

                    }

                    // Validation uses the raw location, even when the stored vertex will be the
                    // offset location.
                    if (!(IsValidLinePoint(rawLocation)))
                    {
                        return false;
                    }

                    // Each branch below overwrites pointValue, so the offset point, when present,
                    // is the one appended to m_measuredPoints.
                    IGCPoint pointValue = null;
                    jobPointSubType linePointSubType;

                    if ((m_referencePoint == null) || (OffsetPointWorkflowArgs.RecordPoint.BoolValue))
                    {
                        // When both raw and offset points are recorded, the raw point is saved as
                        // a SINGLE_POINT.
                        if (m_referencePoint != null)
                        {
                            linePointSubType = jobPointSubType.SINGLE_POINT;

                            // Its record type is derived from the line sub type. CONTROL_POINT, PC
                            // and POT map to CONTROL, CTL_PT and POT_PT map to CTL_PT, and every
                            // other sub type keeps the stored LastPointType.
                            jobPointRecType lastPointType = (jobPointRecType)WorkflowArgs.SaveObjectWorkflowArgs.LastPointType.IntValue;
                            switch (GetLinePointSubType())
                            {
                                case jobPointSubType.CONTROL_POINT:
                                case jobPointSubType.PC:
                                case jobPointSubType.POT:
                                    lastPointType = jobPointRecType.CONTROL;
                                    break;
                                case jobPointSubType.CTL_PT:
                                case jobPointSubType.POT_PT:
                                    lastPointType = jobPointRecType.CTL_PT;
                                    break;
                            }

                            // The setting is written only when the derived type differs. For
                            // example, a stored non-CONTROL type with sub type PC is rewritten to
                            // CONTROL.
                            if ((int)lastPointType != WorkflowArgs.SaveObjectWorkflowArgs.LastPointType.IntValue)
                            {
                                WorkflowArgsQuickModifier argsQuickModifier =
                                    WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                                        typeof(SaveObjectWorkflowArgs));
                                argsQuickModifier.SetIntValue(SaveObjectWorkflowArgs.LastPointType, (int)lastPointType);
                            }
                        }
                        else
                        {
                            linePointSubType = GetLinePointSubType();
                        }

                        bool createPoint = false;
                        IGCPoint p = null;
                        // This covers offset mode with no reference point when the offset line is
                        // not being recorded. A StakePoint is built at the raw location and passed
                        // with createPoint true. The last argument is true only when an offset
                        // reference line also exists.
                        if (m_isInOffsetMode && m_referencePoint == null && !OffsetLineWorkflowArgs.RecordPoint.BoolValue)
                        {
                            p = new StakePoint();
                            ((INLPointLocation)p).Location = rawLocation;
                            createPoint = true;
                        }

                        pointValue = MeasurePoint(false, linePointSubType, rawLocation, rawData, PointNameTypes.LINE_POINT,
                              p, bAdvanceToNext, createPoint, HasOffsetReferenceLine && createPoint);
                    }

                    if (m_referencePoint != null)
                    {
                        // The offset vertex takes its sub type from the stored LinePointSubType
                        // setting rather than from GetLinePointSubType.
                        linePointSubType = (jobPointSubType)WorkflowArgs.SaveObjectWorkflowArgs.LinePointSubType.IntValue;

                        m_isOffsetPoint = true;
                        pointValue = MeasurePoint(false, linePointSubType, GetOffsetLocation(rawLocation),
                            rawData, PointNameTypes.LINE_POINT, m_referencePoint, bAdvanceToNext);
                        m_isOffsetPoint = false;
                    }

                    // A null result from MeasurePoint leaves m_measuredPoints unchanged and
                    // reports failure.
                    if (pointValue == null)
                    {
                        return false;
                    }

                    AddMeasuredPoint(pointValue, rawData);

                    if (!m_bMeasurePoint)
                    {
                        if (m_referencePoint != null)
                        {
                            SetOffsetButtons(false);
                        }
                    }

                #endregion
                }
                return true;
            }
            finally
            {
                BaseMeasurePointFeature.m_ignoreData = false;
            }
        }

        /// <summary>
        /// Builds the saved offset reference line out of measured points, but only when
        /// OffsetLineWorkflowArgs.RecordPoint is set. Each call appends one segment that ends at
        /// the latest entry in m_measuredPoints.
        /// </summary>
        private void SaveOffsetReferenceLine()
        {
            if (OffsetLineWorkflowArgs.RecordPoint.BoolValue)
            {
                // Is this the first point?
                IGCPoint lastPoint = null;

                // When saving the offset line is selected, the first call only remembers the
                // latest measured point as the line start and adds no segment.
                if (SaveOffsetLineSelected && (m_1stPointOfOffsetReferenceLine == null))
                {
                    m_1stPointOfOffsetReferenceLine = m_measuredPoints[m_measuredPoints.Count - 1];
                    return;
                }

                if (m_savedOffsetRefLine == null)
                {
                    // Without a remembered start, the line begins at the second-to-last measured
                    // point, so at least two points must exist. For example, with three points the
                    // first segment runs from index 1 to index 2.
                    lastPoint = m_1stPointOfOffsetReferenceLine == null ? m_measuredPoints[m_measuredPoints.Count - 2] : m_1stPointOfOffsetReferenceLine;
                    // The line's data group comes from the LineDataGroup setting, and the start
                    // point's name is passed when the line is created.
                    CreateNewLine(out m_savedOffsetRefLine, (jobDataGroup)(WorkflowArgs.SaveObjectWorkflowArgs.LineDataGroup.IntValue), lastPoint.Name);
                }
                else
                {
                    // Once the line exists, each new segment starts at Point2 of its last segment,
                    // chaining the segments end to end.
                    lastPoint = m_savedOffsetRefLine.GetSegment(m_savedOffsetRefLine.SegmentCount - 1).Point2;
                }

                //create new segment for line (the shape object)
                IGCLineSegment segment = SCS900ShapeObjectDB.Instance.CreateLineSegment(m_savedOffsetRefLine, lastPoint,
                    m_measuredPoints[m_measuredPoints.Count - 1], true);
                m_savedOffsetRefLine.AddSegment(segment);
            }
        }

        #endregion //Events
    }
}
