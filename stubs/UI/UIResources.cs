// Stand-in for the host application: names of the UI's shared map layers.
namespace Brimeto.SCS900.UI
{
    /// <summary>Names of the map layers the UI shares between maps.</summary>
    public static class UIResources
    {
        /// <summary>The layer of the info map that shows an alignment's tangent points.</summary>
        public const string CommonInfoMapTangetPointLayerName = "CommonInfoMapTangetPointLayerName";
    }
}
