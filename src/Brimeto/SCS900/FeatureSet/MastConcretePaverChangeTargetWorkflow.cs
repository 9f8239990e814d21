using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Represents the change target workflow for a concrete paver mast.
    /// </summary>
    public class MastConcretePaverChangeTargetWorkflow : FeaturePanelBasedWorkflow
    {
        protected ChangeTargetTask m_ChangeTargetTask;

        /// <summary>
        /// Workflow name
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SelectMastTarget;
            }
        }

        /// <summary>
        /// Constructs MastConcretePaverChangeTargetWorkflow
        /// </summary>
        public MastConcretePaverChangeTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_ChangeTargetTask = new ChangeTargetTask(args, false, false, true, true, false);
            AddInitialTask(m_ChangeTargetTask);
            SetFinalTask(m_ChangeTargetTask);
        }

        /// <summary>
        /// Called when OK is pressed
        /// </summary>
        /// <returns>Always true</returns>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
