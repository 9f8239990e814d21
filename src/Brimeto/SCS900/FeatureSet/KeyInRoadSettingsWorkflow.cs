/*
 * Runs a KeyInRoadSettingsTask, built from the same workflow args, as this single-task feature
 * workflow.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework.Workflow;

    public class KeyInRoadSettingsWorkflow : FeatureSingleTaskWorkflow
    {
        public KeyInRoadSettingsWorkflow(IWorkflowArgs args) :
            base(args, new KeyInRoadSettingsTask(args))
        {
        }
    }
}
