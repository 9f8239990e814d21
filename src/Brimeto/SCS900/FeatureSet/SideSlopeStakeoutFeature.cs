/*
 * Stakes a side slope out from a hinge along an alignment. For each new position,
 * UpdateStakeoutPoint has UpdateCornerAzimuth set the working bearing PendingElevation and
 * CurrentSlopeCorner. It then projects the position onto the line from HingeLocation along that
 * bearing to get LineIntersection, and picks a target: either the section location or a stake
 * position from stakeHelper. IsPointOnSlopeLine, wrapped by IsAtReferencePoint, then gates the
 * cut/fill readouts, the guide arrow and the plan and cross-section drawing. Outside slope corners
 * add orange rays, an entry message and a Yes/No prompt before advancing, and saved points carry a
 * hinge record.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Util;
using Brimeto.SCS900.Framework.Services;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Slope geometry and coordinate conversion come from stakeHelper, while this class keeps the
    /// per-position state (CurrentSlopeCorner, LineIntersection, PendingElevation). The drawing and
    /// readout overrides read that state after UpdateStakeoutPoint has run.
    /// </summary>
    class SideSlopeStakeoutFeature : AlignmentStakeoutFeature, IStakeoutLineSlope, IStakeoutSlope
    {
        #region Attributes

        /// <summary>
        /// Holds whatever PolyAlignment.IsSlopeCorner returned on the last UpdateCornerAzimuth
        /// call. DrawAlignmentSegment reads it, and while it is null no corner rays are drawn.
        /// </summary>
        protected SlopeCorner CurrentSlopeCorner;
        /// <summary>
        /// Foot of the perpendicular from the latest position onto the line from HingeLocation
        /// along PendingElevation. It is null or invalid until UpdateStakeoutPoint runs, and
        /// IsPointOnSlopeLine reports false in that state.
        /// </summary>
        protected NLLocation LineIntersection;
        /// <summary>
        /// Keeps only the first previous feature passed to Activate; later activations do not
        /// overwrite it.
        /// </summary>
        private IFeature m_previousMode;
        /// <summary>
        /// Sentinel for an unknown value, used to blank readouts and to mark a missing height.
        /// </summary>
        private const double MissingDbl = NLConstants.NL_MISSING_DOUBLE;

        #endregion

        #region Public

        #region Public Properties

        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.FEATURE_STAKELINESIDESLOPE; }
        }

        protected override jobPointSubType GetSubType()
        {
            return jobPointSubType.JOB_PT_SIDESLOPE;
        }

        protected override bool UsesDesignLine
        {
            get { return false; }
        }

        /// <summary>
        /// The NLLocation of staking point transform to crosssection view.
        /// </summary>
        public NLLocation PlanLocToXS(NLLocation gpsLoc)
        {
            NLLocation crossSectionLoc = stakeHelper.ConvertPlanCoordsToXS(gpsLoc);

            return crossSectionLoc;
        }

        public NLLocation XSLocToPlan(NLLocation xsLoc)
        {
            return stakeHelper.ConvertXSCoordsToPlan(xsLoc);
        }

        /// <summary>
        /// Bearing of the hinge line as held by stakeHelper; ApplyPointAttributes stores it with
        /// saved points.
        /// </summary>
        public double HingeAzimuth { get { return stakeHelper.Azimuth; } }

        /// <summary>
        /// Slope that applies at the current stake point's location. m_stakeoutPoint is cast
        /// directly, so read this only after UpdateStakeoutPoint has created the point.
        /// </summary>
        public IXSectionSlope Slope
        {
            get
            {
                return stakeHelper.GetSlope(((INLPointLocation)m_stakeoutPoint).Location);
            }
        }

        /// <summary>
        /// Never returns null: a missing station and an invalid station point both give an invalid
        /// location, so callers test IsValid rather than null.
        /// </summary>
        public NLLocation DesignStationLocation
        {
            get
            {
                if (designStation != null)
                {
                    if (designStation.Point.IsValid())
                    {
                        return designStation.Point;
                    }
                }

                return NLLocation.GetInvalidLoc();
            }
        }

        protected override bool UsesOffsetDesign
        {
            get { return true; }
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Starts snapped and in no-detail mode; FeatureStatusItemClicked restores no-detail mode
        /// after each status click.
        /// </summary>
        public SideSlopeStakeoutFeature()
        {
            isSnapped = true;
            m_noDetailMode = true;
        }

        #endregion

        #endregion

        #region Protected

        #region Protected Properties

        protected override NLSmartString GetStakeoutReportLogHeader()
        {
            return SCS900Strings.Log_StakeLineSideSlope;
        }

        protected override uint GetReportItems
        {
            get
            {
                // Adds one extra report bit to the base set through a bitwise OR, so every base
                // item stays selected.
                return base.GetReportItems | 128u;
            }
        }

        /// <summary>
        /// Slope value for the current stake point, taken from the same stakeHelper lookup as
        /// Slope; ApplyPointAttributes writes it into the saved hinge record.
        /// </summary>
        protected override double StakeoutSlope
        {
            get
            {
                return stakeHelper.GetSlope(((INLPointLocation)m_stakeoutPoint).Location).Slope;
            }
        }

        #endregion

        #region Protected Functions

        public NLLocation CalcCatchPoint(NLLocation newLoc, double dAngle)
        {
            NLLocation catchPoint = NLLocation.GetInvalidLoc();
            stakeHelper.GetCatchPoint(newLoc, dAngle, out catchPoint);

            return catchPoint;
        }

        /// <summary>
        /// Virtual so derived features can change how the stake position is found.
        /// UpdateStakeoutPoint calls it only when the position projects onto the slope line, and
        /// its result becomes both the stake point's location and the target.
        /// </summary>
        protected virtual NLLocation GetStakePosition(NLLocation newLoc)
        {
            NLLocation stakePos = NLLocation.GetInvalidLoc();
            stakeHelper.GetStakePosOnXS(newLoc, out stakePos);

            return stakePos;
        }

        protected override BaseStakeoutModel CreateStakeoutModel()
        {
            return new StakeoutSideSlopeDataModel(this, m_stakeoutPoint, true);
        }

        /// <summary>
        /// After base setup, sets DesignOffset to the horizontal distance between the stake point
        /// and the design station point, negated for a left-side slope; for example a distance of
        /// 3.2 on the left gives -3.2. The step is skipped when the model is of another type or
        /// there is no valid stake point.
        /// </summary>
        protected override void InitDataModel(BaseStakeoutModel dataModel, NLLocation shotLocation)
        {
            base.InitDataModel(dataModel, shotLocation);
            StakeoutSideSlopeDataModel model = dataModel as StakeoutSideSlopeDataModel;
            if (model != null && m_stakeoutPoint != null && ((INLPointLocation)m_stakeoutPoint).Location.IsValid())
            {
                double d = ((INLPointLocation)m_stakeoutPoint).Location.Inverse(designStation.Point);
                model.DesignOffset = Direction == SlopeDirectionType.Left ? -d : d;
            }
        }

        protected override bool SupportsNoDetailMode { get { return true; } }

        /// <summary>
        /// Returns false and sets IsCancelled when base activation fails, or when the user backs
        /// out of changing slopes after coming from the end-line feature. Coming back from precise
        /// centering, the side-slope save step or an uncancelled track-line step returns early,
        /// keeping the current slopes and skipping the corner message.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            // Only the first caller is remembered, so repeated activations still point back to the
            // feature that first led here.
            if (m_previousMode == null)
            {
                m_previousMode = pPreviousMode;
            }

            if (!base.Activate(pPreviousMode))
            {
                IsCancelled = true;
                return false;
            }

            if (pPreviousMode.FeatureID == FEATURE_TYPE.FEATURE_PRECISE_LINE_CENTERING)
            {
                return true;
            }

            if (pPreviousMode.FeatureID == FEATURE_TYPE.FEATURE_SAVE_STAKELINESIDESLOPESHOT)
            {
                return true;
            }

            if (pPreviousMode.FeatureID == FEATURE_TYPE.TRACK_LINE)
            {
                if (pPreviousMode.IsCancelled == false)
                {
                    return true;
                }
            }

            // The slope change and hinge update run only when the previous feature is not itself a
            // line-slope feature.
            if ((pPreviousMode is IStakeoutLineSlope) == false)
            {
                // if user choose to stakeout end line and change side slopes
                if (pPreviousMode.FeatureID == FEATURE_TYPE.FEATURE_END_LINE)
                {
                    if (ChangeSideSlopes(this, new EventArgs()) == false)
                    {
                        IsCancelled = true;
                        return false;
                    }

                    // Slopes are rebuilt after the user's change so stakeHelper works from the new
                    // values.
                    stakeHelper.ReInitSlopes();
                }

                if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue)
                {
                    UpdateHingeLocation2();
                }
            }

            // Reached for every source not returned above; it tells the user when the station is
            // an outside slope corner.
            GetNextStakePointIfPrevStationIsCorner(pPreviousMode);

            return true;
        }

        /// <summary>
        /// Sets PendingElevation from the current station's corner status. At an inside corner it
        /// is the bisector. At an outside corner it is the bearing from the station point to newLoc
        /// when that bearing falls between the two corner azimuths. Otherwise it is the bearing to
        /// the nearest point on a corner ray, with isOutside set to true and that point returned in
        /// corner. Off a corner PendingElevation keeps its earlier value, and stakeHelper slopes
        /// are reinitialised last on every call.
        /// </summary>
        protected void UpdateCornerAzimuth(NLLocation newLoc, out bool isOutside, out NLLocation corner)
        {
            isOutside = false;
            corner = null;
            bool bGetNextCorner = PolyAlignment.IsSlopeCorner(designStation, Direction, out CurrentSlopeCorner);

            if (bGetNextCorner)
            {
                if (CurrentSlopeCorner.IsSlopeOutsideCorner)
                {
                    designStation.Point.Inverse(newLoc, out PendingElevation);
                    // Normalised with Mod2PI before the arc test so the angle is compared in the
                    // same range as the corner azimuths.
                    PendingElevation = NLMath.Mod2PI(PendingElevation);

                    isOutside = IsAzimuthOutsideArc(PendingElevation, CurrentSlopeCorner.Azimuth1, CurrentSlopeCorner.Azimuth2);

                    if (isOutside)
                    {
                        // provide available option for corner stakeout
                        corner = FindSlopeIntersection(newLoc, designStation.Point, CurrentSlopeCorner.Azimuth1, CurrentSlopeCorner.Azimuth2);

                        // FindSlopeIntersection returns the station point itself when newLoc
                        // projects onto neither ray; in that case the bearing is turned by π to
                        // point away from newLoc.
                        if (designStation.Point.IsEqual(corner))
                        {
                            PendingElevation = NLMath.Mod2PI(PendingElevation + NLConstants.NL_PI);
                        }
                        else
                        {
                            designStation.Point.Inverse(corner, out PendingElevation);
                        }
                    }
                }
                else
                {
                    PendingElevation = CurrentSlopeCorner.BisectorAzimuth;
                }
            }

            // Runs on every call, corner or not.
            stakeHelper.ReInitSlopes();
        }

        protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
        {
            base.FeatureStatusItemClicked(sender, e);
            // Set after the base handler so the feature stays in no-detail mode whatever the base
            // did.
            m_noDetailMode = true;
        }

        protected override void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            base.GetStakeoutFeatureContextMenuItems(items, ref title);
            // Adds the slope-change entry, which GetMenuItem turns into a menu item wired to
            // OnChangeStakeoutMenuItem.
            items.Add(MenuItems.MI_CHANGESLOPES);
        }

        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return m_UIFactory.CreateStakeoutSideSlopeStatusItem(true);
        }

        protected override IGCMenuItem GetMenuItem(MenuItems item)
        {
            if (item == MenuItems.MI_CHANGESLOPES)
            {
                return m_UIFactory.CreateMenuItem(SCS900Strings.ChangeSlopes, SCS900StringsKeys.kyChangeSlopes, 6, new EventHandler(OnChangeStakeoutMenuItem));
            }

            return base.GetMenuItem(item);
        }

        /// <summary>
        /// The result of ChangeSideSlopes is ignored, so unlike in Activate, a declined change here
        /// leaves the feature running.
        /// </summary>
        private void OnChangeStakeoutMenuItem(object sender, EventArgs e)
        {
            ChangeSideSlopes(sender, e);
        }

        /// <summary>
        /// Set the map to point to where you stake next
        /// </summary>
        /// <param name="loc"></param>
        protected override void SetMapGuideArrow(NLLocation loc)
        {
            // Without fixed-interval stationing the base receives an invalid location instead of
            // loc.
            if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue == false)
            {
                base.SetMapGuideArrow(NLLocation.GetInvalidLoc());
            }
            else
            {
                base.SetMapGuideArrow(loc);
            }
        }

        /// <summary>
        /// The reference test for this feature is the slope-line check, so cut/fill, the guide
        /// arrow and the line drawing all follow IsPointOnSlopeLine.
        /// </summary>
        protected override bool IsAtReferencePoint(NLLocation newLoc)
        {
            bool isAngleLeft;
            return IsPointOnSlopeLine(newLoc, out isAngleLeft);
        }

        /// <summary>
        /// True when the bearing from the design station point to LineIntersection equals
        /// PendingElevation, meaning the projection lies along the working bearing rather than
        /// opposite it. LineIntersection is read from the last UpdateStakeoutPoint call, and the
        /// result is false before one exists. isAngleLeft is cleared on entry.
        /// </summary>
        protected virtual bool IsPointOnSlopeLine(NLLocation target, out bool isAngleLeft)
        {
            isAngleLeft = false;
            if (LineIntersection == null || LineIntersection.IsValid() == false)
            {
                return false;
            }

            double curAngle = 0.0;
            designStation.Point.Inverse(LineIntersection, out curAngle);

            return NLMath.IsSameAngle(curAngle, PendingElevation);
        }

        /// <summary>
        /// Per-position update: corner and bearing first, then LineIntersection, then the target
        /// and the Enter key. The stake point is a nameless temporary StakePoint created once, and
        /// its location is reset to invalid on each call, so a stale stake position never survives
        /// a move off the slope line.
        /// </summary>
        protected override void UpdateStakeoutPoint(NLLocation newLoc)
        {
            // An invalid position leaves all state, including LineIntersection and the target, as
            // it was.
            if (newLoc.IsValid() == false)
                return;

            bool isOutside;
            NLLocation corner;
            // Must run before the projection below, which uses the PendingElevation this call
            // sets.
            UpdateCornerAzimuth(newLoc, out isOutside, out corner);

            if (m_stakeoutPoint == null)
            {
                m_stakeoutPoint = new StakePoint();
                StakePoint point = m_stakeoutPoint as StakePoint;
                point.m_name = "";    // Since it's a temp point. we don't need to assign real name for it.
            }

            // update staking cross section line
            NLMath.LineXLine(HingeLocation, PendingElevation, newLoc, NLMath.Mod2PI(PendingElevation + NLConstants.NL_HALF_PI), out LineIntersection);

            ((INLPointLocation)m_stakeoutPoint).Location = NLLocation.GetInvalidLoc();
            // LineIntersection, computed just above from HingeLocation along PendingElevation and
            // a perpendicular through newLoc, feeds IsPointOnSlopeLine below.
            NLLocation targetLoc = NLLocation.GetInvalidLoc();

            bool isAngleLeft = false;
            // At an outside corner where the nearest ray point equals the section location, that
            // location is the target and no stake position is computed.
            if (isOutside && SectionLocation.IsEqual(corner))
            {
                targetLoc = SectionLocation;
            }
            else if (IsPointOnSlopeLine(newLoc, out isAngleLeft))
            {
                ((INLPointLocation)m_stakeoutPoint).Location = GetStakePosition(newLoc);
                targetLoc = ((INLPointLocation)m_stakeoutPoint).Location;
            }
            else
            {
                targetLoc = isAngleLeft ? LineIntersection : SectionLocation;
            }

            SetTargetLocation(targetLoc);

            // Enter stays hidden when there is no stake position or when it coincides in plan with
            // the section location.
            if (((INLPointLocation)m_stakeoutPoint).Location.IsValid() == false || ((INLPointLocation)m_stakeoutPoint).Location.IsEqual2d(SectionLocation))
            {
                HideEnterKey();
            }
            else
            {
                ShowEnterKey();
            }
        }

        /// <summary>
        /// Tests which side loc lies on of a line through SectionLocation, turned a right angle
        /// from DirectionalAzimuth, whose second point is 100 units out. Returns true when
        /// SectionLocation is null.
        /// </summary>
        public override bool LocationIsOnLeft(NLLocation loc)
        {
            if (SectionLocation != null)
            {
                return NLMath.GetSideOfLine(loc, SectionLocation, SectionLocation.Traverse2D(DirectionalAzimuth + NLConstants.NL_HALF_PI, 100)) == NLMath.SideType.SideLeft;
            }
            return true;
        }

        /// <summary>
        /// Empty override, so the base flash behaviour does not run.
        /// </summary>
        protected override void UpdateFlashBackgrounds()
        {
        }

        /// <summary>
        /// Fills the second-surface readouts on every call, then the first-surface readouts only at
        /// the reference point. Away from that point the first-surface readouts are blanked so
        /// values from an earlier position do not linger.
        /// </summary>
        protected override void SetCutFillItems(NLLocation newLoc)
        {
            double thickness = MissingDbl;
            double elevation = MissingDbl;
            double cutfill = MissingDbl;

            SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref elevation);
            // Cut/fill is taken against the second-surface grade; elevation stays MissingDbl if no
            // grade is written into it.
            cutfill = NLMath.ComputeCutFill(elevation, newLoc.z);

            // Thickness comes from the loaded second surface first, then from a loaded TTM design
            // surface, each with its own offset-type setting, and otherwise stays missing.
            if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
            {
                SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref thickness);
            }
            else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
            {
                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref thickness);
            }

            m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(elevation, false, false));

            m_cutFill2Ctrl.CutFillValueWithParam(cutfill, 2);

            m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(thickness, false, false));

            if (newLoc != null && newLoc.IsValid() && IsAtReferencePoint(newLoc))
            {
                // Only at the reference point does the base fill the first-surface items.
                base.SetCutFillItems(newLoc);
                return;
            }

            //this not actually design Elevation1 value. this is for prevent old value to show again. 
            m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);

            // Both first-set cut/fill controls are set to missing alongside the blanked elevation
            // label.
            m_cutFill1Ctrl.CutFillValueWithParam(MissingDbl, 1);
            m_designDeltaCtrl.CutFillValueWithParam(MissingDbl, 3);
        }

        protected override double GetElevationAtDesign(NLLocation newLoc)
        {
            return GetDesignOffsetElevation(newLoc);
        }

        /// <summary>
        /// Both design-elevation change overrides are empty, so base handling of those changes does
        /// not run here.
        /// </summary>
        protected override void OnDesignElevationChange()
        {
        }

        protected override void OnDesignElevationChange(double dOffset)
        {
        }

        /// <summary>
        /// Draw the guide dir line in the plan screen showing the user where they are and where
        /// the stakeout target is.
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="stakingPoint"></param>
        protected override void DrawGuideArrow(NLLocation loc, IGCPoint stakingPoint)
        {
            // Nothing is drawn without a valid target.
            if (m_StakeTargetLocation == null || m_StakeTargetLocation.IsValid() == false)
                return;

            // The user's height is reused for the target marker, so the marker sits level with the
            // user; with no valid position the height is MissingDbl.
            double dLocZ = NLLocation.IsNullOrInvalid(loc) ? MissingDbl : loc.z;

            // In the cross-section view the arrow is shown only when the height is known and the
            // position is on the slope line.
            if (IsInXSView && (NLConstants.IsMissingValue(dLocZ) || !IsAtReferencePoint(loc)))
            {
                return;
            }

            AddSelectedPointToMap(new NLLocation(m_StakeTargetLocation.x, m_StakeTargetLocation.y, dLocZ), System.Drawing.Color.LightGreen);

            if (!NLLocation.IsNullOrInvalid(loc))
            {
                // Draws two green temporary lines: one from the user to the target raised to the
                // user's height, and one from the target up to that raised point.
                UpdateTempLine(loc, new NLLocation(m_StakeTargetLocation.x, m_StakeTargetLocation.y, dLocZ), NLConstants.NL_GREENCOLOR, true);
                UpdateTempLine(m_StakeTargetLocation, new NLLocation(m_StakeTargetLocation.x, m_StakeTargetLocation.y, dLocZ), NLConstants.NL_GREENCOLOR, false);
            }
        }

        #region Plan View

        /// <summary>
        /// Outside corners add two orange rays from the corner point along the small and large
        /// azimuths. The grey stakeout line is skipped only at an outside corner with no valid
        /// stake position, and the coloured slope line needs a valid stake position. The plan map's
        /// temporary objects are redrawn at the end.
        /// </summary>
        protected override void DrawAlignmentSegment(NLLocation location)
        {
            base.DrawAlignmentSegment(location);

            bool noStakeoutPoint = false;

            if (CurrentSlopeCorner != null && CurrentSlopeCorner.IsSlopeOutsideCorner)
            {
                MapInfiniteLine lineS = new MapInfiniteLine();
                lineS.Azimuth = CurrentSlopeCorner.SmallAzimuth;
                lineS.StartLocation = CurrentSlopeCorner.CornerPt.Point;
                lineS.SelectFlag = true;
                lineS.Color = System.Drawing.Color.Orange;
                _currentMapFrame.Map.GetTemporaryDB().AddTempObject(lineS);

                MapInfiniteLine lineL = new MapInfiniteLine();
                lineL.Azimuth = CurrentSlopeCorner.LargeAzimuth;
                lineL.StartLocation = CurrentSlopeCorner.CornerPt.Point;
                lineL.SelectFlag = true;
                lineL.Color = System.Drawing.Color.Orange;
                _currentMapFrame.Map.GetTemporaryDB().AddTempObject(lineL);

                // Only set inside the outside-corner branch, so away from corners the stakeout
                // line is always drawn.
                noStakeoutPoint = m_stakeoutPoint == null || ((INLPointLocation)m_stakeoutPoint).Location.IsValid() == false;
            }

            if (!noStakeoutPoint)
            {
                DrawStakeoutLine();
            }

            if (m_stakeoutPoint != null && ((INLPointLocation)m_stakeoutPoint).Location.IsValid())
            {
                DrawPlanSelectedSlopeObject(location);
            }

            ((IGCMap)MapManager.GetPlanMap()).RedrawTemporaryObjects(new System.Drawing.Rectangle(), true);
        }

        /// <summary>
        /// Grey infinite line along Azimuth, anchored at the hinge until a stake position exists
        /// and at that position afterwards.
        /// </summary>
        protected void DrawStakeoutLine()
        {
            MapInfiniteLine lineL = new MapInfiniteLine();
            lineL.Azimuth = Azimuth;

            // If there is no point that has been staked out yet then
            // we staked out the beginning of the trajectory line
            // however if there is a last point then we update the trajectory line
            // to start from this last point
            if (m_stakeoutPoint == null || ((INLPointLocation)m_stakeoutPoint).Location.IsValid() == false)
            {
                lineL.StartLocation = HingeLocation;
            }
            else
            {
                lineL.StartLocation = ((INLPointLocation)m_stakeoutPoint).Location;
            }

            lineL.SelectFlag = true;
            lineL.Color = System.Drawing.Color.LightGray;

            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(lineL);
        }

        /// <summary>
        /// Colours the hinge line by cut or fill only when loc is on the side the slope faces;
        /// otherwise it stays light grey. With both slopes on, a position above the hinge is red
        /// and one at or below it is blue; for example z 102.4 against a hinge at 101.0 gives red.
        /// With only one slope on, that slope's colour is used regardless of height.
        /// </summary>
        protected virtual void DrawPlanSelectedSlopeObject(NLLocation loc)
        {
            if (loc == null)
            {
                return;
            }

            MapInfiniteLine cutSlopeLine = new MapInfiniteLine();
            cutSlopeLine.StartLocation = HingeLocation;
            cutSlopeLine.Azimuth = Azimuth;
            cutSlopeLine.SelectFlag = true;
            cutSlopeLine.Color = System.Drawing.Color.LightGray;

            // decide whether Left or Right
            bool isSameSide;
            if (LocationIsOnLeft(loc))
            {
                isSameSide = Direction == SlopeDirectionType.Left;
            }
            else
            {
                isSameSide = Direction == SlopeDirectionType.Right;
            }

            if (isSameSide)
            {
                if (LineSideSlopeArgs.UseCutSlope.BoolValue && LineSideSlopeArgs.UseFillSlope.BoolValue)
                {
                    cutSlopeLine.Color = (loc.z > HingeLocation.z) ? Color.Red : Color.Blue;
                }
                else if (LineSideSlopeArgs.UseCutSlope.BoolValue || LineSideSlopeArgs.UseFillSlope.BoolValue)
                {
                    cutSlopeLine.Color = LineSideSlopeArgs.UseCutSlope.BoolValue ? Color.Red : Color.Blue;
                }
            }

            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(cutSlopeLine);
        }

        /// <summary>
        /// Snaps the selected line to SectionLocation when the position is on the slope line or
        /// within 4.0 units of LineIntersection, so small drift near the line still shows the
        /// section. An invalid lineLocation draws nothing.
        /// </summary>
        protected override void AddSelectedLineObjects(NLLocation location, NLLocation lineLocation)
        {
            if (lineLocation.IsValid() == false)
            {
                return;
            }

            if (IsAtReferencePoint(location) ||
                (LineIntersection != null && CurrentStationPoint != null && LineIntersection.Inverse(location) <= 4.0))
            {
                base.AddSelectedLineObjects(location, SectionLocation);
            }
            else
            {
                base.AddSelectedLineObjects(location, lineLocation);
            }
        }

        #endregion

        #region X-Section View

        /// <summary>
        /// The base resolves first, but its stakeLocation is always replaced at the end by the
        /// stake point's location or an invalid location. On or near the slope line, cut (red) and
        /// fill (blue) rays and a black marker are drawn on the cross-section map from horizontal
        /// zero at lineLocation's height.
        /// </summary>
        protected override void ResolveStakeoutLocation(NLLocation location, NLLocation lineLocation, out NLLocation stakeLocation)
        {
            base.ResolveStakeoutLocation(location, lineLocation, out stakeLocation);

            if (lineLocation.IsValid())
            {
                NLLocation startPoint = null;

                if (IsAtReferencePoint(location))
                {
                    startPoint = new NLLocation(0.0, lineLocation.z);
                }
                else if (LineIntersection != null && CurrentStationPoint != null && LineIntersection.Inverse(location) <= 4.0)
                {
                    // Near the line but not on it, the view caption also changes to the
                    // selected-section label.
                    startPoint = new NLLocation(0.0, lineLocation.z);
                    ((IGCMapBaseForm)m_mainForm).SetViewText(SCS900Strings.Lbl_Selected_X_Section);
                }

                if (startPoint != null)
                {
                    // Draw the cut slope line
                    #region Cut

                    if (LineSideSlopeArgs.UseCutSlope.BoolValue)
                    {
                        MapInfiniteLine line = new MapInfiniteLine();
                        line.Color = System.Drawing.Color.Red;
                        line.StartLocation = startPoint;
                        // stakeHelper supplies the cut and fill rays as azimuths on the
                        // cross-section map.
                        line.Azimuth = stakeHelper.CutSlopeAzimuth;
                        line.SelectFlag = true;

                        ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(line);
                    }

                    #endregion

                    // Draw the fill slope line
                    #region Fill

                    if (LineSideSlopeArgs.UseFillSlope.BoolValue)
                    {
                        MapInfiniteLine line = new MapInfiniteLine();
                        line.Color = System.Drawing.Color.Blue;
                        line.StartLocation = startPoint;
                        line.Azimuth = stakeHelper.FillSlopeAzimuth;
                        line.SelectFlag = true;

                        ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(line);
                    }

                    #endregion

                    // Add  the last shot marker
                    #region Last Shot Marker
                    MapPoint point = new MapPoint();
                    point.Location = startPoint;
                    point.Color = System.Drawing.Color.Black;
                    point.PointWidth = 2;
                    point.AlwaysDrawFlag = true;
                    point.SelectFlag = true;
                    ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(point);
                    #endregion
                }
            }

            if (m_stakeoutPoint != null && ((INLPointLocation)m_stakeoutPoint).Location.IsValid())
            {
                stakeLocation = ((INLPointLocation)m_stakeoutPoint).Location;
            }
            else
            {
                stakeLocation = NLLocation.GetInvalidLoc();
            }
        }

        #endregion

        /// <summary>
        /// Uses the hinge and DirectionalAzimuth as the reference line for the signed offset.
        /// </summary>
        protected override double ComputeAheadOrBack(NLLocation newLoc, NLLocation locTangentOnXSection)
        {
            return ComputeAheadOrBack(HingeLocation, DirectionalAzimuth, Direction == SlopeDirectionType.Left, newLoc, locTangentOnXSection);
        }

        /// <summary>
        /// Signed distance from gpsLoc to its point on the cross-section: positive right of the
        /// line from stationLoc along dCrossSectionAngle, negative left of it, and zero on it. For
        /// example, 2.5 units on the left gives -2.5. Returns NL_MISSING_DOUBLE if either location
        /// is invalid.
        /// </summary>
        protected override double ComputeAheadOrBack(NLLocation stationLoc, double dCrossSectionAngle, bool bIsLeftSideXSection, NLLocation gpsLoc, NLLocation gpsLocOnXSection)
        {
            if (gpsLoc.IsValid() == false || gpsLocOnXSection.IsValid() == false)
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }

            double proposedBackOffset = gpsLoc.Inverse(gpsLocOnXSection);
            NLLocation endPoint = stationLoc.Traverse2D(dCrossSectionAngle, 100);
            NLMath.SideType side;

            side = NLMath.SideOfLine(gpsLoc, stationLoc, endPoint);

            if (side == NLMath.SideType.SideRight)
            {
                return proposedBackOffset;
            }

            if (side == NLMath.SideType.SideLeft)
            {
                return -proposedBackOffset;
            }

            return 0.0;
        }

        /// <summary>
        /// The sweep direction is chosen from the raw difference: anything under π, including any
        /// negative difference, is clockwise, and anything else is counterclockwise. For example,
        /// 0.5 and 2.0 differ by 1.5 and use clockwise, while 1.0 and 5.0 differ by 4.0 and use
        /// counterclockwise.
        /// </summary>
        protected bool IsAzimuthOutsideArc(double newAngle, double azimuth1, double azimuth2)
        {
            return !NLMath.IsAngleBetween(newAngle, azimuth1, azimuth2, azimuth2 - azimuth1 < NLConstants.NL_PI ? ArcDirection.Clockwise : ArcDirection.Counterclockwise);
        }

        /// <summary>
        /// Projects loc onto the line through stationLoc along each azimuth and keeps a projection
        /// only if it lies in that azimuth's direction from the station rather than behind it. With
        /// both projections valid, the one nearer loc wins, with ties going to azimuth2. With
        /// neither valid, stationLoc itself is returned, which UpdateCornerAzimuth treats as no
        /// hit.
        /// </summary>
        protected NLLocation FindSlopeIntersection(NLLocation loc, NLLocation stationLoc, double azimuth1, double azimuth2)
        {
            NLLocation endPoint;
            double angle1;
            double angle2;

            NLLocation closestAzimuth1EndPoint;
            NLMath.LineXLine(stationLoc, azimuth1, loc, NLMath.Mod2PI(azimuth1 + NLConstants.NL_HALF_PI), out closestAzimuth1EndPoint);
            stationLoc.Inverse(closestAzimuth1EndPoint, out angle1);
            bool onAzimuth1 = NLMath.IsSameAngle(angle1, azimuth1);
            double dist1AtoENeg = loc.Inverse(closestAzimuth1EndPoint);

            NLLocation closestAzimuth2EndPoint;
            NLMath.LineXLine(stationLoc, azimuth2, loc, NLMath.Mod2PI(azimuth2 + NLConstants.NL_HALF_PI), out closestAzimuth2EndPoint);
            stationLoc.Inverse(closestAzimuth2EndPoint, out angle2);
            bool onAzimuth2 = NLMath.IsSameAngle(angle2, azimuth2);
            double dist2AtoENeg = loc.Inverse(closestAzimuth2EndPoint);

            if (onAzimuth1 && onAzimuth2)
            {
                if (dist1AtoENeg < dist2AtoENeg)
                {
                    endPoint = closestAzimuth1EndPoint;
                }
                else
                {
                    endPoint = closestAzimuth2EndPoint;
                }
            }
            else if (onAzimuth1)
            {
                endPoint = closestAzimuth1EndPoint;
            }
            else if (onAzimuth2)
            {
                endPoint = closestAzimuth2EndPoint;
            }
            else
            {
                endPoint = stationLoc;
            }

            return endPoint;
        }

        protected override bool ApplyStakeoutSettings()
        {
            if (base.ApplyStakeoutSettings() == false)
            {
                return false;
            }

            // Passing null bypasses the previous-feature filter, so the corner message is
            // re-checked after every successful settings change.
            GetNextStakePointIfPrevStationIsCorner(null);
            return true;
        }

        /// <summary>
        /// At an outside corner, answering No to the prompt keeps the current station; otherwise
        /// the base advances.
        /// </summary>
        protected override void GetNextStakePoint()
        {
            SlopeCorner corner;
            if (PolyAlignment.IsSlopeCorner(designStation, Direction, out corner) &&
                corner.IsSlopeOutsideCorner &&
                QueryNextCornerPoint())
            {
                return;
            }

            base.GetNextStakePoint();
        }

        /// <summary>
        /// True means stay on the corner, and it is returned only for a No answer.
        /// </summary>
        protected virtual bool QueryNextCornerPoint()
        {
            if (UIFactory.ShowMessageBox(SCS900Strings.Info_QueryStakeNextCornerPt, MessageBoxType.YesNo)
                    == MessageBoxResultType.No)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the corner message unless the previous feature was a line side-offset or
        /// side-slope stakeout, or there is no design station. Null means there is no previous
        /// feature to filter on.
        /// </summary>
        private void GetNextStakePointIfPrevStationIsCorner(IFeature previousFeature)
        {
            if (previousFeature != null)
            {
                if (previousFeature.FeatureID == FEATURE_TYPE.FEATURE_STAKELINESIDEOFFSET ||
                    previousFeature.FeatureID == FEATURE_TYPE.FEATURE_STAKELINESIDESLOPE)
                {
                    return;
                }
            }

            if (designStation == null)
            {
                return;
            }

            SlopeCorner corner;
            if (PolyAlignment.IsSlopeCorner(designStation, Direction, out corner))
            {
                if (corner.IsSlopeOutsideCorner)
                {
                    UIFactory.ShowInfoMessage(SCS900Strings.Info_EnteringCornerStakeout);
                }
            }
        }

        /// <summary>
        /// When the base allows skipping the save, the corner check runs again before true is
        /// returned; otherwise false is returned with no message.
        /// </summary>
        protected override bool IgnoredSaveStakeoutPoint()
        {
            bool canSkipStakeoutCorrectionComment = base.IgnoredSaveStakeoutPoint();
            if (canSkipStakeoutCorrectionComment == false)
            {
                return false;
            }

            GetNextStakePointIfPrevStationIsCorner(null);
            return true;
        }

        /// <summary>
        /// Records the hinge for saved points: y goes to the north field and x to the east field,
        /// along with elevation, HingeAzimuth, the left flag and StakeoutSlope. Nothing is added
        /// when there is no hinge location.
        /// </summary>
        protected override void ApplyPointAttributes(IShapeAttributeMap shapePrtAttrMap, IGCPoint linePt)
        {
            if (HingeLocation != null)
            {
                JOB_STAKEOUT_HINGEPT myotstakeout = new JOB_STAKEOUT_HINGEPT();

                myotstakeout.dHingePtN = HingeLocation.y;
                myotstakeout.dHingePtE = HingeLocation.x;
                myotstakeout.dHingePtElv = HingeLocation.z;
                myotstakeout.dAzimuth = HingeAzimuth;
                myotstakeout.bLeft = Direction == SlopeDirectionType.Left;
                myotstakeout.dSlope = StakeoutSlope;

                shapePrtAttrMap[PointAttributes.HingePoint] = myotstakeout;
            }
        }

        #endregion

        #endregion
    }
}
