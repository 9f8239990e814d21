// Stand-in for the host application: Brimeto.Notelib.NLMath, plane geometry on grid coordinates.
namespace Brimeto.Notelib
{
    using System;

    /// <summary>
    /// Turning sense of an arc or a sweep, seen from above (azimuths grow clockwise).
    /// </summary>
    public enum ArcDirection
    {
        Clockwise,
        Counterclockwise,
    }

    /// <summary>
    /// Plane geometry on grid coordinates: x is easting, y is northing, z is elevation.
    /// Azimuths are in radians, clockwise from grid north. Distances in metres.
    /// </summary>
    public static class NLMath
    {
        /// <summary>
        /// Where a point lies against a directed line. The host knows the same sides under several names.
        /// </summary>
        public enum SideType
        {
            SideOfLine_Unknown = 0,
            Undefined = SideOfLine_Unknown,

            SideOfLine_Left = 1,
            Left = SideOfLine_Left,
            LEFT = SideOfLine_Left,
            LEFT_SIDE = SideOfLine_Left,
            SIDE_LEFT = SideOfLine_Left,
            SideLeft = SideOfLine_Left,
            STST_Left = SideOfLine_Left,

            SideOfLine_Right = 2,
            Right = SideOfLine_Right,
            RIGHT = SideOfLine_Right,
            SIDE_RIGHT = SideOfLine_Right,
            SideRight = SideOfLine_Right,

            SideOfLine_On = 3,
            ONTO = SideOfLine_On,
            Colinear = SideOfLine_On,
        }

        public const double PI = Math.PI;

        public const double doubleInvalid = NLConstants.MissingValue;

        /// <summary>Two distances closer than this (metres) are the same.</summary>
        public const double DistanceTolerance = 1e-4;

        /// <summary>Two stations closer than this (metres) are the same.</summary>
        public const double StationTolerance = 1e-4;

        /// <summary>Two angles closer than this (radians) are the same.</summary>
        public const double AngleTolerance = 1e-8;

        private const double TwoPi = 2.0 * Math.PI;

