// Stand-in for the host application: argument keys that the host and the feature set's workflows share.
namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Keys of workflow data that the host passes to a workflow and reads back from it.</summary>
    public static class CrossDataKeys
    {
        /// <summary>The object-type mask of the points to offer (a uint).</summary>
        public const string IGCSRSID = "CrossDataKeys.IGCSRSID";

        /// <summary>True when points without a position in plan (elevation only) are offered too.</summary>
        public const string HasPointExcludeModelOutFlag = "CrossDataKeys.HasPointExcludeModelOutFlag";

        /// <summary>The point selected (an IGCPoint).</summary>
        public const string SelectedPoint = "CrossDataKeys.SelectedPoint";
    }
}
