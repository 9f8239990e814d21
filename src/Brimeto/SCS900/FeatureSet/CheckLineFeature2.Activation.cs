/*
 * Handles entry into a line check feature and looks up design elevations for measured positions.
 * Activate has three paths. One is for arriving from another line check feature, which re-derives
 * the measurement type and design station. One is for returning from a cancelled feature, which
 * re-places the target at the current station. One is for a fresh entry, which adopts
 * GlobalData.NewCheckObject as the line and may run the stakeout-line workflow to pick a station.
 * Each path sets the shared DesignStationPoint, m_checkPoint, Alignment2 and target location. The
 * UI and map are then refreshed from whatever m_checkPoint holds. GetElevationAtDesign uses the
 * original line's elevation and, for points just beyond the line's ends on the run alignment,
 * falls back to the elevation at an end vertex.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UIService;
using Brimeto.SCS900.Framework.DeviceInterface;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient, IFeature, IAlignmentFeature, ICheckFeature, ICheckLineFeature
    {
        /// <summary>
        /// Seeds the shared SelectedStation argument with the current design station, then runs the
        /// stakeout-line workflow with the line, alignment and auto-refresh flag. If the workflow
        /// fails or is cancelled, it returns false and leaves all feature state unchanged.
        /// Otherwise it rebuilds the design station point, check point, target and station label
        /// from the station the workflow returns.
        /// </summary>
        protected virtual bool PreProcessInspectionPoint()
        {
            WorkflowArgsQuickModifier qm = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
            qm.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, DesignStationPoint.Station);
            IWorkflow inspectionWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_LINE);
            inspectionWf.Args.SetData(ArgumentStrings.m_StakeoutLinePreviousFeatureArgs, LinePolyline);
            inspectionWf.Args.SetData(ArgumentStrings.m_StakeoutLineAlignmentArgs, Alignment2);
            inspectionWf.Args.SetData(ArgumentStrings.m_StakeoutLineCheckFeatureWorkflowArgs, IsAutoRefresh);
            if (!ExecuteWorkflow(inspectionWf))
            {
                return false;
            }

            StationPoint selectedPoint = inspectionWf.Args.GetData(ArgumentStrings.m_StakeoutLineSelectedStationArgs) as StationPoint;
            // Only the point's elevation is adjusted to the user's preference; the station chosen
            // in the workflow is kept as is.
            DesignStationPoint = new StationPoint(AdjustToUserElevPref(selectedPoint.Point), selectedPoint.Station);
            m_checkPoint = new LinePtCheckPoint(LinePolyline, new LocationPoint(DesignStationPoint.Point, ""));
            SetTargetLocation(m_checkPoint.Location);
            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(DesignStationPoint.Station, Alignment2, false));
            // The live position and azimuth are reset so the new target starts without a previous
            // reading, and the temporary map objects are then redrawn.
            CurrentLocation = null;
            AzimuthAngle = NLConstants.MissingValue;
            UpdateTempObjects(null);
            return true;
        }


        public override bool RestorePreviousState()
        {
            return base.RestorePreviousState();
        }


        protected override void AddLeftBars()
        {
            base.AddLeftBars();
        }


        /// <summary>
        /// Returns false when there is no previous feature. When no new check object is set, it
        /// leaves activation to the base class. The return value reports whether the feature ended
        /// up active.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            double station;

            #region Init from New Check Object or Preserved States
            if (null == pPreviousMode)
            {
                return false;
            }

            IGCShapeObject shape = GlobalData.NewCheckObject;
            if (null == shape)
            {
                return base.Activate(pPreviousMode);
            }

            // Maps the stored measurement type string: "ofstm" gives offset-station, "slope" gives
            // vertical slope, and any other value gives elevation.
            if (pPreviousMode as CheckLineFeature != null)
            {

                if (CheckMarkingWorkflowArgs.MeasurementType.StringValue == jobInspectionMeasureType.ofstm.ToString())
                {
                    m_MeasurementType = CheckMeasurementType.OffsetStationMeasurement;
                }
                else if (CheckMarkingWorkflowArgs.MeasurementType.StringValue == jobInspectionMeasureType.slope.ToString())
                {
                    m_MeasurementType = CheckMeasurementType.VerticalSlopeMeasurement;
                }
                else
                    m_MeasurementType = CheckMeasurementType.ElevationMeasurement;
                // A vertical slope check on a utility line that has a bell is switched to
                // offset-station measurement.
                if (((GlobalData.NewCheckObject as IGCUtilityLinePolyline) != null) && m_MeasurementType == CheckMeasurementType.VerticalSlopeMeasurement)
                {
                    if (((GlobalData.NewCheckObject as IGCUtilityLinePolyline).HasBell == true))
                    {
                        m_MeasurementType = CheckMeasurementType.OffsetStationMeasurement;
                    }
                }
                checkObjectReady = false;
                // The alignment is captured before base activation so the check at the
                // fixed-interval test can tell whether activation replaced it.
                SCS900PolyAlignment oldAlignment = Alignment2;
                if (!base.Activate(pPreviousMode))
                {
                    // Only this path marks the feature cancelled when base activation fails.
                    IsCancelled = true;
                    return false;
                }

                if (GlobalData.bIsReinspection == true)
                {
                    // For reinspection, the collection name is looked up by the line's current
                    // collection guid. The report type comes from the last measured point. If that
                    // lookup fails or gives an empty key, the first collection entry accepted by
                    // MatchesDefaultCollection is used instead, or the default pair if none
                    // matches.
                    if (LinePolyline.AllInspectionCollections.TryGetValue(LinePolyline.InspectionCollectionGuid, out m_sDefaultCollectionName))
                    {
                        //Get the last measured point's report type
                        bool isPointAttached = false;
                        if (!SCS900ShapeObjectDB.Instance.InspectionDataManager.GetReportTypeOfLastMeasuredPoint(out m_sCheckReportType, out isPointAttached) || m_sCheckReportType.Key == Guid.Empty)
                        {
                            m_sCheckReportType = LinePolyline.AllInspectionCollections.FirstOrDefault(MatchesDefaultCollection);
                        }
                    }
                }
                GetFeatureStatusItem1();

                CurrentLocation = null;
                AzimuthAngle = NLConstants.MissingValue;
                // The design station is recomputed when fixed-interval mode is on and the
                // alignment changed, or when no design station exists yet.
                if ((CheckSettingArgs.CheckLineIsFixedInterval.BoolValue && oldAlignment != Alignment2) || DesignStationPoint == null)
                {
                    if (GlobalData.bIsReinspection == true)
                    {
                        StationPoint sItem;
                        double tempOffset;
                        // Reinspection projects the stored design point onto the alignment and
                        // keeps only the station; the offset is discarded.
                        Alignment2.GetStationOffsetOfPoint(GlobalData.designPtOnLine.Location, out sItem, out tempOffset, false);
                        DesignStationPoint = sItem;
                    }
                    else
                    {
                        // Otherwise checking restarts at the active run polyline's station origin,
                        // on the centreline (zero offset).
                        double sta = ((IGCReadonlyPolyline)(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline)).StationOrigin;
                        NLLocation tf = Alignment2.GetOffsetLocToOriginal(sta, 0);
                        DesignStationPoint = new StationPoint(AdjustToUserElevPref(tf), sta);
                    }
                    m_checkPoint.UpdateDesignPtLocation(DesignStationPoint.Point);
                    SetTargetLocation(m_checkPoint.Location);

                    m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(DesignStationPoint.Station, Alignment2, false));
                    UpdateTempObjects(null);
                }
            }
            else
            {
                if (pPreviousMode.IsCancelled)
                {
                    NLLocation goodLoc = null;
                    // Recomputes the on-alignment location at the existing station with zero
                    // offset. The target is placed before base activation on this path. The
                    // station output is not used afterwards.
                    Alignment2.GetOffsetLoc(new StationPoint(null, DesignStationPoint.Station), 0, out goodLoc, out station);
                    m_checkPoint.UpdateDesignPtLocation(goodLoc);
                    SetTargetLocation(m_checkPoint.Location);
                    if (!base.Activate(pPreviousMode))
                    {
                        return false;
                    }

                    UpdateTempObjects(null);
                }
                else
                {
                    // A fresh entry adopts the new check object as the line and builds its
                    // alignment. If the alignment cannot be built, activation fails.
                    LinePolyline = (IGCUtilityLinePolyline)GlobalData.NewCheckObject;
                    if (false == TryCreateAlignment())
                    {
                        return false;
                    }

                    if (CheckSettingArgs.CheckLineIsFixedInterval.BoolValue == true)
                    {
                        // In fixed-interval mode, except for haul road measure points, the user
                        // picks a starting station via the stakeout-line workflow, seeded with the
                        // alignment's start station. A cancelled workflow aborts before base
                        // activation runs.
                        if (FeatureID != FEATURE_TYPE.HAULROAD_MEASURE_POINT)
                        {
                            station = Alignment2.StartStationPoint.Station;
                            WorkflowArgsQuickModifier qm = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
                            qm.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, station);
                            IWorkflow inspectionWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_LINE);
                            inspectionWf.Args.SetData(ArgumentStrings.m_StakeoutLinePreviousFeatureArgs, LinePolyline);
                            inspectionWf.Args.SetData(ArgumentStrings.m_StakeoutLineAlignmentArgs, Alignment2);
                            inspectionWf.Args.SetData(ArgumentStrings.m_StakeoutLineCheckFeatureWorkflowArgs, IsAutoRefresh);

                            if (!ExecuteWorkflow(inspectionWf))
                            {
                                return false;
                            }
                        }
                    }
                    if (!base.Activate(pPreviousMode))
                    {
                        return false;
                    }

                    // Cleared here so that, outside fixed-interval mode, no check point exists and
                    // the UI update block below is skipped.
                    m_checkPoint = null;
                    CurrentLocation = null;
                    AzimuthAngle = NLConstants.MissingValue;

                    if (CheckSettingArgs.CheckLineIsFixedInterval.BoolValue == true)
                    {
                        {
                            // Reads the station back from the shared workflow arguments. For haul
                            // road measure points no workflow ran, so this is whatever value those
                            // arguments already held.
                            station = StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue;
                            NLLocation tf = Alignment2.GetOffsetLocToOriginal(station, 0);
                            DesignStationPoint = new StationPoint(AdjustToUserElevPref(tf), station);
                            m_checkPoint = new LinePtCheckPoint(LinePolyline, new LocationPoint(DesignStationPoint.Point, ""));
                            SetTargetLocation(m_checkPoint.Location);
                            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(DesignStationPoint.Station, Alignment2, false));
                            // Records the line offsets, start station and station interval in the
                            // task log under a timestamped section before saving it.
                            IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Lbl_SelectStakeoutLine, LoggerFlags.AppendTimeStamp);
                            logSection.AddText(SCS900Strings.Column_HorizOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(CheckSettingArgs.LineHOffset.DoubleValue, false, true));
                            logSection.AddText(SCS900Strings.Lbl_VOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(CheckSettingArgs.LineVOffset.DoubleValue, false, true));
                            logSection.AddText(SCS900Strings.Lbl_StartStation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(CheckSettingArgs.LineStartStation.DoubleValue, false, true));
                            logSection.AddText(SCS900Strings.Lbl_StationInterval, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(CheckSettingArgs.StationInterval.DoubleValue, false, true));
                            logSection.Save();
                            UpdateTempObjects(null);

                        }
                    }
                }
            }
            #endregion

            #region Update UI
            if (m_checkPoint != null)
            {
                // Inspection feature types show the missing-value text instead of the check
                // point's elevation.
                if (FeatureID != FEATURE_TYPE.INS && FeatureID != FEATURE_TYPE.INS_LINE)
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(m_checkPoint.Location.z, false, false));
                }
                else
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
                }
                AddSelectedPointToMap(m_checkPoint.DesignPoint, Color.LightGreen);
                SetTargetLocation(m_checkPoint.Location);
            }
            #endregion

            #region For RoadPatrol
            // Applies the fixed-interval setting with the reinspection flag and sets no-detail
            // mode on every path that reaches this point.
            SetCheckLineFixedInterval(GlobalData.bIsReinspection);
            m_noDetailMode = true;
            #endregion
            SetAlignmentOnMap();
            return true;
        }
        

        /// <summary>
        /// Returns the missing-value sentinel for an invalid location, no check point, or a check
        /// point whose original object is not a utility line. It uses the line's own elevation at
        /// the location when that is not NaN, and otherwise tries the run alignment fallback below.
        /// </summary>
        protected override double GetElevationAtDesign(NLLocation newLoc)
        {
            if (false == newLoc.IsValid() || null == m_checkPoint)
            {
                return NLConstants.MissingValue;
            }

            IGCCheckPoint pt = m_checkPoint;
            if (null == pt)
            {
                return NLConstants.MissingValue;
            }

            IGCUtilityLinePolyline pl = pt.OriginalObject as IGCUtilityLinePolyline;

            if (null == pl)
            {
                return NLConstants.MissingValue;
            }

            IGCUtilityLinePolyline line = pt.OriginalObject as IGCUtilityLinePolyline;

            if (null == line)
            {
                return NLConstants.MissingValue;
            }

            if (false == Double.IsNaN(line.Elevation(newLoc)))
            {
                return line.Elevation(newLoc);
            }

            //if it is alignment measurement and the elevation of the original point is not valid, we compute the elevation of the point by the alignment.
            if (null == m_runAlignment)
            {
                return NLConstants.MissingValue;
            }

            double offset;
            StationPoint item;
            // Extends the line's elevation up to 2 station units past its ends, staying inside the
            // run. For example, with the run origin at 100, the line origin at 110 and a projected
            // station of 105, the test 98 < 105 < 110 holds. The line's elevation at the active
            // polyline's first vertex is then returned. Stations beyond the line's end, up to the
            // run's end plus 2, use the last vertex in the same way.
            if (m_runAlignment.GetStationOffsetOfPoint(newLoc, out item, out offset, true))
            {
                if (item.Station > (SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.StationOrigin - 2.0) && item.Station < line.StationOrigin)
                {
                    return line.Elevation(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.FirstSegment.Point1.Location);
                }
                if (item.Station < (SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.EndStation + 2.0) && item.Station > line.EndStation)
                {
                    return line.Elevation(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.LastSegment.Point2.Location);
                }
            }
            // This is reached when projection fails or the station lies outside both end windows,
            // including anywhere within the line's station range.
            return NLConstants.MissingValue;
        }

        /// <summary>
        /// Returns elevation at design point stored in the drd file, if there is no valid elevation in drd file,
        /// calculates elevation and returns it.
        /// </summary>
        protected override double GetDesignOffsetElevation(NLLocation newLoc)
        {
            // Gives the missing-value sentinel for an invalid location or a missing check point
            // without calling into the elevation lookup.
            if (newLoc.IsValid() && null != m_checkPoint)
            {
                return GetElevationAtDesign(newLoc);
            }

            return NLConstants.MissingValue;
        }
    }
}
