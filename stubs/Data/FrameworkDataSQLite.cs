// Stand-in for the host application: types of Brimeto.SCS900.Framework.Data.SQLite.
namespace Brimeto.SCS900.Framework.Data.SQLite
{
    /// <summary>
    /// A named attribute (column) of a job record.
    /// </summary>
    public partial class ShapeAttribute
    {
        public ShapeAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public partial interface IGCShapeLayer
    {
        /// <summary>The file the layer is stored in.</summary>
        string FileName { get; }
    }

    /// <summary>The job's points layer.</summary>
    public class GCShapeLayer : IGCShapeLayer
    {
        public GCShapeLayer(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

}
