/*
 * Runs the road-surface stakeout mode. It gets its road model from a settings workflow and moves
 * the working station through the change-station workflow, trying a UI path first and a discovery
 * path next. Each stake shot becomes a report that goes through the stake-marking workflow, and
 * optionally FXL attribute editing, before it is logged. While the position changes, it refreshes
 * cut/fill, guidance values and temporary plan and cross-section map objects. All of these read
 * the shared RoadModel, m_alignment, m_dAheadOrBack and the random-interval flag.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data.DataManagement;
using static Brimeto.SCS900.FeatureSet.BaseFeature;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	internal class StakeoutRoadFeature2 : BaseStakeoutRoadFeature, IFeature, IAlignmentFeature
	{
		public override FEATURE_TYPE FeatureID
		{
			get
			{
				return FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_ROAD_SURFACE;
			}
		}

		protected override jobPointSubType GetSubType()
		{
			return jobPointSubType.jstRoadPivot;
		}

		/// <summary>
		/// Short-circuits on a null previous mode, so base activation is never attempted without
		/// one; otherwise the result is base's.
		/// </summary>
		public override bool Activate(IFeature pPreviousMode)
		{
			if (pPreviousMode == null || !base.Activate(pPreviousMode))
			{
				return false;
			}
			return true;
		}

		protected override NLSmartString GetStakeoutReportLogHeader()
		{
			return SCS900Strings.Log_StakeRoadSuface;
		}

		/// <summary>
		/// Clears the target location to an invalid location before base deactivation, so no stale
		/// target remains once the mode is left.
		/// </summary>
		public override bool Deactivate(bool bFromWorkflow)
		{
			this.SetTargetLocation(NLLocation.GetInvalidLoc());
			return base.Deactivate(bFromWorkflow);
		}

		/// <summary>
		/// Restores the target to the stake point's location, if a stake point exists, before base
		/// reactivation.
		/// </summary>
		public override bool Reactivate()
		{
			if (this.m_stakeoutPoint != null)
			{
				this.SetTargetLocation(this.m_stakeoutPoint.Location);
			}
			return base.Reactivate();
		}

		/// <summary>
		/// Base items are added first, and then the title is overwritten. The line-station item
		/// appears only in random interval mode when the alignment has no cross-section defined.
		/// </summary>
		protected override void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
		{
			base.GetStakeoutFeatureContextMenuItems(items, ref title);
			title = SCS900Strings.Title_StakeoutLocation;
			if (base.IsInRandomIntervalMode && !base.m_alignment.IsXSectionDefined)
			{
				items.Add(MenuItems.MI_LINESTATION);
			}
		}

		/// <summary>
		/// When the alignment has no cross-section defined, the station-offset entry is replaced by
		/// a station-elevation entry wired to stakeoutNewStation. In every other case base builds
		/// the item.
		/// </summary>
		protected override IGCMenuItem GetMenuItem(MenuItems item)
		{
			if (MenuItems.MI_STATION_OFFSET == item)
			{
				if (!this.m_alignment.IsXSectionDefined)
				{
					return this.m_UIFactory.CreateMenuItem(SCS900Strings.Menu_StationElevation, XorStringDecoder.Decode("°", 58121), 0x7, new EventHandler(this.stakeoutNewStation));
				}
			}
			return base.GetMenuItem(item);
		}

		protected override void UpdateRoadUIOnPositionUpdate(NLLocation newloc)
		{
			base.UpdateRoadUIOnPositionUpdate(newloc);
		}

		/// <summary>
		/// The settings workflow is only created here, not executed; the model is read from its
		/// args. The as-cast gives null when the data is missing or of another type, and the method
		/// then returns false.
		/// </summary>
		protected override bool SetWorkingRoadModel()
		{
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Workflow_ISRoadSurfaceStakeoutSettings);
			this.RoadModel = (workflow.Args.GetData("STAKEOUTROADSURFACE") as IStakeoutRoadSurfaceModel);
			if (this.RoadModel == null)
			{
				return false;
			}
			return true;
		}

		protected override bool DetermineStakeInformation(NLLocation userLoc)
		{
			if (!base.DetermineStakeInformation(userLoc))
			{
				return false;
			}
			return true;
		}

		protected override IGCStatusBarItem GetFeatureStatusItem1()
		{
			return this.m_UIFactory.CreateStakeoutRoadLocationStatusItem(true);
		}

		/// <summary>
		/// The first call runs the UI at the current station; the station the user picked is then
		/// read back from RoadSelectedStation. After that the chain tries the UI path at the new
		/// station, then discovery. When discovery option is 3 in standard mode, the UI runs once
		/// more. Any failure returns early, leaving the model and temp objects unrefreshed.
		/// </summary>
		protected override void stakeoutNewStation(object sender, EventArgs e)
		{
			if (!this.ExecuteChangeStationWorkflow(this.RoadModel.WorkingStation.Station, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.UI, false))
			{
				return;
			}
			double dNewStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;
			if (!this.ExecuteChangeStationWorkflow(dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.UI, true))
			{
				if (!this.ExecuteChangeStationWorkflow(dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.Discovery, false))
				{
					return;
				}
				if (!this.IsInRandomIntervalMode && StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == 3 && !this.ExecuteChangeStationWorkflow(dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.UI, true))
				{
					return;
				}
			}
			this.SetWorkingRoadModel();
			this.UpdateTempObjects(null);
		}

		/// <summary>
		/// Same first UI step as stakeoutNewStation but keeps the current station, then refreshes
		/// the model and temporary objects.
		/// </summary>
		protected override void StaySameStation()
		{
			if (!this.ExecuteChangeStationWorkflow(this.RoadModel.WorkingStation.Station, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.UI, false))
			{
				return;
			}
			this.SetWorkingRoadModel();
			this.UpdateTempObjects(null);
		}

		/// <summary>
		/// A missing station, or one outside the alignment's start–end range, is rejected before
		/// any workflow runs. For example, with an alignment from 0 to 500, a station of 600
		/// returns false. A station equal to the working one returns true with no workflow.
		/// </summary>
		protected override bool AutoChangeWorkingStation(double dNewStation)
		{
			if (dNewStation == NLConstants.MissingValue)
			{
				return false;
			}
			if (dNewStation < this.m_alignment.StartStationPoint.Station || dNewStation > this.m_alignment.EndStationPoint.Station)
			{
				return false;
			}
			if (dNewStation == this.RoadModel.WorkingStation.Station)
			{
				return true;
			}
			if (!this.ExecuteChangeStationWorkflow(dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.UI, true))
			{
				if (!this.ExecuteChangeStationWorkflow(dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.Discovery, false))
				{
					// If both the UI and discovery paths fail, the station parameter is set back
					// to the current working station before returning false.
					this.ChangeStationParam(this.RoadModel.WorkingStation.Station);
					return false;
				}
				if (!this.IsInRandomIntervalMode && StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == 3 && !this.ExecuteChangeStationWorkflow(dNewStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.UI, true))
				{
					return false;
				}
			}
			// Unlike stakeoutNewStation, success here only refreshes the road model; temporary
			// objects are not rebuilt.
			this.SetWorkingRoadModel();
			return true;
		}

		/// <summary>
		/// Measured station and offset come from projecting the shot onto the alignment, and the
		/// report is built in the current interval mode. Returns false if the marking workflow or
		/// the attribute editor is cancelled, and true after the record is logged.
		/// </summary>
		protected override bool ShowReportWorkflow(NLLocation shotLoc)
		{
			this.RoadModel.StakePtName = NLSmartString.Empty;
			StationPoint stationPoint;
			double offset;
			this.m_alignment.GetStationOffsetOfPoint(shotLoc, out stationPoint, out offset, false);
			this.RoadModel.MeasuredStation = stationPoint;
			this.RoadModel.MeasuredStationOffset = offset;
			this.RoadModel.StakePtCode = NLSmartString.FromFixedText(string.Empty);
			this.RoadModel.TopOfStake = this.m_topOfStakeElevation;
			Report stakeReport = ((IStakeoutRoadSurfaceModel)this.RoadModel).GenerateReport(shotLoc, this.IsInRandomIntervalMode ? StakeIntervalMode.RandomMode : StakeIntervalMode.StandardMode);
			bool result;
			try
			{
				// The graphic variant of the marking workflow is chosen only when the report has a
				// diagram.
				IWorkflow workflow = ((!stakeReport.HasDiagram) ? WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Workflow_NLStakeMarking) : WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Workflow_NLStakeMarkingWithGraphic));
				workflow.Args.SetData("STAKEPTNAME", ((IStakeoutModel)this.RoadModel).StakePtName);
				workflow.Args.SetData("USEDESIGNNAME", ((IStakeoutModel)this.RoadModel).StakePtCode);
				// When UseDesignName is 0, the code is first taken from whatever FXLCODE the
				// workflow args already hold, and that value is then written back.
				if (StakeMarkingWorkflowArgs.UseDesignName.IntValue == 0)
				{
					this.RoadModel.StakePtCode = (workflow.Args.GetData("FXLCODE") as NLSmartString);
				}
				workflow.Args.SetData("FXLCODE", ((IStakeoutModel)this.RoadModel).StakePtCode);
				workflow.Args.SetData("STAKEPOINTLOCATION", shotLoc);
				workflow.Args.SetData("REPORT_ITEMS", this.GetReportItems);
				workflow.Args.SetData("STAKEOUT_ROAD_MODEL", this.RoadModel);
				workflow.Args.SetData("REPORT_DIAGRAM", stakeReport);
				workflow.Args.SetData("DESIGNNAME", NLSmartString.FromFixedText(this.DesignPointName));
				if (!this.ExecuteWorkflow(workflow))
				{
					stakeReport.Dispose();
					result = false;
				}
				else
				{
					this.RoadModel.StakePtName = (workflow.Args.GetData("STAKEPTNAME") as NLSmartString);
					this.RoadModel.StakePtCode = (workflow.Args.GetData("FXLCODE") as NLSmartString);
					// Attributes are cleared first, so a value left over from a previous shot is
					// not carried into this record.
					workflow.Args.SetData("FXLATTRIBUTE", null);
					// The attribute lookup runs only when the last-code-entered flag is false and
					// the code is non-empty. The editor opens only if the found code has supported
					// attributes, but the attribute object is stored whether or not the editor
					// ran.
					if (!StakeMarkingWorkflowArgs.LastStkCodeEntered.BoolValue)
					{
						if (!string.IsNullOrEmpty(((IStakeoutModel)this.RoadModel).StakePtCode.ToString()))
						{
							FxlCode fxlcode;
							if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(((IStakeoutModel)this.RoadModel).StakePtCode.ToString(), out fxlcode))
							{
								WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
								workflowArgsQuickModifier.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
								FxlCodeAttribute fxlCodeAttribute = new FxlCodeAttribute(fxlcode);
								if (fxlCodeAttribute.GetSupportedAttributeCount() > 0)
								{
									IWorkflow workflow2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Workflow_NLFxlAttributeEdit);
									workflow2.Args.SetData("FXLATTRIBUTE", fxlCodeAttribute);
									if (!this.ExecuteWorkflow(workflow2))
									{
										stakeReport.Dispose();
										return false;
									}
								}
								workflow.Args.SetData("FXLATTRIBUTE", fxlCodeAttribute);
							}
						}
					}
					// Stays null when no FXL code was matched, because FXLATTRIBUTE was cleared
					// above.
					this.RoadModel.FxlAttribute = (workflow.Args.GetData("FXLATTRIBUTE") as FxlCodeAttribute);
					if (this.RoadModel.StakePtName != null && !this.RoadModel.StakePtName.IsEmpty())
					{
						// The staked-name group in the report is replaced only when the user gave
						// a non-empty name.
						stakeReport.Replace(BaseStakeoutModel.CreateStakedPointNameGroupItem(this.RoadModel.StakePtName, this.RoadModel.StakePtCode));
					}
					this.LogRoadStakeoutRecord(stakeReport);
					stakeReport.Dispose();
					result = true;
				}
			}
			finally
			{
				if (stakeReport != null)
				{
					((IDisposable)stakeReport).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// The second design surface, with its configured offset type and offset, gives
		/// designElevation and the second cut/fill against the measured z.
		/// </summary>
		protected override void SetCutFillItems(NLLocation newLoc)
		{
			double designElevation = NLConstants.MissingValue;
			double cutFill = NLConstants.MissingValue;
			double designDelta = NLConstants.MissingValue;
			double thickness = NLConstants.MissingValue;
			SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref designElevation);
			cutFill = NLMath.ComputeCutFill(designElevation, newLoc.z);
			// Thickness comes from the second surface when it is loaded. Otherwise it comes from
			// the design surface, but only if that surface is a TTM; if not, thickness stays
			// missing.
			if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
			{
				SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref thickness);
			}
			else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded())
			{
				if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
				{
					SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref thickness);
				}
			}
			this.m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, base.FormatHorizontalDistance(designElevation, false, false));
			this.m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, base.FormatHorizontalDistance(thickness, false, false));
			this.m_cutFill2Ctrl.CutFillValueWithParam(cutFill, 2);
			if (this.RoadModel != null)
			{
				// With discovery option 3, the first design elevation and cut/fill are shown as
				// missing. The early return leaves the design-delta control unchanged.
				if (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == 3)
				{
					this.m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
					this.m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.MissingValue, 1);
					return;
				}
				NLLocation stakeoutLoc = ((IStakeoutRoadSurfaceModel)this.RoadModel).GetStakeoutLoc(newLoc, this.IsInRandomIntervalMode ? StakeIntervalMode.RandomMode : StakeIntervalMode.StandardMode);
				// A null or non-3D stakeout location is swapped for an invalid location, so its z
				// flows through as the first elevation and cut/fill.
				if (stakeoutLoc == null || !stakeoutLoc.Is3d())
				{
					stakeoutLoc = NLLocation.GetInvalidLoc();
				}
				double stakeoutCutFill = NLMath.ComputeCutFill(stakeoutLoc.z, newLoc.z);
				this.m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, base.FormatHorizontalDistance(stakeoutLoc.z, false, false));
				this.m_cutFill1Ctrl.CutFillValueWithParam(stakeoutCutFill, 1);
				// Delta is stakeout z minus second-surface elevation, for example 101.20 − 100.85
				// = 0.35. It is left missing if either value is missing.
				if (!NLConstants.IsMissingValue(stakeoutLoc.z) && !NLConstants.IsMissingValue(designElevation))
				{
					designDelta = stakeoutLoc.z - designElevation;
				}
				this.m_designDeltaCtrl.CutFillValueWithParam(designDelta, 3);
			}
		}

		/// <summary>
		/// Handles guidance only when a model exists and the location is valid; otherwise base does
		/// it. In standard mode ahead/back comes from m_dAheadOrBack and in/out is computed against
		/// the working station point and the cross-section tangent. In random mode both are sent as
		/// missing.
		/// </summary>
		protected override void UpdateGuidanceToolBarItemValues(NLLocation newLoc)
		{
			if (this.RoadModel != null)
			{
				if (newLoc.IsValid())
				{
					NLLocation nearestPoint = ((IStakeoutModel)this.RoadModel).GetStakeoutLoc(newLoc);
					if (!this.IsInRandomIntervalMode)
					{
						double leftAheadRightBack = this.m_dAheadOrBack;
						double inOut = base.ComputeInOrOut(base.RoadModel.WorkingStation.Point, nearestPoint, this.m_currentTangentLocOnXSec);
						this.UpdateAheadAndInOut(leftAheadRightBack, inOut);
					}
					else
					{
						this.UpdateAheadAndInOut(NLConstants.MissingValue, NLConstants.MissingValue);
					}
					this.UpdateGoInfo(nearestPoint, newLoc);
					this.UpdateDeltaNEZInfo(nearestPoint, newLoc);
					return;
				}
			}
			base.UpdateGuidanceToolBarItemValues(newLoc);
		}

		/// <summary>
		/// In cross-section view with a map frame, the enter key is always shown. Otherwise it is
		/// shown for a valid location and hidden for an invalid one.
		/// </summary>
		protected override void ToggleEnterKeyIfNeeded(NLLocation newLoc)
		{
			if (this._currentMapFrame != null && this.IsInXSView)
			{
				bool visible = this.EnterKey.Visible;
				if (!visible)
				{
					this.ShowEnterKey();
				}
			}
			else if (newLoc.IsValid())
			{
				if (!this.EnterKey.Visible)
				{
					this.ShowEnterKey();
				}
			}
			else if (this.EnterKey.Visible)
			{
				this.HideEnterKey();
			}
		}

		/// <summary>
		/// The cross-section tangent line is added before the model's plan objects, and it is added
		/// even when there is no road model.
		/// </summary>
		protected override void AddPlanTempObjects(NLLocation loc)
		{
			base.AddPlanXSectionTangentLine(loc);
			if (this.RoadModel != null)
			{
				using (IEnumerator<IMapObject> enumerator = ((IStakeoutRoadSurfaceModel)this.RoadModel).GetPlanMapObjects(loc, UIFactory, (this.IsInRandomIntervalMode ? StakeIntervalMode.RandomMode : StakeIntervalMode.StandardMode)).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IMapObject mapObj = enumerator.Current;
						this.MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapObj);
					}
				}
			}
		}

		protected override void AddXSectionTempObjects(NLLocation loc)
		{
			// Model cross-section objects are used in random mode or when |m_dAheadOrBack| is
			// below 4.0. For example, 3.5 gives model objects and −5.0 falls to base. In this
			// branch a null model adds nothing and base is not called.
			if (this.IsInRandomIntervalMode || Math.Abs(this.m_dAheadOrBack) < 4.0)
			{
				if (this.RoadModel != null)
				{
					using (IEnumerator<IMapObject> enumerator = ((IStakeoutRoadSurfaceModel)this.RoadModel).GetXSectionMapObjects(loc, base.UIFactory, (this.IsInRandomIntervalMode ? StakeIntervalMode.RandomMode : StakeIntervalMode.StandardMode)).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							IMapObject mapObj = enumerator.Current;
							this.MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(mapObj);
						}
					}
				}
				return;
			}
			base.AddXSectionTempObjects(loc);
		}
	}
}
