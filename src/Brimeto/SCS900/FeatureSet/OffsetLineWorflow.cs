/*
 * Defines an offset line settings workflow built from a single panel task.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class OffsetLineWorflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Workflow_OffsetLineSettings;
            }
        }

        public OffsetLineWorflow(IWorkflowArgs args) : base(args)
        {
            // One task instance is both initial and final, so completing it ends the workflow.
            OffsetLinePanelTask mainTask = new OffsetLinePanelTask(base.Args);
            base.AddInitialTask(mainTask);
            base.SetFinalTask(mainTask);
        }

    }
}
