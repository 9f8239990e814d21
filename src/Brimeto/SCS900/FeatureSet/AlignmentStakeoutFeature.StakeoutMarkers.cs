/*
 * Converts locations between plan and cross-section coordinates for an alignment stakeout and
 * draws the temporary map objects that guide staking. AddTempObjects is the drawing entry point.
 * In cross-section view it calls AddStakeoutMarkers, which picks a profile center, draws the
 * alignment's offset line through AddSelectedLineObjects and may add a guide arrow. In plan view
 * it draws the alignment segment and a guide arrow instead. When the offset is not negligible,
 * conversions depend on CurrentStationPoint, and a null CurrentStationPoint also turns off
 * flashing and hides the switch view button.
 */
namespace Brimeto.SCS900.FeatureSet
{
	using System;
	using System.Drawing;
	using Brimeto.Notelib;
	using Brimeto.SCS900.Framework.Args;
	using Brimeto.SCS900.Framework.Data;
	using Brimeto.SCS900.Framework.Map;
	using Brimeto.SCS900.Navigate;
	using Brimeto.SCS900.FeatureSet;
	using Brimeto.SCS900.UI;
	using Brimeto.SCS900.Framework.WorkflowArgs;
	using Brimeto.SCS900.Data.DataManagement.Workflows;
	using Brimeto.SCS900.Resources;

	internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient, IFeature, IStakeoutFeature, IStakeoutLineFeature, IAlignmentFeature
	{
		#region Common methods
		/// <summary>
		/// Returns false both when the side cannot be determined and when the location lies on the
		/// right.
		/// </summary>
		public virtual bool LocationIsOnLeft(NLLocation loc)
		{
			bool ret;
			NLMath.SideType side;
			ret = PolyAlignment.WhichSideOfAlignment(loc, out  side);
			if (ret != true) return false;

			return side == NLMath.SideType.STST_Left;
		}

		public bool ForPoint
		{
			get { return false; }
		}

		/// <summary>
		/// With a negligible offset the helper converts without a station. Otherwise it needs the
		/// current station point and cachedStation, and null is returned when there is no current
		/// station point.
		/// </summary>
		protected override NLLocation ConvertPlanCoordsToCurrentXS(NLLocation planLoc)
		{
			if (IsOffsetNegligible())
				return stakeHelper.ConvertPlanCoordsToXS(planLoc);

			if (CurrentStationPoint == null)
				return null;

			return stakeHelper.ConvertPlanCoordsToXS(planLoc, CurrentStationPoint.Point, cachedStation);
		}

		protected override NLLocation ConvertMouseXSCoordsToPlan(NLLocation planLoc)
		{
			if (IsOffsetNegligible())
				return stakeHelper.ConvertXSCoordsToPlan(planLoc);

			if (CurrentStationPoint == null)
				return NLLocation.GetInvalidLoc();

			// The design station is set to the current station and the hinge updated before
			// converting, then both are restored, so the stored design station and hinge stay as
			// they were.
			StationPoint savedStation = designStation;
			designStation = CurrentStationPoint;
			UpdateHingeLocation2();

			NLLocation planLocation = stakeHelper.ConvertXSCoordsToPlan(planLoc);

			designStation = savedStation;
			UpdateHingeLocation2();

			return planLocation;
		}

		/// <summary>
		/// Converts with whatever design station and hinge are set at the time, with no swap to the
		/// current station.
		/// </summary>
		protected override NLLocation ConvertXSCoordsToPlan(NLLocation planLoc)
		{
			return stakeHelper.ConvertXSCoordsToPlan(planLoc);
		}

		protected virtual void UpdateFlashBackgrounds()
		{
			// Flashing is turned off when there is no current station or the line is staked at
			// fixed intervals.
			if (CurrentStationPoint == null || true == StakeoutSettingArgs.LineIsFixedInterval.BoolValue)
			{
				flashEnabled = false;

				m_antennaHeightCtrl.FlashBg = false;
				m_designStaCtrl.FlashBg = false;
				m_measuredStaCtrl.FlashBg = false;
				m_measuredOffsetCtrl.FlashBg = false;
				return;
			}

			// Flashes when the current station lies outside the alignment's start and end
			// stations; for example, start 0 and end 500 with current 520 gives true.
			flashEnabled = CurrentStationPoint.Station < PolyAlignment.StartStationPoint.Station || CurrentStationPoint.Station > PolyAlignment.EndStationPoint.Station;

			m_designStaCtrl.FlashBg = flashEnabled;
			m_antennaHeightCtrl.FlashBg = flashEnabled;
			m_measuredStaCtrl.FlashBg = flashEnabled;
			m_measuredOffsetCtrl.FlashBg = flashEnabled;
		}

		protected override void UpdateSwitchViewButton(NLLocation newLoc)
		{
			if (CurrentStationPoint == null)
			{
				// The button is hidden, and if the cross-section view is showing, AsyncSwitchView
				// is queued on the map frame with BeginInvoke.
				if (m_mainForm.ShowSwitchViewButton == true)
				{
                    m_mainForm.ShowSwitchViewButton = false;
                    if (IsInXSView == true)
					    this._currentMapFrame.BeginInvoke(new System.EventHandler(AsyncSwitchView));
				}
				return;
			}

			// The switch view button shall always be shown as we want user able to switch to X view only 
			// in current station.
            if (CurrentStationPoint != null && m_mainForm.ShowSwitchViewButton == false)
            {
                m_mainForm.ShowSwitchViewButton = true;
			}
		}
		#endregion

		#region IStakeoutPointFeature Members

		protected override void AddTempObjects(NLLocation loc)
		{
			// Plan view drawing needs a valid location and a stakeout point, while reference point
			// objects are added in either view, even when loc is null.
			if (IsInXSView == true)
			{
				AddStakeoutMarkers(loc);
			}
			else if (loc != null && loc.IsValid() && m_stakeoutPoint != null)
			{
				DrawAlignmentSegment(loc);
				DrawGuideArrow(loc, m_stakeoutPoint);
			}

			AddReferencePointTempObjects(loc);
		}

		protected virtual bool IsAtReferencePoint(NLLocation loc)
		{
			// Counts as a reference point only in fixed-interval mode, with a current station
			// within 2 of the design station; current 101.5 against design 100 passes, while 102.5
			// fails.
			if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue == false)
				return false;

			if (CurrentStationPoint == null)
				return false;

			if (NLMath.Abs(CurrentStationPoint.Station - designStation.Station) > 2)
				return false;

			return true;
		}

