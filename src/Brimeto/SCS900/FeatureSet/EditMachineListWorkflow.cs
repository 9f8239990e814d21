/*
 * Runs a loop for editing the machine list. A MachineListTask starts the flow and hands off to an
 * EditChannelTask whenever its IsAddOrEdit condition holds. Control returns to the list after each
 * edit, and the workflow ends once IsFinishing holds. Cancelling asks the user to confirm first
 * when changes are flagged, either in the shared IS_MODIFIED data or in the task itself.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;
    using Brimeto.Notelib;
    using Brimeto.SCS900.UI;
    using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

    public class EditMachineListWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Kept as a field so OnWorkflowCancel can read the task's m_bIsModified flag alongside the
        /// shared data.
        /// </summary>
        protected MachineListTask m_Task;
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Workflow_EditMchineList;
            }
        }

        public EditMachineListWorkflow(IWorkflowArgs args)
            : base(args)
        {            
            m_Task = new MachineListTask(Args);                                   
            EditChannelTask et = new EditChannelTask(this.Args);
            AddInitialTask(m_Task);
            AddTaskLink(m_Task, m_Task.IsAddOrEdit, et);
            AddTaskLink(et, m_Task);
            SetFinalTask(m_Task, m_Task.IsFinishing);
            
        }

        protected override bool OnInit()
        {

            // Clears the shared machine data and the add/edit flag so a new run does not start
            // with values left from an earlier one.
            base.SetData(WorkflowArgs.MachineControlArgs.ALL_MACHINES, null);
            SetData(WorkflowArgs.MachineControlArgs.SELECTED_MACHINE, null);
            SetData(WorkflowArgs.MachineControlArgs.IS_MODIFIED, null);
            SetBoolParamValue(WorkflowArgs.MachineControlArgs.IsAddOrEdit, false);

            return true;
        }

        protected override bool OnWorkflowCancel()
        {
            bool? bIsModified = (bool?)GetData(WorkflowArgs.MachineControlArgs.IS_MODIFIED);
            // A null IS_MODIFIED, which is what OnInit leaves, counts as unmodified.
            bool isModified = bIsModified == null ? false : (bool)GetData(WorkflowArgs.MachineControlArgs.IS_MODIFIED);

            if (isModified || m_Task.m_bIsModified)
            {
                // Only an explicit YES discards the changes; any other answer returns false and
                // keeps the workflow open.
                if (ShowMessageBox(SCS900Strings.Warning_IfDiscardChanges, MessageBoxType.mbYesNo) != MessageBoxResultType.YES)
                {
                    return false;
                }
            }            
            return base.OnWorkflowCancel();
        }
        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept(); 
        }
    }
}
