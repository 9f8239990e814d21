/// <summary>
/// Holds a named target point with coordinates, tolerances, two flags and range and angle limits.
/// Both constructors first call SetDefault, which clears the name and flags and sets every double
/// to -9.99E+27, the sentinel for a missing value. The second constructor then assigns its ten
/// arguments in order to the fields from Name through MinimumRange. MaximumRange, MinimumAngle and
/// MaximumAngle stay at the sentinel, so callers must check for it before using them.
/// </summary>
internal class MeasurementTarget
{
    private const double MissingValue = -9.99E+27;

    public string Name;
    public double XCoordinate;
    public double YCoordinate;
    public double ZCoordinate;
    public double HorizontalTolerance;
    public double VerticalTolerance;
    public double AngleTolerance;
    public bool IsValid;
    public bool IsLocked;
    public double MinimumRange;
    public double MaximumRange;
    public double MinimumAngle;
    public double MaximumAngle;

    public MeasurementTarget()
    {
        SetDefault();
    }

    public MeasurementTarget(string name, double east, double north, double elev, double lat, double longi, 
        double antHt, bool isManulGps, bool isControlPt, double bearing)
    {
        SetDefault();

        Name = name;
        XCoordinate = east;
        YCoordinate = north;
        ZCoordinate = elev;
        HorizontalTolerance = lat;
        VerticalTolerance = longi;
        AngleTolerance = antHt;

        IsValid = isManulGps;
        IsLocked = isControlPt;

        MinimumRange = bearing;            
    }

    private void SetDefault()
    {
        Name = string.Empty;
        XCoordinate = MissingValue;
        YCoordinate = MissingValue;
        ZCoordinate = MissingValue;
        HorizontalTolerance = MissingValue;
        VerticalTolerance = MissingValue;
        AngleTolerance = MissingValue;
        IsValid = false;
        IsLocked = false;
        MinimumRange = MissingValue;
        MaximumRange = MissingValue;
        MinimumAngle = MissingValue;
        MaximumAngle = MissingValue;
    }
}
