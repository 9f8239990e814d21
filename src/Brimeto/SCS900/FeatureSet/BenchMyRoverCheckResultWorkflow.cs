using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Core.Configuration;
using Brimeto.SCS900.Framework.Core.FeatureManagement;
using Brimeto.SCS900.Framework.GUI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Shows the result of a bench check, under the same workflow name as the control point check.
    /// </summary>
    public class BenchMyRoverCheckResultWorkflow : FeaturePanelBasedWorkflow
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
        public BenchMyRoverCheckResultWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // A single task serves as both the initial and the final task, so there is only one
            // screen.
            BenchMyRoverCheckResultTask task = new BenchMyRoverCheckResultTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }
        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // Accept always succeeds; no check runs here.
            return true;
        }
    }
}