		protected virtual void DrawGuideArrow(NLLocation loc, IGCPoint stakingPoint)
		{
			AddSelectedPointToMap(stakingPoint, Color.LightGreen);

			// The selected point is always added, but the line from loc to it is drawn only in
			// plan view or when the offset is negligible.
			if (IsInXSView == false || IsOffsetNegligible())
			{
				UpdateTempLine(loc, stakingPoint.Location, NLConstants.NL_GREENCOLOR, true);
			}
		}

		/// <summary>
		/// Builds a two-point cross-section line from the converted center, moved back by both
		/// offsets; center (10, 5) with offsets 3 and 1 ends at (7, 4).
		/// </summary>
		private MapPolyline BuildGuideLine(IGCPoint centerPoint, double horizontalOffset, double verticalOffset)
		{
			MapPolyline line = new MapPolyline();
			NLLocation center = ConvertPlanCoordsToCurrentXS(centerPoint.Location);

			line.AddPoint(center);
			line.AddPoint(new NLLocation(center.x - horizontalOffset, center.y - verticalOffset));

			return line;
		}

		private void AddStakeoutMarkers(NLLocation loc)
		{
			// A null loc with a design station marks only the design station point and skips the
			// rest.
			if (loc == null && designStation != null)
			{
				MapPoint point = new MapPoint();
				point.Location = ConvertPlanCoordsToCurrentXS(designStation.Point);
				point.SelectFlag = true;
				point.PointWidth = 2;
				point.Color = Color.Black;
				point.AlwaysDrawFlag = true;
				MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(point);
				return;
			}

			NLLocation currentProfileCenter = null;
			bool isInManualXSView = true;
			// At a reference point the selected section location is the center; otherwise the
			// current station point is, and with neither nothing is drawn.
			if (true == IsAtReferencePoint(loc))
			{
				isInManualXSView = true;
				currentProfileCenter = SectionLocation;
				m_mainForm.SetViewText(SCS900Strings.Lbl_Selected_X_Section);
			}
			else if (CurrentStationPoint == null)
			{
				return;
			}
			else
			{
				isInManualXSView = false;
				currentProfileCenter = CurrentStationPoint.Point;
				m_mainForm.SetViewText(SCS900Strings.Lbl_Current_X_Section);
			}

			AddSelectedLineObjects(loc, currentProfileCenter);

			NLLocation stakeLocation;
			ResolveStakeoutLocation(loc, currentProfileCenter, out stakeLocation);

			// The guide arrow is drawn only in the selected-section case and only when the
			// resolved stake location is 3D.
			if (isInManualXSView)
			{
			    // Add guide arrow
				if (stakeLocation.Is3d())
				{
					DrawGuideArrow(loc, new LocationPoint(stakeLocation));
				}
			}
		}

		protected virtual void AddSelectedLineObjects(NLLocation loc, NLLocation currX)
		{
			double horizontalOffset;
			double verticalOffset;
			double otherValue;
			bool otherFlag;
			// Only the horizontal and vertical offsets from the alignment parameters are used
			// here.
			PolyAlignment.GetParameters(out horizontalOffset, out verticalOffset, out otherValue, out otherFlag);

            // If either offset is non-zero, a light gray guide line with black end markers is
            // drawn; if both are zero, only the center is marked.
            if (false == NLMath.IsZeroDistance(horizontalOffset) || false == NLMath.IsZeroDistance(verticalOffset))
			{
				MapPolyline line1 = BuildGuideLine(new LocationPoint(currX), horizontalOffset, verticalOffset);

				line1.Color = System.Drawing.Color.LightGray;
				line1.SelectFlag = true;
				MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line1);

				foreach (IMapSegment ms_line1 in line1.GetSegments())
				{
					MapPoint mp_line1 = new MapPoint();
					mp_line1.Location = ms_line1.Location1;
					mp_line1.SelectFlag = true;
					mp_line1.PointWidth = 2;
					mp_line1.Color = Color.Black;
					mp_line1.AlwaysDrawFlag = true;
					MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(mp_line1);

					mp_line1 = new MapPoint();
					mp_line1.Location = ms_line1.Location2;
					mp_line1.SelectFlag = true;
					mp_line1.PointWidth = 2;
					mp_line1.Color = Color.Black;
					mp_line1.AlwaysDrawFlag = true;
					MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(mp_line1);
				}
			}
			else
			{
				MapPoint point = new MapPoint();
				// The center is converted here, whereas in the offset branch BuildGuideLine does
				// the conversion itself.
				point.Location = ConvertPlanCoordsToCurrentXS(currX);
				point.SelectFlag = true;
				point.PointWidth = 2;
				point.Color = Color.Black;
				point.AlwaysDrawFlag = true;
				MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(point);
			}
		}
		#endregion
	}
}
