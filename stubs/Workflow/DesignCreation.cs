// Stand-in for the host application: the names of task variables and the callback a create-design workflow shares with its caller.
namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Called by the create-design task once the design exists; false keeps the task open.</summary>
    public delegate bool OnDesignCreatedEventHandler(WorkflowPanelTask sender);

    /// <summary>Keys of the data a workflow's tasks share through SetData/GetData.</summary>
    public static class WFTaskVariableNames
    {
        public const string DesignCreatedEventHandler = "WFTaskVariableNames.DesignCreatedEventHandler";
        public const string WOMigrationStatusInformation = "WFTaskVariableNames.WOMigrationStatusInformation";
    }
}
