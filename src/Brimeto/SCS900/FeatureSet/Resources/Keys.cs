namespace Brimeto.SCS900.FeatureSet.Resources.Keys
{
    /// <summary>
    /// The feature set's resource keys. Files import this namespace; no key is read yet.
    /// </summary>
    internal static class ResourceKeys
    {
    }
}
