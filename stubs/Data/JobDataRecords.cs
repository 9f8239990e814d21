// Stand-in for the host application: the job file's point and line records and its FXL code handler.
namespace Brimeto.SCS900.Data.JobData
{
    using System.Collections.Generic;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>A point record of the job file (the job's points are these).</summary>
    public abstract class GCJobPoint
    {
    }

    /// <summary>A line record of the job file (the job's lines are these).</summary>
    public abstract class GCJobPolyline
    {
        public abstract int PointCount { get; }

        public abstract IGCPoint GetPoint(int index);
    }

    /// <summary>The FXL codes and attributes kept with the job's records: what was set answers.</summary>
    public class FxlJobFileHandler
    {
        private readonly Dictionary<GCJobPolyline, string> lineCodes = new Dictionary<GCJobPolyline, string>();
        private readonly Dictionary<GCJobPoint, FxlCodeAttribute> pointAttributes = new Dictionary<GCJobPoint, FxlCodeAttribute>();

        public void SetPolyHeaderCode(GCJobPolyline line, string code)
        {
            lineCodes[line] = code;
        }

        public void SetPointAttribute(GCJobPoint point, FxlCodeAttribute attribute)
        {
            pointAttributes[point] = attribute;
        }

        /// <summary>The code of the line's header record, or an empty string.</summary>
        public string ReadCodeNameFromPolyHeaderRecord(GCJobPolyline line)
        {
            string code;
            return line != null && lineCodes.TryGetValue(line, out code) ? code : string.Empty;
        }

        /// <summary>The code and attributes of the point's record, or null.</summary>
        public FxlCodeAttribute ReadAttributeFromPointRecord(GCJobPoint point)
        {
            FxlCodeAttribute attribute;
            return point != null && pointAttributes.TryGetValue(point, out attribute) ? attribute : null;
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    using System;

    public class FXLDoubleAttribute : FXLAttribute
    {
        public double UserValue { get; set; }

        public int m_nPrecision { get; set; }

        public double GetUserValue()
        {
            return UserValue;
        }
    }

    public class FXLIntegerAttribute : FXLAttribute
    {
        public int UserValue { get; set; }

        public int GetUserValue()
        {
            return UserValue;
        }
    }

    public class FXLDateAttribute : FXLAttribute
    {
        public string UserTextValue { get; set; }

        public string GetUserTextValue()
        {
            return UserTextValue;
        }
    }

    public class FXLTimeAttribute : FXLAttribute
    {
        public DateTime UserValue { get; set; }

        public DateTime GetUserValue()
        {
            return UserValue;
        }
    }

    public class FXLPhotoAttribute : FXLAttribute
    {
        public string UserValue { get; set; }

        public string GetUserValue()
        {
            return UserValue;
        }
    }
}
