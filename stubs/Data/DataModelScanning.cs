// Stand-in for the host application: types of Brimeto.SCS900.DataModel.Scanning.
namespace Brimeto.SCS900.DataModel.Scanning
{
    public partial class PointLocation
    {
    }

    public partial interface IMapExtent
    {
    }

    public partial class LocationRect
    {
    }

    public partial class MapGridTable
    {
    }

    public partial class VProfilePlane
    {
    }

    public partial class MapGridTableBuilder
    {
    }

    public partial class GrowableMapGridTable
    {
    }

}
