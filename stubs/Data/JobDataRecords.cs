// Stand-in for the host application: the job file's point and line records and its FXL code handler.
namespace Brimeto.SCS900.Data.JobData
{
    using System.Collections.Generic;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>A point record of the job file (the job's points are these).</summary>
    public abstract class GCJobPoint
    {
        /// <summary>Drops the record's cached record type, so that it is read again.</summary>
        public void ResetPointRecTypeLoadFlag()
        {
        }
    }

    /// <summary>A line record of the job file (the job's lines are these).</summary>
    public abstract class GCJobPolyline
    {
        public abstract int PointCount { get; }

        public abstract int SegmentCount { get; }

        /// <summary>Whether the line closes on its first point.</summary>
        public bool Closed { get; set; }

        /// <summary>Whether the line was measured in the job (not imported design data).</summary>
        public bool JobSurveyData { get; set; } = true;

        public abstract object this[Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute attribute] { get; }

        public abstract IGCPoint GetPoint(int index);

        public abstract IGCSegment GetSegment(int index);

        public bool IsJobSurveyData()
        {
            return JobSurveyData;
        }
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

        /// <summary>Writes the code into the line's header record.</summary>
        public void AddFxlCodeToPolyHeaderRecord(GCJobPolyline line, string code)
        {
            if (line != null)
            {
                lineCodes[line] = code ?? string.Empty;
            }
        }

        /// <summary>Writes the code and attributes into the point's record.</summary>
        public void AddFxlCodeToPointRecord(GCJobPoint point, FxlCodeAttribute attribute)
        {
            if (point != null)
            {
                pointAttributes[point] = attribute;
            }
        }

        /// <summary>Replaces the code and attributes of the point's record.</summary>
        public void EditFxlCodeToPointRecord(GCJobPoint point, FxlCodeAttribute attribute)
        {
            AddFxlCodeToPointRecord(point, attribute);
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    using System;

    public class FXLDoubleAttribute : FXLAttribute
    {
        private double defaultValue;
        private bool hasDefault;

        public double UserValue { get; private set; }

        /// <summary>Decimals the value shows with (negative: none taken from an entry yet).</summary>
        public int m_nPrecision { get; set; } = -1;

        public int m_nDefaultPrecision { get; set; }

        public double m_dDefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; hasDefault = true; }
        }

        public double m_dMinValue { get; set; } = double.MinValue;

        public double m_dMaxValue { get; set; } = double.MaxValue;

        public override AttributeType Type()
        {
            return AttributeType.Double;
        }

        public bool IsDefaultValueEmpty()
        {
            return !hasDefault;
        }

        /// <summary>True when a lower or upper limit was set.</summary>
        public bool HasValuelimit()
        {
            return m_dMinValue > double.MinValue || m_dMaxValue < double.MaxValue;
        }

        public double GetUserValue()
        {
            return UserValue;
        }

        public void SetUserValue(double value)
        {
            UserValue = value;
            HasUserValue = true;
        }
    }

    public class FXLIntegerAttribute : FXLAttribute
    {
        private int defaultValue;
        private bool hasDefault;

        public int UserValue { get; private set; }

        public int m_nDefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; hasDefault = true; }
        }

        public int m_nMinValue { get; set; } = int.MinValue;

        public int m_nMaxValue { get; set; } = int.MaxValue;

        public override AttributeType Type()
        {
            return AttributeType.Integer;
        }

        public bool IsDefaultValueEmpty()
        {
            return !hasDefault;
        }

        /// <summary>True when a lower or upper limit was set.</summary>
        public bool HasValuelimit()
        {
            return m_nMinValue > int.MinValue || m_nMaxValue < int.MaxValue;
        }

        public int GetUserValue()
        {
            return UserValue;
        }

        public void SetUserValue(int value)
        {
            UserValue = value;
            HasUserValue = true;
        }
    }

    public class FXLDateAttribute : FXLAttribute
    {
        public DateTime UserValue { get; private set; }

        /// <summary>True when the date is filled in with today's.</summary>
        public bool m_bAutoGenerate { get; set; }

        public override AttributeType Type()
        {
            return AttributeType.Date;
        }

        /// <summary>The form a date is entered in (the culture's short date pattern).</summary>
        public string GetDateLabel()
        {
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        public string GetAutoGeneratedDate()
        {
            return DateTime.Now.ToShortDateString();
        }

        public string GetUserTextValue()
        {
            return HasUserValue ? UserValue.ToShortDateString() : string.Empty;
        }

        public void SetUserValue(DateTime value)
        {
            UserValue = value.Date;
            HasUserValue = true;
        }
    }

    public class FXLTimeAttribute : FXLAttribute
    {
        public DateTime UserValue { get; private set; }

        /// <summary>True when the time is filled in with the time now.</summary>
        public bool m_bAutoGenerate { get; set; }

        public override AttributeType Type()
        {
            return AttributeType.Time;
        }

        /// <summary>The form a time is entered in (the culture's short time pattern).</summary>
        public string GetTimeLabel()
        {
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        }

        public string GetAutoGeneratedTime()
        {
            return DateTime.Now.ToShortTimeString();
        }

        public string GetUserTextValue()
        {
            return HasUserValue ? UserValue.ToShortTimeString() : string.Empty;
        }

        public DateTime GetUserValue()
        {
            return UserValue;
        }

        public void SetUserValue(DateTime value)
        {
            UserValue = value;
            HasUserValue = true;
        }
    }

    public class FXLPhotoAttribute : FXLAttribute
    {
        public string UserValue { get; private set; }

        public string m_sDefault { get; set; }

        public override AttributeType Type()
        {
            return AttributeType.Photo;
        }

        public string GetUserValue()
        {
            return UserValue;
        }

        public void SetUserValue(string value)
        {
            UserValue = value;
            HasUserValue = true;
        }
    }

    /// <summary>An attribute whose value is one of a list of items.</summary>
    public class FXLListAttribute : FXLAttribute
    {
        private int userItem = -1;

        public System.Collections.Generic.List<string> m_items { get; set; } = new System.Collections.Generic.List<string>();

        public bool m_bHasDefault { get; set; }

        public int m_nDefaultItem { get; set; }

        public override AttributeType Type()
        {
            return AttributeType.List;
        }

        /// <summary>The index of the item entered.</summary>
        public int GetUserItemValue()
        {
            return userItem;
        }

        /// <summary>Takes the item with this text; a text that is no item clears the value.</summary>
        public void SetUserValue(string item)
        {
            userItem = m_items.IndexOf(item);
            HasUserValue = userItem >= 0;
        }
    }

    /// <summary>An attribute that names a file.</summary>
    public class FXLFileAttribute : FXLAttribute
    {
        private string userValue;

        public string m_sDefault { get; set; }

        public override AttributeType Type()
        {
            return AttributeType.File;
        }

        public string GetUserValue()
        {
            return userValue;
        }
    }
}
