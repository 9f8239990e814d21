// Stand-in for the host application: the StakeoutRoadSettingWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class StakeoutRoadSettingWorkflowArgs : BaseWorkflowArgs
    {
        public const string CrossSection = "StakeoutRoadSettingWorkflowArgs.CrossSection";
        public const string CrossSectionTemplate = "StakeoutRoadSettingWorkflowArgs.CrossSectionTemplate";
        public const string DiscoverObjectName = "StakeoutRoadSettingWorkflowArgs.DiscoverObjectName";
        public const string ROAD_SELECTION_TASK_PATH = "StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH";
        public const string RoadDiscoverStakeoutRoadModel = "StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel";
        public const string RoadDiscoverXSection = "StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection";
        public const string RoadObjType = "StakeoutRoadSettingWorkflowArgs.RoadObjType";
        public const string RoadPathOption = "StakeoutRoadSettingWorkflowArgs.RoadPathOption";
        public const string RoadReferenceData = "StakeoutRoadSettingWorkflowArgs.RoadReferenceData";
        /// <summary>
        /// The road catch point model: one key under three names. The tie slope selection hands its model back
        /// under this name (SelectRoadTieSlopeTask.cs:456, 496) and the catch point feature reads it after that
        /// selection as StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL (StakeoutRoadCatchPointFeature.cs:180-184);
        /// the station and offset task keeps any catch point model under StakeoutRoadCatchPointsModel and checks
        /// its type (SelectRoadStationAndOffsetTask.cs:792-795, 886-887).
        /// </summary>
        public const string RoadStakeCatchPoints = StakeoutRoadCatchPointsModel;
        public const string RoadStakeFeature = "StakeoutRoadSettingWorkflowArgs.RoadStakeFeature";
        public const string RoadStakeObjType = "StakeoutRoadSettingWorkflowArgs.RoadStakeObjType";
        public const string RoadWorkingXSection = "StakeoutRoadSettingWorkflowArgs.RoadWorkingXSection";
        public const string SakeoutRoadAlignmentData = "StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData";
        public const string SelectedRoadAlignmentData = "StakeoutRoadSettingWorkflowArgs.SelectedRoadAlignmentData";
        public const string SelectionTaskPath = "StakeoutRoadSettingWorkflowArgs.SelectionTaskPath";
        public const string StakeRoadObjSetting = "StakeoutRoadSettingWorkflowArgs.StakeRoadObjSetting";
        public const string StakeoutRoadActiveXSectionData = "StakeoutRoadSettingWorkflowArgs.StakeoutRoadActiveXSectionData";
        public const string StakeoutRoadCatchPointsModel = "StakeoutRoadSettingWorkflowArgs.StakeoutRoadCatchPointsModel";
        public const string StakeoutRoadElevationData = "StakeoutRoadSettingWorkflowArgs.StakeoutRoadElevationData";
        public const string WorkingAlignment = "StakeoutRoadSettingWorkflowArgs.WorkingAlignment";

        public static readonly BoolParam RoadDefaultPointInput = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadDefaultPointInput", null, false);
        public static readonly BoolParam RoadDefinedCustomTie = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie", null, false);
        public static readonly IntParam RoadDiscoverObjOption = new IntParam("StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption", null, 0);
        public static readonly DoubleParam RoadFeatureGuideLineOffset = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset", null, 0.0);
        public static readonly BoolParam RoadFeatureOffsetMissing = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing", null, false);
        public static readonly BoolParam RoadIsFixedInterval = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval", null, false);
        public static readonly BoolParam RoadIsMeasurementOffsetOptionEnabled = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled", null, false);
        public static readonly StringParam RoadLastAlignmentName = new StringParam("StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName", null, NLSmartString.Empty);
        public static readonly DoubleParam RoadMeasuredOffset = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset", null, 0.0);
        public static readonly IntParam RoadOffsetDirection = new IntParam("StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection", null, 0);
        public static readonly IntParam RoadOffsetType = new IntParam("StakeoutRoadSettingWorkflowArgs.RoadOffsetType", null, 0);
        public static readonly BoolParam RoadOuterSegmentAsTie = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie", null, false);
        public static readonly BoolParam RoadResetFindOption = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadResetFindOption", null, false);
        public static readonly DoubleParam RoadSegmentVOffset = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset", null, 0.0);
        public static readonly IntParam RoadSegmentVOffsetType = new IntParam("StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffsetType", null, 0);
        public static readonly IntParam RoadSelectedElevOption = new IntParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption", null, 0);
        public static readonly DoubleParam RoadSelectedElevation = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation", null, 0.0);
        public static readonly BoolParam RoadSelectedElevationEntered = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered", null, false);
        public static readonly DoubleParam RoadSelectedOffset = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset", null, 0.0);
        public static readonly DoubleParam RoadSelectedSlope = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedSlope", null, 0.0);
        /// <summary>The selected station; CreateNewSelectedStationParam replaces it with one formatted along the selected road.</summary>
        public static DoubleParam RoadSelectedStation { get; private set; } = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedStation", null, 0.0);
        public static readonly DoubleParam RoadSelectedVOffset = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset", null, 0.0);
        public static readonly BoolParam RoadSelectionFromHome = new BoolParam("StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome", null, false);
        public static readonly IntParam RoadStationOrientation = new IntParam("StakeoutRoadSettingWorkflowArgs.RoadStationOrientation", null, 0);
        public static readonly DoubleParam RoadSubgrade = new DoubleParam("StakeoutRoadSettingWorkflowArgs.RoadSubgrade", null, 0.0);

        public const string RoadIGCAlignment = "StakeoutRoadSettingWorkflowArgs.RoadIGCAlignment";

        /// <summary>Reads distances (offsets, subgrade depths) typed in the job's units.</summary>
        public static readonly IDoubleFormatter m_dFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);

        private IGCXSection currentXSection;

        /// <summary>Replaces RoadSelectedStation (keeping its value) by one that formats stations along the road
        /// whose station equations <paramref name="stationFormatter"/> knows.</summary>
        public void CreateNewSelectedStationParam(ICustomDoubleFormatter stationFormatter)
        {
            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(
                DoubleFormatTypes.Station, stationFormatter, (StationFormats)OpenWOWorkflowArgs.StationFormat.IntValue);
            RoadSelectedStation = new DoubleParam(
                RoadSelectedStation.Name, RoadSelectedStation.ArgSettings, RoadSelectedStation.DoubleValue, formatter);
        }

        /// <summary>The cross section being worked on, or null.</summary>
        public IGCXSection GetCurrentXSection()
        {
            return currentXSection;
        }

        public void SetCurrentXSection(IGCXSection xSection)
        {
            currentXSection = xSection;
        }
        /// <summary>Data keys of the road selection settings.</summary>
        public static class StakeoutRoadSetting
        {
            public const string SelectedTaskDataModel = "StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskDataModel";
            public const string SelectedTaskPath = "StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskPath";
        }
        /// <summary>Data keys, indexed by StakeRoadKeyNames.</summary>
        public static readonly string[] kcf =
        {
            "StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH",
            "StakeoutRoadSettingWorkflowArgs.ROAD_XSECTION",
            "StakeoutRoadSettingWorkflowArgs.STAKE_ROAD_OBJ_TYPE",
        };

        public enum RoadSelectionTaskPath
        {
            CustomTie,
            DefaultRoadHalValCatchPointPath,
            DefaultRoadSurfacePath,
            Defined,
            Discovery,
            FeatureModePage,
            FeatureOffsetPage,
            FullSelectionPath,
            Intersection,
            KGPMPath,
            KeyInSlope,
            RoadSelectionTaskPath_Default,
            RoadSelectionTaskPath_SelectFeature,
            RoadSelectionTaskPath_SelectLocation,
            RoadSelectionTaskPath_SelectStation,
            RoadSelectionTaskPath_StaySameStation,
            STATION_SELECT,
            SelectCustomTieOffset,
            SelectLocationAndOffsetTask,
            SelectionFromFirstPath,
            TwoStep,
            UI,
            WorkflowPageBack,
            WorkflowPageFront,
            XSectionPage,
            XSectionPath,
            SelectXSectionTask_ClosestXSection,
            SelectXSectionTask_CurrentXTrack,
            SelectXSectionTask_InputMode,
            SelectXSectionTask_NearestXSection,
            StationOffsetFeatureSelection,
            STAKEOUT_FEATURE_GENERAL,
            DEFAULT,
            STAKEOUT_FEATURE_ONLY,
            STAKEOUT_STATION_ONLY,
            STAKEOUT_FEATURE_TIE_ONLY
        }

        public enum StakeRoadDiscoverOp
        {
            AutoDiscover,
            Custom,
            Manual,
            NONE,
            SAME_OBJECT_ON_END,
            CenterlineInterationOption,
            OVERRIDE,
            RoadFeatureSelection,
            StationOffsetFeatureSelection,
            RoadIgnoreDesignUseExistingFeature,
            OuterSegmentAsTieSlope,
            DefineCustomTieSlope
        }

        public enum StakeRoadFeatureMethod
        {
            AdjacentToFeature,
            CUSTOM,
            CUSTOMSEGMENT,
            DESIGN
        }

        public enum StakeRoadKeyNames
        {
            ROAD_SELECTION_TASK_PATH,
            ROAD_XSECTION,
            STAKE_ROAD_OBJ_TYPE
        }

        public enum StakeRoadObjType
        {
            Avoidance,
            CAD,
            CrossSlope,
            RoadCP,
            STAKE,
            StakeRoadObjType_RoadCatchpoint,
            StakeRoadObjType_RoadFeature,
            StakeRoadObjType_RoadLocation,
            StakeoutPoints,
            Staking,
            Surface,
            SURFACE,
            NONE,
            CATCH_POINTS,
            RoadFeature,
            TieSlope,
            ALIGN
        }
    }
}
