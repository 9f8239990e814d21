/*
 * Shows one bitmap from ShowDiagramWorkflowArgs, centred in a workflow panel whose title also
 * comes from those args. OnCreatePanel creates the control and OnDestroyPanel frees its bitmap, so
 * the panel has to be created before it is destroyed. The step has nothing to validate beyond the
 * base check, and OnAction accepts unconditionally.
 */
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;

class AntennaDiagramTask : WorkflowPanelTask
{
    protected IGCBitmapControl DiagramControl;


    protected override bool ShouldShowKeyboard
    {
        get
        {
            // WVGA UI mode hides the keyboard, and every other mode shows it.
            if (GetUIFactory().Application.IsWVGAUIMode)
                return false;

            return true;
        }
    }

    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get
        {
            // Args must be a ShowDiagramWorkflowArgs, or this cast throws InvalidCastException;
            // OnCreatePanel makes the same cast.
            return ((ShowDiagramWorkflowArgs)Args).WorkflowTitle;
        }
    }

    public AntennaDiagramTask(IWorkflowArgs pArgs)
        : base(pArgs)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {

        DiagramControl = UIFactory.CreateAntennaBitmapControl();
        // The args bitmap is scaled through the UI factory before display.
        DiagramControl.SetBitmap(UIFactory.ScaleBitmap(((ShowDiagramWorkflowArgs)Args).WorkflowBitmap), true, null);
        DiagramControl.Alignment = System.Drawing.StringAlignment.Center;
        panel.AddControl(DiagramControl);
        return true;
    }

    protected override void OnDestroyPanel()
    {
        // DiagramControl is set only in OnCreatePanel, so this call needs that method to have run
        // first.
        DiagramControl.DestroyBitmap();
        base.OnDestroyPanel();
    }

    protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
    {
        return base.OnValidateData(out errorMsg);
    }

    protected override bool OnAction()
    {
        return true;
    }
}
