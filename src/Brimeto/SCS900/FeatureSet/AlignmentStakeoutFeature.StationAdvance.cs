/*
 * Drives station-by-station stakeout along a polyline alignment. In fixed-interval mode the design
 * station moves to the next or previous alignment station when a point is staked or the plus or
 * minus key is pressed. Each new station is given an elevation by the line-elevation setting
 * before it becomes the stakeout point and the target. Staked points are tagged with
 * station/offset and alignment attributes. The methods share designStation, SectionLocation,
 * PendingElevation and m_stakeoutPoint, so advancing a station resets the section state before
 * anything reads it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using static Brimeto.SCS900.FeatureSet.BaseFeature;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
namespace Brimeto.SCS900.FeatureSet {
    internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient, IFeature, IStakeoutFeature, IStakeoutLineFeature, IAlignmentFeature {

        protected virtual void ResolveStakeoutLocation(NLLocation loc, NLLocation parentPtLocation, out NLLocation locStakeOffset) {
            // The out value is set to invalid first, so every early return hands back an invalid
            // location.
            NLLocation invalidLoc = NLLocation.GetInvalidLoc();
            locStakeOffset = invalidLoc;
            if (m_stakeoutPoint == null || !((INLPointLocation)m_stakeoutPoint).Location.IsValid()) {
                return;
            }
            // At the reference point, a black marker is added to the cross-section map's temporary
            // objects, with the stakeout point converted into cross-section coordinates.
            if (IsAtReferencePoint(loc)) {
                NLLocation nllocation = ConvertPlanCoordsToCurrentXS(((INLPointLocation)m_stakeoutPoint).Location);
                MapPoint mapPoint = new MapPoint {
                    Color = Color.Black,
                    SelectFlag = true,
                    PointWidth = 2,
                    Location = nllocation,
                    AlwaysDrawFlag = true
                };
                ((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(mapPoint);
            }
            // The result is the stakeout point's plan location, not the converted cross-section
            // location used for the marker.
            locStakeOffset = ((INLPointLocation)m_stakeoutPoint).Location;
        }

        /// <summary>
        /// Draws a light-green line from the nearest alignment end to the design station when that
        /// station lies off the alignment. For example, with the start at 100 and the design
        /// station at 80, the line runs from station 100 to station 80. Offset 0.0 places both ends
        /// on the alignment line itself.
        /// </summary>
        protected virtual void DrawAlignmentSegment(NLLocation loc) {
            if (designStation == null || designStation.Point == null || !designStation.Point.IsValid()) {
                return;
            }
            NLLocation locOn;
            NLLocation offsetLoc;
            double unusedOffset;
            MapPolyline mapPolyline;
            // A station exactly equal to the start or end falls into neither branch, so nothing is
            // drawn.
            if (designStation.Station < PolyAlignment.StartStationPoint.Station)
            {
                PolyAlignment.GetOffsetLoc(PolyAlignment.StartStationPoint, 0.0, out offsetLoc, out unusedOffset);
                PolyAlignment.GetOffsetLoc(designStation, 0.0, out locOn, out unusedOffset);
                mapPolyline = new MapPolyline();
                mapPolyline.AddPoint(offsetLoc);
                mapPolyline.AddPoint(locOn);
                mapPolyline.Color = Color.LightGreen;
                mapPolyline.SelectFlag = true;
                _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapPolyline);
            }
            else if (designStation.Station > PolyAlignment.EndStationPoint.Station)
            {
                PolyAlignment.GetOffsetLoc(PolyAlignment.EndStationPoint, 0.0, out offsetLoc, out unusedOffset);
                PolyAlignment.GetOffsetLoc(designStation, 0.0, out locOn, out unusedOffset);
                mapPolyline = new MapPolyline();
                mapPolyline.AddPoint(offsetLoc);
                mapPolyline.AddPoint(locOn);
                mapPolyline.Color = Color.LightGreen;
                mapPolyline.SelectFlag = true;
                _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapPolyline);
            }
        }

        /// <summary>
        /// Called by StakePoint after the station/offset attributes are filled and before they are
        /// written. It does nothing here.
        /// </summary>
        protected virtual void ApplyPointAttributes(IShapeAttributeMap staked, IGCPoint stakedPt) {
        }

        /// <summary>
        /// Returns null unchanged when the base stakeout fails. dataModel must be a
        /// StakeoutPointOrLineDataModel for the attribute copy to work.
        /// </summary>
        protected override IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel) {
            IGCPoint result = base.StakePoint(rawPos, shotLocation, dataModel);
            IGCPoint igcpoint;
            if ((igcpoint = result) == null) {
                return null;
            }
            IShapeAttributeMap shapeAttributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(igcpoint);
            shapeAttributeMap[PointAttributes.MeasuredStationOffset] = (dataModel as StakeoutPointOrLineDataModel).GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);
            shapeAttributeMap[PointAttributes.DesignStationOffset] = (dataModel as StakeoutPointOrLineDataModel).GetStakedPtAttribute(PointAttributes.DesignStationOffset);
            // The hook and the alignment info both run before SetAttributeValues, so whatever they
            // put into the map is saved with the point.
            ApplyPointAttributes(shapeAttributeMap, igcpoint);
            AddPointToDBWorkflow.SaveWorkingAlignmentInfo(shapeAttributeMap, PolyAlignment);
            SCS900ShapeObjectDB.Instance.SetAttributeValues(igcpoint, shapeAttributeMap);
            return igcpoint;
        }

        /// <summary>
        /// curStation receives the staked point's station and offset on the alignment. toStation
        /// takes its station from SectionLocation, and its offset is the horizontal distance from
        /// the stakeout point to SectionLocation.
        /// </summary>
        protected virtual void ComputeStationOffset(IGCPoint point, ref JOB_STATIONOFFSET toStation, ref JOB_STATIONOFFSET curStation) {
            PolyAlignment.GetStationOffsetOfPoint(((INLPointLocation)point).Location, out StationPoint stationPoint, out curStation.dOffset, true);
            curStation.dStation = stationPoint.Station;
            PolyAlignment.GetStationOffsetOfPoint(SectionLocation, out stationPoint, out double offset, true);
            PolyAlignment.GetStationAzimuth(stationPoint.Station, out double alignmentAzimuth);
            toStation.dOffset = ((INLPointLocation)m_stakeoutPoint).Location.Inverse(SectionLocation, out double azimuth);
            toStation.dStation = stationPoint.Station;
            // The offset is negated when the direction from the stakeout point to SectionLocation
            // matches the alignment azimuth. For example, a distance of 2.5 with equal azimuths
            // gives -2.5.
            if (NLMath.IsZeroAngle(alignmentAzimuth - azimuth)) {
                toStation.dOffset = -toStation.dOffset;
            }
        }

        protected override void GetNextStakePoint() {
            // In random mode a staked point leaves the target where it is.
            if (!StakeoutSettingArgs.LineIsFixedInterval.BoolValue) {
                return;
            }
            AdvanceStation();
        }

        protected override void stakeoutNewStation(object sender, EventArgs e) {
            // A new-station event only raises the probe warning and does not move the station.
            probeWarning();
        }

        /// <summary>
        /// Plus steps forward and minus steps back, both only in fixed-interval mode.
        /// </summary>
        protected override void OnKeyPlus(KeyEventArgs e) {
            if (!StakeoutSettingArgs.LineIsFixedInterval.BoolValue) {
                return;
            }
            AutoAdvanceStation(true);
        }

        protected override void OnKeyMinus(KeyEventArgs e) {
            if (!StakeoutSettingArgs.LineIsFixedInterval.BoolValue) {
                return;
            }
            AutoAdvanceStation(false);
        }

        /// <summary>
        /// limitStation is the end station when moving forward and the start station when moving
        /// back. On an open alignment, stepping from on or before the limit to past it asks for
        /// confirmation first. For example, with the end at 500, moving from 490 to 510 prompts,
        /// and answering NO leaves everything unchanged.
        /// </summary>
        protected virtual void AutoAdvanceStation(bool bIsAdvancingForward) {
            StationPoint station = designStation;
            StationPoint stationPoint2 = bIsAdvancingForward ? PolyAlignment.GetNextStation(station, UsesDesignLine) : PolyAlignment.GetPreviousStation(station, UsesDesignLine);
            double limitStation = bIsAdvancingForward ? PolyAlignment.EndStationPoint.Station : PolyAlignment.StartStationPoint.Station;
            bool crossesEnd = ((bIsAdvancingForward && (designStation.Station < limitStation || NLMath.IsZeroStationDistance(designStation.Station - limitStation)) && stationPoint2.Station > limitStation)
                || (!bIsAdvancingForward && (designStation.Station > limitStation || NLMath.IsZeroStationDistance(designStation.Station - limitStation)) && stationPoint2.Station < limitStation))
                && !PolyAlignment.IsHClosed;
            if (crossesEnd && m_UIFactory.ShowMessageBox(SCS900Strings.Msg_StakeBeyondEndPtQuery, MessageBoxType.YESNO) == MessageBoxResultType.NO) {
                return;
            }
            // On a closed alignment, if both the current and the candidate station sit at the
            // limit, the candidate becomes GetNextStation of the opposite end point. That is the
            // start when moving forward and the end when moving back.
            if (PolyAlignment.IsHClosed) {
                if (NLMath.IsZeroDistance(designStation.Station - limitStation)) {
                    if (NLMath.IsZeroDistance(stationPoint2.Station - limitStation)) {
                        StationPoint startPoint = bIsAdvancingForward ? PolyAlignment.StartStationPoint : PolyAlignment.EndStationPoint;
                        stationPoint2 = PolyAlignment.GetNextStation(startPoint, UsesDesignLine);
                    }
                }
            }
            // The old section location and pending elevation belong to the previous station, so
            // they are cleared before the new station is set.
            SectionLocation = null;
            PendingElevation = NLConstants.MissingValue;
            // The stakeout point gets the elevation-adjusted point, while SetTargetLocation
            // receives the alignment point as returned.
            designStation = new StationPoint(ApplyLineElevation(stationPoint2.Point), stationPoint2.Station);
            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(designStation.Station, PolyAlignment, false));
            ((INLPointLocation)m_stakeoutPoint).Location = designStation.Point;
            SetTargetLocation(stationPoint2.Point);
        }

        protected void AdvanceStation() {
            // A zero station interval or advance method 0 only raises the probe warning. Method 1
            // moves forward, and any other nonzero value moves back; for example, method 2 steps
            // to the previous station.
            if (NLMath.IsZeroDistance(PolyAlignment.StationInterval) || StakeoutSettingArgs.StationAdvanceMethod.IntValue == 0) {
                probeWarning();
                return;
            }
            bool bIsAdvancingForward = StakeoutSettingArgs.StationAdvanceMethod.IntValue == 1;
            AutoAdvanceStation(bIsAdvancingForward);
        }

        protected NLLocation ApplyLineElevation(NLLocation loc) {
            // Only the z value is replaced; x and y always come from loc. An invalid input returns
            // an invalid location.
            if (!loc.IsValid()) {
                return NLLocation.GetInvalidLoc();
            }
            int intValue = StakeoutSettingArgs.StakeLineElevation.IntValue;
            NLLocation result;
            // Mode 4 clears the elevation, and unknown modes return loc unchanged.
            if (intValue == 4) {
                result = new NLLocation(loc.x, loc.y, NLConstants.MissingValue);
            } else if (intValue == 1) {
                double elevation = NLConstants.MissingValue;
                // Modes 1 and 2 differ only in which projection finds the alignment station point.
                // The grade is read from the design surface at that projected point, not at loc,
                // and then LineVOffset is added.
                PolyAlignment.GetGetStationOffsetToOriginal(loc, out StationPoint stationPoint, out double offset, true);
                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(stationPoint.Point, (SurfaceOffsetType)StakeoutSettingArgs.SurfaceOffsetType.IntValue, StakeoutSettingArgs.SurfaceOffset.DoubleValue, ref elevation);
                result = new NLLocation(loc.x, loc.y, elevation + StakeoutSettingArgs.LineVOffset.DoubleValue);
            } else if (intValue == 2) {
                double elevation = NLConstants.MissingValue;
                PolyAlignment.GetStationOffsetOfPoint(loc, out StationPoint stationPoint, out double offset, true);
                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(stationPoint.Point, (SurfaceOffsetType)StakeoutSettingArgs.SurfaceOffsetType.IntValue, StakeoutSettingArgs.SurfaceOffset.DoubleValue, ref elevation);
                result = new NLLocation(loc.x, loc.y, elevation + StakeoutSettingArgs.LineVOffset.DoubleValue);
            } else if (intValue == 3) {
                // Mode 3 uses the user-entered elevation plus LineVOffset, for example 102.0 +
                // 0.15 = 102.15. A missing user value stays missing and is not offset.
                if (StakeoutSettingArgs.UserEnteredLineElev.DoubleValue == NLConstants.MissingValue) {
                    result = new NLLocation(loc.x, loc.y, NLConstants.MissingValue);
                } else {
                    result = new NLLocation(loc.x, loc.y, StakeoutSettingArgs.UserEnteredLineElev.DoubleValue + StakeoutSettingArgs.LineVOffset.DoubleValue);
                }
            } else {
                result = loc;
            }
            return result;
        }

        protected override void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title) {
            title = SCS900Strings.Title_StakeoutLine;
            // The station item appears only in fixed-interval mode, matching the modes where the
            // plus and minus keys work.
            if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue) {
                items.Add(MenuItems.MI_LINESTATION);
            }
        }

        protected override void GetSettingsContextMenuItems(List<MenuItems> items) {
            // The base items come first and the line stakeout settings entry is appended after
            // them.
            base.GetSettingsContextMenuItems(items);
            items.Add(MenuItems.MI_LINESTAKEOUTSETTINGS);
        }

        protected override IGCStatusBarItem GetFeatureStatusItem() {
            // A new item is created on every call and kept in RandomFixedItem. Its random flag is
            // the inverse of the fixed-interval setting.
            RandomFixedItem = m_UIFactory.CreateRandomFixedStakeoutItem();
            RandomFixedItem.IsRandom = !StakeoutSettingArgs.LineIsFixedInterval.BoolValue;
            return RandomFixedItem;
        }

        protected override IGCStatusBarItem GetFeatureStatusItem1() {
            return m_UIFactory.CreateStakeoutFeatureStatusItem(true);
        }
    }
}
