/*
 * Saves a plane surface to a TTM file as a cancellable synchronous command. OnExecute passes the
 * path and the command itself, as the cancel-event interface, to the generator. OnFinish shows the
 * error message the save returned if it failed.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Workflow;

class SavePlaneSurfaceCommand : SynchronousCommand, IPlaneSurfaceGenerationCancelEvent
{
    NLSmartString _errorMsg;
    IPlaneSurfaceGenerator _planeSurfaceGenerator;
    string _planeSurfaceFilePath;
    public override bool IsCancelEnabled
    {
        get { return true; }
    }
    public SavePlaneSurfaceCommand(WorkflowPanelTask owner, IPlaneSurfaceGenerator planeSurfaceGenerator, string filePath) :
        base(owner)
    {
        _planeSurfaceGenerator = planeSurfaceGenerator;
        _planeSurfaceFilePath = filePath;
    }
    protected override bool OnExecute()
    {
      return _planeSurfaceGenerator.SaveSurfaceToTTM(_planeSurfaceFilePath, this, out _errorMsg);
    }
    protected override bool OnFinish()
    {
        // A failure that returns no message is not reported, and OnFinish returns true in every
        // case.
        if (this.IsSuccess == false && _errorMsg != null)
        {
            base.ShowErrorMessage(_errorMsg);
        }
        return true;
    }
}
