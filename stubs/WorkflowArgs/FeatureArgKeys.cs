// Stand-in for the host application: argument keys and choice values that the features pass to workflows.
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>The kind of object last saved (SaveObjectWorkflowArgs.LastObjectType).</summary>
    public enum LASTOBJECTTYPE
    {
        POINT,
        NEWLINE,
        EXISTINGLINE,
    }

    /// <summary>Which elevation a line is staked at (StakeoutSettingArgs.StakeLineElevation).</summary>
    public enum StakeLineElevationType
    {
        DESIGN,
        LINE,
        DESIGN_MINUS_PAVEMENT,
    }

    /// <summary>How a road's object is found (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption).</summary>
    public enum DiscoverStakeoutOptions
    {
        BestMatch,
        ByStation,
    }

    /// <summary>Keys of the surface elevation arguments.</summary>
    public static class ID_STRINGS
    {
        public const string SelectedPoint = "ID_STRINGS.SelectedPoint";
        public const string IncludeElevation = "ID_STRINGS.IncludeElevation";
        public const string SurfaceLowest = "ID_STRINGS.SurfaceLowest";
        public const string Elevation = "ID_STRINGS.Elevation";
        public const string DidCopy = "ID_STRINGS.DidCopy";
    }

    /// <summary>Keys of the road stake out arguments.</summary>
    public static class WorkflowParameterNames
    {
        public const string TOPBAR1 = "TopbarSetting1";
        public const string TOPBAR2 = "TopbarSetting2";
        public const string ROAD_FEATURE_MODEL = "WorkflowParameterNames.ROAD_FEATURE_MODEL";
        public const string SHOW_ROAD_SELECTION_PAGE_FROM = StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskPath;
    }

    /// <summary>Keys of the measure method arguments.</summary>
    public static class ARG_KEY
    {
        public const string MEASUREMODE = "ARG_KEY.MEASUREMODE";
        public const string DBOBJECTLOG = "ARG_KEY.DBOBJECTLOG";
    }
}

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>How catch points are staked (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod).</summary>
    public enum StakeCPMethodOption
    {
        AnyStation,
        InputStation,
    }

    /// <summary>Keys of the report data that the setup workflows give back.</summary>
    public static class GetDataKeys
    {
        public const string ControlPointList = "GetDataKeys.ControlPointList";
        public const string SetupReportGroup = "GetDataKeys.SetupReportGroup";
    }
}

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>What kind of object SaveObjectWorkflowArgs.LastObjectType records.</summary>
    public enum SaveWorkflowObjectType
    {
        Point,
        Line,
    }

    /// <summary>What kind of point SaveObjectWorkflowArgs.LastPointType records.</summary>
    public enum SaveWorkflowPointType
    {
        FeaturePoint,
        StockpilePointPosition,
    }

    /// <summary>How the station advances after a stake (StakeoutSettingArgs.StationAdvanceMethod).</summary>
    public enum StakeoutStationAdvanceMethodType
    {
        StakeoutStationAdvanceMethodType_NoAdvance,
        StakeoutStationAdvanceMethodType_Forward,
        StakeoutStationAdvanceMethodType_Backward,
    }

    /// <summary>How a road object is found (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption).</summary>
    public enum RoadDiscoverOption
    {
        BEST_MATCH,
        ON_STATION,
    }
}

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>Where the stake goes (StakeoutSettingArgs.StakePlacement).</summary>
    public enum StakePlacementOption
    {
        StakeToCenter,
        StakeToSide,
    }

    /// <summary>Which way stations run on screen (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation).</summary>
    public enum RoadStationOrientationType
    {
        RoadStationOrientationType_LeftToRight,
        RoadStationOrientationType_RightToLeft,
    }

    /// <summary>Where a checked line's elevation comes from (CheckSettingArgs.CheckLineElevation, the code's numbers).</summary>
    public enum CheckLineElevationDefType
    {
        FromDesignSurface = 1,
        FromLine = 0,
    }
}
