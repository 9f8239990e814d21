// Stand-in for the host application: data keys that the road and station workflows share with the features that start them.
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class Property
    {
        public static class ArgsData
        {
            // One model, one key: the road selection's road feature, catch point and surface models are read under these
            // names by StakeoutRoadFeature (StakeoutRoadFeature.cs:99-101, 328-344) and under the others by the features it
            // switches to (StakeoutRoadXSectionFeature.cs:130, StakeoutRoadCatchPointFeature.cs:157, StakeoutRoadFeature2.cs:91).
            public const string RoadAlignment = WorkflowParameterNames.ROAD_FEATURE_MODEL;
            public const string RoadCatchPointStakeoutOption = StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL;
            public const string RoadSelectFromBrowseOther = "Property.ArgsData.RoadSelectFromBrowseOther";
            public const string RoadSelectedAlignment = "Property.ArgsData.RoadSelectedAlignment";
            public const string RoadSelectionTaskPath = "Property.ArgsData.RoadSelectionTaskPath";
            public const string RoadStakeoutObj = "Property.ArgsData.RoadStakeoutObj";
            public const string RoadSurface = "STAKEOUTROADSURFACE";
        }
    }

    /// <summary>Keys of the road selection data the road tasks share: the same keys as the road workflow's arguments.</summary>
    public static class DataKey
    {
        public const string StakeoutTargetType_CHAR = StakeoutRoadSettingWorkflowArgs.RoadObjType;
        public const string RoadSurfaceCrossSection_CHAR = StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection;
        public const string RoadSelectionTaskPath_CHAR = StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH;
    }

    public static class WorkflowDataString
    {
        public const string kCrossSection = "WorkflowDataString.kCrossSection";
        public const string kIs2D = "WorkflowDataString.kIs2D";
        public const string kMeasureCenter = "WorkflowDataString.kMeasureCenter";
        public const string kPolyAlignment = "WorkflowDataString.kPolyAlignment";
        public const string kSelectedStationPoint = "WorkflowDataString.kSelectedStationPoint";
    }
}
