/*
 * Sets up a side-slope stakeout feature from a stakeout point, hinge location, azimuth, slope and
 * slope direction.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;

internal class StakeoutSetup : SideSlopeStakeoutFeature
{
    public StakeoutSetup(IGCPoint stakeoutPoint, NLLocation hingeLocation, double azimuth, double slope, SlopeDirectionType slopeDirection)
    {
        // Slope and direction go only to the helper, while the point, hinge and azimuth are also
        // stored on this object.
        stakeHelper = new StakeHelper_Hack(this, hingeLocation, azimuth, slope, slopeDirection);
        m_stakeoutPoint = stakeoutPoint;
        HingeLocation = hingeLocation;
        Azimuth = azimuth;
    }
}
