// Stand-in for the host application: members of Brimeto.SCS900.Data.DataManagement that the feature set calls.
namespace Brimeto.SCS900.Data.DataManagement
{
    public partial class GCDocumentManager
    {
        public object CreateDocument(global::Brimeto.SCS900.Data.DataManagement.GCDocumentType arg0)
        {
            return default;
        }
        public double GetCurrentPoleHeight(global::Brimeto.SCS900.Framework.Position.MEASUREMODE arg0)
        {
            return default;
        }
        public bool IsGPSConnected()
        {
            return default;
        }
        public bool IsInstrumentConnected()
        {
            return default;
        }
        public bool IsBNABuild { get; set; }
        public GCTaskLogger TaskLogger { get; } = new GCTaskLogger();
        public object WorkOrderOutputPath { get; set; }
    }

    public partial class PolylineAttributes
    {
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute CreatedTime = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("CreatedTime");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute DataGroup = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("DataGroup");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute Description = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("Description");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute FirstPointName = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("FirstPointName");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute StartStation = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("StartStation");
    }

    public partial class SCS900ShapeObjectDB
    {
        public void AddChangingPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
        }
        public void AddDocument(global::Brimeto.SCS900.Framework.Data.IGCShapeObjectDocument arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1)
        {
        }
        public int CountOfDocuments()
        {
            return default;
        }
        public bool DoesDxfArcNameExist(string arg0)
        {
            return default;
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPolyline> GetAllRoadPolylines()
        {
            return default;
        }
        public object GetAllUtilityRunPolylines()
        {
            return default;
        }
        /// <summary>The job's control points inside the extents (all when the extents are empty).</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetControlPoints(global::Brimeto.Notelib.NLExtents arg0)
        {
            return GetAllPoints(arg0).FindAll(p => p.IsControlPoint());
        }
        public global::Brimeto.SCS900.Framework.Data.IDesignSurface GetDesignSurface()
        {
            return default;
        }
        public object GetDxfArcDoc()
        {
            return default;
        }
        public object GetDxfCircleDoc()
        {
            return default;
        }
        public global::Brimeto.SCS900.Framework.Data.FxlFile GetFxlFile()
        {
            return CodeFile;
        }
        public IGCJobDocument GetJobDoc()
        {
            return JobDocument;
        }
        public object GetJobFxlHandler()
        {
            return default;
        }
        public object GetJobPointsLayer()
        {
            return default;
        }
        public System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> GetLineInspectionCollection(string arg0, global::Brimeto.SCS900.Framework.Data.IGCUtilityLinePolyline arg1)
        {
            return default;
        }
        public object GetLineObjectFromObjectId(object arg0)
        {
            return default;
        }
        public int GetLoadTimePoint()
        {
            return default;
        }
        public string GetNextAvailableDxfArcName(string arg0)
        {
            return default;
        }
        public string GetNextAvailableDxfCircleName(string arg0)
        {
            return default;
        }
        public string GetNextAvailableLineName(object arg0)
        {
            return default;
        }
        public string GetNextAvailableLineName(string arg0)
        {
            return default;
        }
        public object GetPoints(global::Brimeto.Notelib.NLExtents arg0)
        {
            return default;
        }
        public global::Brimeto.SCS900.Framework.Data.IProjectionEngine GetProjectionEngine()
        {
            return default;
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPolyline> GetReferenceLines()
        {
            return default;
        }
        public global::Brimeto.SCS900.Framework.Data.IGCPolyline GetRoadByName(string arg0)
        {
            return default;
        }
        public IGCShapeRoadDocument GetRoadDoc()
        {
            return RoadDocument;
        }
        public global::Brimeto.SCS900.Framework.Data.IDesignSurface GetSecondDesignSurface()
        {
            return default;
        }
        public object GetStakeoutDoc()
        {
            return default;
        }
        public int GetStakeoutPointCountForDesignPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
            return GetStakeoutPointsForDesignPoint(arg0).Count;
        }

        /// <summary>The stored points staked to this design point (their DesignPoint record names it), oldest first.</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetStakeoutPointsForDesignPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint designPoint)
        {
            return GetAllPoints(null).FindAll(p => designPoint != null && p != designPoint
                && p[global::Brimeto.SCS900.Framework.Data.PointAttributes.DesignPoint] is global::Brimeto.SCS900.Framework.Data.JOB_DESIGN_POINT record
                && string.Equals(record.wzDesignPointName, designPoint.Name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The last point staked to this design point, or null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCPoint GetLastStakeoutPointForDesignPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint designPoint)
        {
            var staked = GetStakeoutPointsForDesignPoint(designPoint);
            return staked.Count == 0 ? null : staked[staked.Count - 1];
        }
        public global::Brimeto.Notelib.NLSmartString InvalidNameMsg(global::Brimeto.Notelib.NLSmartString arg0)
        {
            return default;
        }
        public global::Brimeto.Notelib.NLSmartString InvalidNameMsg(global::Brimeto.Notelib.NLSmartString arg0, int arg1, object arg2)
        {
            return default;
        }
        public bool IsRoadDesign()
        {
            return default;
        }
        public bool IsValidRoadAlignmentName(string arg0)
        {
            return default;
        }
        public void LinkDesignAndStakeoutPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1)
        {
        }
        public void RemoveChangingPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
        }
        public bool SegmentLinesCrossed(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1)
        {
            return default;
        }
        public bool SegmentSelfLinesCrossed(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, object arg2)
        {
            return default;
        }
        public System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IGCPoint> SelectPoints(double arg0, double arg1, object arg2, uint arg3)
        {
            return default;
        }
        public object SelectPolylines(object arg0, double arg1, double arg2, double arg3)
        {
            return default;
        }
        public global::Brimeto.SCS900.Framework.Data.IGCAlignment SelectWorkingAlignment(global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline arg0)
        {
            return default;
        }
        public void SetAttributeValue(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1, bool arg2)
        {
        }
        public void SetAttributeValue(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, object arg1, object arg2)
        {
        }
        public void SetAttributeValue(object arg0, object arg1, global::Brimeto.SCS900.Framework.Data.jobDataGroup arg2)
        {
        }
        public void SetPolylineAttributeValue(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, object arg1, global::Brimeto.SCS900.Framework.Data.jobDataGroup arg2)
        {
        }
        public void UpdateDesignElevations()
        {
        }
        public GCJobDocument DefaultJobDocument { get { return JobDocument; } }
        public InspectionDataManager InspectionDataManager { get; } = new InspectionDataManager();
        public object ObjectStore { get; set; }
        public object OuterBoundary { get; set; }
        public const string SCS900ShapeObjectDBName = "SCS900ShapeObjectDB";
        public static object STRING_FORMAT_GENERAL { get; set; }
        public object ValidRoadChars { get; set; }
    }

