// Stand-in for the host application: the road selection of the road stake out features (Stakeout_Roadway_Selection, WORKFLOW_TYPE_CREATE_STAKEOUT_ROAD_CATCHPOINT_MODEL).
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// The host's road selection. Its args are the road settings (the features cast them, BaseStakeoutRoadFeature.cs:128,
    /// 909) and hold what the selection left there: the cross-section it works on and the catch point model it made,
    /// which the catch point feature reads, without running it, after each selection (StakeoutRoadCatchPointFeature.cs:106-114,
    /// 157-160). Run, it ends at once, accepted.
    /// </summary>
    public class StakeoutRoadSelectionWorkflow : WorkflowBase
    {
        public StakeoutRoadSelectionWorkflow(StakeoutRoadSettingWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("StakeoutRoadSelectionWorkflow"); }
        }

        internal override void OnStartRun()
        {
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
        }
    }
}
