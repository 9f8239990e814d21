namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A feature that selects a reference line; the feature started after it keeps the selection.
    /// </summary>
    public interface ISelectReferenceLine
    {
    }
}
