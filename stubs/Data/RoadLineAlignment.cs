// Stand-in for the host application: the alignment of a keyed-in road of the road file (its lines and arcs, and its vertical alignment).
namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.ProData;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// A road line of the job seen as an alignment: stations run along its straight segments and
    /// arcs, offsets are square to it (right positive), and the elevation at a station is the one
    /// of the road's vertical alignment (grades and parabolas, as the road builder computes them).
    /// </summary>
    public class RoadLineAlignment : ProRoadingAlignment, IGCAlignment
    {
        private readonly IGCPolyline line;
        private readonly KeyInProRoadBuilder vertical = new KeyInProRoadBuilder();
        private readonly bool hasVertical;

        public RoadLineAlignment(IGCPolyline line, KeyedInRoad road)
            : base(line)
        {
            this.line = line;
            RoadErrorInfo<ValElementData> error = null;
            hasVertical = road != null && vertical.SetVal(road.Val, ref error) && vertical.VerticalPoints.Count > 1;
        }

        /// <summary>The alignment of the road line when it is a road of the job's road file; else null.</summary>
        public static IGCAlignment For(IGCPolyline line)
        {
            RoadDocument document = SCS900ShapeObjectDB.Instance.GetRoadDoc() as RoadDocument;
            KeyedInRoad road = line == null || line.Type != PolylineType.Road || document == null
                ? null
                : document.Roads.FirstOrDefault(r => ReferenceEquals(r.Line, line));
            return road == null ? null : new RoadLineAlignment(line, road);
        }

        /// <summary>A straight piece or an arc of the road, with its station range.</summary>
        private sealed class Piece
        {
            public NLLocation Start;
            public NLLocation Center;
            public double Turn;
            public double StartStation;
            public double Length;

            public bool IsArc
            {
                get { return Center != null; }
            }

            /// <summary>Plan location and direction of travel at the distance along the piece (beyond its ends a line goes on straight).</summary>
            public NLLocation At(double along, out double azimuth, NLLocation end)
            {
                if (!IsArc)
                {
                    azimuth = Start.Azimuth(end);
                    return new NLLocation(Start.x, Start.y).Traverse2D(azimuth, along);
                }

                double radius = Center.Inverse(Start);
                double radial = Center.Azimuth(Start) + Turn * along / radius;
                azimuth = NLMath.Mod2PI(radial + Turn * Math.PI / 2.0);
                return new NLLocation(Center.x, Center.y).Traverse2D(radial, radius);
            }
        }

        private List<Piece> Pieces(out List<NLLocation> ends)
        {
            var pieces = new List<Piece>();
            ends = new List<NLLocation>();
            double station = StartStation;
            for (int i = 0; i < line.SegmentCount; i++)
            {
                IGCSegment segment = line.GetSegment(i);
                NLLocation start = segment.Point1.Location;
                NLLocation end = segment.Point2.Location;
                var piece = new Piece { Start = start, StartStation = station };
                IGCArcSegment arc = segment as IGCArcSegment;
                if (arc != null)
                {
                    piece.Center = arc.RadiusPoint;
                    piece.Turn = arc.Left ? -1.0 : 1.0;
                    double sweep = NLMath.Mod2PI(piece.Turn * (arc.RadiusPoint.Azimuth(end) - arc.RadiusPoint.Azimuth(start)));
                    piece.Length = arc.RadiusPoint.Inverse(start) * sweep;
                }
                else
                {
                    piece.Length = start.Inverse(end);
                }

                pieces.Add(piece);
                ends.Add(end);
                station += piece.Length;
            }

            return pieces;
        }

        private double EndStation
        {
            get
            {
                List<NLLocation> ends;
                List<Piece> pieces = Pieces(out ends);
                return pieces.Count == 0 ? StartStation : pieces[pieces.Count - 1].StartStation + pieces[pieces.Count - 1].Length;
            }
        }

        /// <summary>Location (with the road's elevation there) and direction at the station; false off a line without pieces.</summary>
        private bool Locate(double station, out NLLocation location, out double azimuth)
        {
            location = NLLocation.GetInvalidLoc();
            azimuth = NLConstants.MissingValue;
            List<NLLocation> ends;
            List<Piece> pieces = Pieces(out ends);
            if (pieces.Count == 0 || NLConstants.IsMissingValue(station))
            {
                return false;
            }

            int index = pieces.FindIndex(p => station <= p.StartStation + p.Length + 1e-9);
            index = index < 0 ? pieces.Count - 1 : index;
            location = pieces[index].At(station - pieces[index].StartStation, out azimuth, ends[index]);
            double elevation, grade;
            if (hasVertical && vertical.ElevationAt(station, out elevation, out grade))
            {
                location.z = elevation;
            }

            return true;
        }

        private StationPoint AtStation(double station)
        {
            NLLocation location;
            double azimuth;
            Locate(station, out location, out azimuth);
            return new StationPoint(location, station);
        }

        public new StationPoint StartStationPoint
        {
            get { return AtStation(StartStation); }
        }

        public new StationPoint EndStationPoint
        {
            get { return AtStation(EndStation); }
        }

        public new StationPoint HalStartStationPoint
        {
            get { return StartStationPoint; }
        }

        public new StationPoint HalEndStationPoint
        {
            get { return EndStationPoint; }
        }

        /// <summary>True when the road has a vertical alignment.</summary>
        public new bool IsElevationDefined
        {
            get { return hasVertical; }
        }

        /// <summary>The location at the station, moved the offset square to the road (right positive), and the azimuth it is moved along.</summary>
        public new bool GetOffsetLoc(StationPoint stationPoint, double offset, out NLLocation location, out double azimuth)
        {
            location = NLLocation.GetInvalidLoc();
            azimuth = NLConstants.MissingValue;
            NLLocation onLine;
            if (stationPoint == null || !Locate(stationPoint.Station, out onLine, out azimuth))
            {
                return false;
            }

            azimuth = NLMath.Mod2PI(azimuth + Math.PI / 2.0);
            location = onLine.Traverse2D(azimuth, offset);
            return true;
        }

        public new NLLocation GetOffsetLocToOriginal(double station, double offset)
        {
            NLLocation location;
            double azimuth;
            return GetOffsetLoc(new StationPoint(null, station), offset, out location, out azimuth) ? location : null;
        }

        public new void GetStationAzimuth(object station, out double azimuth)
        {
            double value = station is StationPoint ? ((StationPoint)station).Station : Convert.ToDouble(station);
            NLLocation onLine;
            Locate(value, out onLine, out azimuth);
        }

        /// <summary>Station and offset (right positive) of the location from the nearest line or arc of the road.</summary>
        public new bool GetStationOffsetOfPoint(NLLocation location, out StationPoint stationPoint, out double offset, bool allowBeyondEnds)
        {
            stationPoint = StationPoint.InvalidStationPoint;
            offset = NLConstants.MissingValue;
            List<NLLocation> ends;
            List<Piece> pieces = Pieces(out ends);
            if (pieces.Count == 0 || NLLocation.IsNullOrInvalid(location))
            {
                return false;
            }

            double best = double.MaxValue;
            double bestStation = 0.0;
            for (int i = 0; i < pieces.Count; i++)
            {
                Piece piece = pieces[i];
                double along;
                double side;
                if (piece.IsArc)
                {
                    double radius = piece.Center.Inverse(piece.Start);
                    along = radius * NLMath.Mod2PI(piece.Turn * (piece.Center.Azimuth(location) - piece.Center.Azimuth(piece.Start)));
                    side = piece.Turn * (radius - piece.Center.Inverse(location));
                }
                else
                {
                    double azimuth = piece.Start.Azimuth(ends[i]);
                    double dx = location.x - piece.Start.x;
                    double dy = location.y - piece.Start.y;
                    along = dx * Math.Sin(azimuth) + dy * Math.Cos(azimuth);
                    side = dx * Math.Cos(azimuth) - dy * Math.Sin(azimuth);
                }

                bool first = i == 0 && allowBeyondEnds && !piece.IsArc;
                bool last = i == pieces.Count - 1 && allowBeyondEnds && !piece.IsArc;
                if ((along >= -1e-9 || first) && (along <= piece.Length + 1e-9 || last) && Math.Abs(side) < Math.Abs(best))
                {
                    best = side;
                    bestStation = piece.StartStation + along;
                }
            }

            if (best == double.MaxValue)
            {
                return false;
            }

            offset = best;
            stationPoint = AtStation(bestStation);
            return true;
        }

        /// <summary>The stations where the road's lines and arcs meet, its start and its end.</summary>
        private List<double> TangentStations()
        {
            List<NLLocation> ends;
            List<double> stations = Pieces(out ends).Select(p => p.StartStation).ToList();
            stations.Add(EndStation);
            return stations;
        }

        public new Dictionary<StationPoint, AlignmentPointType> GetTangentStations()
        {
            var stations = new Dictionary<StationPoint, AlignmentPointType>();
            foreach (double station in TangentStations())
            {
                stations[AtStation(station)] = AlignmentPointType.Tangent;
            }

            return stations;
        }

        public new bool IsTangentPointStation(StationPoint stationPoint)
        {
            return stationPoint != null && TangentStations().Exists(s => Math.Abs(s - stationPoint.Station) < 0.0005);
        }

        public new StationPoint GetNextStation(StationPoint stationPoint, bool includeTangentPoints)
        {
            return Step(stationPoint, true, includeTangentPoints);
        }

        public new StationPoint GetPreviousStation(StationPoint stationPoint, bool includeTangentPoints)
        {
            return Step(stationPoint, false, includeTangentPoints);
        }

        /// <summary>The next (or previous) whole station interval, or tangent point when nearer; invalid past the ends.</summary>
        private StationPoint Step(StationPoint stationPoint, bool forward, bool includeTangentPoints)
        {
            double start = StartStation;
            double end = EndStation;
            if (stationPoint == null || StationInterval <= 0
                || (forward && stationPoint.Station >= end - 1e-9) || (!forward && stationPoint.Station <= start + 1e-9))
            {
                return StationPoint.InvalidStationPoint;
            }

            double current = stationPoint.Station;
            double next = forward
                ? start + (Math.Floor((current - start) / StationInterval + 1e-9) + 1) * StationInterval
                : start + (Math.Ceiling((current - start) / StationInterval - 1e-9) - 1) * StationInterval;
            if (includeTangentPoints)
            {
                foreach (double tangent in TangentStations())
                {
                    if ((forward && tangent > current + 1e-9 && tangent < next) || (!forward && tangent < current - 1e-9 && tangent > next))
                    {
                        next = tangent;
                    }
                }
            }

            return AtStation(Math.Max(start, Math.Min(end, next)));
        }
    }
}
