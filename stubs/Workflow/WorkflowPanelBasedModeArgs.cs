// Stand-in for the host application: the data keys a panel-based workflow hands back in its args.
namespace Brimeto.SCS900.Framework.Workflow
{
    public static class WorkflowPanelBasedModeArgs
    {
        /// <summary>The position (an NLLocation) that the user keyed in.</summary>
        public const string DataInput = "DataInput";
    }
}
