/*
 * A panel workflow whose single UtilityLocatorTestTask serves as both its first and final task.
 * Cancel defers to the base class, while accept returns true without doing further work.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    public class UtilityLocatorTestWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Workflow_UtilityLocatorTest;
            }
        }

        public UtilityLocatorTestWorkflow(IWorkflowArgs args) : base(args)
        {
            // Args is read from the base class, which base(args) has already filled.
            UtilityLocatorTestTask utilitylocatorTask = new UtilityLocatorTestTask(Args);
            AddInitialTask(utilitylocatorTask);
            SetFinalTask(utilitylocatorTask);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // Accepting always succeeds, since the task collects no data to commit.
            return true;
        }
    }
}
