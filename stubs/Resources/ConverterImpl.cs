// Stand-in for the host application: the formatters behind Brimeto.SCS900.Framework.Converter.Formatters.
namespace Brimeto.SCS900.Framework.Converter
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Brimeto.Notelib;
    using Brimeto.Notelib.Units;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    /// <summary>What a double format shows.</summary>
    internal enum ValueKind
    {
        Distance,
        MetricDistance,
        Angle,
        Latitude,
        Longitude,
        Slope,
        Station,
        Area,
        Number,
    }

    /// <summary>Shows and reads real values in the open job's units.</summary>
    internal sealed class DoubleFormatter : IDoubleFormatter
    {
        private const double InternationalFoot = 0.3048;
        private const double UsSurveyFoot = 1200.0 / 3937.0;

        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        private readonly ValueKind kind;
        private readonly int defaultDecimals;
        private readonly bool showData = true;
        private readonly bool showUnit = true;
        private readonly bool absolute;
        private readonly bool signed;
        private readonly IValidator<double> validator;

        public DoubleFormatter(DoubleFormatTypes type, IValidator<double> validator, StationFormats? stationFormat)
        {
            this.validator = validator;
            int parts = (int)type & ((int)DoubleFormatTypes.Part_Data | (int)DoubleFormatTypes.Part_Unit);
            if (parts != 0)
            {
                showData = (parts & (int)DoubleFormatTypes.Part_Data) != 0;
                showUnit = (parts & (int)DoubleFormatTypes.Part_Unit) != 0;
            }

            DoubleFormatTypes baseType = (DoubleFormatTypes)((int)type & 0xFFFF);
            kind = KindOf(baseType);
            defaultDecimals = DecimalsOf(baseType, kind);
            absolute = baseType == DoubleFormatTypes.NO_SIGN || baseType == DoubleFormatTypes.IncludeAbsUnitFmt
                || baseType == DoubleFormatTypes.UNSIGNED_DISTANCE_DENSED || baseType == DoubleFormatTypes.UnSigned2Dec;
            signed = baseType == DoubleFormatTypes.DISPLAY_WITH_SIGN || baseType == DoubleFormatTypes.IncludeSignedUnitFmt;
            FormatterUnits = stationFormat.HasValue ? (int)stationFormat.Value : OpenWOWorkflowArgs.StationFormat.IntValue;
        }

        public int FormatterUnits { get; set; }

        private static SurveyUnits SurveyUnit
        {
            get { return (SurveyUnits)OpenWOWorkflowArgs.SurveyUnit.IntValue; }
        }

        private static AngleUnits AngleUnit
        {
            get { return (AngleUnits)OpenWOWorkflowArgs.AngleUnit.IntValue; }
        }

        public NLSmartString ToString(double value)
        {
            return ToString(value, false, true, defaultDecimals);
        }

        public NLSmartString ToString(double value, bool forEdit)
        {
            return ToString(value, forEdit, !forEdit, defaultDecimals);
        }

        public NLSmartString ToString(double value, int decimals)
        {
            return ToString(value, false, true, decimals);
        }

        public NLSmartString ToString(double value, bool forEdit, bool showUnits)
        {
            return ToString(value, forEdit, showUnits, defaultDecimals);
        }

        public NLSmartString ToString(double value, bool forEdit, bool showUnits, int decimals)
        {
            if (NLConstants.IsMissingValue(value) || double.IsInfinity(value))
            {
                return NLConstants.NL_MISSING_SMARTSTRING;
            }

            if (absolute)
            {
                value = Math.Abs(value);
            }

            string unit = showUnits && showUnit ? UnitText() : string.Empty;
            if (!showData)
            {
                return NLSmartString.FromFixedText(unit);
            }

            string number;
            switch (kind)
            {
                case ValueKind.Angle:
                    number = FormatAngle(value, decimals);
                    unit = showUnits && showUnit && AngleUnit != AngleUnits.DegreesMinutesSeconds ? unit : string.Empty;
                    break;
                case ValueKind.Latitude:
                case ValueKind.Longitude:
                    number = FormatLatLong(value, kind == ValueKind.Latitude);
                    unit = string.Empty;
                    break;
                case ValueKind.Slope:
                    number = (value * 100.0).ToString("F" + decimals, Culture);
                    break;
                case ValueKind.Station:
                    number = FormatStation(FromMetres(value), decimals, (StationFormats)FormatterUnits);
                    break;
                case ValueKind.Area:
                    number = (FromMetres(FromMetres(value))).ToString("F" + decimals, Culture);
                    break;
                case ValueKind.Distance:
                    number = FromMetres(value).ToString("F" + decimals, Culture);
                    break;
                default:
                    number = value.ToString("F" + decimals, Culture);
                    break;
            }

            if (signed && value > 0)
            {
                number = "+" + number;
            }

            return NLSmartString.FromFixedText(unit.Length == 0 ? number : number + UnitSeparator() + unit);
        }

        public double FromString(string text)
        {
            string t = (text ?? string.Empty).Trim();
            if (t.Length == 0 || t == "?")
            {
                return NLConstants.MissingValue;
            }

            double value;
            bool ok;
            switch (kind)
            {
                case ValueKind.Angle:
                    ok = TryParseAngle(t, out value);
                    break;
                case ValueKind.Latitude:
                case ValueKind.Longitude:
                    ok = TryParseLatLong(t, out value);
                    break;
                case ValueKind.Slope:
                    ok = TryParseNumber(t.TrimEnd('%'), out value);
                    value /= 100.0;
                    break;
                case ValueKind.Station:
                    ok = TryParseNumber(StripUnit(t).Replace("+", string.Empty), out value);
                    if (t.StartsWith("+", StringComparison.Ordinal))
                    {
                        ok = false;
                    }

                    value = ToMetres(value);
                    break;
                case ValueKind.Area:
                    ok = TryParseNumber(StripUnit(t), out value);
                    value = ToMetres(ToMetres(value));
                    break;
                case ValueKind.Distance:
                    ok = TryParseNumber(StripUnit(t), out value);
                    value = ToMetres(value);
                    break;
                case ValueKind.MetricDistance:
                    ok = TryParseNumber(StripUnit(t), out value);
                    break;
                default:
                    ok = TryParseNumber(t.TrimEnd('%'), out value);
                    break;
            }

            if (!ok)
            {
                throw new NLSmartStringException(Brimeto.SCS900.Resources.SCS900Strings.Err_InvalidNumber);
            }

            if (validator != null && !validator.Validate(value))
            {
                throw new NLSmartStringException(Brimeto.SCS900.Resources.SCS900Strings.Err_NotAValidValue);
            }

            return value;
        }

        /// <summary>Reads a distance typed in the job's unit; false if the text is not a number.</summary>
        internal static bool TryParseDistance(string text, out double metres)
        {
            bool ok = TryParseNumber(StripUnit((text ?? string.Empty).Trim()), out metres);
            metres = ToMetres(metres);
            return ok;
        }

        private static ValueKind KindOf(DoubleFormatTypes type)
        {
            if (type >= DoubleFormatTypes.Meters && type <= DoubleFormatTypes.OffsetMilliMeter)
            {
                return ValueKind.MetricDistance;
            }

            if (type >= DoubleFormatTypes.Angle && type <= DoubleFormatTypes.PointInDirection_DeflectionAngle)
            {
                return ValueKind.Angle;
            }

            switch (type)
            {
                case DoubleFormatTypes.Latitude:
                case DoubleFormatTypes.GPS_LATITUDE_UNITS:
                    return ValueKind.Latitude;
                case DoubleFormatTypes.Longitude:
                case DoubleFormatTypes.GPS_LONGITUDE_UNITS:
                    return ValueKind.Longitude;
                case DoubleFormatTypes.Slope:
                case DoubleFormatTypes.SLOPE:
                case DoubleFormatTypes.Grade:
                case DoubleFormatTypes.GRADE_UNITS:
                    return ValueKind.Slope;
                case DoubleFormatTypes.Station:
                case DoubleFormatTypes.STANDARD_STATION:
                case DoubleFormatTypes.StationFormat:
                case DoubleFormatTypes.StationDisplay:
                case DoubleFormatTypes.ShoreTransitStationMeters:
                case DoubleFormatTypes.ZERO_FORMAT:
                    return ValueKind.Station;
                case DoubleFormatTypes.AREA_UNITS:
                    return ValueKind.Area;
            }

            if (type >= DoubleFormatTypes.ATTRIBUTE_VALUE && type <= DoubleFormatTypes.RotationSmallAngles)
            {
                return ValueKind.Number;
            }

            return ValueKind.Distance;
        }

        private static int DecimalsOf(DoubleFormatTypes type, ValueKind kind)
        {
            switch (type)
            {
                case DoubleFormatTypes.Integer:
                case DoubleFormatTypes.IntegerWithNoLeadingZero:
                case DoubleFormatTypes.XXXXXXX_digits_with_leading_zeros:
                    return 0;
                case DoubleFormatTypes.DOP:
                case DoubleFormatTypes.UtilityDashboardPercent:
                    return 1;
                case DoubleFormatTypes.TWO_DIGIT_FORMAT:
                case DoubleFormatTypes.US_SURVEY_TWO_DECIMAL:
                case DoubleFormatTypes.UnSigned2Dec:
                case DoubleFormatTypes.SIGNAL_INDICATION:
                case DoubleFormatTypes.FORMATTER_TIME:
                case DoubleFormatTypes.AREA_UNITS:
                    return 2;
                case DoubleFormatTypes.Length_4_Decimals:
                    return 4;
                case DoubleFormatTypes.FormatD5:
                case DoubleFormatTypes.SignedNoThousandSep_5Decimals:
                    return 5;
                case DoubleFormatTypes.SCALE_FACTOR:
                case DoubleFormatTypes.Unit_ScaleFactor:
                case DoubleFormatTypes.Etc8210:
                    return 8;
            }

            switch (kind)
            {
                case ValueKind.Slope:
                    return 2;
                case ValueKind.Angle:
                    return AngleUnit == AngleUnits.Mils ? 2 : 4;
                default:
                    return 3;
            }
        }

        private static double FromMetres(double metres)
        {
            switch (SurveyUnit)
            {
                case SurveyUnits.InternationalFeet:
                    return metres / InternationalFoot;
                case SurveyUnits.USSurveyFeet:
                    return metres / UsSurveyFoot;
                default:
                    return metres;
            }
        }

        private static double ToMetres(double value)
        {
            switch (SurveyUnit)
            {
                case SurveyUnits.InternationalFeet:
                    return value * InternationalFoot;
                case SurveyUnits.USSurveyFeet:
                    return value * UsSurveyFoot;
                default:
                    return value;
            }
        }

        private static string DistanceUnitText()
        {
            switch (SurveyUnit)
            {
                case SurveyUnits.InternationalFeet:
                    return "ft";
                case SurveyUnits.USSurveyFeet:
                    return "sft";
                default:
                    return "m";
            }
        }

        private string UnitText()
        {
            switch (kind)
            {
                case ValueKind.Distance:
                case ValueKind.Station:
                    return DistanceUnitText();
                case ValueKind.MetricDistance:
                    return "m";
                case ValueKind.Area:
                    return DistanceUnitText() + "²";
                case ValueKind.Slope:
                    return "%";
                case ValueKind.Angle:
                    switch (AngleUnit)
                    {
                        case AngleUnits.DecimalDegrees:
                            return "°";
                        case AngleUnits.Gons:
                            return "gon";
                        case AngleUnits.Mils:
                            return "mil";
                        default:
                            return string.Empty;
                    }

                default:
                    return string.Empty;
            }
        }

        private string UnitSeparator()
        {
            return kind == ValueKind.Slope || (kind == ValueKind.Angle && AngleUnit == AngleUnits.DecimalDegrees) ? string.Empty : " ";
        }

        private static string StripUnit(string text)
        {
            return Regex.Replace(text, @"\s*(m|ft|sft|ift|usft|m²|ft²|sft²)\s*$", string.Empty, RegexOptions.IgnoreCase);
        }

        private static bool TryParseNumber(string text, out double value)
        {
            return double.TryParse(text.Trim(), NumberStyles.Float, Culture, out value);
        }

        private static string FormatStation(double value, int decimals, StationFormats format)
        {
            if (format == StationFormats.Plain)
            {
                return value.ToString("F" + decimals, Culture);
            }

            double block = format == StationFormats.Hundreds ? 100.0 : 1000.0;
            int width = format == StationFormats.Hundreds ? 2 : 3;
            double scale = Math.Pow(10, decimals);
            double rounded = Math.Round(Math.Abs(value) * scale) / scale;
            double whole = Math.Floor(rounded / block);
            double rest = rounded - (whole * block);
            string restText = rest.ToString("F" + decimals, Culture);
            int intDigits = restText.IndexOf('.') < 0 ? restText.Length : restText.IndexOf('.');
            restText = new string('0', Math.Max(0, width - intDigits)) + restText;
            return (value < 0 ? "-" : string.Empty) + whole.ToString("F0", Culture) + "+" + restText;
        }

        private static string FormatAngle(double radians, int decimals)
        {
            switch (AngleUnit)
            {
                case AngleUnits.DecimalDegrees:
                    return NLMath.RAD2DEG(radians).ToString("F" + decimals, Culture);
                case AngleUnits.Gons:
                    return (radians * 200.0 / Math.PI).ToString("F" + decimals, Culture);
                case AngleUnits.Mils:
                    return (radians * 3200.0 / Math.PI).ToString("F" + decimals, Culture);
                default:
                    return FormatDms(NLMath.RAD2DEG(radians), 0);
            }
        }

        private static string FormatDms(double degrees, int secondDecimals)
        {
            string sign = degrees < 0 ? "-" : string.Empty;
            double scale = Math.Pow(10, secondDecimals);
            double totalSeconds = Math.Round(Math.Abs(degrees) * 3600.0 * scale) / scale;
            int d = (int)Math.Floor(totalSeconds / 3600.0);
            int m = (int)Math.Floor((totalSeconds - (d * 3600.0)) / 60.0);
            double s = totalSeconds - (d * 3600.0) - (m * 60.0);
            string seconds = s.ToString(secondDecimals == 0 ? "00" : "00." + new string('0', secondDecimals), Culture);
            return string.Format(Culture, "{0}{1}°{2:00}'{3}\"", sign, d, m, seconds);
        }

        private static string FormatLatLong(double radians, bool latitude)
        {
            double degrees = NLMath.RAD2DEG(radians);
            string hemisphere = latitude ? (degrees < 0 ? "S" : "N") : (degrees < 0 ? "W" : "E");
            return FormatDms(Math.Abs(degrees), 5) + hemisphere;
        }

        private static bool TryParseAngle(string text, out double radians)
        {
            string t = text.Trim();
            if (Regex.IsMatch(t, "[°'\"]") || Regex.IsMatch(t, @"^-?\d+\s+\d+(\s+\d+(\.\d+)?)?$"))
            {
                return TryParseDms(t, out radians);
            }

            double value;
            if (!TryParseNumber(Regex.Replace(t, @"\s*(gon|mil|g)\s*$", string.Empty, RegexOptions.IgnoreCase), out value))
            {
                radians = 0;
                return false;
            }

            switch (AngleUnit)
            {
                case AngleUnits.DecimalDegrees:
                    radians = NLMath.DEG2RAD(value);
                    break;
                case AngleUnits.Gons:
                    radians = value * Math.PI / 200.0;
                    break;
                case AngleUnits.Mils:
                    radians = value * Math.PI / 3200.0;
                    break;
                default:
                    radians = NLMath.DEG2RAD(FromDddMmSs(value));
                    break;
            }

            return true;
        }

        /// <summary>DDD.MMSSss (the usual way to key degrees, minutes and seconds) to degrees.</summary>
        private static double FromDddMmSs(double value)
        {
            double a = Math.Abs(value);
            double d = Math.Floor(a);
            double mmss = Math.Round((a - d) * 10000.0, 6);
            double m = Math.Floor(mmss / 100.0);
            double s = mmss - (m * 100.0);
            double degrees = d + (m / 60.0) + (s / 3600.0);
            return value < 0 ? -degrees : degrees;
        }

        private static bool TryParseDms(string text, out double radians)
        {
            radians = 0;
            Match match = Regex.Match(text.Trim(), "^(-?)(\\d+(?:\\.\\d+)?)\\s*[°\\s]?\\s*(?:(\\d+(?:\\.\\d+)?)\\s*['\\s]?\\s*)?(?:(\\d+(?:\\.\\d+)?)\\s*\"?)?$");
            if (!match.Success)
            {
                return false;
            }

            double degrees = double.Parse(match.Groups[2].Value, Culture);
            if (match.Groups[3].Success)
            {
                degrees += double.Parse(match.Groups[3].Value, Culture) / 60.0;
            }

            if (match.Groups[4].Success)
            {
                degrees += double.Parse(match.Groups[4].Value, Culture) / 3600.0;
            }

            radians = NLMath.DEG2RAD(match.Groups[1].Value == "-" ? -degrees : degrees);
            return true;
        }

        private static bool TryParseLatLong(string text, out double radians)
        {
            string t = text.Trim().ToUpperInvariant();
            bool negative = false;
            if (t.EndsWith("S", StringComparison.Ordinal) || t.EndsWith("W", StringComparison.Ordinal))
            {
                negative = true;
                t = t.Substring(0, t.Length - 1);
            }
            else if (t.EndsWith("N", StringComparison.Ordinal) || t.EndsWith("E", StringComparison.Ordinal))
            {
                t = t.Substring(0, t.Length - 1);
            }

            bool ok = TryParseDms(t, out radians);
            if (negative)
            {
                radians = -radians;
            }

            return ok;
        }
    }

    /// <summary>Shows and reads whole numbers.</summary>
    internal sealed class IntFormatter : IIntFormatter
    {
        private readonly IntFormatTypes type;
        private readonly IValidator<int> validator;

        public IntFormatter(IntFormatTypes type, IValidator<int> validator)
        {
            this.type = type;
            this.validator = validator;
        }

        public NLSmartString ToString(int value)
        {
            if (type == IntFormatTypes.UNSIGNED_INT)
            {
                value = Math.Abs(value);
            }

            string text = value.ToString(CultureInfo.InvariantCulture);
            if (type == IntFormatTypes.FormatDifferentiateZeroSigns && value > 0)
            {
                text = "+" + text;
            }

            return NLSmartString.FromFixedText(text);
        }

        public int FromString(string text)
        {
            int value;
            if (!int.TryParse((text ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new NLSmartStringException(Brimeto.SCS900.Resources.SCS900Strings.Err_InvalidNumber);
            }

            if (validator != null && !validator.Validate(value))
            {
                throw new NLSmartStringException(Brimeto.SCS900.Resources.SCS900Strings.Err_NotAValidValue);
            }

            return value;
        }
    }

    /// <summary>Shows a date or time with a fixed pattern.</summary>
    internal sealed class DateTimeFormatter : IDateTimeFormatter
    {
        private readonly string pattern;

        public DateTimeFormatter(string pattern)
        {
            this.pattern = pattern;
        }

        public NLSmartString ToString(DateTime value)
        {
            return NLSmartString.FromFixedText(value.ToString(pattern, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Shows a text as it is.</summary>
    internal sealed class StringFormatter : IStringFormatter
    {
        public NLSmartString ToString(NLSmartString value)
        {
            return value ?? NLSmartString.Empty;
        }
    }
}
