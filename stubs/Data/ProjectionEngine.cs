// Stand-in for the host application: the job's projection engine (a plain local grid and its site calibration).
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A plain projection for a local site: until a calibration origin is set (LocalizationInitialization)
    /// there is no projection and conversions answer the missing value. Latitudes and longitudes are in
    /// radians, as the receiver gives them. The origin's latitude and longitude map to the given northing
    /// and easting; other positions are placed by the WGS84 meridian and prime-vertical radii at the origin.
    /// The localization (site calibration) fits a similarity transform (translation, rotation, scale) to the
    /// horizontal control points by least squares, and a constant height shift to the vertical ones;
    /// residuals are the fitted minus the known coordinates.
    /// </summary>
    public class ProjectionEngine : IProjectionEngine
    {
        private const double Missing = -9.99e27;
        private const double SemiMajorAxis = 6378137.0;
        private const double Flattening = 1.0 / 298.257223563;

        private readonly List<ControlPoint> controlPoints = new List<ControlPoint>();
        private bool hasOrigin;
        private bool calibrated;
        private double originLat;
        private double originLng;
        private double originNorth;
        private double originEast;
        private double a = 1.0;
        private double b;
        private double shiftEast;
        private double shiftNorth;
        private double shiftHeight;
        private double[] rtxShift;

        private class ControlPoint
        {
            public string Name;
            public double North;
            public double East;
            public double Elevation;
            public double Lat;
            public double Lng;
            public double Height;
            public ProjectionLocalizationDimension Dimension;
        }

        public bool RtxDatumShiftIsValid
        {
            get { return rtxShift != null; }
        }

        /// <summary>Grid northing, easting and elevation of a WGS84 position; the missing value with no projection.</summary>
        public bool GeodeticToPlaneCoordinate(double lat, double lng, double height, out double north, out double east, out double elevation)
        {
            north = east = elevation = Missing;
            if (!hasOrigin)
            {
                return false;
            }

            double pn, pe;
            ToLocal(lat, lng, out pn, out pe);
            east = (a * pe) - (b * pn) + shiftEast;
            north = (b * pe) + (a * pn) + shiftNorth;
            elevation = height + shiftHeight;
            return true;
        }

        /// <summary>The WGS84 position of a grid northing, easting and elevation (the inverse of the above).</summary>
        public bool PlaneToGeodeticCoordinate(double north, double east, double elevation, out double lat, out double lng, out double height)
        {
            lat = lng = height = Missing;
            if (!hasOrigin)
            {
                return false;
            }

            double de = east - shiftEast, dn = north - shiftNorth, k = (a * a) + (b * b);
            double pe = ((a * de) + (b * dn)) / k;
            double pn = ((a * dn) - (b * de)) / k;
            double m, n;
            Radii(out m, out n);
            lat = originLat + ((pn - originNorth) / m);
            lng = originLng + ((pe - originEast) / (n * Math.Cos(originLat)));
            height = elevation - shiftHeight;
            return true;
        }

        public void GetAllGgfFiles(List<string> paths, List<string> names)
        {
        }

        public bool ProjectionUsedGeoid(out string geoidFile)
        {
            geoidFile = string.Empty;
            return false;
        }

        public bool ProjectionHasHVAdjustment()
        {
            return calibrated;
        }

        public void Initialize()
        {
            hasOrigin = false;
            calibrated = false;
            controlPoints.Clear();
            ResetAdjustment();
        }

        public bool IsCalibrated()
        {
            return calibrated;
        }

        /// <summary>Sets the origin: this latitude and longitude sit at this northing and easting.</summary>
        public bool LocalizationInitialization(double lat, double lng, double height, double north, double east, bool azimuthFromNorth, bool eastNegative, bool northNegative, object name, int zone, string geoidFile, string geoidName)
        {
            originLat = lat;
            originLng = lng;
            originNorth = north;
            originEast = east;
            hasOrigin = true;
            ResetAdjustment();
            return true;
        }

        public bool LocalizationInitialization(double lat, double lng, double height, object north, object east, bool azimuthFromNorth, bool eastNegative, bool northNegative, object name, uint zone, string geoidFile, string geoidName)
        {
            return LocalizationInitialization(lat, lng, height, Convert.ToDouble(north), Convert.ToDouble(east), azimuthFromNorth, eastNegative, northNegative, name, (int)zone, geoidFile, geoidName);
        }

        public void LocalizationClearControlPointList()
        {
            controlPoints.Clear();
        }

        public void LocalizationAddPointToControlPointList(string name, double north, double east, double elevation, double lat, double lng, double height, ProjectionLocalizationDimension dimension)
        {
            controlPoints.Add(new ControlPoint { Name = name, North = north, East = east, Elevation = elevation, Lat = lat, Lng = lng, Height = height, Dimension = dimension });
        }

        public void LocalizationRemovePointFromControlPointList(string name)
        {
            controlPoints.RemoveAll(p => p.Name == name);
        }

        public bool LocalizationGetNumberOfControlPointsInList(out uint count)
        {
            count = (uint)controlPoints.Count;
            return true;
        }

        public void LocalizationGetControlPointName(uint index, StringBuilder name)
        {
            name.Append(controlPoints[(int)index].Name);
        }

        public void LocalizationGetControlPoint(uint index, out double north, out double east, out double elevation, out double lat, out double lng, out double height, out ProjectionLocalizationDimension dimension)
        {
            ControlPoint p = controlPoints[(int)index];
            north = p.North;
            east = p.East;
            elevation = p.Elevation;
            lat = p.Lat;
            lng = p.Lng;
            height = p.Height;
            dimension = p.Dimension;
        }

        public void LocalizationSetControlPointDimension(uint index, ProjectionLocalizationDimension dimension)
        {
            controlPoints[(int)index].Dimension = dimension;
        }

        /// <summary>Fitted minus known: the north, east and vertical residuals (the missing value for a dimension the point does not take part in).</summary>
        public void LocalizationGetControlPointResiduals(uint index, out double north, out double east, out double vertical, out ProjectionLocalizationDimension dimension)
        {
            ControlPoint p = controlPoints[(int)index];
            double n, e, z;
            GeodeticToPlaneCoordinate(p.Lat, p.Lng, p.Height, out n, out e, out z);
            north = UsesHorizontal(p) ? n - p.North : Missing;
            east = UsesHorizontal(p) ? e - p.East : Missing;
            vertical = UsesVertical(p) ? z - p.Elevation : Missing;
            dimension = p.Dimension;
        }

        /// <summary>Root mean square of the residuals of the points that take part (the missing value when none).</summary>
        private double Rms(Func<ControlPoint, bool> uses, Func<ControlPoint, double, double, double, double> residual)
        {
            double sum = 0.0;
            int count = 0;
            foreach (ControlPoint p in controlPoints)
            {
                if (uses(p))
                {
                    double n, e, z;
                    GeodeticToPlaneCoordinate(p.Lat, p.Lng, p.Height, out n, out e, out z);
                    double r = residual(p, n, e, z);
                    sum += r * r;
                    count++;
                }
            }

            return count == 0 ? Missing : Math.Sqrt(sum / count);
        }

        /// <summary>Least squares: a similarity transform on the horizontal points, a height shift on the vertical ones.</summary>
        public bool LocalizationAdjustHorizontalAndVertical(out TdsProjectionError error)
        {
            error = new TdsProjectionError();
            if (!hasOrigin)
            {
                return false;
            }

            ResetAdjustment();
            var source = new List<double[]>();
            var target = new List<double[]>();
            double heightSum = 0.0;
            int heightCount = 0;
            foreach (ControlPoint p in controlPoints)
            {
                if (UsesHorizontal(p))
                {
                    double pn, pe;
                    ToLocal(p.Lat, p.Lng, out pn, out pe);
                    source.Add(new[] { pe, pn });
                    target.Add(new[] { p.East, p.North });
                }

                if (UsesVertical(p))
                {
                    heightSum += p.Elevation - p.Height;
                    heightCount++;
                }
            }

            if (source.Count > 0)
            {
                double xc = 0, yc = 0, xt = 0, yt = 0;
                for (int i = 0; i < source.Count; i++)
                {
                    xc += source[i][0] / source.Count;
                    yc += source[i][1] / source.Count;
                    xt += target[i][0] / source.Count;
                    yt += target[i][1] / source.Count;
                }

                double sxx = 0, sa = 0, sb = 0;
                for (int i = 0; i < source.Count; i++)
                {
                    double dx = source[i][0] - xc, dy = source[i][1] - yc;
                    double dX = target[i][0] - xt, dY = target[i][1] - yt;
                    sxx += (dx * dx) + (dy * dy);
                    sa += (dx * dX) + (dy * dY);
                    sb += (dx * dY) - (dy * dX);
                }

                if (sxx > 0.0)
                {
                    a = sa / sxx;
                    b = sb / sxx;
                }

                shiftEast = xt - ((a * xc) - (b * yc));
                shiftNorth = yt - ((b * xc) + (a * yc));
            }

            if (heightCount > 0)
            {
                shiftHeight = heightSum / heightCount;
            }

            return true;
        }

        public void LocalizationApplyAdjustmentToCoordinateSystem(string site, string file, int zone)
        {
            calibrated = hasOrigin;
        }

        public void LocalizationApplyAdjustmentToCoordinateSystem(object site, string file, uint zone)
        {
            calibrated = hasOrigin;
        }

        /// <summary>Origin east and north, elevation shift, slopes (none: 0), scale factor, and the RMS of the north and east residuals.</summary>
        public void LocalizationGetResultsHorizontal(out double east, out double north, out double elevation, out double slopeNorth, out double slopeEast, out double scale, out double residualNorth, out double residualEast)
        {
            east = originEast;
            north = originNorth;
            elevation = shiftHeight;
            slopeNorth = 0.0;
            slopeEast = 0.0;
            scale = Math.Sqrt((a * a) + (b * b));
            residualNorth = Rms(UsesHorizontal, (p, n, e, z) => n - p.North);
            residualEast = Rms(UsesHorizontal, (p, n, e, z) => e - p.East);
        }

        /// <summary>Origin east and north, the constant height shift, slopes (none: 0), and the RMS of the vertical residuals.</summary>
        public void LocalizationGetResultsVertical(out double east, out double north, out double elevation, out double slopeNorth, out double slopeEast, out double result)
        {
            east = originEast;
            north = originNorth;
            elevation = shiftHeight;
            slopeNorth = 0.0;
            slopeEast = 0.0;
            result = Rms(UsesVertical, (p, n, e, z) => z - p.Elevation);
        }

        public void GetRtxDatumShift(out double dx, out double dy, out double dz, out double rx, out double ry, out double rz)
        {
            double[] s = rtxShift ?? new double[6];
            dx = s[0];
            dy = s[1];
            dz = s[2];
            rx = s[3];
            ry = s[4];
            rz = s[5];
        }

        public void SetRtxDatumShift(double dx, double dy, double dz, double rx, double ry, double rz)
        {
            rtxShift = new[] { dx, dy, dz, rx, ry, rz };
        }

        public void SetGeoDataDirectory()
        {
        }

        public void LogDcFileInfo()
        {
        }

        /// <summary>The host writes its calibration files in its own format; the stand-in keeps it in memory only.</summary>
        public void WriteCalibrationToDC(string path)
        {
        }

        public void WriteCalibrationPointsToDC(string path)
        {
        }

        public void WriteRtxDatumShiftToDc()
        {
        }

        private static bool UsesHorizontal(ControlPoint p)
        {
            return p.Dimension == ProjectionLocalizationDimension.Horizontal
                || p.Dimension == ProjectionLocalizationDimension.Horizontal3dot
                || p.Dimension == ProjectionLocalizationDimension.TwoDimensionsPlusElevation;
        }

        private static bool UsesVertical(ControlPoint p)
        {
            return p.Dimension == ProjectionLocalizationDimension.Vertical
                || p.Dimension == ProjectionLocalizationDimension.Horizontal3dot
                || p.Dimension == ProjectionLocalizationDimension.TwoDimensionsPlusElevation;
        }

        private void ResetAdjustment()
        {
            a = 1.0;
            b = 0.0;
            shiftEast = 0.0;
            shiftNorth = 0.0;
            shiftHeight = 0.0;
        }

        /// <summary>Meridian (m) and prime-vertical (n) radii of curvature of WGS84 at the origin.</summary>
        private void Radii(out double m, out double n)
        {
            double e2 = Flattening * (2.0 - Flattening);
            double s = Math.Sin(originLat);
            double w = 1.0 - (e2 * s * s);
            m = SemiMajorAxis * (1.0 - e2) / Math.Pow(w, 1.5);
            n = SemiMajorAxis / Math.Sqrt(w);
        }

        /// <summary>The unadjusted local grid: origin northing/easting plus the arc lengths from the origin.</summary>
        private void ToLocal(double lat, double lng, out double north, out double east)
        {
            double m, n;
            Radii(out m, out n);
            north = originNorth + ((lat - originLat) * m);
            east = originEast + ((lng - originLng) * n * Math.Cos(originLat));
        }
    }
}
