/*
 * Computes stakeout geometry for a side slope hung from a hinge. It builds cut and fill slope
 * models from point or line slope settings and converts between plan coordinates and a
 * cross-section frame of signed offset and elevation. From these it finds slope stake and catch
 * point positions. Hinge, azimuth, direction and the side test come from the feature client
 * through virtual members that subclasses replace. The slopes are built lazily by
 * CheckAndReinitSlop, and GetStakePosOnXS and GetCatchPoint both go from plan to cross-section,
 * apply the chosen slope, then traverse back to plan.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class StakeHelper : IStakeHelper
    {
        private const double UninitValue = NLConstants.MissingValue;

        private IStakeHelperFeatureClient _stakeHelperFeatureClient;

        /// <summary>
        /// Slope models in the cross-section frame; null until built, or when settings disable them
        /// or the hinge is missing.
        /// </summary>
        protected SingleNodeXSectionSlope m_cutSlope = null;
        protected SingleNodeXSectionSlope m_fillSlope = null;

        public StakeHelper(IStakeHelperFeatureClient feature)
        {
            _stakeHelperFeatureClient = feature;
        }

        public double CutSlopeAzimuth
        {
            get
            {
                CheckAndReinitSlop();
                return m_cutSlope.GetSlopeAzimuth();
            }
        }

        public double FillSlopeAzimuth
        {
            get
            {
                CheckAndReinitSlop();
                return m_fillSlope.GetSlopeAzimuth();
            }
        }

        public virtual double Azimuth
        {
            get { return _stakeHelperFeatureClient.Azimuth; }
        }

        public virtual NLLocation HingeLocation
        {
            get { return _stakeHelperFeatureClient.HingeLocation; }
        }

        protected virtual SlopeDirectionType SlopeDirection
        {
            get { return _stakeHelperFeatureClient.Direction; }
        }

        protected virtual bool IsOnLeftSide(NLLocation loc)
        {
            return _stakeHelperFeatureClient.LocationIsOnLeft(loc);
        }

        /// <summary>
        /// Rebuilds when either slope is null, so a slope disabled by settings makes the rebuild
        /// run on every call.
        /// </summary>
        private void CheckAndReinitSlop()
        {
            if (m_cutSlope == null || m_fillSlope == null)
                ReInitSlopes();
        }

        public virtual void ReInitSlopes()
        {
            NLLocation hingeLocation = _stakeHelperFeatureClient.HingeLocation;
            if (hingeLocation == null)
            {
                m_cutSlope = m_fillSlope = null; // Clear m_cutSlope and m_fillSlope Because this cannot do anything.
                return;
            }
            // Using Point Slopes Parameter.
            bool useCutSlope = PointSideSlopeArgs.UseCutSlope.BoolValue;
            bool useFillSlope = PointSideSlopeArgs.UseFillSlope.BoolValue;
            double dCutSlope = PointSideSlopeArgs.CutSlope.DoubleValue;
            double dFillSlope = PointSideSlopeArgs.FillSlope.DoubleValue;
            // Point settings are read first and replaced by the line settings when the client is
            // not a point feature.
            if (!_stakeHelperFeatureClient.ForPoint)
            {
                // Using LinearFeature Slopes Parameters.
                useCutSlope = LineSideSlopeArgs.UseCutSlope.BoolValue;
                useFillSlope = LineSideSlopeArgs.UseFillSlope.BoolValue;
                dCutSlope = LineSideSlopeArgs.CutSlope.DoubleValue;
                dFillSlope = LineSideSlopeArgs.FillSlope.DoubleValue;
            }
            // if Not using cutslope, clear m_cutslope
            m_cutSlope = useCutSlope ? m_cutSlope : null;
            // if Not using fillslope, clear m_fillslope
            m_fillSlope = useFillSlope ? m_fillSlope : null;
            // Both slopes start at offset 0 and the hinge elevation; the fill grade is negated,
            // e.g. a fill setting of 0.5 is stored as -0.5.
            if (useCutSlope)
                m_cutSlope = new SingleNodeXSectionSlope(
                    SCS900Strings.Lbl_Cut,
                    new HingePoint(new NLLocation(0.0, _stakeHelperFeatureClient.HingeLocation.z)),
                    dCutSlope,
                    SlopeType.Cut,
                    SlopeDirection
                    );
            if (useFillSlope)
                m_fillSlope = new SingleNodeXSectionSlope(
                    SCS900Strings.Lbl_Fill,
                    new HingePoint(new NLLocation(0.0, _stakeHelperFeatureClient.HingeLocation.z)),
                    -dFillSlope,
                    SlopeType.Fill,
                    SlopeDirection
                    );
        }

        /// <summary>
        /// Projects loc onto the line through the hinge along az by intersecting that line with the
        /// perpendicular through loc, then measures from the hinge to that foot. A left-side point
        /// 3 along az gives -3. Returns UninitValue when LineXLine finds no intersection.
        /// </summary>
        private double DistToPlanPoint(NLLocation loc, NLLocation hingeLocation, double az)
        {
            NLLocation oldOrigin;
            if (!NLMath.LineXLine(hingeLocation, az, loc, NLMath.Mod2PI(az - Math.PI / 2), out oldOrigin))
                return UninitValue;

            double lateralOffset = oldOrigin.Inverse(hingeLocation);
            if (IsOnLeftSide(loc))
                lateralOffset *= -1;
            return lateralOffset;
        }

        public NLLocation ConvertPlanCoordsToXS(NLLocation loc)
        {
            return ConvertPlanCoordsToXS(loc, HingeLocation, Azimuth);
        }

        public NLLocation ConvertPlanCoordsToXS(NLLocation loc, NLLocation hingeLocation, double az)
        {
            // The signed offset goes in x and the point elevation in both y and z, since y is
            // elevation in the cross-section frame.
            return new NLLocation(DistToPlanPoint(loc, hingeLocation, az), loc.z, loc.z);
        }

        public NLLocation ConvertXSCoordsToPlan(NLLocation loc)
        {
            if (!NLLocation.IsNullOrInvalid(HingeLocation) && !NLLocation.IsNullOrInvalid(loc))
            {
                // For a left-running slope the offset is laid opposite the azimuth; x is the
                // offset and y the elevation.
                double az = SlopeDirection == SlopeDirectionType.Left ? NLMath.Mod2PI(Azimuth - Math.PI) : Azimuth;

                NLLocation hingeEstablishPos = HingeLocation.Traverse2D(az, loc.x);
                return new NLLocation(hingeEstablishPos.x, hingeEstablishPos.y, loc.y);
            }
            return NLLocation.GetInvalidLoc();
        }

        public SingleNodeXSectionSlope GetSlope(NLLocation loc)
        {
            CheckAndReinitSlop();
            // Fill is chosen when no cut slope exists, or when the point is at or below the hinge
            // and a fill slope exists. Otherwise cut is chosen. E.g. with hinge z 100 and both
            // slopes, z 98 gives fill and z 102 gives cut.
            return m_cutSlope == null || (loc.z <= HingeLocation.z && m_fillSlope != null) ? m_fillSlope : m_cutSlope;
        }

        public bool GetCatchPoint(NLLocation loc, out NLLocation xsLoc)
        {
            return GetCatchPoint(loc, 0, out xsLoc);
        }

        public bool GetStakePosOnXS(NLLocation loc, out NLLocation xsLoc)
        {
            xsLoc = NLLocation.GetInvalidLoc();//making return with invalid location
            if (NLConstants.IsMissingValue(loc.x) || NLConstants.IsMissingValue(loc.y))
                return false;

            CheckAndReinitSlop();

            double dist = DistToPlanPoint(loc, HingeLocation, Azimuth);

            // A point on the side opposite the slope direction is clamped to offset 0 at the
            // hinge.
            if ((dist < 0.0 && SlopeDirection == SlopeDirectionType.Right)
                || (dist > 0.0 && SlopeDirection == SlopeDirectionType.Left))
            {
                dist = 0;
            }
            if (dist == UninitValue || GetSlope(loc).SlopeXOffset(dist, out xsLoc))
            {
                // The slope offset is laid along Azimuth by its magnitude, with the slope
                // elevation there as height.
                xsLoc = HingeLocation.Traverse3D(Azimuth, Math.Abs(xsLoc.x), xsLoc.y);
                return true;
            }
            return false;
        }

        public bool GetCatchPoint(NLLocation loc, double dAngle, out NLLocation xsLocOnPlan)
        {
            if (HingeLocation.z == UninitValue)
            {
                xsLocOnPlan = NLLocation.GetInvalidLoc();
                return false;
            }

            // The offset is 0 when no stake method is set, the single value for AlignmentSingle,
            // and the dual value for any other method; it is skipped when the point elevation is
            // missing.
            double vertOffset = 0.0;
            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                vertOffset = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.AlignmentSingle
                                        ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                                        : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

            //compare the point to be staken with the slope line
            var vertOffsetToNail = (loc.z == UninitValue) ? new NLLocation(loc.x, loc.y, loc.z) : new NLLocation(loc.x, loc.y, loc.z + vertOffset);

            double oldLateralOffset = DistToPlanPoint(vertOffsetToNail, HingeLocation, Azimuth);

            // A point opposite the slope direction catches at the hinge itself.
            if ((oldLateralOffset < 0 && SlopeDirection == SlopeDirectionType.Right) || (oldLateralOffset > 0 && SlopeDirection == SlopeDirectionType.Left))
            {
                xsLocOnPlan = HingeLocation;
                return true;
            }

            NLLocation hingeVLocation = ConvertPlanCoordsToXS(vertOffsetToNail);

            // Intersects the chosen slope with the ground at the point's cross-section position
            // using dAngle; this fails when the result is not a valid location.
            if (!((BasedXSectionSlope)GetSlope(vertOffsetToNail)).SlopeXGround(hingeVLocation, dAngle, out hingeVLocation) || (!hingeVLocation.IsValid()))
            {
                xsLocOnPlan = NLLocation.GetInvalidLoc();
                return false;
            }

            var convertPoslocOnVLoc = HingeLocation.Traverse2D(Azimuth, Math.Abs(hingeVLocation.x));

            xsLocOnPlan = new NLLocation(convertPoslocOnVLoc.x, convertPoslocOnVLoc.y, hingeVLocation.y);
            return true;
        }
    }
}
