// Stand-in for the host application: the models of points at a station and offset of a selected line (real plane geometry).
namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;

    /// <summary>The base of the host's COGO data models.</summary>
    public abstract class BaseCogoModel : CogoModel
    {
    }

    public partial class AlignmentSelectionModel
    {
        /// <summary>Moves to the line's next station (by its station interval); false at the end.</summary>
        public bool GoToNextStation()
        {
            StationPoint next = Alignment == null || StationPoint == null ? null : Alignment.GetNextStation(StationPoint, true);
            if (next == null || next.Station <= StationPoint.Station)
            {
                return false;
            }

            StationPoint = next;
            return true;
        }

        /// <summary>Moves to the line's previous station; false at the start.</summary>
        public bool GoToPreviousStation()
        {
            StationPoint previous = Alignment == null || StationPoint == null ? null : Alignment.GetPreviousStation(StationPoint, true);
            if (previous == null || previous.Station >= StationPoint.Station)
            {
                return false;
            }

            StationPoint = previous;
            return true;
        }
    }

    /// <summary>
    /// A point at a station of the selected line, offset square to it (right positive); its
    /// elevation is the entered one, else the line's elevation there plus the vertical offset.
    /// </summary>
    public abstract class BaseLineStationOffsetModel : BaseCogoModel
    {
        protected const double InvalidValue = -9.99e27;

        protected BaseLineStationOffsetModel(AlignmentSelectionModel selection)
        {
            AlignmentSelectionModel = selection;
            Reset();
        }

        public AlignmentSelectionModel AlignmentSelectionModel { get; }

        public double Station { get; set; }

        public double HOffset { get; set; }

        public double VOffset { get; set; }

        public double Slope { get; set; }

        public double Elevation { get; set; } = InvalidValue;

        /// <summary>Whether the point lies off the line.</summary>
        public bool ShouldUseOffset
        {
            get { return HOffset != 0.0 || VOffset != 0.0; }
        }

        /// <summary>The computed point, or null while no line is selected.</summary>
        public virtual IGCPoint Point
        {
            get
            {
                NLLocation location = Offset(Station, HOffset, 0.0);
                return location == null ? null : new LocationPoint(location);
            }
        }

        public override bool IsReadyToSave
        {
            get { return Point != null; }
        }

        protected override string Title
        {
            get { return "Station offset"; }
        }

        public override void Reset()
        {
            base.Reset();
            StationPoint start = AlignmentSelectionModel?.StationPoint;
            Station = start == null ? 0.0 : start.Station;
            HOffset = 0.0;
            VOffset = 0.0;
            Slope = 0.0;
            Elevation = InvalidValue;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            IGCPoint point = Point;
            if (point != null)
            {
                yield return Result("Station", Station);
                yield return Result("Offset", HOffset);
                yield return Result("Easting", point.Location.x);
                yield return Result("Northing", point.Location.y);
                yield return Result("Elevation", point.Location.z);
            }
        }

        /// <summary>The bearing of the line at the station (radians, clockwise from north); on an arc the short step keeps it tangent.</summary>
        protected double Bearing(double station)
        {
            IGCAlignment alignment = AlignmentSelectionModel?.Alignment;
            NLLocation a = alignment?.GetOffsetLocToOriginal(station, 0.0);
            NLLocation b = alignment?.GetOffsetLocToOriginal(station + 0.0001, 0.0);
            if (a == null || b == null || PlanDistance(a, b) < 1e-9)
            {
                a = alignment?.GetOffsetLocToOriginal(station - 0.0001, 0.0);
                b = alignment?.GetOffsetLocToOriginal(station, 0.0);
            }

            return a == null || b == null ? 0.0 : Math.Atan2(b.x - a.x, b.y - a.y);
        }

        /// <summary>The location at the station, along the given bearing offset from the line's, at the distance.</summary>
        protected NLLocation Offset(double station, double distance, double deflection)
        {
            IGCAlignment alignment = AlignmentSelectionModel?.Alignment;
            NLLocation onLine = alignment?.GetOffsetLocToOriginal(station, 0.0);
            if (onLine == null)
            {
                return null;
            }

            double bearing = Bearing(station) + Math.PI / 2.0 + deflection;
            double z = Elevation != InvalidValue ? Elevation : onLine.z + VOffset;
            return new NLLocation(onLine.x + distance * Math.Sin(bearing), onLine.y + distance * Math.Cos(bearing), z);
        }
    }

    /// <summary>The point at the entered station and offset, once created (a reset drops it).</summary>
    public class OffsetPointAtStationModel : BaseLineStationOffsetModel
    {
        private bool created;

        public OffsetPointAtStationModel(AlignmentSelectionModel selection)
            : base(selection)
        {
        }

        /// <summary>Null until CreateStationOffsetPoint; then it follows the station and offsets.</summary>
        public override IGCPoint Point
        {
            get { return created ? base.Point : null; }
        }

        /// <summary>Creates the point; it follows the station and offsets from then on.</summary>
        public void CreateStationOffsetPoint()
        {
            created = true;
        }

        public override void Reset()
        {
            base.Reset();
            created = false;
        }
    }

    /// <summary>
    /// The point at the horizontal offset from the station, in the direction square to the line
    /// turned by the deflection angle (radians, clockwise).
    /// </summary>
    public class DeflectionFromLineModel : BaseLineStationOffsetModel
    {
        public DeflectionFromLineModel(AlignmentSelectionModel selection)
            : base(selection)
        {
            Station = selection?.StationPoint == null ? 0.0 : selection.StationPoint.Station;
        }

        public double DeflectionAngle { get; set; }

        public override IGCPoint Point
        {
            get
            {
                StationPoint station = AlignmentSelectionModel?.StationPoint;
                NLLocation location = station == null ? null : Offset(station.Station, HOffset, DeflectionAngle - Math.PI / 2.0);
                return location == null ? null : new LocationPoint(location);
            }
        }

        /// <summary>The point follows the station, angle and offset at once; nothing is kept.</summary>
        public void CreateDeflectionPoint()
        {
        }

        public override void Reset()
        {
            base.Reset();
            DeflectionAngle = 0.0;
        }
    }

    /// <summary>Points offset from the selected line: at each of its vertices, or at every interval along it.</summary>
    public partial class OffsetPointsFromLineModel : BaseLineStationOffsetModel
    {
        private readonly List<IGCPoint> created = new List<IGCPoint>();

        public OffsetPointsFromLineModel(AlignmentSelectionModel selection)
            : base(selection)
        {
        }

        public PointCreationType PointCreationMethod { get; set; }

        public double PointInterval { get; set; } = 10.0;

        /// <summary>The points made by the last CreateOffsetPoints.</summary>
        public new List<IGCPoint> Points
        {
            get { return created; }
        }

        public override bool IsReadyToSave
        {
            get { return created.Count > 0; }
        }

        public override void Reset()
        {
            base.Reset();
            created?.Clear();
        }

        /// <summary>Makes the points from the line's start to its end, then lets the caller redraw.</summary>
        public void CreateOffsetPoints(object command, Action processEvents, Action refresh)
        {
            created.Clear();
            IGCAlignment alignment = AlignmentSelectionModel?.Alignment;
            if (alignment == null || alignment.StartStationPoint == null || alignment.EndStationPoint == null)
            {
                return;
            }

            var stations = new List<double>();
            if (PointCreationMethod == PointCreationType.Interval && PointInterval > 0.0)
            {
                for (double station = alignment.StartStationPoint.Station; station < alignment.EndStationPoint.Station + 1e-9; station += PointInterval)
                {
                    stations.Add(station);
                }
            }
            else
            {
                foreach (StationPoint tangent in alignment.GetTangentStations().Keys)
                {
                    stations.Add(tangent.Station);
                }

                stations.Sort();
            }

            foreach (double station in stations)
            {
                NLLocation location = Offset(station, HOffset, 0.0);
                if (location != null)
                {
                    created.Add(new LocationPoint(location));
                }

                processEvents?.Invoke();
            }

            refresh?.Invoke();
        }
    }
}
