using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Represents the change target workflow for Mast and Paver system.
    /// </summary>
    public class MastPSChangeTargetWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Change target task.
        /// </summary>
        protected ChangeTargetTask m_ChangeTargetTask;

        /// <summary>
        /// workflow name
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SelectMastTarget;
            }
        }

        /// <summary>
        /// Constructs MastPSChangeTargetWorkflow
        /// </summary>
        public MastPSChangeTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_ChangeTargetTask = new ChangeTargetTask(args, false, false, true, false, false);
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
