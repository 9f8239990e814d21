/*
 * Draws check-line helpers and tracks station and offset positions against the alignment held in
 * Alignment2. Markers and check points go into the temporary layer of the cross-section map.
 * Extension lines past the alignment's ends go into the current map frame's temporary layer.
 * UpdateDesignLocation snaps a measured location to the alignment and clamps it at the active
 * polyline's ends. DoCheckPoint and OnEnter set the slope and the recheck sync point before
 * handing off to measuring, and FillStationOffset fills the station and offset records.
 */
using System.Collections.Generic;
using System.Drawing;

using Brimeto.Image;
using Brimeto.Notelib;
using Brimeto.SCS900;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.ExpressionBuilder;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Embedment;
using Brimeto.SCS900.Framework.Interaction;
using Brimeto.SCS900.Framework.JobData;
using Brimeto.SCS900.Framework.Language;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.ProData;
using Brimeto.SCS900.Framework.Setup;
using Brimeto.SCS900.Framework.SoundEffect;
using Brimeto.SCS900.FunctionalLevel15;
using Brimeto.SCS900.FunctionalLevel2;
using Brimeto.SCS900.FunctionalLevel25;
using Brimeto.SCS900.Services.Embedment;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.WPF;

namespace Brimeto.SCS900.FeatureSet
{
	internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient, IFeature, IAlignmentFeature, ICheckFeature, ICheckLineFeature
	{
		/// <summary>
		/// When either alignment offset is nonzero, draws the offset polyline through the marker
		/// with a black point at both ends of every segment. Otherwise it draws one black point at
		/// the marker, converted to cross-section coordinates. All objects go into the
		/// cross-section map's temporary database.
		/// </summary>
		protected virtual void DrawCheckPointMarker(NLLocation referenceLocation, NLLocation markerLocation)
		{
			SCS900PolyAlignment alignment = Alignment2;
			double offset1;
			double offset2;
			double otherValue;
			bool otherFlag;
			// Only the first two outputs choose the branch. With offsets 0 and 0.5, the second is
			// nonzero, so the polyline branch runs.
			alignment.GetParameters(out offset1, out offset2, out otherValue, out otherFlag);
			if (!Brimeto.Notelib.NLMath.IsZeroDistance(offset1) || !Brimeto.Notelib.NLMath.IsZeroDistance(offset2))
			{
				// The segment end points below are taken straight from this polyline. Unlike the
				// single-point branch, they are not passed through ConvertPlanCoordsToCurrentXS.
				MapPolyline offsetLine = this.BuildOffsetPolyline(new LocationPoint(markerLocation), offset1, offset2);
				offsetLine.Color = Color.LightGray;
				offsetLine.SelectFlag = true;
				((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(offsetLine);
				using (IEnumerator<IMapSegment> segments = offsetLine.GetSegments().GetEnumerator())
				{
					while (segments.MoveNext())
					{
						IMapSegment segment = segments.Current;

						MapPoint startPoint = new MapPoint();
						startPoint.Location = segment.Location1;
						startPoint.SelectFlag = true;
						startPoint.PointWidth = 2;
						startPoint.Color = Color.Black;
						startPoint.AlwaysDrawFlag = true;
						((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(startPoint);

						MapPoint endPoint = new MapPoint();
						endPoint.Location = segment.Location2;
						endPoint.SelectFlag = true;
						endPoint.PointWidth = 2;
						endPoint.Color = Color.Black;
						endPoint.AlwaysDrawFlag = true;
						((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(endPoint);
					}
				}
			}
			else
			{
				MapPoint markerPoint = new MapPoint();
				markerPoint.Location = this.ConvertPlanCoordsToCurrentXS(markerLocation);
				markerPoint.SelectFlag = true;
				markerPoint.PointWidth = 2;
				markerPoint.Color = Color.Black;
				markerPoint.AlwaysDrawFlag = true;
				((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(markerPoint);
			}
		}
		/// <summary>
		/// Returns the stored check point's plan location, or an invalid location when there is no
		/// check point or its location is invalid.
		/// </summary>
		protected virtual void GetValidCheckLocation(NLLocation referenceLocation, NLLocation otherLocation, out NLLocation checkLocation)
		{
			// Set first so that both early returns hand back an invalid location rather than
			// leaving the out parameter unassigned.
			checkLocation = NLLocation.GetInvalidLoc();
			if (m_checkPoint == null)
			{
				return;
			}
			if (!m_checkPoint.Location.IsValid())
			{
				return;
			}
			// Drawing depends on the reference location being near the current station, but the
			// returned location does not.
			if (this.IsNearCurrentStation(referenceLocation))
			{
				NLLocation xsLocation = this.ConvertPlanCoordsToCurrentXS(m_checkPoint.Location);
				MapPoint checkPoint = new MapPoint();
				checkPoint.Location = xsLocation;
				checkPoint.SelectFlag = true;
				checkPoint.PointWidth = 2;
				checkPoint.Color = Color.Black;
				checkPoint.AlwaysDrawFlag = true;
				((IGCMap)MapManager.GetXSectionMap()).GetTemporaryDB().AddTempObject(checkPoint);
			}
			checkLocation = m_checkPoint.Location;
		}
		/// <summary>
		/// Draws a light-green centreline segment from the nearer alignment end out to the design
		/// station, only when that station lies outside the alignment's station range. For example,
		/// with a start station of 100 and a design station of 80, the line runs from station 100
		/// to station 80, both at offset 0.
		/// </summary>
		protected virtual void DrawAlignmentSegment(NLLocation location)
		{
			// Any missing or invalid design station point means nothing is drawn.
			if (DesignStationPoint == null)
			{
				return;
			}
			if (DesignStationPoint.Point == null)
			{
				return;
			}
			if (!DesignStationPoint.Point.IsValid())
			{
				return;
			}
			double designStation = DesignStationPoint.Station;
			double startStation = Alignment2.StartStationPoint.Station;
			double offset;
			if (designStation < startStation)
			{
				NLLocation startLocation;
				Alignment2.GetOffsetLoc(Alignment2.StartStationPoint, 0d, out startLocation, out offset);
				NLLocation designLocation;
				Alignment2.GetOffsetLoc(DesignStationPoint, 0d, out designLocation, out offset);
				MapPolyline line = new MapPolyline();
				line.AddPoint(startLocation);
				line.AddPoint(designLocation);
				line.Color = Color.LightGreen;
				line.SelectFlag = true;
				_currentMapFrame.Map.GetTemporaryDB().AddTempObject(line);
				return;
			}
			// A design station equal to the end station is inside the range and draws nothing.
			if (!(DesignStationPoint.Station > Alignment2.EndStationPoint.Station))
			{
				return;
			}
			NLLocation endLocation;
			Alignment2.GetOffsetLoc(Alignment2.EndStationPoint, 0d, out endLocation, out offset);
			NLLocation pastEndLocation;
			Alignment2.GetOffsetLoc(DesignStationPoint, 0d, out pastEndLocation, out offset);
			MapPolyline pastEndLine = new MapPolyline();
			pastEndLine.AddPoint(endLocation);
			pastEndLine.AddPoint(pastEndLocation);
			pastEndLine.Color = Color.LightGreen;
			pastEndLine.SelectFlag = true;
			_currentMapFrame.Map.GetTemporaryDB().AddTempObject(pastEndLine);
		}
		/// <summary>
		/// Empty hook; a subclass can override it to act on shape attributes.
		/// </summary>
		protected virtual void HandleShapeAttributes(IShapeAttributeMap attributeMap, IGCPoint point)
		{
		}
		/// <summary>
		/// Projects the measured location onto Alignment2. If the projection fails, the old design
		/// location is returned unchanged.
		/// </summary>
		protected override NLLocation UpdateDesignLocation(NLLocation oldDesign, NLLocation measuredLoc)
		{
			NLLocation designLocation = oldDesign;
			StationPoint stationPoint;
			double offset;
			if (Alignment2.GetStationOffsetOfPoint(measuredLoc, out stationPoint, out offset, true))
			{
				// The range test uses the active inspection polyline's StationOrigin and
				// EndStation, but the clamped result is Alignment2's start or end point. For
				// example, with origin 0 and end 500, station -3 yields the start point and
				// station 510 yields the end point.
				if (stationPoint.Station < Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.StationOrigin)
				{
					designLocation = Alignment2.StartStationPoint.Point;
				}
				else if (stationPoint.Station > Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline.EndStation)
				{
					designLocation = Alignment2.EndStationPoint.Point;
				}
				else
				{
					designLocation = stationPoint.Point;
				}
			}
			return designLocation;
		}
		/// <summary>
		/// For the default report type or end-of-pipe, the line polyline's own inspection
		/// collection is used. Any other type is looked up by its name for that polyline.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> GetInspectionCollection()
		{
			if (m_sCheckReportType.Value == m_sDefaultCollectionName || m_sCheckReportType.Value == Brimeto.SCS900.Resources.SCS900Strings.Item_EndOfPipe)
			{
				return ((Brimeto.SCS900.Framework.Data.IGCUtilityObject)LinePolyline).InspectionCollection;
			}
			return Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetLineInspectionCollection(m_sCheckReportType.Value.ToString(), LinePolyline);
		}
		protected override CheckMeasurementType GetCheckMeasurementType()
		{
			return MeasurementTypeItem.MeasurementType;
		}
		protected override Brimeto.SCS900.Framework.Data.IGCPoint DoCheckPoint(IDeviceData rawPos, CheckMeasurement checkMeasurement, ICheckModel dataModel)
		{
			// The slope is computed and stored before the base check runs, and it stays stored
			// even when the base returns null.
			this.m_dCheckLineMeasuredSlope = this.CalculateSlope(checkMeasurement.Location);
			Brimeto.SCS900.Framework.Data.IGCPoint point = base.DoCheckPoint(rawPos, checkMeasurement, dataModel);
			if (point == null)
			{
				return null;
			}
			return point;
		}
		protected override void OnEnter()
		{
			// In reinspection, syncPoint is replaced by the next recheck object after the check
			// point's measured point. This must happen before DoMeasure starts measuring.
			if (Brimeto.SCS900.Framework.Data.GlobalData.bIsReinspection)
			{
				// m_checkPoint is dereferenced without a null check on this path.
				IGCShapeObject measuredObject = m_checkPoint.MeasuredPoint;
				SyncDataPoint nextSyncPoint;
				Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.InspectionDataManager.GetNextRecheckObject(measuredObject, out nextSyncPoint);
				syncPoint = nextSyncPoint;
			}
			this.SetCheckLineFixedInterval(Brimeto.SCS900.Framework.Data.GlobalData.bIsReinspection);
			this.DoMeasure(true, true);
		}
		/// <summary>
		/// pointOffset gets the station and offset of the given point on the alignment. checkOffset
		/// gets the station of CurrentLocation, with an offset equal to the distance between the
		/// check point and CurrentLocation.
		/// </summary>
		protected virtual void FillStationOffset(Brimeto.SCS900.Framework.Data.IGCPoint point, ref Brimeto.SCS900.Framework.Data.JOB_STATIONOFFSET checkOffset, ref Brimeto.SCS900.Framework.Data.JOB_STATIONOFFSET pointOffset)
		{
			Brimeto.SCS900.Framework.Data.StationPoint stationPoint;
			Alignment2.GetStationOffsetOfPoint(((Brimeto.SCS900.Framework.Data.INLPointLocation)point).Location, out stationPoint, out pointOffset.dOffset, true);
			pointOffset.dStation = stationPoint.Station;
			double currentOffset;
			// Only the station is used from this projection; currentOffset is discarded.
			Alignment2.GetStationOffsetOfPoint(CurrentLocation, out stationPoint, out currentOffset, true);
			double stationAzimuth;
			Alignment2.GetStationAzimuth(stationPoint.Station, out stationAzimuth);
			double checkAzimuth;
			checkOffset.dOffset = m_checkPoint.Location.Inverse(CurrentLocation, out checkAzimuth);
			checkOffset.dStation = stationPoint.Station;
			// The sign of the offset flips when the direction from the check point to
			// CurrentLocation matches the alignment azimuth at that station.
			if (Brimeto.Notelib.NLMath.IsZeroAngle(stationAzimuth - checkAzimuth))
			{
				checkOffset.dOffset = -checkOffset.dOffset;
			}
		}
	}
}
