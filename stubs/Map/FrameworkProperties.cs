// Stand-in for the host application: the framework's user settings.
namespace Brimeto.SCS900.Framework.Properties
{
    /// <summary>The framework's settings; each holds what is set on it.</summary>
    public sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        /// <summary>Prefix of the names of measured points.</summary>
        public string MeasurementPointNamePrefix { get; set; } = string.Empty;
    }
}
