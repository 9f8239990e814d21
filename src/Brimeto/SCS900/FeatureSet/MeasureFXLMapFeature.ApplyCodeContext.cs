using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature
    {
        /// <summary>
        /// The feature and the shape (measured point or line) that ApplyFxlCode gives a code to.
        /// </summary>
        private sealed partial class ApplyCodeContext
        {
            public ApplyCodeContext(MeasureFXLMapFeature owner, IGCShapeObject shape)
            {
                Owner = owner;
                Shape = shape;
            }

            public MeasureFXLMapFeature Owner { get; }

            public IGCShapeObject Shape { get; }
        }
    }
}
