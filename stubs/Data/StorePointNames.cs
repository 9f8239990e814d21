// Stand-in for the host application: the store point workflow's data names and the object types it saves.
namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>Names of the data the store point workflow reads from its args.</summary>
    public static class Store
    {
        public const string NAME_FOR_POINT = "Store.NAME_FOR_POINT";
        public const string POSITION_FOR_POINT = "Store.POSITION_FOR_POINT";
        public const string TS_OBSERVATION_DATA = "Store.TS_OBSERVATION_DATA";
        public const string POINT_TYPE_FOR_POINT = "Store.POINT_TYPE_FOR_POINT";
        public const string NAME_TYPE_FOR_POINT = "Store.NAME_TYPE_FOR_POINT";
    }

    /// <summary>The kinds of object a measured shot is saved as (SaveObjectWorkflowArgs.LastPointType).</summary>
    public enum MS_OBJECT_TYPES
    {
        OBJECT_TYPE_MS_POINT,
        OBJECT_TYPE_RESTRICTED_POINT,
    }
}
