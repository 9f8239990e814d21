// Stand-in for the host application: types of Brimeto.SCS900.Data.ProData.
namespace Brimeto.SCS900.Data.ProData
{
    public partial class RoadTemplateSelectionModel
    {
    }

}
