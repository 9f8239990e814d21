// Stand-in for the host application: the models that create an arc or a circle from picked points (real plane geometry).
namespace Brimeto.SCS900.Data.DxfData
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using SCS900DxfUnmanaged;

    /// <summary>
    /// An arc from its start and end point and either a third point on the arc (the centre is then
    /// the centre of the circle through the three) or a radius (the centre on the left of start to
    /// end, or on the right once inverted). Saving writes the arc to the design's DXF file.
    /// </summary>
    public partial class CreateArcModel : CogoModel
    {
        private double radius;
        private bool centreOnRight;
        private bool largeArc;

        public IGCPoint ArcStartPoint
        {
            get { return base.Points.Count > 0 ? base.Points[0] : null; }
        }

        public IGCPoint ArcEndPoint
        {
            get { return base.Points.Count > 1 ? base.Points[1] : null; }
        }

        /// <summary>The third point picked, on the arc (null when the radius was entered).</summary>
        public IGCPoint TopOfArcPoint
        {
            get { return base.Points.Count > 2 ? base.Points[2] : null; }
        }

        /// <summary>The centre, or null until it can be computed.</summary>
        public IGCPoint CenterPoint
        {
            get
            {
                NLLocation centre = Centre();
                return centre == null ? null : new LocationPoint(centre);
            }
        }

        public double Radius
        {
            get
            {
                NLLocation centre = Centre();
                return centre == null ? radius : PlanDistance(centre, ArcStartPoint.Location);
            }
        }

        /// <summary>Whether the arc runs the long way round from start to end.</summary>
        public bool IsLargeArc
        {
            get { return largeArc; }
        }

        public override bool IsReadyToSave
        {
            get { return CenterPoint != null; }
        }

        protected override int MaxPoints
        {
            get { return 3; }
        }

        protected override string Title
        {
            get { return "Arc"; }
        }

        public void SetRadius(double value)
        {
            radius = value;
        }

        /// <summary>Puts the centre on the other side of the chord; false when there is no centre yet.</summary>
        public bool InverseCenterPoint()
        {
            if (CenterPoint == null)
            {
                return false;
            }

            centreOnRight = !centreOnRight;
            return true;
        }

        /// <summary>Takes the other arc of the circle; false when there is no centre yet.</summary>
        public bool InverseArcSelection()
        {
            if (CenterPoint == null)
            {
                return false;
            }

            largeArc = !largeArc;
            return true;
        }

        /// <summary>The points with their elevations adjusted (start, end, centre).</summary>
        public void UpdateArcElevations(IGCPoint start, IGCPoint end, IGCPoint centre)
        {
            base.Points[0] = new LocationPoint(start.Location);
            base.Points[1] = new LocationPoint(end.Location);
        }

        public override void Reset()
        {
            base.Reset();
            radius = 0.0;
            centreOnRight = false;
            largeArc = false;
        }

        /// <summary>Adds the arc to the native DXF file and writes the file; a name in use is refused.</summary>
        public bool SaveArc(string name, string path, object nativeFile, out NLSmartString error)
        {
            error = null;
            var file = nativeFile as NativeDxfFile;
            NLLocation centre = Centre();
            if (file == null || centre == null || string.IsNullOrEmpty(name))
            {
                error = NLSmartString.FromFixedText("Arc cannot be saved");
                return false;
            }

            double start = Degrees(centre, ArcStartPoint.Location);
            double end = Degrees(centre, ArcEndPoint.Location);
            // Through a third point the arc sweeps the way that passes it; else by the side of the centre.
            bool counterClockwise = TopOfArcPoint != null
                ? (Degrees(centre, TopOfArcPoint.Location) - start + 360.0) % 360.0 < (end - start + 360.0) % 360.0
                : !centreOnRight ^ largeArc;
            file.Entities.AddRange(new[]
            {
                "0", "ARC", "8", name,
                "10", Text(centre.x), "20", Text(centre.y), "30", Text(centre.z),
                "40", Text(Radius),
                "50", Text(counterClockwise ? start : end), "51", Text(counterClockwise ? end : start),
            });
            file.Save(path);
            return true;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            NLLocation centre = Centre();
            if (centre != null)
            {
                yield return Result("Center Easting", centre.x);
                yield return Result("Center Northing", centre.y);
                yield return Result("Radius", Radius);
            }
        }

        private NLLocation Centre()
        {
            if (base.Points.Count < 2)
            {
                return null;
            }

            NLLocation a = base.Points[0].Location;
            NLLocation b = base.Points[1].Location;
            if (base.Points.Count > 2)
            {
                return Circumcentre(a, b, base.Points[2].Location);
            }

            double half = PlanDistance(a, b) / 2.0;
            if (half <= 0.0 || radius < half)
            {
                return null;
            }

            double along = Math.Sqrt(radius * radius - half * half);
            double ux = (b.x - a.x) / (2.0 * half);
            double uy = (b.y - a.y) / (2.0 * half);
            double side = centreOnRight ? 1.0 : -1.0;
            return new NLLocation((a.x + b.x) / 2.0 + side * uy * along, (a.y + b.y) / 2.0 - side * ux * along, (a.z + b.z) / 2.0);
        }

        internal static NLLocation Circumcentre(NLLocation a, NLLocation b, NLLocation c)
        {
            double d = 2.0 * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
            if (Math.Abs(d) < 1e-12)
            {
                return null;
            }

            double a2 = a.x * a.x + a.y * a.y;
            double b2 = b.x * b.x + b.y * b.y;
            double c2 = c.x * c.x + c.y * c.y;
            return new NLLocation(
                (a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d,
                (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d,
                (a.z + b.z) / 2.0);
        }

        private static double Degrees(NLLocation centre, NLLocation point)
        {
            double angle = Math.Atan2(point.y - centre.y, point.x - centre.x) * 180.0 / Math.PI;
            return angle < 0 ? angle + 360.0 : angle;
        }

        internal static string Text(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A circle from its centre and either a point on it or an entered radius. Saving writes the
    /// circle to the design's circle file.
    /// </summary>
    public partial class CreateCircleModel : CogoModel
    {
        private double radius;

        public IGCPoint CenterPoint
        {
            get { return base.Points.Count > 0 ? base.Points[0] : null; }
        }

        /// <summary>The point picked on the circle (null when the radius was entered).</summary>
        public IGCPoint OutsidePoint
        {
            get { return base.Points.Count > 1 ? base.Points[1] : null; }
        }

        public double Radius
        {
            get { return OutsidePoint != null ? PlanDistance(CenterPoint.Location, OutsidePoint.Location) : radius; }
        }

        public override bool IsReadyToSave
        {
            get { return CenterPoint != null && Radius > 0.0; }
        }

        protected override int MaxPoints
        {
            get { return 2; }
        }

        protected override string Title
        {
            get { return "Circle"; }
        }

        public void SetRadius(double value)
        {
            radius = value;
        }

        /// <summary>The points with their elevations adjusted (centre, point on the circle).</summary>
        public void UpdatePointElevations(IGCPoint centre, IGCPoint outside)
        {
            if (centre != null)
            {
                base.Points[0] = new LocationPoint(centre.Location);
            }

            if (outside != null && base.Points.Count > 1)
            {
                base.Points[1] = new LocationPoint(outside.Location);
            }
        }

        public override void Reset()
        {
            base.Reset();
            radius = 0.0;
        }

        /// <summary>Adds the circle to the native file and writes the file.</summary>
        public bool SaveCircle(string name, string path, object nativeFile, out NLSmartString error)
        {
            error = null;
            var file = nativeFile as NativeDxfFile;
            if (file == null || !IsReadyToSave || string.IsNullOrEmpty(name))
            {
                error = NLSmartString.FromFixedText("Circle cannot be saved");
                return false;
            }

            NLLocation centre = CenterPoint.Location;
            file.Entities.AddRange(new[]
            {
                "0", "CIRCLE", "8", name,
                "10", CreateArcModel.Text(centre.x), "20", CreateArcModel.Text(centre.y), "30", CreateArcModel.Text(centre.z),
                "40", CreateArcModel.Text(Radius),
            });
            file.Save(path);
            return true;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            if (IsReadyToSave)
            {
                yield return Result("Center Easting", CenterPoint.Location.x);
                yield return Result("Center Northing", CenterPoint.Location.y);
                yield return Result("Radius", Radius);
            }
        }
    }
}
