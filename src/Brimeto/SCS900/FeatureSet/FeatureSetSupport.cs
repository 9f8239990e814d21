namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names of the application options that the feature set's tasks ask the host about.
    /// </summary>
    public static class FeatureSetSupport
    {
        /// <summary>The option of worldwide RTX positioning (a measured control point then needs a valid RTX datum shift).</summary>
        public const string Option_RtxWorldwidePositioning = "Option_RtxWorldwidePositioning";
    }
}
