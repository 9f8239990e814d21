namespace Brimeto.SCS900.FeatureSet
{
    internal partial class AlignmentStakeoutFeature
    {
        /// <summary>
        /// The station cannot be stepped (new station asked for, or no interval or advance method
        /// set): the user picks the station to stake on the alignment.
        /// </summary>
        private void probeWarning()
        {
            OnClearStakeoutPoint();
        }

        /// <summary>Fixed interval staking starts from a station the user picks; false if cancelled.</summary>
        private bool ConfirmFixedInterval()
        {
            return OnClearStakeoutPoint();
        }

        /// <summary>
        /// The staked point was not saved. True: nothing is left to record for it, and a derived
        /// feature may move on to its next point.
        /// </summary>
        protected virtual bool IgnoredSaveStakeoutPoint()
        {
            return true;
        }
    }
}
