namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names of the data that the feature set's workflows and tasks keep in their args.
    /// </summary>
    public static class FSetConstants
    {
        /// <summary>The path of the 3D view's d3dx file, removed when the 3D view workflow ends.</summary>
        public const string Show3DViewWorkflow_KEY_D3DX_FILE_PATH = "Show3DViewWorkflow_KEY_D3DX_FILE_PATH";

        /// <summary>The temporary line that the define temporary line task hands back.</summary>
        public const string DefineTempLineTask_KEY_LINEOBJECT_TEMP = "DefineTempLineTask_KEY_LINEOBJECT_TEMP";
    }
}
