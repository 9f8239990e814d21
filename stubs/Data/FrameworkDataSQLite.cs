// Stand-in for the host application: types of Brimeto.SCS900.Framework.Data.SQLite.
namespace Brimeto.SCS900.Framework.Data.SQLite
{
    public partial class ShapeAttribute
    {
    }

    public partial interface IGCShapeLayer
    {
    }

}
