// Stand-in for the host application: stations, lines and alignments of the job, computed in plan.
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;

    /// <summary>
    /// A straight segment of a line.
    /// </summary>
    public interface IGCLineSegment : IGCSegment
    {
    }

    /// <summary>
    /// A station along an alignment and its plan location.
    /// </summary>
    public partial class StationPoint
    {
        public StationPoint(NLLocation point, double station)
        {
            Point = point;
            Station = station;
        }

        public static StationPoint InvalidStationPoint
        {
            get { return new StationPoint(NLLocation.GetInvalidLoc(), NLConstants.MissingValue); }
        }

        public NLLocation Point { get; set; }

        public double Station { get; set; }

        public static double GetStationAsDouble(StationPoint stationPoint)
        {
            return stationPoint == null ? NLConstants.MissingValue : stationPoint.Station;
        }

        /// <summary>True when both stations agree to within half a millimetre.</summary>
        public bool IsAtApproximatelySameStation(StationPoint other)
        {
            return other != null && Math.Abs(other.Station - Station) < 0.0005;
        }
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// A straight segment between two points of a line.
    /// </summary>
    public class JobSegment : IGCLineSegment
    {
        public JobSegment(IGCPoint point1, IGCPoint point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public IGCPoint Point1 { get; }

        public IGCPoint Point2 { get; }

        public double StartStation { get; set; }

        public SegmentType Type
        {
            get { return SegmentType.Line; }
        }
    }

    /// <summary>
    /// A line of the job: straight segments through its points.
    /// </summary>
    public class JobPolyline : Brimeto.SCS900.Data.JobData.GCJobPolyline, IGCPolyline, IGCReadonlyPolyline
    {
        private readonly List<IGCSegment> segments = new List<IGCSegment>();

        public JobPolyline()
        {
            Type = PolylineType.Line;
            StationOrigin = 0.0;
        }

        public string Name { get; set; }

        public PolylineType Type { get; set; }

        public double StationOrigin { get; set; }

        public override int SegmentCount
        {
            get { return segments.Count; }
        }

        public override int PointCount
        {
            get { return segments.Count == 0 ? 0 : segments.Count + 1; }
        }

        public IGCShapeObjectDocument OwnerDocument
        {
            get { return null; }
        }

        public override object this[Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute]
        {
            get
            {
                if (attribute == PolylineAttributes.FirstPointName)
                {
                    var first = GetPoint(0);
                    return first == null ? null : first.Name;
                }

                return SCS900ShapeObjectDB.Instance.GetAttributes(this)[attribute];
            }
        }

        public IShapeAttributeMap this[params Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute[] attributeList]
        {
            get
            {
                var map = new ShapeAttributeMap();
                foreach (var attribute in attributeList)
                {
                    map[attribute] = this[attribute];
                }

                return map;
            }
        }

        public void AddSegment(IGCSegment segment)
        {
            if (segment != null)
            {
                segments.Add(segment);
            }
        }

        internal void ClearSegments()
        {
            segments.Clear();
        }

        /// <summary>Takes the point out of the line, its neighbours joined by a straight segment (a closed line stays closed); the other segments stay.</summary>
        internal void RemovePoint(IGCPoint point)
        {
            List<IGCPoint> vertices = Enumerable.Range(0, PointCount).Select(GetPoint).ToList();
            bool closed = vertices.Count > 2 && vertices[0] == vertices[vertices.Count - 1];
            if (vertices.RemoveAll(v => v == point) == 0)
            {
                return;
            }

            if (closed && vertices.Count > 1 && vertices[0] != vertices[vertices.Count - 1])
            {
                vertices.Add(vertices[0]);
            }

            var kept = new List<IGCSegment>(segments);
            segments.Clear();
            for (int i = 1; i < vertices.Count; i++)
            {
                segments.Add(kept.Find(s => s.Point1 == vertices[i - 1] && s.Point2 == vertices[i]) ?? new JobSegment(vertices[i - 1], vertices[i]));
            }
        }

        public override IGCSegment GetSegment(int index)
        {
            return index >= 0 && index < segments.Count ? segments[index] : null;
        }

        /// <summary>The index-th vertex: the start of each segment, then the end of the last.</summary>
        public override IGCPoint GetPoint(int index)
        {
            if (index < 0 || index >= PointCount)
            {
                return null;
            }

            return index < segments.Count ? segments[index].Point1 : segments[index - 1].Point2;
        }

        internal List<NLLocation> GetVertices()
        {
            var list = new List<NLLocation>();
            for (int i = 0; i < segments.Count; i++)
            {
                if (i == 0)
                {
                    list.Add(segments[i].Point1.Location);
                }

                list.Add(segments[i].Point2.Location);
            }

            return list;
        }

        /// <summary>The line as a polyline of its segments, from its start station; closed when it ends on its first point.</summary>
        public SCS900Polyline ConvertToPolySeg()
        {
            var polyline = new SCS900Polyline { StationOrigin = StationOrigin, Closed = Closed || PointCount > 3 && GetPoint(0) == GetPoint(PointCount - 1) };
            segments.ForEach(polyline.AddSegment);
            return polyline;
        }

        public void UpdateStationOrigin()
        {
            var start = SCS900ShapeObjectDB.Instance.GetAttributes(this)[PolylineAttributes.StartStation];
            StationOrigin = start is double ? (double)start : 0.0;
        }

        public Brimeto.SCS900.Framework.Data.SQLite.IGCShapeLayer GetLayer()
        {
            return null;
        }

        public System.Drawing.Color GetColor()
        {
            return System.Drawing.Color.Empty;
        }

        public NLSmartString ToSmartString()
        {
            return NLSmartString.FromFixedText(ToString());
        }

        /// <summary>The line's name: the one it was given, else the description stored with it.</summary>
        public override string ToString()
        {
            return Name ?? SCS900ShapeObjectDB.Instance.GetAttributes(this)[PolylineAttributes.Description] as string ?? string.Empty;
        }
    }

    /// <summary>
    /// A line seen as an alignment: stations along it and offsets from it (right positive), in plan.
    /// </summary>
    public class GCAlignment : IGCAlignment
    {
        private readonly IGCPolyline line;

        public GCAlignment(IGCPolyline line)
        {
            this.line = line;
            StationInterval = 10.0;
        }

        public IGCPolyline PolyLine
        {
            get { return line; }
        }

        public string Name
        {
            get { return line.ToString(); }
        }

        public double StationInterval { get; set; }

        public int LoadTimePoint
        {
            get { return 0; }
        }

        public IGCAlignment OffsetPolyline
        {
            get { return null; }
        }

        public bool IsXSectionDefined
        {
            get { return false; }
        }

        public bool IsElevationDefined
        {
            get
            {
                var vertices = Vertices();
                return vertices.Count > 1 && vertices.TrueForAll(v => v.IsVerticalValid());
            }
        }

        protected virtual double StartStation
        {
            get { return line.StationOrigin is double ? (double)line.StationOrigin : 0.0; }
        }

        public StationPoint StartStationPoint
        {
            get { return AtStation(StartStation); }
        }

        public StationPoint EndStationPoint
        {
            get { return AtStation(StartStation + Length()); }
        }

        public StationPoint HalStartStationPoint
        {
            get { return StartStationPoint; }
        }

        public StationPoint HalEndStationPoint
        {
            get { return EndStationPoint; }
        }

        public bool IsOpened()
        {
            var vertices = Vertices();
            return vertices.Count < 2 || vertices[0].Inverse(vertices[vertices.Count - 1]) > 1e-9;
        }

        /// <summary>Station and offset (right positive) of the location from the nearest segment.</summary>
        public bool GetStationOffsetOfPoint(NLLocation location, out StationPoint stationPoint, out double offset, bool allowBeyondEnds)
        {
            stationPoint = StationPoint.InvalidStationPoint;
            offset = NLConstants.MissingValue;
            var vertices = Vertices();
            if (vertices.Count < 2 || NLLocation.IsNullOrInvalid(location))
            {
                return false;
            }

            double best = double.MaxValue;
            double along = 0.0;
            bool found = false;
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                var a = vertices[i];
                var b = vertices[i + 1];
                double dx = b.x - a.x;
                double dy = b.y - a.y;
                double length = Math.Sqrt(dx * dx + dy * dy);
                if (length > 0)
                {
                    double t = ((location.x - a.x) * dx + (location.y - a.y) * dy) / length;
                    bool first = i == 0;
                    bool last = i == vertices.Count - 2;
                    double low = first && allowBeyondEnds ? double.MinValue : 0.0;
                    double high = last && allowBeyondEnds ? double.MaxValue : length;
                    if (t >= low - 1e-9 && t <= high + 1e-9)
                    {
                        double side = ((location.x - a.x) * dy - (location.y - a.y) * dx) / length;
                        if (Math.Abs(side) < best)
                        {
                            best = Math.Abs(side);
                            offset = side;
                            stationPoint = AtStation(StartStation + along + t);
                            found = true;
                        }
                    }
                }

                along += length;
            }

            return found;
        }

        /// <summary>
        /// The location at the station, moved the offset square to the line (right positive), and the
        /// azimuth it is moved along (square to the line, to the right).
        /// </summary>
        public bool GetOffsetLoc(StationPoint stationPoint, double offset, out NLLocation location, out double azimuth)
        {
            location = NLLocation.GetInvalidLoc();
            azimuth = NLConstants.MissingValue;
            if (stationPoint == null)
            {
                return false;
            }

            NLLocation onLine;
            if (!Locate(stationPoint.Station, out onLine, out azimuth))
            {
                return false;
            }

            azimuth = NLMath.Mod2PI(azimuth + Math.PI / 2.0);
            location = onLine.Traverse2D(azimuth, offset);
            return true;
        }

        public void GetStationAzimuth(object station, out double azimuth)
        {
            double value = station is StationPoint ? ((StationPoint)station).Station : Convert.ToDouble(station);
            NLLocation onLine;
            Locate(value, out onLine, out azimuth);
        }

        public StationPoint GetNextStation(StationPoint stationPoint, bool includeTangentPoints)
        {
            return Step(stationPoint, true, includeTangentPoints);
        }

        public StationPoint GetPreviousStation(StationPoint stationPoint, bool includeTangentPoints)
        {
            return Step(stationPoint, false, includeTangentPoints);
        }

        public bool IsTangentPointStation(StationPoint stationPoint)
        {
            return stationPoint != null && TangentStations().Exists(s => Math.Abs(s - stationPoint.Station) < 0.0005);
        }

        public Dictionary<StationPoint, AlignmentPointType> GetTangentStations()
        {
            var stations = new Dictionary<StationPoint, AlignmentPointType>();
            foreach (double station in TangentStations())
            {
                stations[AtStation(station)] = AlignmentPointType.Tangent;
            }

            return stations;
        }

        public IGCXSection GetXSection(StationPoint stationPoint)
        {
            return null;
        }

        public IGCXSection GetXSection(StationPoint stationPoint, bool withOffsets)
        {
            return null;
        }

        public List<SCS900Polyline> GetXSectionLines()
        {
            return new List<SCS900Polyline>();
        }

        public NLLocation GetOffsetLocToOriginal(double station, double offset)
        {
            NLLocation location;
            double azimuth;
            return GetOffsetLoc(AtStation(station), offset, out location, out azimuth) ? location : null;
        }

        public NLLocation ConvertPlanCoordsToXS(object station, NLLocation location)
        {
            return NLLocation.GetInvalidLoc();
        }

        public NLLocation ConvertXSCoordsToPlan(object station, NLLocation location)
        {
            return NLLocation.GetInvalidLoc();
        }

        public override string ToString()
        {
            return Name;
        }

        protected virtual List<NLLocation> Vertices()
        {
            var polyline = line as JobPolyline;
            if (polyline != null)
            {
                return polyline.GetVertices();
            }

            var list = new List<NLLocation>();
            for (int i = 0; i < line.PointCount; i++)
            {
                var point = line.GetPoint(i);
                if (point != null)
                {
                    list.Add(point.Location);
                }
            }

            return list;
        }

        private double Length()
        {
            var vertices = Vertices();
            double length = 0.0;
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                length += vertices[i].Inverse(vertices[i + 1]);
            }

            return length;
        }

        private List<double> TangentStations()
        {
            var vertices = Vertices();
            var stations = new List<double>();
            double station = StartStation;
            for (int i = 0; i < vertices.Count; i++)
            {
                if (i > 0)
                {
                    station += vertices[i - 1].Inverse(vertices[i]);
                }

                stations.Add(station);
            }

            return stations;
        }

        private StationPoint AtStation(double station)
        {
            NLLocation location;
            double azimuth;
            Locate(station, out location, out azimuth);
            return new StationPoint(location, station);
        }

        /// <summary>
        /// Plan location (elevation interpolated, missing unless both ends of the segment have one) and azimuth at the station; beyond
        /// the ends the end segments go on straight.
        /// </summary>
        private bool Locate(double station, out NLLocation location, out double azimuth)
        {
            location = NLLocation.GetInvalidLoc();
            azimuth = NLConstants.MissingValue;
            var vertices = Vertices();
            if (vertices.Count < 2 || NLConstants.IsMissingValue(station))
            {
                return false;
            }

            double remaining = station - StartStation;
            for (int i = 0; i < vertices.Count - 1; i++)
            {
                var a = vertices[i];
                var b = vertices[i + 1];
                double length = a.Inverse(b);
                if (remaining <= length || i == vertices.Count - 2)
                {
                    azimuth = a.Azimuth(b);
                    location = a.Traverse2D(azimuth, remaining);
                    if (!a.IsVerticalValid() || !b.IsVerticalValid())
                    {
                        location.z = NLConstants.MissingValue;
                    }
                    else if (length > 0)
                    {
                        location.z = a.z + (b.z - a.z) * remaining / length;
                    }

                    return true;
                }

                remaining -= length;
            }

            return false;
        }

        private StationPoint Step(StationPoint stationPoint, bool forward, bool includeTangentPoints)
        {
            if (stationPoint == null || StationInterval <= 0)
            {
                return StationPoint.InvalidStationPoint;
            }

            double start = StartStation;
            double end = start + Length();
            double current = stationPoint.Station;
            double next = forward
                ? start + (Math.Floor((current - start) / StationInterval + 1e-9) + 1) * StationInterval
                : start + (Math.Ceiling((current - start) / StationInterval - 1e-9) - 1) * StationInterval;
            if (includeTangentPoints)
            {
                foreach (double tangent in TangentStations())
                {
                    if (forward && tangent > current + 1e-9 && tangent < next)
                    {
                        next = tangent;
                    }
                    else if (!forward && tangent < current - 1e-9 && tangent > next)
                    {
                        next = tangent;
                    }
                }
            }

            if (forward && current >= end - 1e-9 || !forward && current <= start + 1e-9)
            {
                return StationPoint.InvalidStationPoint;
            }

            next = Math.Max(start, Math.Min(end, next));
            return AtStation(next);
        }
    }

    public partial class SCS900ShapeObjectDB
    {
        /// <summary>A straight segment between the two points, for the caller to add to the line.</summary>
        public IGCLineSegment CreateLineSegment(IGCPolyline line, IGCPoint start, IGCPoint end, bool isNew)
        {
            return new JobSegment(start, end);
        }
    }
}
