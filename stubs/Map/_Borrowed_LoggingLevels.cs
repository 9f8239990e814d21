// Stand-in for the host application: the levels of the application log (borrowed: Data.DataManagement is the Data area's).
namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>Level of a log message.</summary>
    public enum LoggingLevels
    {
        Diagnostic,
        INFO,
    }
}
