// Stand-in for the host application: choice values of the data layer that the features pass.
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>How a measured point is named.</summary>
    public enum PointNameTypes
    {
        NONE,
        Normal,
        SYSTEM,
        LINE_POINT,
        CurvePoint,
        CurrentPointNameType,
    }
}

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>Whether a road surface is staked at the set interval or at random stations.</summary>
    public enum StakeIntervalMode
    {
        StandardMode,
        RandomMode,
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    public enum SupportedUtilityLineType
    {
        GenericPipeLine,
        GenericConduitLine,
        GenericDuctLine,
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>How a measured line's points are grouped (SaveObjectWorkflowArgs.LineDataGroup).</summary>
    public enum ProcessLineType
    {
        Unknow,
        LinePointSequence,
        StockpilePointSequence,
    }

    /// <summary>The data group a saved line goes into (SaveObjectWorkflowArgs.LineDataGroup).</summary>
    public enum DataGroup
    {
        TSLine = 2,
        SurfaceLine = 3,
        VolumeBoundaryLine,
        OuterBoundaryLine,
    }
}

namespace Brimeto.SCS900.DataModel
{
    /// <summary>The items a stake report shows.</summary>
    [System.Flags]
    public enum ReportItems : uint
    {
        ReportItem_None = 0,
        ReportItem_StakingTolerance = 1,
        ReportItem_TargetNE = 2,
        ReportItem_IsOnTol = 4,
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    public enum SegmentType
    {
        Line,
        Arc,
    }

    public static class StakeoutConstants
    {
        /// <summary>The name prefix of staked catch points.</summary>
        public const string STAKED_CP_PREFIX = "CP";
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The kind of a job shape record.</summary>
    public enum jobSHAPE
    {
        jobPOINT,
        jobLINE,
    }

    /// <summary>How a job point was coded.</summary>
    public enum jobPointCodeType
    {
        NONE,
        SIDESHOT,
    }

    /// <summary>The kind of a measured topo point.</summary>
    public enum TP_PointType
    {
        FEATURE,
        SURFACE,
    }

    /// <summary>A rectangular utility node (junction box): its size, turn and entrance.</summary>
    public interface IGCUtilityNodeJunctionBox : IGCUtilityNodePoint
    {
        double Thickness { get; }
        double Width { get; }
        double Length { get; }
        double Orientation { get; }
        new double? XYTolerance { get; }
        bool CenterEntrance { get; }
        double CenterDiatance { get; }
        double CenterAngle { get; }
    }

    /// <summary>A round utility node (manhole): its diameter and entrance.</summary>
    public interface IGCUtilityNodeManhole : IGCUtilityNodePoint
    {
        double Diameter { get; }
        double Orientation { get; }
        new double? XYTolerance { get; }
        double CenterDiatance { get; }
    }
}

namespace Brimeto.SCS900.DataModel
{
    /// <summary>Extra items of a stake report.</summary>
    [System.Flags]
    public enum StakeoutReportItems : uint
    {
        none = 0,
        sideSlope = 0x100,
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A segment of the host's drawing geometry (named by the feature set's using aliases only).</summary>
    public class DSegment
    {
    }

    /// <summary>A point of the host's drawing geometry (named by the feature set's using aliases only).</summary>
    public class NLPoint
    {
    }
}

namespace Brimeto.SCS900.Data.Settings
{
    /// <summary>The data settings namespace (named by the feature set's using aliases only).</summary>
    internal static class NamespaceAnchorDataSettings
    {
    }
}

namespace Brimeto.SCS900.Framework.UI
{
    /// <summary>The kind of a UI element (named by the feature set's using aliases only).</summary>
    public enum UIElementType
    {
        None,
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Names of the application's installable options (asked through IApplication.IsOptionInstalled).</summary>
    public static class SCS900Option
    {
        public const string SCS900StakeOutMachineGuidance = "SCS900StakeOutMachineGuidance";
    }

    /// <summary>Names of the application's feature options (asked through IApplication.IsOptionInstalled).</summary>
    public static class OptionConstants
    {
        public const string MT_ADVANCED_OPTIONS_FEAT_NAME = "MT_ADVANCED_OPTIONS_FEAT_NAME";
    }

    /// <summary>Naming of the points the stake out features store.</summary>
    public static class IFBManager
    {
        public const string STAKEPOINT_NAME_PREFIX = "STK";
    }
}

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>The cache of the GNSS coverage map: what was put in it.</summary>
    public class GCCoverageMapCache
    {
        private static readonly GCCoverageMapCache cache = new GCCoverageMapCache();
        private readonly System.Collections.Generic.List<object> entries = new System.Collections.Generic.List<object>();

        public static GCCoverageMapCache Cache
        {
            get { return cache; }
        }

        public void Add(object entry)
        {
            entries.Add(entry);
        }

        public bool IsEmpty()
        {
            return entries.Count == 0;
        }

        public void Clear()
        {
            entries.Clear();
        }
    }
}

namespace Brimeto.SCS900.Resources
{
    /// <summary>Names of the application's shared map layers.</summary>
    public static class SCS900Resources
    {
        public const string klSelectedAlignment = "klSelectedAlignment";
    }
}

namespace Brimeto.SCS900.Framework
{
    /// <summary>The remote assistance program: the stand-in never runs it.</summary>
    public static class BrimetoAssistant
    {
        public static bool IsRunning
        {
            get { return false; }
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The design object a checked point refers to.</summary>
    public struct JOB_VCL_OBJ_REF
    {
        public System.Guid gObject;
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The values written on a stake: the cut or fill from the mark to the design.</summary>
    public static class StakeReportCalculation
    {
        /// <summary>
        /// The mark is the top of the stake when one was given (else the measured ground); the value is the
        /// vertical distance from the mark to the design, a cut when the design lies below the mark.
        /// </summary>
        public static void ComputeStakeMarkingValues(double measuredElev, double designElev, double topOfStakeElev,
            ref double stakeMark, ref double stakeMarkOff, ref bool cutMark, ref double stakeMarkElevation)
        {
            double mark = topOfStakeElev > -9.99e+26 ? topOfStakeElev : measuredElev;
            stakeMarkElevation = mark;
            stakeMark = System.Math.Abs(designElev - mark);
            stakeMarkOff = 0.0;
            cutMark = designElev < mark;
        }
    }
}
