// Stand-in for the host application: types of the Brimeto.SCS900.Framework root namespace.
namespace Brimeto.SCS900.Framework
{
    /// <summary>Prefixes of the names the data logger gives to points it stores.</summary>
    public static class DataLogger
    {
        /// <summary>Prefix of check shots.</summary>
        public const string kCheckPrefix = "Check";

        /// <summary>Prefix of manhole points.</summary>
        public const string kManPrefix = "Manhole";
    }

    public static class BrimetoConstants
    {
        /// <summary>The value of a double that is not set (what a formatter reads from a blank text).</summary>
        public const double NullDouble = Brimeto.Notelib.NLConstants.MissingValue;
    }

    /// <summary>The coordinate order setting (OpenWOWorkflowArgs.CoordinateOrder), as Units.CoordinateOrders.</summary>
    public enum CoordinateOrderEnum
    {
        norherIsFirst = 1,
    }
}

namespace Brimeto.SCS900.Resources
{
    /// <summary>Argument keys of the settings controller.</summary>
    public static class SettingsController
    {
        /// <summary>Key of the flag that turns Z-scan on for a shot.</summary>
        public const string ZScanEnabled = "SettingsController.ZScanEnabled";
    }
}
