// Stand-in for the host application: Brimeto.SCS900.Framework.Converter, the value formatters and parsers.
namespace Brimeto.SCS900.Framework.Converter
{
    using System;
    using Brimeto.Notelib;
    using Brimeto.Notelib.Units;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    /// <summary>The kinds of real values the host can show and read back (a type may be combined with the Part_ flags).</summary>
    [Flags]
    public enum DoubleFormatTypes
    {
        Default = 0,
        Distance, DISTANCE, DistanceFormat, DistanceWithClear, DistanceErrorCalc, Distance3D, FullPlanarDistance,
        HorizontalDistance, HorDist_Wide_Label, VerticalDistance, VerDist_longest, DeltaLinear, DeltaVertical,
        DeltaEasting, DeltaNorthing, DeltaElevation, DISTANCE_ELEVATION_DIFFERENCE_UNITS, DFT_DISTANCE, DFT_DISTANCE_Z,
        Elevation, ELEVATION, Elevation2WithUnit, ElevationWithClear, ElevationNoUnitStrippedAffix, ELEVATION_FORMAT_7digits, ELEVATION_UNITS,
        FMT_ELEVATION, FORMATTER_TYPE_ELEVATION, Unit_Elevation, ADD_FEATURE_ELEVATION, LocationZ, ePointHeight,
        Height, HEIGHT, HEIGHT_UNITS, HeightOrElev, AntennaHeight, RelativeHeightRange3D,
        Easting, EASTING_UNITS, EastingFormat, Easting2WithUnit, EditableFormatEasting, AbbrevRectEasting, eEastRawCoordinate,
        Northing, NORTHING_UNITS, NorthingFormat, Northing2WithUnit, EditableFormatNorthing, AbbrevRectNorthing, eNorthRawCoordinate,
        SCS900_DFT_NORTH, EastingOrNorthing, Coordinate, CoordinateAsBase, CoordinateDistance, CoordinateNoUnitStrippedAffix,
        COORDINATE_SHORTEN, DoubleFormat_Coordinate, FORMATTER_TYPE_COORDINATE, FORMATTER_TYPE_COORDINATE_WO_NEZ,
        General3DCoordinate, Planar_Coordinate, SwappedCoordinate, XY, HORIZONTAL_POSITION_UNITS, ADD_FEATURE_POSITION,
        Position, Horizontal, Vertical, HorizontalPrecision, VerticalPrecision, Accuracy, ComputedPositionAccuracy,
        ComputedPositionAccuracyVert, FMT_RMSERROR, FMT_VRMSERROR, Offset, LENGTH, LengthShort, Length_3_Decimals,
        Length_3_Decimals_Extend_Receding, Length_4_Decimals, LinearDimension, LinearLevelingControl, DOUBLEFORMATTYPE_LENGTH_WITHOUTUNIT,
        DOUBLE_WITH_UNIT_FORMAT, CIV_DIM_DEC_FORMAT_UNIT, EditableDistanceFields, EditableHDVDLL, Formatter_EasyEdit,
        IncludeAbsUnitFmt, IncludeSignedUnitFmt, DISPLAY_WITH_SIGN, NO_SIGN, UNSIGNED_DISTANCE_DENSED, UnSigned2Dec,
        UserDistanceType, UserVerticalDistanceType, TSMeasDistDeltaToUser, TSMeasVertDistDeltaToUser, CUOMDefault,
        COGO1NoPrefix, STANDARD, STANDARD_BASIC_OPERATION, TYPE_NO_THOUSANDS_SEPARATORS, FormatTypeDecimal, Formatter3_Zero,
        FormatNoDataMax3FractionDigits, FormatNoDataMax163ActualDigits, THREEDECIMALPLACEN, TWO_DIGIT_FORMAT,
        US_SURVEY, US_SURVEY_TWO_DECIMAL,
        Meters, FormatMeters, DFT_DISTANCE_M, METRIC_DENSED_DISTANCE, FMT_METRICEASTING, FMT_METRICNORTHING, OffsetMilliMeter,
        Angle, ANGLE_3, ANGLE_4, AngularFormat, NormalAngle, Degree, DFT_ANGLE, DFT_DEGREES_DMS, DIMENSION, BearingAngle,
        BEARING_UNITS, HorizontalAngle, VerticalAngle, LOCAL_HORIZONTAL_ANGLE_UNITS, LOCAL_VERTICAL_ANGLE_UNITS,
        UserAngleType, UserZenithType, TSMeasAngleToUser, TSMeasAngleDeltaToUser, PointInDirection_DeflectionAngle,
        Latitude, GPS_LATITUDE_UNITS, Longitude, GPS_LONGITUDE_UNITS,
        Slope, SLOPE, Grade, GRADE_UNITS,
        Station, STANDARD_STATION, StationFormat, StationDisplay, ShoreTransitStationMeters, ZERO_FORMAT,
        AREA_UNITS,
        ATTRIBUTE_VALUE, DOP, SCALE_FACTOR, Unit_ScaleFactor, Etc8210, XXXXXXX_digits_with_leading_zeros, SIGNAL_INDICATION,
        Integer, IntegerWithNoLeadingZero, FormatD5, SignedNoThousandSep_5Decimals, FORMATTER_TIME, UtilityDashboardPercent,
        RotationSmallAngles,

