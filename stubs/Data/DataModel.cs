// Stand-in for the host application: types of Brimeto.SCS900.DataModel.
namespace Brimeto.SCS900.DataModel
{
    public partial class BaseStakeoutModel
    {
    }

    public partial class AlignmentSelectionModel
    {
    }

    public partial class CheckReportDataModel
    {
    }

    public partial class BaseLineCogoModel
    {
    }

    public partial class RoadSelectionModel : AlignmentSelectionModel
    {
    }

    public partial class StakeoutCatchPointModel
    {
    }

    public partial class CheckMeasurement
    {
    }

    public partial class BasePositionMapModel
    {
    }

    public partial class OffsetPointsFromLineModel
    {
        public enum PointCreationType
        {
            Offset,
            Interval,
        }
    }

    public partial interface IPlaneSurfaceGenerator
    {
    }

    public partial interface IPlaneSurfaceGenerationCancelEvent
    {
    }

}
