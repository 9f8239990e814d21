// Stand-in for the host application: the stake result steps that show the stake report and name the staked point.
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// The stake result step (STAKE_SIMPLE_POINT_AND_LINE_RESULT, STAKE_ROAD_RESULT): hands back the stake name
    /// and code it was given, as its name and code boxes show them (no code: an empty box; no name: the job's
    /// next free point name after the last stake point name), and ends at once.
    /// </summary>
    public class StakeResultWorkflow : WorkflowBase
    {
        private readonly string nameKey;
        private readonly string codeKey;

        public StakeResultWorkflow(IWorkflowArgs args)
            : this(args, StakeMarkingWorkflowArgs.STAKE_NAME, StakeMarkingWorkflowArgs.STAKE_CODE)
        {
        }

        protected StakeResultWorkflow(IWorkflowArgs args, string nameKey, string codeKey)
            : base(args)
        {
            this.nameKey = nameKey;
            this.codeKey = codeKey;
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText(GetType().Name); }
        }

        internal override void OnStartRun()
        {
            string name = NLSmartString.SafeToString(Args.GetData(nameKey) as NLSmartString);
            if (string.IsNullOrEmpty(name))
            {
                name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(StakeMarkingWorkflowArgs.LastStakePointName.StringValue);
            }

            Args.SetData(nameKey, NLSmartString.FromFixedText(name));
            Args.SetData(codeKey, NLSmartString.FromFixedText(NLSmartString.SafeToString(Args.GetData(codeKey) as NLSmartString)));
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }
    }

    /// <summary>The stake marking report step (WF_TEXT_REPORT, WF_DIAGRAM_REPORT): the same, under the stake marking keys.</summary>
    public class StakeMarkResultWorkflow : StakeResultWorkflow
    {
        public StakeMarkResultWorkflow(IWorkflowArgs args)
            : base(args, StakeMarkingWorkflowArgs.STAKEMARK_STAKE_NAME, StakeMarkingWorkflowArgs.STAKEMARK_STAKE_CODE)
        {
        }
    }
}
