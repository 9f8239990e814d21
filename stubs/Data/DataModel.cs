// Stand-in for the host application: types of Brimeto.SCS900.DataModel.
namespace Brimeto.SCS900.DataModel
{
    public partial class BaseStakeoutModel
    {
    }

    public partial class AlignmentSelectionModel : BaseCogoModel
    {
    }

    /// <summary>What a check report tells about the design point.</summary>
    public interface ICheckReportDataModel
    {
        string DesignPointName { get; }
    }

    public partial class CheckReportDataModel : ICheckReportDataModel
    {
    }

    public partial class BaseLineCogoModel
    {
    }

    public partial class RoadSelectionModel : AlignmentSelectionModel
    {
    }

    /// <summary>Stakes the catch point of a slope from a line: a stake on a line (station and offset).</summary>
    public partial class StakeoutCatchPointModel : StakeoutPointOrLineDataModel
    {
        /// <summary>The catch point is worked out from the slope, not a design point: it has no name of its own (the stake names it).</summary>
        protected override string DesignName
        {
            get { return null; }
        }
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

    /// <summary>Makes a plane surface over an area and saves it as a surface file.</summary>
    public partial interface IPlaneSurfaceGenerator
    {
        /// <summary>True when the area has a centre (the map extents were not empty).</summary>
        bool IsCenterLocValid { get; }

        void SetCenterCoordinate(double northing, double easting);

        bool SaveSurfaceToTTM(string filePath, IPlaneSurfaceGenerationCancelEvent cancelEvent, out global::Brimeto.Notelib.NLSmartString errorMessage);
    }

    public partial interface IPlaneSurfaceGenerationCancelEvent
    {
    }

}
