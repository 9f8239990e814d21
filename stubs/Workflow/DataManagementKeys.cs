// Stand-in for the host application: keys of the data management workflows' arguments.
namespace Brimeto.SCS900.Data.DataManagement.Workflows
{
    public enum DAT
    {
        DAT_POLYLINE,
        DAT_ALIGNMENT,
        DAT_STAKEOUT_LINE_SELECTED_START_POINT,
    }
}
