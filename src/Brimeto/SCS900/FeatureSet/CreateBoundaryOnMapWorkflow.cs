/*
 * Sets up the workflow that defines an outer boundary on the map. Its constructor builds one
 * CreateBoundaryOnMapTask from the workflow args and registers that same task as both the initial
 * and the final task.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Drawing;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class CreateBoundaryOnMapWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName => Brimeto.SCS900.Resources.SCS900Strings.Workflow_DefineOuterBoundary;

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }

        public CreateBoundaryOnMapWorkflow(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args) : base(args)
        {
            // The base constructor runs before this body, so Args is already available when the
            // task is built.
            CreateBoundaryOnMapTask task = new CreateBoundaryOnMapTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }
    }
}
