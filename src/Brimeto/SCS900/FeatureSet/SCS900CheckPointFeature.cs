namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Settings of the check point feature (CheckSettingArgs.CheckLineElevationMethod values, numbered as the code reads
    /// them; 0, the line's own elevation, is AdjustToUserElevPref's default).
    /// </summary>
    public static class SCS900CheckPointFeature
    {
        public enum CheckLineElevation
        {
            DESIGN = 1,
            USER_ENTERED = 3,
            OTHER_RUN = 2,
            NO_ELEVATION = 4,
        }
    }
}
