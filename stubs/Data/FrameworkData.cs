// Stand-in for the host application: types of Brimeto.SCS900.Framework.Data.
namespace Brimeto.SCS900.Framework.Data
{
    public partial interface IGCPoint : IGCShapeObject, INLPointLocation, global::Brimeto.Notelib.INLFormattableSmartString
    {
        int LoadTimePoint { get; set; }

        string Name { get; set; }

        string Code { get; set; }

        bool IsControlPoint();

        bool IsStakeoutPoint();

        bool IsVisible();
    }

    public partial interface IGCPolyline : IGCShapeObject, global::Brimeto.Notelib.INLFormattableSmartString
    {
    }

    public partial interface IGCAlignment : global::Brimeto.Notelib.ICustomDoubleFormatter
    {
    }

    public partial interface IAlignmentFeature
    {
    }

    /// <summary>Kinds of the points of the job.</summary>
    public enum jobPointType
    {
        Pnzd,
        SurveyPoint,
    }

    public enum jobPointSubType
    {
        PointMeasurement,
        StakeoutLine,
        SUBTYPE_STAKEOUT_SURFACE_POINT,
        Line,
        Area,
        BreakLine,
        VolumeBoundary,
        OuterBoundary,
        Line_Survey,
        Breakline,
        sptSTAKEOUT,
        SUB_POINT,
        PC_PointControlRoving,
        jptStakeFeature,
        JOB_SUBTYPE_STAKE_SLOPE_OFFSET,
        TotalStation_Brimeto,
        SINGLE_POINT,
        CONTROL_POINT,
        PC,
        POT,
        CTL_PT,
        POT_PT,
        JOB_PT_SIDESLOPE,
        PointSubTypeUnused,
        PtSbfSS,
        jobPointSubType_RoadStakeout,
        jobPoint_Catch,
        TOPO_NEW,
        LinePointSubType,
        RawPointSubType,
        PointType_Road_CatchPoint,
        STAKEOUT_CATCHPOINT,
        LINE_TYPE_NEITHER,
        LINE_TYPE_INNER_BOUNDARY,
        LINE_TYPE_VOLUME_BOUNDARY,
        LINE_TYPE_OUTER_BOUNDARY,
        LINE_TYPE_BOTH,
        SurfacePoint,
        Boundary,
        EndLineSurface,
        EndLineDesign,
        JobSubTypeStationProgrammatically,
        jobPointSubTypeVertex,
        POINT_TYPE_RESTRICTED,
        POINT_TYPE_NORMAL,
        PHOTO_OVERVIEW,
        JobShotRover,
        JobShot,
        Control_Point,
        jstRoadPivot,
        JOB_PT_ROUTELINE,
        JOB_PT_ROAD_EDGE,
        JOB_PT_ROAD_ALG,
        JOB_PT_ROAD_CL,
        JOB_PT_ROAD_SHOULDER,
        CalcedUserByPointCode,
        jobPtSubType_LocationPoint,
        jobPtSubType_BreakLine,
        jobPtSubType_VolumeBoundary,
        jobPtSubType_OuterBoundary,
        jobPtSubType_ExtraLine,
        jobPtSubType_ExtraArea,
        jobPtSubType_CatchPoint,
        jobPtSubType_ReferenceLine,
        jobPtSubType_Slope,
        jobPtSubType_Loc2DEntry,
        jobPtSubType_Feature,
        jobPtSubType_Surface,
        jobPtSubType_LocateLine,
        jobPtSubType_Offset,
        jobPtSubType_Plane,
        jobPtSubType_Stockpile,
        jobPtSubType_Profile,
        jobPtSubType_Point_Slope_Origin,
        jobPtSubType_ControlPoint,
        jobPtSubType_LocationReference,
        jobPtSubType_ReferencePoint,
        jobPtSubType_ForeSight,
        jobPtSubType_TunnelScan,
        jobPtSubType_TunnelProfile,
        jobPtSubType_NTunnelFloor,
        jobPtSubType_NTunnelProfile,
        jobPtSubType_InspectedNode,
        jobPtSubType_InspectedPipe,
        DL_LINE = Line_Survey,
        DL_AREA = Area,
        DL_BREAK = Breakline,
        DL_VOLBOUND = VolumeBoundary,
        DL_BNDRY = OuterBoundary,
    }


