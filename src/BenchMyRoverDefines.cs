/// <summary>
/// Names of the application options that the GPS system check asks the host about.
/// </summary>
internal static class ConstDefines
{
    /// <summary>The option of RTX positioning (a rover position then takes the RTX datum shift).</summary>
    public const string cRTXOption = "cRTXOption";
}

/// <summary>
/// What the user chose when a benched rover's check came out of tolerance (kept in
/// ControlPointArgs.OutOfToleranceOption): fix the delta now, or go on with live positions.
/// </summary>
internal enum DlgBenchMyRoverOutOfTolerance
{
    FixTheDeltaNow,
    ContinueLive,
}
