/*
 * Builds a workflow with one ChangeTargetTask, registered as both its initial and final task and
 * titled with the implement-target string; accepting the workflow does nothing extra and always
 * returns true.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Default Concrete Paver change target workflow
    /// </summary>
    public class DefaultConcretePaverChangeTargetWorkflow : FeaturePanelBasedWorkflow
    {
        protected ChangeTargetTask m_ChangeTargetTask;

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_SelectImplementTarget;
            }
        }

        //
        // DefaultConcretePaverChangeTargetWorkflow constructor
        //
        public DefaultConcretePaverChangeTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The arguments match ConcretePaverChangeTargetWorkflow's except the last one, which
            // is true here.
            m_ChangeTargetTask = new ChangeTargetTask(args, false, true, false, false, true);
            AddInitialTask(m_ChangeTargetTask);
            SetFinalTask(m_ChangeTargetTask);
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
