/*
 * Runs a single PointManagerAddTask as both the first and the last task of a panel workflow, with
 * the action button relabeled Save; cancel, accept and clean-up only defer to the base workflow.
 */
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointManagerAddWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Protected, so subclasses can reach the task that the constructor creates and registers.
        /// </summary>
        protected PointManagerAddTask m_Task;

        public PointManagerAddWorkflow(IWorkflowArgs args): base(args)
        {
            this.SetActionButtonText(Brimeto.SCS900.Resources.SCS900Strings.Btn_Save);
            this.m_Task = new PointManagerAddTask(base.Args);
            this.AddInitialTask(this.m_Task);
            this.SetFinalTask(this.m_Task);
        }

        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            get {
                return Brimeto.SCS900.Resources.SCS900Strings.Workflow_AddNewPoint;
            }
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }

        protected override void OnCleanUp()
        {
            base.OnCleanUp();
        }
    }
}
