/*
 * Refreshes the offset readouts on the measure top bars, sends measure-mode changes and
 * surface-offset taps to their handlers, activates the feature, and computes a location offset
 * from a reference point. The location-based UpdateOffsetTopBars reads the current stakeout
 * settings and passes them to the four-value overload, which picks a direction image from each
 * sign and shows only the magnitude. Activate runs in a fixed order: reference alignment, base
 * activation, road alignment setup when coming from a work-order feature, draw operations,
 * activation tasks, then contour and coverage-map work.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Appearance;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Map.UserActions;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map.Operations;
using Brimeto.SCS900.Map.Primitives;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Framework.Api;
using System.Linq;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
	public partial class BaseMeasurePointFeature : BaseMeasureFeature
	{
		/// <summary>
		/// The sign of each offset picks the image and the text shows the absolute value. Zero
		/// counts as right for the horizontal offset (only negative is left) but as up for the
		/// other three; for example, -0.25 horizontal shows the left image with the text formatted
		/// from 0.25.
		/// </summary>
		protected void UpdateOffsetTopBars(double dHorzOffset, double dVertOffset,
			double dSurfaceOffset, double dSecondSurfaceOffset)
		{
			//update horizontal
			if (dHorzOffset < 0)
			{
				m_lineHOffsetCtrl.SetImage(m_UIFactory.GetOffsetLeftImage(), SCSCommonStrings.LeftOffsetImageToolTip);
			}
			else
			{
				m_lineHOffsetCtrl.SetImage(m_UIFactory.GetOffsetRightImage(),
					SCSCommonStrings.RightOffsetImageToolTip);
			}

			m_lineHOffsetCtrl.Text = FormatHorizontalDistance(NLMath.Abs(dHorzOffset), false, false);

			//update Vertical
			if (dVertOffset >= 0)
			{
				m_lineVOffsetCtrl.SetImage(m_UIFactory.GetOffsetUpImage(), SCSCommonStrings.UpOffsetImageToolTip);
			}
			else
			{
				m_lineVOffsetCtrl.SetImage(m_UIFactory.GetOffsetDownImage(),
					SCSCommonStrings.DownOffsetImageToolTip);
			}

			m_lineVOffsetCtrl.Text = FormatVerticalDistance(NLMath.Abs(dVertOffset), false, false);

			//update surface
			if (dSurfaceOffset >= 0)
			{
				m_surfaceOffsetCtrl.SetImage(m_UIFactory.GetOffsetSurfaceUpImage(),
					SCSCommonStrings.CSSpecificOffsetUpImageToolTip);
			}
			else
			{
				m_surfaceOffsetCtrl.SetImage(m_UIFactory.GetOffsetSurfaceDownImage(),
					SCSCommonStrings.CSSpecificOffsetDownImageToolTip);
			}

			m_surfaceOffsetCtrl.Text = FormatVerticalDistance(NLMath.Abs(dSurfaceOffset), false, false);

			//update second surface offset
			if (dSecondSurfaceOffset >= 0)
			{
				m_secondSurfaceOffsetCtrl.SetImage(m_UIFactory.GetOffsetSurfaceUpImage(),
					SCSCommonStrings.SecondDesignOffsetUpImageToolTip);
			}
			else
			{
				m_secondSurfaceOffsetCtrl.SetImage(m_UIFactory.GetOffsetSurfaceDownImage(),
					SCSCommonStrings.SecondDesignOffsetDownImageToolTip);
			}

			// The second-surface bar is the only one whose formatted distance is wrapped in the
			// SecondDesignElevationDiff fixed text.
			m_secondSurfaceOffsetCtrl.Text = NLSmartString.FromFixedText(SCSCommonStrings.SecondDesignElevationDiff,
				FormatVerticalDistance(NLMath.Abs(dSecondSurfaceOffset), false, false));
		}

		/// <summary>
		/// On a road design the surface offset comes from the road subgrade setting instead of the
		/// stakeout surface offset. The line offsets and the second-surface offset always come from
		/// the settings args.
		/// </summary>
		protected virtual void UpdateOffsetTopBars(NLLocation currentLoc)
		{
			var surfaceOffset = SCS900ShapeObjectDB.Instance.IsRoadDesign()
				? WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue
				: StakeoutSettingArgs.SurfaceOffset.DoubleValue;
			UpdateOffsetTopBars(
				StakeoutSettingArgs.LineHOffset.DoubleValue,
				StakeoutSettingArgs.LineVOffset.DoubleValue,
				surfaceOffset,
				WorkflowArgs.MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue
				);
		}

		/// <summary>
		/// Every handler is called with null sender and args. Both EZ level modes share one
		/// handler, and unlisted modes leave the current mode state untouched.
		/// </summary>
		private void OnMeasureModeChanged(object sender, EventArgs e)
		{
			switch (m_measureMode)
			{
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_STANDING:
					onChangeToStanding(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_WALKING:
					onChangeToWalking(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_VEHICLE:
					onChangeToVehicle(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_VEHICLE_DYNAMIC_TILT:
					OnChangeToVehicleDynamicTilt(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_STATIC:
					onChangeToStaticMode(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_GPSMEAS_AVERAGE:
					onChangeToAveraging(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_GPSMEAS_DRAVERAGE:
					onChangeToDRAveraging(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_STANDINGDR:
					onChangeToStandingDR(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_BASELINE:
					onChangeToDRTarget(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_SCAN:
					onChangeToScanning(null, null);
					break;
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_EZLEVEL:
				case MEASUREMODE.MEASUREMODE_INSTRMEAS_EZLEVEL_2D:
					onChangeToEZLevel(null, null);
					break;
				default:
					//do nothing
					break;
			}
		}

		private void HandleSecondSurfaceOffset(object sender, EventArgs e)
		{
			onSecondSurface(sender, e);
		}

		/// <summary>
		/// The early return makes road designs go only to the subgrade handler and never to the
		/// surface offset menu.
		/// </summary>
		private void DispatchSurfaceOffsetClicked(object sender, EventArgs e)
		{
			if (SCS900ShapeObjectDB.Instance.IsRoadDesign())
			{
				subgradeOffsetClicked(sender, e);
				return;
			}

			surfaceOffsetMenuClicked(sender, e);
		}

		/// <summary>
		/// The offset type and subgrade are captured before the setup workflow runs so a change can
		/// be detected afterwards.
		/// </summary>
		protected virtual void subgradeOffsetClicked(object sender, EventArgs e)
		{
			var startValue = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
			var startRoadSubgrade = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
			var iWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_ROADMODELING_SGREF_SETUP);
			var keepGoing = ExecuteWorkflow(iWorkflow);
			// A cancelled workflow skips every update, including OnDesignElevationChange.
			if (!keepGoing)
			{
				return;
			}

			OnDesignElevationChange();

			// OnDesignElevationChange has already run, but the coverage and elevation refresh
			// below runs only if the subgrade or the offset type changed. The double comparison is
			// exact.
			if (startRoadSubgrade == StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue
				&& startValue == StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue)
			{
				return;
			}

			// Flags the coverage map for an elevation update and clears its recorded last computed
			// design name before design elevations are recomputed.
			var wfCvUpdate = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ComputeCoverageMapArgs));
			wfCvUpdate.SetBoolValue(MapOptionArgs.CVMap_NeedUpdateElevation, true);
			wfCvUpdate.SetValue(MapOptionArgs.CVMap_LastComputedDesignName, NLSmartString.Empty);
			SCS900ShapeObjectDB.Instance.UpdateDesignElevations();
			// The grid is rebuilt on the plan map only when it is shown.
			if (MapOptionArgs.ShowGrid.BoolValue)
			{
				var refreshGrid =
					WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_RMC_UPDATE_GRID);
				refreshGrid.Args.SetData(MapOptionArgs.ShowGrid, MapManager.GetPlanMap());
				ExecuteWorkflow(refreshGrid);
			}
		}

		protected virtual void OnLineOffsetCtrlClicked(object sender, EventArgs e)
		{
			DoStakeoutLineSettings();
		}

		protected override void AddTopControls()
		{
			SetEnterKeyText();
			PopulateTopBars(TopbarSettingsArg.MeasureFirstTopbar, TopbarSettingsArg.MeasureSecondTopbar);
		}

		/// <summary>
		/// Returns false as soon as the reference alignment or base activation fails, before any
		/// draw operations are added.
		/// </summary>
		public override bool Activate(IFeature pPreviousMode)
		{
			if (!SetReferenceAlignmentOnActivate(pPreviousMode))
			{
				return false;
			}

			if (!base.Activate(pPreviousMode))
			{
				return false;
			}

			if ((pPreviousMode is OpenWorkOrderFeature) || (pPreviousMode is FeatureVariantFortyThree))
			{
				// A cancelled work order re-activates the plan map and adds draw operations. It
				// returns early, skipping activation tasks, contours and the coverage recompute.
				if (pPreviousMode.IsCancelled && pPreviousMode is OpenWorkOrderFeature)
				{
					MapManager.GetPlanMap().Active = true;
					AddLocationDrawOperations();
					return true;
				}

				// With exactly one road polyline, that polyline becomes the map alignment and the
				// global reference line. With more than one, the road modeling feature is stacked
				// and activation returns at once. With none, activation continues without an
				// alignment.
				if (SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().Count() == 1)
				{
					var refPoly = SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().First();
					var vertAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(refPoly);
					var xsectionLines = vertAlignment.GetXSectionLines();
					var tangentStations = vertAlignment.GetTangentStations();
					SetMapAlignment("RoadModeling", refPoly.ConvertToPolySeg(), tangentStations, xsectionLines);
					GlobalData.SetReferenceLine(refPoly, SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(refPoly));
					GlobalData.LastReferenceLine = refPoly;
				}
				else if (SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().Count() > 1)
				{
					StackMode(FEATURE_TYPE.FEATURE_TYPE_ROAD_MODELING);
					return true;
				}
			}
			AddLocationDrawOperations();

			if (!DoActivationTasks())

			{
				return false;
			}

			// Low-power and connection-lost receiver actions are switched off while contours and
			// the coverage map are computed, then switched back on.
			GPSInterface.TheReceivers.EnablePowerLowWarningAction(false);
			GPSInterface.TheReceivers.EnableConnectionLostAction(false);
			if (((pPreviousMode is OpenWorkOrderFeature) || (pPreviousMode is FeatureVariantFortyThree))
				&& MapOptionArgs.ShowDesignContours.BoolValue)
			{
				GenerateContoursOnActivate();
			}

			ReComputeCoverageMapOnActivate(pPreviousMode, false);
			GPSInterface.TheReceivers.EnablePowerLowWarningAction(true);
			GPSInterface.TheReceivers.EnableConnectionLostAction(true);
			return true;
		}

		/// <summary>
		/// Returns null for a null location and the location unchanged when no reference point is
		/// set. Otherwise it traverses HOffset horizontally and VOffset vertically from the current
		/// location.
		/// </summary>
		protected NLLocation GetOffsetLocation(NLLocation currentLoc)
		{
			if (currentLoc == null)
			{
				return null;
			}
			if (m_referencePoint == null)
			{
				return currentLoc;
			}

			var facingRadAz = 0.0;
			// Each direction value rotates the reference-to-current azimuth by a fixed angle, and
			// the facing flag flips that rotation. For example, direction 2 with facing set
			// subtracts π/2, while direction 0 without facing adds nothing. Any value outside 0 to
			// 3 leaves the rotation at zero.
			switch (OffsetPointWorkflowArgs.OffsetDirection.IntValue)
			{
				case 0:
					facingRadAz = OffsetPointWorkflowArgs.IsFacingPoint.BoolValue ? Math.PI : 0;
					break;
				case 1:
					facingRadAz = OffsetPointWorkflowArgs.IsFacingPoint.BoolValue ? 0 : Math.PI;
					break;
				case 2:
					facingRadAz = OffsetPointWorkflowArgs.IsFacingPoint.BoolValue
									? -(Math.PI / 2.0)
									: (Math.PI / 2.0);
					break;
				case 3:
					facingRadAz = OffsetPointWorkflowArgs.IsFacingPoint.BoolValue
									? (Math.PI / 2.0)
									: -(Math.PI / 2.0);
					break;
			}

			// The initial missing value is overwritten by Inverse's out parameter. The rotation is
			// then added in radians.
			var az = NLConstants.MissingValue;
			m_referencePoint.Location.Inverse(currentLoc, out az);
			az += facingRadAz;
			return currentLoc.Traverse3D(az, OffsetPointWorkflowArgs.HOffset.DoubleValue,
				OffsetPointWorkflowArgs.VOffset.DoubleValue);
		}
	}
}
