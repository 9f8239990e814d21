/*
 * Abstract base for road stakeout modes. It turns each position into a station, a signed offset, a
 * road side and an ahead/back distance on the working alignment, and uses them to drive the top
 * bars, the temporary map objects, the cross section view and the detail mode. Derived classes
 * build the road model through SetWorkingRoadModel; Activate must select the alignment before that
 * model can be built. Station changes write RoadSelectedStation into the shared road settings
 * arguments and then run the Stakeout_Roadway_Selection workflow. While that runs, IsSilentChange
 * makes position handling skip. Staking a shot runs four steps in order: the stakeable check, the
 * top of stake prompt, the report workflow, then writing the staked and design points.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Base feature of road stakeout
    /// </summary>
    public abstract class BaseStakeoutRoadFeature : StakeoutPointFeature, IFeature, IAlignmentFeature
    {
        #region Protected member
        /// <summary>
        /// Alignment read from the road settings workflow arguments on activation. Every station,
        /// offset and cross section conversion in this class goes through it. Reactivate looks it
        /// up again from m_polyline if it has been closed.
        /// </summary>
        protected IGCAlignment m_alignment;
        /// <summary>
        /// Polyline of the selected alignment, kept so Reactivate can find the working alignment
        /// again from the shape database.
        /// </summary>
        protected IGCPolyline m_polyline;
        protected bool m_bGotStakeoutOb = false;
        /// <summary>
        /// Status bar item created by GetFeatureStatusItem. The interval menu handlers copy the
        /// random or fixed state onto it, so those handlers need it to have been created first.
        /// </summary>
        protected IGCRandomFixedStakeoutItem m_item;
        /// <summary>
        /// Signed offset of the last matched position from the alignment. Negative means left,
        /// which sets m_eCurrentRoadSide to Left. It holds the missing value when no station
        /// matched.
        /// </summary>
        protected double m_dCurrentStationOffset;
        /// <summary>
        /// Cross section at the user's own station, with the subgrade offset applied when one is
        /// set. It is refreshed in fixed interval mode when the user is 4 or more from the working
        /// station, and in random best-match mode.
        /// </summary>
        protected IGCXSection m_currentLocationXSection;
        /// <summary>
        /// Station point matching the last valid position, or null when none matched. Its presence
        /// drives the switch view button, the displayed measured station and the cross section
        /// coordinate conversions.
        /// </summary>
        protected StationPoint m_currentLocationStation;
        /// <summary>
        /// Projection of the user onto the line through the working station point at the working
        /// azimuth. It keeps the user's elevation and is the reference point for the ahead/back
        /// distance.
        /// </summary>
        protected NLLocation m_currentTangentLocOnXSec = NLLocation.GetInvalidLoc();
        /// <summary>
        /// Signed ahead/back distance from the working station's line to the user, or the missing
        /// value. An absolute value of 2 or less counts as being on the selected cross section; 4
        /// or more switches drawing to the cross section at the user's location.
        /// </summary>
        protected double m_dAheadOrBack = NLConstants.NL_MISSING_DOUBLE;
        /// <summary>
        /// Side of the alignment the user is on, taken from the sign of the offset. It flips the
        /// ahead/back sign in ComputeAheadOrBack.
        /// </summary>
        protected NLMath.SideType m_eCurrentRoadSide = NLMath.SideType.SideOfLine_Unknown;

        /// <summary>
        /// Derived classes rebuild RoadModel for the current settings and working station. It is
        /// called after the alignment is chosen and after every successful station change. If it
        /// returns false in Activate, the feature stays active without further setup.
        /// </summary>
        protected abstract bool SetWorkingRoadModel();
        #endregion

        #region Private members
        /// <summary>
        /// Gate for the ReComputeCoverageMapOnActivate override. Activate clears it before base
        /// activation and sets it only just before its own explicit recompute.
        /// </summary>
        private bool m_bRecomputeCoverageMap;
        /// <summary>
        /// Null until a derived class assigns RoadModel. Several members here use it without a null
        /// check, so they rely on it having been set.
        /// </summary>
        private IStakeoutRoadModel m_roadModel = null;
        /// <summary>
        /// True while a station change workflow runs. DetermineStakeInformation returns false
        /// during that time.
        /// </summary>
        private bool m_bSilentChange;
        #endregion

        protected BaseStakeoutRoadFeature()
        {
        }

        #region Internal member
        /// <summary>
        /// Road Model
        /// </summary>
        protected IStakeoutRoadModel RoadModel
        {
            get { return m_roadModel; }
            set { m_roadModel = value; }
        }

        /// <summary>
        /// Indicates that the working station is being changed without user interaction
        /// </summary>
        private bool IsSilentChange
        {
            get { return m_bSilentChange; }
            set { m_bSilentChange = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Example: an ahead/back of -1.5 gives true, 3 gives false, and the missing value gives
        /// false.
        /// </summary>
        public bool IsSelectedXSection()
        {
            return (!NLConstants.IsMissingValue(m_dAheadOrBack) && Math.Abs(m_dAheadOrBack) <= 2);
        }

        public override object GetSelectedObject()
        {
            return m_alignment;
        }

        public IGCAlignment Alignment
        {
            get { return m_alignment; }
        }

        public double Station
        {
            // Falls back to the missing value when no road model has been built yet.
            get { return (RoadModel != null ? RoadModel.WorkingStation.Station : NLConstants.NL_MISSING_DOUBLE); }
        }

        /// <summary>
        /// Removes the working road alignment from the map, clears the target and the cross section
        /// map, and forgets the location station and cross section. This makes the next activation
        /// start without stale matches, and it is done before base deactivation.
        /// </summary>
        public override bool Deactivate(bool bFromWorkflow)
        {
            RemoveMapAlignment(SCS900Constants.WORKING_ROAD_ALIGNMENT);
            SetTargetLocation(NLLocation.GetInvalidLoc());
            MapManager.GetXSectionMap().SetXSection(null);
            m_currentLocationStation = null;
            m_currentLocationXSection = null;
            return base.Deactivate(bFromWorkflow);
        }

        /// <summary>
        /// Returns false only if base reactivation fails. Otherwise it restores the alignment
        /// drawing, the roadway selection arguments, the target location and the cross section
        /// mirroring, and re-enables position handling.
        /// </summary>
        public override bool Reactivate()
        {
            if (!base.Reactivate())
            {
                return false;
            }

            // Check the alignment is still opened
            if (m_alignment != null)
            {
                if (!m_alignment.IsOpened())
                {
                    // The alignment was closed while this feature was inactive, so the working
                    // alignment is selected again from the stored polyline.
                    m_alignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(m_polyline);
                }

                // The roadway selection workflow is created here only to reach its arguments; it
                // is not executed. The alignment goes into those arguments so later station
                // selections use it.
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Roadway_Selection);
                workflow.Args.SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, m_alignment);

                SetMapAlignment(SCS900Constants.WORKING_ROAD_ALIGNMENT,
                    m_alignment.PolyLine.ConvertToPolySeg(),
                    m_alignment.GetTangentStations(),
                    m_alignment.GetXSectionLines());
                ((StakeoutRoadSettingWorkflowArgs)workflow.Args).CreateNewSelectedStationParam((ICustomDoubleFormatter)m_alignment);
            }

            // If the stakeout point exist set it as the target in map frame
            if ((m_stakeoutPoint != null))
            {
                // The stakeout point is read through INLPointLocation, so it must implement that
                // interface for the target to be placed.
                SetTargetLocation((m_stakeoutPoint as INLPointLocation).Location);
            }

            // Set mirror direction
            bool bMirrorX = (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == (int)RoadStationOrientationType.RoadStationOrientationType_LeftToRight);
            ((IGCMap)MapManager.GetXSectionMap()).SetMirror(bMirrorX, MapAxis.MapAxis_X);

            // Clears any silent flag left set so that the next position update is processed
            // normally.
            IsSilentChange = false;
            return true;
        }

        protected override bool ShouldClearRefLineChangeWorkingAlignment
        {
            get { return false; }
        }

        protected override bool IsReferenceAlignmentStillInUse
        {
            // True only when a reference alignment exists and it is the same object as this
            // feature's alignment.
            get
            {
                if (!GlobalData.HasReferenceAlignment)
                {
                    return false;
                }
                return GlobalData.ReferenceAlignment == Alignment;
            }
        }

        /// <summary>
        /// Calls made while the flag is false are skipped. This includes any made during
        /// base.Activate and the whole path when returning from the position offset feature.
        /// </summary>
        protected override void ReComputeCoverageMapOnActivate(IFeature pPreviousMode, bool bForceRecompute)
        {
            // Only recompute when it has been requested
            if (m_bRecomputeCoverageMap)
            {
                base.ReComputeCoverageMapOnActivate(pPreviousMode, bForceRecompute);
            }
        }

        protected override void AfterPositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            // Update guidance information
            UpdateGuidanceToolBarItemValues(newLoc);
        }

        /// <summary>
        /// The stake information is worked out first, so the road top bars and base processing see
        /// the current station, offset and ahead/back. If it fails, the road fields get an invalid
        /// location and show missing values. The detail mode and Enter key toggles run last, on the
        /// updated state.
        /// </summary>
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            if (!DetermineStakeInformation(newLoc))
            {
                UpdateRoadUIOnPositionUpdate(NLLocation.GetInvalidLoc());
            }
            else
            {
                UpdateRoadUIOnPositionUpdate(newLoc);
            }

            base.PositionUpdated(data, lastData, newLoc);

            ToggleDetailModeIfNeeded(newLoc);
            ToggleEnterKeyIfNeeded(newLoc);
        }

        /// <summary>
        /// Determine if Enter key should be displayed
        /// </summary>
        /// <param name="newLoc">Computed location input</param>
        protected virtual void ToggleEnterKeyIfNeeded(NLLocation newLoc)
        {
            // In the cross section view the Enter key is always shown when a map frame exists,
            // whatever the position.
            if (_currentMapFrame != null && IsInXSView)
            {
                if (!EnterKey.Visible)
                {
                    ShowEnterKey();
                }
                return;
            }

            // In plan view the key is shown only with a valid position and a discovery option
            // other than BestMatch; otherwise it is hidden.
            if (newLoc.IsValid() && StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue != (int)DiscoverStakeoutOptions.BestMatch)
            {
                if (!EnterKey.Visible)
                {
                    ShowEnterKey();
                }
            }
            else if (EnterKey.Visible)
            {
                HideEnterKey();
            }
        }

        /// <summary>
        /// Choose alignment to use
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool SelectAlignmentFeature(IFeature e)
        {
            // The alignment always comes from the road settings workflow arguments and replaces
            // any previous one. A null alignment, a null polyline or a polyline of Unknown type
            // returns false. Activate then still returns true, but without a road model.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Road_Settings);

            // Over-write the Alignment file if it has already been set
            m_alignment = workflow.Args.GetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE) as IGCAlignment;

            if (m_alignment == null || m_alignment.PolyLine == null ||
                m_alignment.PolyLine.Type == PolylineType.Unknown)
            {
                return false;
            }

            m_polyline = m_alignment.PolyLine;
            // Copies the general stakeout station interval onto the alignment, because
            // GetNextStation and GetPreviousStation step by it.
            m_alignment.StationInterval = StakeoutSettingArgs.StationInterval.DoubleValue;

            return true;
        }

        #region ChangeStationParam
        /// <summary>
        /// Call the workflow argument to record the new station
        /// </summary>
        /// <param name="dNewStation">new station</param>
        protected bool ChangeStationParam(double dNewStation)
        {
            // Writes the selected station into the road settings arguments and always returns
            // true. The roadway selection workflow then reads it.
            WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs));
            argsModifier.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, dNewStation);

            return true;
        }

        private bool ChangeRoadWFArgs(bool bIsFixedInterval)
        {
            // Switches the road settings between fixed interval (true) and random interval
            // (false).
            WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs));
            argsModifier.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval, bIsFixedInterval);
            return true;
        }
        #endregion

        /// <summary>
        /// Check if we are in fixed or random interval mode.
        /// </summary>
        protected bool IsInRandomIntervalMode
        {
            get
            {
                // Random interval mode is simply the absence of the fixed interval setting.
                return !StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue;
            }
        }

        /// <summary>
        /// Check for whether the detail mode should be ready
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsDetailModeReady()
        {
            // Detail mode needs a road model and is never offered in random interval mode.
            return (m_roadModel != null && !IsInRandomIntervalMode);
        }

        /// <summary>
        /// Check if the previous feature was road stakeout.
        /// </summary>
        protected bool IsPreviousFeatureRoadMode(FEATURE_TYPE eType)
        {
            // True for the road feature, road location and road catchpoint stakeout types, and
            // false for every other type.
            if ((eType == FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_FEATURE) ||
                (eType == FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_LOCATION) ||
                (eType == FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_CATCHPOINT))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compute the ahead/back distance from design location to vehicle location
        /// </summary>
        /// <param name="dXSectionAngle"></param>
        /// <param name="userLoc"></param>
        /// <param name="locTangentOnXSection"></param>
        /// <returns></returns>
        protected double ComputeAheadOrBack(double dXSectionAngle, NLLocation userLoc, NLLocation locTangentOnXSection)
        {
            // The point at distance 100 only fixes the direction of a line through the working
            // station point at dXSectionAngle. The user's side of that line chooses the sign, and
            // the magnitude is the distance to locTangentOnXSection. On the right road side, the
            // right of the line is positive; on the left road side both signs flip. Example:
            // distance 3, user right of the line, road side Right gives +3; with road side Left it
            // gives -3. RoadModel must be set.
            if (!userLoc.IsValid() || !locTangentOnXSection.IsValid())
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }

            double dDist = userLoc.Inverse(locTangentOnXSection);

            NLLocation locTangent =
                RoadModel.WorkingStation.Point.Traverse2D(dXSectionAngle, 100);

            NLMath.SideType eSide = NLMath.SideOfLineEx(userLoc,
                RoadModel.WorkingStation.Point,
                locTangent);

            // A user exactly on the line is reported as 0, whatever the distance value.
            if (eSide == NLMath.SideType.SideOfLine_On)
            {
                return 0;
            }

            if (eSide == NLMath.SideType.SideOfLine_Right)
            {
                if (m_eCurrentRoadSide == NLMath.SideType.SideOfLine_Left)
                {
                    return -dDist;
                }
                else
                {
                    return dDist;
                }
            }

            if (m_eCurrentRoadSide == NLMath.SideType.SideOfLine_Left)
            {
                return dDist;
            }

            return -dDist;
        }

        /// <summary>
        /// Enables/disables the detail mode draw operation
        /// </summary>
        /// <param name="newLoc">Computed location input</param>
        protected override void ToggleDetailModeIfNeeded(NLLocation newLoc)
        {
            // An invalid position or a missing detail draw operation leaves the draw state
            // unchanged. Detail mode is enabled only in plan view, when detail mode is ready and
            // the design location is within 2 of the user. In every other case it is disabled, but
            // the user location is still passed on.
            if (!newLoc.IsValid())
            {
                return;
            }

            if (DetailModeDrawOperation == null)
            {
                return;
            }

            // Only activate the detail draw operation when IsInXSView = false
            if (!IsInXSView && IsDetailModeReady())
            {
                // The design location is asked for at the user's position so the 2 unit proximity
                // test uses the current stake target.
                NLLocation designLoc = RoadModel.GetStakeoutLoc(newLoc);
                if (designLoc.IsValid() && (newLoc.Inverse(designLoc) < 2))
                {
                    if (!DetailModeDrawOperation.Enable)
                    {
                        DetailModeDrawOperation.Enable = true;
                    }

                    DetailModeDrawOperation.TargetLocation = designLoc;
                    DetailModeDrawOperation.UserLocation = newLoc;

                    // The instrument location is passed only while a connected instrument has a
                    // valid station setup and the draw operation does not yet report itself total
                    // station ready.
                    if (IsInstrumentConnected() && InstrumentsInterface.TheInstruments.StationSetupValid &&
                        !DetailModeDrawOperation.IsTotalStationReady)
                    {
                        DetailModeDrawOperation.InstLocation =
                            InstrumentsInterface.TheInstruments.CurrentStation.Location;
                    }
                    return;
                }
            }

            if (DetailModeDrawOperation.Enable)
            {
                DetailModeDrawOperation.Enable = false;
            }

            DetailModeDrawOperation.UserLocation = newLoc;
        }

        /// <summary>
        /// Return the ExistPoint
        /// </summary>
        /// <param name="ptInXSec1">the input point in XSection1</param>
        /// <param name="xsec1">XSection1</param>
        /// <param name="xsec2">XSection2</param>
        /// <returns>the ExistPoint</returns>
        protected IGCPoint ExistInXSection(IGCPoint ptInXSec1, IGCXSection xsec1, IGCXSection xsec2)
        {
            // Returns null unless the point, the first cross section and the second cross section
            // are all given. Otherwise xsec2 supplies its point similar to ptInXSec1 in xsec1.
            if (ptInXSec1 != null && xsec1 != null)
            {
                if (xsec2 == null)
                {
                    return null;
                }
                else
                {
                    return xsec2.GetSimilarPoint(ptInXSec1, xsec1);
                }
            }
            return null;
        }

        /// <summary>
        /// Change station, offset, path to new station
        /// </summary>
        /// <param name="dNewStation"></param>
        protected virtual bool AutoChangeWorkingStation(double dNewStation)
        {
            // The station must be present and within the alignment's start and end stations,
            // inclusive. Example: with stations 0 to 500, 520 returns false and nothing changes. A
            // station equal to the working station returns true without running any workflow. A
            // failed change puts the selected station back to the working station; a successful
            // one rebuilds the road model.
            if (dNewStation != NLConstants.NL_MISSING_DOUBLE && dNewStation >= m_alignment.StartStationPoint.Station && dNewStation <= m_alignment.EndStationPoint.Station)
            {
                if (dNewStation != RoadModel.WorkingStation.Station)
                {
                    if (!HandleOutOfElev(dNewStation))
                    {
                        // If trying to advance station automatically fail, then stay on same station
                        ChangeStationParam(RoadModel.WorkingStation.Station);
                        return false;
                    }
                    else
                    {
                        SetWorkingRoadModel();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handling out of elevation difference
        /// </summary>
        /// <param name="dNewStation">New station</param>
        /// <returns>True if the HandleOutOfElev is handled otherwise, false.</returns>
        private bool HandleOutOfElev(double dNewStation)
        {
            // Runs the roadway selection hidden on the default path first. If that fails, it runs
            // it again visibly on the SelectStation path so the user can choose a station, and
            // returns false only when both fail. It does not restore the selected station itself;
            // AutoChangeWorkingStation does that. The finally block clears the silent flag on
            // every exit path, including exceptions.
            try
            {
                IsSilentChange = true;
                if (!ChangeStationParam(dNewStation))
                {
                    return false;
                }
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Roadway_Selection);
                workflow.Args.SetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_Default);
                workflow.Args.HideUI = true;
                if (!ExecuteWorkflow(workflow))
                {
                    workflow.Args.SetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_SelectStation);
                    workflow.Args.HideUI = false;
                    if (!ExecuteWorkflow(workflow))
                    {
                        return false;
                    }
                }

                return true;
            }
            finally
            {
                IsSilentChange = false;
            }
        }

        /// <summary>
        /// Run the workflow for station change
        /// </summary>
        /// <param name="dNewStation"></param>
        protected bool ExecuteChangeStationWorkflow(double dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath ePath, bool bHideUI)
        {
            // Remembers the selected station, writes the new one and runs the roadway selection
            // with the given path and UI visibility. On failure the old selected station is
            // written back. The road model is not rebuilt here, so successful callers call
            // SetWorkingRoadModel themselves. Position handling is paused for the whole call.
            try
            {
                IsSilentChange = true;
                double dempOldStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;
                if (!ChangeStationParam(dNewStation))
                {
                    return false;
                }

                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Roadway_Selection);
                workflow.Args.SetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH, ePath);
                workflow.Args.HideUI = bHideUI;
                if (!ExecuteWorkflow(workflow))
                {
                    ChangeStationParam(dempOldStation);
                    return false;
                }
            }
            finally
            {
                IsSilentChange = false;
            }
            return true;
        }

        /// <summary>
        /// Update user location, azimuth, station in and out to ui components of Top Bars
        /// </summary>
        /// <param name="targetLoc">The target location</param>
        /// <param name="sourceLoc">The source location</param>
        protected override void UpdateGoInfo(NLLocation targetLoc, NLLocation sourceLoc)
        {
            // The map guide arrow is pointed at the target before the base class updates the
            // shared go information.
            SetMapGuideArrow(targetLoc);
            base.UpdateGoInfo(targetLoc, sourceLoc);
        }

        /// <summary>
        /// Update User Location,Azimuth,Station and InOut to UI componenets of Top Bars
        /// </summary>
        protected virtual void UpdateGuidanceToolBarItemValues(NLLocation newLoc)
        {
            // Shows missing ahead and in/out values and passes no target or source location to
            // UpdateGoInfo.
            UpdateAheadAndInOut(NLConstants.NL_MISSING_DOUBLE, NLConstants.NL_MISSING_DOUBLE);

            UpdateGoInfo(null, null);
        }

        /// <summary>
        /// The second design surface's grade at the position is computed first, along with a
        /// cut/fill against the user's elevation and a thickness. The thickness comes from the
        /// second surface when it is loaded, otherwise from the first design surface when it is a
        /// loaded TTM. The road fields follow only with a road model; BestMatch discovery shows
        /// them as missing. Example: a stake elevation of 105.2 and a second surface grade of 104.9
        /// give a design delta of 0.3.
        /// </summary>
        protected override void SetCutFillItems(NLLocation newLoc)
        {
            double dThickness;
            double elevationDeltaFromDesign;
            double dUserElevationTemp = NLConstants.NL_MISSING_DOUBLE;
            double dDesignElevation = NLConstants.NL_MISSING_DOUBLE;
            elevationDeltaFromDesign = NLConstants.NL_MISSING_DOUBLE;
            dThickness = NLConstants.NL_MISSING_DOUBLE;

            // Second design surface values
            SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc,
                (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
                MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref dUserElevationTemp);

            // Despite its name, dDesignElevation holds the cut/fill between the second surface
            // grade and the user's elevation; it is what the second cut/fill control shows.
            dDesignElevation = NLMath.ComputeCutFill(dUserElevationTemp, newLoc.z);

            if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
            {
                SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc,
                 (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref dThickness);
            }
            else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
            {
                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref dThickness);
            }
            m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr,
                FormatHorizontalDistance(dUserElevationTemp, false, false));

            m_cutFill2Ctrl.CutFillValueWithParam(dDesignElevation, (int)MeasurementFeature.EControl.eControl_DesignElevation2);

            m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness,
                FormatHorizontalDistance(dThickness, false, false));

            // With no road model, the second surface fields are already written and the
            // road-specific fields keep their previous values.
            if (RoadModel == null)
            {
                return;
            }

            // First write back the the road stakeout specific fields: Usefull for Grade Top Bars
            if (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == (int)DiscoverStakeoutOptions.BestMatch)
            {
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr,
                NLConstants.NL_MISSING_SMARTSTRING);
                m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.NL_MISSING_DOUBLE, (int)MeasurementFeature.EControl.eControl_DesignElevation1);
                return;
            }

            NLLocation stakePoint = RoadModel.GetStakeoutLoc(newLoc);
            // A stake location that is null or lacks an elevation is replaced by an invalid
            // location. Its missing z then makes the design elevation, cut/fill and delta all show
            // as missing.
            if (stakePoint == null || !stakePoint.Is3d())
            {
                stakePoint = NLLocation.GetInvalidLoc();
            }

            double dCutFill = NLMath.ComputeCutFill(stakePoint.z, newLoc.z);

            // The delta is computed only when both the stake elevation and the second surface
            // grade exist; otherwise it stays missing.
            if (!NLConstants.IsMissingValue(stakePoint.z) && !NLConstants.IsMissingValue(dUserElevationTemp))
            {
                elevationDeltaFromDesign = stakePoint.z - dUserElevationTemp;
            }

            m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr,
                FormatHorizontalDistance(stakePoint.z, false, false));
            m_cutFill1Ctrl.CutFillValueWithParam(dCutFill, (int)MeasurementFeature.EControl.eControl_DesignElevation1);

            m_designDeltaCtrl.CutFillValueWithParam(elevationDeltaFromDesign, (int)MeasurementFeature.EControl.eControl_ElevationDeltaFromDesign);
        }

        /// <summary>
        /// Update road UI on position changed
        /// </summary>
        /// <param name="newLoc"></param>
        protected virtual void UpdateRoadUIOnPositionUpdate(NLLocation newLoc)
        {
            // The measured station is shown only when a station matched and the position is valid.
            // The offset is shown for any valid position, though it may itself be missing. The
            // design station is written only when a road model exists.
            double dStation = NLConstants.NL_MISSING_DOUBLE;
            if (m_currentLocationStation != null)
            {
                dStation = newLoc.IsValid() ? m_currentLocationStation.Station : NLConstants.NL_MISSING_DOUBLE;
            }

            m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr,
                FormatStation(dStation, m_alignment, false));

            double dOffset = newLoc.IsValid() ? m_dCurrentStationOffset : NLConstants.NL_MISSING_DOUBLE;
            m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr,
                FormatHorizontalDistance(dOffset, false, true));

            if (RoadModel != null)
            {
                m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr,
                    FormatStation(RoadModel.WorkingStation.Station, m_alignment, false));
            }
        }

        #region  Private Methods
        /// <summary>
        /// Acts only when the previous feature is a FeatureVariantEleven. If that feature has no
        /// active polyline, the reference line is cleared; if it was cancelled, nothing changes.
        /// Otherwise the polyline's alignment comes from the shape database, or a new
        /// SCS900PolyAlignment is built from the reference line offset and start station settings.
        /// Only a failure to build that alignment shows an error and returns false.
        /// </summary>
        protected override bool SetReferenceAlignmentOnActivate(IFeature pPreviousMode)
        {
            IGCAlignment alignment = null;
            IGCPolyline polyline = null;

            if (pPreviousMode == null)
            {
                return true;
            }

            FeatureVariantEleven referenceLineFeature = pPreviousMode as FeatureVariantEleven;
            if (referenceLineFeature == null)
            {
                return true;
            }

            if (referenceLineFeature.ActivePolyline == null)
            {
                HandleClearReferenceLine();
                return true;
            }

            if (pPreviousMode.IsCancelled)
            {
                return true;
            }

            polyline = referenceLineFeature.ActivePolyline;
            alignment = SCS900ShapeObjectDB.Instance.GetAlignment(polyline);

            if (alignment == null)
            {
                SCS900PolyAlignment polyAlignment = new SCS900PolyAlignment(polyline);
                if (!polyAlignment.SetParameters(ReferenceLineSettingArgs.LineHOffset.DoubleValue, 0,
                                                ReferenceLineSettingArgs.LineStartStation.DoubleValue, true))
                {
                    UIFactory.ShowErrorMessage(SCS900Strings.Msg_UnableToOffsetSegments);
                    return false;
                }
                alignment = polyAlignment;
            }

            GlobalData.SetReferenceLine(polyline, alignment);
            return true;
        }

        protected override string DesignPointName
        {
            // Each read queries the shape database for the next free name in the job points layer,
            // so two reads can differ after points are added.
            get
            {
                return SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(
                    SCS900ShapeObjectDB.Instance.GetJobPointsLayer().FileName);
            }
        }

        /// <summary>
        /// Add the controls for Station/Offset and Azimuth based on the feature type
        /// </summary>
        protected override void AddTopControls()
        {
            // The Enter key text is set before the top bars are built from the two road stakeout
            // top bar layouts.
            SetEnterKeyText();

            //populating the top bars based on first and second topbar settings
            PopulateTopBars(TopbarSettingsArg.StakeoutRoadFirstTopbar,
                TopbarSettingsArg.StakeoutRoadSecondTopbar);
        }

        /// <summary>
        /// Display the TopBar Configuration Dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ConfigureTopbars(object sender, EventArgs e)
        {
            // Both current road top bar layouts are passed to the configuration workflow; its
            // result is not checked.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TRIM_Road_Configure_TopBar);

            // Pass the TopBar Layout
            workflow.Args.SetData(WorkflowArgNames.TOPBAR_FIRST_LAYOUT, TopbarSettingsArg.StakeoutRoadFirstTopbar);
            workflow.Args.SetData(WorkflowArgNames.TOPBAR_SECOND_LAYOUT, TopbarSettingsArg.StakeoutRoadSecondTopbar);

            // Launch Configure TopBars wizard
            ExecuteWorkflow(workflow);
        }

        /// <summary>
        /// Empty here. ApplyChangedRoadSettings calls it after the road model has been rebuilt.
        /// </summary>
        protected override void OnDesignElevationChange()
        {
        }

        /// <summary>
        /// Returns false only for a missing previous feature or a failed base activation. A missing
        /// alignment or a failed road model build returns true with setup stopped early, so no
        /// alignment is drawn and the coverage map is not recomputed. The coverage flag is cleared
        /// first, so base activation cannot trigger a recompute.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (pPreviousMode == null)
            {
                return false;
            }

            m_bRecomputeCoverageMap = false;

            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            if (!SelectAlignmentFeature(pPreviousMode))
            {
                return true;
            }

            // Reset Working Model
            if (!SetWorkingRoadModel())
            {
                return true;
            }

            if (RoadModel != null)
            {
                // The stake location for an invalid user location is used to show the design
                // elevation before any position arrives.
                NLLocation locCurUser = RoadModel.GetStakeoutLoc(NLLocation.GetInvalidLoc());
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr,
                    FormatHorizontalDistance(locCurUser.z, false, false));
            }

            SetMapAlignment(SCS900Constants.WORKING_ROAD_ALIGNMENT,
                m_alignment.PolyLine.ConvertToPolySeg(),
                m_alignment.GetTangentStations(),
                m_alignment.GetXSectionLines());

            if (CurrentMapFrame() != null)
            {
                UpdateTempObjects(null);
            }

            IsSilentChange = false;

            // The coverage map is kept when coming back from the position offset
            if (pPreviousMode.FeatureID != FEATURE_TYPE.FEATURE_TYPE_POSITION_OFFSET)
            {
                // Setting the flag just before the call lets the override pass through to the base
                // recompute. Coming back from the position offset feature skips this and keeps the
                // existing coverage map.
                m_bRecomputeCoverageMap = true;
                ReComputeCoverageMapOnActivate(pPreviousMode, false);
            }

            return true;
        }

        protected override void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            NLSmartString tempTitle = SCS900Strings.Title_StakeoutRoadway;
            title = tempTitle;
            // Line/station entry is offered only in fixed interval mode.
            if (!IsInRandomIntervalMode)
            {
                items.Add(MenuItems.MI_LINESTATION);
            }
        }

        protected override void GetSettingsContextMenuItems(List<MenuItems> items)
        {
            base.GetSettingsContextMenuItems(items);
            items.Add(MenuItems.MI_ROAD_SETTINGS);
        }

        /// <summary>
        /// Menu items specific to the road stakeout features
        /// </summary>
        protected virtual IGCMenuItem GetRoadStakeoutMenuItem(MenuItems item)
        {
            // Only the road settings item is built here. Any other item returns null, so
            // GetMenuItem falls back to the base menu items.
            if (item == MenuItems.MI_ROAD_SETTINGS)
            {
                return m_UIFactory.CreateMenuItem(SCS900Strings.Workflow_StakeoutRoadSetting,
                    XorStringDecoder.Decode("", 61294), 9, new EventHandler(OnChangeRoadSetting));
            }
            return null;
        }

        protected override IGCMenuItem GetStakeoutMenuItem(MenuItems item)
        {
            // The point, slope and catch switch items map to road feature, road location and road
            // catchpoint stakeout respectively. Any other item returns null.
            switch (item)
            {
                case MenuItems.MI_SWITCH_TO_POINT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_RoadFeature,
                        XorStringDecoder.Decode("", 60126), 9, new EventHandler(OnSwitchToRoadFeature));
                case MenuItems.MI_SWITCH_TO_SLOPE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_RoadLocation,
                        XorStringDecoder.Decode("", 60732), 9, new EventHandler(OnSwitchToRoadLocation));
                case MenuItems.MI_SWITCH_TO_CATCH:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_RoadCatchpoint,
                        XorStringDecoder.Decode("", 60613), 9, new EventHandler(OnSwitchToRoadCatchpoint));
                default:
                    return null;
            }
        }

        private void OnSwitchToRoadFeature(object sender, EventArgs e)
        {
            OnChangeRoadStakeMethod(StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadFeature, sender, e);
        }

        private void OnSwitchToRoadCatchpoint(object sender, EventArgs e)
        {
            OnChangeRoadStakeMethod(StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadCatchpoint, sender, e);
        }

        private void OnSwitchToRoadLocation(object sender, EventArgs e)
        {
            OnChangeRoadStakeMethod(StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadLocation, sender, e);
        }

        /// <summary>
        /// Switch to another road stakeout method
        /// </summary>
        protected void OnChangeRoadStakeMethod(StakeoutRoadSettingWorkflowArgs.StakeRoadObjType eType, object sender, EventArgs e)
        {
            // Does nothing without a road model or when the requested method is already active.
            // Road feature stakeout is refused with an error when the alignment has no cross
            // sections. The new method is written into the selection arguments before any station
            // workflow runs, and the old one is written back if every attempt fails; SwitchMode
            // runs only after a successful attempt.
            if (RoadModel == null)
            {
                return;
            }

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Roadway_Selection);
            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType eOldType =
                (StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)workflow.Args.GetData(XorStringDecoder.Decode("", 59174));
            if (eOldType == eType)
            {
                return;
            }

            // Road feature stakeout needs cross sections
            if (!m_alignment.IsXSectionDefined && eType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadFeature)
            {
                UIFactory.ShowErrorMessage(SCS900Strings.Err_RoadXSectionNotDefined);
                return;
            }

            // The return values of these GetData calls are discarded; only the feature type chosen
            // in each case is used afterwards.
            FEATURE_TYPE eFeatureType = FEATURE_TYPE.FEATURE_TYPE_NONE;
            switch (eType)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadFeature:
                    workflow.Args.GetData(XorStringDecoder.Decode("", 62929));
                    eFeatureType = FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_FEATURE;
                    break;
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadCatchpoint:
                    workflow.Args.GetData(XorStringDecoder.Decode("", 61123));
                    eFeatureType = FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_CATCHPOINT;
                    break;
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadLocation:
                    workflow.Args.GetData(XorStringDecoder.Decode("", 63347));
                    eFeatureType = FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_LOCATION;
                    break;
            }

            workflow.Args.SetData(XorStringDecoder.Decode("", 59174), eType);

            WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs));
            // Every switch is marked as coming from home. Catchpoint stakeout additionally forces
            // fixed interval mode.
            argsModifier.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome, true);
            if (eFeatureType == FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_CATCHPOINT)
            {
                argsModifier.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval, true);
            }

            // In fixed interval mode the working station is kept. In random mode the user's
            // current station is used, and the measured offset is stored when one is known.
            double dStation = RoadModel.WorkingStation.Station;
            if (!StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                if (m_currentLocationStation != null)
                {
                    dStation = m_currentLocationStation.Station;
                }
                if (!NLConstants.IsMissingValue(m_dCurrentStationOffset))
                {
                    argsModifier.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset, m_dCurrentStationOffset);
                }
            }

            if (StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                // Fixed interval mode always uses the default selection path with its UI shown.
                if (ExecuteChangeStationWorkflow(dStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_Default, false))
                {
                    SwitchMode(eFeatureType);
                    return;
                }
            }
            else
            {
                // In random mode, road location always takes the default path. Other methods also
                // take it when the alignment has no cross sections and the current cross section's
                // station location has no elevation. On the default path the UI is hidden only
                // when cross sections exist.
                bool bUseDefaultPath = eType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadLocation;
                if (!bUseDefaultPath && !m_alignment.IsXSectionDefined)
                {
                    IGCXSection currentXSection = ((StakeoutRoadSettingWorkflowArgs)workflow.Args).GetCurrentXSection();
                    if (!currentXSection.StationLoc.Is3d())
                    {
                        bUseDefaultPath = true;
                    }
                }

                if (bUseDefaultPath)
                {
                    if (ExecuteChangeStationWorkflow(dStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_Default, m_alignment.IsXSectionDefined))
                    {
                        SwitchMode(eFeatureType);
                        return;
                    }
                }
                else
                {
                    // Otherwise road feature uses the feature selection path and the remaining
                    // method uses the location selection path.
                    StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath ePath =
                        (eType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadFeature)
                        ? StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_SelectFeature
                        : StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_SelectLocation;
                    if (ExecuteChangeStationWorkflow(dStation, ePath, false))
                    {
                        SwitchMode(eFeatureType);
                        return;
                    }

                    // When that selection fails for catchpoint stakeout and the selection flag
                    // read here is false, the same workflow is run once more on the SelectStation
                    // path.
                    bool bSelectionFlag = (bool)workflow.Args.GetData(XorStringDecoder.Decode("", 63526));
                    if (eType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeRoadObjType_RoadCatchpoint && !bSelectionFlag)
                    {
                        workflow.Args.SetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_SelectStation);
                        if (ExecuteWorkflow(workflow))
                        {
                            SwitchMode(eFeatureType);
                            return;
                        }
                    }
                }
            }

            // Restore the previous stake method
            workflow.Args.SetData(XorStringDecoder.Decode("", 59174), eOldType);
        }

        protected override jobPointRecType GetRecType()
        {
            return jobPointRecType.jobPointRecType_Stakeout;
        }

        protected override jobPointSubType GetSubType()
        {
            return jobPointSubType.jobPointSubType_RoadStakeout;
        }

        protected override bool SupportsSwitchView
        {
            get { return true; }
        }

        /// <summary>
        /// Always succeeds; sealed, so derived road features cannot change it.
        /// </summary>
        protected sealed override bool GetStakeoutObject(IFeature pPreviousMode)
        {
            return true;
        }

        /// <summary>
        /// Show the station method menu
        /// </summary>
        protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
        {
            // The station method menu is suppressed while a stockpile scan timer exists.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            IGCMenuItem[] menuItems = new IGCMenuItem[2];
            menuItems[0] = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Fixed, XorStringDecoder.Decode("", 57540), 7, new EventHandler(OnFixedIntervalSelected));
            menuItems[1] = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Random, XorStringDecoder.Decode("", 63097), 7, new EventHandler(OnRandomIntervalSelected));
            m_mainForm.DisplayMenu(menuItems, SCS900Strings.Title_StationMethod, false);
        }

        /// <summary>
        /// Acts only when switching away from fixed interval. The status item and the detail mode
        /// flag then follow the new random state, which disables detail mode.
        /// </summary>
        private void OnRandomIntervalSelected(object sender, EventArgs e)
        {
            if (!StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                return;
            }

            ChangeRoadWFArgs(false);
            m_item.IsRandom = IsInRandomIntervalMode;
            m_noDetailMode = IsInRandomIntervalMode;
        }

        /// <summary>
        /// Acts only when switching away from random interval. BestMatch discovery is replaced by
        /// ByStation, and a station is selected at the user's current station. On success the road
        /// model is rebuilt. If the selection is cancelled, random mode and BestMatch are both
        /// restored.
        /// </summary>
        private void OnFixedIntervalSelected(object sender, EventArgs e)
        {
            if (StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                return;
            }

            ChangeRoadWFArgs(true);
            m_item.IsRandom = IsInRandomIntervalMode;
            m_noDetailMode = IsInRandomIntervalMode;

            // With no matched location station the missing value is passed, leaving the choice to
            // the selection workflow.
            double dStation = (m_currentLocationStation != null) ? m_currentLocationStation.Station : NLConstants.NL_MISSING_DOUBLE;
            bool bBestMatch = StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == (int)DiscoverStakeoutOptions.BestMatch;
            if (bBestMatch)
            {
                WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs));
                argsModifier.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, (int)DiscoverStakeoutOptions.ByStation);
            }

            if (ExecuteChangeStationWorkflow(dStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_Default, false))
            {
                SetWorkingRoadModel();
                return;
            }

            // Station selection was cancelled: go back to random interval
            ChangeRoadWFArgs(false);
            m_item.IsRandom = IsInRandomIntervalMode;
            m_noDetailMode = IsInRandomIntervalMode;

            if (bBestMatch)
            {
                WorkflowArgsQuickModifier argsModifierRestore = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs));
                argsModifierRestore.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, (int)DiscoverStakeoutOptions.BestMatch);
            }
        }

        protected override void subgradeOffsetClicked(object sender, EventArgs e)
        {
            // The three values are captured before the workflow so ApplyChangedRoadSettings can
            // tell whether anything changed.
            double dOldSubgrade = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            int nOldOffsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
            int nOldOffsetDirection = StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue;

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Road_Subgrade_Offset);
            if (!ExecuteWorkflow(workflow))
            {
                return;
            }

            // The station interval is copied again in case the workflow changed it; it is updated
            // even when nothing else changed.
            m_alignment.StationInterval = StakeoutSettingArgs.StationInterval.DoubleValue;
            ApplyChangedRoadSettings(dOldSubgrade, nOldOffsetType, nOldOffsetDirection);
        }

        protected virtual void OnChangeRoadSetting(object sender, EventArgs e)
        {
            ShowRoadSettingsWorkflow();
        }

        /// <summary>
        /// Shows the road settings and applies the changes
        /// </summary>
        protected virtual void ShowRoadSettingsWorkflow()
        {
            // Runs the road settings workflow and, if it was accepted, refreshes the station
            // interval and re-applies the settings. The old values are captured before the
            // workflow runs.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Road_Settings);
            double dOldSubgrade = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            int nOldOffsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
            int nOldOffsetDirection = StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue;

            if (!ExecuteWorkflow(workflow))
            {
                return;
            }

            m_alignment.StationInterval = StakeoutSettingArgs.StationInterval.DoubleValue;
            ApplyChangedRoadSettings(dOldSubgrade, nOldOffsetType, nOldOffsetDirection);
        }

        /// <summary>
        /// Re-select the working station when the subgrade or offset settings changed
        /// </summary>
        private void ApplyChangedRoadSettings(double dOldSubgrade, int nOldOffsetType, int nOldOffsetDirection)
        {
            // Nothing happens unless the subgrade, offset type or offset direction differ from the
            // captured values; the values are compared exactly.
            if (dOldSubgrade == StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue &&
                nOldOffsetType == StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue &&
                nOldOffsetDirection == StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue)
            {
                return;
            }

            // The working station is re-selected. In random mode the user's matched station is
            // used instead when it is present.
            double dStation = RoadModel.WorkingStation.Station;
            if (IsInRandomIntervalMode)
            {
                if (m_currentLocationStation != null && !NLConstants.IsMissingValue(m_currentLocationStation.Station))
                {
                    dStation = m_currentLocationStation.Station;
                }
            }

            // A hidden default selection is tried first, and a visible station selection follows
            // only if it fails.
            if (!ExecuteChangeStationWorkflow(dStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_Default, true))
            {
                ExecuteChangeStationWorkflow(dStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_SelectStation, false);
            }

            // The model, temporary objects, design elevation hook and coverage map are refreshed
            // whatever the selection outcome. The coverage recompute is forced and given no
            // previous feature.
            SetWorkingRoadModel();
            UpdateTempObjects(null);
            OnDesignElevationChange();
            m_bRecomputeCoverageMap = true;
            ReComputeCoverageMapOnActivate(null, true);
        }

        protected override NLLocation ConvertPlanCoordsToCurrentXS(NLLocation planLoc)
        {
            // Converts at the user's own station rather than the working station, and returns an
            // invalid location when no station matched.
            if (null != m_currentLocationStation)
            {
                return m_alignment.ConvertPlanCoordsToXS(m_currentLocationStation.Station, planLoc);
            }
            return NLLocation.GetInvalidLoc();
        }

        protected override NLLocation ConvertMouseXSCoordsToPlan(NLLocation loc)
        {
            // Returns an invalid location when no station matched. Outside the selected cross
            // section the user's station is used; within ±2 of it the working station is used.
            if (null != m_currentLocationStation)
            {
                NLLocation pointToConvert = NLLocation.GetInvalidLoc();
                if (!IsSelectedXSection())
                {
                    return m_alignment.ConvertXSCoordsToPlan(m_currentLocationStation.Station, loc);
                }

                else if (RoadModel.WorkingStation != null)
                {
                    return m_alignment.ConvertXSCoordsToPlan(RoadModel.WorkingStation.Station, loc);
                }

                return pointToConvert;
            }

            return NLLocation.GetInvalidLoc();
        }

        protected override NLLocation ConvertXSCoordsToPlan(NLLocation loc)
        {
            if (null != m_currentLocationStation)
            {
                return m_alignment.ConvertXSCoordsToPlan(m_currentLocationStation.Station, loc);
            }
            return NLLocation.GetInvalidLoc();
        }

        /// <summary>
        /// get the report items for road feature
        /// </summary>
        protected override uint GetReportItems
        {
            // Report mask handed to the report workflow as STAKEOUT_REPORT_MASK.
            get { return 844; }
        }

        /// <summary>
        /// Add the specific menu item
        /// </summary>
        /// <param name="item">The type of menu item to add</param>
        /// <returns></returns>
        protected override IGCMenuItem GetMenuItem(MenuItems item)
        {
            // Road-specific menu items take priority over the base class's items.
            IGCMenuItem newMenu1 = GetRoadStakeoutMenuItem(item);
            if (newMenu1 != null)
            {
                return newMenu1; //Return if it is a menu from all the features that inherit from RoadStakeoutFeature
            }
            return base.GetMenuItem(item);
        }

        /// <summary>
        /// Status Bar Item : Road Advance Mode
        /// </summary>
        /// <returns></returns>
        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            // Creates a new status item on each call and keeps it in m_item so the interval menu
            // handlers can update its random flag.
            m_item = m_UIFactory.CreateRandomFixedStakeoutItem();
            m_item.IsRandom = IsInRandomIntervalMode;
            return m_item;
        }

        /// <summary>
        /// Status Bar Item : Station Method
        /// </summary>
        /// <returns></returns>
        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return m_UIFactory.CreateStakeoutRoadFeatureStatusItem(true);
        }

        /// <summary>
        /// Calculate the next station to stake for the status
        /// </summary>
        /// <returns></returns>
        protected override void GetNextStakePoint()
        {
            // Only fixed interval mode advances the station after a stake; in random mode the
            // station already follows the user.
            if (!IsInRandomIntervalMode)
            {
                AutoAdvanceStation();
            }
        }

        /// <summary>
        /// Stay at the same station
        /// </summary>
        protected virtual void StaySameStation()
        {
            // Re-runs the selection on the StaySameStation path. The model is rebuilt and
            // temporary objects redrawn only when it succeeds.
            if (!ExecuteChangeStationWorkflow(RoadModel.WorkingStation.Station,
                StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.RoadSelectionTaskPath_StaySameStation, false))
            {
                return;
            }
            SetWorkingRoadModel();

            UpdateTempObjects(null);
        }

        /// <summary>
        /// Event called when '+' key is called.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPlus(KeyEventArgs e)
        {
            // Manual station stepping is ignored in random interval mode.
            if (IsInRandomIntervalMode)
            {
                return;
            }
            AutoAdvanceStation(true);
        }

        /// <summary>
        /// Event called when '-' key is called.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyMinus(KeyEventArgs e)
        {
            // Manual station stepping is ignored in random interval mode.
            if (IsInRandomIntervalMode)
            {
                return;
            }
            AutoAdvanceStation(false);
        }

        /// <summary>
        /// Auto advance the station forward or backwards
        /// </summary>
        protected virtual void AutoAdvanceStation(bool bIsAdvancingForward)
        {
            // The alignment supplies the neighbouring station at its station interval. A null or
            // missing station, or one outside the start and end stations, leaves the working
            // station unchanged.
            StationPoint localStationPoint = bIsAdvancingForward ? m_alignment.GetNextStation(RoadModel.WorkingStation, false) :
                m_alignment.GetPreviousStation(RoadModel.WorkingStation, false);
            if (localStationPoint == null || NLConstants.IsMissingValue(localStationPoint.Station))
            {
                return;
            }

            if ((localStationPoint.Station < m_alignment.StartStationPoint.Station) ||
                (localStationPoint.Station > m_alignment.EndStationPoint.Station))
            {
                return;
            }

            AutoChangeWorkingStation(localStationPoint.Station);
        }

        /// <summary>
        /// Auto advance Station
        /// </summary>
        protected void AutoAdvanceStation()
        {
            // A zero station interval or the NoAdvance method keeps the current station through
            // StaySameStation. Only the Forward method steps forward; every other method value
            // steps backward.
            if (NLMath.IsZeroDistance(m_alignment.StationInterval) ||
               (StakeoutSettingArgs.StationAdvanceMethod.IntValue == (int)StakeoutStationAdvanceMethodType.StakeoutStationAdvanceMethodType_NoAdvance))
            {
                StaySameStation();
                return;
            }

            bool bIsAdvancingForward = (StakeoutSettingArgs.StationAdvanceMethod.IntValue == (int)StakeoutStationAdvanceMethodType.StakeoutStationAdvanceMethodType_Forward);
            AutoAdvanceStation(bIsAdvancingForward);
        }

        /// <summary>
        /// Determine design station, offset and other information for a given position
        /// </summary>
        /// <param name="userLoc">User location</param>
        /// <returns>True if it successfully determined the information; Otherwise, false.</returns>
        protected virtual bool DetermineStakeInformation(NLLocation userLoc)
        {
            // An invalid position hides the switch view button and returns false. False is also
            // returned while a station change is running or when no alignment is selected. Every
            // other path returns true, whether or not a station matched. With a match, the side,
            // offset, ahead/back, current cross section and location station are updated; without
            // one, they are all reset.
            if (userLoc == null || !userLoc.IsValid())
            {
                if (m_mainForm.ShowSwitchViewButton)
                {
                    m_mainForm.ShowSwitchViewButton = false;
                }
                return false;
            }

            // The working station is being changed
            if (IsSilentChange)
            {
                // While a station workflow runs, positions are not matched, so PositionUpdated
                // shows missing road values until it finishes.
                return false;
            }

            if (m_alignment == null)
            {
                return false;
            }

            double dOffset = 0;
            StationPoint new_stationPointTemp = null;
            double dOffsetAzimuth = NLConstants.NL_MISSING_DOUBLE;
            NLLocation locTarget = null;
            double dAzimuthTemp;
            NLLocation locBegin;

            // calc the station and offset
            if (!m_alignment.GetStationOffsetOfPoint(userLoc, out new_stationPointTemp, out dOffset, true) || (null == new_stationPointTemp))
            {
                // The position did not project onto the alignment, so the start and then the end
                // are tried. The cross section line through the start point is intersected with
                // the line through the user along the start azimuth. Example: start (0,0) with a
                // north azimuth and the user at (1,-5) give an intersection at (1,0). That is 1
                // from the start (<2), so the start station is used with offset 5, signed by side.
                new_stationPointTemp = null;

                // Check the user is just before the start of the alignment
                m_alignment.GetStationAzimuth(m_alignment.StartStationPoint.Station, out dAzimuthTemp);

                NLMath.LineXLine(m_alignment.StartStationPoint.Point,
                    NLMath.Mod2PI(dAzimuthTemp + (Math.PI / 2)), userLoc, dAzimuthTemp, out locBegin);

                if (locBegin.Inverse(m_alignment.StartStationPoint.Point) < 2)
                {
                    new_stationPointTemp = new StationPoint(m_alignment.StartStationPoint.Point, m_alignment.StartStationPoint.Station);
                    dOffset = locBegin.Inverse(userLoc);

                    if (NLMath.GetSideOfLine(userLoc, locBegin, m_alignment.StartStationPoint.Point) == NLMath.SideType.SideOfLine_Left)
                    {
                        dOffset *= -1;
                    }
                }

                // Check the user is just after the end of the alignment
                if ((null == new_stationPointTemp))
                {
                    // Same test at the end station. The side test runs from the end point towards
                    // the intersection, which is the reverse of the start test.
                    m_alignment.GetStationAzimuth(m_alignment.EndStationPoint.Station, out dAzimuthTemp);

                    NLMath.LineXLine(m_alignment.EndStationPoint.Point,
                        NLMath.Mod2PI(dAzimuthTemp + (Math.PI / 2)), userLoc, dAzimuthTemp, out locBegin);

                    if (locBegin.Inverse(m_alignment.EndStationPoint.Point) < 2)
                    {
                        new_stationPointTemp = new StationPoint(m_alignment.EndStationPoint.Point, m_alignment.EndStationPoint.Station);
                        dOffset = locBegin.Inverse(userLoc);

                        if (NLMath.GetSideOfLine(userLoc, m_alignment.EndStationPoint.Point, locBegin) == NLMath.SideType.SideOfLine_Left)
                        {
                            dOffset *= -1;
                        }
                    }
                }
            }

            // A station counts only if the alignment can also give its centreline location at zero
            // offset; otherwise the reset at the end runs.
            if ((null != new_stationPointTemp) &&
                m_alignment.GetOffsetLoc(new_stationPointTemp, 0, out locTarget, out dOffsetAzimuth))
            {
                // Current Road Side
                if (dOffset < 0)
                {
                    // A negative offset means the left side; zero or positive means the right
                    // side.
                    m_eCurrentRoadSide = NLMath.SideType.SideOfLine_Left;
                }
                else
                {
                    m_eCurrentRoadSide = NLMath.SideType.SideOfLine_Right;
                }
                m_dCurrentStationOffset = dOffset;

                // In random interval mode the working station follows the user
                if (IsInRandomIntervalMode)
                {
                    // In random mode the working station follows the user's station, subject to
                    // the range check and the station workflow in AutoChangeWorkingStation.
                    AutoChangeWorkingStation(new_stationPointTemp.Station);
                }

                // compute Ahead/Back
                dAzimuthTemp = RoadModel.WorkingStationAzimuth;

                // On the left side the direction is turned by π. Together with the side flip in
                // ComputeAheadOrBack, this keeps the ahead/back sign consistent on both sides.
                if (m_eCurrentRoadSide == NLMath.SideType.SideOfLine_Left)
                {
                    dAzimuthTemp = NLMath.Mod2PI(dAzimuthTemp + Math.PI);
                }
                // Projects the user onto the line through the working station point along the
                // chosen direction, by intersecting it with the perpendicular through the user.
                // The projection keeps the user's elevation.
                if ((RoadModel.WorkingStation != null) && (dAzimuthTemp != NLConstants.NL_MISSING_DOUBLE))
                {
                    NLMath.LineXLine(RoadModel.WorkingStation.Point,
                        dAzimuthTemp,
                        userLoc,
                        NLMath.Mod2PI(dAzimuthTemp + (Math.PI / 2)),
                        out locTarget);

                    m_currentTangentLocOnXSec = new NLLocation(locTarget.x, locTarget.y, userLoc.z);

                    m_dAheadOrBack = ComputeAheadOrBack(dAzimuthTemp, userLoc, m_currentTangentLocOnXSec);
                }

                // For Road control method of "By station Interval" use matching XSection to draw
                // the profile of the design.  Or if sub-grade applied to the road,
                // modify it and used it to draw.
                if (!IsInRandomIntervalMode && NLMath.Abs(m_dAheadOrBack) >= 4)
                {
                    // Avoid Select methods being called alot
                    if (m_currentLocationStation == null || !NLMath.IsZeroStationDistance(Math.Abs(new_stationPointTemp.Station - m_currentLocationStation.Station)))
                    {
                        // Reached in fixed interval mode when the user is 4 or more from the
                        // working station, and only when the user's station differs from the last
                        // matched one. When the alignment has no elevations and the station point
                        // is 2D, the working station's elevation is borrowed so the cross section
                        // lookup gets a 3D point.
                        if (!m_alignment.IsElevationDefined && !new_stationPointTemp.Point.Is3d()
                            && (RoadModel != null && RoadModel.WorkingStation.Point.Is3d()))
                        {
                            new_stationPointTemp = new StationPoint(
                                new NLLocation(
                                new_stationPointTemp.Point.x,
                                new_stationPointTemp.Point.y,
                                RoadModel.WorkingStation.Point.z),
                                new_stationPointTemp.Station);
                        }

                        // A non-zero subgrade replaces the cross section with one offset by the
                        // subgrade thickness. The offset is vertical when the offset type is
                        // non-zero and in plan otherwise.
                        IGCXSection locationXSection = m_alignment.GetXSection(new_stationPointTemp);

                        if (locationXSection != null)
                        {
                            if (StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue != 0)
                            {
                                double dForwardThickness = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                                ShapeOffsetType shapeOffsetType = (StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue != 0)
                                    ? ShapeOffsetType.ShapeOffsetType_Vertical
                                    : ShapeOffsetType.ShapeOffsetType_Plan;
                                locationXSection = locationXSection.CreateGradeOffsetXSection(dForwardThickness, shapeOffsetType);
                            }

                            m_currentLocationXSection = locationXSection;
                            SetXSectionOnMapDB(m_currentLocationXSection);
                        }
                    }

                    // Only the view caption changes here; the map was already given the cross
                    // section when it was found.
                    if (m_currentLocationXSection != null)
                    {
                        if (IsInXSView)
                        {
                            m_mainForm.SetViewText(SCS900Strings.Lbl_Current_X_Section);
                        }
                    }
                }
                else
                {
                    // Near the working station, or in random mode, the working cross section is
                    // shown.
                    if (RoadModel.WorkingXSection != null)
                    {
                        SetXSectionOnMapDB(RoadModel.WorkingXSection);
                        if (IsInXSView)
                        {
                            m_mainForm.SetViewText(SCS900Strings.Lbl_Selected_X_Section);
                        }
                    }

                    // In random BestMatch mode, with a current map frame other than the cross
                    // section map, the cross section at the user's station is stored and shown as
                    // well.
                    if (IsInRandomIntervalMode && _currentMapFrame != null && _currentMapFrame != MapManager.GetXSectionMap()
                        && StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == (int)DiscoverStakeoutOptions.BestMatch)
                    {
                        m_currentLocationXSection = m_alignment.GetXSection(new_stationPointTemp);
                        SetXSectionOnMapDB(m_currentLocationXSection);
                    }
                }

                // Stored last, because the refresh test above compares the new station with the
                // previous one.
                m_currentLocationStation = new_stationPointTemp;

                return true;
            }

            // No station matched: all location state is cleared but true is returned.
            // PositionUpdated then passes the valid position on, and the station and offset show
            // as missing.
            m_currentLocationStation = null;
            m_dAheadOrBack = NLConstants.NL_MISSING_DOUBLE;
            m_dCurrentStationOffset = NLConstants.NL_MISSING_DOUBLE;
            m_currentLocationXSection = null;
            m_currentTangentLocOnXSec = NLLocation.GetInvalidLoc();
            return true;
        }

        /// <summary>
        /// Update the Switch view button according to current map frame.
        /// </summary>
        /// <param name="newLoc"></param>
        protected override void UpdateSwitchViewButton(NLLocation newLoc)
        {
            // The switch view button is shown whenever a station matched. Otherwise it is hidden,
            // and if the cross section view is open the view is switched back asynchronously
            // through the map frame's BeginInvoke.
            if (m_currentLocationStation != null)
            {
                if (!m_mainForm.ShowSwitchViewButton)
                {
                    m_mainForm.ShowSwitchViewButton = true;
                }
                return;
            }

            if (!m_mainForm.ShowSwitchViewButton)
            {
                return;
            }

            m_mainForm.ShowSwitchViewButton = false;
            if (IsInXSView)
            {
                _currentMapFrame.BeginInvoke(new EventHandler(AsyncSwitchView));
            }
        }

        /// <summary>
        /// Show the cross section in the cross section map
        /// </summary>
        private void SetXSectionOnMapDB(IGCXSection xSection)
        {
            // A null cross section is ignored, so the map keeps showing its previous cross
            // section.
            if (xSection != null)
            {
                MapManager.GetXSectionMap().SetXSection(xSection);
            }
        }

        protected virtual IGCPoint AdjustToUserElevPref(IGCPoint point)
        {
            // Returns the point unchanged.
            return point;
        }

        /// <summary>
        /// Return true only if the shot location is valid
        /// must also determine whether or not the point is stakeable
        /// </summary>
        /// <param name="shotLoc"></param>
        /// <returns></returns>
        protected virtual bool IsShotStakeable(NLLocation shotLoc)
        {
            // Without a road model nothing is stakeable; otherwise the road model decides.
            if (RoadModel == null)
            {
                return false;
            }

            return (RoadModel.IsPointStakeable(shotLoc));
        }

        /// <summary>
        /// Shows the Road Stakeout Report Workflow
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShowReportWorkflow(NLLocation shotLoc)
        {
            // Clears the stake name and code and records the top of stake and the measured station
            // and offset of the shot on the model. It then builds a report and runs the diagram or
            // plain report workflow. Cancelling that workflow, or the optional attribute editing,
            // returns false before anything is logged. On success the chosen name, code and FXL
            // attributes are stored on the model and the report is written to the task log.
            StationPoint stationPoint = null;
            double dOffset = 0;
            string strEmptyCode = string.Empty;
            RoadModel.StakePtName = NLSmartString.Empty;
            RoadModel.StakePtCode = NLSmartString.FromFixedText(strEmptyCode);
            RoadModel.TopOfStake = m_topOfStakeElevation;

            // Read the current rover position
            m_alignment.GetStationOffsetOfPoint(shotLoc, out stationPoint, out dOffset, false);

            RoadModel.MeasuredStation = stationPoint;
            RoadModel.MeasuredStationOffset = dOffset;

            using (Report report = RoadModel.GenerateReport(shotLoc))
            {
                IWorkflow workflow = report.HasDiagram ? WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Diagram_Report) :
                    WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Report);
                workflow.Args.SetData(WorkflowArgNames.STAKEOUT_POINT_NAME, RoadModel.StakePtName);
                workflow.Args.SetData(XorStringDecoder.Decode("", 58117), RoadModel.StakePtCode);
                if (StakeMarkingWorkflowArgs.UseDesignName.IntValue == 0)
                {
                    // When UseDesignName is 0, the code already held in the report workflow
                    // arguments replaces the model's code.
                    RoadModel.StakePtCode = workflow.Args.GetData(WorkflowArgNames.STAKEOUT_POINT_CODE) as NLSmartString;
                }
                workflow.Args.SetData(WorkflowArgNames.STAKEOUT_POINT_CODE, RoadModel.StakePtCode);

                workflow.Args.SetData(WorkflowArgNames.NEW_ROAD_STAKEOUT_POINT_NAME, NLSmartString.FromFixedText(DesignPointName));
                workflow.Args.SetData(WorkflowArgNames.STAKEOUT_REPORT_MASK, GetReportItems);
                workflow.Args.SetData(XorStringDecoder.Decode("", 63112), report);
                workflow.Args.SetData(XorStringDecoder.Decode("", 59081), RoadModel);
                workflow.Args.SetData(XorStringDecoder.Decode("", 59158), shotLoc);

                if (!ExecuteWorkflow(workflow))
                {
                    report.Dispose();
                    return false;
                }

                RoadModel.StakePtName = workflow.Args.GetData(WorkflowArgNames.STAKEOUT_POINT_NAME) as NLSmartString;
                RoadModel.StakePtCode = workflow.Args.GetData(WorkflowArgNames.STAKEOUT_POINT_CODE) as NLSmartString;
                // The FXL attribute argument is cleared so an earlier selection is not reused. It
                // is set again only when the code is found in the FXL file.
                workflow.Args.SetData(WorkflowArgNames.FXLCODE_KEY, null);

                if (!StakeMarkingWorkflowArgs.LastStkCodeEntered.BoolValue)
                {
                    if (string.IsNullOrEmpty(RoadModel.StakePtCode.ToString()) == false)
                    {
                        FxlCode fxlCode;
                        if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(RoadModel.StakePtCode.ToString(), out fxlCode))
                        {
                            WorkflowArgsQuickModifier argsModifierTemp = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                            argsModifierTemp.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);

                            FxlCodeAttribute fxlAttribute = new FxlCodeAttribute(fxlCode);

                            if (fxlAttribute.GetSupportedAttributeCount() > 0)
                            {
                                // Edit the attributes
                                IWorkflow editAttributesWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SCS900_Edit_FXL_Attributes);
                                editAttributesWorkflow.Args.SetData(WorkflowArgNames.WORKING_ATTRIBUTES, fxlAttribute);

                                if (!ExecuteWorkflow(editAttributesWorkflow))
                                {
                                    report.Dispose();
                                    return false;
                                }
                            }

                            workflow.Args.SetData(WorkflowArgNames.FXLCODE_KEY, fxlAttribute);
                        }
                    }
                }
                RoadModel.FxlAttribute = workflow.Args.GetData(WorkflowArgNames.FXLCODE_KEY) as FxlCodeAttribute;

                // Only log a Stakeout Record if the user has entered a name, which isnt empty
                if (RoadModel.StakePtName != null && !RoadModel.StakePtName.IsEmpty())
                {
                    // The report's staked point group is replaced only for a non-empty name. The
                    // record is logged either way.
                    report.Replace(BaseStakeoutModel.CreateStakedPointNameGroupItem(RoadModel.StakePtName, RoadModel.StakePtCode));
                }

                LogRoadStakeoutRecord(report);
                report.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Log the Road Stakeout Record
        /// </summary>
        /// <param name="report"></param>
        protected void LogRoadStakeoutRecord(Report report)
        {
            // A null report is ignored. Each report group item is copied into a new task log
            // section, which is saved; if no section is returned, nothing is logged.
            if (report == null)
            {
                return;
            }

            IGCTaskSection taskSection = GCDocumentManager.Instance.TaskLogger.StartSection(GetStakeoutReportLogHeader(), LoggerFlags.LogOnStartSection);

            if (taskSection != null)
            {
                foreach (ReportGroupItem item in report.GetReportGroupItems())
                {
                    taskSection.AddReportGroupItem(item);
                }
                taskSection.Save();
            }
        }

        /// <summary>
        /// Write the Stakepoint record to database
        /// </summary>
        /// <param name="rawPos"></param>
        /// <param name="shotLoc"></param>
        /// <returns></returns>
        protected IGCPoint WriteStakePointRecord(IDeviceData rawPos, NLLocation shotLoc)
        {
            // The job point is created at the shot location, named with the model's stake name,
            // inside a batched plan map update. FinishUpdateDrawing runs on both the failure and
            // the success path before the updater is disposed. The save sound plays only on
            // success.
            IGCPoint createdDesignPoint = null;
            using (IGCMapBatchedUpdateDrawing batchUpdator = MapManager.GetPlanMap().CreateJobUpdator())
            {
                batchUpdator.StartUpdateDrawing(null);
                createdDesignPoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(shotLoc, RoadModel.StakePtName.ToString());

                if (!WriteRoadStakeoutPointRecord(createdDesignPoint, rawPos, RoadModel))
                {
                    batchUpdator.FinishUpdateDrawing();
                    return null;
                }

                m_application.SoundManager.PlayAsyncSound(SoundType.JobSaved);
                batchUpdator.FinishUpdateDrawing();
            }

            return createdDesignPoint;
        }

        /// <summary>
        /// Create the placeholder design point for stakeout
        /// </summary>
        /// <param name="name"></param>
        /// <param name="loc"></param>
        /// <returns></returns>
        protected override IGCPoint CreateStakeoutDesignPoint(string name, NLLocation loc)
        {
            // Design points are recorded as high precision coordinate measurements in the measured
            // point data group, with this feature's subtype.
            IGCPoint desPoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(loc, name);
            IShapeAttributeMap attributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(desPoint);
            attributeMap[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.jobPointRecType_CoordinateMeasurement, GetSubType(), jobPrecisionType.jobPrecisionType_High);
            attributeMap[PointAttributes.DataGroup] = jobDataGroup.jobDataGroup_MeasuredPoint;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(desPoint, attributeMap);

            return desPoint;
        }

        /// <summary>
        /// Stake the shot location
        /// </summary>
        protected override IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
        {
            // The shot must be stakeable and the top of stake prompt and report must both be
            // accepted before anything is written. Any refusal returns null.
            if (!IsShotStakeable(shotLocation))
            {
                return null;
            }

            // The top of stake elevation is kept in m_topOfStakeElevation for ShowReportWorkflow
            // to put on the road model.
            if (!PromptForTopOfStakeMeasurement(shotLocation.z, out m_topOfStakeElevation))
            {
                return null;
            }

            if (!ShowReportWorkflow(shotLocation))
            {
                return null;
            }

            return WriteStakePointRecord(rawPos, shotLocation);
        }

        /// <summary>
        /// Write attributes to the point
        /// </summary>
        /// <param name="newPoint"></param>
        /// <param name="rawPos"></param>
        /// <param name="StakeRoadModel"></param>
        /// <returns></returns>
        protected bool WriteRoadStakeoutPointRecord(IGCPoint newPoint, IDeviceData rawPos, IStakeoutRoadModel StakeRoadModel)
        {
            // Fills the staked point's attributes from the road model, creates and links a design
            // point, and appends FXL attributes when present. It returns false only for a null
            // point. The design point and cut/fill tolerance attributes are cast directly, so the
            // model must supply them. Description, top of stake, surface info, measured offset,
            // road feature and hinge point are copied only when present.
            if (newPoint == null)
            {
                return false;
            }

            IShapeAttributeMap attributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(newPoint);

            attributeMap[PointAttributes.DataGroup] = jobDataGroup.jobDataGroup_StakeoutPoint;

            if (StakeRoadModel.GetStakedPtAttribute(PointAttributes.Description) != null)
            {
                attributeMap[PointAttributes.Description] = StakeRoadModel.StakePtCode.ToString();
            }

            JOB_DESIGN_POINT desPt = (JOB_DESIGN_POINT)(StakeRoadModel.GetStakedPtAttribute(PointAttributes.DesignPoint));
            // A missing design point name, or one equal to the staked point's name, is replaced by
            // the next free job point name. The design point therefore never shares the staked
            // point's name.
            if (string.IsNullOrEmpty(desPt.wzDesignPointName) ||
                (desPt.wzDesignPointName == newPoint.Name))
            {
                desPt.wzDesignPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(
                    SCS900ShapeObjectDB.Instance.GetJobPointsLayer().FileName);
            }

            attributeMap[PointAttributes.DesignPoint] = desPt;

            attributeMap[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(GetRecType(), GetSubType(), AddPointToDBWorkflow.GetPrecisionType(rawPos));
            AddPointToDBWorkflow.SaveRawData(rawPos, attributeMap, GetCurrentPoleHeight());
            AddPointToDBWorkflow.SaveWorkOrderAttributes(attributeMap);
            AddPointToDBWorkflow.SaveDeviceDetails(rawPos, attributeMap);
            AddPointToDBWorkflow.SaveWorkingAlignmentInfo(attributeMap, m_alignment);

            // Create the design point
            IGCPoint designPoint = CreateStakeoutDesignPoint(desPt.wzDesignPointName, new NLLocation(desPt.dDesignE, desPt.dDesignN, desPt.dDesignElv));
            // The design point is placed at the design easting, northing and elevation from the
            // design point attribute, then linked to the staked point.
            SCS900ShapeObjectDB.Instance.AddStakeoutPoint(designPoint);

            // Set design Pt to working DB
            SCS900ShapeObjectDB.Instance.LinkDesignAndStakeoutPoint(designPoint, newPoint);

            // Write back additional attributes
            attributeMap[PointAttributes.CutFill] = StakeRoadModel.GetStakedPtAttribute(PointAttributes.CutFill);
            JOB_CUTFILL_TOLERANCE topTol = (JOB_CUTFILL_TOLERANCE)(StakeRoadModel.GetStakedPtAttribute(PointAttributes.CutFillTolerances));
            AddPointToDBWorkflow.SaveCutFillTolerances(attributeMap, topTol.dHighTolerance, topTol.dLowTolerance, topTol.eTolerance);
            AddPointToDBWorkflow.SaveDesignInfo(attributeMap, FeatureID);

            if (StakeRoadModel.GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                attributeMap[PointAttributes.TopOfStakeElv] = StakeRoadModel.GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
            }

            attributeMap[PointAttributes.DesignStationOffset] = StakeRoadModel.GetStakedPtAttribute(PointAttributes.DesignStationOffset);

            // We may not always need the interpreted design elevation: i.e. nearest point snapping
            if (StakeRoadModel.GetStakedPtAttribute(PointAttributes.DesignSurfaceInfo) != null)
            {
                attributeMap[PointAttributes.DesignSurfaceInfo] = StakeRoadModel.GetStakedPtAttribute(PointAttributes.DesignSurfaceInfo);
            }

            if (StakeRoadModel.GetStakedPtAttribute(PointAttributes.MeasuredStationOffset) != null)
            {
                JOB_STATIONOFFSET offset = (JOB_STATIONOFFSET)(StakeRoadModel.GetStakedPtAttribute(PointAttributes.MeasuredStationOffset));
                attributeMap[PointAttributes.MeasuredStationOffset] = offset;
            }

            if (StakeRoadModel.GetStakedPtAttribute(PointAttributes.RoadFeature) != null)
            {
                JOB_ROADWAY_FEATURE roadFeature = (JOB_ROADWAY_FEATURE)(StakeRoadModel.GetStakedPtAttribute(PointAttributes.RoadFeature));
                attributeMap[PointAttributes.RoadFeature] = roadFeature;
            }

            if (StakeRoadModel.GetStakedPtAttribute(PointAttributes.HingePoint) != null)
            {
                JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)(StakeRoadModel.GetStakedPtAttribute(PointAttributes.HingePoint));
                attributeMap[PointAttributes.HingePoint] = hingePt;
            }

            SCS900ShapeObjectDB.Instance.SetAttributeValues(newPoint, attributeMap);

            // The FXL code is attached after the other attributes are stored, and only when the
            // model holds valid attribute data and the job FXL handler is available.
            if (RoadModel.FxlAttribute != null && RoadModel.FxlAttribute.IsDataValid())
            {
                FxlJobFileHandler fxlJobFileHandler =
                    SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
                if (fxlJobFileHandler != null)
                {
                    fxlJobFileHandler.AddFxlCodeToPointRecord((GCJobPoint)(newPoint),
                        RoadModel.FxlAttribute);
                }
            }

            return true;
        }

        /// <summary>
        /// Add the temporary map objects of the current view
        /// </summary>
        protected override void AddTempObjects(NLLocation loc)
        {
            // Nothing is drawn without a current map frame. The cross section view and the plan
            // view each get their own objects.
            if (CurrentMapFrame() == null)
            {
                return;
            }

            if (IsInXSView)
            {
                AddXSectionTempObjects(loc);
                return;
            }

            AddPlanTempObjects(loc);
        }

        /// <summary>
        /// Add the temporary map objects of the plan view
        /// </summary>
        protected virtual void AddPlanTempObjects(NLLocation loc)
        {
            // The tangent line is attempted even without a road model, because
            // AddPlanXSectionTangentLine checks that itself. BestMatch discovery passes the cross
            // section at the user's location to the road model.
            AddPlanXSectionTangentLine(loc);

            if (RoadModel == null)
            {
                return;
            }

            if (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue != (int)DiscoverStakeoutOptions.BestMatch)
            {
                foreach (IMapObject mapObject in RoadModel.GetPlanMapObjects(loc, UIFactory))
                {
                    ((IGCMap)MapManager.GetPlanMap()).GetTemporaryDB().AddTempObject(mapObject);
                }
            }
            else
            {
                foreach (IMapObject mapObject in RoadModel.GetPlanMapObjects(loc, UIFactory, m_currentLocationXSection))
                {
                    ((IGCMap)MapManager.GetPlanMap()).GetTemporaryDB().AddTempObject(mapObject);
                }
            }
        }

        /// <summary>
        /// Add the temporary map objects of the cross section view
        /// </summary>
        protected virtual void AddXSectionTempObjects(NLLocation loc)
        {
            // Mirrors the threshold in DetermineStakeInformation. In fixed interval mode, at 4 or
            // more from the working station, only the cross section at the user's location is
            // drawn, and nothing is drawn when it is null. Otherwise the working station's objects
            // are drawn when a road model exists.
            if (!IsInRandomIntervalMode && !(NLMath.Abs(m_dAheadOrBack) < 4))
            {
                // Far from the working station: draw the cross section at the user location
                if (m_currentLocationXSection != null)
                {
                    foreach (IMapObject mapObject in RoadModel.GetXSectionMapObjects(loc, m_currentLocationXSection, UIFactory))
                    {
                        ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(mapObject);
                    }
                }
                return;
            }

            if (RoadModel != null)
            {
                foreach (IMapObject mapObject in RoadModel.GetXSectionMapObjects(loc, UIFactory))
                {
                    ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(mapObject);
                }
            }
        }

        /// <summary>
        /// Draw the cross section line of the working station towards the user in plan view
        /// </summary>
        protected void AddPlanXSectionTangentLine(NLLocation loc)
        {
            // Drawn only when the selected station equals the working station, meaning the model
            // matches the settings. The line follows the working azimuth when the user lies within
            // 90° of it, and the opposite direction otherwise. Example: azimuth 0.5 and angle to
            // the user 2.0 differ by 1.5 ≤ π/2, so the line uses the azimuth; an angle of 2.2
            // flips it by π.
            if (loc == null || RoadModel == null || RoadModel.WorkingStation == null || RoadModel.WorkingStation.Point == null)
            {
                return;
            }

            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - RoadModel.WorkingStation.Station))
            {
                return;
            }

            double dAngleToUser = NLMath.Mod2PI(NLMath.LineAngle(RoadModel.WorkingStation.Point.x, RoadModel.WorkingStation.Point.y, loc.x, loc.y));
            double dStationAzimuth = NLMath.Mod2PI(RoadModel.WorkingStationAzimuth);
            NLMath.NormalizeAngles(ref dAngleToUser, ref dStationAzimuth);

            if (NLMath.Abs(dAngleToUser - dStationAzimuth) <= Math.PI / 2)
            {
                AddLineToMap(RoadModel.WorkingStation.Point, RoadModel.WorkingStationAzimuth, Color.Gray);
            }
            else
            {
                AddLineToMap(RoadModel.WorkingStation.Point, RoadModel.WorkingStationAzimuth + Math.PI, Color.Gray);
            }
        }

        /// <summary>
        /// Compute the in/out distance of the user along the cross section
        /// </summary>
        protected double ComputeInOrOut(NLLocation stationLoc, NLLocation targetLoc, NLLocation gpsLocOnXSection)
        {
            // Uses three distances between the station, the target and the user's point on the
            // cross section. Example with the station at 0 and the target at 5 on one line: a user
            // at 2 gives +3 (between them). A user at 7 gives -2 (past the target). A user at -1
            // gives -(5+1) = -6 (on the far side of the station). A user on the target gives 0.
            if (stationLoc == null || targetLoc == null || gpsLocOnXSection == null)
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }

            if (!stationLoc.IsValid() || !targetLoc.IsValid() || !gpsLocOnXSection.IsValid())
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }

            double dStationToUser = stationLoc.Inverse(gpsLocOnXSection);
            double dStationToTarget = stationLoc.Inverse(targetLoc);
            double dTargetToUser = targetLoc.Inverse(gpsLocOnXSection);

            if (NLMath.IsZeroDistance(dTargetToUser))
            {
                return 0;
            }

            if (dStationToUser < dTargetToUser && dTargetToUser > dStationToTarget)
            {
                return -(dStationToTarget + dStationToUser);
            }

            if (dStationToUser < dStationToTarget)
            {
                return dTargetToUser;
            }

            return -dTargetToUser;
        }

        protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
        {
            // Road stakeout offers no selected object for COGO.
            selectedObj = null;
            return CogoSettingsArgs.SelectedObjType.None;
        }
        #endregion

        #region StakeoutFeature methods

        /// <summary>
        /// Add the required Left Bars for a StakeoutFeature
        /// </summary>
        protected override void AddLeftBars()
        {
            // The road settings button is created once, with its click handler, and added only
            // when the stakeout module is licensed. The left toolbar is created if needed and is
            // always added to the main form.
            base.AddLeftBars();

            if (m_leftToolBar == null)
            {
                m_leftToolBar = m_UIFactory.GetToolbar();
            }

            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
            {
                if (m_stakeoutRoadSettingsButton == null)
                {
                    m_stakeoutRoadSettingsButton = m_UIFactory.CreateStakeoutRoadSettingsButton();
                    m_stakeoutRoadSettingsButton.Click += new System.EventHandler(m_stakeoutRoadSettingsButton_Click);
                }

                m_leftToolBar.AddControl(m_stakeoutRoadSettingsButton);
            }

            m_mainForm.AddLeftbar(m_leftToolBar);
        }

        /// <summary>
        /// Remove the required Left Bars for a StakeoutFeature
        /// </summary>
        protected override void RemoveLeftBars()
        {
            // The settings button is disposed and cleared, so the next AddLeftBars creates a new
            // one with a fresh handler.
            base.RemoveLeftBars();

            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
            {
                if (m_stakeoutRoadSettingsButton != null)
                {
                    m_stakeoutRoadSettingsButton.Dispose();
                    m_stakeoutRoadSettingsButton = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the same road settings workflow as the context menu item.
        /// </summary>
        protected void m_stakeoutRoadSettingsButton_Click(object sender, EventArgs e)
        {
            ShowRoadSettingsWorkflow();
        }
        #endregion
    }
}
