// Stand-in for the host application: the names under which workflows hand each other data.
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Keys of the data a workflow's args carry (GetData/SetData).</summary>
    public static class GCDataTypes
    {
        /// <summary>The report a workflow shows or saves (the key its args declare the Report under).</summary>
        public const string TYPE_REPORT = "Report";
    }
}
