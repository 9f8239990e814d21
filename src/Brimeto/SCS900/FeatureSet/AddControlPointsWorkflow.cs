/*
 * Runs a single AddControlPointsTask as both the first and last step of a feature panel workflow
 * whose action button reads Save. When cancelling, if the task is open and reports changed data,
 * the user is asked about unsaved changes, and a Yes answer returns false without calling the base
 * cancel handling.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Units;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class AddControlPointsWorkflow : FeaturePanelBasedWorkflow
    {
        protected AddControlPointsTask m_Task;

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_AddControlPoint; }
        }

        public AddControlPointsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Save);
            // The one task instance is registered as both initial and final task, so the workflow
            // has just this single step.
            this.m_Task = new AddControlPointsTask(this.Args);
            AddInitialTask(m_Task);
            this.SetFinalTask(m_Task);
        }

        protected override bool OnWorkflowCancel()
        {
            // The short-circuit means HasDataChanged is only queried once the task is open, and
            // the prompt appears only when both hold.
            if (m_Task.IsOpened && m_Task.HasDataChanged() && 
                ShowMessageBox(SCS900Strings.Warning_ChangesNotSaved, MessageBoxType.YesNoNo) == MessageBoxResultType.Yes)
            {
                return false;
            }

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
