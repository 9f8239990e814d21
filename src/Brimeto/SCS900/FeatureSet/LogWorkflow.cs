/*
 * Wraps one LogTask in a feature-panel workflow. The task is registered as both the initial and
 * the final task, so the workflow has just that one panel. The OK button is hidden and the cancel
 * button reads Close, and accepting simply returns true so the workflow can close.
 */
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Document;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;

namespace Brimeto.SCS900.FeatureSet
{
    public class LogWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// The single task instance, created in the constructor and used as both the first and last
        /// step.
        /// </summary>
        protected LogTask m_LogTask;
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Menu_Log; }
        }
        public LogWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_LogTask = new LogTask(args);
            this.AddInitialTask(m_LogTask);
            // Making the same task final means no further tasks follow it in this workflow.
            this.SetFinalTask(m_LogTask);
            SetCancelButtonText(SCS900Strings.Btn_Close);
            // hide ok button
            this.ShowOkButton(false);
        }
        protected override bool OnWorkflowAccept()
        {
            // Close
            return true;
        }
    }
}
