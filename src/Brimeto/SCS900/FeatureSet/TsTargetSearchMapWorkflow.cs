/*
 * Wraps one TargetSearchMapTask in a feature-panel workflow titled with the target-search task
 * name, with Start as the action button.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class TsTargetSearchMapWorkflow : FeaturePanelBasedWorkflow
    {
        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_SearchForTsTarget; }
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }
        public TsTargetSearchMapWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Start);

            TargetSearchMapTask task = new TargetSearchMapTask(Args);

            // The same task is both first and last, so the workflow has a single step.
            AddInitialTask(task);
            SetFinalTask(task);

        }
    }
}
