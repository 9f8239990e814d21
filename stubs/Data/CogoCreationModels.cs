// Stand-in for the host application: the COGO models behind the point and line creation tasks (real plane geometry).
namespace Brimeto.SCS900.DataModel
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;

    /// <summary>A temporary line through the points picked; tapping the first point again offers to close it.</summary>
    public class DefineTempLineModel : CogoModel
    {
        public delegate bool CloseLineRequestHandler(NLSmartString message);

        private bool closed;

        public event CloseLineRequestHandler OnCloseLineRequest;

        public bool IsReadyToClose
        {
            get { return !closed && Points.Count >= 3; }
        }

        public override bool IsReadyToSave
        {
            get { return Points.Count >= 2; }
        }

        protected override string Title
        {
            get { return "Line"; }
        }

        /// <summary>The first point picked again closes the line once the user agrees.</summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            error = null;
            if (point != null && Points.Count >= 3 && ReferenceEquals(point, Points[0]))
            {
                if (OnCloseLineRequest != null && OnCloseLineRequest(NLSmartString.FromFixedText("Close the line?")))
                {
                    return CloseLine(out error);
                }

                return false;
            }

            return base.AddNewPoint(point, out error);
        }

        public bool IsLineClose()
        {
            return closed;
        }

        public bool CloseLine(out NLSmartString error)
        {
            error = null;
            if (Points.Count < 3)
            {
                error = NLSmartString.FromFixedText("A closed line needs three points.");
                return false;
            }

            closed = true;
            return true;
        }

        public override void Reset()
        {
            closed = false;
            base.Reset();
        }

        /// <summary>The line through the points (closed back to the first when closed); it is not stored in the job.</summary>
        public IGCPolyline CreateTempLine()
        {
            var points = new List<IGCPoint>(Points);
            if (closed)
            {
                points.Add(points[0]);
            }

            var line = new JobPolyline { Name = "Temp" };
            for (int i = 1; i < points.Count; i++)
            {
                line.AddSegment(new JobSegment(points[i - 1], points[i]));
            }

            return line;
        }

        protected override IEnumerable<KeyValuePair<string, double>> Results()
        {
            double length = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                length += PlanDistance(Loc(i - 1), Loc(i));
            }

            yield return Result("Length", length);
        }
    }
}
