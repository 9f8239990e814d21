using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Defines the <see cref="UtilityLocatorHelpWorkflow" />.
    /// </summary>
    public class UtilityLocatorHelpWorkflow : FeaturePanelBasedWorkflow
    {
        #region Constructors / Creation
        /// <summary>
        /// Gets the workflow name.
        /// </summary>
        public override NLSmartString WorkflowName { get { return SCS900Strings.Lbl_Help; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="UtilityLocatorHelpWorkflow"/> class.
        /// </summary>
        /// <param name="args">The args<see cref="IWorkflowArgs"/>.</param>
        public UtilityLocatorHelpWorkflow(IWorkflowArgs args)
            : base(args)
        {
            UtilityLocatorHelpTask task1 = new UtilityLocatorHelpTask(Args);

            //
            // configure the workflow setup based on this workflow's requirements
            //

            AddInitialTask(task1);
            SetFinalTask(task1);
        }
        #endregion Constructors / Creation
        #region Public & Protected
        /// <summary>
        /// called when the cancel button is clicked.  
        /// Return false to remain in the workflow identical to canceling a dialog box.
        /// </summary>
        /// <returns>The <see cref="bool"/> if True exit the workflow else stay.</returns>
        protected override bool OnWorkflowCancel()
        {
            var result = base.OnWorkflowCancel();
            return result;
        }

        /// <summary>
        /// called when the accept button is clicked.  
        /// Return false to remain in the workflow identical to canceling a dialog box.
        /// </summary>
        /// <returns>The <see cref="bool"/> if True exit the workflow else stay.</returns>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
        #endregion Public & Protected
    }
}
