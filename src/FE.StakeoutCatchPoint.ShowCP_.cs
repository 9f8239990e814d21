/*
 * Base panel task that shows one catch-point bitmap. OnCreatePanel creates the bitmap control,
 * stores the factory and calls the virtual ShowBitmap, and it adds the control to the panel only
 * when that call returns true. The base ShowBitmap returns false, so a task of this exact class
 * never adds its control, and subclasses choose the image. StakeoutType and TaskName read the
 * shared SelectedCPMethod setting on every access, so they follow later changes to it.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;

class CatchPointBitmapTask : WorkflowPanelTask
{
    protected IGCBitmapControl BitmapControl = null;
    protected IGCUIFactory UIFactory = null;

    protected override bool ShouldShowKeyboard
    {
        // The on-screen keyboard is requested only when the application is not in WVGA UI mode.
        get { return (GetUIFactory().Application.IsWVGAUIMode == true) ? false : true; }
    }

    /// <summary>
    /// Name of the task
    /// </summary>
    public override NLSmartString TaskName
    {
        get
        {
            switch (StakeoutType)
            {
                   case (StakeoutCatchPointSettingWorkflowArgs.StakeType.SINGLE_STAKE):
                    return SCS900Strings.Title_SingleStake;
                case (StakeoutCatchPointSettingWorkflowArgs.StakeType.DUAL_STAKE):
                    return SCS900Strings.Tiltle_DualStake;
                case (StakeoutCatchPointSettingWorkflowArgs.StakeType.BATTER_RAIL):
                    return SCS900Strings.Title_batterRail;
                    default:
                    return NLSmartString.Empty;
            }
        }
    }


    public StakeoutCatchPointSettingWorkflowArgs.StakeType StakeoutType
    {
        // The stored integer is cast directly, so a value outside the enum still reaches callers
        // and falls to their default branches, such as the empty name above.
        get { return (StakeoutCatchPointSettingWorkflowArgs.StakeType)(StakeoutCatchPointSettingWorkflowArgs.SelectedCPMethod.IntValue); }

    }
  

    public CatchPointBitmapTask(IWorkflowArgs args)
        : base(args)
    { }
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        BitmapControl = UIFactory.CreateAntennaBitmapControl();
        // This is stored before ShowBitmap runs because the subclass overrides read this field and
        // return false while it is null.
        this.UIFactory = UIFactory;

        if (!ShowBitmap())
        {
            return false;
        }
        panel.AddControl(BitmapControl);
        return true;
    }
    protected override void OnDestroyPanel()
    {
        BitmapControl.DestroyBitmap();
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

  #region Implement ShowBitmap
  protected virtual bool ShowBitmap()
  {
    return false;
  }
  #endregion
}
