// Stand-in for the host application: the kinds of slope display kept in DisplaySlopeValueSettingsArgs.
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>How slopes are shown (DisplaySlopeFormatType, StakeReportDisplaySlopeType).</summary>
    public enum SlopeDisplayMethodType
    {
        Always_DisplaySlopePercentage,
        Always_DisplayRatio,
        BySlopeAndRatio_DisplaySlopePercentage,
    }

    /// <summary>How a slope ratio is written (StakeReportDisplaySlopeRatioType).</summary>
    public enum DisplayRatioType
    {
        RiseToRun,
        RunToRise,
    }

    /// <summary>What goes with a slope: an elevation or a vertical distance (DisplayVDistanceMethodType).</summary>
    public enum VDistanceMethodType
    {
        Elevation,
        VerticalDistance,
    }
}
