// Stand-in for the host application: the models behind the create-roadway preview maps (the alignment the
// key-in road builder holds, in plan and in profile, and job lines turned into alignment elements).
namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;

    /// <summary>
    /// The plan preview of a keyed-in road: the horizontal alignment the builder holds (its line and
    /// tangent points), and the job lines the user picks, which it turns into alignment elements.
    /// </summary>
    public class CreateRoadwayHalMapModel : CogoModel
    {
        private readonly List<IGCPolyline> lines = new List<IGCPolyline>();

        public CreateRoadwayHalMapModel(IKeyInRoadBuilder builder, NLLocation location)
        {
            Location = location;
            SCS900Polyline polyline = null;
            Dictionary<StationPoint, AlignmentPointType> points = null;
            if (builder != null && builder.ConvertHalToPolyline(ref polyline, ref points))
            {
                Polyline = polyline;
                TangentPoints = points;
            }
            else
            {
                TangentPoints = new Dictionary<StationPoint, AlignmentPointType>();
            }
        }

        /// <summary>Where the alignment is placed (as the caller handed it).</summary>
        public NLLocation Location { get; }

        /// <summary>The builder's horizontal alignment, or null when it holds none.</summary>
        public SCS900Polyline Polyline { get; }

        public Dictionary<StationPoint, AlignmentPointType> TangentPoints { get; }

        /// <summary>The job lines picked so far.</summary>
        public IList<IGCPolyline> Lines
        {
            get { return lines; }
        }

        public override bool IsReadyToSave
        {
            get { return lines.Count > 0; }
        }

        protected override string Title
        {
            get { return nameof(CreateRoadwayHalMapModel); }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            return Enumerable.Empty<KeyValuePair<string, double>>();
        }

        public override bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            if (!base.AddNewLine(line, out error))
            {
                return false;
            }

            lines.Add(line);
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            lines.Clear();
        }

        private IEnumerable<NLLocation> Vertices()
        {
            foreach (IGCPolyline line in lines)
            {
                for (int i = 0; i < line.PointCount; i++)
                {
                    NLLocation location = line.GetPoint(i)?.Location;
                    if (location != null)
                    {
                        yield return location;
                    }
                }
            }
        }

        /// <summary>Whether a picked line has points at different elevations.</summary>
        public bool Contains3DLine()
        {
            return lines.Any(line =>
            {
                var heights = Enumerable.Range(0, line.PointCount).Select(i => line.GetPoint(i)?.Location)
                    .Where(l => l != null && !NLConstants.IsMissingValue(l.z)).Select(l => l.z).ToList();
                return heights.Count > 1 && heights.Max() - heights.Min() > 1e-9;
            });
        }

        /// <summary>
        /// Turns the picked lines' points into elements: a POB at the first point and a line to
        /// each next point (a segment by azimuth and length, or a PI); with the vertical elements,
        /// a grade break at each point's station and elevation.
        /// </summary>
        public bool ConvertNewLinesToElements(HalSegmentEntryMethods entryMethod, bool useVerticalElements,
            out List<IHalElement> halElements, out List<IValElement> valElements)
        {
            halElements = new List<IHalElement>();
            valElements = new List<IValElement>();
            List<NLLocation> vertices = Vertices().ToList();
            if (vertices.Count < 2)
            {
                return false;
            }

            halElements.Add(new HalPOBElement(0.0, vertices[0].y, vertices[0].x));
            if (useVerticalElements)
            {
                valElements.Add(new ValPOBElement(0.0, vertices[0].z));
            }

            double station = 0.0;
            for (int i = 1; i < vertices.Count; i++)
            {
                double azimuth;
                double length = vertices[i - 1].Inverse(vertices[i], out azimuth);
                if (length < 1e-9)
                {
                    continue;
                }

                station += length;
                halElements.Add(entryMethod == HalSegmentEntryMethods.BasedOnSegment
                    ? (IHalElement)new HalSegmentLine(azimuth, length)
                    : new HalPILine(vertices[i].y, vertices[i].x));
                if (useVerticalElements)
                {
                    valElements.Add(new ValPIGradeBreak(station, vertices[i].z));
                }
            }

            return true;
        }
    }

    /// <summary>
    /// The profile preview of a keyed-in road: the vertical alignment the builder holds, drawn as a
    /// line of station (across) and elevation (up) through its points, with the points marked.
    /// </summary>
    public class CreateRoadwayValMapModel : CogoModel
    {
        public CreateRoadwayValMapModel(IKeyInRoadBuilder builder)
        {
            TangentPoints = new Dictionary<StationPoint, AlignmentPointType>();
            KeyInProRoadBuilder keyIn = builder as KeyInProRoadBuilder;
            List<KeyInProRoadBuilder.VerticalPoint> points = keyIn == null ? new List<KeyInProRoadBuilder.VerticalPoint>() : keyIn.VerticalPoints.ToList();
            if (points.Count < 2)
            {
                return;
            }

            // The profile through the grades and curves, a point every metre and at each curve end.
            var stations = new SortedSet<double>();
            for (double s = points[0].Station; s < points[points.Count - 1].Station; s += 1.0)
            {
                stations.Add(s);
            }

            foreach (KeyInProRoadBuilder.VerticalPoint point in points)
            {
                stations.Add(point.Station - point.Approach);
                stations.Add(point.Station + point.Departure);
                TangentPoints.Add(new StationPoint(new NLLocation(point.Station, point.Elevation), point.Station), AlignmentPointType.Tangent);
            }

            stations.Add(points[points.Count - 1].Station);
            Polyline = new SCS900Polyline();
            NLLocation previous = null;
            foreach (double station in stations.Where(s => s >= points[0].Station && s <= points[points.Count - 1].Station))
            {
                double elevation;
                double grade;
                keyIn.ElevationAt(station, out elevation, out grade);
                var at = new NLLocation(station, elevation);
                if (previous != null)
                {
                    Polyline.AddSegment(new Brimeto.SCS900.Data.DataManagement.JobSegment(new LocationPoint(previous), new LocationPoint(at))
                    {
                        StartStation = previous.x,
                    });
                }

                previous = at;
            }
        }

        /// <summary>The profile, or null when the builder holds no vertical alignment.</summary>
        public SCS900Polyline Polyline { get; }

        public Dictionary<StationPoint, AlignmentPointType> TangentPoints { get; }

        public override bool IsReadyToSave
        {
            get { return Polyline != null; }
        }

        protected override string Title
        {
            get { return nameof(CreateRoadwayValMapModel); }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            return Enumerable.Empty<KeyValuePair<string, double>>();
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    using Brimeto.Notelib;

    public partial class SCS900Polyline
    {
        /// <summary>The extents of the line's vertices (empty for a line without any).</summary>
        public NLExtents GetExtents()
        {
            if (PointCount == 0)
            {
                return new NLExtents();
            }

            double north = double.MinValue;
            double south = double.MaxValue;
            double west = double.MaxValue;
            double east = double.MinValue;
            for (int i = 0; i < PointCount; i++)
            {
                NLLocation l = GetPoint(i).Location;
                north = System.Math.Max(north, l.y);
                south = System.Math.Min(south, l.y);
                west = System.Math.Min(west, l.x);
                east = System.Math.Max(east, l.x);
            }

            return new NLExtents(north, south, west, east);
        }
    }
}
