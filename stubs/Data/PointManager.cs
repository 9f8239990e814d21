// Stand-in for the host application: the point manager (the job's points as a sorted list with a current point).
namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>A row of the point manager: a job point.</summary>
    public class PointItem : IPointItem
    {
        public PointItem(IGCPoint point)
        {
            pointRecord = point;
        }

        public IGCPoint pointRecord { get; }

        public string PointName
        {
            get { return pointRecord.Name; }
        }

        public string PointCode
        {
            get { return pointRecord.Code ?? string.Empty; }
        }

        public double Easting
        {
            get { return pointRecord.Location.x; }
        }

        public double Northing
        {
            get { return pointRecord.Location.y; }
        }

        public double Elevation
        {
            get { return pointRecord.Location.z; }
        }

        /// <summary>Keyed-in points carry no antenna or target height.</summary>
        public double AntTargetHeight
        {
            get { return 0.0; }
        }

        public PointTypeFilter PointType
        {
            get { return pointRecord.IsControlPoint() ? PointTypeFilter.eControlPointType : PointTypeFilter.eDesignPointType; }
        }

        /// <summary>Rows of the same job point are the same row.</summary>
        public override bool Equals(object obj)
        {
            return obj is IPointItem other && ReferenceEquals(other.pointRecord, pointRecord);
        }

        public override int GetHashCode()
        {
            return pointRecord == null ? 0 : pointRecord.GetHashCode();
        }
    }

    /// <summary>Rows found by a search.</summary>
    public class PointItemCollection : List<IPointItem>
    {
    }

    /// <summary>The data names of the point manager's columns.</summary>
    public enum PointManagerColumnMappings
    {
        PointType,
        Name,
        Code,
        Northing,
        Easting,
        Elevation,
        Height,
    }

    /// <summary>The job's points sorted by name; edits are written to the job points.</summary>
    public class SCS900PointManager : IPointManager
    {
        private readonly List<IPointItem> items = new List<IPointItem>();
        private int current;
        private bool controlOnly;

        public SCS900PointManager()
        {
            UpdateCurrentFilter();
        }

        /// <summary>Reads the job's points again (control points only while that filter is set), sorted by name.</summary>
        public void UpdateCurrentFilter()
        {
            IPointItem kept = GetCurrentPoint();
            items.Clear();
            items.AddRange(SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents())
                .Where(p => !controlOnly || p.IsControlPoint())
                .Select(p => (IPointItem)new PointItem(p)));
            SortByDefaultPostInit();
            SetCurrentPoint(kept);
        }

        public void SortByDefaultPostInit()
        {
            items.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.PointName, b.PointName));
        }

        /// <summary>The rows whose name holds the text (partial) or is the text.</summary>
        public PointItemCollection FindPoints(string text, bool partial)
        {
            var found = new PointItemCollection();
            found.AddRange(items.Where(i => partial
                ? i.PointName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                : string.Equals(i.PointName, text, StringComparison.OrdinalIgnoreCase)));
            return found;
        }

        public IPointItem GetRow(int index)
        {
            return index >= 0 && index < items.Count ? items[index] : null;
        }

        /// <summary>Makes the row current (a row not in the list leaves the current one).</summary>
        public void SetCurrentPoint(IPointItem item)
        {
            int index = item == null ? -1 : items.IndexOf(item);
            if (index >= 0)
            {
                current = index;
            }
        }

        /// <summary>Stores a control or design point in the job and makes it the current row.</summary>
        public void AddPoint(PointTypeFilter type, string name, string description, NLLocation location)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IGCPoint point = type == PointTypeFilter.CONTROL ? db.CreateJobControlPoint(location, name) : db.CreateJobPoint(location, name);
            point.Code = description;
            var item = new PointItem(point);
            items.Add(item);
            SortByDefaultPostInit();
            SetCurrentPoint(item);
        }

        /// <summary>Deletes the row's point from the job.</summary>
        public void DeletePointItem(IPointItem item)
        {
            if (item == null)
            {
                return;
            }

            SCS900ShapeObjectDB.Instance.DeletePoint(item.pointRecord);
            items.Remove(item);
            if (current >= items.Count && current > 0)
            {
                current = items.Count - 1;
            }
        }

        public List<IPointItem> SortedPointList
        {
            get { return items; }
        }

        public IPointItem GetCurrentPoint()
        {
            return current < items.Count ? items[current] : null;
        }

        public int GetIndexOf(IPointItem item)
        {
            return items.IndexOf(item);
        }

        public bool MoveNextPoint()
        {
            if (current + 1 >= items.Count)
            {
                return false;
            }

            current++;
            return true;
        }

        public bool MovePreviousPoint()
        {
            if (current == 0)
            {
                return false;
            }

            current--;
            return true;
        }

        /// <summary>Control points only, or all points.</summary>
        public void SetFilter(PointTypeFilter filter)
        {
            controlOnly = filter == PointTypeFilter.ControlPoints;
            if (controlOnly)
            {
                items.RemoveAll(i => !i.pointRecord.IsControlPoint());
            }

            current = 0;
        }

        /// <summary>Writes the changed fields to the job point.</summary>
        public void SavePoint(EditedPoint point)
        {
            IGCPoint record = point.originalPoint.pointRecord;
            NLLocation location = record.Location;
            double x = location.x;
            double y = location.y;
            double z = location.z;
            foreach (KeyValuePair<ColumnType, object> field in point.changedFields)
            {
                switch (field.Key)
                {
                    case ColumnType.eName:
                        record.Name = (string)field.Value;
                        break;
                    case ColumnType.ePointCode:
                        record.Code = Convert.ToString(field.Value);
                        break;
                    case ColumnType.eEasting:
                        x = Convert.ToDouble(field.Value);
                        break;
                    case ColumnType.eNorthing:
                        y = Convert.ToDouble(field.Value);
                        break;
                    case ColumnType.eElevation:
                        z = Convert.ToDouble(field.Value);
                        break;
                }
            }

            record.Location = new NLLocation(x, y, z);
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    using System.Collections.Generic;
    using Brimeto.SCS900.Framework.Application;

    /// <summary>The point manager a workflow hands its tasks.</summary>
    public interface IPointManager
    {
        List<IPointItem> SortedPointList { get; }

        IPointItem GetCurrentPoint();

        int GetIndexOf(IPointItem item);

        bool MoveNextPoint();

        bool MovePreviousPoint();

        void SetFilter(PointTypeFilter filter);

        void SavePoint(EditedPoint point);

        void UpdateCurrentFilter();

        void SortByDefaultPostInit();

        global::Brimeto.SCS900.Data.DataManagement.PointItemCollection FindPoints(string text, bool partial);

        IPointItem GetRow(int index);

        void SetCurrentPoint(IPointItem item);

        void AddPoint(PointTypeFilter type, string name, string description, global::Brimeto.Notelib.NLLocation location);

        void DeletePointItem(IPointItem item);
    }
}
