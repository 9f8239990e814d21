/*
 * Sets up a feature-panel workflow, named by a resource string, whose constructor builds one
 * custom tie offset selection task from the workflow arguments.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectCustomTieOffsetWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SelectRoadFeatureOffset;
            }
        }

        public SelectCustomTieOffsetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SelectCustomTieOffsetTask offsetTask = new SelectCustomTieOffsetTask(this.Args);

            // The same task instance is registered as both the initial and the final task.
            base.AddInitialTask(offsetTask);
            base.SetFinalTask(offsetTask);
        }
    }
}
