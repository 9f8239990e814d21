// Stand-in for the host application: members of Brimeto.SCS900.Data.DxfData that the feature set calls.
namespace Brimeto.SCS900.Data.DxfData
{
}
