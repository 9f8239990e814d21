/*
 * Builds a side slope stakeout feature by handing the hinge, azimuth, slope and side to a helper,
 * then storing the point and setting the hinge and azimuth.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Navigation.Interfaces;
using Brimeto.SCS900.FeatureSet;

internal class StakeoutSideSlopeFeature : StakeoutPointSideSlopeFeature
{
    #region Public Constructors
    public StakeoutSideSlopeFeature(IGCPoint stakeoutPoint, NLLocation hingeLocation,
                                                double azimuth, double slope, SlopeDirectionType side)
    {
        // The helper receives this feature and every argument except stakeoutPoint.
        m_stakeHelper = new StakeHelper_Hack(this, hingeLocation, azimuth, slope, side);

        m_stakeoutPoint = stakeoutPoint;
        HingeLocation = hingeLocation;
        Azimuth = azimuth;
    }
    #endregion
}
