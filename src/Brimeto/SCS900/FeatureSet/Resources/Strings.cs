namespace Brimeto.SCS900.FeatureSet.Resources
{
    /// <summary>
    /// The feature set's own texts (the diagnostic log lines of the feature controller). The
    /// resource file is not part of the sources: each text is its own name, with the format's places.
    /// </summary>
    internal static class Strings
    {
        /// <summary>Latitude, longitude (degrees) and height sent to the event services: {0} {1} {2}.</summary>
        public static string Current_Position
        {
            get { return "Current_Position {0} {1} {2}"; }
        }

        public static string GPS_Position_Invalid
        {
            get { return "GPS_Position_Invalid"; }
        }

        public static string Height_Invalid
        {
            get { return "Height_Invalid"; }
        }

        public static string Map_Not_Calibrated
        {
            get { return "Map_Not_Calibrated"; }
        }

        /// <summary>Grid coordinates x, y, z: {0} {1} {2}.</summary>
        public static string Grid_Coordinates
        {
            get { return "Grid_Coordinates {0} {1} {2}"; }
        }
    }
}
