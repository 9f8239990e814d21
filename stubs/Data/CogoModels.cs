// Stand-in for the host application: the COGO models behind the review and edit data tasks (real plane geometry).
namespace Brimeto.SCS900.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.UI;

    /// <summary>
    /// What the COGO models share: the points picked (a line or segment gives its points), undo and
    /// reset, and a report whose group names are the results, shown when the model is ready.
    /// </summary>
    public abstract class CogoModel : ICogoModel, IMapModel
    {
        private readonly List<int> steps = new List<int>();

        protected List<IGCPoint> Points { get; } = new List<IGCPoint>();

        public ReportType ReportType { get; set; }

        public virtual bool IsCancellableReportGeneration
        {
            get { return false; }
        }

        public NLSmartString ProgressMsg
        {
            get { return NLSmartString.Empty; }
        }

        public virtual bool IsIntialState
        {
            get { return Points.Count == 0; }
        }

        public abstract bool IsReadyToSave { get; }

        /// <summary>The most points the model takes (0: no limit).</summary>
        protected virtual int MaxPoints
        {
            get { return 0; }
        }

        /// <summary>The report's title.</summary>
        protected abstract string Title { get; }

        public virtual bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            error = null;
            if (point == null || point.Location == null)
            {
                return false;
            }

            if (MaxPoints > 0 && Points.Count >= MaxPoints)
            {
                Points.Clear();
                steps.Clear();
            }

            Points.Add(point);
            steps.Add(1);
            return true;
        }

        /// <summary>A line gives all its points.</summary>
        public virtual bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            error = null;
            if (line == null || line.PointCount == 0)
            {
                return false;
            }

            for (int i = 0; i < line.PointCount; i++)
            {
                Points.Add(line.GetPoint(i));
            }

            steps.Add(line.PointCount);
            return true;
        }

        /// <summary>A segment gives its two end points.</summary>
        public virtual bool AddNewSegment(IGCSegment segment, out NLSmartString error)
        {
            error = null;
            if (segment == null)
            {
                return false;
            }

            Points.Add(segment.Point1);
            Points.Add(segment.Point2);
            steps.Add(2);
            return true;
        }

        public virtual void Undo()
        {
            if (steps.Count == 0)
            {
                return;
            }

            int count = steps[steps.Count - 1];
            steps.RemoveAt(steps.Count - 1);
            Points.RemoveRange(Points.Count - count, count);
        }

        public virtual void Reset()
        {
            Points.Clear();
            steps.Clear();
        }

        public virtual bool VerifyReportData(out NLSmartString error)
        {
            error = null;
            return IsReadyToSave;
        }

        public virtual Report GenerateReport()
        {
            if (!IsReadyToSave)
            {
                return null;
            }

            var report = new Report(NLSmartString.FromFixedText(Title));
            foreach (KeyValuePair<string, double> result in Results())
            {
                var item = new ReportGroupItem(0, NLSmartString.FromFixedText(result.Key + ": " + Format(result.Value)), NLSmartString.Empty);
                item.AddItem(NLSmartString.FromFixedText(result.Key), NLSmartString.FromFixedText(Format(result.Value)));
                report.AddGroupItem(item);
            }

            return report;
        }

        public virtual NLSmartString GetLastReportErrorMsg()
        {
            return null;
        }

        public void CancelReportGeneration()
        {
        }

        public IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory uiFactory)
        {
            return new List<IMapObject>();
        }

        public IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory uiFactory)
        {
            return new List<IMapObject>();
        }

        /// <summary>The named results of the computation, in report order.</summary>
        protected abstract IEnumerable<KeyValuePair<string, double>> Results();

        protected static KeyValuePair<string, double> Result(string name, double value)
        {
            return new KeyValuePair<string, double>(name, value);
        }

        protected static string Format(double value)
        {
            return NLConstants.IsMissingValue(value) ? NLConstants.NL_MISSING_SMARTSTRING.ToString() : value.ToString("0.000", CultureInfo.InvariantCulture);
        }

        protected static double PlanDistance(NLLocation a, NLLocation b)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        protected NLLocation Loc(int index)
        {
            return Points[index].Location;
        }
    }

    /// <summary>The distance between two points: in plan, along the slope and in height.</summary>
    public class ComputeDistanceModel : CogoModel
    {
        public ComputeDistanceModel(Brimeto.Notelib.Units.AngleUnits angleUnits)
        {
            AngleUnits = angleUnits;
        }

        public Brimeto.Notelib.Units.AngleUnits AngleUnits { get; }

        public override bool IsReadyToSave
        {
            get { return Points.Count == 2; }
        }

        protected override int MaxPoints
        {
            get { return 2; }
        }

        protected override string Title
        {
            get { return "Distance"; }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double horizontal = PlanDistance(Loc(0), Loc(1));
            double vertical = Loc(1).z - Loc(0).z;
            yield return Result("Horizontal distance", horizontal);
            // A point with no elevation gives no slope distance (the missing value).
            yield return Result("Slope distance", NLConstants.IsMissingValue(Loc(0).z) || NLConstants.IsMissingValue(Loc(1).z) ? NLConstants.MissingValue : Math.Sqrt(horizontal * horizontal + vertical * vertical));
        }
    }

    /// <summary>The plan length of the path through the points picked in turn.</summary>
    public partial class ComputeTotalDistanceModel : CogoModel
    {
        public override bool IsReadyToSave
        {
            get { return Points.Count >= 2; }
        }

        protected override string Title
        {
            get { return "Total distance"; }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double total = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                total += PlanDistance(Loc(i - 1), Loc(i));
            }

            yield return Result("Total distance", total);
        }
    }

    /// <summary>From the first point to the second: the distance out in plan and the height down.</summary>
    public class ComputeDownAndOutModel : CogoModel
    {
        public override bool IsReadyToSave
        {
            get { return Points.Count == 2; }
        }

        protected override int MaxPoints
        {
            get { return 2; }
        }

        protected override string Title
        {
            get { return "Down and out"; }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            yield return Result("Out", PlanDistance(Loc(0), Loc(1)));
            yield return Result("Down", Loc(0).z - Loc(1).z);
        }
    }

    /// <summary>
    /// Contours of the measured surface (the job's points with an elevation) at an interval: the
    /// lowest and highest contour elevations. The interval can be no finer than the surface's
    /// elevation range over MaxContours lines.
    /// </summary>
    public partial class GenerateContoursModel : CogoModel
    {
        /// <summary>The most contour lines drawn over the surface's elevation range.</summary>
        public const int MaxContours = 100;

        private double lowest;
        private double highest;

        public double DistInterval { get; set; }

        public double MinDistInterval { get; private set; }

        /// <summary>Ready once a surface was made (three points and a rise between them).</summary>
        public override bool IsReadyToSave
        {
            get { return MinDistInterval > 0; }
        }

        protected override string Title
        {
            get { return "Contours"; }
        }

        public void GenerateContours(out NLSmartString error)
        {
            error = null;
            List<double> elevations = Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetAllPoints(null)
                .Where(p => p.Location != null && p.Location.IsValid() && p.Location.IsVerticalValid()).Select(p => p.Location.z).ToList();
            lowest = elevations.Count < 3 ? 0 : elevations.Min();
            highest = elevations.Count < 3 ? 0 : elevations.Max();
            MinDistInterval = (highest - lowest) / MaxContours;
            if (MinDistInterval <= 0)
            {
                error = Brimeto.SCS900.Resources.SCS900Strings.Err_FailedToCreateMeasuredSurface;
            }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double interval = DistInterval > 0 ? DistInterval : MinDistInterval;
            yield return Result("Lowest contour", Math.Ceiling(lowest / interval) * interval);
            yield return Result("Highest contour", Math.Floor(highest / interval) * interval);
        }
    }
}