        public static double DEG2RAD(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double RAD2DEG(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static double Abs(double value)
        {
            return Math.Abs(value);
        }

        /// <summary>The angle brought into [0, 2pi).</summary>
        public static double Mod2PI(double angle)
        {
            double result = angle % TwoPi;
            if (result < 0.0)
            {
                result += TwoPi;
            }

            return result >= TwoPi ? 0.0 : result;
        }

        /// <summary>The angle brought into (-pi, pi].</summary>
        private static double ModPlusMinusPI(double angle)
        {
            double result = Mod2PI(angle);
            return result > Math.PI ? result - TwoPi : result;
        }

        public static bool IsZeroDistance(this double distance)
        {
            return Math.Abs(distance) < DistanceTolerance;
        }

        public static bool IsZeroStationDistance(double distance)
        {
            return Math.Abs(distance) < StationTolerance;
        }

        public static bool IsSameDistance(double first, double second)
        {
            return IsZeroDistance(first - second);
        }

        /// <summary>True for an angle that is a whole number of turns.</summary>
        public static bool IsZeroAngle(double angle)
        {
            return Math.Abs(ModPlusMinusPI(angle)) < AngleTolerance;
        }

        public static bool IsSameAngle(double first, double second)
        {
            return IsZeroAngle(first - second);
        }

        /// <summary>The turn from the first direction to the second, in (-pi, pi]; positive clockwise.</summary>
        public static double SubtendedAngle(double fromAngle, double toAngle)
        {
            return ModPlusMinusPI(toAngle - fromAngle);
        }

        /// <summary>
        /// Brings both angles into [0, 2pi) and then lifts the smaller by a turn where needed,
        /// so that they differ by no more than pi.
        /// </summary>
        public static void NormalizeAngles(ref double first, ref double second)
        {
            first = Mod2PI(first);
            second = Mod2PI(second);
            if (second - first > Math.PI)
            {
                first += TwoPi;
            }
            else if (first - second > Math.PI)
            {
                second += TwoPi;
            }
        }

        /// <summary>True if the angle lies on the sweep from the first to the second angle in the given sense.</summary>
        public static bool IsAngleBetween(double angle, double first, double second, ArcDirection direction)
        {
            if (IsSameAngle(angle, first) || IsSameAngle(angle, second))
            {
                return true;
            }

            if (direction == ArcDirection.Clockwise)
            {
                return Mod2PI(angle - first) <= Mod2PI(second - first);
            }

            return Mod2PI(first - angle) <= Mod2PI(first - second);
        }

        /// <summary>The azimuth of the line from (x1, y1) to (x2, y2).</summary>
        public static double LineAngle(double x1, double y1, double x2, double y2)
        {
            return Mod2PI(Math.Atan2(x2 - x1, y2 - y1));
        }

        /// <summary>Vertical angle (up from the horizon) from a zenith angle (down from the zenith).</summary>
        public static double VerticalAngleFromZenith(double zenith)
        {
            return Math.PI / 2.0 - zenith;
        }

        public static double ZenithFromVerticalAngle(double verticalAngle)
        {
            return Math.PI / 2.0 - verticalAngle;
        }

        /// <summary>Actual minus design elevation: positive is cut, negative is fill, as the feature set reads it (StakeoutRoadXSectionFeature.cs:331-346,
        /// GeneralReportTask.cs:478-482, StakeoutCatchPointFeature.cs:222-225); missing if either is missing.</summary>
        public static double ComputeCutFill(double designElevation, double elevation)
        {
            if (NLConstants.IsMissingValue(designElevation) || NLConstants.IsMissingValue(elevation))
            {
                return NLConstants.MissingValue;
            }

            return elevation - designElevation;
        }

        public static bool IsCut(double cutFill)
        {
            return !NLConstants.IsMissingValue(cutFill) && cutFill > 0.0;
        }

        /// <summary>Offsets to the left of a line are negative.</summary>
        public static bool IsLeftOffset(double offset)
        {
            return offset < 0.0;
        }

        public static bool IsStationInRange(double station, double start, double end)
        {
            double low = Math.Min(start, end);
            double high = Math.Max(start, end);
            return station > low - StationTolerance && station < high + StationTolerance;
        }

        /// <summary>The side of the line from lineStart to lineEnd on which the point lies.</summary>
        public static SideType SideOfLine(NLLocation point, NLLocation lineStart, NLLocation lineEnd)
        {
            if (NLLocation.IsNullOrInvalid(point) || NLLocation.IsNullOrInvalid(lineStart) || NLLocation.IsNullOrInvalid(lineEnd))
            {
                return SideType.SideOfLine_Unknown;
            }

            double dx = lineEnd.x - lineStart.x;
            double dy = lineEnd.y - lineStart.y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length < DistanceTolerance)
            {
                return SideType.SideOfLine_Unknown;
            }

            // Signed distance of the point from the line, positive to the left with x east and y north. The host
            // names the sides the other way round (as the features that tell the sides of a line, a cross section
            // or a slope expect): that left is its right.
            double cross = (dx * (point.y - lineStart.y) - dy * (point.x - lineStart.x)) / length;
            if (Math.Abs(cross) < DistanceTolerance)
            {
                return SideType.SideOfLine_On;
            }

            return cross > 0.0 ? SideType.SideOfLine_Right : SideType.SideOfLine_Left;
        }

        public static SideType GetSideOfLine(NLLocation point, NLLocation lineStart, NLLocation lineEnd)
        {
            return SideOfLine(point, lineStart, lineEnd);
        }

        public static SideType SideOfLineEx(NLLocation point, NLLocation lineStart, NLLocation lineEnd)
        {
            return SideOfLine(point, lineStart, lineEnd);
        }

        /// <summary>
        /// Where the line through the first point along the first azimuth meets the line through the
        /// second point along the second azimuth. False for parallel lines (result invalid).
        /// The elevation of the result is taken from the first point.
        /// </summary>
        public static bool LineXLine(NLLocation point1, double azimuth1, NLLocation point2, double azimuth2, out NLLocation intersection)
        {
            intersection = NLLocation.GetInvalidLoc();
            if (NLLocation.IsNullOrInvalid(point1) || NLLocation.IsNullOrInvalid(point2))
            {
                return false;
            }

            double d1x = Math.Sin(azimuth1);
            double d1y = Math.Cos(azimuth1);
            double d2x = Math.Sin(azimuth2);
            double d2y = Math.Cos(azimuth2);
            double denominator = d1x * d2y - d1y * d2x;
            if (Math.Abs(denominator) < 1e-12)
            {
                return false;
            }

            double t = ((point2.x - point1.x) * d2y - (point2.y - point1.y) * d2x) / denominator;
            intersection = new NLLocation(point1.x + t * d1x, point1.y + t * d1y, point1.z);
            return true;
        }

        /// <summary>
        /// Where the line a1-a2 meets the line b1-b2. With segmentsOnly, only a crossing within both
        /// segments counts. The elevation is interpolated along a1-a2 where both ends have one.
        /// </summary>
        public static bool LineXLine(NLLocation a1, NLLocation a2, NLLocation b1, NLLocation b2, out NLLocation intersection, bool segmentsOnly)
        {
            intersection = NLLocation.GetInvalidLoc();
            double t;
            double u;
            if (!Intersect(a1, a2, b1, b2, out t, out u))
            {
                return false;
            }

            const double eps = 1e-12;
            if (segmentsOnly && (t < -eps || t > 1.0 + eps || u < -eps || u > 1.0 + eps))
            {
                return false;
            }

            double z = a1.IsVerticalValid() && a2.IsVerticalValid() ? a1.z + t * (a2.z - a1.z) : NLConstants.MissingValue;
            intersection = new NLLocation(a1.x + t * (a2.x - a1.x), a1.y + t * (a2.y - a1.y), z);
            return true;
        }

        /// <summary>True if the segments a1-a2 and b1-b2 cross in plan view.</summary>
        public static bool SegmentsCrossH(NLLocation a1, NLLocation a2, NLLocation b1, NLLocation b2)
        {
            NLLocation crossing;
            return LineXLine(a1, a2, b1, b2, out crossing, true);
        }

        private static bool Intersect(NLLocation a1, NLLocation a2, NLLocation b1, NLLocation b2, out double t, out double u)
        {
            t = 0.0;
            u = 0.0;
            if (NLLocation.IsNullOrInvalid(a1) || NLLocation.IsNullOrInvalid(a2) || NLLocation.IsNullOrInvalid(b1) || NLLocation.IsNullOrInvalid(b2))
            {
                return false;
            }

            double rx = a2.x - a1.x;
            double ry = a2.y - a1.y;
            double sx = b2.x - b1.x;
            double sy = b2.y - b1.y;
            double denominator = rx * sy - ry * sx;
            if (Math.Abs(denominator) < 1e-12)
            {
                return false;
            }

            double qx = b1.x - a1.x;
            double qy = b1.y - a1.y;
            t = (qx * sy - qy * sx) / denominator;
            u = (qx * ry - qy * rx) / denominator;
            return true;
        }
    }
}