    /// <summary>The side a slope runs to (each side under the names the code uses for it), or its fall.</summary>
    public enum SlopeDirectionType
    {
        SlopeDirectionRight,
        SlopeDirectionLeft,
        SLOPE_DIRECTION_RIGHT = SlopeDirectionRight,
        SLOPE_DIRECTION_LEFT = SlopeDirectionLeft,
        DOWNHILL,
        UPHILL,
        Left = SlopeDirectionLeft,
        Right = SlopeDirectionRight,
        daACC_SLOPETYPE_LEFT = SlopeDirectionLeft,
        daACC_SLOPETYPE_RIGHT = SlopeDirectionRight,
        SLOPE_ON_ONESIDE_DIRECTION = SlopeDirectionLeft,
        SLOPE_ON_TWOSIDE_DIRECTION = SlopeDirectionRight,
        Up,
        Down,
    }

    public partial interface ICheckFeature
    {
    }

    public partial class Report : System.IDisposable
    {
    }

    public partial interface ICheckLineFeature
    {
    }

    public partial class FXLAttribute
    {
        public enum AttributeType
        {
            Date,
            Double,
            File,
            Integer,
            List,
            Photo,
            STRING,
            String,
            Time,
        }
        public enum KeyinProperties
        {
            INCREMENT,
            Mandatory,
            Required,
        }
    }

    public partial interface IShapeAttributeMap
    {
        object this[global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute] { get; set; }
    }

    /// <summary>
    /// Attribute values of one job record, by attribute.
    /// </summary>
    public class ShapeAttributeMap : IShapeAttributeMap
    {
        private readonly System.Collections.Generic.Dictionary<global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute, object> values =
            new System.Collections.Generic.Dictionary<global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute, object>();

        public object this[global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute]
        {
            get
            {
                object value;
                return values.TryGetValue(attribute, out value) ? value : null;
            }
            set
            {
                values[attribute] = value;
            }
        }

        public void CopyTo(ShapeAttributeMap other)
        {
            foreach (var pair in values)
            {
                other.values[pair.Key] = pair.Value;
            }
        }
    }

    public partial class SingleNodeXSectionSlope : IXSectionSlope
    {
    }

    public partial class FxlCodeAttribute
    {
    }

    /// <summary>
    /// The kinds of horizontal alignment elements, numbered as the key-in road lists key them
    /// (an empty row is Empty, Unknown and Undefined alike).
    /// </summary>
    public enum HalElementType
    {
        POB = 0,
        Arc = 1,
        Line = 2,
        SpiralIn = 3,
        SpiralOut = 4,
        CombiningSpiral = 5,
        Spiral = 8,
        Empty = 255,
        Unknown = 255,
        Undefined = 255,
    }

    public partial class JOB_STATIONOFFSET
    {
    }

    public partial interface IGCCheckPoint
    {
    }

    public partial interface IGCDataGrid
    {
    }

    public partial class DataGridDoubleTextBoxCell
    {
    }

    public enum FileControlSelectType
    {
        NOTHING_VALID,
        FOLDER_SELECTED,
        FILE_SELECTED,
        Folder,
        File,
        Exe,
    }

    /// <summary>The kinds of vertical alignment elements, numbered as the key-in road lists key them.</summary>
    public enum ValElementType
    {
        None = -1,
        Invalid = -2,
        GradeBreak = 0,
        Arc = 1,
        GradeBreakPoint = 2,
        SymParabolaWithLength = 3,
        SymParabolaWithRadius = 4,
        AsymParabola = 5,
        Empty = 255,
    }

    public partial interface IGCInspectionDesignCriterion
    {
    }

    public partial class JOB_UTILITY_LOCATOR_DATA
    {
    }

    public partial interface IGCDataGridColumnDrawer
    {
        void PaintCell(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, object cellData, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight);
    }

    public partial class PointAttributes
    {
    }

    public partial class GlobalData
    {
    }

