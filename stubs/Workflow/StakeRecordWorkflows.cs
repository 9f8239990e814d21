// Stand-in for the host application: the stake out steps that ask for the top of stake (FOOTPRINT) and name the staked point (StakeoutRecordPrompt, StakeoutRecordPromptWithDiagram).
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Shows one box for the elevation of the top of the stake. Accept hands what the user entered back
    /// in FootprintWorkflowArgs.FOOTPRINT_ARG_Vertical_OFFSET as a double; an empty box hands back the
    /// missing value (no top of stake).
    /// </summary>
    public class FootprintWorkflow : WorkflowBase
    {
        private GCExpandablePanel panel;
        private GCEditableTextControl topOfStakeControl;

        public FootprintWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("FootprintWorkflow"); }
        }

        public override IGCExpandablePanel CurrentPanel
        {
            get { return panel; }
        }

        internal override void OnStartRun()
        {
            panel = new GCExpandablePanel();
            topOfStakeControl = new GCEditableTextControl { LabelText = SCS900Strings.Item_StakePlacement_TopOfStake };
            panel.AddControl(topOfStakeControl);
        }

        internal override void OnUserAccept()
        {
            double topOfStake;
            try
            {
                topOfStake = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).FromString(topOfStakeControl.ValueText.ToString());
            }
            catch (NLSmartStringException e)
            {
                // No number: the error shows and the step stays open.
                ShowErrorMessage(e.SmartMessage);
                return;
            }

            Args.SetData(FootprintWorkflowArgs.FOOTPRINT_ARG_Vertical_OFFSET, topOfStake);
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }
    }

    /// <summary>
    /// Names the staked point: hands back the job's next free point name (after the last stake point
    /// name) in ReviewEditStakePointNameWorkflowArgs.StakedPtNameOut and ends at once.
    /// </summary>
    public class StakeoutRecordPromptWorkflow : WorkflowBase
    {
        public StakeoutRecordPromptWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("StakeoutRecordPromptWorkflow"); }
        }

        internal override void OnStartRun()
        {
            string name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(StakeMarkingWorkflowArgs.LastStakePointName.StringValue);
            Args.SetData(ReviewEditStakePointNameWorkflowArgs.StakedPtNameOut, NLSmartString.FromFixedText(name));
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

    /// <summary>
    /// The road stake report (Stakeout_Report, Stakeout_Diagram_Report): the stake result step under the
    /// WorkflowArgNames keys; the code box starts empty and keeps the code it is handed.
    /// </summary>
    public class StakeoutRoadReportWorkflow : StakeResultWorkflow
    {
        public StakeoutRoadReportWorkflow(IWorkflowArgs args)
            : base(args, WorkflowArgNames.STAKEOUT_POINT_NAME, WorkflowArgNames.STAKEOUT_POINT_CODE)
        {
            Args.SetData(WorkflowArgNames.STAKEOUT_POINT_CODE, NLSmartString.Empty);
        }
    }
}
