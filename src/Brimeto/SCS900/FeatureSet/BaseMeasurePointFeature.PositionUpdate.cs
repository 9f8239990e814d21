/*
 * Refreshes a point-measuring feature's readouts on each position update: plane coordinates, GPS
 * latitude, longitude, height and RMS values, station and offset along the reference alignment,
 * and the cut/fill, design elevation and thickness fields. PositionUpdated drives everything. It
 * caches the reference station, offset and cross-section in m_currentRefStation,
 * m_currentRefOffset and m_currentRefXSection, and SetCutFillItems and UpdateSwitchViewButton then
 * read those fields, so the cache must be written before either runs. The update then redraws the
 * map, refreshes the top bars at most every five seconds, may trigger an automatic measurement and
 * adds temporary map objects. The instrument event handlers pass their values to m_mainForm's
 * thread through Invoke.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;

using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class BaseMeasurePointFeature : BaseMeasureFeature
    {
        public override void PositionUpdated(IPosition data, IPosition lastData, Brimeto.Notelib.NLLocation newLoc)
        {
            // The base class handles its part of the update first; everything below only adds this
            // feature's readouts.
            base.PositionUpdated(data, lastData, newLoc);

			//Report Northing/Easting...
			SurfaceStationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_X, FormatHorizontalDistance(newLoc.x, false, false));
			SurfaceElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Y, FormatHorizontalDistance(newLoc.y, false, false));
			SurfaceDeltaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Elevation_Abbr, FormatHorizontalDistance(newLoc.z, false, false));
            UpdateTargetAndAntennaHeightDisplay();
            UpdateOffsetTopBars(newLoc);

            //Report lat etc
            Brimeto.SCS900.Framework.Position.GpsDeviceData _gpsDeviceData;
            // All five GPS values start as MissingValue, so when data is null or carries no GPS
            // device data the latitude, longitude, height and RMS readouts are formatted from
            // MissingValue.
            double latitude = NLConstants.MissingValue, longitude = NLConstants.MissingValue, height = NLConstants.MissingValue, hrms = NLConstants.MissingValue, vrms = NLConstants.MissingValue;
            if (data != null && data.GetDeviceData((DeviceDataType.GPS_DATA)) != null)
            {
                _gpsDeviceData = (GpsDeviceData)data.GetDeviceData(DeviceDataType.GPS_DATA);
                latitude = _gpsDeviceData.GPSData.m_dLat;
                longitude = _gpsDeviceData.GPSData.m_dLng;
                height = _gpsDeviceData.GPSData.m_dHt;
                hrms = _gpsDeviceData.GPSData.m_dHRms;
                vrms = _gpsDeviceData.GPSData.m_dVRms;
            }

            //Cut/Fill to reference alignment
            if (m_refLineStaCtrl != null || m_refLineOffsetCtrl != null)
            {
				// With no reference alignment loaded, the station stays null and the offset stays
				// missing, and the readouts below fall back to their bare labels.
				double lineOffset = NLConstants.MissingValue;
                StationPoint lineStation = null;
                if (GlobalData.HasReferenceAlignment)
                    GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(newLoc, out lineStation, out lineOffset, GlobalData.ReferenceLineType == PolylineType.Design);
                if (lineStation != null)
                {
                    // A station object whose value is missing counts as no station, so the station
                    // and the offset are cleared together.
                    if (Brimeto.Notelib.NLConstants.IsMissingValue(lineStation.Station))
                    {
                        lineStation = null;
                        lineOffset = NLConstants.MissingValue;
                    }
                }
                // Stations are compared by their numeric values, not by object reference, because
                // a fresh StationPoint comes back on every update.
                bool sta_unchanged = StationPoint.GetStationAsDouble(m_currentRefStation) == StationPoint.GetStationAsDouble(lineStation);
                bool offset_unchanged = m_currentRefOffset == lineOffset;
                // An inexact match gets a second chance through IsAtApproximatelySameStation. A
                // near-identical station then skips the repaint and the cross-section rebuild
                // below.
                if (!sta_unchanged && lineStation != null)
                    sta_unchanged = lineStation.IsAtApproximatelySameStation(m_currentRefStation);
                // The bare label means the box has never shown a value since it was last cleared,
                // so both readouts are repainted even though the cached station and offset may
                // compare equal. The test is skipped when only the offset control exists and
                // m_refLineStaCtrl is null.
                if (lineStation != null && m_refLineStaCtrl != null && m_refLineStaCtrl.Text.Equals(RefLineStationLabel))
                {
                    sta_unchanged = false; offset_unchanged = false;
                }
                // The cache is overwritten only after both comparisons, because they need the
                // previous values; the cross-section lookup, SetCutFillItems and
                // UpdateSwitchViewButton read the new ones.
                m_currentRefStation = lineStation;
                m_currentRefOffset = lineOffset;

                if (!sta_unchanged)
                {
                    if (m_refLineStaCtrl != null)
                    {
                        if (lineStation != null)
                            m_refLineStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_RefLineStation_Abbr,
                                FormatStation(StationPoint.GetStationAsDouble(lineStation), GlobalData.ReferenceAlignment, false));
                        else
                            m_refLineStaCtrl.Text = RefLineStationLabel;
                    }

                    // Stakeout features skip the cross-section update entirely.
                    if (!(this is IStakeoutFeature))
                    {
                        if (GlobalData.HasReferenceRoad && m_currentRefStation != null)
                        {
                            // The cross-section is looked up only when the station changed. If the
                            // lookup returns null, m_currentRefXSection keeps the section from an
                            // earlier station.
                            IGCXSection xSection = GlobalData.ReferenceAlignment.GetXSection(m_currentRefStation);
                            if (xSection != null)
                            {
                                // A nonzero subgrade setting replaces the section with a
                                // grade-offset copy: offset type 0 puts it above the design, any
                                // other value below.
                                if (StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue != 0)
                                    xSection = xSection.CreateGradeOffsetXSection(
                                        StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue,
                                        StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == 0 ? ShapeOffsetType.above : ShapeOffsetType.below);
                                m_currentRefXSection = xSection;
                                // The cross-section map receives the same section that
                                // SetCutFillItems later reads design elevations from.
                                MapManager.GetXSectionMap().SetXSection(m_currentRefXSection);
                            }
                        }
                    }
                }
                // The offset repaints on its own test, so an offset change along an unchanged
                // station still updates its box.
                if (!offset_unchanged && m_refLineOffsetCtrl != null)
                {
                    if (NLConstants.IsMissingValue(lineOffset))
                        m_refLineOffsetCtrl.Text = RefLineOffsetLabel;
                    else
                        m_refLineOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_RefLineOffset_Abbr, FormatHorizontalDistance(lineOffset, false, true));
                }
            }

            latitudeItem.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Latitude_Abbr, FormatLatitude(latitude, false));
            longitudeItem.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Longitude_Abbr, FormatLongitude(longitude, false));
            heightItem.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Height_Abbr, FormatHorizontalDistance(height, false, false));
            ElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Hrms_Abbr, FormatHorizontalDistance(hrms, false, false));
            HeightCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Vrms_Abbr, FormatHorizontalDistance(vrms, false, false));

            SetCutFillItems(newLoc);

            // An empty rectangle is passed to UpdateScreen together with false.
            Rectangle dummy = new Rectangle();
            _currentMapFrame.Map.UpdateScreen(dummy, false);

            //refresh every 5 seconds, to account for foreground/background css
            TimeSpan t = new TimeSpan(DateTime.Now.Ticks - m_lastToolBarRefresh.Ticks);
            // The elapsed time comes from the difference in ticks since m_lastToolBarRefresh. The
            // stamp is reset only when a refresh happens, so refreshes come at least five seconds
            // apart however often positions arrive.
            if (t.TotalSeconds >= 5)
            {
                m_mainForm.RefreshTopBars(false);
                m_lastToolBarRefresh = System.DateTime.Now;
            }

            // This runs after the readouts and cut/fill values are set for the current position.
            if (ShouldDoAutoMeasure(data, newLoc))
                DoMeasure(false, true);

            UpdateSwitchViewButton(newLoc);
            BeforeUpdateTempObjects(newLoc);
            // During a dual measurement after the first shot, temporary objects are throttled to
            // at most one add per 100 ms window; in every other case each update adds them.
            if (m_bIsDualMeasurement && !m_bIsFirstShot)
            {
                uint nTickCount = NLHelpers.SafeGetTickCount();
                // Example: with lastTickCount 1000, a count of 1050 skips and 1101 adds. A count
                // lower than the stored one, as happens when the tick counter wraps, also adds and
                // restarts the window.
                if (nTickCount > lastTickCount + 100 || nTickCount < lastTickCount)   //don't add objects too often
                {
                    AddTempObjects(newLoc);
                    lastTickCount = nTickCount;
                }
            }
            else
            {
                AddTempObjects(newLoc);
                // Storing the tick here starts the 100 ms window from this add, so the first
                // throttled update after it waits the full window.
                lastTickCount = NLHelpers.SafeGetTickCount();	//reset the 100ms window
            }
        }

        /// <summary>
        /// Shows the switch-view button while a reference station is cached and hides it otherwise,
        /// writing the form property only when it changes. If the button is hidden while the
        /// cross-section view is active, AsyncSwitchView is queued with BeginInvoke rather than run
        /// inside this update.
        /// </summary>
        protected virtual void UpdateSwitchViewButton(Brimeto.Notelib.NLLocation newLoc)
        {
            if (SupportsSwitchView)
            {
                StationPoint sta = m_currentRefStation;
                if (sta != null)
                {
                    if (!((IGCMapBaseForm)m_mainForm).ShowSwitchViewButton)
                        ((IGCMapBaseForm)m_mainForm).ShowSwitchViewButton = true;
                }
                else if (((IGCMapBaseForm)m_mainForm).ShowSwitchViewButton)
                {
                    ((IGCMapBaseForm)m_mainForm).ShowSwitchViewButton = false;
                    if (IsInXSView)
                        _currentMapFrame.BeginInvoke(new EventHandler(AsyncSwitchView));
                }
            }
        }

		/// <summary>
		/// Empty hook called just before the temporary objects are added, so a derived feature can
		/// adjust them first.
		/// </summary>
		protected virtual void BeforeUpdateTempObjects(Brimeto.Notelib.NLLocation newLoc)
        {

        }
        /// <summary>
        /// Returns MissingValue when the position has no elevation. A road design surface is
        /// queried directly; any other surface is queried with a horizontal offset type and a zero
        /// offset.
        /// </summary>
        protected virtual double GetElevationAtDesign(Brimeto.Notelib.NLLocation newLoc)
        {
            double curElev = NLConstants.MissingValue;
            if (newLoc.z != NLConstants.MissingValue)
            {
                if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsRoad())
                    SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(newLoc, ref curElev);
                else
                    SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(newLoc, Brimeto.SCS900.Framework.Data.SurfaceOffsetType.horizontal, 0, ref curElev);
            }
            return (curElev);
		}

        /// <summary>
        /// Unlike GetElevationAtDesign, this neither checks the position's elevation nor passes
        /// offset settings.
        /// </summary>
        protected virtual double GetDesignOffsetElevation(Brimeto.Notelib.NLLocation newLoc)
        {
            double curElev = NLConstants.MissingValue;

            SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(newLoc, ref curElev);
            return (curElev);
        }
		/// <summary>
		/// Fills the top and bottom design elevations, their cut/fill values, their difference and
		/// the layer thickness. Every value starts as MissingValue and is replaced only when a
		/// source yields one, so the controls show whatever was found.
		/// </summary>
		protected virtual void SetCutFillItems(Brimeto.Notelib.NLLocation newLoc)
        {
            double cutFillToSurface, cutFillToSecondSurface, designElevation1, designElevation2, thickness, designDelta;

            double curElev = NLConstants.MissingValue;
            thickness = NLConstants.MissingValue;
            cutFillToSurface = NLConstants.MissingValue;
            cutFillToSecondSurface = NLConstants.MissingValue;
            designElevation2 = NLConstants.MissingValue;
            designElevation1 = NLConstants.MissingValue;
            designDelta = NLConstants.MissingValue;

            //all cut-fill fields are supposed to be filled from top to bottom
			if (HasJobOpen())
            {
                //top
                curElev = GetElevationAtDesign(newLoc);
                // Under a reference road with a cached cross-section, the top elevation is read
                // from that section at the point's current offset; here the offset is computed
                // with false for the design flag. Otherwise the design surface supplies it.
                if (GlobalData.HasReferenceRoad)
                {
                    if (m_currentRefXSection != null)
                    {
                        StationPoint sta;
                        double offset;
                        if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(newLoc, out sta, out offset, false))
                            designElevation1 = m_currentRefXSection.GetOffsetLoc(offset).z;
                    }
                    else
                        designElevation1 = GetDesignOffsetElevation(newLoc);
                }
                else
                    designElevation1 = GetDesignOffsetElevation(newLoc);

                //bottom
                SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc,
                        (Brimeto.SCS900.Framework.Data.SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
                        MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue,
                        ref designElevation2);
                // The bottom surface uses the offset type and offset distance from the measurement
                // settings.
                cutFillToSecondSurface = NLMath.ComputeCutFill(designElevation2, newLoc.z);

                // The difference needs both elevations; for example, a top of 102.50 and a bottom
                // of 102.20 give 0.30.
                if (!NLConstants.IsMissingValue(designElevation1) && !NLConstants.IsMissingValue(designElevation2))
                    designDelta = designElevation1 - designElevation2;
            }

            // Thickness sources are tried in order: a loaded second surface, then a loaded design
            // surface that reports IsTTM, then the position's elevation minus the design
            // elevation. The last one works only when a job was open, because curElev is set only
            // inside that branch.
            if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
                SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc,
                    (Brimeto.SCS900.Framework.Data.SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref thickness);
            else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc,
                    (Brimeto.SCS900.Framework.Data.SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref thickness);
            else
            {
                if (curElev != NLConstants.MissingValue)
                    thickness = newLoc.z - curElev;
            }

            cutFillToSurface = NLMath.ComputeCutFill(designElevation1, newLoc.z);

            m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(designElevation1, false, false));
            m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(designElevation2, false, false));
            m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(thickness, false, false));
            // The second argument (1, 2, 3) tells the three cut/fill controls apart.
            m_cutFill1Ctrl.CutFillValueWithParam(cutFillToSurface, 1);
            m_cutFill2Ctrl.CutFillValueWithParam(cutFillToSecondSurface, 2);
            m_designDeltaCtrl.CutFillValueWithParam(designDelta, 3);
        }

		/// <summary>
		/// Each instrument handler builds a new invoker carrying the event values and this feature,
		/// then runs its update method on m_mainForm's thread through Invoke.
		/// </summary>
		private void OnInstrumentDoubleValue(object sender, DoubleValueEventArg newShotDataArgs)
		{
			DoubleValueInvoker invoker = new DoubleValueInvoker();
			invoker.ValueArgs = newShotDataArgs;
			invoker.Owner = this;
			m_mainForm.Invoke(new Action(invoker.UpdateHADisplay));
		}

		private void OnInstrumentDoubleValueUpdate(object sender, DoubleValueEventArg newShotDataArgs)
		{
			DoubleValueUpdateInvoker invoker = new DoubleValueUpdateInvoker();
			invoker.ValueArgs = newShotDataArgs;
			invoker.Owner = this;
			m_mainForm.Invoke(new Action(invoker.UpdateVADisplay));
		}

		private void OnInstrumentDoubleValueRefresh(object sender, DoubleValueEventArg newShotDataArgs)
		{
			DoubleValueRefreshInvoker invoker = new DoubleValueRefreshInvoker();
			invoker.ValueArgs = newShotDataArgs;
			invoker.Owner = this;
			m_mainForm.Invoke(new Action(invoker.UpdateSDDisplay));
		}

		/// <summary>
		/// New shot data needs no display update here, so this handler does nothing.
		/// </summary>
		private void OnInstrumentNewShotData(object sender, NewShotDataEventArgs newShotDataArgs)
		{
		}

        protected virtual void onSelectReferenceLine(object sender, System.EventArgs e)
        {
            // Selecting a reference line switches the feature into the reference-line-selected
            // mode through StackMode.
            StackMode(FEATURE_TYPE.FEATURE_REFERENCE_LINE_SELECTED);
        }
    }
}