    [System.Flags]
    public enum LoggerFlags : long
    {
        Normal = 0,
        PrintSection = 1L << 0,
        PrintTimeStamp = 1L << 1,
        HasSettings = 1L << 2,
        HasData = 1L << 3,
        LogToTaskFile = 1L << 4,
        DoAutoFile = 1L << 5,
        LF_STATISTICS = 1L << 6,
        LF_LOG = 1L << 7,
        InJobLogOnly = 1L << 8,
        LoggerFlagsLogWhenStarted = 1L << 9,
        Open = 1L << 10,
        Continue = 1L << 11,
        TaskReport = 1L << 12,
        SessionReport = 1L << 13,
        Verbose = 1L << 14,
        CreateSection = 1L << 15,
        ClearSection = 1L << 16,
        LogToSessionLogger = 1L << 17,
        None = 1L << 18,
        NEW_GROUP = 1L << 19,
        IncludeVisibleOnReports = 1L << 20,
        RequiresHiVisibility = 1L << 21,
        LogTimestamp = 1L << 22,
        LogOnStartSection = 1L << 23,
        WorkflowLog = 1L << 24,
        GreyOut = 1L << 25,
        TimeStamp = 1L << 26,
        Task = 1L << 27,
        LogTitle = 1L << 28,
        LogTime = 1L << 29,
        DetailGuidance = 1L << 30,
        IncludeEasting = 1L << 31,
        IncludeLocal = 1L << 32,
        LogAttributes = 1L << 33,
        ConfigReport = 1L << 34,
        Disp_performance_data = 1L << 35,
        FieldLog = 1L << 36,
        AppendTimeStamp = 1L << 37,
        DisplayTaskDetails = 1L << 38,
        Monitor = 1L << 39,
        Save = 1L << 40,
        Default = 1L << 41,
        Global = 1L << 42,
        Result = 1L << 43,
        SingleLine = 1L << 44,
    }

    public partial interface IGCShapeObjectDocument
    {
    }

    public partial interface IGCShapeObject
    {

        object this[global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute] { get; }

        IShapeAttributeMap this[params global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute[] attributes] { get; }

        IGCShapeObjectDocument OwnerDocument { get; }

        global::Brimeto.SCS900.Framework.Data.SQLite.IGCShapeLayer GetLayer();

        System.Drawing.Color GetColor();
    }

    public enum ShapeOffsetType
    {
        Horizontal,
        RoadSurface,
        RoadSubgrade,
        ShapeOffsetType_Vertical,
        ShapeOffsetType_Plan,
        HorizontalOffset,
        SlopedOffset,
        OFFSET_VERTICAL,
        OFFSET_PERPENDICULAR,
        EXTERNAL,
        INTERNAL,
        above,
        below,
        OFFSETS_BY_HORIZONTAL,
        OFFSETS_BY_SLOPE,
    }

    public enum SurfaceOffsetType
    {
        Vertical,
        Perpendicular,
        horizontal,
    }

    public enum SupportedUtilityNodeType
    {
        BendFitting,
        Headwall,
        JunctionBox,
        ManHole,
        CenteredManHole,
        Generic,
        Valve,
    }

    public enum jobInspectionMeasureType
    {
        BELL,
        INVLOC,
        PIPE,
        jobInspectionMeasureTypeDisplacement,
        jobInspectionMeasureTypeDeflectionAngle,
        jobInspectionMeasureTypeDepth,
        ofstm,
        slope,
    }

    public partial class TdsProjectionError
    {
    }

    public partial interface IGCUtilityNodePoint : IGCPoint, IGCUtilityObject
    {
    }

    public partial interface IGCTaskSection
    {
    }

    public partial class FXLStringAttribute : FXLAttribute
    {
    }

    public partial class OfficeTempControlPoint
    {
    }

    public partial class FxlFile
    {
    }

    public enum FXLFILE_FEATURE
    {
        BRIMETO_FEATURE,
        FXLFT_POINT,
        FXLFT_LINESTRING,
    }

    public partial interface IProjectionEngine
    {
    }

    public partial interface IGCUtilityObject
    {
    }

    public partial class ReportGroupItem
    {
    }

    public partial class FxlCode
    {
    }

    public partial interface INLPointLocation
    {
        global::Brimeto.Notelib.NLLocation Location { get; set; }

        double DistanceFrom(global::Brimeto.Notelib.NLLocation loc);
    }

