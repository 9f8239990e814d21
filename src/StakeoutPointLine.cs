/*
 * Sets up a catch-point stakeout of one point along a line from a start location at a given
 * azimuth. The stake helper is built first, then the point, hinge and azimuth, and the data model
 * last, once those values are set.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.DataModel;

internal class StakeoutPointLine : StakeoutCatchPointFeature
{
    public StakeoutPointLine(IGCPoint pointToStake, NLLocation lineStart, double azimuth, double slopeDistance, SlopeDirectionType slopeDirection)
    {
        // initialize the hack here
        stakeHelper = new StakeHelper_Hack(this, lineStart, azimuth, slopeDistance, slopeDirection);

        m_stakeoutPoint = pointToStake;
        HingeLocation = lineStart;
        Azimuth = azimuth;

        // Initialize the Line stakeout model
        PointDataModel = new StakeoutCatchPointModel(this, m_stakeoutPoint, true);
    }
}
