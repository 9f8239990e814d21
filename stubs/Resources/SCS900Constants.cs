// Stand-in for the host application: Brimeto.SCS900.Resources.SCS900Constants, argument keys and platform names.
namespace Brimeto.SCS900.Resources
{
    /// <summary>Names the host uses as workflow argument keys, map object names and platform names; each is its own name.</summary>
    public static class SCS900Constants
    {
        public const string MAP_POINTS_DISPLAY_MODE = nameof(MAP_POINTS_DISPLAY_MODE);
        public const string SETUP_UI_DEST_POINT = nameof(SETUP_UI_DEST_POINT);
        // The shot and repeated shots a measure task keeps in its args: the same keys as DataID.RECORDSHOT_TSSHOTDATA and DataID.RECORDSHOT_TSREPSHOTDATALIST.
        public const string SETUP_UI_REPS_SHOT_DATA = "DataID." + nameof(Brimeto.SCS900.Data.JobData.DataID.RECORDSHOT_TSREPSHOTDATALIST);
        public const string SETUP_UI_SHOT_DATA = "DataID." + nameof(Brimeto.SCS900.Data.JobData.DataID.RECORDSHOT_TSSHOTDATA);
        public const string WORKING_ROAD_ALIGNMENT = nameof(WORKING_ROAD_ALIGNMENT);
        public const string ProMarkX_Platform = nameof(ProMarkX_Platform);
        public const string Promark200_Platform = nameof(Promark200_Platform);

        /// <summary>Argument keys of the point selection workflows.</summary>
        public static class ARGUMENT_NAMES
        {
            public const string POINT = "ARGUMENT_NAMES.POINT";
            public const string CURRENT_CPT_CAPACITY = "ARGUMENT_NAMES.CURRENT_CPT_CAPACITY";
            public const string STAKED_POINT_BY_USER = "ARGUMENT_NAMES.STAKED_POINT_BY_USER";
            public const string SELECTED_POINT_NAME = "ARGUMENT_NAMES.SELECTED_POINT_NAME";
        }

        /// <summary>Argument keys of data handed between workflows.</summary>
        public static class WorkflowDataKeys
        {
            public const string WORKFLOW_DATA_KEY_ALIGNMENT = nameof(WORKFLOW_DATA_KEY_ALIGNMENT);
            public const string WORKFLOW_DATA_KEY_POINT_LIST = nameof(WORKFLOW_DATA_KEY_POINT_LIST);
            public const string WORKFLOW_DATA_KEY_SHAPE_OBJECT = nameof(WORKFLOW_DATA_KEY_SHAPE_OBJECT);
        }

        /// <summary>Names of the 20-pixel menu icons.</summary>
        public static class SCS900Images20
        {
            public const string ChangeSlopes = "SCS900Images20.ChangeSlopes";
        }
    }
}
