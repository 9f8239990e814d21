// Stand-in for the host application: the generators that make a level, sloping or three point plane surface.
namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Globalization;
    using System.IO;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// What the three generators share: the area (the map extents, or a square around the centre the
    /// user gives), the offset of the surface and the saving. The stand-in's surface file is plain
    /// text: the four corners of the area ("v easting northing elevation") and the two triangles
    /// ("t a b c", vertex numbers from 0) that cover it.
    /// </summary>
    public abstract class PlaneSurfaceGeneratorBase : IPlaneSurfaceGenerator
    {
        /// <summary>Half the side of the square around a centre the user gives (metres).</summary>
        public const double HalfSizeAroundCenter = 500.0;

        private readonly SurfaceOffsetType offsetType;
        private readonly double offset;
        private NLExtents area;

        protected PlaneSurfaceGeneratorBase(NLExtents extents, SurfaceOffsetType offsetType, double offset)
        {
            area = extents ?? new NLExtents();
            this.offsetType = offsetType;
            this.offset = offset;
        }

        public bool IsCenterLocValid
        {
            get { return !area.IsEmpty(); }
        }

        public void SetCenterCoordinate(double northing, double easting)
        {
            area = new NLExtents(northing + HalfSizeAroundCenter, northing - HalfSizeAroundCenter, easting - HalfSizeAroundCenter, easting + HalfSizeAroundCenter);
        }

        /// <summary>The elevation of the surface (the plane moved by the offset) at a plan position.</summary>
        public double GetElevation(double easting, double northing)
        {
            double gradeEast;
            double gradeNorth;
            double z = PlaneElevation(easting, northing, out gradeEast, out gradeNorth);
            double shift = offsetType == SurfaceOffsetType.Perpendicular
                ? offset * Math.Sqrt(1.0 + gradeEast * gradeEast + gradeNorth * gradeNorth)
                : offset;
            return z + shift;
        }

        public bool SaveSurfaceToTTM(string filePath, IPlaneSurfaceGenerationCancelEvent cancelEvent, out NLSmartString errorMessage)
        {
            errorMessage = Check();
            if (errorMessage != null)
            {
                return false;
            }

            if (!IsCenterLocValid)
            {
                errorMessage = NLSmartString.FromFixedText("The plane has no area to cover.");
                return false;
            }

            double[,] corners =
            {
                { area.West, area.South }, { area.East, area.South }, { area.East, area.North }, { area.West, area.North },
            };
            using (var writer = new StreamWriter(filePath))
            {
                for (int i = 0; i < 4; i++)
                {
                    double x = corners[i, 0];
                    double y = corners[i, 1];
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "v {0:R} {1:R} {2:R}", x, y, GetElevation(x, y)));
                }

                writer.WriteLine("t 0 1 2");
                writer.WriteLine("t 0 2 3");
            }

            return true;
        }

        /// <summary>The plane's elevation and its grades (rise per metre east and north) at a plan position.</summary>
        protected abstract double PlaneElevation(double easting, double northing, out double gradeEast, out double gradeNorth);

        /// <summary>A message when the plane's definition makes no plane, else null.</summary>
        protected virtual NLSmartString Check()
        {
            return null;
        }
    }

    /// <summary>A level plane at an elevation.</summary>
    public class LevelPlaneSurfaceGenerator : PlaneSurfaceGeneratorBase
    {
        private readonly double elevation;

        public LevelPlaneSurfaceGenerator(NLExtents extents, double elevation, SurfaceOffsetType offsetType, double offset)
            : base(extents, offsetType, offset)
        {
            this.elevation = elevation;
        }

        protected override double PlaneElevation(double easting, double northing, out double gradeEast, out double gradeNorth)
        {
            gradeEast = 0.0;
            gradeNorth = 0.0;
            return elevation;
        }
    }

    /// <summary>
    /// A plane through an origin that rises by the grade along the direction (an azimuth, radians),
    /// and by the left or right cross slope across it (rise per metre away from the main line).
    /// </summary>
    public class SlopingPlaneSurfaceGenerator : PlaneSurfaceGeneratorBase
    {
        private readonly NLLocation origin;
        private readonly double direction;
        private readonly double grade;
        private readonly double crossSlopeLeft;
        private readonly double crossSlopeRight;

        public SlopingPlaneSurfaceGenerator(NLExtents extents, NLLocation origin, double direction, double grade,
            double crossSlopeLeft, double crossSlopeRight, SurfaceOffsetType offsetType, double offset)
            : base(extents, offsetType, offset)
        {
            this.origin = origin;
            this.direction = direction;
            this.grade = grade;
            this.crossSlopeLeft = crossSlopeLeft;
            this.crossSlopeRight = crossSlopeRight;
        }

        protected override double PlaneElevation(double easting, double northing, out double gradeEast, out double gradeNorth)
        {
            double sin = Math.Sin(direction);
            double cos = Math.Cos(direction);
            double dx = easting - origin.x;
            double dy = northing - origin.y;
            double along = dx * sin + dy * cos;
            double right = dx * cos - dy * sin;
            double cross = right >= 0 ? crossSlopeRight : -crossSlopeLeft;
            gradeEast = grade * sin + cross * cos;
            gradeNorth = grade * cos - cross * sin;
            return origin.z + grade * along + cross * right;
        }
    }

    /// <summary>The plane through three points.</summary>
    public class ThreePointPlaneSurfaceGenerator : PlaneSurfaceGeneratorBase
    {
        private readonly NLLocation first;
        private readonly double normalX;
        private readonly double normalY;
        private readonly double normalZ;

        public ThreePointPlaneSurfaceGenerator(NLExtents extents, NLLocation first, NLLocation second, NLLocation third,
            SurfaceOffsetType offsetType, double offset)
            : base(extents, offsetType, offset)
        {
            this.first = first;

            // The normal is the cross product of the two edges from the first point.
            double ax = second.x - first.x, ay = second.y - first.y, az = second.z - first.z;
            double bx = third.x - first.x, by = third.y - first.y, bz = third.z - first.z;
            normalX = ay * bz - az * by;
            normalY = az * bx - ax * bz;
            normalZ = ax * by - ay * bx;
        }

        protected override NLSmartString Check()
        {
            return Math.Abs(normalZ) < 1e-9 ? NLSmartString.FromFixedText("The three points lie on one line in plan: they make no plane.") : null;
        }

        protected override double PlaneElevation(double easting, double northing, out double gradeEast, out double gradeNorth)
        {
            gradeEast = -normalX / normalZ;
            gradeNorth = -normalY / normalZ;
            return first.z + gradeEast * (easting - first.x) + gradeNorth * (northing - first.y);
        }
    }
}
