namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// A feature that stakes out a design point.
    /// </summary>
    public interface IStakeoutFeature
    {
        IGCPoint UnadjustedStakeoutPoint { get; }
    }
}
