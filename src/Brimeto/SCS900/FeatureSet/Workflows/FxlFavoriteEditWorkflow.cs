namespace Brimeto.SCS900.FeatureSet.Workflows
{
    using Resources = Brimeto.SCS900.Resources.SCS900Strings;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Workflow;

    /// <summary>
    /// This class edits the FXL quick pick list of favorites.
    /// </summary>
    public class FxlFavoriteEditWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Created once per workflow in the constructor and shared by the initial and final slots.
        /// </summary>
        protected FxlFavoriteEditTask m_FavoriteEditTask;
        #region Constructors

        /// <summary>
        /// Constructor for a workflow with given workflow arguments.
        /// </summary>
        /// <param name="args">Arguments for the workflow.</param>
        public FxlFavoriteEditWorkflow(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args)
            : base(args)
        {
            m_FavoriteEditTask = new FxlFavoriteEditTask(args);

            this.AddInitialTask(m_FavoriteEditTask);
            // The same task instance is registered as both initial and final task, so the workflow
            // is a single step: finishing this task ends the workflow.
            this.SetFinalTask(m_FavoriteEditTask);

        }
        #endregion
        /// <summary>
        /// Returns the workflow name
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get { return Resources.Task_Quick_Pick_List_Selection_FXL; }
        }

        /// <summary>
        /// Always accepts, so whatever the edit task produced is kept without further checks here.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
