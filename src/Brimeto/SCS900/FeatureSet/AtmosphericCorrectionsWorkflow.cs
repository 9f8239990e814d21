namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;

    /// <summary>
    /// Implements the Atmospheric Corrections workflow, allowing entry of temperature and pressure.
    /// </summary>
    public class AtmosphericCorrectionsWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Workflow name, as presented on the workflow button.
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_AtmosphericCorrections; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AtmosphericCorrectionsWorkflow"/> class.
        /// </summary>
        /// <param name="args">Arguments passed by the framework.</param>
        public AtmosphericCorrectionsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // A single task instance serves as both the initial and the final task, so this
            // workflow shows one panel and has no intermediate steps.
            AtmosphericCorrectionsTask nAtmosphericCorrectionsTask = new AtmosphericCorrectionsTask(Args);
            AddInitialTask(nAtmosphericCorrectionsTask);
            // Setting the same task as final means accepting on this panel completes the whole
            // workflow rather than advancing to another task.
            SetFinalTask(nAtmosphericCorrectionsTask);
        }

        /// <summary>
        /// Called when the user presses the ESC key or chooses the Cancel command when a FeaturePanelBasedWorkflow is active.
        /// </summary>
        /// <returns>true if the workflow doesn't need to ask to save and sets the appropriate button enabled state.</returns>
        protected override bool OnWorkflowCancel()
        {
            // Adds no behaviour of its own; cancel handling, including whether to ask to save, is
            // left entirely to the base workflow.
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Called when the user presses the ENT key or escape key or chooses the Accept command when a FeaturePanelBasedWorkflow is active.
        /// </summary>
        /// <returns>true if the workflow doesn't need to ask to save and sets the appropriate button enabled state.</returns>
        protected override bool OnWorkflowAccept()
        {
            // Accept is likewise passed straight to the base workflow, which decides whether
            // saving is needed.
            return base.OnWorkflowAccept();
        }
    }
}
