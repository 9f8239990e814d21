namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names of the data that the feature set's workflows share with their tasks.
    /// </summary>
    public static class WorkflowArgKey
    {
        /// <summary>Whether the instrument was turned to the control point during the check (bool).</summary>
        public const string CTRL_WAS_ALREADY_ORIENTED = "WorkflowArgKey.CTRL_WAS_ALREADY_ORIENTED";
    }
}
