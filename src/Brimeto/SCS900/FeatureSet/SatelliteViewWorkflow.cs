/*
 * Runs a single task that is both the initial and the final step, so the workflow starts and
 * finishes on it. Only a Close button appears, and the OK button is hidden. Accepting always
 * succeeds, and the displayed name comes from a resource string.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class SatelliteViewWorkflow : FeaturePanelBasedWorkflow
    {
        #region Constructors

        public SatelliteViewWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The same args passed to the base constructor also build the task.
            m_SatelliteViewTask = new SatelliteViewTask(args);

            AddInitialTask(m_SatelliteViewTask);
            // Registering one task as both first and last leaves no other step to move to.
            SetFinalTask(m_SatelliteViewTask);

            // Only allow the Close command button
            SetCancelButtonText(SCS900Strings.Btn_Close);
            ShowOkButton(false);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returning true lets acceptance go ahead with no validation or saved state.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
        #endregion

        #region Private Data Members

        protected SatelliteViewTask m_SatelliteViewTask;

        #endregion

        #region Public Properties

        public override
        NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_GpsStatus;
            }
        }
        #endregion
    }
}
