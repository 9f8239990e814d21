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
    }

    /// <summary>The job's points sorted by name; edits are written to the job points.</summary>
    public class SCS900PointManager : IPointManager
    {
        private readonly List<IPointItem> items;
        private int current;

        public SCS900PointManager()
        {
            items = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents())
                .OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .Select(p => (IPointItem)new PointItem(p))
                .ToList();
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
            if (filter == PointTypeFilter.ControlPoints)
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
    }
}
