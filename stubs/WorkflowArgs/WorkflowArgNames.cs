// Stand-in for the host application: data keys shared by the measure and stakeout workflows.
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class WorkflowArgNames
    {
        /// <summary>The task logger the workflow writes to.</summary>
        public const string TS_LOGGER = "WorkflowArgNames.TS_LOGGER";

        /// <summary>Other name of <see cref="TS_LOGGER"/>.</summary>
        public const string TaskLogger = TS_LOGGER;

        public const string IsTilt = "WorkflowArgNames.IsTilt";
        public const string MeasMode = "WorkflowArgNames.MeasMode";

        /// <summary>The road selection path; the same key as the road stakeout settings use.</summary>
        public const string ROAD_SELECTION_TASK_PATH = StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH;

        public const string SELECTED_ROAD_OBJ_TYPE = "WorkflowArgNames.SELECTED_ROAD_OBJ_TYPE";
        public const string GCALIGNMENT = "WorkflowArgNames.GCALIGNMENT";
        public const string STAKEOUT_ROADWAY_FILE = "WorkflowArgNames.STAKEOUT_ROADWAY_FILE";
        // The road stake report's name, code and attributes: the road surface feature hands and reads them as "STAKEPTNAME", "FXLCODE"
        // and "FXLATTRIBUTE" (StakeoutRoadFeature2.cs:181-207), the other road features by these names (BaseStakeoutRoadFeature.cs:1559-1576).
        public const string STAKEOUT_POINT_NAME = "STAKEPTNAME";
        public const string STAKEOUT_POINT_CODE = "FXLCODE";
        public const string NEW_ROAD_STAKEOUT_POINT_NAME = "WorkflowArgNames.NEW_ROAD_STAKEOUT_POINT_NAME";
        public const string STAKEOUT_REPORT_MASK = "WorkflowArgNames.STAKEOUT_REPORT_MASK";
        public const string FXLCODE_KEY = "FXLATTRIBUTE";
        public const string WORKING_ATTRIBUTES = "WorkflowArgNames.WORKING_ATTRIBUTES";
        public const string TOPBAR_FIRST_LAYOUT = "WorkflowArgNames.TOPBAR_FIRST_LAYOUT";
        public const string TOPBAR_SECOND_LAYOUT = "WorkflowArgNames.TOPBAR_SECOND_LAYOUT";
    }
}
