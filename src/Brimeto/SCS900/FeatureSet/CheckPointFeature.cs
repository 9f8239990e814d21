/*
 * Runs the check-point workflow step. On activation it takes the check object handed over by the
 * previous feature, wraps it as a line-point or node check point, picks its inspection collection
 * and marks its design point on the plan map. It then keeps a map guide arrow aimed at that point,
 * and sets up a detail-mode drawing operation that it reuses on later activations. Tap-and-hold
 * works as in the base feature, except that the stakeout, continue-measuring and reference-line
 * menu entries are turned off.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowReport;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.Instrument.BrimetoRC100;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Model;
using Brimeto.SCS900.Shared.Settings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Controls;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.UI.PocketSurvDrawing;
namespace Brimeto.SCS900.FeatureSet
{
	public partial class CheckPointFeature : BaseMeasurePointFeature,IFeature, ICheckPointFeature, ICheckFeature
	{
		/// <summary>
		/// Activate and ReComputeCoverageMapOnActivate branch on this value, so a derived feature
		/// that returns another type changes what they do.
		/// </summary>
		public override FEATURE_TYPE FeatureID
		{
			get 
			{
				return FEATURE_TYPE.FEATURE_CHECK_POINT;
			}
		} 		
		

		#region Variables

		/// <summary>
		/// Set by GetCheckObject or by the CheckPoint setter; while it is null, Activate skips the
		/// design elevation label, the map marker and the choice of collection.
		/// </summary>
		protected IGCCheckPoint m_checkPoint = null;

		/// <summary>
		/// Written only by SetTargetLocation, which runs on each successful GetCheckObject and
		/// again near the end of Activate.
		/// </summary>
		protected NLLocation m_CheckTargetLocation = null;
		private IGCBitmapButtonControl enterButton;
		private IGCBitmapButtonControl measureButton;
		private bool hasOffsetFlag = false;
		/// <summary>
		/// Created on the first Activate and kept for later activations, so its remote-mode flag
		/// reflects the instrument state at that first creation.
		/// </summary>
		private IGCDetailModeDrawOperation detailModeOperation = null;

		protected bool m_noDetailMode = true;
		protected bool m_bIsInternalGps = false;
		protected bool TieMeasurementToLastReport;
		protected CheckMeasurementType m_MeasurementType;

		
		
		protected NLLocation m_LastMeasuredLocation = NLLocation.GetInvalidLoc();	// last measured direction from previous location to current.

		protected double m_dMoveAngle = NLConstants.NL_MISSING_DOUBLE;		// user specified moving angle
		protected double m_dCheckLineMeasuredSlope = NLConstants.NL_MISSING_DOUBLE;// this is the measured slope from previous check point to this check point.
		protected double m_dCheckIntervalLength = NLConstants.NL_MISSING_DOUBLE;	// distance between two check points
		protected double m_dCheckIntervalExtra = NLConstants.NL_MISSING_DOUBLE;	// measured station at design check point minus measured station at point next to design check point

		protected bool m_bAskedForAutoAdvance = false;
		protected bool m_bShouldAutoAdvance = true;
		protected NLSmartString m_sDefaultCollectionName = null;

		protected KeyValuePair<Guid, NLSmartString> m_sCheckReportType;
		protected string m_OperatorNameForInspectionPoint;

		protected double m_dAheadBack = NLConstants.NL_MISSING_DOUBLE;
		protected double m_dInOut =  NLConstants.NL_MISSING_DOUBLE;

		protected SCS900PolyAlignment m_runAlignment = null;
		protected StationPoint m_currentLocationStation = null;

		private string[] extraOptions = new string[0];
		private double? optionalOffset = null;
		private int stepCount = 1;
		private double azimuthRadians = NLConstants.NL_MISSING_DOUBLE;
		/// <summary>
		/// Copy of GlobalData.bMoveBackToLastMeasureFeature taken at the end of each Activate.
		/// </summary>
		private bool moveBackToLastMeasure = false;
		private NLLocation lastShotLocation;
		private ICheckModel checkModel;

		#endregion

		#region Properties
		public IGCCheckPoint CheckPoint
		{
			get { return m_checkPoint; }
			set { m_checkPoint = value; }
		}
		public bool HasOffset
		{
			get { return hasOffsetFlag; }
		}
		protected IGCDetailModeDrawOperation DetailModeDrawOperation
		{
			get { return detailModeOperation; }
		}
		#endregion

		#region Methods
		// Returns selected object
		public override object GetSelectedObject()
		{
			return m_checkPoint;
		}

		public const double DETAILMODE_DISTANCE = 2.0;

		// The key of the inspection results in a check point's additional data (as SaveCheckPoint stores them).
		public const string INSPECTION_RESULT = Brimeto.SCS900.Framework.Util.StringConstants.str_InspectionResultsKey;

		#region ICogoSettingsFeature Members

		/// <summary>
		/// Hands the check point to the cogo settings as a location; selectedObj is null when no
		/// check point exists yet.
		/// </summary>
		protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
		{
			selectedObj = m_checkPoint;
			return CogoSettingsArgs.SelectedObjType.eLocation;
		}

		#endregion

	

		#region ITapAndHold Members

		/// <summary>
		/// Returns without showing a menu when there is no map frame. Only in map-rotate mode is
		/// locGrid filled, from the plan map's current location; otherwise null is passed to the
		/// helper.
		/// </summary>
		protected override void OnTapAndHold(NLLocation locTap)
		{
			IGCMapFrame frame = CurrentMapFrame();
			if (frame == null)
				return;

			NLLocation locGrid = null;
			// Get the current location.
			{
			
				// If we are in map mode, first try to use the map marker instead of current location.
				// the current location displayed on the map could be filtered depending on the current setting.
				if (CurrentMapFrame().Map.MapMode == eMapViewMode.MAP_ROTATE)
				{
					locGrid = ((IGCMap)MapManager.GetPlanMap()).GetCurrentLocation();
				}

			}

			TapHoldHelper.onTapAndHold(locTap, locGrid, CurrentMapFrame(), m_UIFactory,
				(int iCode, Object shObj, NLLocation locTap2) => ProcessTapHold(iCode, shObj, locTap2),
				(int id, object tappedObject) => this.EnableTapHoldOperation(id, tappedObject),
				(tapPoints) => this.FilterPointsFromTapAndHold(tapPoints),
				(tapPoints) => this.FilterLinesFromTapAndHold(tapPoints),
				true);
		}

		/// <summary>
		/// Returns false for exactly eight menu ids and true for every other id.
		/// </summary>
		protected override bool EnableTapHoldOperation(int id, object tappedObject)
		{
			// do not allow stakeout or continue measuring
			if (id == TapHoldHelper.constStakeLine ||
				id == TapHoldHelper.constStakePoint ||
				id == TapHoldHelper.constStakeoutRoadway ||
				id == TapHoldHelper.constStakeRoadSurface ||
				id == TapHoldHelper.constStakeNonRoadSurface ||
				id == TapHoldHelper.constContinueMeasuring ||
				id == TapHoldHelper.constSelectAsReferenceLine ||
				id == TapHoldHelper.constUnselectRefLine)
			{
				return false;
			}

			return true;
		}

		protected override bool ProcessTapHold(int iCode, Object shObj, NLLocation locTap)
		{
			return base.ProcessTapHold(iCode, shObj, locTap);
		}
		/// <summary>
		/// The unselect code clears the reference line. Any other code casts shObj to IGCPolyline,
		/// which gives null for a non-polyline, and passes it to the helper.
		/// </summary>
		public override bool SelectReferenceAlignmentFromTapAndHold(int iCode, Object shObj, NLLocation locTap, bool bPromptForSettings)
		{
			if (iCode == TapHoldHelper.constUnselectRefLine)
			{
				return HandleClearReferenceLine();
			}
			return TapHoldHelper.SelectReferenceLine(MapManager, shObj as IGCPolyline, true, ExecuteWorkflow, bPromptForSettings, UIFactory);
		}

		#endregion

		#region ICheckPointFeature Members
		/// <summary>
		/// Only a previous feature implementing ICheckPointOrLineStartFeature yields a new check
		/// point; otherwise m_checkPoint keeps whatever it held. The result is true whenever
		/// m_checkPoint is non-null afterwards, even if the value was left from before.
		/// </summary>
		protected virtual bool GetCheckObject(IFeature pPreviousMode)
		{
			ICheckPointOrLineStartFeature previousCheckPointFeature = pPreviousMode as ICheckPointOrLineStartFeature;
			if (previousCheckPointFeature != null)
			{
				IGCUtilityNodePoint previousCheckPoint = previousCheckPointFeature.CheckObject as IGCUtilityNodePoint;

				// if previous point is GCJobPoint
				if (previousCheckPoint == null)
				{
					// A check object that is not a utility node point is treated as a job point of
					// a design line.
					GCJobPoint pJobPt = previousCheckPointFeature.CheckObject as GCJobPoint;
					Guid ReportGuid;
					Guid collectionGuid;
					IGCPoint pPoint;
					IGCUtilityLinePolyline pDesignPoint;

					// Overwrites m_sCheckReportType through the out parameter. The check point is
					// built even when the lookup fails.
					bool found = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetDesignPointInfo(pJobPt, out pDesignPoint, out pPoint, out ReportGuid, out collectionGuid, out m_sCheckReportType);
                    m_checkPoint = new LinePtCheckPoint(pDesignPoint, pJobPt, pPoint, ReportGuid, collectionGuid);
					if (!found || m_sCheckReportType.Key == Guid.Empty)
					{
						// fall back to the default collection if no report type is specified
						m_sCheckReportType = m_checkPoint.AllInspectionCollections.FirstOrDefault(IsDefaultCollection);
					}

				}
				else
				{
					Guid ReportGuid;
					Guid collectionGuid;
					Guid checkedPointGuid;
					IGCPoint sourcePoint;

					SCS900ShapeObjectDB.Instance.InspectionDataManager.GetLastCheckedPointForDesign(previousCheckPoint, previousCheckPoint.ObjectGuid, out ReportGuid, out collectionGuid, out checkedPointGuid, out sourcePoint);

                    m_checkPoint = new NodeCheckPoint(previousCheckPoint, sourcePoint, ReportGuid, collectionGuid);

					// Sets a global flag that Activate later reads: a non-empty report guid from
					// the last checked point marks this check as a reinspection.
					if (ReportGuid != Guid.Empty)
					{
						GlobalData.bIsReinspection = true;
					}
					else
					{
						GlobalData.bIsReinspection = false;

					}

				}
			}
			if (m_checkPoint != null)
			{
				SetTargetLocation(GetGuideArrowLocation());
				return true;
			}
			return false;

		}

		

		protected override void OnDesignElevationChange()
		{
		}
		#endregion

		#region IPointStakeoutFeature Members

		/// <summary>
		/// The stop light bar is created once and then reused; the dashboard is refreshed before
		/// the bar is added to the main form.
		/// </summary>
		protected override void AddLeftBars()
		{
			if (MapOptionArgs.ShowLightBar.BoolValue == true)
			{
				// add lightbar
				if (m_stopLightBar == null)
				{
					m_stopLightBar = m_UIFactory.CreateStopLightbar();
				}

				UpdateUtilityDashboard(null, null);
				m_mainForm.AddLightbar(m_stopLightBar);
			}
		}
		
		/// <summary>
		/// Disposes m_lightBar if present and nulls it, so a repeated call finds nothing to
		/// dispose.
		/// </summary>
		protected override void RemoveLeftBars()
		{
			if (m_lightBar != null)
			{
				m_lightBar.Dispose();
				m_lightBar = null;
			}
		}

		#endregion

		#region IFeature Members

		
		/// <summary>
		/// If a cancelled work order led here, switches to measure points and returns true with
		/// bSuccess still true; returns false in every other case.
		/// </summary>
		public override bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess)
		{
			bSuccess = true;

			if (pPreviousMode is OpenWorkOrderFeature)
			{
				OpenWorkOrderFeature workOrderFeature = pPreviousMode as OpenWorkOrderFeature;
				if (workOrderFeature.WasCancelled())
				{
					SwitchMode(FEATURE_TYPE.FEATURE_MEASURE_POINTS);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Aims at the check point's design location, or at an invalid location when no check point
		/// exists.
		/// </summary>
		protected virtual NLLocation GetGuideArrowLocation()
		{
			if (m_checkPoint != null)
			{
				return m_checkPoint.Location;
			}
			return NLLocation.GetInvalidLoc();
		}
		/// <summary>
		/// Fails at once on a null previous feature. The report type is reset to unknown before
		/// GetCheckObject can replace it. base.Activate runs only after the check object is
		/// obtained, and the map and detail-mode setup follow it.
		/// </summary>
		public override bool Activate(IFeature pPreviousMode)
		{	
			if (pPreviousMode == null)
				return false;

			// Reset check report type
			m_sCheckReportType = new KeyValuePair<Guid, NLSmartString>(Guid.Empty, SCS900Strings.Value_UnknownCheckType);

			WorkflowArgsQuickModifier pSelectArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
			pSelectArgs.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)this.FeatureID);

			// A point in GlobalData.NewCheckObject always triggers a fresh lookup. Otherwise no
			// lookup is done when returning from reference-line selection or from a cancelled
			// feature, and the existing check point is kept.
			if (GlobalData.NewCheckObject is IGCPoint )
			{
				if (!GetCheckObject(pPreviousMode))
					return false;
			}
			else
			{
				if (!(pPreviousMode is ISelectReferenceLine))
				{
					if (pPreviousMode.IsCancelled == false)
					{
						if (!GetCheckObject(pPreviousMode))
							return false;
					}
				}
			}

			if (!base.Activate(pPreviousMode))
				return false;

			if (m_checkPoint != null)
			{
				// The two profile feature types show a missing elevation; every other type shows
				// the design point's z, formatted with the horizontal distance formatter.
				if (this.FeatureID != FEATURE_TYPE.FEATURE_OPERATE_ROAD_PROFILE &&
					this.FeatureID != FEATURE_TYPE.FEATURE_OPERATE_STATION_LINEOFFSET_PROFILE)
				{
					m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(m_checkPoint.Location.z));
				}
				else
				{
					m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
				}

				AddSelectedPointToMap( m_checkPoint.DesignPoint, Color.LightGreen);

				if (m_checkPoint.AllInspectionCollections != null)
				{
					if (m_checkPoint.AllInspectionCollections.Count != 0)
					{
						if (m_checkPoint.InspectionCollectionGuid != Guid.Empty)
						{
							// Line points take the check-point collection only when this is not a
							// reinspection, and node points always take it. First throws
							// InvalidOperationException if no collection matches.
							if ((this.m_checkPoint is LinePtCheckPoint && !GlobalData.bIsReinspection) || this.m_checkPoint is NodeCheckPoint)
							{
								m_sCheckReportType = m_checkPoint.AllInspectionCollections.First(IsCheckPointCollection);
								GetFeatureStatusItem1();
							}
						}
					}
				}
				
			}

			SetTargetLocation(GetGuideArrowLocation());

			// Resets the last measured location so that no earlier measurement carries over into
			// this activation.
			m_LastMeasuredLocation = NLLocation.GetInvalidLoc();
			OnDesignElevationChange();

			UpdateTempObjects(null);
			// Clears the cross-section map, and the alignment shape is cleared below.
			MapManager.GetXSectionMap().SetXSection((IGCXSection)null);

			if (detailModeOperation == null)
			{
				bool isRemote = false;
				if (InstrumentsInterface.TheInstruments.ConnectedToInstrument && InstrumentsInterface.TheInstruments.IsInRemoteMode())
					isRemote = true;

				detailModeOperation = UIFactory.CreateDetailModeDrawOperation(isRemote);
				detailModeOperation.CurrentMapFrame = CurrentMapFrame();
			}

			((IGCMap)MapManager.GetPlanMap()).AddDrawingOperations(detailModeOperation);
			MapManager.GetPlanMap().SetAlignmentShape(null, null);

			// save the old value of Move back to last measure feature
			moveBackToLastMeasure = GlobalData.bMoveBackToLastMeasureFeature;

			detailModeOperation.AddEnableDetailModeChangeListener(MapManager.GetPlanMap());

			return true;
		}

		/// <summary>
		/// Recomputes the coverage map only for the profile, road surface and road baseline feature
		/// types, so for FEATURE_CHECK_POINT itself nothing is recomputed.
		/// </summary>
		protected override void ReComputeCoverageMapOnActivate(IFeature pPreviousMode, bool bForceRecompute)
		{
			if (this.FeatureID==FEATURE_TYPE.FEATURE_OPERATE_PROFILE
				|| this.FeatureID==FEATURE_TYPE.FEATURE_OPERATE_ROAD_SURFACE
				|| this.FeatureID==FEATURE_TYPE.FEATURE_OPERATE_ROAD_BASELINE)
			{
				base.ReComputeCoverageMapOnActivate (pPreviousMode, bForceRecompute);
			}
		}


		public override void Init(IApplication application, IGCMapManager mapManager, IFeatureController featureController)
		{
			base.Init(application, mapManager, featureController);
		}



		#endregion

		
		#region Callbacks

		/// <summary>
		/// Stores the target and forwards it to SetMapGuideArrow, so the stored target and the
		/// arrow change together.
		/// </summary>
		protected virtual void SetTargetLocation(NLLocation loc)
		{
			m_CheckTargetLocation = loc;

			// updates map
			SetMapGuideArrow(loc);
		}



		#endregion

		#endregion

		/// <summary>
		/// After base handling, each new angle pair redraws the guide arrow, but only for a
		/// connected instrument without servo.
		/// </summary>
		protected override void OnNewHAVA(double ha, double va)
		{
			base.OnNewHAVA(ha, va);

			if (InstrumentsInterface.TheInstruments.ConnectedToInstrument
				&& !InstrumentsInterface.TheInstruments.HasServo)
			{
				SetMapGuideArrow(GetGuideArrowLocation());
			}

		}

		/// <summary>
		/// The map is always updated. Angles stay missing unless the location is valid and a
		/// non-servo instrument is connected. With detail mode enabled, the location is replaced by
		/// an invalid one; otherwise ha is the last taken horizontal angle and va is the result of
		/// ComputeHAToDesign.
		/// </summary>
		protected virtual void SetMapGuideArrow(NLLocation loc)
		{
			double ha = NLConstants.NL_MISSING_DOUBLE;
			double va = NLConstants.NL_MISSING_DOUBLE;

			if (NLLocation.IsNullOrInvalid(loc) == false
				&& InstrumentsInterface.TheInstruments.ConnectedToInstrument
				&& !InstrumentsInterface.TheInstruments.HasServo)
			{
				if (DetailModeDrawOperation != null
					&& DetailModeDrawOperation.Enable == true)
				{
					loc = NLLocation.GetInvalidLoc();
				}
				else
				{
					ha = InstrumentsInterface.TheInstruments.LastTakenHAngle;
					va = InstrumentsInterface.TheInstruments.ComputeHAToDesign(loc);
				}
			}

			// measured position or design location for computing ha va in video display mode.
			MapManager.GetPlanMap().SetGuideArrow(loc,ha, va);
		}
	}
}
