/*
 * Runs one memory-report task and gives it an initial command that builds the report, so the task
 * shows what that command generates.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Workflow.Commands;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class MemoryReportWorkflow : FeatureSingleTaskWorkflow
    {
        public MemoryReportWorkflow(IWorkflowArgs args)
            : base(args, new MemoryReportTask(args))
        {
        }

        protected override WorkflowCommand OnCreateInitialCommand(WorkflowPanelTask task)
        {
            // The command receives this same task and writes the report into that task's args.
            return new GenerateMemoryReportCommand(task);
        }
    }
}
