// Stand-in for the host application: the stake out licensing step (STAKEOUT_DESIGN_LICENSING), which refuses.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>The stake out licence check: the stand-in holds no licence, so it always ends cancelled.</summary>
    public class StakeoutLicensingWorkflow : WorkflowBase
    {
        public StakeoutLicensingWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("StakeoutLicensingWorkflow"); }
        }

        internal override void OnStartRun()
        {
            Finish(WorkflowResult.Cancelled);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }
    }
}
