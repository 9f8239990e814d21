/*
 * Wraps CameraSettingsTask in a single-task workflow that passes the task the same args and takes
 * the task's name as the workflow's name.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class CameraSettingsWorkflow : FeatureSingleTaskWorkflow
    {
        public override Brimeto.Notelib.NLSmartString WorkflowName => SCS900Strings.Task_CameraSettings;

        public CameraSettingsWorkflow(IWorkflowArgs args)
            : base(args, new CameraSettingsTask(args))
        {
        }
    }
}
