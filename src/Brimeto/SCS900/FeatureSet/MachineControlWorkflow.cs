/*
 * Runs machine control setup, starting at a SearchWindowPanelTask whose OEM state picks the route.
 * With OEM disabled, the user goes to the machine list, where IsAddOrEdit loops through channel
 * editing and back, and IsFinishing moves on. With OEM enabled, the user goes to the radio channel
 * task instead. Both routes end at the MCInstructionTask, which is the final task. Cancelling asks
 * for confirmation first.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;
    using Brimeto.Notelib;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Driver.GPS;

    public class MachineControlWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Menu_MachineControl;
            }
        }

        public MachineControlWorkflow(IWorkflowArgs args)
            : base(args)
        {
            MachineListTask mcSelectTask;
            EditChannelTask edChannelTask;            
            MCInstructionTask mcInstructionTask;
            RadioChannelIdTask radioIdTask;
            SearchWindowPanelTask mcInitialConTask = new SearchWindowPanelTask(Args);

            mcSelectTask = new MachineListTask(Args);
            edChannelTask = new EditChannelTask(Args);
            mcInstructionTask = new MCInstructionTask(Args);
            radioIdTask = new RadioChannelIdTask(Args);

            AddInitialTask(mcInitialConTask);
            // Each condition checker gates its own branch out of the initial task, one for the
            // machine list route and one for the radio channel route.
            AddTaskLink(mcInitialConTask, CreateConditionChecker(mcInitialConTask.IsOemDisabled), mcSelectTask);
            AddTaskLink(mcInitialConTask, CreateConditionChecker(mcInitialConTask.IsOemEnabled), radioIdTask);
                                    
            AddTaskLink(radioIdTask, mcInstructionTask);
           
            AddTaskLink(mcSelectTask, mcSelectTask.IsAddOrEdit, edChannelTask);
            AddTaskLink(edChannelTask, mcSelectTask);
            AddTaskLink(mcSelectTask, mcSelectTask.IsFinishing, mcInstructionTask);
            
            SetFinalTask(mcInstructionTask);

            // Each wizard lists the task sequence of one route; channel editing, which loops off
            // the machine list, has a wizard of its own.
            AddWizard(SCS900Strings.Menu_MachineControl, mcInitialConTask, mcSelectTask, mcInstructionTask);            
            AddWizard(SCS900Strings.Menu_MachineControl, mcInitialConTask, radioIdTask, mcInstructionTask);            
            AddWizard(SCS900Strings.Menu_MachineControl, edChannelTask);
            SetActionButtonText(SCS900Strings.Btn_Finish);
        }                     
        
        protected override bool OnWorkflowCancel()
        {

            // Unlike the machine list editing workflow, only an explicit NO keeps setup open here;
            // any other result goes on with cancelling.
            if (ShowMessageBox(SCS900Strings.Info_ExitMCSetup, MessageBoxType.mbYesNo) ==
                MessageBoxResultType.NO)
            {
                return false;
            }

            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();   
        }
    }
}
