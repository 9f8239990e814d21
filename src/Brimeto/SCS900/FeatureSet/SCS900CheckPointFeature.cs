namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Settings of the check point feature (CheckSettingArgs.CheckLineElevationMethod values).
    /// </summary>
    public static class SCS900CheckPointFeature
    {
        public enum CheckLineElevation
        {
            DESIGN,
            USER_ENTERED,
            OTHER_RUN,
            NO_ELEVATION,
        }
    }
}
