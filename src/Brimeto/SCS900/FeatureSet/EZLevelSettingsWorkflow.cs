using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Settings screen for the EZ Level tool, run as a workflow around one settings panel task.
    /// </summary>
    public class EZLevelSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public EZLevelSettingsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            var ezLevelSettingsTask = new EZLevelSettingsPanelTask(Args)
            {
                ParentWorkflow = this
            };

            AddInitialTask(ezLevelSettingsTask);

            // The same task is both first and last, so finishing that panel ends the workflow.
            SetFinalTask(ezLevelSettingsTask);
        }

        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            // The title is the settings format string filled with the localized EZ Level menu
            // name.
            get { return (Brimeto.Notelib.NLSmartString)SCS900Strings.Task_EZ_Level_SettingsFormat(SCS900Strings.Menu_EZ_Level); }
        }

        #region Overrides of WorkflowBase

        /// <summary>
        /// Called when the workflow has been canceled
        /// </summary>
        /// <remarks>
        /// Override this method to do cleanup tasks for your workflow when not accepted.
        /// <para>
        /// If you return false your workflow will continue!
        /// </para>
        /// </remarks>
        /// <returns>
        /// True if the workflow shall close. False otherwise.
        /// </returns>
        protected override bool OnWorkflowCancel()
        {
            // Defers to the base behaviour, so cancelling closes the same way as any other
            // workflow.
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Called when the workflow is about to be accepted
        /// </summary>
        /// <remarks>
        /// Override this method to do tasks that must be done before the workflow succeds.
        /// <para>
        /// If you return false your workflow will continue!
        /// </para>
        /// </remarks>
        /// <returns>
        /// True if the workflow shall close. False otherwise.
        /// </returns>
        protected override bool OnWorkflowAccept()
        {
            // Always closes on accept, without calling the base implementation.
            return true;
        }

        #endregion
    }
}
