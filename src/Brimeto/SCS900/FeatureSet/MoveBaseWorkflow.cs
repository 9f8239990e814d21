/*
 * Wraps MoveBaseTask in a workflow where the same task is both first and last, so all work happens
 * in that task's action. Accepting adds nothing, and cancelling is left to the base class.
 */
using Brimeto.SCS900.Workflow;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class MoveBaseWorkflow : FeaturePanelBasedWorkflow
    {
        public override Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_MoveGpsBase; }
        }

        public MoveBaseWorkflow(IWorkflowArgs args) : base(args)
        {
            MoveBaseTask moveBaseTask = new MoveBaseTask(Args);
            AddInitialTask(moveBaseTask); //first task
            SetFinalTask(moveBaseTask);   //final task
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Returns true without further work, because the task's action has already saved the
        /// move-base parameters.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            // no action 
            return true;
        }
    }
}
