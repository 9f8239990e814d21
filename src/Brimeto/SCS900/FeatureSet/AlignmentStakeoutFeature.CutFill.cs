/*
 * Works out the elevation, thickness and cut/fill readings shown while a line is staked against an
 * alignment, and writes them to the screen controls each time a new location arrives. Design
 * elevations are read from the design surface, the reference road cross section and the second
 * design surface, and then chosen between by the stake line elevation setting. Helper methods turn
 * a shot and its projection onto a cross section into signed ahead/back and offset distances. The
 * part also fills the stakeout data model with the measured station and offset, and adds or
 * removes the line settings button on the left toolbar.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Stakes a line relative to the design alignment
	/// </summary>
	internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient, IFeature, IStakeoutFeature, IStakeoutLineFeature, IAlignmentFeature
	{
		#region Cut/Fill
		protected override void SetCutFillItems(NLLocation newLoc)
		{
			// Every reading starts as MissingValue, so any reading that cannot be worked out below
			// is still handed to its control as missing.
			double elevationAtDesign = NLConstants.MissingValue, designOffsetElevation= NLConstants.MissingValue, secondDesignElevation = NLConstants.MissingValue, deltaBetweenDesignElevations= NLConstants.MissingValue, cutFill1= NLConstants.MissingValue, cutFill2= NLConstants.MissingValue, thickness= NLConstants.MissingValue;

			if (HasJobOpen())
			{
				// The design readings are only worked out while a job is open; with no job only
				// the later fallbacks can fill them.
				elevationAtDesign = GetElevationAtDesign(newLoc);

				if (GlobalData.HasReferenceRoad && m_currentRefXSection != null)
				{
					StationPoint stationPoint;
					double offset;
					// With a reference road, the shot is projected onto the reference alignment
					// and the z of the current reference cross section at that offset is used; if
					// the projection fails, the value stays missing.
					if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(newLoc, out stationPoint, out offset, false))
						designOffsetElevation = m_currentRefXSection.GetOffsetLoc(offset).z;
				}
				else
					designOffsetElevation = GetDesignOffsetElevation(newLoc);

				SCS900ShapeObjectDB.Instance.GetSecondDesignSurface()
					.GetGradeFromSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref secondDesignElevation);
				// Reading 2 compares the shot z with the second design surface grade, using that
				// surface's own offset type and offset from the measurement settings.
				cutFill2 = NLMath.ComputeCutFill(secondDesignElevation, newLoc.z);
			}

			// The stake line elevation defaults to the design elevation under the shot, and is
			// replaced below only when a line elevation can be applied.
			double stakeLineElevation = elevationAtDesign;

			if (m_stakeoutPoint != null)
			{
				// Taken together, these three tests pass only for STAKEOUT_SMOOTH_LINE, so the
				// other line types keep the design elevation.
				if (FeatureID != FEATURE_TYPE.STAKEOUT_PERPENDICULAR_LINE &&
					FeatureID != FEATURE_TYPE.STAKEOUT_PARALLEL_LINE &&
					FeatureID == FEATURE_TYPE.STAKEOUT_SMOOTH_LINE)
				{
					NLLocation targetDesignPointLoc = ApplyLineElevation(
							new NLLocation(m_stakeoutPoint.Location.x, m_stakeoutPoint.Location.y, elevationAtDesign));
					if (!NLConstants.IsMissingValue(targetDesignPointLoc.z))
					{
						// For the LINE type the vertical line offset is added; for example, a line
						// z of 100.00 with LineVOffset 0.15 gives 100.15.
						if (StakeoutSettingArgs.StakeLineElevation.IntValue == (int)StakeLineElevationType.LINE)
							stakeLineElevation = targetDesignPointLoc.z + StakeoutSettingArgs.LineVOffset.DoubleValue;
						else
							stakeLineElevation = targetDesignPointLoc.z;
					}
				}
			}
			else if (designStation != null)
			{
				// With no stakeout point, the line elevation is taken at the design station's plan
				// position instead.
				NLLocation designPointLoc = ApplyLineElevation(
						new NLLocation(designStation.Point.x, designStation.Point.y, elevationAtDesign));
				if (!NLConstants.IsMissingValue(designPointLoc.z))
				{
					if (StakeoutSettingArgs.StakeLineElevation.IntValue == (int)StakeLineElevationType.LINE)
						stakeLineElevation = designPointLoc.z + StakeoutSettingArgs.LineVOffset.DoubleValue;
					else
						stakeLineElevation = designPointLoc.z;
				}
			}

			// Thickness
			if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
				SCS900ShapeObjectDB.Instance.GetSecondDesignSurface()
					.GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref thickness);
			else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
				SCS900ShapeObjectDB.Instance.GetDesignSurface()
					.GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref thickness);
			else
			{
				// The second surface is tried first, then a TTM design surface; otherwise
				// thickness is the plain height above design, for example 101.20 - 100.00 = 1.20,
				// and needs a 3D shot.
				if (!NLConstants.IsMissingValue(elevationAtDesign) && newLoc.Is3d()) thickness = newLoc.z - elevationAtDesign;
			}

			// Cut/Fill Reading 1
			if (!NLConstants.IsMissingValue(designOffsetElevation) && newLoc.Is3d())
				cutFill1 = newLoc.z - designOffsetElevation;
			else if (StakeoutSettingArgs.StakeLineElevation.IntValue != (int)StakeLineElevationType.DESIGN &&
				StakeoutSettingArgs.StakeLineElevation.IntValue != (int)StakeLineElevationType.DESIGN_MINUS_PAVEMENT)
			{
				// The stake line fallback is used only for line elevation types other than DESIGN
				// and DESIGN_MINUS_PAVEMENT; for those two types reading 1 stays missing when no
				// design offset elevation exists.
				if (!NLConstants.IsMissingValue(stakeLineElevation) && newLoc.Is3d())
					cutFill1 = newLoc.z - stakeLineElevation;
			}

			if (StakeoutSettingArgs.StakeLineElevation.IntValue != (int)StakeLineElevationType.DESIGN &&
				StakeoutSettingArgs.StakeLineElevation.IntValue != (int)StakeLineElevationType.DESIGN_MINUS_PAVEMENT)
			{
				// The elevation shown and the design delta follow the same choice as reading 1, so
				// they both refer to the same design value.
				m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(stakeLineElevation));
				if (!NLConstants.IsMissingValue(stakeLineElevation) && !NLConstants.IsMissingValue(secondDesignElevation))
					deltaBetweenDesignElevations = stakeLineElevation - secondDesignElevation;
			}
			else
			{
				m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(designOffsetElevation));
				if (!NLConstants.IsMissingValue(designOffsetElevation) && !NLConstants.IsMissingValue(secondDesignElevation))
					deltaBetweenDesignElevations = designOffsetElevation - secondDesignElevation;
			}

			// Listeners receive the design offset elevation minus the elevation at design, for
			// example 100.60 - 100.50 = 0.10, only when both are known.
			if (designOffsetElevation != NLConstants.MissingValue && elevationAtDesign != NLConstants.MissingValue)
				OnDesignElevationChange(designOffsetElevation - elevationAtDesign);

			// Display the Controls on the screen
			m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(thickness));
			m_cutFill1Ctrl.CutFillValueWithParam(cutFill1, 1);
			m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(secondDesignElevation));
			m_cutFill2Ctrl.CutFillValueWithParam(cutFill2, 2);
			m_designDeltaCtrl.CutFillValueWithParam(deltaBetweenDesignElevations, 3);
		}
		#endregion

		#region Auto-Calculations
		/// <summary>
		/// Compute ahead or back handle
		/// </summary>
		/// <param name="stationLoc"></param>
		/// <param name="dCrossSectionAngle"></param>
		/// <param name="bIsLeftSideXSection"></param>
		/// <param name="gpsLoc"></param>
		/// <param name="gpsLocOnXSection"></param>
		/// <returns></returns>
		protected virtual double ComputeAheadOrBack(
			NLLocation stationLoc,
			double dCrossSectionAngle,
			bool bIsLeftSideXSection,
			NLLocation gpsLoc,
			NLLocation gpsLocOnXSection)
		{
			// If either location is invalid, the result is MissingValue.
			if (gpsLoc.IsValid() && gpsLocOnXSection.IsValid())
			{
				// The size of the result is the plan distance from the shot to its projection on
				// the cross section; only the sign depends on which side the shot lies.
				double distance = gpsLoc.Inverse(gpsLocOnXSection);

				// compute a fake point on the same angle of the cross section
				var fakeLoc = stationLoc.Traverse2D(dCrossSectionAngle, 100.0);

				// compute if the point is forward or back the cross section. 
				switch (NLMath.SideOfLine(gpsLoc, stationLoc, fakeLoc))
				{
					// A point 100 units along the cross section angle forms a reference line with
					// the station. A shot on its right gives +distance on a right-side section and
					// -distance on a left-side one, so a distance of 2.5 gives 2.5 or -2.5.
					case NLMath.SideType.RIGHT:
						if (bIsLeftSideXSection)
							return -distance;
						return distance;
					case NLMath.SideType.ONTO:
						// delta offset set to 0
						return 0.0;
					// Any side other than RIGHT or ONTO takes the opposite signs from the RIGHT
					// case.
					default:
						if (bIsLeftSideXSection)
							return distance;
						return -distance;
				}
			}
			return NLConstants.MissingValue;
		}

		/// <summary>
		/// Compute the signed offset of the shot from the cross section
		/// </summary>
		/// <param name="stationLoc"></param>
		/// <param name="gpsLoc"></param>
		/// <param name="gpsLocOnXSection"></param>
		/// <returns></returns>
		protected double ComputeSignedOffset(NLLocation stationLoc, NLLocation gpsLoc, NLLocation gpsLocOnXSection)
		{
			// Null or invalid inputs give MissingValue, so callers must test for it before doing
			// arithmetic.
			if (stationLoc == null || gpsLoc == null || gpsLocOnXSection == null)
				return NLConstants.MissingValue;

			if (!(stationLoc.IsValid()) ||
				!(gpsLoc.IsValid()) ||
				!(gpsLocOnXSection.IsValid()))
			{
				// The cross section or either point are not defined.
				return NLConstants.MissingValue;
			}

			double distOffset = stationLoc.Inverse(gpsLocOnXSection);
			double distToShot = stationLoc.Inverse(gpsLoc);
			double distShotToXSection = gpsLoc.Inverse(gpsLocOnXSection);

			// A shot lying on the cross section has an offset of exactly 0.
			if (NLMath.IsZeroDistance(distShotToXSection))
				return 0.0;

			// The sign comes from comparing the three distances. For example, with the station at
			// (0,0), the projection at (1,0) and the shot at (-2,0): 1 < 3 and 3 > 2, so the
			// result is -(2+1) = -3.
			if (distOffset < distShotToXSection && distShotToXSection > distToShot)
				return -(distToShot + distOffset);

			// With the station at (0,0), the projection at (3,0) and the shot at (3,4), the
			// distances are 3, 5 and 4. The first test fails because 4 > 5 is false, and 3 < 5
			// gives +4.
			if (distOffset < distToShot)
				return distShotToXSection;
			return -distShotToXSection;
		}
		#endregion

		#region Data model
		protected override BaseStakeoutModel CreateStakeoutModel()
		{
			// The line model is built around the current stakeout point, with null and true passed
			// as its other two arguments.
			return new StakeoutPointOrLineDataModel(m_stakeoutPoint, null, true);
		}

		protected override void InitDataModel(BaseStakeoutModel dataModel, NLLocation shotLocation)
		{
			base.InitDataModel(dataModel, shotLocation);

			// The model is assumed to be the line model created by CreateStakeoutModel.
			StakeoutPointOrLineDataModel stakeoutLineData = dataModel as StakeoutPointOrLineDataModel;
			double measuredStation = NLConstants.MissingValue;
			double offset = NLConstants.MissingValue;
			StationPoint propPointOnAlignment = null;
			// The shot is projected onto the feature's own alignment. If that fails, the measured
			// station stays missing and the offset is whatever the call leaves in it.
			bool projectLocToAlignment =
				PolyAlignment.GetStationOffsetOfPoint(shotLocation, out propPointOnAlignment, out offset, true);
			if (projectLocToAlignment)
			{
				measuredStation = propPointOnAlignment.Station;
			}

			// With fixed interval staking, the design station is the target station; otherwise it
			// is the station the shot projects to.
			stakeoutLineData.DesignStation = StakeoutSettingArgs.LineIsFixedInterval.BoolValue ? designStation.Station : measuredStation;
			stakeoutLineData.MeasuredStation = measuredStation;
			stakeoutLineData.MeasuredOffset = offset;
		}
		#endregion

		#region Bounding Object
		/// <summary>
		/// True only when every vertex of the line being staked gets a grade from the design
		/// surface. With DESIGN_MINUS_PAVEMENT the offset polyline is checked instead, when one
		/// exists.
		/// </summary>
		private bool IsDesignSurfaceAlongAlignment
		{
			get
			{
				if (PolyAlignment == null)
					return false;

				if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface())
					return false;

				IGCAlignment fakeXSection = PolyAlignment;
				if (fakeXSection.OffsetPolyline != null &&
					StakeoutSettingArgs.StakeLineElevation.IntValue == (int)StakeLineElevationType.DESIGN_MINUS_PAVEMENT)
					fakeXSection = fakeXSection.OffsetPolyline;

				// every vertex of the line must lie on the design surface
				double offsetElevation = NLConstants.MissingValue;
				// The first point of each segment is checked here, and the last segment's end
				// point is checked after the loop.
				for (int i = 0; i < fakeXSection.PolyLine.SegmentCount; i++)
				{
					if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(fakeXSection.PolyLine.GetSegment(i).Point1.Location, (SurfaceOffsetType)StakeoutSettingArgs.SurfaceOffsetType.IntValue, 0.0, ref offsetElevation))
						return false;
				}

				// The last index is taken from fakeXSection's segment count, and the segment is
				// read from fakeXSection.
				if (SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(fakeXSection.PolyLine.GetSegment(fakeXSection.PolyLine.SegmentCount - 1).Point2.Location, (SurfaceOffsetType)StakeoutSettingArgs.SurfaceOffsetType.IntValue, 0.0, ref offsetElevation))
					return true;
				return false;
			}
		}
		#endregion

		#region Event Handler
		protected void OnStakeoutLineSettingsClicked(object sender, EventArgs e)
		{
			DoStakeoutLineSettings();
		}
		#endregion

		#region LeftBar for line
		/// <summary>
		/// Add controls to left bar
		/// </summary>
		protected override void AddLeftBars()
		{
			base.AddLeftBars();
			// The toolbar is created only once and kept between calls.
			if (m_leftToolBar == null)
				m_leftToolBar = m_UIFactory.GetToolbar();

			if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(Framework.Application.SCS900AppModules.Stakeout))
			{
				// The button is created and its Click handler hooked only when no button exists,
				// so repeated calls do not add the handler twice.
				if (m_stakeoutLineSettingsButton == null)
				{
					m_stakeoutLineSettingsButton = m_UIFactory.CreateStakeoutLineSettingsButton();
					m_stakeoutLineSettingsButton.Click += OnStakeoutLineSettingsClicked;
				}
				m_leftToolBar.AddControl(m_stakeoutLineSettingsButton);
			}
			// The toolbar is added to the main form whether or not the module is licensed.
			m_mainForm.AddLeftbar(m_leftToolBar);
		}

		/// <summary>
		/// Remove controls from left bar
		/// </summary>
		protected override void RemoveLeftBars()
		{
			base.RemoveLeftBars();
			// The button is disposed and cleared, so the next AddLeftBars call creates a new one
			// and hooks its handler again.
			if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(Framework.Application.SCS900AppModules.Stakeout))
			{
				if (m_stakeoutLineSettingsButton != null)
				{
					m_stakeoutLineSettingsButton.Dispose();
					m_stakeoutLineSettingsButton = null;
				}
			}
		}
		#endregion
	}
}
