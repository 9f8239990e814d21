// Stand-in for the host application: a plain road cross-section built from its points (offset, elevation) and side slopes.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A cross-section at a station: its points in cross-section coordinates (x = offset, right of the
    /// alignment positive; y = elevation), joined left to right, and the side slopes hinged on them.
    /// </summary>
    public class GCXSection : IGCXSection
    {
        private readonly List<NLLocation> points;

        private readonly List<IXSectionSlope> slopes;

        private readonly double azimuth;

        /// <param name="azimuth">The alignment's azimuth at the station (radians clockwise from north).</param>
        public GCXSection(double station, NLLocation stationLoc, double azimuth, IEnumerable<NLLocation> points, IEnumerable<IXSectionSlope> slopes = null)
        {
            Station = station;
            StationLoc = stationLoc;
            this.azimuth = azimuth;
            this.points = points.OrderBy(p => p.x).ToList();
            this.slopes = slopes == null ? new List<IXSectionSlope>() : slopes.ToList();
            XSectionPlane = new XSectionPlane(stationLoc, azimuth);
        }

        public double Station { get; }

        public NLLocation StationLoc { get; }

        public IXSectionPlane XSectionPlane { get; }

        public IEnumerable<IXSectionSlope> GetSlopes(uint typeMask)
        {
            return slopes;
        }

        public IEnumerable<IGCPolyline> GetPolylines(uint typeMask)
        {
            return new IGCPolyline[0];
        }

        /// <summary>The same cross-section moved up (or down) by the offset.</summary>
        public IGCXSection CreateGradeOffsetXSection(double offset, ShapeOffsetType offsetType)
        {
            return new GCXSection(Station, StationLoc, azimuth, points.Select(p => new NLLocation(p.x, p.y + offset)), slopes);
        }

        public NLExtents GetBaseXSectionExtent()
        {
            return GetXSectionExtent();
        }

        public NLExtents GetXSectionExtent()
        {
            if (points.Count == 0)
            {
                return new NLExtents();
            }

            return new NLExtents(points.Max(p => p.y), points.Min(p => p.y), points.First().x, points.Last().x);
        }

        /// <summary>The plan location at the offset, with the cross-section's elevation there (missing outside it).</summary>
        public NLLocation GetOffsetLoc(double offset)
        {
            double elevation = NLConstants.MissingValue;
            if (GetXSectionSegmentLoc(offset, out NLLocation start, out NLLocation end))
            {
                elevation = end.x == start.x ? start.y : start.y + (end.y - start.y) * (offset - start.x) / (end.x - start.x);
            }

            return new NLLocation(StationLoc.x + offset * System.Math.Cos(azimuth), StationLoc.y - offset * System.Math.Sin(azimuth), elevation);
        }

        /// <summary>The two points of the cross-section the offset lies between.</summary>
        public bool GetXSectionSegmentLoc(double offset, out NLLocation segmentStart, out NLLocation segmentEnd)
        {
            for (int i = 1; i < points.Count; i++)
            {
                if (offset >= points[i - 1].x && offset <= points[i].x)
                {
                    segmentStart = points[i - 1];
                    segmentEnd = points[i];
                    return true;
                }
            }

            segmentStart = NLLocation.GetInvalidLoc();
            segmentEnd = NLLocation.GetInvalidLoc();
            return false;
        }

        /// <summary>The grade (rise over run, left to right) of a segment seen in the cross-section; missing when it has no run.</summary>
        public double GetSegmentSlope(IGCSegment segment, double offset, out double location)
        {
            location = offset;
            if (segment == null || segment.Point1 == null || segment.Point2 == null
                || !XSectionPlane.MapPointOntoXSection(segment.Point1.Location, out NLLocation a)
                || !XSectionPlane.MapPointOntoXSection(segment.Point2.Location, out NLLocation b)
                || a.x == b.x)
            {
                return NLConstants.MissingValue;
            }

            return (b.y - a.y) / (b.x - a.x);
        }

        private List<IGCSegment> segments;

        /// <summary>The segments joining its points left to right, their ends on plan at the points' offsets and elevations (the same objects each time).</summary>
        public List<IGCSegment> GetSegments()
        {
            if (segments == null)
            {
                List<IGCPoint> ends = points.Select(p => (IGCPoint)new LocationPoint(new NLLocation(StationLoc.x + p.x * System.Math.Cos(azimuth), StationLoc.y - p.x * System.Math.Sin(azimuth), p.y))).ToList();
                segments = ends.Skip(1).Select((end, i) => (IGCSegment)new Brimeto.SCS900.Data.DataManagement.JobSegment(ends[i], end)).ToList();
            }

            return segments;
        }

        /// <summary>The ends of its segments, left to right (the same objects each time).</summary>
        public List<IGCPoint> GetSegmentPoints()
        {
            List<IGCSegment> all = GetSegments();
            return all.Select(s => s.Point1).Concat(all.Skip(all.Count - 1).Select(s => s.Point2)).ToList();
        }

        public IGCPoint GetSimilarPoint(IGCPoint point, IGCXSection otherXSection)
        {
            return null;
        }
    }
}