namespace Brimeto.SCS900.DataModel.SurveyPointDataModel
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;

    /// <summary>The angle at the second point between the lines to the first and the third, in degrees.</summary>
    public partial class ComputeAngleModel : CogoModel
    {
        public override bool IsReadyToSave
        {
            get { return Points.Count == 3; }
        }

        protected override int MaxPoints
        {
            get { return 3; }
        }

        protected override string Title
        {
            get { return "Angle"; }
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            NLLocation a = Loc(0);
            NLLocation b = Loc(1);
            NLLocation c = Loc(2);
            double first = Math.Atan2(a.y - b.y, a.x - b.x);
            double second = Math.Atan2(c.y - b.y, c.x - b.x);
            double angle = Math.Abs(first - second) * 180.0 / Math.PI;
            yield return Result("Angle", angle > 180.0 ? 360.0 - angle : angle);
        }
    }

    /// <summary>The plan area and perimeter of the closed figure the points make; with a thickness, its volume.</summary>
    public partial class ComputeAreaModel : CogoModel
    {
        private bool closed;

        public ComputeAreaModel(object owner)
        {
        }

        public double Thickness { get; set; }

        public bool IsReadyToCloseArea
        {
            get { return !closed && Points.Count >= 3; }
        }

        public override bool IsReadyToSave
        {
            get { return closed && Points.Count >= 3; }
        }

        protected override string Title
        {
            get { return "Area"; }
        }

        public bool CloseArea(out NLSmartString reason)
        {
            reason = null;
            if (Points.Count < 3)
            {
                reason = NLSmartString.FromFixedText("An area needs three points.");
                return false;
            }

            closed = true;
            return true;
        }

        /// <summary>A line gives its points and closes the area.</summary>
        public override bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            if (!base.AddNewLine(line, out error))
            {
                return false;
            }

            closed = Points.Count >= 3;
            return true;
        }

        public override bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            closed = false;
            return base.AddNewPoint(point, out error);
        }

        public override void Undo()
        {
            closed = false;
            base.Undo();
        }

        public override void Reset()
        {
            closed = false;
            base.Reset();
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double twiceArea = 0;
            double perimeter = 0;
            for (int i = 0; i < Points.Count; i++)
            {
                NLLocation p = Loc(i);
                NLLocation q = Loc((i + 1) % Points.Count);
                twiceArea += p.x * q.y - q.x * p.y;
                perimeter += PlanDistance(p, q);
            }

            double area = Math.Abs(twiceArea) / 2.0;
            yield return Result("Area", area);
            yield return Result("Perimeter", perimeter);
            if (ReportType == ReportType.FinalReport && Thickness != 0)
            {
                yield return Result("Volume", area * Thickness);
            }
        }
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Resources;

    /// <summary>What a volume is computed against, in the order the volume task's menu lists them.</summary>
    public enum VOLCOMP_TYPE
    {
        Stockpile,
        MeasuredToElevation,
        MeasuredToDesign,
    }

    /// <summary>
    /// The volume inside the closed boundary lines picked, by prisms over a triangulation (the surface
    /// library's) of the boundary's vertices with an elevation and the job's points inside it: the
    /// triangles inside the boundary, each corner at its height above the base. The base is the boundary's mean
    /// elevation for a stockpile, the elevation entered, or the design surface raised by the vertical
    /// offset. Heights above the base are cut, below it fill; the volume is cut less fill, expanded
    /// (or, negative, shrunk) by the scale factor as a fraction.
    /// </summary>
    public class ComputeVolumeModel : CogoModel, IDisposable
    {
        public delegate bool CloseLineRequestHandler(NLSmartString message);

        public ComputeVolumeModel(string jobFileName)
        {
            JobFileName = jobFileName;
        }

        public event Action OnAfterCloseLine;

        public event Action OnBeforeCloseLine;

        public event CloseLineRequestHandler OnCloseLineRequest;

        public event Action OnUpdateVolumeType;

        public string JobFileName { get; }

        public IDesignSurface DesignSurface { get; set; }

        public int RoadTMContext { get; set; }

        public VOLCOMP_TYPE CurrentVolumeType { get; set; }

        public double VerticalDesignOffset { get; set; }

        public double Elevation { get; set; }

        public double ScaleFactor { get; set; }

        public string DesignTTMFile { get; set; }

        public List<IGCPolyline> BoundaryLines { get; } = new List<IGCPolyline>();

        public override bool IsIntialState
        {
            get { return base.IsIntialState && BoundaryLines.Count == 0; }
        }

        /// <summary>Ready once a boundary holds one of the job's points.</summary>
        public override bool IsReadyToSave
        {
            get { return BoundaryLines.Any(l => Inside(Polygon(l)).Any()); }
        }

        protected override string Title
        {
            get { return "Volume"; }
        }

        /// <summary>A boundary must be closed: an open line is closed in the job when the user agrees.</summary>
        public override bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            error = null;
            if (line == null || BoundaryLines.Contains(line))
            {
                return false;
            }

            if (Polygon(line).Count < 3)
            {
                error = SCS900Strings.Err_CannotCloseLineWithLessThan3Pts;
                return false;
            }

            if (!line.GetPoint(0).Location.IsEqual2d(line.GetPoint(line.PointCount - 1).Location))
            {
                if (OnCloseLineRequest == null || !OnCloseLineRequest(SCS900Strings.Msg_CloseBoundary))
                {
                    return false;
                }

                OnBeforeCloseLine?.Invoke();
                line.AddSegment(new JobSegment(line.GetPoint(line.PointCount - 1), line.GetPoint(0)));
                OnAfterCloseLine?.Invoke();
            }

            BoundaryLines.Add(line);
            return true;
        }

        public bool RemoveBoundaryLine(IGCPolyline line)
        {
            return BoundaryLines.Remove(line);
        }

        public override void Reset()
        {
            BoundaryLines.Clear();
            base.Reset();
        }

        public void Dispose()
        {
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double area = 0;
            double cut = 0;
            double fill = 0;
            foreach (IGCPolyline line in BoundaryLines)
            {
                List<NLLocation> polygon = Polygon(line);
                double twiceArea = 0;
                for (int i = 0; i < polygon.Count; i++)
                {
                    NLLocation p = polygon[i];
                    NLLocation q = polygon[(i + 1) % polygon.Count];
                    twiceArea += p.x * q.y - q.x * p.y;
                }

                area += Math.Abs(twiceArea) / 2.0;

                // The prisms over the surface library's triangulation of the boundary's vertices with an
                // elevation and the points inside, each corner's height taken against the base under it.
                List<NLLocation> points = polygon.Where(v => v.IsVerticalValid()).Concat(Inside(polygon)).ToList();
                foreach (int[] t in SCS900SurfaceUnmanaged.Tin.Triangulate(points))
                {
                    NLLocation a = points[t[0]], b = points[t[1]], c = points[t[2]];
                    double[] h = t.Select(i => points[i].z - BaseElevation(polygon, points[i])).ToArray();
                    if (h.Any(double.IsNaN) || !SCS900SurfaceUnmanaged.Tin.Inside(polygon, (a.x + b.x + c.x) / 3.0, (a.y + b.y + c.y) / 3.0))
                    {
                        continue;
                    }

                    double size = Math.Abs(((b.x - a.x) * (c.y - a.y)) - ((c.x - a.x) * (b.y - a.y))) / 2.0;
                    double above = Above(size, h);
                    cut += above;
                    fill += above - (size * h.Sum() / 3.0);
                }
            }

            yield return Result("Area", area);
            yield return Result("Cut", cut);
            yield return Result("Fill", fill);
            yield return Result("Volume", (cut - fill) * (1 + ScaleFactor));
        }

        /// <summary>The volume above the base of a prism over a triangle of that size whose corners stand h above it (the top plane between them).</summary>
        private static double Above(double size, double[] h)
        {
            double[] up = h.Where(v => v > 0).ToArray();
            double[] down = h.Where(v => v <= 0).ToArray();
            if (up.Length < 2)
            {
                // Only the corner above, if any, tops the small triangle where the plane is above the base.
                return up.Length == 0 ? 0 : size * Math.Pow(up[0], 3) / ((up[0] - down[0]) * (up[0] - down[1])) / 3.0;
            }

            // All of it but the small triangle under the base at the corner below, if any.
            return (size * h.Sum() / 3.0) - (down.Length == 0 ? 0 : size * Math.Pow(down[0], 3) / ((down[0] - up[0]) * (down[0] - up[1])) / 3.0);
        }

        /// <summary>The line's vertices in plan, the closing one left out.</summary>
        private static List<NLLocation> Polygon(IGCPolyline line)
        {
            var polygon = new List<NLLocation>();
            for (int i = 0; i < line.PointCount; i++)
            {
                polygon.Add(line.GetPoint(i).Location);
            }

            if (polygon.Count > 1 && polygon[0].IsEqual2d(polygon[polygon.Count - 1]))
            {
                polygon.RemoveAt(polygon.Count - 1);
            }

            return polygon;
        }

        /// <summary>The locations of the job's points with an elevation inside the polygon (crossing count), its vertices left out.</summary>
        private static IEnumerable<NLLocation> Inside(List<NLLocation> polygon)
        {
            foreach (IGCPoint point in SCS900ShapeObjectDB.Instance.GetAllPoints(null))
            {
                NLLocation at = point.Location;
                if (at == null || !at.IsValid() || !at.IsVerticalValid() || polygon.Count < 3 || polygon.Any(v => v.IsEqual2d(at)))
                {
                    continue;
                }

                bool inside = false;
                for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
                {
                    if ((polygon[i].y > at.y) != (polygon[j].y > at.y)
                        && at.x < polygon[j].x + (at.y - polygon[j].y) * (polygon[i].x - polygon[j].x) / (polygon[i].y - polygon[j].y))
                    {
                        inside = !inside;
                    }
                }

                if (inside)
                {
                    yield return at;
                }
            }
        }

        /// <summary>The base under the location for the volume type (NaN where the design surface has none).</summary>
        private double BaseElevation(List<NLLocation> polygon, NLLocation at)
        {
            switch (CurrentVolumeType)
            {
                case VOLCOMP_TYPE.Stockpile:
                    return polygon.Average(v => v.z);
                case VOLCOMP_TYPE.MeasuredToElevation:
                    return Elevation;
                default:
                    double design = NLConstants.MissingValue;
                    return DesignSurface != null && DesignSurface.GetGradeFromSurface(at, ref design) ? design + VerticalDesignOffset : double.NaN;
            }
        }
    }

    /// <summary>The kind of line a new line becomes.</summary>
    public enum CreateLineType
    {
        Breakline_Open,
        Featureline,
        OuterBndry,
        VolumeBndry,
    }

    /// <summary>A new line through the points picked, stored in the job when saved.</summary>
    public class CreateLineModel : CogoModel
    {
        private bool closed;

        public CreateLineModel(bool alwaysCreateLinePoints)
        {
            AlwaysCreateLinePoints = alwaysCreateLinePoints;
        }

        public bool AlwaysCreateLinePoints { get; }

        public Brimeto.SCS900.Framework.Application.IShapeObjectDB ShapeObjectDB { get; set; }

        public string FirstLinePointName { get; set; }

        public string LineName { get; set; }

        public CreateLineType LineType { get; set; }

        /// <summary>The line saved last, or null.</summary>
        public IGCPolyline SavedLine { get; private set; }

        public new IEnumerable<IGCPoint> Points
        {
            get { return base.Points; }
        }

        public bool IsReadyToClose
        {
            get { return !closed && base.Points.Count >= 3; }
        }

        public override bool IsReadyToSave
        {
            get { return base.Points.Count >= 2; }
        }

        protected override string Title
        {
            get { return "Line"; }
        }

        /// <summary>Boundaries are closed lines.</summary>
        public bool ShouldLineBeClose()
        {
            return LineType == CreateLineType.OuterBndry || LineType == CreateLineType.VolumeBndry;
        }

        public bool IsLineClose()
        {
            return closed;
        }

        public bool CloseLine(out NLSmartString error)
        {
            error = null;
            if (base.Points.Count < 3)
            {
                error = NLSmartString.FromFixedText("A closed line needs three points.");
                return false;
            }

            closed = true;
            return true;
        }

        public void UpdatePoints(List<IGCPoint> points)
        {
            base.Points.Clear();
            base.Points.AddRange(points);
        }

        public override void Reset()
        {
            closed = false;
            base.Reset();
        }

        /// <summary>Stores the line in the job; picked locations become job points named from FirstLinePointName.</summary>
        public void SaveLine()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            var stored = new List<IGCPoint>();
            string nextName = FirstLinePointName;
            foreach (IGCPoint point in base.Points)
            {
                IGCPoint jobPoint = point;
                if (point is LocationPoint || AlwaysCreateLinePoints)
                {
                    nextName = db.GetNextAvailablePointName(nextName);
                    jobPoint = db.CreateJobPoint(point.Location, nextName);
                }

                stored.Add(jobPoint);
            }

            if (closed && stored.Count > 0)
            {
                stored.Add(stored[0]);
            }

            var line = new JobPolyline { Name = LineName };
            for (int i = 1; i < stored.Count; i++)
            {
                line.AddSegment(new JobSegment(stored[i - 1], stored[i]));
            }

            db.AddJobPolyline(line);
            SavedLine = line;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double length = 0;
            for (int i = 1; i < base.Points.Count; i++)
            {
                length += PlanDistance(Loc(i - 1), Loc(i));
            }

            yield return Result("Length", length);
        }
    }

    /// <summary>The points and lines picked for deletion, deleted from the job on request.</summary>
    public class DeletePointLineModel : CogoModel
    {
        public delegate bool DeletionPromptHandler(NLSmartString prompt);

        private readonly List<IGCPolyline> lines = new List<IGCPolyline>();

        public event DeletionPromptHandler OnLineAllPointsDeletionPrompt;

        public event DeletionPromptHandler OnPointOnLineSelected;

        public object UndeletableSelectedObj { get; set; }

        public CogoSettingsArgs.SelectedObjType UndeletableSelectedObjType { get; set; }

        public Brimeto.SCS900.Framework.Application.IShapeObjectDB ShapeObjectDB { get; set; }

        public override bool IsIntialState
        {
            get { return base.IsIntialState && lines.Count == 0; }
        }

        public override bool IsReadyToSave
        {
            get { return Points.Count > 0 || lines.Count > 0; }
        }

        protected override string Title
        {
            get { return "Delete"; }
        }

        /// <summary>The object the current task works on cannot be deleted.</summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            error = null;
            if (point == null || ReferenceEquals(point, UndeletableSelectedObj) || Points.Contains(point))
            {
                error = point != null && ReferenceEquals(point, UndeletableSelectedObj) ? NLSmartString.FromFixedText("The point in use cannot be deleted.") : null;
                return false;
            }

            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            bool onLine = db.GetAllRegularPolylines().Any(l => Enumerable.Range(0, l.PointCount).Any(i => ReferenceEquals(l.GetPoint(i), point)));
            if (onLine && OnPointOnLineSelected != null && !OnPointOnLineSelected(NLSmartString.FromFixedText("Delete the point of a line?")))
            {
                return false;
            }

            return base.AddNewPoint(point, out error);
        }

        /// <summary>A line is deleted with its points when the user agrees.</summary>
        public override bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            error = null;
            if (line == null || ReferenceEquals(line, UndeletableSelectedObj) || lines.Contains(line))
            {
                return false;
            }

            lines.Add(line);
            if (OnLineAllPointsDeletionPrompt != null && OnLineAllPointsDeletionPrompt(NLSmartString.FromFixedText("Delete the points of the line too?")))
            {
                for (int i = 0; i < line.PointCount; i++)
                {
                    if (!Points.Contains(line.GetPoint(i)))
                    {
                        Points.Add(line.GetPoint(i));
                    }
                }
            }

            return true;
        }

        public void PerformDeletion()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            foreach (IGCPolyline line in lines)
            {
                db.DeleteJobPolyline(line);
            }

            foreach (IGCPoint point in Points)
            {
                db.DeletePoint(point);
            }
        }

        public override void Reset()
        {
            lines.Clear();
            base.Reset();
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            yield return Result("Points", Points.Count);
            yield return Result("Lines", lines.Count);
        }
    }
}
