using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Represents the change target workflow for the excavator measure-up.
    /// </summary>
    public class TS_CHANGE_TARGET_EXCAVATOR_MEASUREUP : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Change target task.
        /// </summary>
        protected ChangeTargetTask m_ChangeTarget;

        /// <summary>
        /// Workflow Name
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Lbl_TS_CHANGE_TARGET_EXCAVATOR_MEASUREUP;
            }
        }

        /// <summary>
        /// Constructs change target workflow.
        /// </summary>
        public TS_CHANGE_TARGET_EXCAVATOR_MEASUREUP(IWorkflowArgs args)
            : base(args)
        {
            m_ChangeTarget = new ChangeTargetTask(args, false, false, true, true, false);
            AddInitialTask(m_ChangeTarget);
            SetFinalTask(m_ChangeTarget);
        }

        /// <summary>
        /// Called when OK is pressed
        /// </summary>
        /// <returns>true.</returns>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
