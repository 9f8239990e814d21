namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Keys of the data that the offset point at station tasks keep and hand on
    /// through SetData/GetData.
    /// </summary>
    public static class ProDataType
    {
        public const string StationOffsetPoint = "StationOffsetPoint";
        public const string MobilePoints = "MobilePoints";
        public const string MapAlignmentModel = "MapAlignmentModel";
    }
}
