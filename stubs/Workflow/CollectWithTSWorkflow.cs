// Stand-in for the host application: the workflow that takes one shot with the total station (WF_COLLECT_WITH_TS).
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Takes a shot with the instrument (the shot a test or the start handed it) and hands it to its
    /// caller in CollectWithTSWorkflowArgs.NewShotDataHandle; with no shot it is cancelled.
    /// </summary>
    public class CollectWithTSWorkflow : WorkflowBase
    {
        public CollectWithTSWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("CollectWithTSWorkflow"); }
        }

        internal override void OnStartRun()
        {
            TSShotData shot;
            if (!InstrumentsInterface.TheInstruments.TakeShot(out shot))
            {
                Finish(WorkflowResult.Cancelled);
                return;
            }

            Args.SetData(CollectWithTSWorkflowArgs.NewShotDataHandle, shot);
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
}
