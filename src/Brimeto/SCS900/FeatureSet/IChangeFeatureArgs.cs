namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names the feature that a change or stack request asks for.
    /// </summary>
    public interface IChangeFeatureArgs
    {
        FEATURE_TYPE FeatureID { get; }
    }
}
