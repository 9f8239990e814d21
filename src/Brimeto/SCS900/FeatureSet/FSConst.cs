namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names of the data that the feature set's total station tasks keep in their args.
    /// </summary>
    public static class FSConst
    {
        /// <summary>The control point picked to check the station against (an IGCPoint), as the point step stores it.</summary>
        public const string START_PT_LOCATIONS = Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.SelectedPt;
    }
}
