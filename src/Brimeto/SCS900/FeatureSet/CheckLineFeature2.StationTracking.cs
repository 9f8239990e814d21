/*
 * On each position update, projects the receiver location onto Alignment2, or failing that onto
 * the active run alignment, to fill the measured station and offset labels, then derives the
 * design station, refreshes the check point and hands off to the base class.
 * m_currentLocationStation is the shared state: PositionUpdated sets it and the design-station,
 * near-station, cross-section conversion and marker code read it; it is null only when neither
 * projection succeeded, and those readers return early or fall back. Cross-section conversions use
 * the stake helper's own frame when within tolerance, otherwise a frame built from the current
 * station point and CurrentOffset.
 */
using System.Drawing;

using Brimeto.SCS900.Data.DataManagement;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;

using Brimeto.SCS900.Resources;

using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Check line feature that tracks the current station along the alignment and
    /// shows the measured and design stationing while checking.
    /// </summary>
    internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient, IFeature, IAlignmentFeature, ICheckFeature, ICheckLineFeature
    {
        #region Class member functions


        /// <summary>
        /// This function is called when Position is updated
        /// </summary>
        /// <param name="data"></param>
        /// <param name="newLoc"></param>
        /// <param name="lastData"></param>
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            // While settings are being applied the whole update is skipped, base call included, so
            // the labels keep their previous values.
            if (isSettingsApplied) return;

            double offsetDistance;

            if (Alignment2 != null && Alignment2.GetStationOffsetOfPoint(newLoc, out m_currentLocationStation, out offsetDistance, false))
            {
                // Rebuilds the projected point with its elevation adjusted to the user's elevation
                // preference while keeping the same station.
                m_currentLocationStation = new StationPoint(AdjustToUserElevPref(m_currentLocationStation.Point), m_currentLocationStation.Station);

                NLLocation dummyLocation;

                // Only the CurrentOffset output is kept; at zero offset the location itself is
                // discarded. CurrentOffset later drives ConvertPlanCoordsToCurrentXS when outside
                // tolerance.
                Alignment2.GetOffsetLoc(m_currentLocationStation, 0.0, out dummyLocation, out CurrentOffset);
                m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, FormatStation(m_currentLocationStation.Station, Alignment2, false));
                m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(offsetDistance, false, true));
            }
            else if (m_runAlignment != null && m_runAlignment.GetStationOffsetOfPoint(newLoc, out m_currentLocationStation, out offsetDistance, true))
            {
                // The display window is exclusive on both sides: with origin 0 and end 100, a
                // station of -1.9 or 101.9 is shown, while -2.0 or 102.0 shows the missing
                // placeholder.
                if (m_currentLocationStation.Station > SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.StationOrigin - 2.0 &&  // Don't show Station if less than -2
                    m_currentLocationStation.Station < SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.EndStation + 2.0)      // Don't show Station if greater than End+02
                {
                    // Clamps only the displayed text to the origin, e.g. -1.5 shows as 0+00; the
                    // stored m_currentLocationStation keeps the raw -1.5.
                    if (m_currentLocationStation.Station < SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.StationOrigin) // Station less than Station O+00, bumping left.
                    {
                        m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, FormatStation(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.StationOrigin, m_runAlignment, false));
                        m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(offsetDistance, false, true));
                    }
                    else if (m_currentLocationStation.Station > SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.EndStation &&
                        m_currentLocationStation.Station < SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.EndStation + 2.0) // Station End+02, bumping right
                    {
                        // Clamps the displayed station to EndStation; the offset label still shows
                        // the real offset.
                        m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, FormatStation(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.EndStation, m_runAlignment, false));
                        m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(offsetDistance, false, true));
                    }
                    else
                    {
                        m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, FormatStation(m_currentLocationStation.Station, m_runAlignment, false));
                        m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(offsetDistance, false, true));
                    }
                }
                else
                {
                    // Outside the window the labels show placeholders, but
                    // m_currentLocationStation stays set, so design-station and marker code still
                    // use it.
                    m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
                    m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
                }
            }
            else
            {
                m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
                m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, NLConstants.NL_MISSING_SMARTSTRING);

                // Clearing here makes UpdateDesignStation, IsNearCurrentStation and the
                // cross-section conversions bail out until a projection succeeds again.
                m_currentLocationStation = null;
            }

            // Runs after m_currentLocationStation has been stored, because UpdateDesignStation
            // reads it.
            UpdateDesignStation(newLoc);
            UpdateCheckPoint(newLoc);

            base.PositionUpdated(data, lastData, newLoc);
        }

        /// <summary>
        /// This function updates the control which displays the design station and
        /// the design station point.
        /// </summary>
        /// <param name="newLoc">The new Location</param>
        private void UpdateDesignStation(NLLocation newLoc)
        {
            if (m_currentLocationStation == null)
                return;

            // In fixed-interval mode the design station is left as it is, and CurrentLocation and
            // AzimuthAngle are not cleared.
            if (CheckSettingArgs.CheckLineIsFixedInterval.BoolValue)
                return;

            // Clears the current location and azimuth before the design station is recomputed.
            CurrentLocation = null;
            AzimuthAngle = NLConstants.MissingValue;

            // Get station of the current location on the run polyline
            double ptStation = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Station(m_currentLocationStation.Point);

            // The station is taken on the run polyline but checked against the active polyline's
            // range; a missing value or one outside that range snaps to an end. Example: range 0
            // to 100, station 105 snaps to whichever alignment end is horizontally nearer newLoc.
            if (ptStation == NLConstants.MissingValue ||
                ptStation > SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.EndStation ||
                ptStation < SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.StationOrigin)
            {
                // Outside the polyline, use the nearer end of the alignment
                if (Alignment2.EndStationPoint.Point.Inverse(newLoc) < Alignment2.StartStationPoint.Point.Inverse(newLoc))
                {
                    // End wins only when strictly nearer; an equal distance falls through to the
                    // start.
                    ptStation = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.EndStation;
                    DesignStationPoint = new StationPoint(Alignment2.EndStationPoint.Point, ptStation);
                }
                else
                {
                    ptStation = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.StationOrigin;
                    DesignStationPoint = new StationPoint(Alignment2.StartStationPoint.Point, ptStation);
                }
            }
            else
            {
                // Inside the range the design point is the current projected point labelled with
                // the run-polyline station.
                DesignStationPoint = new StationPoint(m_currentLocationStation.Point, ptStation);
            }

            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(DesignStationPoint.Station, Alignment2, false));

            // The hinge is refreshed from the new DesignStationPoint so later cross-section
            // conversions match the displayed design station.
            UpdateHingeFromStation();
        }


        /// <summary>
        /// Function that determines whether the current station is within 2 units
        /// of the design station
        /// </summary>
        /// <param name="loc">Current NLLocation</param>
        /// <returns>true or false whether the current station is near the design station</returns>
        protected virtual bool IsNearCurrentStation(NLLocation loc)
        {
            // Nearness only applies in fixed-interval mode; otherwise the current cross-section is
            // always used.
            if (!CheckSettingArgs.CheckLineIsFixedInterval.BoolValue)
                return false;

            if (m_currentLocationStation == null)
                return false;

            // The 2.0 limit is inclusive: current 102.0 against design 100.0 counts as near, 102.5
            // does not.
            if (NLMath.Abs(m_currentLocationStation.Station - DesignStationPoint.Station) > 2.0)
            {
                return false; // Current station is NOT near the design station
            }

            return true;
        }


        public virtual bool LocationIsOnLeft(NLLocation loc)
        {
            NLMath.SideType sideType;
            // If the side cannot be determined the result is false, so false covers right,
            // undetermined and any non-left side.
            if (Alignment2.WhichSideOfAlignment(loc, out sideType) == false)
                return false;

            return (sideType == NLMath.SideType.LEFT);
        }

        public bool ForPoint
        {
            // This feature always reports false here.
            get { return false; }
        }

        /// <summary>
        /// A helper function to convert a check point position to a map polyline in cross-section coordinates
        /// </summary>
        /// <param name="checkPointPosition">The point to plot</param>
        /// <param name="xShiftFactor">Along the XS axis distance in meters to shift the location</param>
        /// <param name="yShiftFactor">Along the XS axis distance in meters to shift the location</param>
        /// <returns>A MapPolyline from the converted location to the shifted location</returns>
        private MapPolyline BuildOffsetPolyline(IGCPoint checkPointPosition, double xShiftFactor, double yShiftFactor)
        {
            NLLocation loc;

            MapPolyline mapLoc = new MapPolyline();

            loc = ConvertPlanCoordsToCurrentXS(checkPointPosition.Location);


            mapLoc.AddPoint(loc);

            // The second point subtracts both shifts from the converted point, e.g. (5, 3) with
            // shifts 1 and 0.5 gives (4, 2.5).
            mapLoc.AddPoint(new NLLocation(loc.x - xShiftFactor, loc.y - yShiftFactor));


            return mapLoc;
        }

        protected override NLLocation ConvertPlanCoordsToCurrentXS(NLLocation planLoc)
        {
            // Within tolerance the stake helper's own frame is used; otherwise the frame is built
            // from the current station point and CurrentOffset.
            if (IsWithinTolerance())
                return StakeHelper.ConvertPlanCoordsToXS(planLoc);

            // Returns null, whereas the reverse conversion returns an invalid location.
            if (m_currentLocationStation == null)
                return null;

            return StakeHelper.ConvertPlanCoordsToXS(planLoc, m_currentLocationStation.Point, CurrentOffset);
        }

        protected override NLLocation ConvertMouseXSCoordsToPlan(NLLocation planLoc)
        {
            if (IsWithinTolerance())
                return StakeHelper.ConvertXSCoordsToPlan(planLoc);

            if (m_currentLocationStation == null)
                return NLLocation.GetInvalidLoc();

            // Temporarily points DesignStationPoint at the current station and rebuilds the hinge
            // so the helper converts in the current cross-section, then restores both; the restore
            // must follow the conversion or the design station would stay moved.
            StationPoint lastStationPoint = DesignStationPoint;

            DesignStationPoint = m_currentLocationStation;
            UpdateHingeFromStation();

            NLLocation retLoc = StakeHelper.ConvertXSCoordsToPlan(planLoc);

            DesignStationPoint = lastStationPoint;
            UpdateHingeFromStation();

            return retLoc;
        }

        /// <summary>
        /// A helper function to convert a mouse Location in Cross-Section View to a Plan location
        /// </summary>
        /// <param name="planLoc">Mouse Location on the Map in XS Coordinates</param>
        /// <returns>Converted position in plan coordinates</returns>
        protected override NLLocation ConvertXSCoordsToPlan(NLLocation planLoc)
        {
            // Unlike the mouse conversion, this always uses the helper's current frame with no
            // tolerance or station check.
            return StakeHelper.ConvertXSCoordsToPlan(planLoc);
        }

        protected override void AddTempObjects(NLLocation loc)
        {
            // The cross-section view draws the stake marker even for a null loc; the plan view
            // needs a valid loc and a check point.
            if (IsInXSView)
            {
                AddStakePointMarker(loc);
            }
            else if (loc != null && loc.IsValid() && m_checkPoint != null)
            {
                DrawAlignmentSegment(loc);
                DrawGuideArrow(loc, m_checkPoint.DesignPoint);
            }

            // Reference-point objects are added in both views, whatever the state of loc.
            AddReferencePointTempObjects(loc);
        }

        protected virtual void DrawGuideArrow(NLLocation loc, IGCPoint stakingPoint)
        {
            // The design point marker is added first, so it appears even when the arrow is
            // skipped.
            AddSelectedPointToMap(stakingPoint, Color.LightGreen);

            // In the cross-section view the arrow is drawn only within tolerance.
            if (IsInXSView && !IsWithinTolerance())
                return;

            UpdateTempLine(loc, stakingPoint.Location, NLConstants.NL_GREENCOLOR, true);
        }

        private void AddStakePointMarker(NLLocation loc)
        {
            #region Check Point Symbology

            // A null loc means no live position, so only a black marker at the design station is
            // placed on the cross-section map.
            if (loc == null && DesignStationPoint != null)
            {
                MapPoint chkStation = new MapPoint();

                chkStation.SelectFlag = true;

                chkStation.PointWidth = 2;

                chkStation.AlwaysDrawFlag = true;
                chkStation.Color = Color.Black;

                chkStation.Location = ConvertPlanCoordsToCurrentXS(DesignStationPoint.Point);

                IMapTemporaryDB mapTempDB = ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB();
                mapTempDB.AddTempObject(chkStation);

                return;
            }

            #endregion Check Point Symbology

            #region Preparation for Check Routines

            // Near the design station the marker uses CurrentLocation; otherwise it uses the
            // current projected station point.
            NLLocation chkLoc = null;
            // Determine whether display from the current location or the current station
            bool currentIsNearRow = true;
            // When near, the selected cross-section is shown; otherwise the current one.
            if (IsNearCurrentStation(loc))
            {
                currentIsNearRow = true;
                chkLoc = CurrentLocation;
                m_mainForm.SetViewText(SCS900Strings.Lbl_Selected_X_Section);
            }
            else
            {
                // Without a projected station there is nothing to draw, so the marker is skipped
                // entirely.
                if (m_currentLocationStation == null)
                    return;

                currentIsNearRow = false;
                chkLoc = m_currentLocationStation.Point;

                m_mainForm.SetViewText(SCS900Strings.Lbl_Current_X_Section);
            }

            #endregion Preparation for Check Routines

            // The marker is drawn before the inspection location is resolved, so it appears even
            // when no arrow follows.
            DrawCheckPointMarker(loc, chkLoc);

            NLLocation inspectionLoc;
            // The guide arrow to the inspection location is drawn only when near the design
            // station and that location has an elevation.
            GetValidCheckLocation(loc, chkLoc, out inspectionLoc);

            // Draw inspection line
            if (currentIsNearRow && inspectionLoc.Is3d())
                DrawGuideArrow(loc, new LocationPoint(inspectionLoc));
        }


        #endregion Class member functions

    }
}
