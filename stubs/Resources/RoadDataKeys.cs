// Stand-in for the host application: the keys under which the key-in road tasks hand each other the
// builder, the road context and the element tables.
namespace Brimeto.SCS900.Resources
{
    /// <summary>
    /// The key-in road data slots. The road creation, horizontal and vertical alignment tasks of
    /// one workflow name them with different key classes (EnumData, SCS900ArgumentType, Key and
    /// these); each names the same slot, so that what one task stores the next one finds.
    /// </summary>
    public static class KeyInRoadDataKeys
    {
        public const string DK_KEYINROAD_BUILDER = "KeyInRoad.Builder";
        public const string DK_ROAD_CONTEXT = "KeyInRoad.RoadContext";
        public const string DK_HAL_ELEMENTS = "KeyInRoad.HalElements";
        public const string DK_VAL_ELEMENTS = "KeyInRoad.ValElements";
    }

    /// <summary>Keys of the key-in road workflow's data (the same slots as <see cref="KeyInRoadDataKeys"/>).</summary>
    public static class Key
    {
        public const string KeyInRoadBuilder = KeyInRoadDataKeys.DK_KEYINROAD_BUILDER;
        public const string RoadContext = KeyInRoadDataKeys.DK_ROAD_CONTEXT;
    }

    /// <summary>Keys of the data a feature hands its map workflows.</summary>
    public static class FeatureDataNameConsts
    {
        public const string KEYIN_ROADWAY_BULIDER = KeyInRoadDataKeys.DK_KEYINROAD_BUILDER;
    }
}
