/*
 * Builds a memory report as an asynchronous command: execution shows a wait message and stores a
 * new report in the task's args, while start, finish and cancel only return success.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Framework.Workflow;

class GenerateMemoryReportCommand : AsynchronousCommand
{
    public GenerateMemoryReportCommand(WorkflowPanelTask task) : base(task) { }

    protected override bool OnCancel()
    {
        return true;
    }

    protected override bool OnStart()
    {
        return true;
    }

    public override bool IsCancelEnabled
    {
        // Cancellation of this command not implemented.
        get { return false; }
    }

    protected override bool OnFinish()
    {
        return true;
    }

    protected override bool OnExecute()
    {
        NLFixedTextSmartString WaitMessage = NLSmartString.FromFixedText(XorStringDecoder.Decode("", 62092));
        // Only a non-null wait message is shown; the cast in the following store throws if the
        // task's args are not GenerateMemoryReportArgs.
        if (WaitMessage != null)
        {
            UpdateWaitMessageBox(WaitMessage);
        }

        ((GenerateMemoryReportArgs)this.Task.Args).GeneratedReport = NLMemoryReport.CreateReport();

        return true;
    }
}
