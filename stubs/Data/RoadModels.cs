// Stand-in for the host application: road stake out models (offsets and custom tie slopes on a cross-section).
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>How the horizontal offset of a road stake point is taken.</summary>
    public enum StakeHorizontalOffset
    {
        Fixed,
        Random,
        Horizontal,
        HORIZONTAL,
        Left,
        NONE,
    }

    /// <summary>Which way the stations of a road run on the screen (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation).</summary>
    public enum StakeStationOrientation
    {
        ForwardInDirectionOfChainage,
    }

    /// <summary>A custom tie slope model: a slope from a hinge point (the feature point) of one cross-section, with its offset.</summary>
    public partial class RoadStakeCatchPointCustomTieObjModel : RoadStakeCatchPointObjModel, IStakeoutRoadCatchPointModel
    {
        public NLLocation HingeLocation
        {
            get { return FeaturePoint?.Location ?? NLLocation.GetInvalidLoc(); }
        }

        object IStakeoutRoadCatchPointModel.WorkingSlope
        {
            get { return WorkingSlope; }
        }

        public NLSmartString StakePtCode { get; set; }

        public NLSmartString StakePtName { get; set; }

        public double TopOfStake { get; set; }

        public FxlCodeAttribute FxlAttribute { get; set; }

        public StationPoint WorkingStation
        {
            get { return WorkingXSection == null ? null : new StationPoint(WorkingXSection.StationLoc, WorkingXSection.Station); }
        }

        /// <summary>
        /// The azimuth of the working cross-section, to the right of the alignment: the feature measures ahead and
        /// back square to it (BaseStakeoutRoadFeature.cs:1381-1396, ComputeAheadOrBack's dXSectionAngle).
        /// </summary>
        public double WorkingStationAzimuth
        {
            get
            {
                XSectionPlane plane = WorkingXSection == null ? null : WorkingXSection.XSectionPlane as XSectionPlane;
                return plane == null ? NLConstants.MissingValue : NLMath.Mod2PI(plane.Azimuth + System.Math.PI / 2);
            }
        }

        public StationPoint MeasuredStation { get; set; }

        public double MeasuredStationOffset { get; set; }

        private RoadStakedPoint staked;

        /// <summary>The stake report of the measured position against the catch point computed from it, as a staked road point's.</summary>
        public global::Brimeto.SCS900.Framework.Data.Report GenerateReport(NLLocation measured)
        {
            staked = new RoadStakedPoint(this, measured);
            return staked.GenerateReport(measured);
        }

        public object GetStakedPtAttribute(object attribute)
        {
            return staked == null ? null : staked.GetStakedPtAttribute(attribute);
        }

        /// <summary>
        /// The catch point: where the tie slope from the hinge meets the ground at the measured position (taken
        /// level across the working cross-section); invalid where the slope does not reach it beyond the hinge.
        /// </summary>
        public NLLocation GetStakeoutLoc(NLLocation measured)
        {
            NLLocation ground;
            NLLocation crossing;
            var slope = SlopeAt(measured) as BasedXSectionSlope;
            if (slope == null || WorkingXSection == null || !WorkingXSection.XSectionPlane.MapPointOntoXSection(measured, out ground)
                || !slope.SlopeXGround(ground, 0.0, out crossing))
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation plan = WorkingXSection.GetOffsetLoc(crossing.x);
            return new NLLocation(plan.x, plan.y, crossing.y);
        }

        /// <summary>A position is stakeable where the tie slope meets the ground at it.</summary>
        public bool IsPointStakeable(NLLocation measured)
        {
            return GetStakeoutLoc(measured).IsValid();
        }

        /// <summary>The slope the position is staked on: of a cut and fill tie, the fill at or below the hinge where there is one, else the cut.</summary>
        private IXSectionSlope SlopeAt(NLLocation measured)
        {
            var tie = WorkingSlope as CutFillXSectionSlope;
            if (tie == null)
            {
                return WorkingSlope;
            }

            bool belowHinge = measured != null && tie.HingePoint != null && measured.z <= tie.HingePoint.xHingeLoc.y;
            return tie.CutSlope == null || (belowHinge && tie.FillSlope != null) ? tie.FillSlope : tie.CutSlope;
        }

        public NLLocation GetCutFillLoc(NLLocation measured)
        {
            return NLLocation.GetInvalidLoc();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, IGCXSection crossSection)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, bool showAll, NLLocation tangent)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, bool showAll, bool showTangent)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCXSection crossSection, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public bool IsStakeoutPointInTolerance(NLLocation design, NLLocation measured, out double station, out double offset)
        {
            station = NLConstants.MissingValue;
            offset = NLConstants.MissingValue;
            return false;
        }

        /// <summary>Whether the location lies on the hinge's side of the alignment, seen in the working cross-section.</summary>
        public bool IsSameSideAsHingePoint(NLLocation location)
        {
            NLLocation onSection;
            return WorkingSlope != null && WorkingSlope.HingePoint != null && WorkingXSection != null
                && WorkingXSection.XSectionPlane.MapPointOntoXSection(location, out onSection)
                && onSection.x * WorkingSlope.HingePoint.xHingeLoc.x > 0;
        }

        public bool IsSingleTieSlope()
        {
            return WorkingSlope != null;
        }
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.UI;

    /// <summary>A road feature (a point of a cross-section) to stake, with the offset applied to it.</summary>
    public partial class BaseRoadStakeFeatureObjModel : BaseRoadStakeObjModel, IStakeoutRoadFeatureModel
    {
        public NLSmartString StakePtCode { get; set; }

        public NLSmartString StakePtName { get; set; }

        public double TopOfStake { get; set; }

        public FxlCodeAttribute FxlAttribute { get; set; }

        public StationPoint WorkingStation
        {
            get { return WorkingXSection == null ? null : new StationPoint(WorkingXSection.StationLoc, WorkingXSection.Station); }
        }

        public double WorkingStationAzimuth { get; set; }

        public StationPoint MeasuredStation { get; set; }

        public double MeasuredStationOffset { get; set; }

        private RoadStakedPoint staked;

        /// <summary>The stake report of the measured position against the feature point, as a staked road point's.</summary>
        global::Brimeto.SCS900.Framework.Data.Report IStakeoutModel.GenerateReport(NLLocation measured)
        {
            staked = new RoadStakedPoint(this, measured);
            return staked.GenerateReport(measured);
        }

        public object GetStakedPtAttribute(object attribute)
        {
            return staked == null ? null : staked.GetStakedPtAttribute(attribute);
        }

        /// <summary>
        /// The feature point's location, or, with a fixed horizontal offset (SelectRoadFeatureOffsetWorkflow): by the adjacent segment,
        /// the point that offset away from the feature point along the segment's line and grade, towards its far end; by a grade, the
        /// point that offset across the road at the station, away from the centreline on the feature's side, its elevation changed by
        /// the grade (rise over run) times the offset. No other offsets are worked out in the stand-in.
        /// </summary>
        public NLLocation GetStakeoutLoc(NLLocation measured)
        {
            var graded = OffsetObj as SlopeBasedRoadStakeOffsetObject;
            var plane = WorkingXSection == null ? null : WorkingXSection.XSectionPlane as XSectionPlane;
            NLLocation across;
            if (FeaturePoint != null && graded != null && plane != null && graded.HorizontalOffset.HorizontalOffsetType == StakeHorizontalOffset.Fixed
                && plane.MapPointOntoXSection(FeaturePoint.Location, out across))
            {
                double outward = NLMath.Mod2PI(plane.Azimuth + (across.x < 0 ? -System.Math.PI : System.Math.PI) / 2);
                return FeaturePoint.Location.Traverse3D(outward, graded.FixedHorizontalOffset, graded.Slope * graded.FixedHorizontalOffset);
            }

            var adjacent = OffsetObj as AdjacentSegmentBasedRoadFeatureOffsetObject;
            if (FeaturePoint == null || adjacent == null || adjacent.AdjacentSegment == null || adjacent.HorizontalOffset.HorizontalOffsetType != StakeHorizontalOffset.Fixed)
            {
                return FeaturePoint == null ? NLLocation.GetInvalidLoc() : FeaturePoint.Location;
            }

            NLLocation from = FeaturePoint.Location, end1 = adjacent.AdjacentSegment.Point1.Location, end2 = adjacent.AdjacentSegment.Point2.Location;
            NLLocation far = from.Inverse(end1) > from.Inverse(end2) ? end1 : end2;
            double azimuth, length = from.Inverse(far, out azimuth), offset = adjacent.FixedHorizontalOffset;
            return from.Traverse3D(azimuth, offset, (far.z - from.z) * offset / length);
        }

        public bool IsPointStakeable(NLLocation measured)
        {
            return FeaturePoint != null;
        }

        public NLLocation GetDualProjStakeoutLoc(NLLocation measured)
        {
            return NLLocation.GetInvalidLoc();
        }

        public void GetHorzAndVertOffsets(NLLocation measured, out double horizontal, out double vertical)
        {
            horizontal = NLConstants.MissingValue;
            vertical = NLConstants.MissingValue;
        }

        public bool IsDualSegmentOffsetApplied()
        {
            return OffsetObj is DualSegmentsBasedRoadFeatureOffsetObject;
        }

        public bool IsGuideLineOffsetValid(NLLocation measured, out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        public bool IsRandomOffsetApplied()
        {
            return OffsetObj != null && OffsetObj.HorizontalOffset != null && OffsetObj.HorizontalOffset.HorizontalOffsetType == StakeHorizontalOffset.Random;
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, IGCXSection crossSection)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCXSection crossSection, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public bool IsStakeoutPointInTolerance(NLLocation design, NLLocation measured, out double station, out double offset)
        {
            station = NLConstants.MissingValue;
            offset = NLConstants.MissingValue;
            return false;
        }
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.UI;

    /// <summary>A road object to stake on a cross-section.</summary>
    public class BaseRoadStakeObjModel
    {
        /// <summary>What the cross-section view draws of it: the stand-in draws nothing.</summary>
        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCUIFactory factory, bool showAll)
        {
            return new List<IMapObject>();
        }

        /// <summary>Whether the object of that kind (start point, end point, segment) is selected.</summary>
        public virtual bool IsObjectValid(SelectionRoadObjType type)
        {
            return false;
        }

        /// <summary>Picks the object of that kind nearest the tapped location: nothing is drawn to pick from in the stand-in.</summary>
        public virtual void SelectObjectOnNewMousePosition(NLLocation location, SelectionRoadObjType type, object tolerance)
        {
        }

        public virtual void SelectNextObject(object type)
        {
        }

        public virtual void SelectPreviousObject(object type)
        {
        }
    }

    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel
    {
    }

    /// <summary>A catch point of a road made of horizontal and vertical alignments: its tie slope, offset and elevation are defined by the user.</summary>
    public class RoadStakeHalValCatchPointObjModel : RoadStakeCatchPointObjModel
    {
        public RoadStakeHalValCatchPointObjModel(IXSectionSlope slope, IGCXSection crossSection)
            : base(crossSection)
        {
            WorkingSlope = slope;
            WorkingXSection = crossSection;
        }

        public RoadStakeOffsetObject DefinedOffset { get; private set; }

        public RoadElevationObject DefinedElevation { get; private set; }

        public void ApplyOffsetAndElevation(RoadStakeOffsetObject offset, RoadElevationObject elevation)
        {
            DefinedOffset = offset;
            DefinedElevation = elevation;
        }

        public void ModifySlope(IXSectionSlope slope)
        {
            WorkingSlope = slope;
        }
    }

    public partial class RoadStakeOffsetObject
    {
        public double FixedHorizontalOffset
        {
            get { return HorizontalOffset == null ? 0.0 : HorizontalOffset.FixedHorizontalOffset; }
        }
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;

    public partial class DesignRoadStakeFeatureObjModel
    {
        /// <summary>The offset is valid once a feature point of the cross-section is selected.</summary>
        public bool IsOffsetValid(out bool segmentMidSelected)
        {
            segmentMidSelected = false;
            return FeaturePoint != null;
        }
    }

    /// <summary>A road feature the user defines on a cross-section by a start point and an end point.</summary>
    public abstract class BaseCustomRoadStakeFeatureObjModel : BaseRoadStakeFeatureObjModel
    {
        protected BaseCustomRoadStakeFeatureObjModel(IGCXSection crossSection)
        {
            WorkingXSection = crossSection;
        }

        public IGCPoint CustomStartPoint { get; set; }

        public IGCPoint CustomEndPoint { get; set; }

        public ShapeOffsetType CustomSegmentOffsetType { get; set; }

        public double CustomSegmentOffset { get; set; }

        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            switch (type)
            {
                case SelectionRoadObjType.SRSPOINT_START_POINT:
                    return CustomStartPoint != null;
                case SelectionRoadObjType.SRSPOINT_END_POINT:
                    return CustomEndPoint != null;
                default:
                    return false;
            }
        }
    }

    /// <summary>A custom road feature: a segment picked between the start and end points.</summary>
    public class CustomRoadStakeFeatureObjModel : BaseCustomRoadStakeFeatureObjModel
    {
        public CustomRoadStakeFeatureObjModel(IGCXSection crossSection)
            : base(crossSection)
        {
        }

        public IGCSegment CustomSegment { get; set; }

        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            return type == SelectionRoadObjType.SRSPOINT_SEGMENT ? CustomSegment != null : base.IsObjectValid(type);
        }
    }

    /// <summary>A custom road feature: the segment from the start point to the end point.</summary>
    public class CustomSegmentRoadStakeFeatureObjModel : BaseCustomRoadStakeFeatureObjModel
    {
        public CustomSegmentRoadStakeFeatureObjModel(IGCXSection crossSection)
            : base(crossSection)
        {
        }
    }

    /// <summary>Stakes a surface of a road made of horizontal and vertical alignments only, at an elevation and offset.</summary>
    public class RoadStakeHalValSurfaceObjModel : RoadStakeSurfaceObjModel
    {
        public RoadStakeHalValSurfaceObjModel(RoadElevationObject elevation, RoadStakeOffsetObject offset, IGCXSection crossSection)
            : base(elevation, offset, crossSection)
        {
        }
    }
}
