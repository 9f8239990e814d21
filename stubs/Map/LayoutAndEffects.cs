// Stand-in for the host application: the feature set's layout engine and the foreground form effects.
// The feature set names both only in `using` aliases; no member of them is called.
namespace Brimeto.SCS900.Framework.LayoutEngine
{
    /// <summary>Lays out the feature set's screens (drawn by the host; nothing to do headless).</summary>
    public static class FeatureSetLayoutEngine
    {
    }
}

namespace Brimeto.SCS900.Utilities
{
    /// <summary>Effects of a form brought to the foreground (none headless).</summary>
    public static class ForegroundFormEffects
    {
    }
}
