/*
 * Fill-side tab of the catch-point bitmap workflow, built like the cut tab. The name gets the Fill
 * label, and ShowBitmap loads the scaled fill image for the selected stake type. Batter rails
 * alone also check the selected traveler type to choose between two images.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System.Drawing;
using Brimeto.SCS900.Framework.WorkflowArgs;

class  FillCatchPointBitmapTask : CatchPointBitmapTask
{
    public FillCatchPointBitmapTask(IWorkflowArgs args)
        : base(args)
    { }

    #region INotePanelTask 成员

    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get {
            return NLSmartString.FromFixedText("@0 @1", base.TaskName, SCS900Strings.Lbl_Fill); }
    }

    #endregion

    #region Implement ShowBitmap
    protected override bool ShowBitmap()
    {
      // If the control or the factory is null, the tab gets no control, since OnCreatePanel adds
      // the control only when this returns true.
      if (BitmapControl == null)
      {
        return false;
      }
      if (UIFactory == null)
      {
        return false;
      }
        switch (StakeoutType) 
        {
            case (StakeoutCatchPointSettingWorkflowArgs.StakeType.SINGLE_STAKE):
                {
                    BitmapControl.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.stakemark_singlestake_fill), true, "bg");
                    break;
                }
            case (StakeoutCatchPointSettingWorkflowArgs.StakeType.DUAL_STAKE):
                {
                    BitmapControl.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.stakemark_dualstake_fill), true, "bg");
                    break;
                }
            case (StakeoutCatchPointSettingWorkflowArgs.StakeType.BATTER_RAIL):
                {
                    // A TAPE traveler uses the v2 fill image. Every other traveler value,
                    // including values outside the enum, uses the standard batter-rail fill image.
                    if (StakeoutCatchPointSettingWorkflowArgs.SelectedCPBatterRailTravelerType.IntValue == (int)StakeoutCatchPointSettingWorkflowArgs.TravelType.TAPE)
                    {
                        BitmapControl.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.stakemark_batterrail_fill_v2), true, "bg");
                    }
                    else
                    {
                        BitmapControl.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.stakemark_batterrail_fill), true, "bg");
                    }
        
                    break;
                }
            // Unknown stake types set no image, but the method still returns true, so the control
            // is centred and added.
            default:
                break;
        }

        BitmapControl.Alignment = StringAlignment.Center;
        return true;
    }
 
    #endregion
}
