namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.Notelib;
    using Brimeto.Notelib.DataElements;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.FeatureSet.Workflows;
    using Brimeto.SCS900.Map;
    using Brimeto.SCS900.Resources.Strings;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Map.Stakeout;

    /// <summary>
    /// Defines the workflow to test the map.
    /// </summary>
    public class TestMapWorkflow : FeatureSingleTaskWorkflow
    {
        /// <summary>
        /// Initializes new instance of TestMapWorkflow.
        /// </summary>
        /// <param name="args">The argument.</param>
        public TestMapWorkflow(IWorkflowArgs args)
            : base(args, new SelectRoadStationAndOffsetTask(args))
        {
        }
    }
}
