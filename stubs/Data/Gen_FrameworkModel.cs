// Stand-in for the host application: members of Brimeto.SCS900.Framework.Model that the feature set calls.
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.SCS900.Framework.Model
{
    public partial class AdjacentSegmentBasedRoadFeatureOffsetObject
    {
        public AdjacentSegmentBasedRoadFeatureOffsetObject(global::Brimeto.SCS900.Framework.Model.HorizontalOffset arg0)
            : base(arg0)
        {
            OffsetType = global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType.AdjacentSegment;
        }
        public void SetAdjacentSegment(global::Brimeto.SCS900.Framework.Data.IGCSegment arg0, bool arg1)
        {
            AdjacentSegment = arg0;
            AdjPreviousSegment = arg1;
        }
        public void SetAdjacentSegment(object arg0, bool arg1)
        {
        }
        public void SetStakeOffsetPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
            StakeOffsetPoint = arg0;
        }
        public bool AdjPreviousSegment { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCSegment AdjacentSegment { get; set; }
    }

    public partial class BaseRoadStakeFeatureObjModel
    {
        public void ApplyOffset(global::Brimeto.SCS900.Framework.Model.AdjacentSegmentBasedRoadFeatureOffsetObject arg0)
        {
            OffsetObj = arg0;
        }
        public void ApplyOffset(global::Brimeto.SCS900.Framework.Model.DualSegmentsBasedRoadFeatureOffsetObject arg0)
        {
            OffsetObj = arg0;
        }
        /// <summary>A slope offset applied to a road feature is a feature slope.</summary>
        public void ApplyOffset(global::Brimeto.SCS900.Framework.Model.SlopeBasedRoadStakeOffsetObject arg0)
        {
            if (arg0 != null)
            {
                arg0.OffsetType = global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType.FeatureSlope;
            }

            OffsetObj = arg0;
        }
        public void ApplyOffset(global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetObject arg0)
        {
            if (arg0 is global::Brimeto.SCS900.Framework.Model.SlopeBasedRoadStakeOffsetObject slopeOffset)
            {
                ApplyOffset(slopeOffset);
                return;
            }

            OffsetObj = arg0;
        }
        public void ClearSelectedObj()
        {
        }
        public object CreateNewStakeoutRoadModel(object arg0)
        {
            return default;
        }
        /// <summary>The point of the working cross-section nearest the location tapped on it (offset, elevation), within the tolerance; else null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCPoint GetClosestPoint(global::Brimeto.Notelib.NLLocation arg0, object arg1, bool arg2)
        {
            return XSectionPoints.Where(p => Distance(arg0, InXSection(p), InXSection(p)) <= System.Convert.ToDouble(arg1))
                .OrderBy(p => Distance(arg0, InXSection(p), InXSection(p))).FirstOrDefault();
        }
        /// <summary>The segment of the working cross-section nearest the location tapped on it (offset, elevation), within the tolerance; else null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCSegment GetClosestSegment(global::Brimeto.Notelib.NLLocation arg0, object arg1)
        {
            return Segments.Where(s => Distance(arg0, InXSection(s.Point1), InXSection(s.Point2)) <= System.Convert.ToDouble(arg1))
                .OrderBy(s => Distance(arg0, InXSection(s.Point1), InXSection(s.Point2))).FirstOrDefault();
        }
        /// <summary>The segment of the working cross-section that goes on to the right from the point (a point of it); else null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCSegment GetNextSegment(object arg0)
        {
            int index = PointIndex(arg0 as global::Brimeto.SCS900.Framework.Data.IGCPoint);
            return index < 0 || index >= Segments.Count ? null : Segments[index];
        }
        /// <summary>The segment of the working cross-section that comes to the point from the left (a point of it); else null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCSegment GetPreviousSegment(object arg0)
        {
            int index = PointIndex(arg0 as global::Brimeto.SCS900.Framework.Data.IGCPoint);
            return index < 1 ? null : Segments[index - 1];
        }
        /// <summary>The segments of the working cross-section, left to right.</summary>
        private List<global::Brimeto.SCS900.Framework.Data.IGCSegment> Segments
        {
            get
            {
                var crossSection = WorkingXSection as global::Brimeto.SCS900.Framework.Data.GCXSection;
                return crossSection == null ? new List<global::Brimeto.SCS900.Framework.Data.IGCSegment>() : crossSection.GetSegments();
            }
        }
        /// <summary>The points of the working cross-section, left to right: its segments' ends.</summary>
        private List<global::Brimeto.SCS900.Framework.Data.IGCPoint> XSectionPoints
        {
            get
            {
                var crossSection = WorkingXSection as global::Brimeto.SCS900.Framework.Data.GCXSection;
                return crossSection == null ? new List<global::Brimeto.SCS900.Framework.Data.IGCPoint>() : crossSection.GetSegmentPoints();
            }
        }
        /// <summary>The index of the cross-section point at the point, or -1.</summary>
        private int PointIndex(global::Brimeto.SCS900.Framework.Data.IGCPoint point)
        {
            global::Brimeto.Notelib.NLLocation at = point == null || Segments.Count == 0 ? null : InXSection(point);
            return at == null || !at.IsValid() ? -1 : XSectionPoints.FindIndex(p => Distance(at, InXSection(p), InXSection(p)) < global::Brimeto.Notelib.NLMath.DistanceTolerance);
        }
        /// <summary>Where the point lies seen in the working cross-section (offset, elevation).</summary>
        private global::Brimeto.Notelib.NLLocation InXSection(global::Brimeto.SCS900.Framework.Data.IGCPoint point)
        {
            global::Brimeto.Notelib.NLLocation onSection;
            WorkingXSection.XSectionPlane.MapPointOntoXSection(point.Location, out onSection);
            return onSection;
        }
        /// <summary>The distance from the location to the segment from a to b, in the cross-section.</summary>
        private static double Distance(global::Brimeto.Notelib.NLLocation location, global::Brimeto.Notelib.NLLocation a, global::Brimeto.Notelib.NLLocation b)
        {
            double dx = b.x - a.x, dy = b.y - a.y, length2 = dx * dx + dy * dy;
            double t = length2 == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, ((location.x - a.x) * dx + (location.y - a.y) * dy) / length2));
            return System.Math.Sqrt(System.Math.Pow(location.x - a.x - t * dx, 2) + System.Math.Pow(location.y - a.y - t * dy, 2));
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetSelectablePointList(object arg0, ref global::Brimeto.SCS900.Framework.Data.IGCPoint arg1, bool arg2)
        {
            return default;
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetXSectionMapObjects(global::Brimeto.Notelib.NLLocation measured, global::Brimeto.SCS900.UI.IGCUIFactory factory, bool showAll)
        {
            return new System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject>();
        }
        public bool IsObjectValid()
        {
            return default;
        }
        public void SetSelectedPointFromList(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1)
        {
        }
        public void SetSelectedSegmentOffset(double arg0)
        {
        }
        public void SetSelectedSegmentOffsetType(global::Brimeto.SCS900.Framework.Data.ShapeOffsetType arg0)
        {
        }
        public void UpdateCrossSection(object arg0)
        {
        }
        public bool WasOffsetCreated(global::Brimeto.SCS900.Framework.Model.IStakeoutRoadFeatureModel arg0)
        {
            return default;
        }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint FeaturePoint { get; set; }
        public global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetObject OffsetObj { get; set; }
        public global::Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod StakeRoadFeatureMethod { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCXSection WorkingXSection { get; set; }
    }

    public partial class DualSegmentsBasedRoadFeatureOffsetObject
    {
        public DualSegmentsBasedRoadFeatureOffsetObject(global::Brimeto.SCS900.Framework.Model.HorizontalOffset arg0)
            : base(arg0)
        {
            OffsetType = global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType.DualSeperatedSegments;
        }
        public void SetAdjacentSegment(global::Brimeto.SCS900.Framework.Data.IGCSegment arg0, bool arg1)
        {
            AdjacentSegment = arg0;
            AdjPreviousSegment = arg1;
        }
        public void SetAdjacentSegment(object arg0, bool arg1)
        {
        }
        public void SetStakeOffsetPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
            StakeOffsetPoint = arg0;
        }
        public bool AdjPreviousSegment { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCSegment AdjacentSegment { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCSegment ReferenceSegment { get; set; }
        public double SegmentOffset { get; set; }
        public global::Brimeto.SCS900.Framework.Data.ShapeOffsetType SegmentOffsetType { get; set; }
    }

    public partial class HorizontalOffset
    {
        public HorizontalOffset(StakeHorizontalOffset offsetType, double fixedOffset)
        {
            HorizontalOffsetType = offsetType;
            FixedHorizontalOffset = fixedOffset;
        }
        public double FixedHorizontalOffset { get; set; }
        public StakeHorizontalOffset HorizontalOffsetType { get; set; }
    }

    public partial interface ICheckModel
    {
        global::Brimeto.SCS900.Framework.Data.Report GenerateReport(global::Brimeto.Notelib.NLLocation arg0, object arg1);
        object GetRecType();
        global::Brimeto.SCS900.Framework.Data.jobPointSubType GetSubType();
        bool IsInspectionComplete(global::Brimeto.Notelib.NLLocation arg0);
        bool IsPointCheckable(object arg0);
        global::Brimeto.Notelib.NLSmartString CheckPtCode { get; set; }
        global::Brimeto.Notelib.NLSmartString CheckPtName { get; set; }
    }

    public partial interface ICogoModel
    {
        bool AddNewLine(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, out global::Brimeto.Notelib.NLSmartString arg1);
        bool AddNewPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, out global::Brimeto.Notelib.NLSmartString arg1);
        bool AddNewSegment(global::Brimeto.SCS900.Framework.Data.IGCSegment arg0, out global::Brimeto.Notelib.NLSmartString arg1);
        void CancelReportGeneration();
        global::Brimeto.SCS900.Framework.Data.Report GenerateReport();
        global::Brimeto.Notelib.NLSmartString GetLastReportErrorMsg();
        void Reset();
        void Undo();
        bool VerifyReportData(out global::Brimeto.Notelib.NLSmartString arg0);
        bool IsCancellableReportGeneration { get; }
        bool IsIntialState { get; }
        bool IsReadyToSave { get; }
        global::Brimeto.Notelib.NLSmartString ProgressMsg { get; }
        global::Brimeto.SCS900.Framework.Model.ReportType ReportType { get; set; }
    }

    public partial interface IManholeInspectionModel
    {
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetPlanMapObjects(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1);
    }

    public partial interface IStakeoutCatchPointModel
    {
        global::Brimeto.SCS900.Framework.Data.Report GenerateReport(global::Brimeto.Notelib.NLLocation arg0);
        object GetStakedPtAttribute(object arg0);
        bool IsPointStakeable(global::Brimeto.Notelib.NLLocation arg0);
        double SlopeUsed(global::Brimeto.Notelib.NLLocation arg0);
        global::Brimeto.SCS900.Framework.Data.FxlCodeAttribute FxlAttribute { get; set; }
        double HingeAzimuth { get; }
        global::Brimeto.Notelib.NLLocation HingeLocation { get; }
        global::Brimeto.Notelib.NLSmartString StakePtCode { get; set; }
        global::Brimeto.Notelib.NLSmartString StakePtName { get; set; }
        double TopOfStake { get; set; }
        global::Brimeto.SCS900.Framework.Data.IXSectionSlope WorkingSlope { get; }
    }

    public partial interface IStakeoutModel
    {
        global::Brimeto.SCS900.Framework.Data.Report GenerateReport(global::Brimeto.Notelib.NLLocation arg0);
        object GetStakedPtAttribute(object arg0);
        global::Brimeto.Notelib.NLLocation GetStakeoutLoc(global::Brimeto.Notelib.NLLocation arg0);
        bool IsPointStakeable(global::Brimeto.Notelib.NLLocation arg0);
        global::Brimeto.Notelib.NLSmartString StakePtCode { get; set; }
        global::Brimeto.Notelib.NLSmartString StakePtName { get; set; }
        double TopOfStake { get; set; }
    }

    public partial interface IStakeoutRoadCatchPointModel
    {
        object CreateNewStakeoutRoadModel(object arg0);
        global::Brimeto.Notelib.NLLocation GetCutFillLoc(global::Brimeto.Notelib.NLLocation arg0);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetPlanMapObjects(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1, bool arg2, global::Brimeto.Notelib.NLLocation arg3);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetPlanMapObjects(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1, bool arg2, bool arg3);
        bool IsSameSideAsHingePoint(global::Brimeto.Notelib.NLLocation arg0);
        bool IsSingleTieSlope();
        new global::Brimeto.Notelib.NLLocation HingeLocation { get; }
        object WorkingSlope { get; }
    }

    public partial interface IStakeoutRoadFeatureModel
    {
        object CreateNewStakeoutRoadModel(object arg0);
        global::Brimeto.Notelib.NLLocation GetDualProjStakeoutLoc(global::Brimeto.Notelib.NLLocation arg0);
        void GetHorzAndVertOffsets(global::Brimeto.Notelib.NLLocation arg0, out double arg1, out double arg2);
        bool IsDualSegmentOffsetApplied();
        bool IsGuideLineOffsetValid(global::Brimeto.Notelib.NLLocation arg0, out global::Brimeto.Notelib.NLSmartString arg1);
        bool IsRandomOffsetApplied();
    }

    public partial interface IStakeoutRoadSurfaceModel
    {
        object CreateNewStakeoutSurfaceRoadModel(object arg0);
        global::Brimeto.SCS900.Framework.Data.Report GenerateReport(global::Brimeto.Notelib.NLLocation arg0, object arg1);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetPlanMapObjects(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1, object arg2);
        global::Brimeto.Notelib.NLLocation GetStakeoutLoc(global::Brimeto.Notelib.NLLocation arg0, object arg1);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetXSectionMapObjects(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1, object arg2);
    }

    public partial class ManholeInspectionModel
    {
        public ManholeInspectionModel(int arg0)
        {
        }
        public void AddDisplayPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
        }
        public bool AutoAdvanceToNextItem()
        {
            return default;
        }
        public static object ComputeEccentricBoxedManholeCenter(object arg0, object arg1, object arg2)
        {
            return default;
        }
        public static global::Brimeto.Notelib.NLLocation ComputeEccentricCircularManholeCenter(global::Brimeto.Notelib.NLLocation arg0, object arg1, double arg2)
        {
            return default;
        }
        public object GetMeasuredPoint(int arg0)
        {
            return default;
        }
        public object GetMeasuredRawData(int arg0)
        {
            return default;
        }
        public bool IsMinimumAngle(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1, int arg2, double arg3, out double arg4)
        {
            arg4 = default;
            return default;
        }
        public void ReplaceCurrentIndexPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, bool arg1)
        {
        }
        public void ReplaceMeasuredCurrentIndexPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Position.IDeviceData arg1, bool arg2)
        {
        }
        public void Reset()
        {
        }
        public void SetCurrentPointIndex(int arg0)
        {
        }
        public void Undo()
        {
        }
        public void UpdateOuterEdge(global::Brimeto.Notelib.NLLocation arg0)
        {
        }
        public void UpdateRadius(global::Brimeto.Notelib.NLLocation arg0)
        {
        }
        public double BoxMeasuredLength { get; set; }
        public double BoxMeasuredWidth { get; set; }
        public double BoxOrientation { get; set; }
        public ManholeType CurrentManholeType { get; set; }
        public MeasurementType CurrentMeasurementType { get; set; }
        public int CurrentPointIndex { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint FirstMeasuredPoint { get; set; }
        public object FirstMeasuredPointRawData { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint FirstPoint { get; set; }
        public MeasurementState FirstPointState { get; set; }
        public double FloorTapeOffset { get; set; }
        public bool IsEccentric { get; set; }
        public bool IsIntialState { get; set; }
        public bool IsReadyToSave { get; set; }
        public global::Brimeto.Notelib.NLLocation ManholeCenterMeasuredLoc { get; set; }
        public double ManholeCoverBearingOrientation { get; set; }
        public double ManholeCoverCenterDistance { get; set; }
        public double ManholeCoverElevation { get; set; }
        public global::Brimeto.Notelib.NLLocation ManholeCoverMeasuredLoc { get; set; }
        public double ManholeCoverMeasuredRadius { get; set; }
        public double ManholeMeasuredRadius { get; set; }
        public double? MeasuredBearingToEntrance { get; set; }
        public double? MeasuredDistanceToEntrance { get; set; }
        public double? MeasuredOrientation { get; set; }
        public int MeasurementPointCount { get; set; }
        public int PointCount { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint SecondPoint { get; set; }
        public MeasurementState SecondPointState { get; set; }
        public bool ShowPoint { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint ThirdPoint { get; set; }
        public MeasurementState ThirdPointState { get; set; }
    }

    public partial class RoadElevationObject
    {
        public RoadElevationObject(double arg0, bool arg1)
        {
            Elevation = arg0;
            Entered = arg1;
        }
        public double Elevation { get; set; }
        public bool Entered { get; set; }
    }

    public partial class RoadStakeCatchPointCustomTieObjModel
    {
        public RoadStakeCatchPointCustomTieObjModel(global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection)
            : base(crossSection)
        {
        }
        public RoadStakeCatchPointCustomTieObjModel(global::Brimeto.SCS900.Framework.Data.IXSectionSlope slope, global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection)
            : base(crossSection)
        {
            WorkingSlope = slope;
            WorkingXSection = crossSection;
        }
        public void ApplyOffset(global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetObject arg0)
        {
            DefinedOffset = arg0;
        }
        /// <summary>The same tie (slope, offset, hinge point) on another cross-section.</summary>
        public object CreateNewStakeoutRoadModel(object arg0)
        {
            var crossSection = arg0 as global::Brimeto.SCS900.Framework.Data.IGCXSection;
            if (crossSection == null)
            {
                return null;
            }

            var model = new RoadStakeCatchPointCustomTieObjModel(WorkingSlope, crossSection);
            model.DefinedOffset = DefinedOffset;
            model.FeaturePoint = FeaturePoint;
            model.CutSlopeType = CutSlopeType;
            model.FillSlopeType = FillSlopeType;
            return model;
        }
        public void CreateUserDefinedTieSlopes(bool arg0)
        {
        }
        /// <summary>The points of the working cross-section, left to right; the selected point is handed back as the one of them at its place.</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetSelectablePointList(object arg0, ref global::Brimeto.SCS900.Framework.Data.IGCPoint arg1, bool arg2)
        {
            var crossSection = WorkingXSection as global::Brimeto.SCS900.Framework.Data.GCXSection;
            List<global::Brimeto.SCS900.Framework.Data.IGCPoint> points = crossSection == null ? new List<global::Brimeto.SCS900.Framework.Data.IGCPoint>() : crossSection.GetSegmentPoints();
            global::Brimeto.SCS900.Framework.Data.IGCPoint selected = arg1;
            arg1 = selected == null ? null : points.FirstOrDefault(p => p.Location.IsEqual(selected.Location)) ?? selected;
            return points;
        }
        public void ModifySlope(global::Brimeto.SCS900.Framework.Data.IXSectionSlope slope, global::Brimeto.SCS900.Framework.Map.TieSelectionType cutSlopeType, global::Brimeto.SCS900.Framework.Map.TieSelectionType fillSlopeType)
        {
            WorkingSlope = slope;
            CutSlopeType = (int)cutSlopeType;
            FillSlopeType = (int)fillSlopeType;
        }
        public void SetCustomTieSlope(global::Brimeto.SCS900.Framework.Data.IXSectionSlope slope)
        {
            WorkingSlope = slope;
        }
        public void SetSelectedPointFromList(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1)
        {
        }
        public bool WasOffsetCreated(global::Brimeto.SCS900.Framework.Model.IStakeoutRoadCatchPointModel arg0)
        {
            return default;
        }
        public int CutSlopeType { get; set; }
        public global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetObject DefinedOffset { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint FeaturePoint { get; set; }
        public int FillSlopeType { get; set; }
        public bool SelectNode { get; set; }
    }

    public partial class RoadStakeCatchPointObjModel
    {
        public RoadStakeCatchPointObjModel(global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection)
        {
            WorkingXSection = crossSection;
        }
        public void ClearCustomTieSlope()
        {
        }
        public void ClearWorkingSlope()
        {
        }
        public object CreateNewStakeoutRoadModel(object arg0)
        {
            return default;
        }
        public void CreateUserDefinedTieSlopes(bool arg0)
        {
        }
        public bool CustomTieIsWorkingSlope()
        {
            return default;
        }
        public void GetSlopeText(out global::Brimeto.Notelib.NLSmartString arg0, out global::Brimeto.Notelib.NLSmartString arg1)
        {
            arg0 = default;
            arg1 = default;
        }
        /// <summary>The tie slopes of the cross-section.</summary>
        public System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IXSectionSlope> GetSlopes()
        {
            return WorkingXSection == null ? new global::Brimeto.SCS900.Framework.Data.IXSectionSlope[0] : WorkingXSection.GetSlopes(uint.MaxValue);
        }
        public bool IsObjectValid()
        {
            return default;
        }
        public void SelectObjectFromList(object arg0)
        {
        }
        public global::Brimeto.SCS900.Framework.Data.IXSectionSlope WorkingSlope { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCXSection WorkingXSection { get; set; }
    }

    public partial class RoadStakeOffsetObject
    {
        public RoadStakeOffsetObject(global::Brimeto.SCS900.Framework.Model.HorizontalOffset arg0)
        {
            HorizontalOffset = arg0;
            OffsetType = global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType.Basic;
        }
        public global::Brimeto.SCS900.Framework.Model.HorizontalOffset HorizontalOffset { get; set; }
        public global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType OffsetType { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint StakeOffsetPoint { get; set; }
    }

    public partial class SlopeBasedRoadStakeOffsetObject
    {
        public SlopeBasedRoadStakeOffsetObject(global::Brimeto.SCS900.Framework.Model.HorizontalOffset arg0)
            : base(arg0)
        {
            OffsetType = global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType.Slope;
        }
        public void SetStakeOffsetPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
            StakeOffsetPoint = arg0;
        }
        public double Slope { get; set; }
    }

    public partial class VOffsetBasedRoadStakeOffsetObject
    {
        public VOffsetBasedRoadStakeOffsetObject(global::Brimeto.SCS900.Framework.Model.HorizontalOffset arg0)
            : base(arg0)
        {
            OffsetType = global::Brimeto.SCS900.Framework.Model.RoadStakeOffsetType.VOffset;
        }
        public object VOffset { get; set; }
    }
}
