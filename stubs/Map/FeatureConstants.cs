// Stand-in for the host application: the data keys features and workflows hand each other (Brimeto.SCS900.Base).
namespace Brimeto.SCS900.Base
{
    /// <summary>Names of the data a file browser or road selection takes and gives back in its args.</summary>
    public static class FeatureConstants
    {
        public const string FILE_BROWSER_INIT_PATH_DATAKEY = "FILE_BROWSER_INIT_PATH";
        public const string FILE_BROWSER_LAST_PATH_DATAKEY = "FILE_BROWSER_LAST_PATH";
        public const string FILE_BROWSER_FILTER_NAMES_DATAKEY = "FILE_BROWSER_FILTER_NAMES";
        public const string FILE_BROWSER_EXTENSIONS_DATAKEY = "FILE_BROWSER_EXTENSIONS";
        public const string FILE_BROWSER_OVERWRITE_DATAKEY = "FILE_BROWSER_OVERWRITE";
        public const string FILE_BROWSER_MUSTEXIST_DATAKEY = "FILE_BROWSER_MUSTEXIST";
        public const string ROAD_POLYLINE_NAME_KEY = "ROAD_POLYLINE_NAME";
    }
}
