/*
 * Shows the stored memory report as one multi-line static text in the task panel, and its action
 * step only returns success.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;

class MemoryReportTask : WorkflowPanelTask
{
    protected override bool OnAction()
    {
        return true;
    }

    public override NLSmartString TaskName { get { return NLSmartString.FromFixedText(XorStringDecoder.Decode("", 57451)); } }

    public MemoryReportTask(IWorkflowArgs args)
        : base(args)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel,
        IGCUIFactory UIFactory)
    {
        // The cast throws if this task's args are not GenerateMemoryReportArgs.
        Brimeto.Notelib.NLMemoryReport report = (Brimeto.Notelib.NLMemoryReport)
            ((GenerateMemoryReportArgs)this.Args).GeneratedReport;

        IGCStaticTextControl memoryReportText = UIFactory.CreateStaticTextControl();

        memoryReportText.IsMultiLine = true;
        // Without a stored report the text control is still added to the panel, but with no text
        // set.
        if (report != null)
        {
            memoryReportText.StaticText = NLSmartString.FromFixedText(report.TextReport);
        }

        panel.AddControl(memoryReportText);

        return true;
    }
}