    public partial class TapHoldHelper
    {
        public static void DeleteLine(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, bool arg1, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> arg2, object arg3)
        {
        }
        public static void DeletePoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1)
        {
        }
        public static void EditFeatureAttributes(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, object arg1)
        {
        }
        public static void EditObjectData(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg1, object arg2)
        {
        }
        public static void EditObjectData(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg1, object arg2)
        {
        }
        public static void FindCheckLines(double arg0, double arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4, global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline arg5)
        {
        }
        public static void FindCheckPoints(double arg0, double arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4, global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline arg5)
        {
        }
        public static void FindLinesAndRoads(object arg0, object arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4, bool arg5, bool arg6)
        {
        }
        public static void FindPoints(object arg0, object arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4)
        {
        }
        public static void SelectFeatureCode(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg2, object arg3)
        {
        }
        public static bool SelectReferenceLine(global::Brimeto.SCS900.Framework.Map.IGCMapManager arg0, global::Brimeto.SCS900.Framework.Data.IGCPolyline arg1, object arg2, bool arg3, global::Brimeto.SCS900.UI.IGCUIFactory arg4)
        {
            return default;
        }
        public static bool SelectReferenceLine(global::Brimeto.SCS900.Framework.Map.IGCMapManager arg0, global::Brimeto.SCS900.Framework.Data.IGCPolyline arg1, bool arg2, object arg3, bool arg4, global::Brimeto.SCS900.UI.IGCUIFactory arg5)
        {
            return default;
        }
        public static void ShowPointInformation(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1)
        {
        }
        public static bool ShowStakeoutReport(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1)
        {
            return default;
        }
        public static bool WorkflowProcessTapAndHold(int arg0, object arg1, global::Brimeto.Notelib.NLLocation arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, object arg5, object arg6)
        {
            return default;
        }
        public static bool WorkflowProcessTapAndHold(int arg0, object arg1, global::Brimeto.Notelib.NLLocation arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, System.Action arg5, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg6, System.Action Enviroment)
        {
            return default;
        }
        public static void onTapAndHold(global::Brimeto.Notelib.NLLocation arg0, object arg1, object arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, System.Func<int, object, global::Brimeto.Notelib.NLLocation, bool> arg4, System.Func<int, object, bool> arg5)
        {
        }
        public static void onTapAndHold(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, object arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, object arg5, object arg6, object arg7)
        {
        }
        public static void onTapAndHold(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, global::Brimeto.SCS900.Framework.Map.IGCMapFrame arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, object arg5, object arg6, object arg7, bool arg8)
        {
        }
        public static int constCheckLine { get; set; }
        public static int constCheckPoint { get; set; }
        public static int constContinueMeasuring { get; set; }
        public static int constDeleteLine { get; set; }
        public static int constDeletePoint { get; set; }
        public static int constDisplayMarkUpIssue { get; set; }
        public static int constEditAttributes { get; set; }
        public static int constEditControlOrStakeData { get; set; }
        public static int constEditData { get; set; }
        public static int constFreeTapInformation { get; set; }
        public static int constLineInformation { get; set; }
        public static int constMakeLinePoint { get; set; }
        public static int constMakePointCurve { get; set; }
        public static int constMarkUpIssue { get; set; }
        public static int constPointInformation { get; set; }
        public static int constRecheckLine { get; set; }
        public static int constReinspection { get; set; }
        public static int constSelectAsReferenceLine { get; set; }
        public static int constSelectFeatureCode { get; set; }
        public static int constStakeLine { get; set; }
        public static int constStakeNonRoadSurface { get; set; }
        public static int constStakePoint { get; set; }
        public static int constStakeRoadSurface { get; set; }
        public static int constStakeoutReport { get; set; }
        public static int constStakeoutRoadway { get; set; }
        public static int constUnselectRefLine { get; set; }
        public global::Brimeto.Notelib.NLLocation m_locTap { get; set; }
        public int m_tapID { get; set; }
        public object m_tapObject { get; set; }
    }
}
