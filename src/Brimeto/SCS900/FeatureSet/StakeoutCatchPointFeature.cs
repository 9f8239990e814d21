/*
 * Stakes out catch points of a side slope along a line by overriding hooks of the side-slope
 * stakeout base. The stake position comes from CalcCatchPoint. A shot counts as on the slope line
 * only if it lies within 4.0 of the line intersection. The display shows cut/fill against a first
 * and a second design surface. StakePoint writes design and measured station/offset into
 * PointDataModel, which ComputeStationOffset later reads. With catch method 0 it defers to base
 * staking; otherwise it loads a catch-setting workflow's args and stacks the one- or two-interval
 * mode. Activate resumes with the next stake point when returning from either interval mode after
 * a success.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.Global;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.PromptPoints;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Data.RTF;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The class for staking out the catch points of a side slope along a line.
    /// </summary>
    internal class StakeoutCatchPointFeature : SideSlopeStakeoutFeature, IStakeoutSlope, IStakeoutCatchPointFeature, IStakeoutPointLine
    {
        #region fields
        /// <summary>
        /// Shared sentinel for "no value". Every display value in SetCutFillItems starts at this,
        /// so anything not computed shows as missing.
        /// </summary>
        private const double UNDEFINED_VALUE = NLConstants.MissingValue;
        /// <summary>
        /// Model holding the station/offset data for the current shot. It is created in Activate
        /// and replaced in StakePoint by the model passed in; CanStakePoint and
        /// ComputeStationOffset read it.
        /// </summary>
        protected StakeoutCatchPointModel PointDataModel;
        #endregion

        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.STAKEOUT_CATCH; }
        }

        #region constructors

        public StakeoutCatchPointFeature()
        {
            isSnapped = false;
        }

        #endregion

        protected override jobPointSubType GetSubType()
        {
            return jobPointSubType.jobPoint_Catch;
        }

        protected override bool UsesOffsetDesign
        {
            get { return true; }
        }

        protected override NLSmartString GetStakeoutReportLogHeader()
        {
            return SCS900Strings.Log_StakeLineCatchPoint;
        }

        protected override uint GetReportItems
        {
            // ORs one more report-item bit onto the base set, so every flag the base enables stays
            // enabled.
            get { return base.GetReportItems | 1024u; }
        }

        protected override void SetMapGuideArrow(NLLocation loc)
        {
            // Saves the user's fixed-interval setting, forces it on for the base arrow
            // computation, then restores the saved value so the change is not left behind.
            bool isFixedInterval = StakeoutSettingArgs.LineIsFixedInterval.BoolValue;
            SetFixedIntervalSetting(true);
            base.SetMapGuideArrow(loc);
            SetFixedIntervalSetting(isFixedInterval);
        }

        /// <summary>
        /// Computes the catch point for the shot.
        /// </summary>
        /// <param name="rawLocation"></param>
        /// <returns></returns>
        override protected NLLocation GetStakePosition(NLLocation rawLocation)
        {
            return CalcCatchPoint(rawLocation, 0);
        }

        /// <param name="rawLocation"></param>
        /// <param name="completeSearch"></param>
        /// <returns></returns>
        protected override bool IsPointOnSlopeLine(NLLocation rawLocation, out bool completeSearch)
        {
            // The base test runs first; if it rejects the shot, its completeSearch value is passed
            // through unchanged.
            if (!base.IsPointOnSlopeLine(rawLocation, out completeSearch))
            {
                return false;
            }

            // The shot is accepted only when Inverse from the line intersection is at most 4.0.
            // For example, 3.5 returns true, while 4.2 sets completeSearch to true and returns
            // false.
            double offset = LineIntersection.Inverse(rawLocation);
            if (offset <= 4.0)
            {
                return true;
            }

            // Overrides whatever the base wrote to completeSearch, since a shot beyond the 4.0
            // limit ends the search.
            completeSearch = true;
            return false;
        }

        /// <summary>
        /// Called when the stakeout mode is activated. This is our chance to perform initialization.
        /// </summary>
        /// <param name="pPreviousMode"></param>
        /// <returns></returns>
        override public bool Activate(IFeature pPreviousMode)
        {
            if (!base.Activate(pPreviousMode))
                return false;

            //Init the DataModel holding survey data and results
            PointDataModel = new StakeoutCatchPointModel(this, this.m_stakeoutPoint, true);

            // Coming back from either interval mode with the success flag set means a catch point
            // was just handled there, so the feature moves straight on to the next stake point.
            if ((pPreviousMode.FeatureID == FEATURE_TYPE.STAKEOUT_CATCH_TWOINTERVAL ||
                 pPreviousMode.FeatureID == FEATURE_TYPE.STAKEOUT_CATCH_ONEINTERVAL) &&
                StakeoutCatchPointSettingWorkflowArgs.StakeCPFeatureSuccess.BoolValue)
            {
                GetNextStakePoint();
            }
            return true;
        }

        protected override BaseStakeoutModel CreateStakeoutModel()
        {
            // Builds the same model type and arguments as Activate, so StakePoint's cast to
            // StakeoutCatchPointModel succeeds for models made here.
            return new StakeoutCatchPointModel(this, this.m_stakeoutPoint, true);
        }

        protected override void InitDataModel(BaseStakeoutModel dataModel, NLLocation shotLocation)
        {
            base.InitDataModel(dataModel, shotLocation);
        }

        /// <summary>
        /// Stake point analyzer
        /// </summary>
        public IStakeoutCatchPointModel CatchPointModel
        {
            get { return PointDataModel; }
        }

        /// <summary>
        /// This returns the last horizontal angle that the new shot (when exciting this feature) moves away from the last computed nearest point on alignment
        /// </summary>
        /// <returns></returns>
        public double LastDirectionAngle
        {
            // Returns the base field m_dMoveAngle without recomputing it.
            get { return m_dMoveAngle; }
        }

        protected override void GetSettingsContextMenuItems(List<MenuItems> items)
        {
            base.GetSettingsContextMenuItems(items);
            items.Add(MenuItems.MI_STAKEOUT_CATCHPOINT_SETTINGS);
        }

        /// <summary>
        /// Projects the location onto the cross section through stakeHelper and returns only the z
        /// of the projected position as the design elevation.
        /// </summary>
        protected override double GetElevationAtDesign(NLLocation newLoc)
        {
            NLLocation nlResPos;

            stakeHelper.GetStakePosOnXS(newLoc, out nlResPos);

            return nlResPos.z;
        }

        protected override IGCMenuItem GetMenuItem(MenuItems item)
        {
            switch (item)
            {
                case MenuItems.MI_STAKEOUT_CATCHPOINT_SETTINGS:
                    // Hooks the catch-point settings entry, which GetSettingsContextMenuItems
                    // adds, to OnCatchPointMenuSelected; any other item falls through to the base.
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_CatchPointMarking, "",
                                                      9,
                                                      this.OnCatchPointMenuSelected);
            }
            return base.GetMenuItem(item);
        }

        protected void OnCatchPointMenuSelected(Object sender, EventArgs e)
        {
            // Opens the catch-point setting workflow with its UI shown, so the user can edit the
            // marking settings directly.
            IWorkflow wkflW = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_CATCH_SETTING);
            wkflW.Args.HideUI = false;
            ExecuteWorkflow(wkflW);
        }

        /// <summary>
        /// Determine the Cut/Fill of a design point under the crosshair 
        /// </summary>
        /// <param name="newLoc"></param>
        protected override void SetCutFillItems(NLLocation newLoc)
        {
            // All values start as missing, so with no job open every control below shows a missing
            // value instead of a stale number.
            double dCut1 = UNDEFINED_VALUE;
            double dFill2 = UNDEFINED_VALUE;
            double dDeltaCut = UNDEFINED_VALUE;
            double dDesignElevation1 = UNDEFINED_VALUE;
            double dDesignElevation2 = UNDEFINED_VALUE;
            double dThickness = UNDEFINED_VALUE;

            if (HasJobOpen())
            {
                dDesignElevation1 = GetElevationAtDesign(newLoc);
                // Reads the second design surface's grade at the location, using the
                // second-surface offset type and offset from the measurement settings, into
                // dDesignElevation2.
                SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref dDesignElevation2);
                dFill2 = NLMath.ComputeCutFill(dDesignElevation2, newLoc.z);
                dCut1 = NLMath.ComputeCutFill(dDesignElevation1, newLoc.z);

                // Thickness prefers the second design surface when it is loaded. Otherwise it
                // falls back to the primary surface, but only when that surface is loaded and is a
                // TTM. If neither applies, thickness stays missing.
                if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
                {
                    SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref dThickness);
                }
                else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() &&
                    SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
                {
                    SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref dThickness);
                }
            }

            m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(dDesignElevation1, false, false));
            m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(dThickness, false, false));
            m_cutFill1Ctrl.CutFillValueWithParam(dCut1, 1);
            m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(dDesignElevation2, false, false));
            m_cutFill2Ctrl.CutFillValueWithParam(dFill2, 2);

            // The delta is computed only when both the measured z and the second design elevation
            // exist. For example, z 102.5 against a design elevation of 100.0 gives 2.5; if either
            // is missing, it stays missing.
            if (!NLConstants.IsMissingValue(newLoc.z))
            {
                if (!NLConstants.IsMissingValue(dDesignElevation2))
                {
                    dDeltaCut = newLoc.z - dDesignElevation2;
                }
            }

            m_designDeltaCtrl.CutFillValueWithParam(dDeltaCut, 3);
        }

        /// <summary>
        /// Draws the guide towards the stake point. In the cross section view with a vertical offset to the nail,
        /// marks the stake point and draws the lines to it.
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="stakingPoint"></param>
        protected override void DrawGuideArrow(NLLocation loc, IGCPoint stakingPoint)
        {
            // Picks the nail offset by method: the single-interval setting for SingleInterval, the
            // dual setting for any other method except BothInterval, and no offset for
            // BothInterval.
            double vOffsetToNail = UNDEFINED_VALUE;
            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.BothInterval)
            {
                if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.SingleInterval)
                    vOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue;
                else
                    vOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
            }

            //outside the cross section view or without a nail offset, always uses the std arrow
            if (!IsInXSView ||
                vOffsetToNail == UNDEFINED_VALUE ||
                vOffsetToNail == 0)
            {
                base.DrawGuideArrow(loc, stakingPoint);
                return;
            }

            // In the cross-section view with a nail offset, marks the stake point's x/y at the
            // current height. It draws a green line from the current position to that mark and a
            // gray line from the stake point up or down to it, so the vertical and horizontal
            // parts show separately.
            AddSelectedPointToMap(new NLLocation(stakingPoint.Location.x, stakingPoint.Location.y, loc.z), System.Drawing.Color.LightGreen);
            UpdateTempLine(loc, new NLLocation(stakingPoint.Location.x, stakingPoint.Location.y, loc.z), NLConstants.NL_GREENCOLOR, true);
            UpdateTempLine(stakingPoint.Location, new NLLocation(stakingPoint.Location.x, stakingPoint.Location.y, loc.z), System.Drawing.Color.LightGray, false);
        }

        /// <summary>
        /// Draws the slope line from the hinge to the stake point on the plan view, colored by cut or fill.
        /// </summary>
        /// <param name="loc"></param>
        protected override void DrawPlanSelectedSlopeObject(NLLocation loc)
        {
            // The hinge-to-stake-point line defaults to gray. It stays gray when loc is null, when
            // the shot is on the other side of the line, when its height equals the hinge height,
            // or when the matching slope type is disabled.
            MapLine slopeLine = new MapLine();

            slopeLine.Location1 = HingeLocation;
            slopeLine.Location2 = m_stakeoutPoint.Location;
            slopeLine.SelectFlag = true;
            slopeLine.Color = System.Drawing.Color.LightGray;

            if (loc != null)
            {
                // The shot is on the slope side when its left/right position matches the slope
                // direction: left with a left slope, or right with a right slope.
                bool isOnSlopeSide = LocationIsOnLeft(loc)
                    ? Direction == SlopeDirectionType.daACC_SLOPETYPE_LEFT
                    : Direction == SlopeDirectionType.daACC_SLOPETYPE_RIGHT;

                if (isOnSlopeSide)
                {
                    // Above the hinge means cut, drawn red only if cut slopes are enabled. Below
                    // the hinge means fill, drawn blue only if fill slopes are enabled.
                    if (loc.z > HingeLocation.z)
                    {
                        if (LineSideSlopeArgs.UseCutSlope.BoolValue)
                        {
                            slopeLine.Color = System.Drawing.Color.Red;
                        }
                    }
                    else if (loc.z < HingeLocation.z && LineSideSlopeArgs.UseFillSlope.BoolValue)
                    {
                        slopeLine.Color = System.Drawing.Color.Blue;
                    }
                }
            }

            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(slopeLine);
        }

        public bool CanStakePoint(NLLocation newLocation)
        {
            // Staking is refused both when there is no catch model and when the model says the
            // location is not stakeable.
            if (PointDataModel == null) return false;
            if (!PointDataModel.IsPointStakeable(newLocation)) return false;

            return true;
        }

        /// <summary>
        /// Override of the status bar item to be use on the stakeout catch point feature.
        /// Could be overridden by custom features to customize status bars.
        /// </summary>
        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return m_UIFactory.CreateStakeoutCatchPointStatusItem(true);
        }

        /// <summary>
        /// Override this method to create the staked design point
        /// </summary>
        /// <param name="name"></param>
        /// <param name="loc"></param>
        /// <returns></returns>
        protected override IGCPoint CreateStakeoutDesignPoint(string name,NLLocation loc)
        {
            // Creates a job point at the given location and name, then tags its data group as
            // catch so the stored point is classed as a catch point.
            IGCPoint designPoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(loc,name);

            //Add more attribute mapping here in the derived feature sets
            IShapeAttributeMap am1 = SCS900ShapeObjectDB.Instance.CreateAttributeMap(designPoint);
            am1[PointAttributes.DataGroup] = jobDataGroup.dtCatch;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(designPoint, am1);
            return designPoint;
        }

        /// <summary>
        /// Copies the station and offset values that StakePoint wrote into the model, rather than
        /// recomputing them here.
        /// </summary>
        override protected void ComputeStationOffset(IGCPoint _stakeoutPoint, ref JOB_STATIONOFFSET vDesign, ref JOB_STATIONOFFSET vMeasured)
        {
            StakeoutCatchPointModel cpModel = this.PointDataModel;

            vDesign.dStation = cpModel.DesignStation;
            vDesign.dOffset = cpModel.DesignOffset;

            vMeasured.dStation = cpModel.MeasuredStation;
            vMeasured.dOffset = cpModel.MeasuredOffset;
        }
        #region line stakeout

        /// <summary>
        /// Creates the stakeout point, including preparing the catch point marking workflow if enabled in settings.
        /// </summary>
        override protected IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
        {
            double dOffset;
            StationPoint stationPoint;

            // Takes the model passed in as the current one. If it is not a
            // StakeoutCatchPointModel, the cast gives null, CanStakePoint fails and nothing is
            // staked.
            PointDataModel = dataModel as StakeoutCatchPointModel;
            if (!CanStakePoint(shotLocation))
            {
                return null;
            }

            //Get Station Offset Data for shot location
            double dDesignStation = UNDEFINED_VALUE;
            // dDesignStation stays missing when the shot cannot be placed on the alignment.
            if (PolyAlignment.GetStationOffsetOfPoint(shotLocation, out stationPoint, out dOffset, true))
            {
                dDesignStation = stationPoint.Station;
            }

            StakeoutCatchPointModel cpModel = this.PointDataModel;
            if (null != cpModel)
            {
                // In fixed-interval mode the design station is the targeted interval station held
                // in designStation; otherwise it is the shot's own station. The measured station
                // and offset always come from the shot.
                cpModel.DesignStation = StakeoutSettingArgs.LineIsFixedInterval.BoolValue ? designStation.Station : dDesignStation;
                cpModel.MeasuredStation = dDesignStation;
                cpModel.MeasuredOffset = dOffset;
            }

            // The tolerance check applies only to fixed-interval staking with catch method 2. A
            // null or invalid line intersection leaves inTolerance false, so the user is asked.
            if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue && StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == 2)
            {
                bool inTolerance = false;
                if (null != LineIntersection && LineIntersection.IsValid())
                {
                    double firstDelta, secondDelta;
                    inTolerance = cpModel.IsStakeoutPointInTolerance(LineIntersection, shotLocation, out firstDelta, out secondDelta);
                }

                if (!inTolerance)
                {
                     // Choosing Right cancels and stakes nothing. Any other answer accepts the
                     // shot's station as the new design station and moves the hinge to match.
                     if(UIFactory.ShowMessageBox(SCS900Strings.Title_Info, SCS900Strings.Err_RoadBatterRailCatchOutofTol,
                       MessageBoxType.RightLeft) == MessageBoxResultType.Right )
                    {
                        return null;
                    }

                    cpModel.DesignStation = dDesignStation;
                    designStation = stationPoint;
                    UpdateHingeLocation2();
                }
            }

            // Method 0 records the point through the normal base staking path; any other method
            // continues to the catch workflow below.
            if (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == 0)
            {
                return base.StakePoint(rawPos, shotLocation, dataModel);
            }

            // Loads the workflow args with the shot's context: station, record types, raw
            // position, alignment, top bars, log header and the cross-section plane at the hinge.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_CATCH_SETTING);
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTSTATIONLOC, designStation);
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_RECTYPE, GetRecType());
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC,shotLocation );
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_EXISTING_POINT, null);
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTRAWPOS, rawPos);
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT, PolyAlignment);
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR1, TopbarSettingsArg.StakeoutLineFirstTopbar);
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LOG_SECTION, GetStakeoutReportLogHeader());
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_SUBRECTYPE, GetSubType());
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTXPLANE, new CPBasedXSectionPlane(HingeLocation, HingeAzimuth, false));
            workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR2, TopbarSettingsArg.StakeoutLineSecondTopbar);
            // Corner angles are passed only for an outside slope corner; otherwise both are set to
            // null explicitly.
            if (null != CurrentSlopeCorner && CurrentSlopeCorner.IsSlopeOutsideCorner)
            {
                workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE, CurrentSlopeCorner.SmallAzimuth);
                workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE, CurrentSlopeCorner.LargeAzimuth);
            }
            else
            {
                workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE, null);
                workflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE, null);
            }

            // Method 2 stacks the two-interval mode, and any other non-zero method stacks the
            // one-interval mode.
            if (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == 2)
            {
                StackMode(FEATURE_TYPE.STAKEOUT_CATCH_TWOINTERVAL);
            }
            else
            {
                StackMode(FEATURE_TYPE.STAKEOUT_CATCH_ONEINTERVAL);
            }
            // No point is returned from this call. When this feature is activated again from one
            // of those modes with the success flag set, Activate moves on to the next stake point.
            return null;
        }

        /// <summary>
        /// Used by the line stake-out, to ask whether to stake the next point - here, it is about the stake out catch point on the corner.
        /// </summary>
        protected override bool QueryNextCornerPoint()
        {
            // Returns true only when the user answers OK; Cancel, or any other result, skips the
            // next corner catch point.
            if (UIFactory.ShowMessageBox(SCS900Strings.Info_QueryStakeNextCatchCornerPt,
                 MessageBoxType.OK_Cancel) == MessageBoxResultType.OK )
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
