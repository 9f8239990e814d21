// Stand-in for the host application: the job database (points and lines kept in memory).
namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Collections.Generic;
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
            var point = new JobPoint(name, location, false);
            points.Add(point);
            return point;
        }

        public IGCPoint CreateJobControlPoint(NLLocation location, string name)
        {
            var point = new JobPoint(name, location, true);
            points.Add(point);
            return point;
        }

        public void SavePoint(IGCPoint point)
        {
            if (point != null && !points.Contains(point))
            {
                points.Add(point);
            }
        }

        public void DeletePoint(IGCPoint point)
        {
            points.Remove(point);
        }

        public void AddJobPolyline(IGCPolyline line)
        {
            if (line != null && !polylines.Contains(line))
            {
                polylines.Add(line);
            }
        }

        public void DeleteJobPolyline(IGCPolyline line)
        {
            polylines.Remove(line);
        }

        public IGCPolyline GetLineByName(string name)
        {
            return polylines.Find(l => string.Equals(l.ToString(), name, StringComparison.OrdinalIgnoreCase));
        }

        public List<IGCPolyline> GetAllRegularPolylines()
        {
            return new List<IGCPolyline>(polylines);
        }
    }

    /// <summary>
    /// A point kept in the job.
    /// </summary>
    public class JobPoint : IGCPoint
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

        public object this[Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute]
        {
            get { return null; }
        }

        public IShapeAttributeMap this[params Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute[] attributes]
        {
            get { return null; }
        }

        public IGCShapeObjectDocument OwnerDocument
        {
            get { return null; }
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
            double dx = Location.x - loc.x;
            double dy = Location.y - loc.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public override string ToString()
        {
            return Name;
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

        public Brimeto.SCS900.Framework.Application.IApplication Application { get; set; }
    }
}
