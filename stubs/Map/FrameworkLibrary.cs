// Stand-in for the host application: the application's platform names (Brimeto.SCS900.Framework.Library).
namespace Brimeto.SCS900.Framework.Library
{
    public static class SCSApp
    {
        /// <summary>The internal platform name of the desktop (office) application.</summary>
        public const string DefaultDesktopPlatformType = "Desktop";
    }
}
