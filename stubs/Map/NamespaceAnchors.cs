// Stand-in for the host application: host namespaces outside Brimeto that the feature set imports.
// Each holds an internal anchor, so that the namespace resolves.

namespace ATG.Testing { internal static class NamespaceAnchorMap1 { } }
namespace FeatureSet.FeatureSetInterface { internal static class NamespaceAnchorMap2 { } }
namespace FeatureSet.Stakeout { internal static class NamespaceAnchorMap3 { } }
namespace Utilities { internal static class NamespaceAnchorMap7 { } }
namespace Brimeto.SCS900.Framework.Projects { internal static class NamespaceAnchorMap8 { } }
