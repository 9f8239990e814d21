// Stand-in for the host application: Brimeto.SCS900.Resources data keys, the names under which tasks hand data to each other.
namespace Brimeto.SCS900.Resources
{
    /// <summary>Keys of data kept in a workflow's arguments; each is its own name.</summary>
    public static class DataKeys
    {
        public const string PointManager = "DataKeys.PointManager";
        public const string SetTargetIdPort = "DataKeys.SetTargetIdPort";
    }

    /// <summary>Keys of the cross-section (template) workflow's arguments; each is its own name.</summary>
    public static class XSecWorkflowArgKeys
    {
        public const string PARAM_TEMPLATE_NAME = "XSecWorkflowArgKeys.PARAM_TEMPLATE_NAME";
    }

    /// <summary>Keys of the road data a road workflow keeps in its arguments; each is its own name.</summary>
    public static class EnumData
    {
        public const string DT_ROADWAY_ALIGNMENT = "EnumData.DT_ROADWAY_ALIGNMENT";
        public const string DT_ROADWAY_HAL_ELEMENT_TABLE = KeyInRoadDataKeys.DK_HAL_ELEMENTS;
        public const string DT_ROADWAY_KEYIN_RECIPE = KeyInRoadDataKeys.DK_KEYINROAD_BUILDER;
        public const string DT_ROADWAY_LOADED_FEATURE = "EnumData.DT_ROADWAY_LOADED_FEATURE";
        public const string DT_ROADWAY_VAL_ELEMENT_TABLE = KeyInRoadDataKeys.DK_VAL_ELEMENTS;
    }

    /// <summary>Numbered keys of data handed to the COGO workflows.</summary>
    public enum DataKeyType
    {
        DATA_KEY_COGO_POINT = 1,
    }

    /// <summary>Keys of the data the object selection workflows keep in their arguments; each is its own name.</summary>
    public static class CommonConstants
    {
        public const string constPreselectedFacilitys = nameof(constPreselectedFacilitys);
        public const string constSelectObjectWorkflowArgClassFilter = nameof(constSelectObjectWorkflowArgClassFilter);
        public const string constSelectObjectWorkflowArgsDefaultObject = nameof(constSelectObjectWorkflowArgsDefaultObject);
    }

    /// <summary>Keys of the data the inspection workflows keep in their arguments; each is its own name.</summary>
    public static class IAConst
    {
        public const string CreateObjBySelectUpt = nameof(CreateObjBySelectUpt);
        public const string DesignAlignmentOnlyCheckPoints = nameof(DesignAlignmentOnlyCheckPoints);
        public const string GroupIndicator = nameof(GroupIndicator);
        public const string ObjectType = nameof(ObjectType);
        public const string PointType = nameof(PointType);
        public const string WorkflowLayoutPattern = nameof(WorkflowLayoutPattern);
    }
}
