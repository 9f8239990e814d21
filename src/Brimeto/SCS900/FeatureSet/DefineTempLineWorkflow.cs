using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This workflow allows the user to create polylines on the Map and merge them afterwards
    /// to generate more sophisticated lines.
    /// </summary>
    public class DefineTempLineWorkflow : FeatureSingleTaskWorkflow
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DefineTempLineWorkflow" /> class.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public DefineTempLineWorkflow(IWorkflowArgs args) : base(args, new DefineTempLineTask(args)) { }
        #endregion
    }
}
