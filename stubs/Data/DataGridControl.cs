// Stand-in for the host application: the data grid is a control that a panel shows.
namespace Brimeto.SCS900.Framework.Data
{
    public partial interface IGCDataGrid : Brimeto.SCS900.UI.IGCUIControl
    {
    }
}
