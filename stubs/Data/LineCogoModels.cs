// Stand-in for the host application: the COGO models that compute points on a picked line or segment (real plane geometry).
namespace Brimeto.SCS900.DataModel
{
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;

    /// <summary>
    /// A model fed one line or segment (a new pick replaces the last); <see cref="Points"/> are the
    /// points it computes on it, which the task hands on to be stored.
    /// </summary>
    public abstract partial class BaseLineCogoModel : CogoModel
    {
        /// <summary>The computed points (none until a line or segment is picked).</summary>
        public new List<IGCPoint> Points
        {
            get
            {
                List<NLLocation> vertices = base.Points.Select(p => p.Location).ToList();
                return vertices.Count < 2
                    ? new List<IGCPoint>()
                    : Compute(vertices).Select(l => (IGCPoint)new LocationPoint(l)).ToList();
            }
        }

        public override bool IsReadyToSave
        {
            get { return Points.Count > 0; }
        }

        public override bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            Reset();
            return base.AddNewLine(line, out error);
        }

        public override bool AddNewSegment(IGCSegment segment, out NLSmartString error)
        {
            Reset();
            return base.AddNewSegment(segment, out error);
        }

        /// <summary>The points computed on the picked vertices (two or more).</summary>
        protected abstract IEnumerable<NLLocation> Compute(List<NLLocation> vertices);

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            int index = 1;
            foreach (IGCPoint point in Points)
            {
                yield return Result("Point " + index + " E", point.Location.x);
                yield return Result("Point " + index + " N", point.Location.y);
                yield return Result("Point " + index + " Elev", point.Location.z);
                index++;
            }
        }

        protected static NLLocation Between(NLLocation a, NLLocation b, double fraction)
        {
            return new NLLocation(a.x + (b.x - a.x) * fraction, a.y + (b.y - a.y) * fraction, a.z + (b.z - a.z) * fraction);
        }
    }

    /// <summary>The first and last point of the line or segment.</summary>
    public class EndPointsOfLineModel : BaseLineCogoModel
    {
        protected override string Title
        {
            get { return "End points of line"; }
        }

        protected override IEnumerable<NLLocation> Compute(List<NLLocation> vertices)
        {
            return new[] { vertices[0], vertices[vertices.Count - 1] };
        }
    }

    /// <summary>The middle of each segment of the line (of the one segment picked).</summary>
    public class MidPointOfLineModel : BaseLineCogoModel
    {
        protected override string Title
        {
            get { return "Mid points of line"; }
        }

        protected override IEnumerable<NLLocation> Compute(List<NLLocation> vertices)
        {
            for (int i = 1; i < vertices.Count; i++)
            {
                yield return Between(vertices[i - 1], vertices[i], 0.5);
            }
        }
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// The intersection in plan of two lines, each given by two points (point mode) or by a segment
    /// (line mode); the elevation of each line at the intersection is interpolated along it.
    /// </summary>
    public partial class IntersectionOfLinesModel : CogoModel
    {
        private readonly NLLocation[] ends = new NLLocation[4];

        /// <summary>Point mode (two points a line) until the task says otherwise.</summary>
        public Mode CurrentMode { get; set; } = Mode.PointPointMode;

        public int CurrentPointIndex { get; private set; }

        public int CurrentSegmentIndex { get; private set; }

        public int PointCount
        {
            get { return Array.FindAll(ends, e => e != null).Length; }
        }

        public int SegmentCount
        {
            get { return (ends[0] != null && ends[1] != null ? 1 : 0) + (ends[2] != null && ends[3] != null ? 1 : 0); }
        }

        public override bool IsIntialState
        {
            get { return PointCount == 0; }
        }

        public override bool IsReadyToSave
        {
            get { return IntersectionPoints.Count > 0; }
        }

        protected override string Title
        {
            get { return "Intersection of lines"; }
        }

        /// <summary>The intersection (none while a line is missing or the lines are parallel).</summary>
        public List<IGCPoint> IntersectionPoints
        {
            get
            {
                double t;
                double u;
                return Intersect(out t, out u)
                    ? new List<IGCPoint> { new LocationPoint(new NLLocation(ends[0].x + (ends[1].x - ends[0].x) * t, ends[0].y + (ends[1].y - ends[0].y) * t, ends[0].z + (ends[1].z - ends[0].z) * t)) }
                    : new List<IGCPoint>();
            }
        }

        /// <summary>The elevation of line 1 at the intersection.</summary>
        public List<double> Line1Elevations
        {
            get
            {
                double t;
                double u;
                return Intersect(out t, out u) ? new List<double> { ends[0].z + (ends[1].z - ends[0].z) * t } : new List<double>();
            }
        }

        /// <summary>The elevation of line 2 at the intersection.</summary>
        public List<double> Line2Elevations
        {
            get
            {
                double t;
                double u;
                return Intersect(out t, out u) ? new List<double> { ends[2].z + (ends[3].z - ends[2].z) * u } : new List<double>();
            }
        }

        public void SetCurrentPointIndex(int index)
        {
            CurrentPointIndex = index;
        }

        public void SetCurrentSegmentIndex(int index)
        {
            CurrentSegmentIndex = index;
        }

        /// <summary>Moves on to the first item still empty; true when it moved.</summary>
        public bool AutoAdvanceToNextItem()
        {
            if (CurrentMode == Mode.PointPointMode)
            {
                int next = Array.FindIndex(ends, e => e == null);
                if (next < 0 || next == CurrentPointIndex)
                {
                    return false;
                }

                CurrentPointIndex = next;
                return true;
            }

            int segment = ends[0] == null || ends[1] == null ? 0 : ends[2] == null || ends[3] == null ? 1 : -1;
            if (segment < 0 || segment == CurrentSegmentIndex)
            {
                return false;
            }

            CurrentSegmentIndex = segment;
            return true;
        }

        public override bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            error = null;
            if (point == null || point.Location == null || CurrentMode != Mode.PointPointMode)
            {
                return false;
            }

            ends[CurrentPointIndex] = point.Location;
            return true;
        }

        public override bool AddNewSegment(IGCSegment segment, out NLSmartString error)
        {
            error = null;
            if (segment == null || CurrentMode != Mode.LineLineMode)
            {
                return false;
            }

            ends[CurrentSegmentIndex * 2] = segment.Point1.Location;
            ends[CurrentSegmentIndex * 2 + 1] = segment.Point2.Location;
            return true;
        }

        /// <summary>A whole line counts from its first to its last point.</summary>
        public override bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            error = null;
            if (line == null || line.PointCount < 2 || CurrentMode != Mode.LineLineMode)
            {
                return false;
            }

            ends[CurrentSegmentIndex * 2] = line.GetPoint(0).Location;
            ends[CurrentSegmentIndex * 2 + 1] = line.GetPoint(line.PointCount - 1).Location;
            return true;
        }

        public override void Undo()
        {
            if (CurrentMode == Mode.PointPointMode)
            {
                ends[CurrentPointIndex] = null;
            }
            else
            {
                ends[CurrentSegmentIndex * 2] = null;
                ends[CurrentSegmentIndex * 2 + 1] = null;
            }
        }

        public override void Reset()
        {
            base.Reset();
            Array.Clear(ends, 0, ends.Length);
            CurrentPointIndex = 0;
            CurrentSegmentIndex = 0;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            foreach (IGCPoint point in IntersectionPoints)
            {
                yield return Result("Easting", point.Location.x);
                yield return Result("Northing", point.Location.y);
            }
        }

        /// <summary>Solves P0 + t (P1 - P0) = P2 + u (P3 - P2) in plan.</summary>
        private bool Intersect(out double t, out double u)
        {
            t = 0;
            u = 0;
            if (Array.Exists(ends, e => e == null))
            {
                return false;
            }

            double ax = ends[1].x - ends[0].x;
            double ay = ends[1].y - ends[0].y;
            double bx = ends[3].x - ends[2].x;
            double by = ends[3].y - ends[2].y;
            double cross = ax * by - ay * bx;
            if (Math.Abs(cross) < 1e-12)
            {
                return false;
            }

            double dx = ends[2].x - ends[0].x;
            double dy = ends[2].y - ends[0].y;
            t = (dx * by - dy * bx) / cross;
            u = (dx * ay - dy * ax) / cross;
            return true;
        }
    }
}

namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;

    /// <summary>Points along the picked line: a number of equal segments, or segments of a length.</summary>
    public class SubdivideLineModel : BaseLineCogoModel
    {
        public enum SubdivideMode
        {
            NoOfSegments,
            SegmentLength,
        }

        public SubdivideMode SubdivideMethod { get; set; }

        public int NoOfSegments { get; set; } = 2;

        public double SegmentLength { get; set; } = 10.0;

        protected override string Title
        {
            get { return "Subdivide line"; }
        }

        /// <summary>The points follow the method and values at once; nothing is kept to regenerate.</summary>
        public void RegeneratePoints()
        {
        }

        /// <summary>The points inside the line at each multiple of the segment length (ends excluded).</summary>
        protected override IEnumerable<NLLocation> Compute(List<NLLocation> vertices)
        {
            double total = 0.0;
            for (int i = 1; i < vertices.Count; i++)
            {
                total += PlanDistance(vertices[i - 1], vertices[i]);
            }

            double step = SubdivideMethod == SubdivideMode.NoOfSegments
                ? (NoOfSegments > 0 ? total / NoOfSegments : 0.0)
                : SegmentLength;
            if (step <= 0.0 || total <= 0.0)
            {
                yield break;
            }

            int count = SubdivideMethod == SubdivideMode.NoOfSegments ? NoOfSegments - 1 : (int)Math.Ceiling(total / step - 1e-9) - 1;
            for (int k = 1; k <= count; k++)
            {
                yield return At(vertices, step * k);
            }
        }

        private static NLLocation At(List<NLLocation> vertices, double distance)
        {
            for (int i = 1; i < vertices.Count; i++)
            {
                double length = PlanDistance(vertices[i - 1], vertices[i]);
                if (distance <= length || i == vertices.Count - 1)
                {
                    return Between(vertices[i - 1], vertices[i], length > 0 ? distance / length : 0.0);
                }

                distance -= length;
            }

            return vertices[vertices.Count - 1];
        }
    }

    /// <summary>The points the user picks, as they are.</summary>
    public class FreePointPickModel : CogoModel
    {
        public new List<IGCPoint> Points
        {
            get { return base.Points; }
        }

        public override bool IsReadyToSave
        {
            get { return base.Points.Count > 0; }
        }

        protected override string Title
        {
            get { return "Free point pick"; }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            yield return Result("Points", base.Points.Count);
        }
    }

    /// <summary>The centre (radius point) and radius of the circle through three picked points, in plan.</summary>
    public class RadiusPointModel : CogoModel
    {
        protected override int MaxPoints
        {
            get { return 3; }
        }

        private IGCArcSegment arc;

        /// <summary>An arc picked gives its centre and radius; any other segment gives its end points.</summary>
        public override bool AddNewSegment(IGCSegment segment, out NLSmartString error)
        {
            arc = segment as IGCArcSegment;
            if (arc != null)
            {
                base.Reset();
            }

            return base.AddNewSegment(segment, out error);
        }

        public override void Reset()
        {
            arc = null;
            base.Reset();
        }

        /// <summary>The centre of the arc picked, else of three points not on one line, else null.</summary>
        public NLLocation RadiusLoc
        {
            get
            {
                if (arc != null)
                {
                    return arc.RadiusPoint;
                }

                if (base.Points.Count < 3)
                {
                    return null;
                }

                NLLocation a = Loc(0);
                NLLocation b = Loc(1);
                NLLocation c = Loc(2);
                double d = 2.0 * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
                if (Math.Abs(d) < 1e-12)
                {
                    return null;
                }

                double a2 = a.x * a.x + a.y * a.y;
                double b2 = b.x * b.x + b.y * b.y;
                double c2 = c.x * c.x + c.y * c.y;
                double x = (a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d;
                double y = (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d;
                return new NLLocation(x, y, (a.z + b.z + c.z) / 3.0);
            }
        }

        public double Radius
        {
            get
            {
                NLLocation centre = RadiusLoc;
                return centre == null ? 0.0 : PlanDistance(centre, Loc(0));
            }
        }

        public override bool IsReadyToSave
        {
            get { return RadiusLoc != null; }
        }

        protected override string Title
        {
            get { return "Radius point"; }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            NLLocation centre = RadiusLoc;
            if (centre != null)
            {
                yield return Result("Easting", centre.x);
                yield return Result("Northing", centre.y);
                yield return Result("Radius", Radius);
            }
        }
    }
}
