using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.ProData;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    /// <summary>
    /// The workflow for editing the codes and code lists
    /// </summary>
    public class FxlCodeListEditWorkflow : FeaturePanelBasedWorkflow
    {
        #region Constructors
        /// <summary>
        /// Workflow constructor
        /// </summary>
        public FxlCodeListEditWorkflow(IWorkflowArgs args) : base(args)
        {
            // The task is kept in a protected field so derived workflows can reach it.
            m_CodeListEditTask = new FxlCodeListEditTask(args);
            AddInitialTask(m_CodeListEditTask);

            // The same task is both the initial and the final task, so this workflow runs exactly
            // one task and finishing it ends the workflow.
            SetFinalTask(m_CodeListEditTask);
        }
        #endregion

        #region Override Base Functions

        /// <summary>
        /// Workflow name property, used when adding workflow to the menus
        /// </summary>
        public override Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_Feature_Code_Selection; }
        }

        /// <summary>
        /// Validate task data before worflow acts.
        /// Return false to cancel the workflow.
        /// </summary>
        /// <returns></returns>
        override protected bool OnWorkflowAccept()
        {
            // There is no validation here, so the workflow always accepts; any checking of the
            // edited codes must happen inside the edit task.
            return true;
        }
        #endregion

        #region Members
        /// <summary>
        /// The code list edit task
        /// </summary>
        protected FxlCodeListEditTask m_CodeListEditTask;
        #endregion
    }
}
