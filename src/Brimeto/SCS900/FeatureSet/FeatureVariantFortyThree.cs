namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Selects the design element to stake. The measure features that follow it start the last
    /// used device (see BaseMeasureFeature.Activate); it needs a job open.
    /// </summary>
    internal class FeatureVariantFortyThree : BaseFeature
    {
        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.FEATURE_STAKE_SELECT_DESIGN_ELEMENT; }
        }

        public override bool Activate(IFeature pPreviousMode)
        {
            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            IsCancelled = !EnsureJobOpen();
            return !IsCancelled;
        }
    }
}
