// Stand-in for the host application: Brimeto.Notelib.NLConstants and NLDefines, the shared constants.
namespace Brimeto.Notelib
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Shared constants. Every "missing" number is the one sentinel -9.99e+27, the value the
    /// callers also write out literally; a location with missing coordinates is invalid.
    /// </summary>
    public static class NLConstants
    {
        /// <summary>The value of a number that is not set.</summary>
        public const double MissingValue = -9.99e+27;
        public const double NL_MISSING_VALUE = MissingValue;
        public const double NL_MISSING_DOUBLE = MissingValue;
        public const double MISSING_DOUBLE = MissingValue;
        public const double MI_Double = MissingValue;
        public const double NL_MISSING_COORD = MissingValue;
        public const double NL_DESIGN_MISSING_ELEVATION = MissingValue;

        public const double NL_PI = Math.PI;
        public const double NL_HALF_PI = Math.PI / 2.0;
        public const double NL_HALFPI = NL_HALF_PI;

        /// <summary>The text shown in place of a value that is not set.</summary>
        public static readonly NLFixedTextSmartString NL_MISSING_SMARTSTRING = new NLFixedTextSmartString("?");

        public static readonly Color NL_GREENCOLOR = Color.FromArgb(0, 255, 0);

        /// <summary>True for the missing sentinel (within rounding, e.g. after a float round trip) and NaN.</summary>
        public static bool IsMissingValue(double value)
        {
            return double.IsNaN(value) || Math.Abs(value - MissingValue) <= 1e-6 * Math.Abs(MissingValue);
        }
    }

    /// <summary>
    /// Instrument reading defines.
    /// </summary>
    public static class NLDefines
    {
        /// <summary>A reading that is not there.</summary>
        public const double none = NLConstants.MissingValue;
    }
}
