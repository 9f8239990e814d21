using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Represents the change target workflow.
    /// </summary>
    public class ChangeTargetWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Change target task.
        /// </summary>
        protected ChangeTargetTask m_ChangeTargetTask;

        /// <summary>
        /// variable specifying workflow name
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SelectInstrumentTarget;
            }
        }

        /// <summary>
        /// Constructs ChangeTargetWorkflow
        /// </summary>
        public ChangeTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_ChangeTargetTask = new ChangeTargetTask(args, false, false, false, false, false);
            AddInitialTask(m_ChangeTargetTask);
            SetFinalTask(m_ChangeTargetTask);
        }

        /// <summary>
        /// Called when OK is pressed
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
