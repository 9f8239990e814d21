namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Keys of the data that the feature set's workflows and their tasks hand each other
    /// through SetData/GetData.
    /// </summary>
    public static class WorkflowData
    {
        public const string Roadway_Template_Name = "Roadway_Template_Name";
        public const string Roadway_Template_Builder = "Roadway_Template_Builder";
        public const string Save_And_Not_Export = "Save_And_Not_Export";
        public const string KeyInRoadTemplateEditInfo = "KeyInRoadTemplateEditInfo";
        public const string HalElementTable = "HalElementTable";
        public const string ValElementTable = "ValElementTable";
        public const string Location = "Location";
        public const string FAR_POINT_IN_DIRECTION_MODEL = "FAR_POINT_IN_DIRECTION_MODEL";
        public const string POINT_SAVING_POINTS = "POINT_SAVING_POINTS";
        public const string WORKFLOW_CALLER_MAP = "WORKFLOW_CALLER_MAP";
        public const string LOADED_POINTS = "LOADED_POINTS";
    }
}