        /// <summary>Show the number part.</summary>
        Part_Data = 0x10000,

        /// <summary>Show the unit part.</summary>
        Part_Unit = 0x20000,
    }

    /// <summary>The kinds of whole numbers the host can show and read back.</summary>
    public enum IntFormatTypes
    {
        None,
        Regular,
        NoDecimals,
        GENERAL_NUMBER,
        UNSIGNED_INT,
        CLASS_CODE,
        Elevation,
        FormatDifferentiateZeroSigns,
    }

    /// <summary>Time formats.</summary>
    public enum TimeFormatTypes
    {
        INTERNATIONAL_TIME,
        SHORT_TIME,
    }

    /// <summary>Date formats.</summary>
    public enum DateFormatTypes
    {
        INTERNATIONAL_DATE,
    }

    /// <summary>Text formats.</summary>
    public enum StringFormatTypes
    {
        String,
    }

    /// <summary>Checks a value read from the user.</summary>
    public interface IValidator<T>
    {
        bool Validate(T value);
    }

    /// <summary>Accepts values not below a minimum (or above it only, when not inclusive).</summary>
    public class MinValidator<T> : IValidator<T>
        where T : IComparable<T>
    {
        public MinValidator(T min)
            : this(min, true)
        {
        }

        public MinValidator(T min, bool inclusive)
        {
            Min = min;
            Inclusive = inclusive;
        }

        public T Min { get; }

        public bool Inclusive { get; }

        public bool Validate(T value)
        {
            int c = value.CompareTo(Min);
            return Inclusive ? c >= 0 : c > 0;
        }
    }

    /// <summary>Accepts values in [min, max].</summary>
    public class MinMaxValidator<T> : IValidator<T>
        where T : IComparable<T>
    {
        public MinMaxValidator(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; }

        public T Max { get; }

        public bool Validate(T value)
        {
            return value.CompareTo(Min) >= 0 && value.CompareTo(Max) <= 0;
        }
    }

    /// <summary>Shows a real value as text in the current units and reads it back.</summary>
    /// <summary>A formatter that reads a number back from text.</summary>
    public interface IFormatter
    {
        double FromString(string text);
    }

    public interface IDoubleFormatter : IFormatter
    {
        /// <summary>For station formatters, the station format (a <see cref="StationFormats"/> value).</summary>
        int FormatterUnits { get; set; }

        NLSmartString ToString(double value);

        NLSmartString ToString(double value, bool forEdit);

        NLSmartString ToString(double value, int decimals);

