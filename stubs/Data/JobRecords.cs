// Stand-in for the host application: the records a job point carries (design, stake, measurement and instrument data) and report items.
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;

    public enum jobReferenceLineType
    {
        jobReferenceLine_Alignment,
        jobReferenceLine_Roadway,
        RefLineTypeCL,
    }

    public enum jobDesignOffsetType
    {
        jobDesignOffset_Vertical,
        jobDesignOffset_Perpendicular,
    }

    public enum jobOffsetDir
    {
        NONE,
        jobOffsetDir_Back,
        jobOffsetDir_Forward,
        jobOffsetDir_Left,
        jobOffsetDir_Right,
        STATION_UP,
        STATION_DOWN,
        STATION_ON,
        STATION_ERR,
    }

    /// <summary>The design position a staked point was staked to.</summary>
    public struct JOB_DESIGN_POINT
    {
        public string wzDesignPointName;
        public double dDesignE;
        public double dDesignN;
        public double dDesignElv;
    }

    /// <summary>The point a stake was referenced to, and the direction to it.</summary>
    public struct JOB_STAKEOUT_REFPT
    {
        public string wzPointName;
        public double dAzimuth;
        public double dHOffset;
        public double dVOffset;
    }

    /// <summary>The hinge of a staked slope.</summary>
    public struct JOB_STAKEOUT_HINGEPT
    {
        public double dHingePtE;
        public double dHingePtN;
        public double dHingePtElv;
        public double dAzimuth;
        public double dSlope;
        public bool bLeft;
    }

    public struct JOB_TOPOFSTAKE_ELV
    {
        public double dTopOfStkElv;
    }

    /// <summary>Cut (positive) or fill (negative) at a point.</summary>
    public struct JOB_CUTFILL
    {
        public double dCutFill;
    }

    public struct JOB_REFERENCE_LINE_INFO
    {
        public jobReferenceLineType eLineType;
        public string wzLineName;
    }

    public struct JOB_INS_DATA
    {
        public bool IsDynamicMode;
    }

    public struct JOB_GPS_RAW_DATA
    {
        public double dLatitude;
        public double dLongitude;
        public double dHeight;
        public double dGpsHorzPrec;
        public double dGpsVertPrec;
        public double dAntennaHeight;
    }

    public struct JOB_TILT_DATA
    {
        public double dTiltAngleInRadians;
        public double dTiltErrorInMeters;
        public double dTiltToleranceInMeters;
    }

    /// <summary>A total station shot: angles in radians, slope distance and target height in metres.</summary>
    public struct JOB_TS_RAW_DATA
    {
        public double dHA;
        public double dVA;
        public double dSD;
        public double dTargetHeight;
    }

    public struct JOB_BENCHMYROVER_OFFSET
    {
        public double dNorthingOffset;
        public double dEastingOffset;
        public double dElevationOffset;
    }

    public struct JOB_TOTAL_STATION_INFO
    {
        public string wzModel;
        public string wzSerialNumber;
        public string wzFirmwareVersion;
        public string wzHorzAngleAccuracy;
        public string wzVertAngleAccuracy;
    }

    public struct JOB_RECEIVER_INFO
    {
        public string wzModel;
        public string wzSerialNumber;
        public string wzFirmwareVersion;
    }

    public struct JOB_DESIGN_SURFACE_INFO
    {
        public string wzDesignName;
        public double dDesignOffset;
        public jobDesignOffsetType eDesignOffsetType;
    }

    public struct JOB_OFFSET_INFO
    {
        public double dHOffset;
        public double dVOffset;
        public jobOffsetDir eOffsetDir;
        public double dSourceNorthing;
        public double dSourceEasting;
        public double dSourceElevation;
    }

    /// <summary>The inspection a design point belongs to.</summary>
    public struct JOB_INSPECTION_ID
    {
        public Guid gInspectionID;
    }

    /// <summary>The inspection a checked pipe point was measured for.</summary>
    public struct JOB_INSPECTION_INFO
    {
        public Guid gInspectionDesignPointID;
    }

    /// <summary>The road feature a staked point was on.</summary>
    public struct JOB_ROADWAY_FEATURE
    {
        public string wzFeatureName;
        public double dOffset;
    }

    public enum jobInspectionResultType
    {
        NotInspected,
        OK,
        Failed,
    }

    /// <summary>The inspection result a checked point carries.</summary>
    public struct JOB_INSPECTION_RESULT_GROUP
    {
        public Guid gSyncId;
        public string wzNote;
        public string wzPhotos;
        public jobInspectionResultType eInspectionResult;
    }

    public struct JOB_OPERATOR_INFO
    {
        public string wzName;
    }

    /// <summary>A date and time as the job stores it.</summary>
    public struct JOB_DATETIME
    {
        public long lTicks;

        public DateTime DateTime()
        {
            return new DateTime(lTicks);
        }
    }

    public struct JOB_INSPECTION_RESULT_ISSUE
    {
        public bool bSentToServer;
        public JOB_DATETIME issueDateTime;
    }

    /// <summary>One line of a report group: a label and its value.</summary>
    public class ReportItem
    {
        public ReportItem(NLSmartString label, NLSmartString value)
        {
            Label = label;
            Value = value;
        }

        public NLSmartString Label { get; }

        public NLSmartString Value { get; }

        public bool ShowColon { get; set; } = true;

        public override string ToString()
        {
            string label = NLSmartString.SafeToString(Label);
            string value = NLSmartString.SafeToString(Value);
            return value.Length == 0 ? label : label + (ShowColon ? ": " : " ") + value;
        }
    }

    /// <summary>A report line whose value is a link (a photo's file name) that runs the handler when pressed.</summary>
    public class ReportLinkItem : ReportItem
    {
        public ReportLinkItem(NLSmartString label, NLSmartString text, NLSmartString link, EventHandler handler)
            : base(label, text)
        {
            Link = link;
            Handler = handler;
        }

        public NLSmartString Link { get; }

        public EventHandler Handler { get; }
    }

    /// <summary>A report group that also carries a value for the code (a tolerance check result).</summary>
    public class ReportGroupDataItem<T> : ReportGroupItem
    {
        public ReportGroupDataItem(uint displaySetting, NLSmartString name, T data)
            : base(displaySetting, name, null)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>One segment of a polyline, from its first point to its second.</summary>
    public class SCS900PLineSegment
    {
        public IGCPoint Point1 { get; set; }

        public IGCPoint Point2 { get; set; }
    }
}
