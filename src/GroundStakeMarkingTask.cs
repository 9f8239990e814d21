/*
 * Stake marking tab fixed to the ground surface diagram. MarkingType ignores the StakePlacement
 * setting, so the base class picks the ground title and bitmap.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;

internal class GroundStakeMarkingTask : StakeMarkingBitmapTask
{
    public GroundStakeMarkingTask(IWorkflowArgs inArgs)
        : base(inArgs)
    {

    }

    public override NLSmartString TaskName
    {
        get
        {
            return base.TaskName;
        }
    }

    /// <summary>
    /// This fixed type drives both the base TaskName switch and UpdateBitmap.
    /// </summary>
    public override StakeoutSettingArgs.StakeMarkingTypes MarkingType
    {
        get { return StakeoutSettingArgs.StakeMarkingTypes.kMarkGroundSurface; }
    }
}
