// Stand-in for the host application: the report workflow (shows the report its caller hands it).
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Shows the report its caller hands it (WorkflowParameterKey.WORKFLOW_PARAM_REPORT) until the user accepts or cancels.</summary>
    public class ReportWorkflow : WorkflowBase
    {
        private GCExpandablePanel panel;

        public ReportWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("ReportWorkflow"); }
        }

        public override IGCExpandablePanel CurrentPanel
        {
            get { return panel; }
        }

        internal override void OnStartRun()
        {
            panel = new GCExpandablePanel();
            var reportControl = new GCReportControl();
            Brimeto.SCS900.Framework.Data.Report report = Args.GetData(WorkflowParameterKey.WORKFLOW_PARAM_REPORT) as Brimeto.SCS900.Framework.Data.Report;
            foreach (ReportGroupItem item in report == null ? new ReportGroupItem[0] : report.GetReportGroupItems().Where(i => i != null))
            {
                reportControl.AddReportItem(item);
            }

            panel.AddControl(reportControl);
        }

        internal override void OnUserAccept()
        {
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }
    }
}
