/*
 * Defines a workflow whose only step is a SelectRoadFeatureOffsetTask built from the workflow's
 * Args. That one task is registered as both the initial and the final task, and the workflow name
 * comes from a resource string.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Part;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectRoadFeatureOffsetWorkflow : FeaturePanelBasedWorkflow
    {

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_SelectRoadFeatureOffset; }
        }

        public SelectRoadFeatureOffsetWorkflow(IWorkflowArgs args)
            :base (args)
        {
            SelectRoadFeatureOffsetTask selectOffsetTask = new SelectRoadFeatureOffsetTask(Args);

            base.AddInitialTask(selectOffsetTask);
            base.SetFinalTask(selectOffsetTask);
        }
        

    }
}
