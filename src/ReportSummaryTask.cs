using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

/// <summary>
/// The task to save and complete the computation.
/// </summary>
internal class ReportSummaryTask : WorkflowPanelTask
{
    /// <summary>
    /// The name of the report
    /// </summary>
    private IGCEditableTextControl nameC;

    /// <summary>
    /// The report
    /// </summary>
    private Report report;

    public ReportSummaryTask(IWorkflowArgs e)
        : base(e)
    {
    }

    /// <summary>
    /// The name of the task.
    /// </summary>
    public override NLSmartString TaskName
    {
        get
        {
            return NLSmartString.Empty;
        }
    }

    /// <summary>
    /// Create the report to save.
    /// </summary>
    /// <param name="panel">The panel to add the content.</param>
    /// <param name="UIFactory">The UI factory interface.</param>
    /// <returns>True = success, false = fail.</returns>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        report = this.GetData(GCDataTypes.TYPE_REPORT) as Report;
        nameC = UIFactory.CreateEditableTextControl();
        nameC.LabelText = SCS900Strings.Lbl_Description;
        if (report != null)
            nameC.ValueText = report.ReportName;
        nameC.ValueWidthType = UIControlWidthType.Expand;
        panel.AddControl(nameC);

        IGCReportControl reportControl = UIFactory.CreateReportControl();
        if (report != null)
        {
            foreach (var item in report.GetReportGroupItems())
                reportControl.AddReportItem(item); 
        }

        panel.AddControl(reportControl);
        return true;
    }

    /// <summary>
    /// Save the report.
    /// </summary>
    /// <returns>True = success, false = fail.</returns>
    protected override bool OnAction()
    {
        if (report == null)
            return false;
        IGCTaskSection computationDoc = GCDocumentManager.Instance.TaskLogger.StartSection(report.ReportName, LoggerFlags.InJobLogOnly);

        computationDoc.AddText(SCS900Strings.Lbl_Description, this.nameC.ValueText.IsEmpty() ? NLConstants.NL_MISSING_SMARTSTRING : this.nameC.ValueText);
        foreach (var resultSetItem in report.GetReportGroupItems())
        {
            computationDoc.AddReportGroupItem(resultSetItem);
        }

        computationDoc.Save();
        return true;
    }

    /// <summary>
    /// Dispose the report if needed.
    /// </summary>
    protected override void OnDestroyPanel()
    {
        if (report != null)
        {
            report.Dispose();
            report = null;
        }

        base.OnDestroyPanel();
    }
}
