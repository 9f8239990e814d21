/*
 * Declares the contract for a stake helper. It offers read-only main, cut-slope and fill-slope
 * azimuths and a hinge location, slope lookup, stake and catch point queries on a cross section,
 * and conversion both ways between plan and cross-section coordinates.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    public interface IStakeHelper
    {
        double Azimuth
        {
            get;
        }

        NLLocation HingeLocation
        {
            get;
        }

        SingleNodeXSectionSlope GetSlope(NLLocation loc);
        bool GetStakePosOnXS(NLLocation loc, out NLLocation xsLoc);
        bool GetCatchPoint(NLLocation loc, double dAngle, out NLLocation xsLocOnPlan);

        void ReInitSlopes();
		NLLocation ConvertPlanCoordsToXS(NLLocation loc);
		NLLocation ConvertXSCoordsToPlan(NLLocation loc);

       double CutSlopeAzimuth
       {
           get;
       }

       double FillSlopeAzimuth
       {
           get;
       }
    }
}
