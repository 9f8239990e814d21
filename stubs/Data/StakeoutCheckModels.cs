// Stand-in for the host application: the data layer's stake out and check models, and its check points.
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>A stake out model: the design point it stakes, and what the stake-out records.</summary>
    public partial class BaseStakeoutModel : IStakeoutModel
    {
        protected readonly Dictionary<object, object> attributes = new Dictionary<object, object>();

        public BaseStakeoutModel()
        {
        }

        public BaseStakeoutModel(IGCPoint designPoint)
        {
            DesignPoint = designPoint;
        }

        public IGCPoint DesignPoint { get; set; }
        public NLSmartString StakePtCode { get; set; }
        public NLSmartString StakePtName { get; set; }
        public virtual double TopOfStake { get; set; } = NLConstants.MissingValue;
        public FxlCodeAttribute FxlAttribute { get; set; }
        public virtual double HingeAzimuth { get; set; }
        public virtual NLLocation HingeLocation { get; set; }
        public virtual IXSectionSlope WorkingSlope { get; set; }
        public ReportType ReportType { get; set; }

        /// <summary>
        /// The stake report: the design location, the measured one and the deltas (measured minus design,
        /// and the horizontal distance between them); a location that is not valid has no lines. The
        /// staked point's cut/fill (measured less design elevation: a cut is positive), the cut/fill tolerances set
        /// (MeasurementSettingWorkflowArgs), the design point (its name and the design location) and the top of stake
        /// (where one was given) are recorded with it.
        /// </summary>
        public virtual Report GenerateReport(NLLocation measured)
        {
            var report = new Report(StakePtName);
            NLLocation design = GetStakeoutLoc(measured);
            bool heights = design != null && measured != null && !NLConstants.IsMissingValue(design.z) && !NLConstants.IsMissingValue(measured.z);
            attributes[PointAttributes.CutFill] = new JOB_CUTFILL { dCutFill = heights ? measured.z - design.z : NLConstants.MissingValue };
            attributes[PointAttributes.CutFillTolerances] = new JOB_CUTFILL_TOLERANCE { dHighTolerance = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue,
                dLowTolerance = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue };
            attributes[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { wzDesignPointName = DesignName,
                dDesignE = design != null ? design.x : NLConstants.MissingValue, dDesignN = design != null ? design.y : NLConstants.MissingValue, dDesignElv = design != null ? design.z : NLConstants.MissingValue };
            attributes[PointAttributes.TopOfStakeElv] = NLConstants.IsMissingValue(TopOfStake) ? null : (object)new JOB_TOPOFSTAKE_ELV { dTopOfStkElv = TopOfStake };
            report.AddGroupItem(LocationGroup(SCS900Strings.Lbl_DesignPoint, DesignPoint != null ? DesignPoint.Name : null, design));
            report.AddGroupItem(LocationGroup(SCS900Strings.Item_MeasuredPoint, NLSmartString.SafeToString(StakePtName), measured));
            var deltas = new ReportGroupItem(0, SCS900Strings.Lbl_DeltaHDist, null);
            if (design != null && design.IsValid() && measured != null && measured.IsValid())
            {
                deltas.AddItem(SCS900Strings.Lbl_DeltaNorthing, Format(DoubleFormatTypes.DeltaNorthing, measured.y - design.y));
                deltas.AddItem(SCS900Strings.Lbl_DeltaEasting, Format(DoubleFormatTypes.DeltaEasting, measured.x - design.x));
                deltas.AddItem(SCS900Strings.Lbl_DeltaElev, Format(DoubleFormatTypes.DeltaElevation, heights ? measured.z - design.z : NLConstants.MissingValue));
                deltas.AddItem(SCS900Strings.Lbl_DeltaHDist, Format(DoubleFormatTypes.HorizontalDistance, Math.Sqrt(Math.Pow(measured.x - design.x, 2) + Math.Pow(measured.y - design.y, 2))));
            }

            report.AddGroupItem(deltas);
            return report;
        }

        /// <summary>The report of a staked point already stored: its name and location are the measured ones.</summary>
        public Report GenerateReport(IGCPoint stakedPoint)
        {
            if (stakedPoint != null && string.IsNullOrEmpty(NLSmartString.SafeToString(StakePtName)))
            {
                StakePtName = NLSmartString.FromFixedText(stakedPoint.Name);
            }

            return GenerateReport(stakedPoint != null ? stakedPoint.Location : NLLocation.GetInvalidLoc());
        }

        internal static ReportGroupItem LocationGroup(NLSmartString title, string name, NLLocation location)
        {
            var group = new ReportGroupItem(0, title, null);
            if (!string.IsNullOrEmpty(name))
            {
                group.AddItem(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(name));
            }

            if (location != null && location.IsValid())
            {
                group.AddItem(SCS900Strings.Lbl_Northing, Format(DoubleFormatTypes.Northing, location.y));
                group.AddItem(SCS900Strings.Lbl_Easting, Format(DoubleFormatTypes.Easting, location.x));
                group.AddItem(SCS900Strings.Lbl_Elevation, Format(DoubleFormatTypes.Elevation, location.z));
            }

            return group;
        }

        internal static NLSmartString Format(DoubleFormatTypes type, double value)
        {
            return Formatters.Instance.GetDoubleFormatter(type).ToString(value, false, true);
        }

        /// <summary>The name of the design the stake was made to: the design point's.</summary>
        protected virtual string DesignName
        {
            get { return DesignPoint != null ? DesignPoint.Name : null; }
        }

        public virtual object GetStakedPtAttribute(object attribute)
        {
            object value;
            return attributes.TryGetValue(attribute, out value) ? value : null;
        }

        public virtual NLLocation GetStakeoutLoc(NLLocation measured)
        {
            return DesignPoint != null ? DesignPoint.Location : NLLocation.GetInvalidLoc();
        }

        public virtual bool IsPointStakeable(NLLocation measured)
        {
            return measured != null && measured.IsValid() && GetStakeoutLoc(measured).IsValid();
        }

        /// <summary>The slope (rise over run) staked: what was set.</summary>
        public virtual double Slope { get; set; }

        public virtual double SlopeUsed(NLLocation measured)
        {
            return Slope;
        }
    }

    /// <summary>Stakes a point, or a point on a line (station and offset).</summary>
    public class StakeoutPointOrLineDataModel : BaseStakeoutModel, IStakeoutCatchPointModel
    {
        public StakeoutPointOrLineDataModel(IGCPoint designPoint, NLLocation designLocation, bool onLine)
            : base(designPoint)
        {
            DesignLocation = designLocation;
            IsLine = onLine;
        }

        /// <summary>The design location the stake was made to (null: the design point's own).</summary>
        public NLLocation DesignLocation { get; private set; }

        public override NLLocation GetStakeoutLoc(NLLocation measured)
        {
            return DesignLocation != null ? DesignLocation : base.GetStakeoutLoc(measured);
        }
        public bool IsLine { get; private set; }
        public double MeasuredStation { get; set; }
        public double DesignStation { get; set; }
        public double MeasuredOffset { get; set; }
        public double DesignOffset { get; set; }
    }

    /// <summary>Stakes a side slope from its hinge: a stake on a line (station and offset) whose design follows the slope.</summary>
    public class StakeoutSideSlopeDataModel : StakeoutPointOrLineDataModel
    {
        public StakeoutSideSlopeDataModel(object slopeObject, IGCPoint designPoint, bool onAlignment)
            : base(designPoint, null, onAlignment)
        {
            SlopeObject = slopeObject;
            OnAlignment = onAlignment;
        }

        public object SlopeObject { get; private set; }
        public bool OnAlignment { get; private set; }
    }

    /// <summary>Stakes a point on a design surface.</summary>
    public class StakeoutSurfaceDataModel : BaseStakeoutModel
    {
        public StakeoutSurfaceDataModel(IGCPoint designPoint)
            : base(designPoint)
        {
        }
    }

    /// <summary>Stakes a point on a plane.</summary>
    public class StakeoutPlaneDataModel : BaseStakeoutModel
    {
        public StakeoutPlaneDataModel(IGCPoint designPoint)
            : base(designPoint)
        {
            UpdateOffsetValue();
        }

        /// <summary>The vertical offset of the staked surface from the plane (StakeoutPlaneSettingsArgs.PlaneOffsetValue).</summary>
        public double Offset { get; private set; }

        public void UpdateOffsetValue()
        {
            Offset = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue;
        }

        /// <summary>
        /// The plane's elevation at the location, plus the offset: the plane through the job's three
        /// plane points when they are all there, else the level plane at PlaneElevation.
        /// </summary>
        public double GetDesignElevation(NLLocation location)
        {
            var db = Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance;
            IGCPoint p1 = db.GetPointByName(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue);
            IGCPoint p2 = db.GetPointByName(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
            IGCPoint p3 = db.GetPointByName(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue);
            if (p1 != null && p2 != null && p3 != null)
            {
                NLLocation a = p1.Location, b = p2.Location, c = p3.Location;
                double ux = b.x - a.x, uy = b.y - a.y, uz = b.z - a.z;
                double vx = c.x - a.x, vy = c.y - a.y, vz = c.z - a.z;
                double nx = uy * vz - uz * vy, ny = uz * vx - ux * vz, nz = ux * vy - uy * vx;
                if (Math.Abs(nz) > 1e-12)
                {
                    return a.z - (nx * (location.x - a.x) + ny * (location.y - a.y)) / nz + Offset;
                }
            }
            return Brimeto.SCS900.Framework.WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneElevation.DoubleValue + Offset;
        }
    }

    /// <summary>A model that stakes several marks from one catch point.</summary>
    public interface IStakeoutMultiStakeCatchpointModel
    {
        IStakeoutCatchPointModel RefCatchPointModel { get; }
        NLLocation StakingLocation { get; }
        Report GenerateReport(NLLocation measured);
        void GenerateExtraLogInformation(Report report);
        List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory);
    }

    public class BaseMultiStakeCatchPointModel : IStakeoutMultiStakeCatchpointModel
    {
        public BaseMultiStakeCatchPointModel(IStakeoutCatchPointModel refModel)
        {
            RefCatchPointModel = refModel;
            StakingLocation = NLLocation.GetInvalidLoc();
        }

        public IStakeoutCatchPointModel RefCatchPointModel { get; private set; }
        public NLLocation StakingLocation { get; protected set; }

        public virtual Report GenerateReport(NLLocation measured)
        {
            return RefCatchPointModel != null ? RefCatchPointModel.GenerateReport(measured) : null;
        }

        public virtual void GenerateExtraLogInformation(Report report)
        {
        }

        public virtual List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }
    }

    /// <summary>
    /// Stakes two marks from a catch point: the catch point, then the second mark, the catch point moved by the
    /// lateral offset set (StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset) along the cross-section
    /// plane away from the hinge (the catch point features hand the plane that runs out from the hinge along the hinge azimuth, CPBasedXSectionPlane).
    /// </summary>
    public class DualStakeCatchPointModel : BaseMultiStakeCatchPointModel
    {
        public DualStakeCatchPointModel(IStakeoutCatchPointModel refModel, NLLocation catchPoint, object plane)
            : base(refModel)
        {
            Plane = plane;
            StakingLocation = catchPoint == null ? NLLocation.GetInvalidLoc()
                : catchPoint.Traverse2D(((XSectionPlane)plane).Azimuth, StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset.DoubleValue);
        }

        public object Plane { get; private set; }
    }

    /// <summary>Stakes the inner and outer rails of a batter board from a catch point.</summary>
    public class BatterRailStakeCatchPointModel : BaseMultiStakeCatchPointModel
    {
        public enum BatterRailStakeType
        {
            None,
            Inner,
            Outer,
        }

        private BatterRailStakeType previousState = BatterRailStakeType.None;

        public BatterRailStakeCatchPointModel(IStakeoutCatchPointModel refModel, NLLocation target, object plane)
            : base(refModel)
        {
            Target = target;
            Plane = plane;
        }

        public NLLocation Target { get; private set; }
        public object Plane { get; private set; }
        public NLLocation CatchPointLocation { get; private set; }
        public BatterRailStakeType StakeState { get; private set; }

        public NLLocation InnerRailLocation { get; private set; }
        public NLLocation OuterRailLocation { get; private set; }

        public bool CalculateCatchPointLocation(NLLocation target)
        {
            CatchPointLocation = target;
            return target != null && target.IsValid();
        }

        /// <summary>
        /// The rails out from the catch point along the hinge azimuth (away from the hinge, along the cross-section plane):
        /// the inner rail at the inner offset, the outer rail the rail width further, with the cut values
        /// (StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCut...) where the catch point lies above the hinge,
        /// else the fill values. The rail of the stake state is the one staked.
        /// </summary>
        public bool CalculateRailLocations(NLLocation measured, double hingeAzimuth)
        {
            if (CatchPointLocation == null || !CatchPointLocation.IsValid())
            {
                return false;
            }
            if (StakeState == BatterRailStakeType.None)
            {
                StakeState = BatterRailStakeType.Inner;
            }
            bool cut = CatchPointLocation.z > ((XSectionPlane)Plane).StationLocation.z;
            double inner = (cut ? StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset : StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset).DoubleValue;
            double width = (cut ? StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth : StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillRailWidth).DoubleValue;
            InnerRailLocation = CatchPointLocation.Traverse2D(hingeAzimuth, inner);
            OuterRailLocation = CatchPointLocation.Traverse2D(hingeAzimuth, inner + width);
            StakingLocation = StakeState == BatterRailStakeType.Outer ? OuterRailLocation : InnerRailLocation;
            return true;
        }

        public void ChangeRailState(BatterRailStakeType state)
        {
            previousState = StakeState;
            StakeState = state;
            StakingLocation = StakeState == BatterRailStakeType.Outer ? OuterRailLocation : InnerRailLocation;
        }

        public void RestorePreviousState()
        {
            StakeState = previousState;
            StakingLocation = StakeState == BatterRailStakeType.Outer ? OuterRailLocation : InnerRailLocation;
        }
    }

    /// <summary>A check model: the design point a measured point is checked against.</summary>
    public partial class BaseCheckModel
    {
        protected readonly Dictionary<object, object> attributes = new Dictionary<object, object>();

        public BaseCheckModel(IGCPoint designPoint)
        {
            DesignPoint = designPoint;
        }

        public IGCPoint DesignPoint { get; private set; }
        public NLSmartString CheckPtCode { get; set; }
        public NLSmartString CheckPtName { get; set; }

        public static ReportGroupItem CreateCheckedPointNameGroupItem(NLSmartString name, NLSmartString code)
        {
            return BaseStakeoutModel.CreateStakedPointNameGroupItem(name, code) as ReportGroupItem;
        }

        public virtual object GetCheckedPtAttribute(object attribute)
        {
            object value;
            return attributes.TryGetValue(attribute, out value) ? value : null;
        }
    }

    /// <summary>Saves a checked point into the job: the measured point, and the design point it was checked against.</summary>
    public class CheckJobPointSaver
    {
        public CheckJobPointSaver(IGCCheckPoint checkPoint)
        {
            CheckPoint = checkPoint;
        }

        public IGCCheckPoint CheckPoint { get; set; }
        public string UserNotes { get; set; }
        public object MeasuredPointRecType { get; set; }
        public jobPointSubType MeasuredPointSubType { get; set; }
        public bool ReportPassed { get; set; }
        public string CheckedPointDescription { get; set; }
        public string CheckedPointName { get; set; }
        public string[] PhotoFiles { get; set; }
        public IEnumerable<IGCInspectionDesignCriterion> DesignCriteria { get; set; }
        public NLLocation MeasuredLocation { get; set; }
        public Brimeto.SCS900.Framework.Position.IDeviceData MeasuredLocationRawData { get; set; }
        public Guid CheckReportType { get; set; }
        public bool ShouldCreateCheckDesignPoint { get; set; }
        public Guid ResultId { get; set; }
        public object CheckDesignPointName { get; set; }
        public NLLocation CheckDesignPointLocation { get; set; }
        public string OperatorName { get; set; }
        public Guid SyncID { get; set; }
        public Guid IssueId { get; set; }
        public object FeatureType { get; set; }
        public bool ShouldStoreInspectionResults { get; set; }
        public string StructureName { get; set; }
        public object NetworkName { get; set; }
        public IGCPoint DesignPointToLinkTo { get; set; }
        public object RunName { get; set; }
        public string StructureType { get; set; }
        public string AdditionalData { get; set; }
        public jobInspectionMeasureType MeasurementType { get; set; }
        public IGCPoint PreviousInspectionPoint { get; set; }
        public object CustomRawGpsData { get; set; }

        /// <summary>
        /// Stores the measured point (and, if asked, the design point) in the job, as inspection points kept in the job's
        /// inspection data when the results are stored; null when there is no measurement.
        /// </summary>
        public IGCPoint SavePoint(IGCUIFactory uiFactory, Brimeto.SCS900.Framework.Map.IGCMapManager mapManager)
        {
            if (MeasuredLocation == null || !MeasuredLocation.IsValid())
            {
                return null;
            }
            var db = Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance;
            Func<NLLocation, string, IGCPoint> create = (location, name) =>
            {
                if (!ShouldStoreInspectionResults)
                {
                    return db.CreateJobPoint(location, name);
                }
                var inspectionPoint = new Brimeto.SCS900.Data.DataManagement.InspectionPoint(name, location);
                db.SavePoint(inspectionPoint);
                return inspectionPoint;
            };
            IGCPoint designPoint = null;
            if (ShouldCreateCheckDesignPoint && CheckDesignPointLocation != null && CheckDesignPointLocation.IsValid())
            {
                designPoint = create(CheckDesignPointLocation, Convert.ToString(CheckDesignPointName));
            }
            IGCPoint point = create(MeasuredLocation, CheckedPointName);
            var jobPoint = point as Brimeto.SCS900.Data.DataManagement.JobPoint;
            if (jobPoint != null)
            {
                jobPoint.Code = CheckedPointDescription;
            }
            if (ShouldStoreInspectionResults)
            {
                db.InspectionDataManager.Keep(this, designPoint, point);
            }
            return point;
        }
    }

    /// <summary>Checks a point, or a point on a line.</summary>
    public class CheckPointOrLineDataModel : BaseCheckModel
    {
        public CheckPointOrLineDataModel(IGCPoint designPoint, IGCPoint measuredPoint, bool onLine)
            : base(designPoint)
        {
            MeasuredPoint = measuredPoint;
            IsLine = onLine;
        }

        public IGCPoint MeasuredPoint { get; private set; }
        public bool IsLine { get; private set; }
        public double MeasuredStation { get; set; }
        public double DesignStation { get; set; }
        public double MeasuredOffset { get; set; }
        public double DesignOffset { get; set; }

        /// <summary>
        /// A check along the line being inspected is complete once no further check interval (the
        /// line's unit length) fits between the measurement's station and the line's end.
        /// </summary>
        public override bool IsInspectionComplete(NLLocation measured)
        {
            var line = Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.InspectionDataManager.ActivePolyline as IGCUtilityLinePolyline;
            return base.IsInspectionComplete(measured)
                && (!IsLine || line == null || line.Station(measured) + Math.Max(line.UnitLength, 0.0) > line.EndStation - NLMath.DistanceTolerance);
        }
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>A road stake out model, made anew for another cross section.</summary>
    public interface IStakeoutRoadModel : IStakeoutModel
    {
        object CreateNewStakeoutRoadModel(object crossSection);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetPlanMapObjects(global::Brimeto.Notelib.NLLocation measured, global::Brimeto.SCS900.UI.IGCUIFactory factory);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetPlanMapObjects(global::Brimeto.Notelib.NLLocation measured, global::Brimeto.SCS900.UI.IGCUIFactory factory, global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetXSectionMapObjects(global::Brimeto.Notelib.NLLocation measured, global::Brimeto.SCS900.UI.IGCUIFactory factory);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Map.IMapObject> GetXSectionMapObjects(global::Brimeto.Notelib.NLLocation measured, global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection, global::Brimeto.SCS900.UI.IGCUIFactory factory);
        bool IsStakeoutPointInTolerance(global::Brimeto.Notelib.NLLocation design, global::Brimeto.Notelib.NLLocation measured, out double station, out double offset);
        global::Brimeto.SCS900.Framework.Data.FxlCodeAttribute FxlAttribute { get; set; }
        global::Brimeto.SCS900.Framework.Data.StationPoint WorkingStation { get; }
        double WorkingStationAzimuth { get; }
        global::Brimeto.SCS900.Framework.Data.IGCXSection WorkingXSection { get; }
        global::Brimeto.SCS900.Framework.Data.StationPoint MeasuredStation { get; set; }
        double MeasuredStationOffset { get; set; }
    }
}

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>Keys of the road catch point stake out model in the road settings arguments.</summary>
    public static class StakeoutRoadCatchPointMODEL
    {
        public const string STAKEOUT_MODEL = StakeoutRoadSettingWorkflowArgs.StakeoutRoadCatchPointsModel;
        public const string ROAD_SELECTION_TASK_PATH = StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH;
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A design point on a utility line that a measured point is checked against.</summary>
    public class LinePtCheckPoint : IGCCheckPoint
    {
        private readonly IGCUtilityLinePolyline line;
        private NLLocation location;

        public LinePtCheckPoint(IGCUtilityLinePolyline line, IGCPoint designPoint)
            : this(line, designPoint, null, Guid.Empty, Guid.Empty)
        {
        }

        public LinePtCheckPoint(IGCUtilityLinePolyline line, Brimeto.SCS900.Data.JobData.GCJobPoint designPoint, IGCPoint measuredPoint, Guid syncId, Guid issueId)
            : this(line, designPoint as IGCPoint, measuredPoint, syncId, issueId)
        {
        }

        public LinePtCheckPoint(IGCUtilityLinePolyline line, IGCPoint designPoint, IGCPoint measuredPoint, Guid syncId, Guid issueId)
        {
            this.line = line;
            DesignPoint = designPoint;
            MeasuredPoint = measuredPoint as IGCShapeObject;
            SyncId = syncId;
            IssueId = issueId;
            location = designPoint != null ? designPoint.Location : NLLocation.GetInvalidLoc();
        }

        public Dictionary<Guid, NLSmartString> AllInspectionCollections
        {
            get { return line != null ? line.AllInspectionCollections : new Dictionary<Guid, NLSmartString>(); }
        }

        public IGCPoint DesignPoint { get; private set; }

        public IEnumerable<IGCInspectionDesignCriterion> InspectionCollection
        {
            get { return new List<IGCInspectionDesignCriterion>(); }
        }

        public Guid InspectionCollectionGuid
        {
            get { return line != null ? line.InspectionCollectionGuid : Guid.Empty; }
        }

        public Guid IssueId { get; private set; }
        public NLLocation Location { get { return location; } }
        public IGCShapeObject MeasuredPoint { get; private set; }
        public IGCUtilityObject OriginalObject { get { return line; } }
        public Guid SyncId { get; private set; }

        /// <summary>The design point on the line moves with the check point.</summary>
        public void UpdateDesignPtLocation(NLLocation newLocation)
        {
            location = newLocation;
            if (DesignPoint != null)
            {
                DesignPoint.Location = newLocation;
            }
        }
    }

    /// <summary>A utility node (manhole, valve, ...) that a measured point is checked against.</summary>
    public class NodeCheckPoint : IGCCheckPoint
    {
        private NLLocation location;

        public NodeCheckPoint(IGCUtilityNodePoint node, IGCPoint measuredPoint, Guid reportGuid, Guid collectionGuid)
        {
            OriginalObject = node;
            MeasuredPoint = measuredPoint as IGCShapeObject;
            SyncId = reportGuid;
            InspectionCollectionGuid = collectionGuid;
            location = node != null ? node.Location : NLLocation.GetInvalidLoc();
        }

        public Dictionary<Guid, NLSmartString> AllInspectionCollections
        {
            get { return OriginalObject != null ? OriginalObject.AllInspectionCollections : new Dictionary<Guid, NLSmartString>(); }
        }

        public IGCPoint DesignPoint { get { return OriginalObject as IGCPoint; } }

        public IEnumerable<IGCInspectionDesignCriterion> InspectionCollection
        {
            get { return new List<IGCInspectionDesignCriterion>(); }
        }

        public Guid InspectionCollectionGuid { get; private set; }
        public Guid IssueId { get; private set; }
        public NLLocation Location { get { return location; } }
        public IGCShapeObject MeasuredPoint { get; private set; }
        public IGCUtilityObject OriginalObject { get; private set; }
        public Guid SyncId { get; private set; }

        public void UpdateDesignPtLocation(NLLocation newLocation)
        {
            location = newLocation;
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A polyline held in memory (not a job record): its segments are what was added.</summary>
    public partial class SCS900Polyline : IGCPolyline
    {
        private readonly List<IGCSegment> segments = new List<IGCSegment>();

        public int PointCount
        {
            get { return segments.Count == 0 ? 0 : segments.Count + 1; }
        }

        public Brimeto.SCS900.Data.DataManagement.PolylineType Type
        {
            get { return Brimeto.SCS900.Data.DataManagement.PolylineType.Line; }
        }

        public IGCShapeObjectDocument OwnerDocument
        {
            get { return null; }
        }

        public object this[Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute]
        {
            get { return null; }
        }

        public IShapeAttributeMap this[params Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute[] attributes]
        {
            get { return new ShapeAttributeMap(); }
        }

        /// <summary>The index-th vertex: the start of each segment, then the end of the last.</summary>
        public IGCPoint GetPoint(int index)
        {
            if (index < 0 || index >= PointCount)
            {
                return null;
            }
            return index < segments.Count ? segments[index].Point1 : segments[index - 1].Point2;
        }

        public SCS900Polyline ConvertToPolySeg()
        {
            return this;
        }

        public void UpdateStationOrigin()
        {
        }

        public Brimeto.SCS900.Framework.Data.SQLite.IGCShapeLayer GetLayer()
        {
            return null;
        }

        public System.Drawing.Color GetColor()
        {
            return System.Drawing.Color.Empty;
        }

        public NLSmartString ToSmartString()
        {
            return NLSmartString.FromFixedText(string.Empty);
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    public partial class GlobalData
    {
        /// <summary>The point last picked in the point selection feature.</summary>
        public static IGCPoint LastSelectedPoint { get; set; }
    }
}