    public enum jobPointRecType
    {
        BsShot,
        Point_Control,
        Scanned,
        Measured,
        PointWithLLH,
        CONTROL,
        CTL_PT,
        REGULAR_CONTROL_POINT,
        PLAIN_CONTROL_POINT,
        PointRecStakeout,
        PointRecTag,
        sbJSPointMeasuredManHole,
        jobPointRecType_Stakeout,
        jobPointRecType_CoordinateMeasurement,
        TOPO_PT_INFO,
        JobStationOcc,
        Primary_Positional_Data,
        PointLocation,
        jobPointRec_GradeCheck,
        jobPointRec_ThicknessCheck,
        jobPointRec_Measure,
        jobPointRec_Topo,
        jobPointRec_Stakeout,
        jobPointRec_Roadway,
        jobPointRec_ControlPt,
        jobPointRec_AutomatedMeasurements,
        jobPointRec_StakeoutDesign,
        jobPointRec_CustomCoordinates,
        jobPointRec_CheckDistance,
    }

    public enum PointTypeFilter
    {
        CONTROL,
        DESIGN,
        MEASURED,
        eControlPointType,
        eDesignPointType,
        eMeasuredPointType,
        eParameterPointType,
        ControlPoints,
        DesignPoints,
        MeasurePoints,
        StakePoints,
    }

    public partial interface IGCSegment
    {
    }

    public partial class SCS900Polyline
    {
    }

    public partial interface IGCUtilityLinePolyline : IGCShapeObject, IGCUtilityObject
    {
    }

    public partial class SyncDataPoint
    {
    }

    public partial interface IKeyInRoadTemplateEditor
    {
    }


    public partial interface IStakeoutPointOrLineStartFeature
    {
        IGCShapeObject StakingObject { get; }

        double StakePointElevation { get; }
    }

    public partial class JOB_POINT_RECORD_TYPE
    {
    }

    public enum SlopeType
    {
        Cut,
        Fill,
    }

    public enum jobDataGroup
    {
        OFFICE_TEMP_GROUP,
        Static,
        Pavement,
        Scanned,
        Attributed,
        FeatureLine,
        jobDataGroupStkPnt,
        jobDataGroupNone,
        jobDataGroupDesignPnt,
        jobDataGroup_MeasuredPoint,
        jobDataGroup_StakeoutPoint,
        dtCatch,
        CALCULATED,
        DesignPointLineDG,
        STAKEOUT_ROAD_CATCH,
        SCS900_STAKEOUT_DATATAG,
        LANDXML_FEATURELINE_NEITHER,
        LANDXML_SURVEY,
        LANDXML_BREAKLINE,
        LANDXML_BOUNDARY,
        design_subgroup,
        catchpoint_subgroup,
        Surveyed_Boundary_Control,
        SurfaceArea,
        SurfaceLine,
        Line,
        PIPE,
        UTYLINE,
        UTYPOINT,
        CalculatedData,
        SURPATH,
        FXPAREC,
        FXLREC,
    }

    public partial interface IGCUtilityRunPolyline : IGCShapeObject
    {
    }

    public partial interface IDesignSurface
    {
    }

    public partial interface IPointItem
    {
    }

    public partial interface IGCMainForm : global::Brimeto.SCS900.UI.IGCForm
    {
    }


    public enum jobPrecisionType
    {
        Unknown,
        jobPrecisionType_RTKFixed,
        jobPrecisionType_RTKFloat,
        PrecisionBasic,
        RawPrecisionInterim,
        jobPrecisionType_BestFit,
        jobPrecisionType_ControlHorzPrecision,
        jobPrecisionType_ControlPrecision,
        jobPrecisionType_Default,
        jobPrecisionType_ExactSEM,
        jobPrecisionType_ExactSlope,
        jobPrecisionType_FineSlant,
        jobPrecisionType_FineVertical,
        jobPrecisionType_HAngle,
        jobPrecisionType_HVLean,
        jobPrecisionType_HVLeanAngle,
        jobPrecisionType_High,
        jobPrecisionType_HorzPrecision,
        jobPrecisionType_MaxRange,
        jobPrecisionType_Normal,
        jobPrecisionType_RTCM_V,
        jobPrecisionType_RTKSingle,
        jobPrecisionType_RTKSuggestion,
        jobPrecisionType_Radial,
        jobPrecisionType_Reflectorless,
        jobPrecisionType_Reflectorless100m,
        jobPrecisionType_Rough,
        jobPrecisionType_Sector,
        jobPrecisionType_SlantPrecision,
        jobPrecisionType_Vaihinger,
        jobPrecisionType_VertPrecision,
    }
}
