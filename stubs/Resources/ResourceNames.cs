// Stand-in for the host application: Brimeto.SCS900.Resources icon and image names, and the other string tables.
namespace Brimeto.SCS900.Resources
{
    /// <summary>Names of the host's menu icons; each name is the icon's own name.</summary>
    public static class scs900Icons
    {
        public const string Icon_CheckMode = nameof(Icon_CheckMode);
        public const string Icon_Connect_Instrument = nameof(Icon_Connect_Instrument);
        public const string Icon_Disconnect_Instrument = nameof(Icon_Disconnect_Instrument);
        public const string Icon_existingControlPoint = nameof(Icon_existingControlPoint);
        public const string Icon_Stockpile_Scanning2 = nameof(Icon_Stockpile_Scanning2);
        public const string m_add_point = nameof(m_add_point);
        public const string m_calibration = nameof(m_calibration);
        public const string m_edit_point16 = nameof(m_edit_point16);
        public const string m_gps_machine_control = nameof(m_gps_machine_control);
        public const string m_gps_settings = nameof(m_gps_settings);
        public const string m_quick_survey = nameof(m_quick_survey);
        public const string m_station_config = nameof(m_station_config);
    }

    /// <summary>Names of the host's command bitmaps.</summary>
    public static class ResourceBitmaps
    {
        public const string CMD_CHANGE_PARAM_ID = nameof(CMD_CHANGE_PARAM_ID);
        public const string CMD_OPEN_MAP_ID = nameof(CMD_OPEN_MAP_ID);
    }

    /// <summary>Resource keys of the string table used as icon names.</summary>
    public static class SCS900StringsKeys
    {
        public const string kyChangeSlopes = nameof(kyChangeSlopes);
    }
}

namespace Brimeto.SCS900.Resources.Strings
{
    using Brimeto.Notelib;

    /// <summary>The shared string table of the controls; each text is its own name.</summary>
    public static class SCSCommonStrings
    {
        public static NLSmartString CSSpecificOffsetDownImageToolTip { get; } = new NLSmartString(nameof(CSSpecificOffsetDownImageToolTip));
        public static NLSmartString CSSpecificOffsetUpImageToolTip { get; } = new NLSmartString(nameof(CSSpecificOffsetUpImageToolTip));
        public static NLSmartString DownOffsetImageToolTip { get; } = new NLSmartString(nameof(DownOffsetImageToolTip));
        public static NLSmartString LeftOffsetImageToolTip { get; } = new NLSmartString(nameof(LeftOffsetImageToolTip));
        public static NLSmartString RightOffsetImageToolTip { get; } = new NLSmartString(nameof(RightOffsetImageToolTip));
        public static NLSmartString SecondDesignElevationDiff { get; } = new NLSmartString(nameof(SecondDesignElevationDiff));
        public static NLSmartString SecondDesignOffsetDownImageToolTip { get; } = new NLSmartString(nameof(SecondDesignOffsetDownImageToolTip));
        public static NLSmartString SecondDesignOffsetUpImageToolTip { get; } = new NLSmartString(nameof(SecondDesignOffsetUpImageToolTip));
        public static NLSmartString UpOffsetImageToolTip { get; } = new NLSmartString(nameof(UpOffsetImageToolTip));
    }
}

namespace Brimeto.SCS900.Resources.Strings.Topbar
{
    /// <summary>The top bar's message table (named by an alias; no member is read).</summary>
    public static class Messages
    {
    }
}
