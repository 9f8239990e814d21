// Stand-in for the host application: a utility line of the job (a pipe that is its own run).
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;

    /// <summary>
    /// A utility line: the job's line with the utility members (stations along it from its start,
    /// its inspection collections). The line is its own run, so it can stand as the active run and
    /// the active inspection line of the job's inspection data.
    /// </summary>
    public class UtilityLinePolyline : JobPolyline, IGCUtilityLinePolyline, IGCInspectionPolyline, IGCUtilityRunPolyline
    {
        public Guid ObjectGuid { get; } = Guid.NewGuid();

        public Dictionary<Guid, NLSmartString> AllInspectionCollections { get; } = new Dictionary<Guid, NLSmartString>();

        public IEnumerable<IGCInspectionDesignCriterion> InspectionCollection { get; } = new List<IGCInspectionDesignCriterion>();

        public Guid InspectionCollectionGuid { get; set; }

        public bool HasBell { get; set; }

        /// <summary>The horizontal tolerance of a check against this line (null: none).</summary>
        public object XYTolerance { get; set; }

        public object LineType { get; set; }

        public double UnitLength { get; set; }

        public string NetworkName { get; set; }

        public object DisplayObjectTypeString
        {
            get { return Name; }
        }

        public string Description
        {
            get { return Name; }
        }

        public bool Closed
        {
            get { return false; }
        }

        /// <summary>The point of beginning: the line's first vertex.</summary>
        public NLLocation POB
        {
            get { return PointCount == 0 ? null : GetPoint(0).Location; }
        }

        public double EndStation
        {
            get
            {
                double length = 0.0;
                for (int i = 0; i < SegmentCount; i++)
                {
                    length += PlanLength(GetSegment(i));
                }

                return StationOrigin + length;
            }
        }

        public IGCSegment FirstSegment
        {
            get { return GetSegment(0); }
        }

        public IGCSegment LastSegment
        {
            get { return GetSegment(SegmentCount - 1); }
        }

        object IGCUtilityLinePolyline.GetPoint(int index)
        {
            return GetPoint(index);
        }

        /// <summary>The station of the location's foot on the nearest segment (in plan).</summary>
        public double Station(NLLocation location)
        {
            double station;
            double elevation;
            Project(location, out station, out elevation);
            return station;
        }

        /// <summary>The line's elevation at the location's foot on the nearest segment (missing unless both its ends have one).</summary>
        public double Elevation(NLLocation location)
        {
            double station;
            double elevation;
            Project(location, out station, out elevation);
            return elevation;
        }

        public new SCS900Polyline ConvertToPolySeg()
        {
            var polyline = new SCS900Polyline();
            for (int i = 0; i < SegmentCount; i++)
            {
                polyline.AddSegment(GetSegment(i));
            }

            return polyline;
        }

        public void Reverse()
        {
            var reversed = new List<IGCSegment>();
            for (int i = SegmentCount - 1; i >= 0; i--)
            {
                reversed.Add(new JobSegment(GetSegment(i).Point2, GetSegment(i).Point1));
            }

            ClearSegments();
            reversed.ForEach(AddSegment);
        }

        /// <summary>The run holds its line and the utility nodes at its vertices (in plan).</summary>
        public bool ContainsObject(IGCShapeObject shapeObject)
        {
            var node = shapeObject as IGCUtilityNodePoint;
            for (int i = 0; node != null && i < PointCount; i++)
            {
                if (GetPoint(i).Location.Inverse(node.Location) < 0.001)
                {
                    return true;
                }
            }

            return ReferenceEquals(shapeObject, this);
        }

        public IGCShapeObject GetFirstObject()
        {
            return this;
        }

        public bool GetNextObject(IGCShapeObject current, out IGCShapeObject next)
        {
            next = null;
            return false;
        }

        private static double PlanLength(IGCSegment segment)
        {
            NLLocation a = segment.Point1.Location;
            NLLocation b = segment.Point2.Location;
            return Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
        }

        private void Project(NLLocation location, out double station, out double elevation)
        {
            station = StationOrigin;
            elevation = NLConstants.NL_MISSING_DOUBLE;
            double best = double.MaxValue;
            double start = StationOrigin;
            for (int i = 0; i < SegmentCount; i++)
            {
                NLLocation a = GetSegment(i).Point1.Location;
                NLLocation b = GetSegment(i).Point2.Location;
                double length = PlanLength(GetSegment(i));
                double t = length <= 0.0 ? 0.0 : ((location.x - a.x) * (b.x - a.x) + (location.y - a.y) * (b.y - a.y)) / (length * length);
                t = Math.Max(0.0, Math.Min(1.0, t));
                double dx = a.x + t * (b.x - a.x) - location.x;
                double dy = a.y + t * (b.y - a.y) - location.y;
                double distance = Math.Sqrt(dx * dx + dy * dy);
                if (distance < best)
                {
                    best = distance;
                    station = start + t * length;
                    elevation = a.IsVerticalValid() && b.IsVerticalValid() ? a.z + t * (b.z - a.z) : NLConstants.NL_MISSING_DOUBLE;
                }

                start += length;
            }
        }
    }
}
