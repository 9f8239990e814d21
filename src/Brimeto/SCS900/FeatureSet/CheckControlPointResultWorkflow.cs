using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Core.Configuration;
using Brimeto.SCS900.Framework.Core.FeatureManagement;
using Brimeto.SCS900.Framework.Core.GPS.Receiver;
using Brimeto.SCS900.Framework.Core.Instrument;
using Brimeto.SCS900.Framework.GUI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Shows the result of a control point check; it shares its workflow name with the measuring
    /// workflow.
    /// </summary>
    public class CheckControlPointResultWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Gets the name for this workflow
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_CheckCtrlPt; }
        }

        /// <summary>
        /// The constructor for the base workflow class
        /// </summary>
        /// <param name="args">The collection of arguments needed to run this workflow</param>
        public CheckControlPointResultWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The result task is both the initial and the final task, so the workflow is a single
            // screen.
            CheckControlResultTask task = new CheckControlResultTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }
        protected override bool OnWorkflowCancel()
        {
            // Cancel adds nothing to the base behaviour.
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // Accept always returns true, so closing the result screen never gets blocked here.
            return true;
        }
    }
}
