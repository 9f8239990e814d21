// Stand-in for the host application: the configuration interface of the UI namespace (named by an alias only).
namespace Brimeto.SCS900.UI
{
    /// <summary>The application's configuration.</summary>
    public interface IGCConfig
    {
    }
}
