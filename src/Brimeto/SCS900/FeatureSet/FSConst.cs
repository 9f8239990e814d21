namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names of the data that the feature set's total station tasks keep in their args.
    /// </summary>
    public static class FSConst
    {
        /// <summary>The control point picked to check the station against (an IGCPoint).</summary>
        public const string START_PT_LOCATIONS = "FSConst.START_PT_LOCATIONS";
    }
}
