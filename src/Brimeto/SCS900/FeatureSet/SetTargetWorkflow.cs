/*
 * Builds a two-page wizard that prepares the operator and then hands off to SetTargetIdCommand.
 * The first task shows connection instructions and a picture under a Next button, and the second
 * shows power instructions and a picture under a Connect button. The workflow constructor creates
 * both tasks from the same args, links the first to the second, groups them as one wizard and
 * marks the second as final. OnCreateFinalCommand builds a SetTargetIdCommand for the task passed
 * to it. No task checks input or does work in OnAction, so moving forward depends only on the
 * operator pressing the button.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

using System.Windows.Forms;
using Brimeto.SCS900.Driver.Instrument;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// First wizard page: static instructions and a picture, with the action button labelled Next.
    /// </summary>
    public class SetTargetId1Task : WorkflowPanelTask
    {
        // Holds the instructions shown to the operator.
        protected IGCStaticTextControl m_Description;
        /// <summary>
        /// Set when the panel is created and not read again in this class.
        /// </summary>
        protected IGCBitmapControl m_ConnectionBitmap;

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_TargetId1;
            }
        }


        public SetTargetId1Task(IWorkflowArgs args)
            : base(args)
        {
            // The label is set in the constructor, so it is in place before the panel is built.
            SetActionButtonText(SCS900Strings.Btn_Next);
        }


        /// <summary>
        /// Adds the description and then the picture to the panel. The text is multi-line and has
        /// no border.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_Description = UIFactory.CreateStaticTextControl();
            m_Description.StaticText = SCS900Strings.Instructions_ConnectMT900ToBox;
            m_Description.HasBorder = false;
            m_Description.IsMultiLine = true;

            panel.AddControl(m_Description);
            panel.AddControl(m_ConnectionBitmap = UIFactory.CreateSetTargetIdBitmap1Control());

            return (true);
        }

        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        /*
         * Allow actions to be taken when the task is changing
         * to the previous or next task.
         */
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Nothing is checked, so errorMsg stays null and moving to another task is never
            // blocked here.
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// No work is done on the action. Returning true lets the workflow go on.
        /// </summary>
        protected override bool OnAction()
        {
            return (true);
        }
    }



    /// <summary>
    /// Same layout as SetTargetId1Task, but with its own title, power instructions, second picture
    /// and a Connect button.
    /// </summary>
    public class SetTargetId2Task : WorkflowPanelTask
    {
        // Holds the instructions shown to the operator.
        protected IGCStaticTextControl m_Description;
        protected IGCBitmapControl m_ConnectionBitmap;

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_TargetId2;
            }
        }


        public SetTargetId2Task(IWorkflowArgs args)
            : base(args)
        {
            // The Connect label suits this page, because it is the final task, whose final command
            // does the serial work.
            SetActionButtonText(SCS900Strings.Btn_Connect);
        }


        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_Description = UIFactory.CreateStaticTextControl();
            m_Description.StaticText = SCS900Strings.Instructions_MT900_SupplyBoxPower;
            m_Description.HasBorder = false;
            m_Description.IsMultiLine = true;

            panel.AddControl(m_Description);
            panel.AddControl(m_ConnectionBitmap = UIFactory.CreateSetTargetIdBitmap2Control());

            return (true);
        }

        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        /*
         * Allow actions to be taken when the task is changing
         * to the previous or next task.
         */
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        protected override bool OnAction()
        {
            return (true);
        }
    }


    /// <summary>
    /// Workflow uses a utility command to setup MT900.
    /// </summary>
    public class SetTargetIdWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Both tasks are kept as fields so the constructor can link them and register them with
        /// the wizard.
        /// </summary>
        protected SetTargetId1Task m_SetTargetIdTask1;
        protected SetTargetId2Task m_SetTargetIdTask2;
        

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_ConfigureMT900; }
        }

        /// <summary>
        /// Passes this workflow to the command along with the task, which gives the command access
        /// to it.
        /// </summary>
        protected override WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
        {
            return (new SetTargetIdCommand(task, this));
        }


        /// <summary>
        /// The tasks must exist before they are linked. The initial, link, wizard and final calls
        /// name the same two instances, so the flow goes from task 1 to task 2, and task 2 ends it.
        /// </summary>
        public SetTargetIdWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_SetTargetIdTask1 = new SetTargetId1Task(args);
            m_SetTargetIdTask2 = new SetTargetId2Task(args);
            AddInitialTask(m_SetTargetIdTask1);
            AddTaskLink(m_SetTargetIdTask1, m_SetTargetIdTask2);
            AddWizard(SCS900Strings.Workflow_ConfigureMT900, m_SetTargetIdTask1, m_SetTargetIdTask2);
            SetFinalTask(m_SetTargetIdTask2);
        }

        /// <summary>
        /// Accepting always succeeds. Any failure is reported by the command itself.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return (true);
        }
    }    
}
