namespace Brimeto.SCS900.FeatureSet.Properties
{
    /// <summary>
    /// The feature set's own resource texts (the utility locator's port names). The resource file is
    /// not part of the sources: each text is its own name, with the format's places.
    /// </summary>
    internal static class Resources
    {
        /// <summary>The port of a utility locator built into the device.</summary>
        public static string UTILITY_LOCATOR_DEVICE_PORT_NAME
        {
            get { return "UTILITY_LOCATOR_DEVICE_PORT_NAME"; }
        }

        /// <summary>The port of a utility locator on a COM port: {0} is the port number.</summary>
        public static string UTILITY_LOCATOR_COM_PORT_NAME
        {
            get { return "UTILITY_LOCATOR_COM_PORT_NAME {0}"; }
        }
    }
}
