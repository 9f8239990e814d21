/*
 * Shows a stake report's diagram in a read-only panel. When the report has a diagram, it is
 * generated once, scaled for the display and cached, and the panel offers only a Close button.
 * OnAction sets a global flag for the stake report diagram.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Framework.Graphics;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Map.Stakeout;
using Brimeto.SCS900.Map.Helper;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.Notelib;
using Brimeto.Notelib.PlatformSpecific;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow.TaskListCoordinator;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib.DataElements;

internal class DiagramPanelTask : WorkflowPanelTask
{
    protected IGCBitmapControl diagramControl;
    public StakeReportBase StakeReport;
    private NLSmartBitmap m_bitmap;

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Lbl_Diagram; }
    }

    public DiagramPanelTask(IWorkflowArgs args)
        : base(args)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // StakeReport must be assigned before the panel is created, because it is dereferenced
        // here without a null check.
        Report m_Report = StakeReport.m_Report;
        if (m_Report.HasDiagram)
        {
            diagramControl = UIFactory.CreateBitmapControl();
            // The scaled bitmap is kept in m_bitmap, so reopening the panel reuses it instead of
            // generating the diagram again.
            if (m_bitmap == null)
            {
                m_bitmap = UIFactory.ScaleBitmap(m_Report.GenerateDiagram(false));
            }
            diagramControl.SetBitmap(m_bitmap, false, "");
            panel.AddControl(diagramControl);
        }
        // Without a diagram the panel stays empty, but it still relabels Cancel as Close and hides
        // OK.
        SetCancelButtonText(SCS900Strings.Btn_Close);
        ShowOkButton(false);
        return true;
    }

    protected override bool OnAction()
    {
        Brimeto.SCS900.Framework.Data.GlobalData.bStakeReportDiagram = true;

        return true;
    }
}