        NLSmartString ToString(double value, bool forEdit, bool showUnits);

        NLSmartString ToString(double value, bool forEdit, bool showUnits, int decimals);

        /// <summary>Reads a value typed in the current units. A blank text gives the missing value; a text that is
        /// not a number or fails the formatter's validator throws <see cref="NLSmartStringException"/>.</summary>
        double FromString(string text);
    }

    /// <summary>Shows a whole number as text and reads it back.</summary>
    public interface IIntFormatter
    {
        NLSmartString ToString(int value);

        int FromString(string text);
    }

    /// <summary>Shows a date or a time of day.</summary>
    public interface IDateTimeFormatter
    {
        NLSmartString ToString(DateTime value);
    }

    /// <summary>Shows a text.</summary>
    public interface IStringFormatter
    {
        NLSmartString ToString(NLSmartString value);
    }

    /// <summary>
    /// The host's formatters. Units come from the open job's settings (<see cref="OpenWOWorkflowArgs"/>):
    /// SurveyUnit (<see cref="SurveyUnits"/>), AngleUnit (<see cref="AngleUnits"/>), StationFormat and AzimuthFormat.
    /// Values are held in metres, radians and rise/run ratios.
    /// </summary>
    public sealed class Formatters
    {
        private Formatters()
        {
        }

        public static Formatters Instance { get; } = new Formatters();

        public TemperatureUnits TemperatureUnit { get; private set; }

        public PressureUnits PressureUnit { get; private set; }

        public IDoubleFormatter GetDoubleFormatter(DoubleFormatTypes type)
        {
            return new DoubleFormatter(type, null, null);
        }

        public IDoubleFormatter GetDoubleFormatter(DoubleFormatTypes type, IValidator<double> validator)
        {
            return new DoubleFormatter(type, validator, null);
        }

        public IDoubleFormatter GetDoubleFormatter(DoubleFormatTypes type, ICustomDoubleFormatter customFormatter, StationFormats stationFormat)
        {
            return new DoubleFormatter(type, null, stationFormat);
        }

        public IIntFormatter GetIntFormatter(IntFormatTypes type)
        {
            return new IntFormatter(type, null);
        }

        public IIntFormatter GetIntFormatter(IntFormatTypes type, IValidator<int> validator)
        {
            return new IntFormatter(type, validator);
        }

        public IDateTimeFormatter GetTimeFormatter(TimeFormatTypes type)
        {
            return new DateTimeFormatter(type == TimeFormatTypes.SHORT_TIME ? "HH:mm" : "HH:mm:ss");
        }

        public IDateTimeFormatter GetDateFormatter(DateFormatTypes type)
        {
            return new DateTimeFormatter("yyyy-MM-dd");
        }

        public IStringFormatter GetStringFormatter(StringFormatTypes type)
        {
            return new StringFormatter();
        }

        /// <summary>Turns a north-based azimuth into the job's azimuth reference (south-based adds half a turn).</summary>
        public double AdjustForGridDirection(double azimuth)
        {
            if ((AzimuthFormats)OpenWOWorkflowArgs.AzimuthFormat.IntValue == AzimuthFormats.South)
            {
                azimuth += Math.PI;
            }

            return NLMath.Mod2PI(azimuth);
        }

        public void ChangeTemperatureUnit(TemperatureUnits unit)
        {
            TemperatureUnit = unit;
        }

        public void ChangePressureUnit(PressureUnits unit)
        {
            PressureUnit = unit;
        }

        /// <summary>Formats vertical distances the way the rest of the host does.</summary>
        public static class FormatX
        {
            public static NLSmartString FormatVerticalDistance(double value, bool forEdit, bool showUnits)
            {
                return Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(value, forEdit, showUnits);
            }
        }
    }

    /// <summary>Something that converts coordinates for display (handed to map frames).</summary>
    public sealed class Converters
    {
        private Converters()
        {
        }

        public static Converters Instance { get; } = new Converters();
    }
}
