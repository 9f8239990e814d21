/*
 * Collects shared names and small types used elsewhere. Two static classes hold string constants
 * used as field names for offset and offset-line data. Two enums for stake and line options sit
 * outside the namespace. Inside it are an enum for where a point's elevation comes from and a
 * struct holding a manhole point record.
 */
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Device.Configuration;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Device.MapElements;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.DataModel.SurveyPointDataModel;
using Brimeto.SCS900.PointFilter;
using Brimeto.SCS900.Framework.Position;

/// <summary>
/// Any code looking fields up by these names depends on the exact text, so changing a value changes
/// the key it matches.
/// </summary>
internal static class OffsetFieldNames
{
    public const string OffsetMethodName = "OffsetMethod";
    public const string OffsetDirectionName = "OffsetDirection";
    public const string FacingPointName = "FacingPoint";
    public const string HOffsetName = "HOffset";
    public const string VOffsetName = "VOffset";
    public const string RecordPointName = "RecordPoint";

    public const string HasDisplayedName = "HasDisplayed";
    public const string ReferencePointName = "ReferencePoint";
    public const string UseElevationFrom2ndShot = "UseElevationFrom2ndShot";
}

/// <summary>
/// The four generic options take ordinals 0 to 3, followed by four compass boundary points taking 4
/// to 7.
/// </summary>
internal enum StakeOption
{
    FirstOption,
    SecondOption,
    ThirdOption,
    FourthOption,
    BoundaryPointEast,
    BoundaryPointWest,
    BoundaryPointSouth,
    BoundaryPointNorth,
}

internal static class OffsetLineFieldNames
{
    public const string OffsetLineDirectionName = "OffsetLineDirection";
    public const string HOffsetLineName = "HOffsetLine";
    public const string VOffsetLineName = "VOffsetLine";

    public const string VOffsetLineDistName = "VOffsetLineDist";
    public const string VOffsetLineSlopeName = "VOffsetLineSlope";
    public const string VOffsetLineFormatName = "VOffsetLineFormat";
    public const string RecordPointLineName = "RecordPointLine";

    public const string PreviousPointsName = "PreviousPoints";
}

internal enum LineOption
{
    Expand,
    Shrink,
}

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The values take 0 to 3 in declaration order: key_in, ignore_elevation, extract_from_point,
    /// extract_from_surface.
    /// </summary>
    public enum GetPointElevationType
    {
        key_in,
        ignore_elevation,
        extract_from_point,
        extract_from_surface,
    }

    /// <summary>
    /// As a struct, this is copied on assignment and when passed by value, so changing a copy
    /// leaves the original record unchanged.
    /// </summary>
    public struct ManholePtInfo
    {
        public string Name;
        public NLSmartString DescriptionSuffix;
        public NLLocation MeasuredLocation;
        public IDeviceData MeasuredPosRawData;

        public string CheckDesignPointName;
    }
}
