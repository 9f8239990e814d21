// Stand-in for the host application: what the COGO tasks pick on the map and the kinds their models know.
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using Brimeto.Notelib;

    /// <summary>The kinds of point a map pick may select (a mask).</summary>
    [Flags]
    public enum PointSelectionTypes : uint
    {
        None = 0,
        JobPoint = 1,
        ControlPoint = 2,
        DesignPoint = 4,
        UtilityNodeStation = 8,
    }

    /// <summary>An arc segment of a line.</summary>
    public interface IGCArcSegment : IGCSegment
    {
        /// <summary>The arc's centre.</summary>
        NLLocation RadiusPoint { get; }

        /// <summary>Whether the arc turns left.</summary>
        bool Left { get; }

        /// <summary>The station at the arc's end.</summary>
        double EndStation { get; }
    }

    /// <summary>A picked location that is not a stored point.</summary>
    public class LocationPoint : IGCPoint
    {
        public LocationPoint(NLLocation location)
            : this(location, string.Empty)
        {
        }

        public LocationPoint(NLLocation location, string name)
        {
            Location = location;
            Name = name;
        }

        public int LoadTimePoint { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public NLLocation Location { get; set; }

        public object this[Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute]
        {
            get { return null; }
        }

        public IShapeAttributeMap this[params Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute[] attributes]
        {
            get { return new ShapeAttributeMap(); }
        }

        public IGCShapeObjectDocument OwnerDocument
        {
            get { return null; }
        }

        public Brimeto.SCS900.Framework.Data.SQLite.IGCShapeLayer GetLayer()
        {
            return null;
        }

        public System.Drawing.Color GetColor()
        {
            return System.Drawing.Color.Empty;
        }

        public bool IsControlPoint()
        {
            return false;
        }

        public bool IsStakeoutPoint()
        {
            return false;
        }

        public bool IsVisible()
        {
            return true;
        }

        public double DistanceFrom(NLLocation loc)
        {
            return Location.Inverse(loc);
        }

        public NLSmartString ToSmartString()
        {
            return NLSmartString.FromFixedText(ToString());
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>Line widths of the map, in pixels.</summary>
    public enum LineThickness
    {
        LineThicknessThin = 1,
        LineThicknessThick = 3,
        LineThicknessTouch = 6,
    }
}

namespace Brimeto.SCS900.Framework.Application
{
    /// <summary>The names of the handheld platform.</summary>
    public static class WinMo_App
    {
        public const string c_WinMo_App_Name = "WinMo";
    }
}

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Keys of the args of the host's own workflows.</summary>
    public static class WorkflowParameterKey
    {
        public const string WORKFLOW_PARAM_REPORT = "WORKFLOW_PARAM_REPORT";
        public const string WORKFLOW_PARAM_ICONHELP_LIST = "WORKFLOW_PARAM_ICONHELP_LIST";
    }
}

namespace Brimeto.SCS900
{
    /// <summary>Keys and names the host shares with the feature set.</summary>
    public static partial class Constants
    {
        public const string REF_PRO_NAME = "REF_PRO_NAME";
        public const string WORKFLOW_ACTION_PARAM = "WORKFLOW_ACTION_PARAM";
        public const string CONTROL = "CONTROL";
        public const string CURR_MAP_KEY = "CURR_MAP_KEY";

        /// <summary>The separator of the fields of a machine list line.</summary>
        public const string Comma = ",";

        /// <summary>Joins two texts with a space ("Left Cut").</summary>
        public const string C_StakeNumberSpaceTemplate = "{0} {1}";
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>Keys of what the map context holds while points are created.</summary>
    public static class SCS900ContextData
    {
        public const string SCS900CONTEXTDATA_ACTIVEALIGNMENT = "SCS900CONTEXTDATA_ACTIVEALIGNMENT";
        public const string SCS900CONTEXTDATA_FEATURETYPE = "SCS900CONTEXTDATA_FEATURETYPE";
        public const string SCS900CONTEXTDATA_NEWLINESTRING_ACTIVE = "SCS900CONTEXTDATA_NEWLINESTRING_ACTIVE";
        public const string SCS900CONTEXTDATA_POINTCREATION_DISPLAYOFFSET = "SCS900CONTEXTDATA_POINTCREATION_DISPLAYOFFSET";
        public const string SCS900CONTEXTDATA_SELECTEDFEATURE = "SCS900CONTEXTDATA_SELECTEDFEATURE";
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using Brimeto.Notelib;

    /// <summary>The job as the map searches it: the stand-in job holds no DXF lines.</summary>
    public partial class SCS900ShapeObjectDB : Brimeto.SCS900.Framework.Application.IShapeObjectDB
    {
        public void GetClosestDxfLinePoint(double x, double y, double searchRadius, out NLLocation closestLocation, out double closestDistance)
        {
            closestLocation = null;
            closestDistance = double.MaxValue;
        }
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>The open job's file.</summary>
    public interface IGCJobDocument
    {
        string FileName { get; }
    }

    /// <summary>The road file open with the job.</summary>
    public interface IGCShapeRoadDocument
    {
        int ContextId { get; }

        /// <summary>Whether the road file was made by this application (only those are editable).</summary>
        bool IsSCS900Road();

        /// <summary>Writes the road file.</summary>
        void SaveRoadFile();
    }

    /// <summary>The job's file as the start or a test names it; the document its points belong to (kept in the job, editable).</summary>
    public partial class GCJobDocument : IGCJobDocument, Brimeto.SCS900.Framework.Data.IGCShapeObjectDocument
    {
        public string FileName { get; set; } = string.Empty;

        public GCDocumentType DocumentType
        {
            get { return GCDocumentType.Office; }
        }

        public bool IsReadOnly()
        {
            return false;
        }
    }

    public partial class SCS900ShapeObjectDB
    {
        /// <summary>The open job (its file name is empty until set).</summary>
        public GCJobDocument JobDocument { get; } = new GCJobDocument();

        /// <summary>The open road file, or null when none is open.</summary>
        public IGCShapeRoadDocument RoadDocument { get; set; }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    using Brimeto.Notelib;

    /// <summary>A line of the job seen as an alignment, for the checks before its points get elevations.</summary>
    public partial class SCS900PolyAlignment : Brimeto.SCS900.Data.DataManagement.GCAlignment, IGCAlignment
    {
        public SCS900PolyAlignment(IGCPolyline polyLine)
            : base(polyLine)
        {
        }

        /// <summary>True when a point of the line has no elevation.</summary>
        public bool AlignmentHas2DPoint()
        {
            for (int i = 0; PolyLine != null && i < PolyLine.PointCount; i++)
            {
                NLLocation location = PolyLine.GetPoint(i).Location;
                if (location == null || NLConstants.IsMissingValue(location.z))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>True when the design surface lies under the line (never without a surface).</summary>
        public bool HasDesignUnderneathAlignment(bool wholeLine, IDesignSurface surface)
        {
            return false;
        }
    }
}
