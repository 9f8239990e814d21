using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Represents the change target workflow for a concrete paver implement.
    /// </summary>
    public class ConcretePaverChangeTargetWorkflow : FeaturePanelBasedWorkflow
    {
        protected ChangeTargetTask m_ChangeTargetTask;

        /// <summary>
        /// Workflow name
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SelectImplementTarget;
            }
        }

        /// <summary>
        /// Constructs ConcretePaverChangeTargetWorkflow
        /// </summary>
        /// <param name="args">IWorkflowArgs instance</param>
        public ConcretePaverChangeTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_ChangeTargetTask = new ChangeTargetTask(args, false, true, false, false, false);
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
