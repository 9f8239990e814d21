// Stand-in for the host application: the CSV design document that stakeout points are written to.
namespace Brimeto.SCS900.Framework.Data
{
    using Brimeto.Notelib;

    /// <summary>A design document of points kept in a CSV file.</summary>
    public interface IGCShapeCsvDocument : IGCShapeObjectDocument
    {
        void StartWritingPoints();

        void WritePoint(NLLocation location, string name, string description, object objectStore);

        void WritePoint(IGCPoint point);

        void EndWritingPoints(bool save);
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// A CSV design document: each written point becomes a stakeout point of the job and a line
    /// "name,northing,easting,elevation,code" of the file, which is written when the writing ends.
    /// </summary>
    public class CsvDocument : IGCShapeCsvDocument
    {
        private readonly List<string> lines = new List<string>();

        public string FilePath { get; private set; }

        public GCDocumentType DocumentType
        {
            get { return GCDocumentType.CSV_DOCUMENT; }
        }

        public bool IsReadOnly()
        {
            return false;
        }

        /// <summary>Opens the file (its lines are kept; a missing file is started empty).</summary>
        public bool OpenDocument(string path, bool readOnly)
        {
            FilePath = path;
            lines.Clear();
            if (File.Exists(path))
            {
                lines.AddRange(File.ReadAllLines(path));
            }

            return true;
        }

        public void StartWritingPoints()
        {
        }

        public void WritePoint(NLLocation location, string name, string description, object objectStore)
        {
            var point = new StakeoutShapePoint(this, location, name, description);
            SCS900ShapeObjectDB.Instance.SavePoint(point);
            lines.Add(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}", name, location.y, location.x, location.z, description));
        }

        public void WritePoint(IGCPoint point)
        {
            WritePoint(point.Location, point.Name, point.Code, null);
        }

        public void EndWritingPoints(bool save)
        {
            if (save && !string.IsNullOrEmpty(FilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllLines(FilePath, lines);
            }
        }
    }
}
