/*
 * Filters tap-and-hold selections, derives the check line's direction, and measures where a
 * position lies relative to it. The two filters drop map objects that don't belong to the shown
 * design or the active run. The point filter asks IsInspectedOnActiveRun whether a utility point
 * has a matching inspection record. BeforeUpdateTempObjects reads HingeLocation and the lazily
 * computed Azimuth, projects the new position onto the check line, and passes the signed
 * ahead/back and in/out distances to UpdateAheadAndInOut. AdjustToUserElevPref separately replaces
 * a location's elevation according to the check settings.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.DataManagement.Downloads;
using Brimeto.SCS900.Data.DataManagement.Procedures.LightBar;
using Brimeto.SCS900.Data.DataManagement.Procedures;

using Brimeto.SCS900.Data.DataManagement.Measurement.Accuracy;
using Brimeto.SCS900.Data.DataManagement.Measurement;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class CheckPointFeature : BaseMeasurePointFeature, ICheckPointFeature
    {
        /// <summary>
        /// Walks the list from the end so each RemoveAt only shifts entries already visited. Node
        /// points are dropped when the design map is hidden. When it is shown, a node point with no
        /// last checked point is dropped only if an active run exists and does not contain it. Any
        /// other point whose data group is UTYLINE or UTYPOINT stays only if it was inspected on
        /// the active run. Returns true in every case.
        /// </summary>
        protected override bool FilterPointsFromTapAndHold(System.Collections.Generic.List<IGCShapeObject> points)
        {
            IGCUtilityRunPolyline activeRunPolyline = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline;

            for (int i = points.Count - 1; i >= 0; --i)
            {
                IGCUtilityNodePoint nodePoint = (points[i] as IGCUtilityNodePoint);
                if (nodePoint != null)
                {
                    bool isDesignMap = WorkflowArgs.MapOptionArgs.ShowDesignMap.BoolValue;
                    if (!isDesignMap)
                    {
                        points.RemoveAt(i);
                    }
                    else if (SCS900ShapeObjectDB.Instance.InspectionDataManager.GetLastCheckedPointForDesign(nodePoint) == null)
                    {
                        if (activeRunPolyline != null && !activeRunPolyline.ContainsObject(points[i]))
                            points.RemoveAt(i);
                    }

                    // Node points skip the data-group test below.
                    continue;
                }

                IGCPoint pipePoint = points[i] as IGCPoint;
                System.Object objDataGroup = pipePoint[PointAttributes.DataGroup];
                // A point without a data group counts as PIPE, so it is kept.
                jobDataGroup dataGroup = objDataGroup == null ? jobDataGroup.PIPE : (jobDataGroup)objDataGroup;
                if (dataGroup == jobDataGroup.UTYLINE || dataGroup == jobDataGroup.UTYPOINT)
                {
                    if (!IsInspectedOnActiveRun(points[i] as IGCPoint))
                        points.RemoveAt(i);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when any inspection record of the active run has a design point ID equal to
        /// this point's inspection ID. Returns false when the point has no InspectionID, or when no
        /// record matches.
        /// </summary>
        private bool IsInspectedOnActiveRun(IGCPoint pipePoint)
        {
            object target = pipePoint[PointAttributes.InspectionID];
            if (target == null)
                return false;

            JOB_INSPECTION_ID inspectionId = (JOB_INSPECTION_ID)target;

            IGCUtilityRunPolyline activeRunPolyline = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline;
            foreach (SyncDataPoint pipePointRecord in SCS900ShapeObjectDB.Instance.InspectionDataManager.GetRunInspectionPipePoints(activeRunPolyline))
            {
                object infoObject = pipePointRecord.Point[PointAttributes.InspectionInfo];
                // Records without inspection info cannot match, so they are skipped.
                if (infoObject == null)
                    continue;

                JOB_INSPECTION_INFO info = (JOB_INSPECTION_INFO)infoObject;
                if (info.gInspectionDesignPointID == inspectionId.gInspectionID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same reverse walk as the point filter. Line polylines are removed when the
        /// design map is hidden, or when an active run exists and does not contain them. Other
        /// shapes are left in the list. Returns true in every case.
        /// </summary>
        protected override bool FilterLinesFromTapAndHold(System.Collections.Generic.List<IGCShapeObject> lines)
        {
            IGCUtilityRunPolyline activeRunPolyline = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline;

            for (int i = lines.Count - 1; i >= 0; --i)
            {
                IGCUtilityLinePolyline linePolyline = (lines[i] as IGCUtilityLinePolyline);
                if (linePolyline != null)
                {
                    bool isDesignMap = WorkflowArgs.MapOptionArgs.ShowDesignMap.BoolValue;
                    if (!isDesignMap)
                    {
                        lines.RemoveAt(i);
                    }
                    else
                    {
                        IGCUtilityRunPolyline runPoly = activeRunPolyline;
                        if (runPoly != null)
                        {
                            if (!activeRunPolyline.ContainsObject(lines[i]))
                                lines.RemoveAt(i);
                        }
                    }
                }
            }
            return true;
        }
        #region Class Properties
        public NLLocation HingeLocation
        {
            get
            {
                return m_checkPoint.Location != null ? m_checkPoint.Location : null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Computed on first read while the stored value equals MissingValue. Assigning
        /// MissingValue makes the next read compute it again. If CalcAngle cannot run, the getter
        /// returns MissingValue.
        /// </summary>
        public double Azimuth
        {
            get
            {
                if (azimuthRadians == NLConstants.MissingValue)
                    CalcAngle();
                return azimuthRadians;
            }
            set { azimuthRadians = value; }
        }

        /// <summary>
        /// The while loop with an unconditional break runs at most once, so it only acts when
        /// m_currentLocationStation is set. It finds the hinge's station on the active run, reads
        /// the alignment's direction at offset zero there, and turns that direction by π. Example:
        /// 0.5 rad becomes 0.5 + π ≈ 3.64 rad.
        /// </summary>
        protected void CalcAngle()
        {
            while (m_currentLocationStation != null)
            {
                double checkPointStation = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Station(HingeLocation);
                NLLocation alignmentPoint;

                m_runAlignment.GetOffsetLoc(new StationPoint(HingeLocation, checkPointStation), 0, out alignmentPoint, out azimuthRadians);

                azimuthRadians = NLMath.Mod2PI(azimuthRadians + Math.PI);
                break;
            }
        }
        #endregion

        #region Positioning calculation

        /// <summary>
        /// Runs only when both the new location and the hinge are valid.
        /// </summary>
        protected override void BeforeUpdateTempObjects(NLLocation newLoc)
        {
            if (newLoc.IsValid())
            {
                if (HingeLocation != null)
                {
                    if (HingeLocation.IsValid())
                    {
                        // The line through the hinge along Azimuth is crossed with the
                        // perpendicular through newLoc, so intersection is newLoc's foot on the
                        // check line.
                        NLLocation intersection;
                        NLMath.LineXLine(HingeLocation, Azimuth, newLoc, 
                            NLMath.Mod2PI(Azimuth + (Math.PI / 2)), out intersection);

                        // The offset is measured from the check line, with the right-hand
                        // convention chosen by passing false.
                        m_dAheadBack = ComputeAheadOrBack(HingeLocation, Azimuth, false, newLoc, intersection);
                        m_dInOut = ComputeInOrOut(HingeLocation, m_CheckTargetLocation, intersection);

                        UpdateAheadAndInOut(m_dAheadBack, m_dInOut);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps x and y and swaps only the elevation, chosen by the CheckLineElevation setting. An
        /// invalid input gives an invalid location. An unrecognised setting returns the input
        /// unchanged.
        /// </summary>
        protected NLLocation AdjustToUserElevPref(NLLocation loc)
        {
            if (!loc.IsValid())
                return NLLocation.GetInvalidLoc();

            switch (WorkflowArgs.CheckSettingArgs.CheckLineElevation.IntValue)
            {
                case (int)SCS900CheckPointFeature.CheckLineElevation.DESIGN:
                    StationPoint stationPointSnappedOnAlignment;
                    double angleSnappedAlignment;
                    double elevationFromSurface = NLConstants.MissingValue;

                    // Snaps the location onto the run alignment, so the surface grade is sampled
                    // at the snapped point, not at loc.
                    m_runAlignment.GetGetStationOffsetToOriginal(loc,
                        out stationPointSnappedOnAlignment, out angleSnappedAlignment, true);

                    SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(
                        stationPointSnappedOnAlignment.Point, (SurfaceOffsetType)WorkflowArgs.CheckSettingArgs.SurfaceOffsetType.IntValue,
                            WorkflowArgs.CheckSettingArgs.SurfaceOffset.DoubleValue, ref elevationFromSurface);

                    return new NLLocation(loc.x, loc.y, elevationFromSurface + 
                        WorkflowArgs.CheckSettingArgs.LineVOffset.DoubleValue);

                case (int)SCS900CheckPointFeature.CheckLineElevation.OTHER_RUN:
                    double elevationFromOtherRun = NLConstants.MissingValue;

                    StationPoint stationPointSnappedOnAlignmentOtherRun;
                    double angleSnappedAlignmentOtherRun;

                    m_runAlignment.GetStationOffsetOfPoint(loc, out stationPointSnappedOnAlignmentOtherRun,
                        out angleSnappedAlignmentOtherRun, true);

                    SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(
                        stationPointSnappedOnAlignmentOtherRun.Point, (SurfaceOffsetType)WorkflowArgs.CheckSettingArgs.SurfaceOffsetType.IntValue,
                            WorkflowArgs.CheckSettingArgs.SurfaceOffset.DoubleValue, ref elevationFromOtherRun);

                    return new NLLocation(loc.x, loc.y, elevationFromOtherRun +
                            WorkflowArgs.CheckSettingArgs.LineVOffset.DoubleValue);

                // A missing user elevation stays missing rather than receiving LineVOffset.
                case (int)SCS900CheckPointFeature.CheckLineElevation.USER_ENTERED:
                    if (WorkflowArgs.CheckSettingArgs.UserEnteredLineElev.DoubleValue
                            == NLConstants.MissingValue)
                        return new NLLocation(loc.x, loc.y, NLConstants.MissingValue);
                    else
                        return new NLLocation(loc.x, loc.y,
                            WorkflowArgs.CheckSettingArgs.UserEnteredLineElev.DoubleValue
                                + WorkflowArgs.CheckSettingArgs.LineVOffset.DoubleValue);

                case (int)SCS900CheckPointFeature.CheckLineElevation.NO_ELEVATION:
                    return new NLLocation(loc.x, loc.y, NLConstants.MissingValue);

                default:
                    return loc;
            }
        }

        /// <summary>
        /// Returns the distance from gpsLoc to its foot gpsLocOnXSection, signed by which side of
        /// the line gpsLoc lies on. The line runs from stationLoc toward a point 100 units away at
        /// dCrossSectionAngle. Colinear gives 0. With bIsLeftSideXSection false, the right side is
        /// negative and the left side positive; true flips both. Example: a position 2.5 to the
        /// right with the flag false yields -2.5.
        /// </summary>
        protected virtual double ComputeAheadOrBack(NLLocation stationLoc, double dCrossSectionAngle,
            bool bIsLeftSideXSection, NLLocation gpsLoc, NLLocation gpsLocOnXSection)
        {
            if (!gpsLoc.IsValid() || !gpsLocOnXSection.IsValid())
                return NLConstants.MissingValue;

            double dInitialDistanceToXSection = gpsLoc.Inverse(gpsLocOnXSection);

            NLLocation pointOnCrossSectionAngle = stationLoc.Traverse2D(dCrossSectionAngle, 100);

            NLMath.SideType side = NLMath.SideOfLine(gpsLoc, stationLoc, pointOnCrossSectionAngle);
            if (side == NLMath.SideType.Colinear)
                return 0;
            else if (side == NLMath.SideType.SIDE_RIGHT)
            {
                if (bIsLeftSideXSection)
                    return dInitialDistanceToXSection;
                else
                    return -dInitialDistanceToXSection;
            }
            else
            {
                if (bIsLeftSideXSection)
                    return -dInitialDistanceToXSection;
                else
                    return dInitialDistanceToXSection;
            }
        }

        /// <summary>
        /// Assuming the three points are collinear, the result is the distance from the foot to the
        /// target. It is positive when the foot lies between station and target, and negative when
        /// it is past the target or behind the station. Example with the station at 0 and the
        /// target at 5: a foot at 2 gives +3, at 7 gives -2, and at -3 gives -(5+3) = -8.
        /// </summary>
        protected double ComputeInOrOut(NLLocation stationLoc, NLLocation targetLoc, NLLocation gpsLocOnXSection)
        {
            if (stationLoc == null || targetLoc == null || gpsLocOnXSection == null)
                return NLConstants.MissingValue;

            if (!stationLoc.IsValid() || !targetLoc.IsValid()
                || !gpsLocOnXSection.IsValid())
                return NLConstants.MissingValue;

            double dInitialDistanceToXSection = stationLoc.Inverse(gpsLocOnXSection);

            double dTargetDistance = stationLoc.Inverse(targetLoc);
            double dGPSDistance = targetLoc.Inverse(gpsLocOnXSection);
            // A foot on the target itself reads as zero before any sign logic.
            if (NLMath.IsZeroDistance(dGPSDistance)) return 0;

            // The foot is farther from the target than both the station and the target are, so it
            // lies behind the station. The distance is the station-to-target length plus the
            // distance back past the station.
            if (dInitialDistanceToXSection < dGPSDistance && dGPSDistance > dTargetDistance)
                return -(dTargetDistance + dInitialDistanceToXSection);
            else if (dInitialDistanceToXSection < dTargetDistance)
                return dGPSDistance;

            return - dGPSDistance;
        }

        #endregion

        #region Class Properties
        public override bool IsCheckFeature 
        { 
            get { return true; } 
        }

        public override bool ShouldHandleRadioDetection
        {
            get { return false; }
        }
        #endregion

        private bool IsDefaultCollection(KeyValuePair<Guid, NLSmartString> collection)
        {
            return collection.Value == m_sDefaultCollectionName;
        }

        private bool IsCheckPointCollection(KeyValuePair<Guid, NLSmartString> collection)
        {
            // Compares with the comparer of AllInspectionCollections, so the match uses the same
            // key equality as that collection.
            return m_checkPoint.AllInspectionCollections.Comparer.Equals(collection.Key, m_checkPoint.InspectionCollectionGuid);
        }

        /// <summary>
        /// Pairs a point factory with the last point it produced.
        /// </summary>
        private sealed class PointBuildContext
        {
            public IGCPoint CachedPoint;
            public Func<Report, IWorkflowArgs, IGCPoint> PointFactory;
        }

        private sealed class CheckPointReportHandler
        {
            public PointBuildContext Cache;
            public Report Report;

            /// <summary>
            /// Calls PointFactory on every call, without first checking CachedPoint. It then
            /// overwrites CachedPoint with the new point and returns it, so Cache and its
            /// PointFactory must be set beforehand.
            /// </summary>
            public IGCPoint ResolvePoint(IWorkflowArgs args)
            {
                Cache.CachedPoint = Cache.PointFactory(Report, args);
                return Cache.CachedPoint;
            }
        }
    }
}
