/*
 * Stakes a catch point for one surveyed point against a fixed hinge, azimuth, slope and direction.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Collection;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

internal class StakeoutLinePoint : CatchPointStakeoutFeature
{
    public StakeoutLinePoint(IGCPoint point, NLLocation hingeLoc, double azimuth, double slope, SlopeDirectionType direction)
    {
        // The helper takes this object as its client but uses its own fixed hinge, azimuth and
        // slope.
        m_stakeHelper = new StakeHelper_Hack(this, hingeLoc, azimuth, slope, direction);
        HingeLocation = hingeLoc;
        Azimuth = azimuth;
        m_stakeoutPoint = point;
        CatchPointStakeModel = (new StakeoutCatchPointModel((IStakeoutPointLine) this, m_stakeoutPoint, false));
    }
}
