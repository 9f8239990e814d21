// Stand-in for the host application: types of Brimeto.SCS900.Framework.Model.
namespace Brimeto.SCS900.Framework.Model
{
    public partial interface ICogoModel
    {
    }

    public partial interface IStakeoutModel
    {
    }

    public partial interface ICheckModel
    {
    }

    public partial interface IStakeoutCatchPointModel
    {
    }

    public partial interface IManholeInspectionModel
    {
    }

    public partial class ManholeInspectionModel
    {
        public enum ManholeType
        {
            ConcentricCylinder,
            ConcentricJunctionBox,
            EccentricCylinder,
            EccentricJunctionBox,
            JunctionBoxConcentric,
            JunctionBoxEccentric,
            ManholeCylinderConcentric,
            ManholeCylinderEccentric,
        }
        public enum MeasurementState
        {
            MOVEMENT,
            Measured,
        }
        public enum MeasurementType
        {
            Build,
            ManualPoint,
            PointMeasurementAuto,
        }
    }

    public partial class RoadStakeOffsetObject
    {
    }

    public partial class SlopeBasedRoadStakeOffsetObject : RoadStakeOffsetObject
    {
    }

    public partial class RoadStakeCatchPointCustomTieObjModel
    {
    }

    public partial class RoadStakeCatchPointObjModel
    {
    }

    public partial class HorizontalOffset
    {
    }

    public partial class BaseRoadStakeFeatureObjModel
    {
    }

    public partial class ComputeTotalDistanceModel
    {
    }

    public partial class GenerateContoursModel
    {
    }

    public partial class IntersectionOfLinesModel
    {
        public enum Mode
        {
            LineLineMode,
            PointPointMode,
        }
    }

    public enum RoadStakeOffsetType
    {
        AdjacentSegment,
        DualSeperatedSegments,
        FeatureSlope,
        Basic,
        Slope,
        VOffset,
        HOR,
        SLOPE,
        OFFSETV,
    }

    public partial class AdjacentSegmentBasedRoadFeatureOffsetObject : RoadStakeOffsetObject
    {
    }

    public partial class DualSegmentsBasedRoadFeatureOffsetObject : RoadStakeOffsetObject
    {
    }

    public partial class RoadElevationObject
    {
    }

    public partial class VOffsetBasedRoadStakeOffsetObject : RoadStakeOffsetObject
    {
    }

    public partial class OutcomeDefinitions
    {
        public enum Outcome
        {
            USE_CALCULATED_ELEVATION,
            USE_CUSTOM_ELEVATION,
        }
    }

    public partial class ModeDefinitions
    {
        public enum Mode2
        {
            ELEV,
            Elevation,
            IGNORE,
            OFFSET_V,
            SLOPE,
            Slope,
            VOffset,
        }
    }

    public partial interface IStakeoutRoadFeatureModel : IStakeoutRoadModel
    {
    }

    public partial interface IStakeoutRoadCatchPointModel : IStakeoutRoadModel
    {
    }

    public partial interface IStakeoutRoadSurfaceModel : IStakeoutRoadModel
    {
    }

    public partial interface IStakeoutCatchPointFeature
    {
        IStakeoutCatchPointModel CatchPointModel { get; }
    }

}
