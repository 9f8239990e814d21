/*
 * Provides the single task of the measured-surface workflow: it adds nothing to its panel, always
 * validates and acts successfully, and is marked post-command-only, with the
 * GenerateMeasuredSurfaceCommand set in its constructor as that post command.
 */
using SCS900SurfaceUnmanaged;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;

internal class GenerateMeasuredSurfaceTask : WorkflowPanelTask
{
    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Wait_LoadingDesignSurface; }
    }
    public GenerateMeasuredSurfaceTask(IWorkflowArgs args)
        : base(args)
    {
        this.PostCommandOnly = true;
        // The command receives this task, through which it reaches the shared Args.
        this.SetPostCommand(new GenerateMeasuredSurfaceCommand(this));
    }
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {

        return true;
    }
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        return true;
    }
    protected override bool OnAction()
    {
        return true;
    }
}
