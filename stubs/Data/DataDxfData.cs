// Stand-in for the host application: types of Brimeto.SCS900.Data.DxfData.
namespace Brimeto.SCS900.Data.DxfData
{
    public partial class CreateArcModel
    {
    }

    public partial class CreateCircleModel
    {
    }


}
