/*
 * Panel task that shows one stake marking diagram as a centred, scaled bitmap. MarkingType chooses
 * both the task title and the bitmap; it is read from the StakePlacement setting unless a subclass
 * overrides it. OnCreatePanel stores the UI factory, creates the bitmap control and fills it
 * through UpdateBitmap, and OnDestroyPanel releases the bitmap.
 */
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class StakeMarkingBitmapTask : WorkflowPanelTask
{
    protected IGCBitmapControl bitmapControl;
    /// <summary>
    /// Assigned in OnCreatePanel just before bitmapControl, so the null check on bitmapControl in
    /// UpdateBitmap also guards use of this field.
    /// </summary>
    private IGCUIFactory m_UIf;

    protected override bool ShouldShowKeyboard
    {
        get
        {
            if (GetUIFactory().Application.IsWVGAUIMode)
                return false;
            return true;
        }
    }

    public override NLSmartString TaskName
    {
        get
        {
            // A marking type outside the three listed cases gives an empty title.
            switch (MarkingType)
            {
                case StakeoutSettingArgs.StakeMarkingTypes.kMarkGroundSurface:
                    return SCS900Strings.Item_StakePlacement_Ground;

                case StakeoutSettingArgs.StakeMarkingTypes.kMarkMeasuredPoint:
                    return SCS900Strings.Item_StakePlacement_MeasuredPt;

                case StakeoutSettingArgs.StakeMarkingTypes.kMarkTopOfStake:
                    return SCS900Strings.Item_StakePlacement_TopOfStake;

                default:
                    return NLSmartString.Empty;
            }
        }
    }


    public virtual StakeoutSettingArgs.StakeMarkingTypes MarkingType
    {
        // The stored integer is cast to the enum with no range check. The three subclasses
        // override this to pin a single type.
        get { return (StakeoutSettingArgs.StakeMarkingTypes)StakeoutSettingArgs.StakePlacement.IntValue; }
    }

    public StakeMarkingBitmapTask(IWorkflowArgs inArgs) : base(inArgs)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_UIf = UIFactory;
        bitmapControl = UIFactory.CreateAntennaBitmapControl();
        // If UpdateBitmap fails, the control is never added and panel creation reports false. In
        // this class that only happens when bitmapControl is null.
        if (!UpdateBitmap())
            return false;
        panel.AddControl(bitmapControl);

        return true;
    }

    protected override void OnDestroyPanel()
    {
        // bitmapControl is assigned only in OnCreatePanel, so this relies on the panel having been
        // created first.
        bitmapControl.DestroyBitmap();
        base.OnDestroyPanel();
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        bool isValid = base.OnValidateData(out errorMsg);
        return isValid;
    }

    /// <summary>
    /// The task has no action beyond showing the diagram, so it always succeeds.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }

    protected virtual bool UpdateBitmap()
    {
        if (bitmapControl != null)
        {
            // An unlisted marking type leaves the control without a new bitmap, but the control is
            // still centred and the method returns true.
            switch (MarkingType)
            {
                case StakeoutSettingArgs.StakeMarkingTypes.kMarkGroundSurface:
                    bitmapControl.SetBitmap(m_UIf.ScaleBitmap(SCS900Bitmaps.stakemarking_groundsurface), true, "");
                    break;
                case StakeoutSettingArgs.StakeMarkingTypes.kMarkMeasuredPoint:
                    bitmapControl.SetBitmap(m_UIf.ScaleBitmap(SCS900Bitmaps.stakemarking_measuredPoint), true, "");
                    break;
                case StakeoutSettingArgs.StakeMarkingTypes.kMarkTopOfStake:
                    bitmapControl.SetBitmap(m_UIf.ScaleBitmap(SCS900Bitmaps.stakemarking_topofStake), true, "");
                    break;
                default:
                    break;
            }

            bitmapControl.Alignment = StringAlignment.Center;
            return true;
        }

        return false;
    }
}
