// Stand-in for the host application: Brimeto.Notelib.NLLocation and the other location types.
namespace Brimeto.Notelib
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A grid position: x is easting, y is northing, z is elevation (metres). A coordinate that is
    /// not known holds NLConstants.MissingValue. Valid means the plan position (x and y) is known.
    /// </summary>
    public class NLLocation
    {
        public double x;
        public double y;
        public double z;

        /// <summary>A location with nothing known.</summary>
        public NLLocation()
            : this(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue)
        {
        }

        /// <summary>A plan position without elevation.</summary>
        public NLLocation(double x, double y)
            : this(x, y, NLConstants.MissingValue)
        {
        }

        public NLLocation(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>A new location with the same coordinates.</summary>
        public NLLocation Copy
        {
            get { return new NLLocation(x, y, z); }
        }

        /// <summary>The coordinate differences a - b; a coordinate missing on either side stays missing.</summary>
        public static NLLocation operator -(NLLocation a, NLLocation b)
        {
            return new NLLocation(Difference(a.x, b.x), Difference(a.y, b.y), Difference(a.z, b.z));
        }

        public static NLLocation GetInvalidLoc()
        {
            return new NLLocation();
        }

        public static bool IsNullOrInvalid(NLLocation location)
        {
            return location == null || !location.IsValid();
        }

        /// <summary>Plan position known.</summary>
        public bool IsValid()
        {
            return !NLConstants.IsMissingValue(x) && !NLConstants.IsMissingValue(y);
        }

        /// <summary>Elevation known.</summary>
        public bool IsVerticalValid()
        {
            return !NLConstants.IsMissingValue(z);
        }

        /// <summary>Plan position and elevation known.</summary>
        public bool Is3d()
        {
            return IsValid() && IsVerticalValid();
        }

        /// <summary>Only the elevation known.</summary>
        public bool Is1d()
        {
            return !IsValid() && IsVerticalValid();
        }

        /// <summary>Horizontal distance to the other location; missing if either plan position is unknown.</summary>
        public double Inverse(NLLocation other)
        {
            if (!IsValid() || IsNullOrInvalid(other))
            {
                return NLConstants.MissingValue;
            }

            double dx = other.x - x;
            double dy = other.y - y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Horizontal distance and azimuth (radians clockwise from north) to the other location.</summary>
        public double Inverse(NLLocation other, out double azimuth)
        {
            azimuth = Azimuth(other);
            return Inverse(other);
        }

        /// <summary>Azimuth (radians clockwise from north) to the other location; missing if either is unknown.</summary>
        public double Azimuth(NLLocation other)
        {
            if (!IsValid() || IsNullOrInvalid(other))
            {
                return NLConstants.MissingValue;
            }

            return NLMath.LineAngle(x, y, other.x, other.y);
        }

        /// <summary>Elevation of the other location less this one's; false (and missing) if either is unknown.</summary>
        public bool VerticalDistance(NLLocation other, out double verticalDistance)
        {
            if (other == null || !IsVerticalValid() || !other.IsVerticalValid())
            {
                verticalDistance = NLConstants.MissingValue;
                return false;
            }

            verticalDistance = other.z - z;
            return true;
        }

        /// <summary>The location reached along the azimuth over the horizontal distance; same elevation.</summary>
        public NLLocation Traverse2D(double azimuth, double distance)
        {
            if (!IsValid())
            {
                return GetInvalidLoc();
            }

            return new NLLocation(x + distance * Math.Sin(azimuth), y + distance * Math.Cos(azimuth), z);
        }

        /// <summary>The location reached along the azimuth over the horizontal distance, raised by the vertical distance.</summary>
        public NLLocation Traverse3D(double azimuth, double horizontalDistance, double verticalDistance)
        {
            NLLocation result = Traverse2D(azimuth, horizontalDistance);
            if (result.IsVerticalValid() && !NLConstants.IsMissingValue(verticalDistance))
            {
                result.z += verticalDistance;
            }
            else
            {
                result.z = NLConstants.MissingValue;
            }

            return result;
        }

        /// <summary>Same plan position and elevation (both missing counts as the same).</summary>
        public bool IsEqual(NLLocation other)
        {
            if (!IsEqual2d(other))
            {
                return false;
            }

            if (IsVerticalValid() != other.IsVerticalValid())
            {
                return false;
            }

            return !IsVerticalValid() || NLMath.IsSameDistance(z, other.z);
        }

        /// <summary>Same plan position.</summary>
        public bool IsEqual2d(NLLocation other)
        {
            if (other == null || IsValid() != other.IsValid())
            {
                return false;
            }

            return !IsValid() || (NLMath.IsSameDistance(x, other.x) && NLMath.IsSameDistance(y, other.y));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", Text(x), Text(y), Text(z));
        }

        private static double Difference(double a, double b)
        {
            return NLConstants.IsMissingValue(a) || NLConstants.IsMissingValue(b) ? NLConstants.MissingValue : a - b;
        }

        private static string Text(double value)
        {
            return NLConstants.IsMissingValue(value) ? "?" : value.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A position on the ellipsoid: latitude and longitude (radians) and ellipsoidal height (metres).
    /// </summary>
    public class NLGeodeticLocation
    {
        public double m_dLatitude;
        public double m_dLongitude;
        public double m_dHeight;

        public NLGeodeticLocation()
            : this(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue)
        {
        }

        public NLGeodeticLocation(double latitude, double longitude, double height)
        {
            m_dLatitude = latitude;
            m_dLongitude = longitude;
            m_dHeight = height;
        }

        public bool IsValid2D()
        {
            return !NLConstants.IsMissingValue(m_dLatitude) && !NLConstants.IsMissingValue(m_dLongitude);
        }

        public bool IsValid3D()
        {
            return IsValid2D() && !NLConstants.IsMissingValue(m_dHeight);
        }
    }

    /// <summary>
    /// A plan rectangle: north and south (y), west and east (x). Made without bounds it is empty.
    /// </summary>
    public class NLExtents
    {
        public NLExtents()
            : this(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue)
        {
        }

        public NLExtents(double north, double south, double west, double east)
        {
            North = north;
            South = south;
            West = west;
            East = east;
        }

        public double North { get; private set; }

        public double South { get; private set; }

        public double West { get; private set; }

        public double East { get; private set; }

        /// <summary>East-west size; 0 when empty.</summary>
        public double Width
        {
            get { return IsEmpty() ? 0.0 : East - West; }
        }

        /// <summary>North-south size; 0 when empty.</summary>
        public double Height
        {
            get { return IsEmpty() ? 0.0 : North - South; }
        }

        public bool IsEmpty()
        {
            return NLConstants.IsMissingValue(North) || NLConstants.IsMissingValue(South)
                || NLConstants.IsMissingValue(West) || NLConstants.IsMissingValue(East)
                || North < South || East < West;
        }

        /// <summary>Widens the rectangle on every side by the given fraction of its width and height.</summary>
        public void AdjustBorder(double fraction)
        {
            if (IsEmpty())
            {
                return;
            }

            double dx = (East - West) * fraction;
            double dy = (North - South) * fraction;
            West -= dx;
            East += dx;
            South -= dy;
            North += dy;
        }

        public bool IsPointWithinExtents(NLLocation location)
        {
            return !IsEmpty() && !NLLocation.IsNullOrInvalid(location)
                && location.x >= West && location.x <= East && location.y >= South && location.y <= North;
        }
    }

    /// <summary>
    /// The bounding box of a shape, given by its lowest and highest corners.
    /// </summary>
    public class NLBoundary
    {
        public NLBoundary(NLLocation minimum, NLLocation maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public NLLocation Minimum { get; }

        public NLLocation Maximum { get; }
    }
}
