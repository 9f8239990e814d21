// Stand-in for the host application: the platform names and the map's pick radius.
namespace Brimeto.SCS900
{
    /// <summary>Names of the platforms the application runs on (IApplication.PlatformInternalName).</summary>
    public static class CompatibleFunctionLib
    {
        public static class PlatformName
        {
            public const string CE = "CE";
            public const string V10 = "V10";
        }
    }

    /// <summary>Internal names of the platforms (IApplication.PlatformInternalName).</summary>
    public static class PlatformNames
    {
        public const string HANDHELD = "Handheld";
    }

    /// <summary>Radius around a map tap, in device pixels, within which a point is picked.</summary>
    public static class CSConstants
    {
        /// <summary>On a handheld (CE) screen.</summary>
        public const int SEL_RADIUS = 15;

        /// <summary>On any other screen.</summary>
        public const int SEL_RADIUS_INTERNAL = 10;
    }
}

namespace Brimeto.SCS900.Framework.SystemConstants
{
    /// <summary>Internal platform names (IApplication.PlatformInternalName).</summary>
    public static class PlatformConstant
    {
        public const string DESKTOP_PLATFORM_NAME = "Desktop";
    }
}
