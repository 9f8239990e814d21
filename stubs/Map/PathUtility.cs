// Stand-in for the host application: the application's folders (Brimeto.SCS900.Framework.Utility).
namespace Brimeto.SCS900.Framework.Utility
{
    /// <summary>Where the application keeps its data (the start or a test sets it; empty until then).</summary>
    public static class PathUtility
    {
        public static string DataDirectory { get; set; } = string.Empty;
    }
}
