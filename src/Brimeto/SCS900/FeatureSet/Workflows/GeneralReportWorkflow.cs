/*
 * Wraps a single GeneralReportTask in a panel workflow. The workflow's title is taken from the
 * report type stored in the workflow args, so the same class serves free pick point, point,
 * intersection, line and issue reports.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    /// <summary>
    /// General report information including 1. point information report 2. line information report 3. issue report.
    /// </summary>
    public class GeneralReportWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// A workflow which include a general report task.
        /// </summary>
        /// <param name="args"></param>
        public GeneralReportWorkflow(IWorkflowArgs args) : base(args)
        {
            // The same task object is registered as both the initial and the final task. It is
            // built from the base class Args rather than the constructor parameter.
            GeneralReportTask task = new GeneralReportTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }

        /// <summary>
        /// Gets the workflow name.
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                // The value stored under kReportType is cast to the report type enum. kPointInfo
                // and kIntersections share the point information title, and any type not listed
                // here gives an empty name.
                switch ((Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType)(this.Args.GetData(Framework.WorkflowArgs.GeneralReportArgs.kReportType)))
                {
                    case Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.kFreePickPoint:
                        return SCS900Strings.Lbl_FreePickPoint;
                    case Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.kPointInfo:
                    case Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.kIntersections:
                        return SCS900Strings.Lbl_PointInformation;
                    case Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.kLineInfo:
                        return SCS900Strings.Lbl_LineInformation;
                    case Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.kIssueReport:
                        return SCS900Strings.Title_IssueReport;
                    default:
                        return NLSmartString.Empty;
                }
            }
        }
    }
}
