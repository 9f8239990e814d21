namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Keys of the data that the deflection from line tasks keep and hand on
    /// through SetData/GetData.
    /// </summary>
    public static class ModelKeys
    {
        public const string RoadSelectionModel = "RoadSelectionModel";
        public const string ReducedOnlyProperties = "ReducedOnlyProperties";
        public const string MapDataStore = "MapDataStore";
    }

    /// <summary>
    /// Key of the deflection model that the deflection from line step keeps between its pages; the
    /// deflection page reads the same model under <see cref="ModelKeys.RoadSelectionModel"/>.
    /// </summary>
    public static class StrKey
    {
        public const string CachedStakeinPoint = ModelKeys.RoadSelectionModel;
    }
}
