/*
 * Sets up a workflow whose single PointManagerSettingsTask is both its first and final task, with
 * a Save action button. Every override defers to the base class except OnInit, which reports
 * success without doing any setup.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointManagerSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName => SCS900Strings.Workflow_PointManagerSettings;

        public PointManagerSettingsWorkflow(IWorkflowArgs args) : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Save);
            var task = new PointManagerSettingsTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }

        protected override bool OnInit() => true;

        protected override bool OnWorkflowCancel() => base.OnWorkflowCancel();

        protected override bool OnWorkflowAccept() => base.OnWorkflowAccept();

        protected override void OnCleanUp() => base.OnCleanUp();
    }
}
