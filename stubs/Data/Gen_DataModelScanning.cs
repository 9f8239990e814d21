// Stand-in for the host application: the stockpile scan grid of Brimeto.SCS900.DataModel.Scanning.
using System;
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel.Scanning
{
    /// <summary>A named boundary point of the scan.</summary>
    public partial class PointLocation
    {
        private readonly NLLocation location;
        private readonly string name;
        private readonly string description;

        public PointLocation(NLLocation location, string name, string description)
        {
            this.location = location;
            this.name = name;
            this.description = description;
        }

        public NLLocation GetLocation()
        {
            return location;
        }

        public string GetName()
        {
            return name;
        }

        public string GetDescription()
        {
            return description;
        }
    }

    /// <summary>The four boundary points of the scan: left and right end the face, bottom and top its height.</summary>
    public partial class LocationRect
    {
        private PointLocation left;
        private PointLocation right;
        private PointLocation top;
        private PointLocation bottom;

        public void SetRect(PointLocation leftPoint, PointLocation rightPoint, PointLocation topPoint, PointLocation bottomPoint)
        {
            left = leftPoint;
            right = rightPoint;
            top = topPoint;
            bottom = bottomPoint;
        }

        public void Invalidate()
        {
            left = right = top = bottom = null;
        }

        /// <summary>True when all four points are set with valid locations.</summary>
        public bool IsValid()
        {
            foreach (PointLocation point in new[] { left, right, top, bottom })
            {
                if (point == null || NLLocation.IsNullOrInvalid(point.GetLocation()))
                {
                    return false;
                }
            }

            return true;
        }

        public PointLocation GetLeftPoint()
        {
            return left;
        }

        public PointLocation GetRightPoint()
        {
            return right;
        }

        public PointLocation GetTopPoint()
        {
            return top;
        }

        public PointLocation GetBottomPoint()
        {
            return bottom;
        }
    }

    /// <summary>The vertical plane through the left and right boundary points that the scan grid lies on.</summary>
    public partial class VProfilePlane : global::Brimeto.SCS900.Driver.Instrument.GenericTotalStation.ScanningProfilePlane
    {
        public VProfilePlane(NLLocation start, NLLocation end)
            : base(start, end)
        {
        }
    }

    /// <summary>The size of the grid: its width along the face and its height, and the number of columns and rows.</summary>
    public partial class MapGridTableBuilder
    {
        private readonly NLExtents extents;
        private readonly int xSize;
        private readonly int ySize;

        public MapGridTableBuilder()
            : this(new NLExtents(), 0, 0)
        {
        }

        public MapGridTableBuilder(NLExtents extents, int xSize, int ySize)
        {
            this.extents = extents;
            this.xSize = xSize;
            this.ySize = ySize;
        }

        /// <summary>West-east: 0 to the face width; south-north: bottom to top elevation.</summary>
        public NLExtents GetExtents()
        {
            return extents;
        }

        public int GetXSize()
        {
            return xSize;
        }

        public int GetYSize()
        {
            return ySize;
        }
    }

    /// <summary>
    /// The scan grid: columns at the horizontal interval along the face from the left point to the
    /// right point, rows at the vertical interval from the bottom elevation to the top one (an
    /// interval that fits n times gives n + 1 points). Each cell keeps the point measured for it.
    /// </summary>
    public partial class MapGridTable
    {
        private LocationRect rect = new LocationRect();
        private VProfilePlane plane;
        private MapGridTableBuilder builder = new MapGridTableBuilder();
        private double hInterval;
        private double vInterval;
        private object[] data = new object[0];
        private bool[] filled = new bool[0];
        private bool[] selected = new bool[0];
        private bool[] disqualified = new bool[0];
        private bool[] outOfBoundary = new bool[0];
        private bool selectedGridsEnabled;
        private int highlightPos = -1;

        /// <summary>True once the whole grid has been passed over once.</summary>
        public bool IsFirstPassFinished { get; private set; }

        /// <summary>The boundary is usable: all points set, left and right apart, top above bottom, the instrument off the face.</summary>
        public bool VerifySetup(LocationRect boundary, NLLocation instrument)
        {
            if (boundary == null || !boundary.IsValid() || NLLocation.IsNullOrInvalid(instrument))
            {
                return false;
            }

            NLLocation left = boundary.GetLeftPoint().GetLocation();
            NLLocation right = boundary.GetRightPoint().GetLocation();
            double width = left.Inverse(right);
            if (width <= 0.0 || boundary.GetTopPoint().GetLocation().z <= boundary.GetBottomPoint().GetLocation().z)
            {
                return false;
            }

            double cross = (right.x - left.x) * (instrument.y - left.y) - (right.y - left.y) * (instrument.x - left.x);
            return Math.Abs(cross / width) > 0.0;
        }

        /// <summary>Lays the grid out over the boundary; false when the setup or an interval is not usable.</summary>
        public bool BuildTable(LocationRect boundary, NLLocation instrument, double hDistanceInterval, double vDistanceInterval)
        {
            if (!VerifySetup(boundary, instrument) || !(hDistanceInterval > 0.0) || !(vDistanceInterval > 0.0))
            {
                return false;
            }

            rect = boundary;
            hInterval = hDistanceInterval;
            vInterval = vDistanceInterval;
            NLLocation left = boundary.GetLeftPoint().GetLocation();
            NLLocation right = boundary.GetRightPoint().GetLocation();
            double bottom = boundary.GetBottomPoint().GetLocation().z;
            double top = boundary.GetTopPoint().GetLocation().z;
            double width = left.Inverse(right);
            int xSize = (int)Math.Floor(width / hInterval + 1e-9) + 1;
            int ySize = (int)Math.Floor((top - bottom) / vInterval + 1e-9) + 1;
            builder = new MapGridTableBuilder(new NLExtents(top, bottom, 0.0, width), xSize, ySize);
            plane = new VProfilePlane(left, right);

            int total = xSize * ySize;
            data = new object[total];
            filled = new bool[total];
            selected = new bool[total];
            disqualified = new bool[total];
            outOfBoundary = new bool[total];
            selectedGridsEnabled = false;
            highlightPos = -1;
            IsFirstPassFinished = false;
            return true;
        }

        /// <summary>Plan extents of the boundary points, or null before a grid is built.</summary>
        public NLExtents GetExtents()
        {
            if (plane == null)
            {
                return null;
            }

            double north = double.MinValue, south = double.MaxValue, west = double.MaxValue, east = double.MinValue;
            foreach (PointLocation point in new[] { rect.GetLeftPoint(), rect.GetRightPoint(), rect.GetTopPoint(), rect.GetBottomPoint() })
            {
                NLLocation location = point.GetLocation();
                north = Math.Max(north, location.y);
                south = Math.Min(south, location.y);
                east = Math.Max(east, location.x);
                west = Math.Min(west, location.x);
            }

            return new NLExtents(north, south, west, east);
        }

        public MapGridTableBuilder GetMapGridTableBuilder()
        {
            return builder;
        }

        public VProfilePlane GetProfilePlane()
        {
            return plane;
        }

        public LocationRect GetScanRect()
        {
            return rect;
        }

        public int GetXSize()
        {
            return builder.GetXSize();
        }

        public int GetYSize()
        {
            return builder.GetYSize();
        }

        public int GetTotalGrids()
        {
            return data.Length;
        }

        /// <summary>The cell's target on the face: column i at i intervals from the left point, row j at j intervals above the bottom.</summary>
        public void GetMapLoc(int pos, ref NLLocation location)
        {
            if (!IsInTable(pos))
            {
                location = NLLocation.GetInvalidLoc();
                return;
            }

            NLLocation left = rect.GetLeftPoint().GetLocation();
            NLLocation right = rect.GetRightPoint().GetLocation();
            double width = left.Inverse(right);
            double along = (pos % GetXSize()) * hInterval;
            double z = rect.GetBottomPoint().GetLocation().z + (pos / GetXSize()) * vInterval;
            location = new NLLocation(left.x + (right.x - left.x) * along / width, left.y + (right.y - left.y) * along / width, z);
        }

        public void FillGrid(int pos, global::Brimeto.SCS900.Framework.Data.IGCPoint point, bool isValid)
        {
            if (IsInTable(pos))
            {
                data[pos] = point;
                filled[pos] = true;
                disqualified[pos] = !isValid;
            }
        }

        public void UnfillGrid(int pos)
        {
            if (IsInTable(pos))
            {
                data[pos] = null;
                filled[pos] = false;
            }
        }

        public bool GetGridData(int pos, out object value)
        {
            value = IsInTable(pos) ? data[pos] : null;
            return IsInTable(pos) && filled[pos];
        }

        public bool IsGridFilled(int pos)
        {
            return IsInTable(pos) && filled[pos];
        }

        public bool IsGridSelected(int pos)
        {
            return IsInTable(pos) && selected[pos];
        }

        public bool IsGridDisqualified(int pos)
        {
            return IsInTable(pos) && disqualified[pos];
        }

        public bool IsGridOutOfBoundary(int pos)
        {
            return IsInTable(pos) && outOfBoundary[pos];
        }

        public void SetGridQualified(int pos, bool qualified)
        {
            if (IsInTable(pos))
            {
                disqualified[pos] = !qualified;
            }
        }

        public void SetGridOutOfBoundary(int pos, bool isOut)
        {
            if (IsInTable(pos))
            {
                outOfBoundary[pos] = isOut;
            }
        }

        public int GetTotalFilledGrids()
        {
            return Count(filled);
        }

        public int GetTotalSelectedGrids()
        {
            return Count(selected);
        }

        /// <summary>Selects the cells whose target lies in the plan window.</summary>
        public void SelectGridsByBoundingExtents(NLExtents window)
        {
            for (int pos = 0; pos < data.Length; pos++)
            {
                NLLocation location = null;
                GetMapLoc(pos, ref location);
                if (window != null && window.IsPointWithinExtents(location))
                {
                    selected[pos] = true;
                }
            }
        }

        public void RemoveSelectedGrid(int pos)
        {
            if (IsInTable(pos))
            {
                selected[pos] = false;
            }
        }

        public void RemoveAllSelectedGrids()
        {
            Array.Clear(selected, 0, selected.Length);
        }

        /// <summary>While on, only selected cells are scanned.</summary>
        public void EnableSelectedGrids(bool enable)
        {
            selectedGridsEnabled = enable;
        }

        public bool AreSelectedGridsEnabled()
        {
            return selectedGridsEnabled;
        }

        public void SetFirstPassFinished()
        {
            IsFirstPassFinished = true;
        }

        public void SetHighlightPos(int pos)
        {
            highlightPos = pos;
        }

        public void ResetHighlightPos()
        {
            highlightPos = -1;
        }

        /// <summary>The next cell after pos still to be scanned, or -1.</summary>
        public int GetNextPos(int pos)
        {
            for (int next = Math.Max(pos + 1, 0); next < data.Length; next++)
            {
                if (IsToScan(next))
                {
                    return next;
                }
            }

            return -1;
        }

        /// <summary>Up to count cells after pos still to be scanned; false when there is none.</summary>
        public bool GetNextPosArray(int pos, int count, ref List<int> positions)
        {
            positions = positions ?? new List<int>();
            positions.Clear();
            for (int next = GetNextPos(pos); next >= 0 && positions.Count < count; next = GetNextPos(next))
            {
                positions.Add(next);
            }

            return positions.Count > 0;
        }

        /// <summary>The number of cells after pos still to be scanned.</summary>
        public int GetRemainingGrids(int pos)
        {
            int remaining = 0;
            for (int next = GetNextPos(pos); next >= 0; next = GetNextPos(next))
            {
                remaining++;
            }

            return remaining;
        }

        /// <summary>Headless: there is no map surface to draw the grid on.</summary>
        public void DrawMapGridTable(object graphics, object transformer, object draggedWindow, object fillColor, System.Drawing.Color arg4, System.Drawing.Color arg5, System.Drawing.Color arg6, System.Drawing.Color arg7, System.Drawing.Color arg8)
        {
        }

        private bool IsInTable(int pos)
        {
            return pos >= 0 && pos < data.Length;
        }

        private bool IsToScan(int pos)
        {
            return !filled[pos] && !disqualified[pos] && !outOfBoundary[pos] && (!selectedGridsEnabled || selected[pos]);
        }

        private static int Count(bool[] flags)
        {
            int count = 0;
            foreach (bool flag in flags)
            {
                if (flag)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>The grid table the stockpile scan builds.</summary>
    public partial class GrowableMapGridTable : MapGridTable
    {
    }
}
