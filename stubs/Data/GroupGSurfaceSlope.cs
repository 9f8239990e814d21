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
        public static bool IsLeftDirection(this IXSectionSlope slope)
        {
            return slope != null && (slope.SlopeDirection == SlopeDirectionType.SlopeDirectionLeft
                || slope.SlopeDirection == SlopeDirectionType.SLOPE_DIRECTION_LEFT);
        }
    }
}
