/*
 * Drives road catch-point stakeout on top of the inherited road stakeout feature.
 * SetWorkingRoadModel reads or builds the catch-point road model from workflow args, and it may
 * run a tie-slope selection first. On each position update, CheckInsideWing decides whether the
 * user is near the working station on the hinge side. If so, guidance, drawing and cut/fill use
 * the model's stakeout location; if not, they use the hinge or the tangent location. A staked shot
 * fills the catch-point settings args and stacks an input-station mode, and Activate picks up the
 * next stake point when that mode returns with success. The working road model,
 * m_currentTangentLocOnXSec, m_dAheadOrBack and m_alignment are shared inherited state read by
 * most members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using RoadSelectionTaskPath = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath;
using StakeRoadDiscoverOp = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp;
namespace Brimeto.SCS900.FeatureSet
{
	internal class StakeoutRoadCatchPointFeature : BaseStakeoutRoadFeature, IFeature, IAlignmentFeature, IStakeoutCatchPointFeature
	{
		/// <summary>
		/// Uses an as-cast, so it yields null whenever the working road model does not implement
		/// IStakeoutCatchPointModel.
		/// </summary>
		public IStakeoutCatchPointModel CatchPointModel
		{
			get { return this.RoadModel as IStakeoutCatchPointModel; }
		}
		/// <summary>
		/// Exposes the inherited move angle unchanged.
		/// </summary>
		public double LastDirectionAngle
		{
			get { return m_dMoveAngle; }
		}
		public override FEATURE_TYPE FeatureID
		{
			get { return FEATURE_TYPE.FEATURE_STAKEOUT_ROAD_CATCHPOINT; }
		}
		/// <summary>
		/// Fails with no previous feature or when base activation fails. Returning from either
		/// input-station mode, which StakePoint stacks, moves on to the next stake point only if
		/// the catch-point success flag is set. Returning from any other mode keeps the current
		/// point.
		/// </summary>
		public override bool Activate(IFeature pPreviousMode)
		{
			if (pPreviousMode == null)
				return false;
			if (!base.Activate(pPreviousMode))
				return false;
			//coming back from the input station modes.
			if (pPreviousMode.FeatureID == FEATURE_TYPE.FEATURE_STAKEOUT_ROAD_CATCHPOINT_INPUT_STATIONMODE
				|| pPreviousMode.FeatureID == FEATURE_TYPE.FEATURE_STAKEOUT_ROAD_INPUT_STATIONMODE)
			{
				if (StakeoutCatchPointSettingWorkflowArgs.StakeCPFeatureSuccess.BoolValue)
					GetNextStakePoint();
			}
			return true;
		}
		protected override jobPointSubType GetSubType()
		{
			return jobPointSubType.PointType_Road_CatchPoint;
		}
		protected override NLSmartString GetStakeoutReportLogHeader()
		{
			return SCS900Strings.Log_StakeRoadCatchPoint;
		}
		/// <summary>
		/// The tie-slope selection entry is appended after the base items, so it is listed last.
		/// </summary>
		protected override void GetStakeoutFeatureContextMenuItems(List<BaseFeature.MenuItems> items, ref NLSmartString title)
		{
			base.GetStakeoutFeatureContextMenuItems(items, ref title);
			items.Add(MenuItems.MI_ROAD_XSECTION_CATCHPOINT);
		}
		/// <summary>
		/// Appends the catch-point marking settings entry after the base settings items.
		/// </summary>
		protected override void GetSettingsContextMenuItems(List<BaseFeature.MenuItems> items)
		{
			base.GetSettingsContextMenuItems(items);
			items.Add(MenuItems.MI_STAKEOUT_CATCHPOINT_SETTINGS);
		}
		/// <summary>
		/// Builds the two catch-point menu items and wires them to OnTieSlopeSelected and
		/// OpenCatchPointWorkflow; every other item is delegated to the base class.
		/// </summary>
		protected override IGCMenuItem GetRoadStakeoutMenuItem(MenuItems item)
		{
			switch (item)
			{
				case MenuItems.MI_ROAD_XSECTION_CATCHPOINT:
					{
						return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Road_TieSlope_Selection,
							XorStringDecoder.Decode("", 62514), 9, new EventHandler(OnTieSlopeSelected));
					}
				case MenuItems.MI_STAKEOUT_CATCHPOINT_SETTINGS:
					{
						return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_CatchPointMarking,
								XorStringDecoder.Decode("", 61250), 9, new EventHandler(OpenCatchPointWorkflow));
					}
				default:
					return base.GetRoadStakeoutMenuItem(item);
			}
		}
		/// <summary>
		/// With a defined cross section the base class restakes the station. Otherwise a
		/// change-station workflow at the working station picks the closest cross section, and if
		/// it fails the method returns before the model or the map is touched.
		/// </summary>
		protected override void StaySameStation()
		{
			//if the current cross section is available.
			if (m_alignment.IsXSectionDefined)
			{
				// use base class's method.
				base.StaySameStation();
			}
			else
			{
				//get brand new road model for the same station.
				if (!ExecuteChangeStationWorkflow(RoadModel.WorkingStation.Station, RoadSelectionTaskPath.SelectXSectionTask_ClosestXSection, false))
					return;
			}
			// The model is rebuilt from workflow args on both branches, then temporary map objects
			// are refreshed.
			SetWorkingRoadModel();

			UpdateTempObjects(null);
		}
		/// <summary>
		/// Reruns change-station at the current working station; a defined cross section selects
		/// the closest cross section, otherwise the current cross-track is used. A failed workflow
		/// leaves the model and the map as they were.
		/// </summary>
		protected override void stakeoutNewStation(object sender, EventArgs e)
		{
			//if valid current xsection defined
			if (m_alignment.IsXSectionDefined)
			{
				if (!ExecuteChangeStationWorkflow(RoadModel.WorkingStation.Station, RoadSelectionTaskPath.SelectXSectionTask_ClosestXSection, false))
					return;
			}
			// no valid current xsection defined
			else
			{
				if (!ExecuteChangeStationWorkflow(RoadModel.WorkingStation.Station, RoadSelectionTaskPath.SelectXSectionTask_CurrentXTrack, false))
					return;
			}
			SetWorkingRoadModel();
			
			UpdateTempObjects(null);
		}
		protected override void OnDesignElevationChange()
		{
		}
		protected override uint GetReportItems
		{
			get
			{
				// Staking tolerance and target NE are always reported; the on-tolerance flag is
				// added only when stake placement is not stake-to-center.
				uint temp = (uint)(ReportItems.ReportItem_StakingTolerance | ReportItems.ReportItem_TargetNE);
				if ((int)StakePlacementOption.StakeToCenter != StakeoutSettingArgs.StakePlacement.IntValue)
					temp |= (uint)ReportItems.ReportItem_IsOnTol;
				return base.GetReportItems | temp;
			}
		}
		protected override bool DetermineStakeInformation(NLLocation userLoc)
		{
			if (!base.DetermineStakeInformation(userLoc))
				return false;
			return true;
		}
		protected override void UpdateRoadUIOnPositionUpdate(NLLocation newLoc)
		{
			///update the guidance tool bar.
			base.UpdateRoadUIOnPositionUpdate(newLoc);
		}
		/// <summary>
		/// A valid location, outside random interval mode and inside the wing, is projected onto
		/// the working station's cross section; with no working station an invalid location is
		/// returned. Every other case uses the base conversion.
		/// </summary>
		protected override NLLocation ConvertPlanCoordsToCurrentXS(NLLocation planLoc)
		{
			if (planLoc != null && planLoc.IsValid() && !IsInRandomIntervalMode && IsInsideInOut(planLoc))
			{
				if (RoadModel.WorkingStation != null)
					return m_alignment.ConvertPlanCoordsToXS(RoadModel.WorkingStation.Station, planLoc);
				return NLLocation.GetInvalidLoc();
			}
			return base.ConvertPlanCoordsToCurrentXS(planLoc);
		}
		protected override bool SetWorkingRoadModel()
		{
			// The model-creation workflow is only created here to read its args: the model stored
			// there and the current cross section.
			IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_CREATE_STAKEOUT_ROAD_CATCHPOINT_MODEL);
			IStakeoutRoadCatchPointModel roadModel = wf.Args.GetData(StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL) as IStakeoutRoadCatchPointModel;

			IGCXSection xsec = ((StakeoutRoadSettingWorkflowArgs)wf.Args).GetCurrentXSection();
			// Without a current cross section, RoadModel stays unchanged and the call fails.
			if (xsec == null)
				return false;
			// When no model is stored, only the centerline-intersection option builds a new one,
			// and it is written back into the args so later calls reuse it; other options fail.
			if (roadModel == null)
			{
				if ((StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == StakeRoadDiscoverOp.CenterlineInterationOption)
				{
					roadModel = new RoadStakeCatchPointObjModel(xsec);
					RoadModel = roadModel;
					wf.Args.SetData(StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL, roadModel);
					return true;
				}
				return false;
			}
			// A tie slope is selected when the centerline option has no working slope yet, or when
			// the outer segment is used as tie. This happens only if the cross section returns
			// slopes for GetSlopes(1). The model is then re-read from the selection workflow's
			// args.
			if (((StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == StakeRoadDiscoverOp.CenterlineInterationOption
					&& roadModel.WorkingSlope == null)
				|| StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
			{
				if (xsec.GetSlopes(1).Count() > 0)
				{
					wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_TIE_SLOPE);
					wf.Args.SetData(StakeoutRoadCatchPointMODEL.ROAD_SELECTION_TASK_PATH, RoadSelectionTaskPath.SelectXSectionTask_InputMode);
					wf.Args.HideUI = false;
					ExecuteWorkflow(wf);
					roadModel = wf.Args.GetData(StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL) as IStakeoutRoadCatchPointModel;
				}
			}
			RoadModel = roadModel;
			return true;
		}
		protected override IGCStatusBarItem GetFeatureStatusItem1()
		{
			///change the UI to different road stakeout.
			return m_UIFactory.CreateStakeoutRoadCatchPointStatusItem(true);
		}
		/// <summary>
		/// The cross-section map extent is saved first and restored in the finally block, so early
		/// returns and exceptions also restore it, unless the saved extent is null or empty.
		/// </summary>
		protected virtual void OnTieSlopeSelected(object sender, EventArgs e)
		{
			///before the 'tie slope selection', save the current map extent for the next screen display.
			NLExtents oldCutFillMapExtent = m_mapManager.GetXSectionMap().GetCurrentMapExtent();
			try
			{
				IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_TIE_SLOPE);
				// In centerline mode with no cross section at the current location nothing runs.
				// If that cross section has no slopes for GetSlopes(1), the nearest cross section
				// path is chosen; otherwise, and in all other modes, the input-mode path is used.
				if (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == (int)StakeRoadDiscoverOp.CenterlineInterationOption)
				{
					if (m_currentLocationXSection == null)
						return;
					if (m_currentLocationXSection.GetSlopes(1).Count() == 0)
						wf.Args.SetData(StakeoutRoadCatchPointMODEL.ROAD_SELECTION_TASK_PATH, RoadSelectionTaskPath.SelectXSectionTask_NearestXSection);
					else
						wf.Args.SetData(StakeoutRoadCatchPointMODEL.ROAD_SELECTION_TASK_PATH, RoadSelectionTaskPath.SelectXSectionTask_InputMode);
				}
				else
					wf.Args.SetData(StakeoutRoadCatchPointMODEL.ROAD_SELECTION_TASK_PATH, RoadSelectionTaskPath.SelectXSectionTask_InputMode);
				wf.Args.HideUI = false;
				// Only a completed selection rebuilds the model and redraws.
				if (ExecuteWorkflow(wf))
				{
					SetWorkingRoadModel();
					UpdateTempObjects(null);
				}
			}
			finally
			{
				if (oldCutFillMapExtent != null && !oldCutFillMapExtent.IsEmpty())
					m_mapManager.GetXSectionMap().SetCurrentMapExtent(oldCutFillMapExtent);
			}
		}
		/// <summary>
		/// open the catch point workflow.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OpenCatchPointWorkflow(object sender, EventArgs e)
		{
			// Shows the catch-point settings view; its result is ignored.
			IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_STAKEOUT_CATCHPOINT_SETTING_VIEW);
			wf.Args.HideUI = false;
			ExecuteWorkflow(wf);
		}
		protected override void SetCutFillItems(NLLocation newLoc)
		{
			// All outputs start as the missing marker, so any value not computed below displays as
			// missing.
			double cutFill2 = NLConstants.NL_MISSING_DOUBLE;
			double design2Elev = NLConstants.NL_MISSING_DOUBLE;
			double designDev = NLConstants.NL_MISSING_DOUBLE;
			double thickness = NLConstants.NL_MISSING_DOUBLE;

			// Get grade from second surface.
			SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface
				(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
					 MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, out design2Elev);
			// Second-surface elevation and cut/fill are computed and shown before the road model
			// is checked, so they update even without a model.
			cutFill2 = NLMath.ComputeCutFill(design2Elev, newLoc.z);

			//check if second design surface loaded.
			if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
			{
				SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, out thickness);
			}
			else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
			{
				SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, out thickness);
			}
			m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr,
					  FormatHorizontalDistance(design2Elev, false, false));
			m_cutFill2Ctrl.CutFillValueWithParam(cutFill2, 2);
			m_thicknessCtrl.Text =
				SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness,
				FormatHorizontalDistance(thickness, false, false));

			// Without a road model the first design elevation and first cut/fill controls are not
			// updated here.
			if (RoadModel == null)
				return;

			bool singleTieSlope = false;
			// Outside the wing both first-design fields show missing, except when CheckInsideWing
			// reports a single tie slope; in that case the model's cut/fill location is still
			// used.
			if (!CheckInsideWing(newLoc, out singleTieSlope))
			{
				if (!singleTieSlope)
				{
					m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr,
				NLConstants.NL_MISSING_SMARTSTRING);
					m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.NL_MISSING_DOUBLE, 1);
					return;
				}
			}
			NLLocation cutFillLoc1 = ((this.RoadModel as IStakeoutRoadCatchPointModel)).GetCutFillLoc(newLoc);
			// A null or 2D cut/fill location becomes an invalid location, so its z counts as
			// missing in the cut/fill and delta below.
			if (cutFillLoc1 == null || !cutFillLoc1.Is3d())
			{
				cutFillLoc1 = NLLocation.GetInvalidLoc();
			}
			double cutFill1 = NLMath.ComputeCutFill(cutFillLoc1.z, newLoc.z);
			//update both design evelvation and cutfill.
			if (!NLConstants.IsMissingValue(cutFillLoc1.z) && !NLConstants.IsMissingValue(design2Elev))
			{
				designDev = cutFillLoc1.z - design2Elev;
			}
			m_designElevation1Ctrl.Text =
						SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr,
						FormatHorizontalDistance(cutFillLoc1.z, false, false));
			m_cutFill1Ctrl.CutFillValueWithParam(cutFill1, 1);
			m_designDeltaCtrl.CutFillValueWithParam(designDev, 3);
		}
		protected override void ToggleEnterKeyIfNeeded(NLLocation newLoc)
		{
			// Outside the wing the enter key is hidden; inside it the base class decides.
			if (!IsInsideInOut(newLoc))
			{
				HideEnterKey();
				return;
			}
			base.ToggleEnterKeyIfNeeded(newLoc);
		}
		protected override void UpdateGuidanceToolBarItemValues(NLLocation newLoc)
		{
			double inOut = NLConstants.NL_MISSING_DOUBLE;
			// The do/while(false) lets break fall through to base guidance, which covers a missing
			// model, an invalid location and the centerline option.
			do
			{
				IStakeoutRoadModel roadModel = RoadModel;
				if (roadModel == null || !newLoc.IsValid())
					break;
				if (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue != (int)StakeRoadDiscoverOp.CenterlineInterationOption)
				{
					// Inside the wing, guidance targets the model's stakeout location, with in/out
					// computed from the working station point, that location and the tangent
					// location.
					if (IsInsideInOut(newLoc))
					{
						NLLocation stakeoutLoc = roadModel.GetStakeoutLoc(newLoc);
						inOut = ComputeInOrOut(RoadModel.WorkingStation.Point, stakeoutLoc, m_currentTangentLocOnXSec);
						UpdateGoInfo(stakeoutLoc, newLoc);
						UpdateAheadAndInOut(m_dAheadOrBack, inOut);
						UpdateDeltaNEZInfo(stakeoutLoc, newLoc);
						return;
					}
					// Outside the wing, the target is the tangent location when PutInOrOut holds,
					// otherwise the model's hinge location; both paths return without calling the
					// base.
					NLLocation ht = PutInOrOut() ? m_currentTangentLocOnXSec : ((this.RoadModel as IStakeoutRoadCatchPointModel)).HingeLocation;
					double markingInOut = ComputeInOrOut(RoadModel.WorkingStation.Point, ht, m_currentTangentLocOnXSec);
					UpdateGoInfo(ht, newLoc);
					UpdateAheadAndInOut(m_dAheadOrBack, markingInOut);
					UpdateDeltaNEZInfo(ht, newLoc);
					return;
				}
			} while (false);
			base.UpdateGuidanceToolBarItemValues(newLoc);
		}
		/// <summary>
		/// Creates a job point and sets its data group attribute to road catch before writing the
		/// attribute map back.
		/// </summary>
		protected override IGCPoint CreateStakeoutDesignPoint(string name, NLLocation loc)
		{
			IGCPoint pt = SCS900ShapeObjectDB.Instance.CreateJobPoint(loc, name);
			Brimeto.SCS900.Framework.Data.IShapeAttributeMap atts = SCS900ShapeObjectDB.Instance.CreateAttributeMap(pt);
			atts[Brimeto.SCS900.Framework.Data.PointAttributes.DataGroup] = jobDataGroup.STAKEOUT_ROAD_CATCH;
			SCS900ShapeObjectDB.Instance.SetAttributeValues(pt, atts);
			return pt;
		}
		protected override IGCPoint StakePoint(Brimeto.SCS900.Framework.Position.IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
		{
			// Shots that are not stakeable skip all staking steps and the method returns null.
			if (IsShotStakeable(shotLocation))
			{
				// Any-station method: prompts for top of stake, shows the report and writes the
				// record; cancelling either step returns null.
				if (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == (int)StakeCPMethodOption.AnyStation)
				{
					if (PromptForTopOfStakeMeasurement(shotLocation.z, out m_topOfStakeElevation))
					{
						if (ShowReportWorkflow(shotLocation))
							return WriteStakePointRecord(rawPos, shotLocation);
					}
					return null;
				}
				// Input-station method outside random interval mode: the shot is first checked
				// against tolerance at the tangent location, if that location is valid.
				if (!IsInRandomIntervalMode && StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == ((int)StakeCPMethodOption.InputStation))
				{
					bool bResult = false;
					double metricStation;
					double offset;
					if (m_currentTangentLocOnXSec != null && m_currentTangentLocOnXSec.IsValid())
					{
						//Check the nearest station.
						bResult = this.RoadModel.IsStakeoutPointInTolerance(m_currentTangentLocOnXSec, shotLocation, out metricStation, out offset);
					}
					// Out of tolerance, the user is asked whether to move to the shot's nearest
					// station. No returns null. Yes changes station along the current cross-track,
					// rebuilds the model and continues. If that fails, the nearest cross section
					// is tried and null is returned without staking.
					if (!bResult)
					{
						// get the nerest station to current shot location set.
						StationPoint sp;
						double dOffset;
						m_alignment.GetStationOffsetOfPoint(shotLocation, out sp, out dOffset, true);
						double dStation = sp.Station;
						if (UIFactory.ShowMessageBox(SCS900Strings.Title_Info, SCS900Strings.Err_RoadBatterRailCatchOutofTol, MessageBoxType.YesNo) == MessageBoxResultType.No)
							return null;
						if (ExecuteChangeStationWorkflow(dStation, RoadSelectionTaskPath.SelectXSectionTask_CurrentXTrack, true))
							SetWorkingRoadModel();
						else
						{
							if (ExecuteChangeStationWorkflow(dStation, RoadSelectionTaskPath.SelectXSectionTask_NearestXSection, false))
								SetWorkingRoadModel();
							return null;
						}
					}
				}
				// The shot's context is written into the args of a new catch-point settings
				// workflow. This covers station, log header, raw position, location, record types,
				// cross-section plane, topbars and alignment, with the corner and existing-point
				// entries cleared.
				IWorkflow wfReport = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_STAKEOUT_CATCHPOINT_SETTING_VIEW);

				//save last staout station
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTSTATIONLOC, RoadModel.WorkingStation);
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LOG_SECTION, GetStakeoutReportLogHeader());
				//save last rawShot
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTRAWPOS, rawPos);
				//save last Pos
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC, shotLocation);
				//save last LastSubType
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_SUBRECTYPE, GetSubType());
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTXPLANE, this.RoadModel.WorkingXSection.XSectionPlane);
				//select topbar
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR2, TopbarSettingsArg.StakeoutRoadSecondTopbar);
				//select topbar
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR1, TopbarSettingsArg.StakeoutRoadFirstTopbar);
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE, null);
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_EXISTING_POINT, null);
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE, null);
				wfReport.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_RECTYPE, GetRecType());
				wfReport.Args.SetData(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT, m_alignment);
				//return to the input mode if we started from there.
				if (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == (int)StakeCPMethodOption.InputStation)
				{
					StackMode(FEATURE_TYPE.FEATURE_STAKEOUT_ROAD_CATCHPOINT_INPUT_STATIONMODE);
				}
				else
				{
					StackMode(FEATURE_TYPE.FEATURE_STAKEOUT_ROAD_INPUT_STATIONMODE);
				}
			}
			// This path returns no point of its own.
			return null;
		}
		protected override void ToggleDetailModeIfNeeded(NLLocation newLoc)
		{
			//if valid location then the data is being displayed.
			if (newLoc.IsValid())
			{
				//No longer needing to switch to detailView in cp mode
			}
		}
		/// <summary>
		/// Add the temp map obj
		/// </summary>
		/// <param name="loc"></param>
		protected override void AddPlanTempObjects(NLLocation loc)
		{
			if ((StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == StakeRoadDiscoverOp.CenterlineInterationOption)
			{
				base.AddPlanTempObjects(loc);
				return;
			}
			AddPlanXSectionTangentLine(loc);
			if (RoadModel != null)
			{
				if (IsInsideInOut(loc))
				{
					foreach (IMapObject mapObj in (this.RoadModel as IStakeoutRoadCatchPointModel).GetPlanMapObjects(loc, UIFactory, false, true))
					{
						MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapObj);
					}
				}
				else if (PutInOrOut())
				{
					foreach (IMapObject mapObj in (this.RoadModel as IStakeoutRoadCatchPointModel).GetPlanMapObjects(loc, UIFactory, false, m_currentTangentLocOnXSec))
					{
						MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapObj);
					}
				}
				else
				{
					foreach (IMapObject mapObj in (this.RoadModel as IStakeoutRoadCatchPointModel).GetPlanMapObjects(loc, UIFactory, false, false))
					{
						MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapObj);
					}
				}
			}
		}
		/// <summary>
		/// compute if the centerline in/out is less 4m, and the location is inside the wing?
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private bool IsInsideInOut(NLLocation e)
		{
			bool out1 = false;
			return CheckInsideWing(e, out out1);
		}
		/// <summary>
		/// compute if the centerline in/out is less 4m, and the location is inside the wing?
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		private bool CheckInsideWing(NLLocation e, out bool bOut1)
		{
			bool result = false;
			bOut1 = false;
			do
			{
				if ((StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == StakeRoadDiscoverOp.CenterlineInterationOption)
					break;
				if (RoadModel != null &&
					m_currentTangentLocOnXSec != null && m_currentTangentLocOnXSec.IsValid())
				{
					result = (this.RoadModel as IStakeoutRoadCatchPointModel).IsSameSideAsHingePoint(m_currentTangentLocOnXSec);
					if (result)
					{
						//not random interval mode, and the nearest distance is more than 4
						if (!IsInRandomIntervalMode && NLMath.Abs(m_dAheadOrBack) > 4.0)
						{
							result = false;
						}
					}
					if (result)
					{
						NLLocation stakeoutLoc = RoadModel.GetStakeoutLoc(e);
						if (stakeoutLoc != null && stakeoutLoc.IsValid())
						{
							break;
						}
						// Reached only when every earlier test passed but the stakeout location is
						// invalid; the flag then reports whether the model has a single tie slope,
						// and the result stays false.
						bOut1 = (this.RoadModel as IStakeoutRoadCatchPointModel).IsSingleTieSlope();
						result = false;
					}
				}
			} while (false);
			return result;
		}
		/// <summary>
		/// check if the tangent location is on the hinge point side and not within 4m of the station.
		/// </summary>
		/// <returns></returns>
		private bool PutInOrOut()
		{
			do
			{
				if ((StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == StakeRoadDiscoverOp.CenterlineInterationOption)
					break;
				if (RoadModel != null && m_currentTangentLocOnXSec != null)
				{
					if (m_currentTangentLocOnXSec.IsValid())
					{
						bool result = (this.RoadModel as IStakeoutRoadCatchPointModel).IsSameSideAsHingePoint(m_currentTangentLocOnXSec);
						if (result && !IsInRandomIntervalMode && NLMath.Abs(m_dAheadOrBack) < 4.0)
						{
							result = false;
						}
						return result;
					}
				}
			} while (false);
			return false;
		}
	}
}
