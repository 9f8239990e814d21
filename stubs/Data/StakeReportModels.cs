// Stand-in for the host application: the report kinds of the stake out models, and the road models that report a staked road point.
namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>Which report a model makes: the one shown while picking, the final one, or a cut/fill report.</summary>
    public enum ReportType
    {
        ViewReport,
        FinalReport,
        CUT_FILL,
    }

    /// <summary>Stakes a road feature of a cross section.</summary>
    public partial class DesignRoadStakeFeatureObjModel : BaseRoadStakeFeatureObjModel
    {
        public DesignRoadStakeFeatureObjModel(global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection)
        {
            CrossSection = crossSection;
        }

        public global::Brimeto.SCS900.Framework.Data.IGCXSection CrossSection { get; private set; }

        /// <summary>The report of a staked road point: no road design is loaded in the stand-in, so it has no lines.</summary>
        public global::Brimeto.SCS900.Framework.Data.Report GenerateReport(global::Brimeto.SCS900.Framework.Data.IGCPoint stakedPoint)
        {
            return new global::Brimeto.SCS900.Framework.Data.Report(global::Brimeto.Notelib.NLSmartString.Empty);
        }
    }

    public partial class RoadStakeCatchPointObjModel
    {
        /// <summary>The report of a staked road catch point: no road design is loaded in the stand-in, so it has no lines.</summary>
        public global::Brimeto.SCS900.Framework.Data.Report GenerateReport(global::Brimeto.SCS900.Framework.Data.IGCPoint stakedPoint)
        {
            return new global::Brimeto.SCS900.Framework.Data.Report(global::Brimeto.Notelib.NLSmartString.Empty);
        }
    }

    /// <summary>Stakes a road surface at an elevation and offset of a cross section.</summary>
    public partial class RoadStakeSurfaceObjModel : global::Brimeto.SCS900.DataModel.BaseStakeoutModel
    {
        public RoadStakeSurfaceObjModel(RoadElevationObject elevation, RoadStakeOffsetObject offset, global::Brimeto.SCS900.Framework.Data.IGCXSection crossSection)
        {
            Elevation = elevation;
            Offset = offset;
            CrossSection = crossSection;
        }

        public RoadElevationObject Elevation { get; private set; }
        public RoadStakeOffsetObject Offset { get; private set; }
        public global::Brimeto.SCS900.Framework.Data.IGCXSection CrossSection { get; private set; }
    }
}

namespace Brimeto.SCS900.DataModel
{
    /// <summary>A feature that stakes a point on a line (a hinge, azimuth and slope).</summary>
    public partial interface IStakeoutPointLine
    {
    }
}
