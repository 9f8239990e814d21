/*
 * Runs a one-step workflow: a single MeasureControlPointTask built from the workflow arguments is
 * both the first and the last task, and accepting the workflow always succeeds.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework.RTK;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    public class MeasureControlPointWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_MeasureControlPt; }
        }

        public MeasureControlPointWorkflow(IWorkflowArgs args)
            : base(args)
        {
            MeasureControlPointTask task = new MeasureControlPointTask(Args);
            AddInitialTask(task);
            // Because the same instance is also the initial task, finishing that one task
            // completes the whole workflow.
            SetFinalTask(task);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // Reports acceptance as successful without calling the base implementation.
            return true;
        }
    }
}
