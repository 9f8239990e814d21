namespace Brimeto.SCS900.FeatureSet
{
    public partial class SiteCalibratioWorkflow
    {
        /// <summary>The argument that says whether the calibration opens on its initial settings (false skips them).</summary>
        public static class ShowInitialSettings
        {
            public const string Arg = "SiteCalibratioWorkflow.ShowInitialSettings";
        }
    }
}
