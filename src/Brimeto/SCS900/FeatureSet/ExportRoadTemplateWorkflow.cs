namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework.Workflow;

    /// <summary>
    /// Represents a workflow for exporting Road Template.
    /// </summary>
    public class ExportRoadTemplateWorkflow : FeatureSingleTaskWorkflow
    {
        /// <summary>
        /// Instantiates a new instance of ExportRoadTemplateWorkflow.
        /// </summary>
        /// <param name="args">The argument.</param>
        public ExportRoadTemplateWorkflow(IWorkflowArgs args) : base(args, new ExportRoadTemplateTask(args))
        {
        }
    }
}
