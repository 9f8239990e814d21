// Stand-in for the host application: the workflows that take one shot with the total station (WF_COLLECT_WITH_TS, and the measure steps Measure, MeasureWorkflow, TS_SHOT_COLLECTION and TS_TARGET_SETUP_ELEVATION).
using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Takes a shot with the instrument (the shot a test or the start handed it) and hands it to its
    /// caller under the key each caller of these steps reads (CollectWithTSWorkflowArgs.NewShotDataHandle,
    /// MeasureArgs.LastTSShot, SaveObjectWorkflowArgs.ShotData, WorkflowArgs.WORKFLOW_ARG_SHOT_DATA,
    /// DataID.RECORDSHOT_TSSHOTDATA, TargetSetupElevationArgs.MeasuredData); with no shot it is cancelled.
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
            Args.SetData(MeasureArgs.LastTSShot, shot);
            Args.SetData(SaveObjectWorkflowArgs.ShotData, shot);
            Args.SetData(Brimeto.SCS900.Framework.WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_SHOT_DATA, shot);
            Args.SetData(DataID.RECORDSHOT_TSSHOTDATA, shot);
            Args.SetData(TargetSetupElevationArgs.MeasuredData, shot);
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
