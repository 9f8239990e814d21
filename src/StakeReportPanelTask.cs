/*
 * Shows a stake report in a read-only panel. If the report's tolerance-check item has a non-empty
 * name, a row with an in- or out-of-tolerance bitmap and that name is added first. The remaining
 * non-empty report items are then listed in a report control, which becomes the panel's main
 * control. StakeReport must be assigned before the panel is created, because OnCreatePanel reads
 * its m_Report. The OK button is hidden and the cancel button is relabelled to close.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel.Common;
using Brimeto.SCS900.client.data;
using Brimeto.SCS900.Database;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;

internal class StakeReportPanelTask : WorkflowPanelTask
{
    /// <summary>
    /// The same value is used as the lookup key for the tolerance item and as the DisplaySetting
    /// that FillReportControl filters out, so the two must stay in step.
    /// </summary>
    private const uint ToleranceCheckGroup = 8;

    IGCCompoundControl m_CompoundControl;
    IGCBitmapControl m_ImageControl;
    IGCReportControl m_ReportControl;
    public StakeReportBase StakeReport;
    
    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Lbl_Report; }
    }

    public StakeReportPanelTask(IWorkflowArgs e) : base(e) { }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        var report = StakeReport.m_Report;

        // Tolerance check summary
        var reportItem = report.GetReportGroupItem(ToleranceCheckGroup);
        if (reportItem != null)
        {
            if (!reportItem.Name.IsEmpty())
            {
                m_CompoundControl = UIFactory.CreateCompoundControl();

                // If the group item is not a bool data item, the cast yields null and the bitmap
                // falls back to out-of-tolerance.
                var isMeasuredInToleranceItem = report.GetReportGroupItem(ToleranceCheckGroup) as ReportGroupDataItem<bool>;
                var isMeasuredInTolerance = false;
                if (isMeasuredInToleranceItem != null)
                    isMeasuredInTolerance = isMeasuredInToleranceItem.Data;
                
                m_ImageControl = UIFactory.CreateBitmapControl();
                m_ImageControl.SetBitmap(isMeasuredInTolerance ? SCS900Bitmaps.In_Tolerance : SCS900Bitmaps.Out_Of_Tolerance, true, null);
                
                m_CompoundControl.AddLeftControl(m_ImageControl);
                var toleranceCheckText = UIFactory.CreateStaticTextControl();
                toleranceCheckText.StaticText = report.GetReportGroupItem(ToleranceCheckGroup).Name;
                toleranceCheckText.HasBorder = false;
                toleranceCheckText.IsMultiLine = true;
                toleranceCheckText.AutoWidth = 85;
                toleranceCheckText.TextFontType = UIFontType.Button;
                m_CompoundControl.AddLeftControl(toleranceCheckText);
                
                panel.AddControl(m_CompoundControl);
            }
        }

        // Create report
        m_ReportControl = UIFactory.CreateReportControl();
        // This call must come after the report control is created, since FillReportControl calls
        // RemoveAllItems on m_ReportControl.
        FillReportControl(report);
        panel.AddControl(m_ReportControl);
        panel.SetMainControl(m_ReportControl, true);
        SetCancelButtonText(SCS900Strings.Btn_Close);
        ShowOkButton(false);

        return true;
    }

    /// <summary>
    /// Fill the report control with report items from the passed Report object.
    /// Empty items and the tolerance check item are skipped.
    /// </summary>
    /// <param name="report">Report object containing a list of things to report</param>
    private bool FillReportControl(Report report)
    {
        // A null report returns false and adds nothing; the caller ignores the result.
        if (report == null) return false;

        // clear any items already added
        m_ReportControl.RemoveAllItems();

        // add all the other settings
        foreach (var reportItem in report.GetReportGroupItems())
        {
            // skip empty items
            if (reportItem.IsEmpty())
                continue;

            // The tolerance item is skipped here because the summary row above already shows it,
            // so it would otherwise appear twice.
            if (reportItem.DisplaySetting != ToleranceCheckGroup)
                m_ReportControl.AddReportItem(reportItem);
        }

        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        // The panel has no input to check, so validation always passes with an empty message.
        errorMsg = NLSmartString.Empty;
        return true;
    }

    protected override bool OnAction()
    {
        // Finishing the task clears the global stake-report diagram flag before reporting success.
        GlobalData.bStakeReportDiagram = false;
        return true;
    }
}
