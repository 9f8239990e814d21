using Brimeto.SCS900.FeatureSet;

/// <summary>
/// Keys of the point in direction tasks that stand in the global namespace.
/// </summary>
internal static class Constants
{
    /// <summary>The key of the point in direction model; PointInDirectionTask2 reads it under this key.</summary>
    public const string PointInDirectionModelKey = WorkflowData.FAR_POINT_IN_DIRECTION_MODEL;
}
