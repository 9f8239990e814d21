using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The name a feature shows (in the log and the reports) for its FEATURE_TYPE.
    /// </summary>
    public static class FeatureIDToName
    {
        public static NLSmartString FeatureName(FEATURE_TYPE featureID)
        {
            return NLSmartString.FromFixedText(featureID.ToString());
        }
    }
}
