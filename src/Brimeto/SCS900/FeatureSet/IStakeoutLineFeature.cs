namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// A feature that stakes out along a line or alignment.
    /// </summary>
    public interface IStakeoutLineFeature : IStakeoutFeature
    {
        IGCAlignment Alignment { get; }

        double Station { get; }
    }
}
