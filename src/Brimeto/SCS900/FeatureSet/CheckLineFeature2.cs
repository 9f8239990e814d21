/*
 * Builds a check-line feature around an offset alignment taken from the inspection data manager's
 * active polyline, and derives a hinge location and azimuth from the design station point.
 * TryCreateAlignment and ApplyAlignmentParameters set up Alignment2, which UpdateHingeFromStation,
 * DoStakeoutLineSettings and the map methods then read, so it must exist before they run.
 * CurrentLocation and AzimuthAngle are filled in lazily by the hinge and azimuth getters whenever
 * CurrentLocation is null. The line-settings workflow repeats until the chosen parameters can be
 * applied. Tap-hold deletes that target the current line, or a point on it, are refused with a
 * warning.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Configuration;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Login;
using Brimeto.SCS900.Data.DataManagement.RTF;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Event;
using Brimeto.SCS900.Framework.Configuration;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.StationSetup;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map.Common;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Workflow.Recorders;
using Position = Brimeto.SCS900.Framework.Position.Position;

namespace Brimeto.SCS900.FeatureSet
{
	internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient, IFeature, IAlignmentFeature, ICheckFeature, ICheckLineFeature
	{
		protected const double DefaultTolerance = 2;

		private bool checkObjectReady;

		protected IGCCheckMeasurementTypeItem MeasurementTypeItem;

		protected IGCUtilityLinePolyline LinePolyline;

		protected SCS900PolyAlignment Alignment2;

		protected NLLocation CurrentLocation;

		/// <summary>
		/// Holds MissingValue until UpdateHingeFromStation runs with a non-null DesignStationPoint,
		/// or until a value is set through Azimuth.
		/// </summary>
		protected double AzimuthAngle = NLConstants.MissingValue;

		protected StakeHelper StakeHelper;

		/// <summary>
		/// True only while DoStakeoutLineSettings is inside its settings loop.
		/// </summary>
		private bool isSettingsApplied;

		protected StationPoint DesignStationPoint;

		protected bool IsActive;

		private bool isPendingUpdate;

		private double CurrentOffset = NLConstants.MissingValue;

		public List<IGCPoint> CollectedPoints = new List<IGCPoint>();

		protected IGCPolyline Polyline;

		protected SCS900Polyline StakeoutPolyline = new SCS900Polyline();

		public IDeviceData DeviceData;

		private IGCPoint currentPoint;

		private SyncDataPoint syncPoint;

        public override FEATURE_TYPE FeatureID => FEATURE_TYPE.FetureID_StakeLine;

        public IGCAlignment Alignment => Alignment2;

		protected virtual bool IsAutoRefresh => true;

		public override object GetSelectedObject()
		{
			return Alignment2;
		}

		/// <summary>
		/// An active feature always passes. Otherwise m_dAheadBack must be present and lie within 2
		/// either way: -1.5 passes, 2.5 fails, and a missing value fails.
		/// </summary>
		public bool IsWithinTolerance()
		{
			bool isActive = IsActive;
			if (isActive)
			{
				return true;
			}
			if (NLConstants.IsMissingValue(m_dAheadBack))
			{
				return false;
			}
			if (Math.Abs(m_dAheadBack) <= 2)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps the IsLeft slope argument straight to a direction: left gives UPHILL, and anything
		/// else gives DOWNHILL.
		/// </summary>
		public SlopeDirectionType Direction
		{
			get
			{
				if (!LineSideSlopeArgs.IsLeft.BoolValue)
				{
					return SlopeDirectionType.DOWNHILL;
				}
				return SlopeDirectionType.UPHILL;
			}
		}

		public CheckLineFeature2()
		{
			// The helper is given this feature as its client. The global flag hides reference-line
			// cross sections from the moment the feature is constructed.
			StakeHelper = new StakeHelper(this);
			GlobalData.bHideRefLineCrossSections = true;
		}

		protected override NLSmartString GetStakeoutReportLogHeader()
		{
			return SCS900Strings.Log_StakeLine;
		}

		protected override void ConfigureTopbars(object sender, EventArgs e)
		{
			// The configure workflow receives the same two topbar settings that AddTopControls
			// populates, so both views stay in step.
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WFT_CHECKLINE_TOPBAR_CONFIGURE);
			workflow.Args.SetData("TopbarSettingsArg_Top_TopBar", TopbarSettingsArg.CheckLineFirstTopbar);
			workflow.Args.SetData("TopbarSettingsArg_Bottom_TopBar", TopbarSettingsArg.CheckLineSecondTopbar);
			ExecuteWorkflow(workflow);
		}

		/// <summary>
		/// Reading the hinge while it is null recomputes it from DesignStationPoint. It can still
		/// return null when no design station point exists. Setting null forces a recompute on the
		/// next read.
		/// </summary>
		public NLLocation HingeLocation
		{
			get
			{
				if (CurrentLocation == null)
				{
					UpdateHingeFromStation();
				}
				return CurrentLocation;
			}
			set
			{
				CurrentLocation = value;
			}
		}

		protected override void AddTopControls()
		{
			SetEnterKeyText();
			PopulateTopBars(TopbarSettingsArg.CheckLineFirstTopbar, TopbarSettingsArg.CheckLineSecondTopbar);
		}

		/// <summary>
		/// The getter recomputes only when the hinge is null, so an azimuth set here stays in force
		/// until the hinge is cleared.
		/// </summary>
		public double Azimuth
		{
			get
			{
				if (CurrentLocation == null)
				{
					UpdateHingeFromStation();
				}
				return AzimuthAngle;
			}
			set
			{
                AzimuthAngle = value;
			}
		}

		/// <summary>
		/// Read-only twin of Azimuth, with the same lazy recompute.
		/// </summary>
		public double AzimuthValue
		{
			get
			{
				if (CurrentLocation == null)
				{
					UpdateHingeFromStation();
				}
				return AzimuthAngle;
			}
		}

        protected override void SetAlignmentOnMap()
		{
			base.SetAlignmentOnMap();
			// For a utility line, its polyline is drawn a second time under the "RefAlignment"
			// key, which DoStakeoutLineSettings later removes and redraws.
			if (SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject is IGCUtilityLinePolyline)
			{
				SetMapAlignment("RefAlignment", SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.ConvertToPolySeg(), null, null);
			}
			UpdateTempObjects(null);
		}

		protected override void DoStakeoutLineSettings()
		{
			// The four current settings are captured first, so a cancelled dialog can put them
			// back.
			NLLocation nLLocation = default(NLLocation);
			double doubleValue = CheckSettingArgs.LineHOffset.DoubleValue;
			double doubleValue2 = CheckSettingArgs.LineVOffset.DoubleValue;
			double doubleValue3 = CheckSettingArgs.LineStartStation.DoubleValue;
			int intValue = CheckSettingArgs.LineGenerateTangents.IntValue;
			isSettingsApplied = true;
			// The dialog repeats until ApplyAlignmentParameters accepts the values. After a
			// cancel, the restored old values are applied, which normally ends the loop.
			while (true)
			{
				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WFT_STAKE_LINE_SETTINGS);
				workflow.Args.SetData("StakeLineNeMode", IsReferenceLine);
				workflow.Args.SetData("StakeLineIs2D", Alignment2.Is2D);
				if (!ExecuteWorkflow(workflow))
				{
					// Cancelled: restore the snapshot taken before the loop.
					WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckSettingArgs));
                    workflowArgsQuickModifier.SetDoubleValue(CheckSettingArgs.LineHOffset, doubleValue);
                    workflowArgsQuickModifier.SetDoubleValue(CheckSettingArgs.LineVOffset, doubleValue2);
                    workflowArgsQuickModifier.SetDoubleValue(CheckSettingArgs.LineStartStation, doubleValue3);
                    workflowArgsQuickModifier.SetIntValue(CheckSettingArgs.LineGenerateTangents, intValue);
				}
				if (ApplyAlignmentParameters())
				{
					break;
				}
			}
			isSettingsApplied = false;
			RemoveMapAlignment("RefAlignment");
			SetAlignmentOnMap();
			// The design point is moved onto the newly offset alignment at the same station with
			// zero offset. This needs DesignStationPoint to be non-null.
			nLLocation = Alignment2.GetOffsetLocToOriginal(DesignStationPoint.Station, 0.0);
			DesignStationPoint = new StationPoint(nLLocation, DesignStationPoint.Station);
			SetTargetLocation(m_checkPoint.Location);
			UpdateTempObjects(null);
		}

		protected virtual void UpdateHingeFromStation()
		{
			if (DesignStationPoint == null)
			{
				return;
			}
			// CurrentLocation is always overwritten here, whatever hinge was set before.
			CurrentLocation = DesignStationPoint.Point;
			Alignment2.GetOffsetLoc(new StationPoint(CurrentLocation, DesignStationPoint.Station), 0.0, out var ptOffsetTangentLoc, out AzimuthAngle);
			// The tangent azimuth is reversed by adding π and wrapping to 0–2π. For example, 0.5
			// rad becomes about 3.642, and 4.0 becomes 7.142 − 2π ≈ 0.858.
			AzimuthAngle = NLMath.Mod2PI(AzimuthAngle + Math.PI);
		}

		protected virtual bool IsReferenceLine => false;

		protected virtual bool ApplyAlignmentParameters()
		{
			SCS900PolyAlignment sCS900PolyAlignment = Alignment2;
			// The previous parameters are kept so that a failed SetParameters can be rolled back.
			sCS900PolyAlignment.GetParameters(out var dHOffset, out var dVOffset, out var dOrigin, out var bGenerateTangents);
			// The station origin always comes from the active polyline. A nonzero tangents setting
			// is read as true.
			if (!Alignment2.SetParameters(CheckSettingArgs.LineHOffset.DoubleValue, CheckSettingArgs.LineVOffset.DoubleValue, SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.StationOrigin, CheckSettingArgs.LineGenerateTangents.IntValue != 0))
			{
				m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_UnableToOffsetSegments);
				Alignment2.SetParameters(dHOffset, dVOffset, dOrigin, bGenerateTangents);
				return false;
			}
			// The station interval changes only after the offsets were accepted.
			Alignment2.StationInterval = CheckSettingArgs.StationInterval.DoubleValue;
			return true;
		}

		/// <summary>
		/// UpdateHingeFromStation replaces the hinge whenever DesignStationPoint exists. keepHinge
		/// therefore only decides whether an old hinge survives when there is no design station
		/// point.
		/// </summary>
		protected void ResetHinge(bool keepHinge)
		{
			if (!keepHinge)
			{
				HingeLocation = null;
			}
			UpdateHingeFromStation();
		}

		/// <summary>
		/// Returns false without building anything when the line or the active run polyline is
		/// missing. Otherwise Alignment2 is built from the active polyline, not from LinePolyline,
		/// and the run alignment from the run polyline. The result is whether the current settings
		/// could be applied.
		/// </summary>
		protected bool TryCreateAlignment()
		{
			if (LinePolyline == null)
			{
				return false;
			}
			if (SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline == null)
			{
				return false;
			}
			Alignment2 = new SCS900PolyAlignment(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline);
			m_runAlignment = new SCS900PolyAlignment(((IGCPolyline)SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline).ConvertToPolySeg());
			return ApplyAlignmentParameters();
		}

		private bool RunStakeoutSettings(IGCAlignment alignment, double station)
		{
			// The selected station is set in the settings arguments before the selection workflow
			// opens, so the workflow starts at that station.
			WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
            workflowArgsQuickModifier.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, station);

			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WFT_STAKE_LINE_SIMPLE_SELECT);
			workflow.Args.SetData("SelectedReferenceLine", LinePolyline);
			workflow.Args.SetData("REFERENCE_LINE_SECNAME", alignment);
			workflow.Args.SetData("Refline_Alignment_List_Arg", IsAutoRefresh);
			if (!ExecuteWorkflow(workflow))
			{
				return false;
			}

			return true;
		}

		protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
		{
			selectedObj = LinePolyline;
			return CogoSettingsArgs.SelectedObjType.RefLine;
		}

		/// <summary>
		/// Returning true marks the tap-hold as handled, which stops deletion of the current line
		/// or of any of its points. Every other code goes to the base class.
		/// </summary>
		protected override bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
		{
			if (iCode == TapHoldHelper.constDeleteLine)
			{
				if (shObj == LinePolyline)
				{
					UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeleteCurrentStakeLine);
					return true;
				}
			}
			else if (iCode == TapHoldHelper.constDeletePoint)
			{
				IGCUtilityLinePolyline iGCUtilityLinePolyline = LinePolyline;
				if (iGCUtilityLinePolyline == null)
				{
					return base.ProcessTapHold(iCode, shObj, locTap);
				}
				int pointIndex = 0;
				while (true)
				{
					// Points are compared by reference, one by one across the whole line.
					bool hasMorePoints = pointIndex < LinePolyline.PointCount;
					if (!hasMorePoints)
					{
						break;
					}
					if (LinePolyline.GetPoint(pointIndex) == shObj)
					{
						UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeletePntOnCurrentStakeLine);
						return true;
					}
					pointIndex++;
				}
			}
			return base.ProcessTapHold(iCode, shObj, locTap);
		}
	}
}
