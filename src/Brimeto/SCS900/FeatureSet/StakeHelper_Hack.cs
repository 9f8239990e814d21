/*
 * Stakes against a hinge, azimuth, direction and single grade fixed at construction, in place of
 * values read from the feature client and slope settings. Both slopes are built in the constructor
 * and ReInitSlopes does nothing, so the base class's lazy rebuild never replaces them.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;  

namespace Brimeto.SCS900.FeatureSet
{
    public class StakeHelper_Hack : StakeHelper
    {
        private readonly double _hackAzimuth;
        private readonly NLLocation _hackHingeLoc;
        private readonly SlopeDirectionType _felackSlopeDirection;

        public StakeHelper_Hack(IStakeHelperFeatureClient slopeStaker, NLLocation hingeLoc, double dHingeAzimuth, double dSlope, SlopeDirectionType eType)
            : base(slopeStaker)
        {
            _hackHingeLoc = hingeLoc;
            _hackAzimuth = dHingeAzimuth;
            _felackSlopeDirection = eType;
            Hack_InitSlopes(dSlope);
        }

        public override double Azimuth
        {
            get { return _hackAzimuth; }
        }

        public override NLLocation HingeLocation
        {
            get { return _hackHingeLoc; }
        }

        protected override SlopeDirectionType SlopeDirection
        {
            get { return _felackSlopeDirection; }
        }

        public override void ReInitSlopes()
        {
            //Do nothing.
        }

        /// <summary>
        /// Cut and fill share one hinge at offset 0 and the hinge elevation; fill takes the negated
        /// grade, e.g. 1.5 gives cut 1.5 and fill -1.5.
        /// </summary>
        private void Hack_InitSlopes(double dSlope)
        {
            m_cutSlope = m_fillSlope = null;
            HingePoint hinge = new HingePoint(new NLLocation(0.0, _hackHingeLoc.z));
            m_cutSlope = new SingleNodeXSectionSlope(SCS900Strings.Lbl_Cut, hinge, dSlope, SlopeType.Cut, _felackSlopeDirection);
            m_fillSlope = new SingleNodeXSectionSlope(SCS900Strings.Lbl_Fill, hinge, -dSlope, SlopeType.Fill, _felackSlopeDirection);
        }

        protected override bool IsOnLeftSide(NLLocation loc)
        {
            if (_hackHingeLoc == null)
                return true;

            // Tests the side against a 100-unit line from the hinge at right angles to the
            // azimuth, first turned by π for a left-running slope; a null hinge counts as left.
            NLMath.SideType sAzimuth = NLMath.GetSideOfLine(loc, _hackHingeLoc, _hackHingeLoc.Traverse2D((SlopeDirection == SlopeDirectionType.Left ? NLMath.Mod2PI(_hackAzimuth + Math.PI) : _hackAzimuth) + Math.PI / 2, 100.0D));
            return sAzimuth == NLMath.SideType.Left;
        }
    }
}
