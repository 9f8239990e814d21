// Stand-in for the host application: the DXF design documents that hold the arcs and circles the user creates.
namespace Brimeto.SCS900.Data.DataManagement
{
    using System.Collections.Generic;
    using SCS900DxfUnmanaged;

    /// <summary>A DXF design document: its native file and the names of the arcs (or circles) it holds.</summary>
    public class DxfDocument : Brimeto.SCS900.Framework.Data.IGCShapeObjectDocument
    {
        private readonly List<string> names = new List<string>();
        private readonly NativeDxfFile file = new NativeDxfFile();

        public DxfDocument(GCDocumentType type)
        {
            DocumentType = type;
        }

        public GCDocumentType DocumentType { get; }

        public string FilePath { get; private set; }

        public bool ShouldLoadStakeoutPoints { get; set; }

        public bool ShouldLoadArc { get; set; }

        public bool ShouldLoadCircle { get; set; }

        public bool IsReadOnly()
        {
            return false;
        }

        public bool OpenDocument(string path, bool readOnly)
        {
            FilePath = path;
            return true;
        }

        public object GetInternalObject()
        {
            return file;
        }

        public IEnumerable<string> GetArcNames()
        {
            return names;
        }

        public IEnumerable<string> GetCircleNames()
        {
            return names;
        }

        public void AddArcName(string name)
        {
            names.Add(name);
        }

        public void AddCircleName(string name)
        {
            names.Add(name);
        }
    }
}

namespace Brimeto.SCS900.Framework.Settings
{
    /// <summary>File names of the project's folders.</summary>
    public static class PathTemplate
    {
        /// <summary>The design's DXF file that keyed-in arcs are written to.</summary>
        public const string DOT_DEFAULT_DXF = "Default.dxf";
    }
}
