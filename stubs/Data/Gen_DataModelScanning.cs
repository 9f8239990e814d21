// Stand-in for the host application: members of Brimeto.SCS900.DataModel.Scanning that the feature set calls.
namespace Brimeto.SCS900.DataModel.Scanning
{
    public partial class GrowableMapGridTable
    {
        public bool BuildTable(global::Brimeto.SCS900.DataModel.Scanning.LocationRect arg0, global::Brimeto.Notelib.NLLocation arg1, double arg2, double arg3)
        {
            return default;
        }
        public object GetExtents()
        {
            return default;
        }
        public global::Brimeto.SCS900.DataModel.Scanning.MapGridTableBuilder GetMapGridTableBuilder()
        {
            return default;
        }
        public global::Brimeto.SCS900.DataModel.Scanning.VProfilePlane GetProfilePlane()
        {
            return default;
        }
        public global::Brimeto.SCS900.DataModel.Scanning.LocationRect GetScanRect()
        {
            return default;
        }
        public bool VerifySetup(global::Brimeto.SCS900.DataModel.Scanning.LocationRect arg0, global::Brimeto.Notelib.NLLocation arg1)
        {
            return default;
        }
    }

    public partial class LocationRect
    {
        public object GetBottomPoint()
        {
            return default;
        }
        public object GetLeftPoint()
        {
            return default;
        }
        public object GetRightPoint()
        {
            return default;
        }
        public object GetTopPoint()
        {
            return default;
        }
        public void Invalidate()
        {
        }
        public void SetRect(global::Brimeto.SCS900.DataModel.Scanning.PointLocation arg0, global::Brimeto.SCS900.DataModel.Scanning.PointLocation arg1, global::Brimeto.SCS900.DataModel.Scanning.PointLocation arg2, global::Brimeto.SCS900.DataModel.Scanning.PointLocation arg3)
        {
        }
    }

    public partial class MapGridTableBuilder
    {
        public object GetExtents()
        {
            return default;
        }
        public int GetXSize()
        {
            return default;
        }
        public int GetYSize()
        {
            return default;
        }
    }

    public partial class MapGridTable
    {
        public bool AreSelectedGridsEnabled()
        {
            return default;
        }
        public void DrawMapGridTable(object arg0, object arg1, object arg2, object arg3, System.Drawing.Color arg4, System.Drawing.Color arg5, System.Drawing.Color arg6, System.Drawing.Color arg7, System.Drawing.Color arg8)
        {
        }
        public void EnableSelectedGrids(bool arg0)
        {
        }
        public void FillGrid(int arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1, object arg2)
        {
        }
        public bool GetGridData(int arg0, out object arg1)
        {
            arg1 = default;
            return default;
        }
        public void GetMapLoc(int arg0, ref global::Brimeto.Notelib.NLLocation arg1)
        {
        }
        public int GetNextPos(int arg0)
        {
            return default;
        }
        public bool GetNextPosArray(int arg0, int arg1, ref System.Collections.Generic.List<int> arg2)
        {
            return default;
        }
        public int GetRemainingGrids(int arg0)
        {
            return default;
        }
        public object GetScanRect()
        {
            return default;
        }
        public int GetTotalFilledGrids()
        {
            return default;
        }
        public int GetTotalGrids()
        {
            return default;
        }
        public int GetTotalSelectedGrids()
        {
            return default;
        }
        public object GetXSize()
        {
            return default;
        }
        public object GetYSize()
        {
            return default;
        }
        public bool IsGridDisqualified(int arg0)
        {
            return default;
        }
        public bool IsGridFilled(int arg0)
        {
            return default;
        }
        public bool IsGridOutOfBoundary(int arg0)
        {
            return default;
        }
        public bool IsGridSelected(int arg0)
        {
            return default;
        }
        public void RemoveAllSelectedGrids()
        {
        }
        public void RemoveSelectedGrid(int arg0)
        {
        }
        public void ResetHighlightPos()
        {
        }
        public void SelectGridsByBoundingExtents(object arg0)
        {
        }
        public void SetFirstPassFinished()
        {
        }
        public void SetGridOutOfBoundary(int arg0, bool arg1)
        {
        }
        public void SetGridQualified(int arg0, bool arg1)
        {
        }
        public void SetHighlightPos(int arg0)
        {
        }
        public void UnfillGrid(int arg0)
        {
        }
    }

    public partial class PointLocation
    {
        public PointLocation(object arg0, object arg1, string arg2)
        {
        }
        public object GetLocation()
        {
            return default;
        }
    }
}
