// Stand-in for the host application: Brimeto.Notelib.Units, the unit and format choices.
namespace Brimeto.Notelib.Units
{
    /// <summary>Where azimuths are counted from.</summary>
    public enum AzimuthFormats
    {
        North = 0,
        South = 1,
    }

    /// <summary>Order in which coordinates are shown: easting first or northing first.</summary>
    public enum CoordinateOrders
    {
        EN = 0,
        NE = 1,
    }

    /// <summary>Units for atmospheric pressure.</summary>
    public enum PressureUnits
    {
        mbar = 0,
        inHg = 1,
        hPa = 2,
    }

    /// <summary>Units for temperature.</summary>
    public enum TemperatureUnits
    {
        Celsius = 0,
        Fahrenheit = 1,
    }

    /// <summary>Units for distances and coordinates.</summary>
    public enum SurveyUnits
    {
        Meters = 0,
        InternationalFeet = 1,
        USSurveyFeet = 2,
    }

    /// <summary>Units for angles.</summary>
    public enum AngleUnits
    {
        DegreesMinutesSeconds = 0,
        DecimalDegrees = 1,
        Gons = 2,
        Mils = 3,
    }

    /// <summary>How stations along an alignment are written: plain, or with a "+" after the hundreds or thousands.</summary>
    public enum StationFormats
    {
        Plain = 0,
        Hundreds = 1,
        Thousands = 2,
    }
}
