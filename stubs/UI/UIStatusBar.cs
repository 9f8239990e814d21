// Stand-in for the host application: the status bar items, menus and menu constants of the host UI.
using System;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.UI
{
    /// <summary>Raised when a status bar item is tapped, with the item's number.</summary>
    public delegate void StatusItemEventHandler(int itemNo);

    /// <summary>The measure mode item of the status bar.</summary>
    public interface IGCStatusBarModeItem : IGCStatusBarItem
    {
        void SetMeasureMode(MEASUREMODE mode, bool enabled);
    }

    /// <summary>The GPS receiver item of the status bar.</summary>
    public interface IGCStatusBarGPSItem : IGCStatusBarItem
    {
        void SetGPSNumber(int number);

        uint GetGPSNumber();

        void SetGPSConnection(bool connectionLost);

        GPSConnectionTypes GetGPSConnection();

        void SetGPSCorrectionMethod(GPSCorrectionTypes method);

        GPSCorrectionTypes GetGPSCorrectionMethod();

        void SetCorrectionMethodStatus(bool ok);

        bool GetCorrectionMethodStatus();

        void SetCorrectionMethodOn(GPSCorrectionTypes method, bool ok);

        void SetPrecision(INLFormattableSmartString horizontal, INLFormattableSmartString vertical, rtkSolutionType solution);

        void GetPrecision(out NLFixedTextSmartString horizontal, out NLFixedTextSmartString vertical, out rtkSolutionType solution);
    }

    /// <summary>The total station item of the status bar.</summary>
    public interface IGCStatusBarTSItem : IGCStatusBarItem
    {
        void SetEDMMode(EDMMODE mode);

        EDMMODE GetEDMMode();

        void SetStatusMode(TSStatusMode mode);

        TSStatusMode GetStatusMode();

        void SetUpdateAction(Action update);
    }

    /// <summary>The battery item of the status bar.</summary>
    public interface IGCStatusBarBatteryItem : IGCStatusBarItem
    {
        void SetControllerBattery1Status(int percent);

        int GetControllerBattery1Status();

        void SetControllerBattery2Status(int percent);

        int GetControllerBattery2Status();

        void SetDeviceBatteryStatus(int percent);

        int GetDeviceBatteryStatus();

        void SetDeviceBatteryVisibility(bool visible);
    }

    /// <summary>The remote assistance item of the status bar.</summary>
    public interface IGCStatusBarRemoteAssistanceItem : IGCStatusBarItem
    {
        void SetIsBrimetoAssistantRunning(bool running);
    }

    /// <summary>The heartbeat (connected services) item of the status bar.</summary>
    public interface IGCStatusBarHeartbeatStatusItem : IGCStatusBarItem
    {
        void SetStatus(HeartbeatUIStatuses status);
    }

    /// <summary>The wide area network item of the status bar.</summary>
    public interface IGCStatusBarWANItem : IGCStatusBarItem
    {
        void SetSignalStrength(int strength);
    }

    /// <summary>The feature code (FXL) item of the status bar.</summary>
    public interface IGCStatusBarFxlItem : IGCStatusBarItem
    {
        event EventHandler Click;

        void SetFxlCode(NLSmartString code);
    }

    /// <summary>The check measurement type item of the status bar.</summary>
    public interface IGCCheckMeasurementTypeItem : IGCStatusBarItem
    {
        CheckMeasurementType MeasurementType { get; set; }
    }

    /// <summary>The random/fixed stakeout item of the status bar.</summary>
    public interface IGCRandomFixedStakeoutItem : IGCStatusBarItem
    {
        bool IsRandom { get; set; }
    }

    /// <summary>The state of the total station the status bar shows.</summary>
    public enum TSStatusMode
    {
        TSNotConnected,
        TSConnecting,
        TSConnected,
    }

    /// <summary>The state of the connected services the heartbeat item shows.</summary>
    public enum HeartbeatUIStatuses
    {
        Disconnected,
        Activated,
        ConnectionProblems,
    }

    /// <summary>The numbers of the parts of the GPS status item a tap reports.</summary>
    public enum eStatusCorrections
    {
        Prompts,
        CorrectionType,
        Precision,
    }

    /// <summary>What a check measurement measures.</summary>
    public enum CheckMeasurementType
    {
        BasedOnBell,
        InvertLocation,
        BasedOnPipe,
        Displacement,
        DeflectionAngle,
        Depth,
        Floor,
        OffsetStationMeasurement,
        VerticalSlopeMeasurement,
        ElevationMeasurement,
    }

    /// <summary>The sizes of menu icons.</summary>
    public enum ICON_SIZE
    {
        SMALL,
        LARGE,
    }

    /// <summary>The folders (groups) of the feature menu.</summary>
    public enum MENU_FOLDER
    {
        ORG_MEASURE = 7,
        MEASURE_TYPE = 9,
    }

    /// <summary>The states of a check box cell.</summary>
    public enum CheckBoxState
    {
        CheckBoxUnchecked,
        CheckBoxChecked,
        CheckBoxHide,
    }

    /// <summary>Fixed values of the host's files: the platform names.</summary>
    public static class FILE_VALUES
    {
        public const string PLATFORM_FC250 = "FC250";
        public const string PLATFORM_TSCE = "TSCE";
        public const string PLATFORM_TSCE_SURVEY = "TSCE_SURVEY";
    }
}
