/*
 * Sets up alignment stakeout when the feature becomes active, and chooses a path by the feature
 * that was active before. Coming from another line stakeout feature, it takes over that feature's
 * alignment and station. Coming from the start feature, it reruns setup and may reset the station.
 * After a cancelled feature, it rebuilds the target at the current station. Otherwise it builds an
 * alignment from the new stake object. Each path sets designStation, m_stakeoutPoint and the
 * target, and shared code then fills the elevation label, the map marker and the alignment
 * drawing. The two elevation methods give the missing marker for an invalid shot or when there is
 * no stakeout point.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;

using Brimeto.SCS900.Framework.Tasks;
using Brimeto.SCS900.ClientServices;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Data.Guidance;
using Brimeto.SCS900.Framework.Screen;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.SmartDraw;
using Brimeto.SCS900.Framework.Commands.MapCommands;

namespace Brimeto.SCS900.FeatureSet
{
    internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient
    {
        public override bool Activate(IFeature pPreviousMode)
        {
            // Without a previous feature, activation fails before any state is touched.
            if (pPreviousMode == null)
            {
                return false;
            }
            // Moving from point stakeout to line stakeout rebuilds the design station at zero
            // offset on the original alignment, keeping the same station. It then recomputes the
            // hinge and moves the stakeout point to the section location.
            if (pPreviousMode.FeatureID == FEATURE_TYPE.FT_SURVEYSTAKING_STAKEOUTPOINT && FeatureID == FEATURE_TYPE.FT_SURVEYSTAKING_STAKEOUTLINE)
            {
                NLLocation designLocation = PolyAlignment.GetOffsetLocToOriginal(designStation.Station, 0.0);
                designStation = new StationPoint(designLocation, designStation.Station);
                UpdateHingeLocation2();
                ((INLPointLocation)m_stakeoutPoint).Location = SectionLocation;
            }
            // From point or feature stakeout with no new stake object, the base activation alone
            // decides the result, and none of the line setup below runs.
            if (pPreviousMode.FeatureID == FEATURE_TYPE.FT_SURVEYSTAKING_STAKEOUTPOINT || pPreviousMode.FeatureID == FEATURE_TYPE.FT_SURVEYSTAKING_STAKEOUTFEATURE || pPreviousMode.FeatureID == FEATURE_TYPE.FT_CONSTRUCTIONSTAKING_STAKEOUTFEATURE)
            {
                if (GlobalData.NewStakeObject == null)
                {
                    return base.Activate(pPreviousMode);
                }
            }
            IStakeoutLineFeature pStakeoutLineFeature;
            double stationAlongAlignment;
            NLLocation offsetLocToOriginal;
            // The alignment is taken from the previous line feature. An alignment that is not an
            // SCS900PolyAlignment becomes null through the as-cast, and activation fails.
            if (pPreviousMode is IStakeoutLineFeature)
            {
                pStakeoutLineFeature = (pPreviousMode as IStakeoutLineFeature);
                PolyAlignment = (pStakeoutLineFeature.Alignment as SCS900PolyAlignment);
                if (PolyAlignment == null)
                {
                    return false;
                }
                // The stake station keeps the raw zero-offset location. designStation and the
                // stakeout point take the elevation chosen by ApplyLineElevation instead.
                NLLocation offsetLocToOriginal2 = PolyAlignment.GetOffsetLocToOriginal(pStakeoutLineFeature.Station, 0.0);
                StationPoint stakeStation = new StationPoint(offsetLocToOriginal2, pStakeoutLineFeature.Station);
                designStation = new StationPoint(ApplyLineElevation(offsetLocToOriginal2), pStakeoutLineFeature.Station);
                m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(designStation.Station, PolyAlignment, false));
                m_stakeoutPoint = pStakeoutLineFeature.UnadjustedStakeoutPoint;
                if (m_stakeoutPoint != null)
                {
                    ((INLPointLocation)m_stakeoutPoint).Location = ApplyLineElevation(offsetLocToOriginal2);
                    SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);
                }
                // The stake point workflow receives the stake station as its point before base
                // activation runs.
                IWorkflow iWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_STAKE_POINT);
                iWorkflow.Args.SetData(WorkflowArgs_StakePoint.Point, stakeStation);
                if (!base.Activate(pPreviousMode))
                {
                    return false;
                }
                UpdateTempObjects(null);
            }
            else if (pPreviousMode is StakeoutStartFeature)
            {
                // The current alignment is kept so a reference comparison after base activation
                // can tell whether setup replaced it.
                isConfigured = false;
                SCS900PolyAlignment previousAlignment = PolyAlignment;
                bool result = base.Activate(pPreviousMode);
                if (!result)
                {
                    // A failed base activation marks this feature as cancelled, so a later
                    // activation can see it through IsCancelled.
                    IsCancelled = true;
                    return false;
                }
                // The section location and pending elevation are cleared, so values from the
                // earlier session do not reach the new target.
                SectionLocation = null;
                PendingElevation = NLConstants.NL_MISSING_DOUBLE;
                // The station is re-derived from the selected station only in two cases:
                // fixed-interval mode with a different alignment object, or no design station yet.
                // In every other case the earlier station is kept.
                if ((StakeoutSettingArgs.LineIsFixedInterval.BoolValue && !ReferenceEquals(previousAlignment, PolyAlignment)) || designStation == null)
                {
                    stationAlongAlignment = StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue;
                    offsetLocToOriginal = PolyAlignment.GetOffsetLocToOriginal(stationAlongAlignment, 0.0);
                    designStation = new StationPoint(ApplyLineElevation(offsetLocToOriginal), stationAlongAlignment);
                    ((INLPointLocation)m_stakeoutPoint).Location = designStation.Point;
                    m_unadjustedStakeoutPoint = m_stakeoutPoint;
                    SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);
                    m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(designStation.Station, PolyAlignment, false));
                    // The task log records the horizontal offset, start station and interval in
                    // two-decimal format, and the vertical offset in plain US survey format.
                    IGCTaskSection iGCTaskSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Lbl_SelectStakeoutLine, LoggerFlags.DetailGuidance);
                    iGCTaskSection.AddText(SCS900Strings.Column_HorizOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY_TWO_DECIMAL).ToString(StakeoutSettingArgs.LineHOffset.DoubleValue, false, true));
                    iGCTaskSection.AddText(SCS900Strings.Lbl_VOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY).ToString(StakeoutSettingArgs.LineVOffset.DoubleValue, false, true));
                    iGCTaskSection.AddText(SCS900Strings.Lbl_StartStation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY_TWO_DECIMAL).ToString(StakeoutSettingArgs.LineStartStation.DoubleValue, false, true));
                    iGCTaskSection.AddText(SCS900Strings.Lbl_StationInterval, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY_TWO_DECIMAL).ToString(StakeoutSettingArgs.StationInterval.DoubleValue, false, true));
                    iGCTaskSection.Save();
                    UpdateTempObjects(null);
                }
            }
            else if (pPreviousMode.IsCancelled)
            {
                // After a cancelled feature, the target moves to the zero-offset point at the
                // current design station. The station point passed here is built with a null
                // location and that station.
                NLLocation offsetLocation = null;
                double offset;
                PolyAlignment.GetOffsetLoc(new StationPoint((NLLocation)null, designStation.Station), 0.0, out offsetLocation, out offset);
                ((INLPointLocation)m_stakeoutPoint).Location = offsetLocation;
                SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);
                if (!base.Activate(pPreviousMode))
                {
                    return false;
                }
                UpdateTempObjects(null);
            }
            else
            {
                // The new stake object is taken as a polyline through a direct cast, so an object
                // of another type throws InvalidCastException.
                alignmentPolyline = (IGCPolyline)GlobalData.NewStakeObject;
                if (!CreateAlignment())
                {
                    return false;
                }
                bool boolValue = StakeoutSettingArgs.LineIsFixedInterval.BoolValue;
                // In fixed-interval mode, except for the construction curve feature, the selected
                // station is set to the alignment's start station. The stake point workflow then
                // runs with the polyline and the alignment, and if it returns false activation
                // fails.
                if (boolValue && FeatureID != FEATURE_TYPE.FT_CONSTRUCTIONSTAKING_STAKEOUTCURVE)
                {
                    double dbValNew = StakeoutSettingArgs.LineStartStation.DoubleValue;
                    dbValNew = PolyAlignment.StartStationPoint.Station;
                    WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
                    workflowArgsQuickModifier.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, dbValNew);
                    IWorkflow iWorkflow2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_STAKE_POINT);
                    iWorkflow2.Args.SetData(WorkflowArgs_StakePoint.InitialStakeoutObject, alignmentPolyline);
                    iWorkflow2.Args.SetData(WorkflowArgs_StakePoint.InitialAlignment, PolyAlignment);
                    iWorkflow2.Args.SetData(XorStringDecoder.Decode("", 63530), UsesDesignLine);
                    if (!ExecuteWorkflow(iWorkflow2))
                    {
                        return false;
                    }
                }
                if (!base.Activate(pPreviousMode))
                {
                    return false;
                }
                // Points and section state are reset after base activation. In random mode
                // m_stakeoutPoint stays null, so the shared block below skips the elevation label
                // and the map marker.
                m_stakeoutPoint = null;
                m_unadjustedStakeoutPoint = null;
                SectionLocation = null;
                PendingElevation = NLConstants.NL_MISSING_DOUBLE;
                if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue)
                {
                    double dbValNew = StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue;
                    NLLocation offsetLocToOriginal3 = PolyAlignment.GetOffsetLocToOriginal(dbValNew, 0.0);
                    designStation = new StationPoint(ApplyLineElevation(offsetLocToOriginal3), dbValNew);
                    // In fixed-interval mode a new stake point is placed at the selected station,
                    // using the elevation from ApplyLineElevation, and it also serves as the
                    // unadjusted point.
                    m_stakeoutPoint = new StakePoint();
                    (m_stakeoutPoint as StakePoint).m_name = "";
                    ((INLPointLocation)m_stakeoutPoint).Location = designStation.Point;
                    m_unadjustedStakeoutPoint = m_stakeoutPoint;
                    SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);
                    m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(designStation.Station, PolyAlignment, false));
                    IGCTaskSection iGCTaskSection2 = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Lbl_SelectStakeoutLine, LoggerFlags.DetailGuidance);
                    iGCTaskSection2.AddText(SCS900Strings.Column_HorizOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY_TWO_DECIMAL).ToString(StakeoutSettingArgs.LineHOffset.DoubleValue, false, true));
                    iGCTaskSection2.AddText(SCS900Strings.Lbl_VOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY).ToString(StakeoutSettingArgs.LineVOffset.DoubleValue, false, true));
                    iGCTaskSection2.AddText(SCS900Strings.Lbl_StartStation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY_TWO_DECIMAL).ToString(StakeoutSettingArgs.LineStartStation.DoubleValue, false, true));
                    iGCTaskSection2.AddText(SCS900Strings.Lbl_StationInterval, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.US_SURVEY_TWO_DECIMAL).ToString(StakeoutSettingArgs.StationInterval.DoubleValue, false, true));
                    iGCTaskSection2.Save();
                    UpdateTempObjects(null);
                }
            }
            if (m_stakeoutPoint != null)
            {
                // The construction offset and line features show the missing marker for design
                // elevation 1. All other features show the stakeout point's z.
                if (FeatureID != FEATURE_TYPE.FT_CONSTRUCTIONSTAKING_STAKEOUTOFFSET && FeatureID != FEATURE_TYPE.FT_CONSTRUCTIONSTAKING_STAKEOUTLINE)
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(((INLPointLocation)m_stakeoutPoint).Location.z, false, false));
                }
                else
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
                }
                // The final stakeout point is drawn in light green, and the target is set again
                // from it so every path ends on the same location.
                AddSelectedPointToMap(m_stakeoutPoint, Color.LightGreen);
                SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);
            }
            // Random mode switches on no-detail mode. Fixed-interval mode leaves the flag as it
            // was, because this method never turns it off.
            if (!StakeoutSettingArgs.LineIsFixedInterval.BoolValue)
            {
                m_noDetailMode = true;
            }
            // The alignment is drawn on every path that reaches this point, which is every
            // successful path.
            SetAlignmentOnMap();
            return true;
        }
        protected override double GetElevationAtDesign(NLLocation newLoc)
        {
            if (newLoc.IsValid() && m_stakeoutPoint != null)
            {
                // Modes 1 and 2 read the grade from the design surface. Modes 0 and 3 use the
                // hinge elevation minus LineVOffset; for example, a hinge z of 105.20 with an
                // offset of 0.30 gives 104.90. Any other mode uses the stakeout point's z.
                if (StakeoutSettingArgs.StakeLineElevation.IntValue != 1 && StakeoutSettingArgs.StakeLineElevation.IntValue != 2)
                {
                    if (StakeoutSettingArgs.StakeLineElevation.IntValue == 0 || StakeoutSettingArgs.StakeLineElevation.IntValue == 3)
                    {
                        if (HingeLocation != null)
                        {
                            return HingeLocation.z - StakeoutSettingArgs.LineVOffset.DoubleValue;
                        }
                        // When no hinge location is set, the result is the missing marker rather
                        // than a stale elevation.
                        return NLConstants.NL_MISSING_DOUBLE;
                    }
                    return ((INLPointLocation)m_stakeoutPoint).Location.z;
                }
                else
                {
                    StationPoint stationPoint;
                    double offset;
                    double result = NLConstants.NL_MISSING_DOUBLE;
                    // Both surface modes project onto the original alignment here, whereas
                    // ApplyLineElevation projects mode 2 onto the current alignment. The lookup is
                    // made at the projected station point, not at the shot location.
                    PolyAlignment.GetGetStationOffsetToOriginal(newLoc, out stationPoint, out offset, true);
                    // Road surfaces use the road overload of the grade lookup. Other surfaces use
                    // the default offset type with zero offset. The result starts as the missing
                    // marker before either call.
                    if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsRoad())
                    {
                        SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(stationPoint.Point, ref result);
                    }
                    else
                    {
                        SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(stationPoint.Point, default(SurfaceOffsetType), 0.0, ref result);
                    }
                    return result;
                }
            }
            return NLConstants.NL_MISSING_DOUBLE;
        }
        protected override double GetDesignOffsetElevation(NLLocation newLoc)
        {
            // The design offset elevation is simply the stakeout point's z, with no surface
            // lookup. SetCutFillItems uses this value when there is no reference road.
            if (newLoc.IsValid() == false || m_stakeoutPoint == null)
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            return ((INLPointLocation)m_stakeoutPoint).Location.z;
        }
    }
}
