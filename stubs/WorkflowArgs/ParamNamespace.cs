// Stand-in for the host application: the namespace of parameter helpers that EnterInstrumentHeightWorkflow imports (none of its types is used).
namespace Brimeto.SCS900.Framework.WorkflowArgs.Param
{
    /// <summary>Holds the namespace in the assembly (an empty namespace does not exist there).</summary>
    internal static class NamespaceAnchor
    {
    }
}
