// Stand-in for the host application: the native DXF library (its file object and its cache switch).
namespace SCS900DxfUnmanaged
{
    /// <summary>A DXF file held by the host's native DXF library; the stand-in holds no content.</summary>
    public class NativeDxfFile
    {
    }

    /// <summary>Switches of the native DXF library.</summary>
    public static class SCS900DxfUnmanagedLib
    {
        /// <summary>Whether the library caches the DXF entities it reads.</summary>
        public static bool CacheEnabled { get; private set; }

        public static void EnableCache(bool enable)
        {
            CacheEnabled = enable;
        }
    }
}
