// Stand-in for the host application: out-forms of the design surface queries and the side of a slope.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The design surface queries in the form that hands the result out.</summary>
    public static class DesignSurfaceOutExtensions
    {
        public static bool GetGradeFromSurface(this IDesignSurface surface, NLLocation location, SurfaceOffsetType offsetType, double offset, out double elevation)
        {
            elevation = NLConstants.NL_MISSING_VALUE;
            return surface.GetGradeFromSurface(location, offsetType, offset, ref elevation);
        }

        public static void GetThicknessToSurface(this IDesignSurface surface, NLLocation location, SurfaceOffsetType offsetType, out double thickness)
        {
            thickness = NLConstants.NL_MISSING_VALUE;
            surface.GetThicknessToSurface(location, offsetType, ref thickness);
        }
    }

    /// <summary>The side of the alignment a slope runs to.</summary>
    public static class XSectionSlopeDirectionExtensions
    {
        /// <summary>Down is left too: a custom tie hinged left of the alignment runs Down (DefineCustomTieTask.cs:631-644).</summary>
        public static bool IsLeftDirection(this IXSectionSlope slope)
        {
            return slope != null && (slope.SlopeDirection == SlopeDirectionType.SlopeDirectionLeft
                || slope.SlopeDirection == SlopeDirectionType.SLOPE_DIRECTION_LEFT || slope.SlopeDirection == SlopeDirectionType.Down);
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A side slope in cross-section coordinates (x = offset, negative left; y = elevation), running
    /// from its hinge away from the alignment at its grade (rise per unit of offset).
    /// </summary>
    public abstract class BasedXSectionSlope
    {
        protected abstract NLLocation HingeXSLocation { get; }
        protected abstract double Grade { get; }
        protected abstract bool RunsLeft { get; }

        /// <summary>
        /// The direction of the slope line in the cross-section (clockwise from +y, the elevation axis):
        /// one unit of run away from the hinge (toward negative offset when it runs left) rises by the grade.
        /// </summary>
        public double GetSlopeAzimuth()
        {
            return NLMath.Mod2PI(System.Math.Atan2(RunsLeft ? -1.0 : 1.0, Grade));
        }

        /// <summary>
        /// The slope at <paramref name="offset"/>: x is the offset, y the height of the slope above its
        /// hinge there (grade times the run from the hinge; the caller adds it to the hinge elevation).
        /// False when the offset or the hinge is missing.
        /// </summary>
        public bool SlopeXOffset(double offset, out NLLocation location)
        {
            location = NLLocation.GetInvalidLoc();
            NLLocation hinge = HingeXSLocation;
            if (hinge == null || NLConstants.IsMissingValue(offset) || NLConstants.IsMissingValue(hinge.x))
            {
                return false;
            }

            location = new NLLocation(offset, Grade * System.Math.Abs(offset - hinge.x));
            return true;
        }

        /// <summary>
        /// Where the slope meets the ground line through <paramref name="ground"/> that rises at
        /// <paramref name="groundAngle"/> (radians, toward positive offset). False when they do not meet on
        /// the slope's side of the hinge.
        /// </summary>
        public bool SlopeXGround(NLLocation ground, double groundAngle, out NLLocation crossing)
        {
            crossing = NLLocation.GetInvalidLoc();
            NLLocation hinge = HingeXSLocation;
            if (hinge == null || ground == null || NLConstants.IsMissingValue(ground.x) || NLConstants.IsMissingValue(ground.y)
                || NLConstants.IsMissingValue(hinge.y))
            {
                return false;
            }

            double side = RunsLeft ? -1.0 : 1.0;
            double groundGrade = System.Math.Tan(groundAngle);
            // Slope: y = hy + grade * u, x = hx + side * u (u >= 0). Ground: y = gy + groundGrade * (x - gx).
            double denominator = Grade - groundGrade * side;
            if (System.Math.Abs(denominator) < 1e-12)
            {
                return false;
            }

            double u = (ground.y - hinge.y - groundGrade * (ground.x - hinge.x)) / denominator;
            if (u < 0)
            {
                return false;
            }

            crossing = new NLLocation(hinge.x + side * u, hinge.y + Grade * u);
            return true;
        }
    }

    public partial class SingleNodeXSectionSlope : BasedXSectionSlope
    {
        protected override NLLocation HingeXSLocation
        {
            get { return HingePoint != null ? HingePoint.xHingeLoc : null; }
        }

        protected override double Grade
        {
            get { return Slope; }
        }

        protected override bool RunsLeft
        {
            get { return IsLeftDirection(); }
        }
    }

    /// <summary>The cross-section plane of a catch point: square to the hinge line at the hinge.</summary>
    public class CPBasedXSectionPlane : XSectionPlane
    {
        public CPBasedXSectionPlane(NLLocation hingeLocation, double hingeAzimuth, bool reversed)
            : base(hingeLocation, hingeAzimuth)
        {
            Reversed = reversed;
        }

        /// <summary>As given by the caller.</summary>
        public bool Reversed { get; }
    }
}

namespace Brimeto.SCS900.FrameWork.UI
{
    /// <summary>Argument names of the inspection reselect workflow.</summary>
    public static class Args
    {
        /// <summary>The station point the user reselected to check (a StationPoint).</summary>
        public const string ReselectedCheckPointArgName = "ReselectedCheckPoint";
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A design surface: a plane through <see cref="Origin"/> with the given grades once one is set,
    /// else none loaded (every query answers that there is no design).
    /// </summary>
    public class DesignSurface : IDesignSurface
    {
        /// <summary>A point of the plane; null: no design loaded.</summary>
        public NLLocation Origin { get; set; }

        /// <summary>Rise per unit east and per unit north.</summary>
        public double GradeEast { get; set; }
        public double GradeNorth { get; set; }

        public string Name { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;

        public string GetDesignFilename()
        {
            return FileName;
        }

        public string GetDesignName()
        {
            return Name;
        }

        public bool HasDesignSurface()
        {
            return Origin != null;
        }

        public bool IsLoaded()
        {
            return Origin != null;
        }

        public bool IsRoad()
        {
            return false;
        }

        public bool IsTTM()
        {
            return Origin != null;
        }

        public bool GetGradeFromSurface(NLLocation location, ref double elevation)
        {
            if (Origin == null || location == null || NLConstants.IsMissingValue(location.x) || NLConstants.IsMissingValue(location.y))
            {
                return false;
            }

            elevation = Origin.z + GradeEast * (location.x - Origin.x) + GradeNorth * (location.y - Origin.y);
            return true;
        }

        /// <summary>A perpendicular offset is taken square to the plane; other offsets are added vertically.</summary>
        public bool GetGradeFromSurface(NLLocation location, SurfaceOffsetType offsetType, double offset, ref double elevation)
        {
            if (!GetGradeFromSurface(location, ref elevation))
            {
                return false;
            }

            double slopeFactor = System.Math.Sqrt(1 + GradeEast * GradeEast + GradeNorth * GradeNorth);
            elevation += offsetType == SurfaceOffsetType.Perpendicular ? offset * slopeFactor : offset;
            return true;
        }

        /// <summary>The vertical distance from the location up to the surface.</summary>
        public void GetThicknessToSurface(NLLocation location, SurfaceOffsetType offsetType, ref double thickness)
        {
            double elevation = NLConstants.MissingValue;
            if (location != null && !NLConstants.IsMissingValue(location.z) && GetGradeFromSurface(location, ref elevation))
            {
                thickness = elevation - location.z;
            }
        }
    }
}
