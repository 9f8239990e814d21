// Stand-in for the host application: the job database (points, lines and alignments kept in memory).
namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// The job: the points and lines that a test or the start put in, answered back as asked.
    /// </summary>
    public partial class SCS900ShapeObjectDB
    {
        private static readonly SCS900ShapeObjectDB instance = new SCS900ShapeObjectDB();

        private readonly List<IGCPoint> points = new List<IGCPoint>();
        private readonly List<IGCPolyline> polylines = new List<IGCPolyline>();
        private readonly List<JobPoint> controlFile = new List<JobPoint>();
        private readonly Dictionary<IGCShapeObject, ShapeAttributeMap> attributes =
            new Dictionary<IGCShapeObject, ShapeAttributeMap>(ReferenceComparer.Instance);

        private IGCAlignment workingAlignment;
        private IGCPoint lastStoredPoint;

        public static SCS900ShapeObjectDB Instance
        {
            get { return instance; }
        }

        public IGCPoint GetPointByName(string name)
        {
            return points.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IGCPoint CreateJobPoint(NLLocation location, string name)
        {
            return Store(new JobPoint(name, location, false));
        }

        /// <summary>A control point of the job; the one just filed in the control point file under that name at that place is it (one point).</summary>
        public IGCPoint CreateJobControlPoint(NLLocation location, string name)
        {
            IGCPoint filed = controlFile.Find(p => p.Name == name && location != null && p.Location.IsEqual(location) && points.Contains(p));
            return filed ?? Store(new JobPoint(name, location, true));
        }

        /// <summary>Files the point in the control point file, whose points the job shows.</summary>
        public IGCPoint AppendControlPoint(NLLocation location, string name, string code)
        {
            var point = new JobPoint(name, location, true) { Code = code };
            controlFile.Add(point);
            return Store(point);
        }

        public void AddStakeoutPoint(IGCPoint point)
        {
            SavePoint(point);
        }

        public void SavePoint(IGCPoint point)
        {
            if (point != null && !points.Contains(point))
            {
                Store(point);
            }
        }

        /// <summary>Takes the point out of the job and out of the lines that hold it; a line left with no segment goes too.</summary>
        public void DeletePoint(IGCPoint point)
        {
            points.Remove(point);
            if (point != null)
            {
                attributes.Remove(point);
                foreach (JobPolyline line in polylines.OfType<JobPolyline>().ToList())
                {
                    line.RemovePoint(point);
                    if (line.SegmentCount == 0)
                    {
                        DeleteJobPolyline(line);
                    }
                }
            }
        }

        /// <summary>The last point stored in the job, or null.</summary>
        public IGCPoint GetLastStoredJobPoint()
        {
            return lastStoredPoint != null && points.Contains(lastStoredPoint) ? lastStoredPoint : null;
        }

        /// <summary>Points inside the extents (all points when the extents are empty).</summary>
        public List<IGCPoint> GetAllPoints(NLExtents extents)
        {
            return points.FindAll(p => Inside(extents, p.Location));
        }

        /// <summary>Points inside the extents; the object type mask is not told apart in the stand-in.</summary>
        public List<IGCPoint> GetAllPoints(NLExtents extents, uint objectTypeMask)
        {
            return GetAllPoints(extents);
        }

        public IGCPolyline CreateJobPolyline()
        {
            return new JobPolyline();
        }

        public void AddJobPolyline(IGCPolyline line)
        {
            if (line != null && !polylines.Contains(line))
            {
                polylines.Add(line);
            }
        }

        public void SaveJobPolyline(IGCPolyline line, bool updateMap)
        {
            AddJobPolyline(line);
        }

        public void DeleteJobPolyline(IGCPolyline line)
        {
            polylines.Remove(line);
            if (line != null)
            {
                attributes.Remove(line);
            }
        }

        public IGCPolyline GetLineByName(string name)
        {
            return polylines.Find(l => string.Equals(l.ToString(), name, StringComparison.OrdinalIgnoreCase));
        }

        public List<IGCPolyline> GetAllRegularPolylines()
        {
            return new List<IGCPolyline>(polylines);
        }

        /// <summary>Lines with at least one vertex inside the extents (all lines when the extents are empty).</summary>
        public List<IGCPolyline> GetPolylines(NLExtents extents, uint objectTypeMask)
        {
            return polylines.FindAll(l => LineInside(extents, l));
        }

        public List<IGCPolyline> GetPolylines(NLExtents extents, int objectTypeMask)
        {
            return GetPolylines(extents, unchecked((uint)objectTypeMask));
        }

        /// <summary>True when the point lies on the line (within a millimetre in plan).</summary>
        public bool IsPointOnLine(IGCPoint point, IGCPolyline line)
        {
            if (point == null || line == null || point.Location == null)
            {
                return false;
            }

            StationPoint station;
            double offset;
            var alignment = new GCAlignment(line);
            return alignment.GetStationOffsetOfPoint(point.Location, out station, out offset, true) && Math.Abs(offset) < 0.001;
        }

        /// <summary>True when the point lies on one of the job's lines; that line comes out.</summary>
        public bool IsPointOnLine(IGCPoint point, out IGCPolyline line)
        {
            line = polylines.Find(l => IsPointOnLine(point, l));
            return line != null;
        }

        /// <summary>As above, for callers that pass the line by reference.</summary>
        public bool IsPointOnLine(IGCShapeObject point, ref IGCPolyline line)
        {
            return IsPointOnLine(point as IGCPoint, out line);
        }

        public IGCAlignment GetAlignment(IGCPolyline line)
        {
            return line == null ? null : line as IGCAlignment ?? RoadLineAlignment.For(line) ?? new GCAlignment(line);
        }

        public IGCAlignment GetWorkingAlignment()
        {
            return workingAlignment;
        }

        public IGCAlignment SelectWorkingAlignment(IGCPolyline line)
        {
            workingAlignment = GetAlignment(line);
            return workingAlignment;
        }

        /// <summary>A copy of the attribute values kept for the object.</summary>
        public IShapeAttributeMap CreateAttributeMap(IGCShapeObject shape)
        {
            var map = new ShapeAttributeMap();
            ShapeAttributeMap kept;
            if (shape != null && attributes.TryGetValue(shape, out kept))
            {
                kept.CopyTo(map);
            }

            return map;
        }

        /// <summary>Keeps the values of the map with the object.</summary>
        public void SetAttributeValues(IGCShapeObject shape, IShapeAttributeMap map)
        {
            var values = map as ShapeAttributeMap;
            if (shape == null || values == null)
            {
                return;
            }

            values.CopyTo(GetAttributes(shape));

            // A point's description is its code.
            if (shape is JobPoint point && values[PointAttributes.Description] is string description)
            {
                point.Code = description;
            }
        }

        internal ShapeAttributeMap GetAttributes(IGCShapeObject shape)
        {
            ShapeAttributeMap kept;
            if (!attributes.TryGetValue(shape, out kept))
            {
                kept = new ShapeAttributeMap();
                attributes[shape] = kept;
            }

            return kept;
        }

        /// <summary>A name is valid when it is not empty and has no leading/trailing blanks (its form only: callers check clashes themselves).</summary>
        public bool IsValidPointName(string name, bool isCheckLineName)
        {
            return !string.IsNullOrEmpty(name) && name.Trim() == name;
        }

        /// <summary>
        /// The name itself when free, else the next name by incrementing its trailing number; a format
        /// ("%d") gives the first number from 1 up whose name in that format is free.
        /// </summary>
        public string GetNextAvailablePointName(string name)
        {
            if (name != null && name.Contains("%d"))
            {
                int number = 1;
                while (GetPointByName(name.Replace("%d", number.ToString(CultureInfo.InvariantCulture))) != null)
                {
                    number++;
                }

                return name.Replace("%d", number.ToString(CultureInfo.InvariantCulture));
            }

            string candidate = string.IsNullOrEmpty(name) ? "1" : name;
            while (GetPointByName(candidate) != null)
            {
                candidate = IncrementPointName(candidate);
            }

            return candidate;
        }

        public string GetNextAvailablePointName(NLSmartString name)
        {
            return GetNextAvailablePointName(name == null ? null : name.ToString());
        }

        /// <summary>Adds one to the trailing number of the name (keeping its width), or appends "1".</summary>
        public string IncrementPointName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "1";
            }

            int end = name.Length;
            int start = end;
            while (start > 0 && char.IsDigit(name[start - 1]))
            {
                start--;
            }

            if (start == end)
            {
                return name + "1";
            }

            string digits = name.Substring(start);
            System.Numerics.BigInteger number = System.Numerics.BigInteger.Parse(digits, CultureInfo.InvariantCulture) + 1;
            return name.Substring(0, start) + number.ToString(CultureInfo.InvariantCulture).PadLeft(digits.Length, '0');
        }

        private IGCPoint Store(IGCPoint point)
        {
            points.Add(point);
            lastStoredPoint = point;
            return point;
        }

        private static bool Inside(NLExtents extents, NLLocation location)
        {
            if (extents == null || extents.IsEmpty())
            {
                return true;
            }

            return location != null && location.IsValid()
                && location.x >= extents.West && location.x <= extents.East
                && location.y >= extents.South && location.y <= extents.North;
        }

        private static bool LineInside(NLExtents extents, IGCPolyline line)
        {
            if (extents == null || extents.IsEmpty())
            {
                return true;
            }

            for (int i = 0; i < line.PointCount; i++)
            {
                var point = line.GetPoint(i);
                if (point != null && Inside(extents, point.Location))
                {
                    return true;
                }
            }

            return false;
        }

        private sealed class ReferenceComparer : IEqualityComparer<IGCShapeObject>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(IGCShapeObject a, IGCShapeObject b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(IGCShapeObject shape)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(shape);
            }
        }
    }

    /// <summary>
    /// A point kept in the job.
    /// </summary>
    public class JobPoint : Brimeto.SCS900.Data.JobData.GCJobPoint, IGCPoint
    {
        private readonly bool isControl;

        public JobPoint(string name, NLLocation location, bool isControl)
        {
            Name = name;
            Location = location;
            this.isControl = isControl;
        }

        public int LoadTimePoint { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public NLLocation Location { get; set; }

        /// <summary>Name and Description (the code) come from the point; other attributes from what was stored.</summary>
        public object this[Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute]
        {
            get
            {
                if (attribute == PointAttributes.Name)
                {
                    return Name;
                }

                if (attribute == PointAttributes.Description)
                {
                    return Code;
                }

                return SCS900ShapeObjectDB.Instance.GetAttributes(this)[attribute];
            }
        }

        public IShapeAttributeMap this[params Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute[] attributeList]
        {
            get
            {
                var map = new ShapeAttributeMap();
                foreach (var attribute in attributeList)
                {
                    map[attribute] = this[attribute];
                }

                return map;
            }
        }

        /// <summary>The job's document.</summary>
        public IGCShapeObjectDocument OwnerDocument
        {
            get { return SCS900ShapeObjectDB.Instance.JobDocument; }
        }

        public Brimeto.SCS900.Framework.Data.SQLite.IGCShapeLayer GetLayer()
        {
            return null;
        }

        public System.Drawing.Color GetColor()
        {
            return System.Drawing.Color.Empty;
        }

        public bool IsControlPoint()
        {
            return isControl;
        }

        public bool IsStakeoutPoint()
        {
            return false;
        }

        public bool IsVisible()
        {
            return true;
        }

        public double DistanceFrom(NLLocation loc)
        {
            return Location.Inverse(loc);
        }

        public NLSmartString ToSmartString()
        {
            return NLSmartString.FromFixedText(ToString());
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A control point (a known point of the site), kept in the job as a point.
    /// </summary>
    public class ControlShapePoint : JobPoint
    {
        public ControlShapePoint(IGCShapeObjectDocument document, NLLocation location, string name, string code)
            : base(name, location, true)
        {
            Code = code;
        }
    }

    /// <summary>
    /// A stakeout point (a design point to stake out), kept in the job as a point.
    /// </summary>
    public class StakeoutShapePoint : JobPoint
    {
        public StakeoutShapePoint(IGCShapeObjectDocument document, NLLocation location, string name, string code)
            : base(name, location, false)
        {
            Code = code;
        }
    }

    /// <summary>
    /// The document manager of the host: the application it runs in and the task logger.
    /// </summary>
    public partial class GCDocumentManager
    {
        private static readonly GCDocumentManager instance = new GCDocumentManager();

        public static GCDocumentManager Instance
        {
            get { return instance; }
        }

        public Brimeto.SCS900.Framework.Application.IApplication Application { get; set; } = new Brimeto.SCS900.Framework.Application.StandInApplication();
    }
}
