// Stand-in for the host application: Brimeto.Notelib.ICustomDoubleFormatter, an object that formats its own values.
namespace Brimeto.Notelib
{
    /// <summary>
    /// An object (an alignment) that the double formatters hand values to for its own way of showing them (stations).
    /// </summary>
    public interface ICustomDoubleFormatter
    {
    }
}
