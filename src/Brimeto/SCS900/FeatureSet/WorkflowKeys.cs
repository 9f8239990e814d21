namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Keys of the data that the point creation tasks hand the stake out point workflow
    /// through SetData/GetData.
    /// </summary>
    public static class WorkflowKeys
    {
        public const string PointArray = "PointArray";
        public const string ShowStakeoutScreenAfterCreation = "ShowStakeoutScreenAfterCreation";
        public const string ShowSurfaceOption = "ShowSurfaceOption";
        public const string AlignmentMap = "AlignmentMap";
        public const string ElevationShown = "ElevationShown";
        public const string ElevationList = "ElevationList";
    }
}
