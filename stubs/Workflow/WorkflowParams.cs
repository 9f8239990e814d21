// Stand-in for the host application: names of the data a caller hands a workflow through its args.
namespace Brimeto.SCS900.Framework.Workflow
{
    public static class WorkflowParams
    {
        public const string WFP_AntennaMeasureMode = "WorkflowParams.WFP_AntennaMeasureMode";
        public const string WFP_ForceQuickReleaseToAsk = "WorkflowParams.WFP_ForceQuickReleaseToAsk";
        public const string WFP_ForceRestasisOnBaseToAsk = "WorkflowParams.WFP_ForceRestasisOnBaseToAsk";
        public const string WFP_TaskLogger = "WorkflowParams.WFP_TaskLogger";
    }
}
