/*
 * Runs InputTask as a one-step workflow. The constructor builds a single InputTask from the shared
 * args and registers it as both the initial and the final task, so the workflow starts and ends on
 * the same input panel. Accepting the workflow adds no work, and the entered text reaches callers
 * only through the args that InputTask writes.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;


namespace Brimeto.SCS900.FeatureSet
{
    public class InputWorkflow : FeaturePanelBasedWorkflow
    {
        #region Fields

        protected InputTask m_InputTask;

        #endregion Fields

        #region Overridden Properties

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_Input; }
        }

        #endregion Overridden Properties

        #region Constructor

        public InputWorkflow(IWorkflowArgs args)
            : base(args)
        {
            //create all components needed in the workflow
            m_InputTask = new InputTask(args);

            //add the first step
            //=============================================================
		    {
                this.AddInitialTask(m_InputTask); 
            }

            // add the check step
            //=============================================================
            {
                // add the check step
                this.SetFinalTask(m_InputTask); 
            }
        }
    

        #endregion Constructor

        #region Overridden Methods

        /// <summary>
        /// Acceptance always succeeds here; any rejection has to come from InputTask's validation.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            //=============================================================
            {
                return true;
            }
        }

        #endregion Overridden Methods
    }
}
