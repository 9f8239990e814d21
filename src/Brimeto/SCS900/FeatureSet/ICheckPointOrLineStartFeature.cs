namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// A feature that checks against a point or the start of a line.
    /// </summary>
    public interface ICheckPointOrLineStartFeature
    {
        IGCShapeObject CheckObject { get; }
    }
}
