/*
 * Builds a panel-based workflow around a single Show3DViewSettingsTask that serves as both its
 * initial and final task. Accepting returns true and adds nothing beyond what the task stores
 * while validating. Cancelling defers to the base behaviour.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;

    public class Show3DViewSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_3DViewDisplaySettings; }
        }

        public Show3DViewSettingsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The task is built from this.Args, which are the args held by the base workflow.
            Show3DViewSettingsTask task = new Show3DViewSettingsTask(this.Args);
            base.AddInitialTask(task);
            base.SetFinalTask(task);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
