// Stand-in for the host application: the native DXF library (its file object and its cache switch).
namespace SCS900DxfUnmanaged
{
    /// <summary>A DXF file held by the host's native DXF library: the entities written to it, as DXF group lines.</summary>
    public class NativeDxfFile
    {
        public System.Collections.Generic.List<string> Entities { get; } = new System.Collections.Generic.List<string>();

        /// <summary>Writes the entities as a DXF file with one ENTITIES section.</summary>
        public void Save(string path)
        {
            var lines = new System.Collections.Generic.List<string> { "0", "SECTION", "2", "ENTITIES" };
            lines.AddRange(Entities);
            lines.AddRange(new[] { "0", "ENDSEC", "0", "EOF" });
            string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            System.IO.Directory.CreateDirectory(folder);
            System.IO.File.WriteAllLines(path, lines);
        }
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
