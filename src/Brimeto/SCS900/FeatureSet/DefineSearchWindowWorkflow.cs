/*
 * Runs a one-step workflow in which a single SearchWindowPanelTask is both the first and the last
 * task, so the panel task alone drives the flow. Cancelling defers to the base class behaviour.
 */
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;

namespace Brimeto.SCS900.FeatureSet
{
    public class DefineSearchWindowWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_DefineSearchWindow;
            }
        }

        public DefineSearchWindowWorkflow(IWorkflowArgs args) : base(args)
        {
            SearchWindowPanelTask task = new SearchWindowPanelTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Accept returns true unconditionally without calling the base implementation, so any work
        /// on acceptance is left to the panel task.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
