// Stand-in for the host application: the road catch point model as a road stake out model.
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// Stakes the catch point of a side slope of the cross section it was made for. No road design is
    /// loaded in the stand-in: without a working slope there is no catch point and nothing to draw.
    /// </summary>
    public partial class RoadStakeCatchPointObjModel : IStakeoutRoadCatchPointModel
    {
        private readonly Dictionary<object, object> stakedAttributes = new Dictionary<object, object>();

        private IGCXSection XSection
        {
            get { return WorkingXSection as IGCXSection; }
        }

        public NLSmartString StakePtCode { get; set; }
        public NLSmartString StakePtName { get; set; }
        public FxlCodeAttribute FxlAttribute { get; set; }
        public StationPoint MeasuredStation { get; set; }
        public double MeasuredStationOffset { get; set; }

        double IStakeoutModel.TopOfStake { get; set; }

        IGCXSection IStakeoutRoadModel.WorkingXSection
        {
            get { return XSection; }
        }

        public StationPoint WorkingStation
        {
            get { return XSection != null ? new StationPoint(XSection.StationLoc, XSection.Station) : StationPoint.InvalidStationPoint; }
        }

        /// <summary>The cross section's plane does not carry the alignment's azimuth in the stand-in.</summary>
        public double WorkingStationAzimuth
        {
            get { return NLConstants.MissingValue; }
        }

        /// <summary>The hinge of the working slope on plan: the station location when the hinge is at offset 0.</summary>
        public NLLocation HingeLocation
        {
            get
            {
                IXSectionSlope slope = WorkingSlope as IXSectionSlope;
                if (slope == null || slope.HingePoint == null || XSection == null)
                {
                    return NLLocation.GetInvalidLoc();
                }
                return XSection.GetOffsetLoc(slope.HingePoint.xHingeLoc.x);
            }
        }

        object IStakeoutRoadCatchPointModel.WorkingSlope
        {
            get { return WorkingSlope; }
        }

        public global::Brimeto.SCS900.Framework.Data.Report GenerateReport(NLLocation measured)
        {
            return new global::Brimeto.SCS900.Framework.Data.Report(StakePtName ?? NLSmartString.Empty);
        }

        public object GetStakedPtAttribute(object key)
        {
            object value;
            return key != null && stakedAttributes.TryGetValue(key, out value) ? value : null;
        }

        public NLLocation GetStakeoutLoc(NLLocation measured)
        {
            return NLLocation.GetInvalidLoc();
        }

        public NLLocation GetCutFillLoc(NLLocation measured)
        {
            return NLLocation.GetInvalidLoc();
        }

        public bool IsPointStakeable(NLLocation measured)
        {
            return WorkingSlope != null && measured != null && measured.IsValid();
        }

        public bool IsSameSideAsHingePoint(NLLocation measured)
        {
            return false;
        }

        public bool IsSingleTieSlope()
        {
            return WorkingSlope is SingleNodeXSectionSlope;
        }

        public bool IsStakeoutPointInTolerance(NLLocation design, NLLocation measured, out double station, out double offset)
        {
            station = NLConstants.MissingValue;
            offset = NLConstants.MissingValue;
            return false;
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, IGCXSection crossSection)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, bool drawSlopes, NLLocation hinge)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, bool drawSlopes, bool drawHinge)
        {
            return new List<IMapObject>();
        }

        List<IMapObject> IStakeoutRoadModel.GetXSectionMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        List<IMapObject> IStakeoutRoadModel.GetXSectionMapObjects(NLLocation measured, IGCXSection crossSection, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }
    }
}
