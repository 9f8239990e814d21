namespace Brimeto.SCS900.FeatureSet
{
    #region Namespace Using Directives
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;
    #endregion Namespace Using Directives

    /// <summary>
    /// Implements the Total Station Settings workflow.
    /// </summary>
    public class TsSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Workflow name, as presented on the workflow button.
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                // This name is only the button label; it is independent of the tab order set up in
                // the constructor.
                return SCS900Strings.Workflow_TsSettings;
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TsSettingsWorkflow"/> class.
        /// </summary>
        /// <param name="args">Arguments passed by the framework.</param>
        public TsSettingsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // Create an atmospheric corrections task object.
            AtmosphericCorrectionsTask atmosphericTask = new AtmosphericCorrectionsTask(Args);

            // Create a distance corrections task object.
            DistanceCorrectionsTask distanceTask = new DistanceCorrectionsTask(Args);

            // Create an instrument settings panel object.
            InstrumentSettingsPanel instrumentPanel = new InstrumentSettingsPanel(Args);

            // Add the tasks.
            this.EnableTabView(new WorkflowPanelTask[] { distanceTask, atmosphericTask, instrumentPanel }, false);
        }

        /// <summary>
        /// Called when the user presses the ESC key or chooses the Cancel command when a FeaturePanelBasedWorkflow is active.
        /// </summary>
        /// <returns>true if the workflow doesn't need to ask to save and sets the appropriate button enabled state.</returns>
        protected override bool OnWorkflowCancel()
        {
            // Cancel applies to the whole tabbed workflow; no per-tab handling is added here.
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Called when the user presses the ENT key or escape key or chooses the Accept command when a FeaturePanelBasedWorkflow is active.
        /// </summary>
        /// <returns>true if the workflow doesn't need to ask to save and sets the appropriate button enabled state.</returns>
        protected override bool OnWorkflowAccept()
        {
            // Accept covers all three tabs together, since they are shown as one workflow rather
            // than as a sequence of separate tasks.
            return base.OnWorkflowAccept();
        }
    }
}
