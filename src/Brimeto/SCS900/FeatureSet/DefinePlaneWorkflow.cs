/*
 * Runs the define-plane feature as a workflow built from one DefinePlaneTask, and accepting it
 * returns success without calling the base accept handling.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class DefinePlaneWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Menu_DefinePlane; }
        }

        public DefinePlaneWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The same instance is both the initial and the final task, so the workflow ends when
            // this task completes.
            WorkflowPanelTask definePlaneTask = new DefinePlaneTask(this.Args);
            this.AddInitialTask(definePlaneTask);
            this.SetFinalTask(definePlaneTask);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            //Prevent Box accept event
            return true;
        }

    }
}
