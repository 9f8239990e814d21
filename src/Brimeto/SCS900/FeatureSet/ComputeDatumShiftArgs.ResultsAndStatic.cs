using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class ComputeDatumShiftArgs : BaseWorkflowArgs
    {
        /// <summary>
        /// Output key that the results task fills in, so it is only meaningful after that task has
        /// run.
        /// </summary>
        public const string RESULTS_GROUP = "ResultsGroup";     //@"Output; out ReportGroupItem; the deltas the results task computed";

        public const string FORCE_STATIC = "ForceStatic";       //@"Input; bool; measure the datum shift point in static mode";
    }
}
