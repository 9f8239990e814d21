// Stand-in for the host application: the models of a point at a distance and direction from a picked point (real plane geometry).
namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// The origin point picked for a point in direction: the last point picked, kept as picked
    /// (OriginalPoint) so that an elevation set on it can be undone.
    /// </summary>
    public class BasePointSelectionModel : BaseCogoModel
    {
        private const double InvalidValue = -9.99e27;

        protected override int MaxPoints
        {
            get { return 1; }
        }

        /// <summary>The origin point (with the elevation set on it), or null before a pick.</summary>
        public IGCPoint Point { get; private set; }

        /// <summary>The origin point as picked.</summary>
        public IGCPoint OriginalPoint { get; private set; }

        /// <summary>The origin point as picked (the one new points are measured from).</summary>
        public IGCPoint OriginalOriginPoint
        {
            get { return OriginalPoint; }
        }

        /// <summary>The origin's name and coordinates, or empty before a pick.</summary>
        public NLSmartString PointInfo
        {
            get
            {
                if (Point == null)
                {
                    return NLSmartString.Empty;
                }

                NLLocation loc = Point.Location;
                return NLSmartString.FromFixedText((Point.Name ?? string.Empty) + " " + Format(loc.x) + ", " + Format(loc.y)
                    + (loc.Is3d() ? ", " + Format(loc.z) : string.Empty));
            }
        }

        public override bool IsReadyToSave
        {
            get { return Point != null; }
        }

        protected override string Title
        {
            get { return "Point selection"; }
        }

        public override bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            if (!base.AddNewPoint(point, out error))
            {
                return false;
            }

            OriginalPoint = point;
            Point = point;
            return true;
        }

        /// <summary>Adds a point; keepAsOrigin false only records it (the origin stays).</summary>
        public bool AddNewPoint(IGCPoint point, out NLSmartString error, bool keepAsOrigin)
        {
            if (keepAsOrigin)
            {
                return AddNewPoint(point, out error);
            }

            error = null;
            return point != null && point.Location != null;
        }

        /// <summary>Gives the origin the elevation (a copy: the picked point stays as it was).</summary>
        public void SetElevation(double elevation)
        {
            if (Point == null)
            {
                return;
            }

            NLLocation loc = Point.Location;
            Point = new LocationPoint(new NLLocation(loc.x, loc.y, elevation)) { Name = Point.Name };
        }

        /// <summary>Goes back to the origin as picked.</summary>
        public void RestoreToOriginalPoint()
        {
            Point = OriginalPoint;
        }

        public override void Reset()
        {
            base.Reset();
            Point = null;
            OriginalPoint = null;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            if (Point != null)
            {
                yield return Result("Easting", Point.Location.x);
                yield return Result("Northing", Point.Location.y);
            }
        }
    }

    /// <summary>
    /// A point at a horizontal distance (HOffset) and a direction (DeflectionAngle, radians
    /// counter-clockwise, to the left, from grid north) from the origin; a point picked sets both
    /// from the origin to it.
    /// Its elevation is the origin's (the vertical offset is added when the point is saved).
    /// </summary>
    public class PointInDirectionModel : BaseCogoModel
    {
        public PointInDirectionModel(BasePointSelectionModel pointSelectionModel)
        {
            PointSelectionModel = pointSelectionModel;
        }

        public BasePointSelectionModel PointSelectionModel { get; }

        public double HOffset { get; set; }

        public double VOffset { get; set; }

        public double DeflectionAngle { get; set; }

        /// <summary>The new point (set by CreatePointInDirection), or null.</summary>
        public IGCPoint Point { get; private set; }

        public override bool IsReadyToSave
        {
            get { return Point != null; }
        }

        protected override string Title
        {
            get { return "Point in direction"; }
        }

        /// <summary>A picked point sets the distance and direction from the origin to it.</summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            error = null;
            IGCPoint origin = PointSelectionModel.Point;
            if (point == null || point.Location == null || origin == null)
            {
                return false;
            }

            double dx = point.Location.x - origin.Location.x;
            double dy = point.Location.y - origin.Location.y;
            HOffset = Math.Sqrt(dx * dx + dy * dy);
            DeflectionAngle = -Math.Atan2(dx, dy);
            CreatePointInDirection();
            return true;
        }

        /// <summary>Computes the new point from the origin, distance and direction.</summary>
        public void CreatePointInDirection()
        {
            IGCPoint origin = PointSelectionModel.Point;
            if (origin == null)
            {
                Point = null;
                return;
            }

            NLLocation o = origin.Location;
            Point = new LocationPoint(new NLLocation(o.x - HOffset * Math.Sin(DeflectionAngle), o.y + HOffset * Math.Cos(DeflectionAngle), o.z));
        }

        /// <summary>Drops the new point (the distance and direction stay).</summary>
        public override void Reset()
        {
            base.Reset();
            Point = null;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            if (Point != null)
            {
                yield return Result("Easting", Point.Location.x);
                yield return Result("Northing", Point.Location.y);
                yield return Result("Distance", HOffset);
            }
        }
    }
}
