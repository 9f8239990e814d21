// Stand-in for the host application: the ids of the feature screen's controls and menu groups.
namespace Brimeto.SCS900.UI
{
    /// <summary>Which cut/fill control of the feature screen a value goes to.</summary>
    public enum FeatureControlEnum
    {
        CutFill1 = 1,
        CutFill2 = 2,
        DesignDelta = 3,
    }

    /// <summary>The measurement screen's controls.</summary>
    public static class MeasurementFeature
    {
        public enum EControl
        {
            eControl_DesignElevation1 = 1,
            eControl_DesignElevation2 = 2,
            eControl_ElevationDeltaFromDesign = 3,
        }
    }

    /// <summary>The menu groups of the main menu.</summary>
    public enum MENU_GROUP_ID
    {
        MAIN,
        COGO,
    }
}

namespace Brimeto.SCS900.UI
{
    /// <summary>Names of the vector icons of the menus.</summary>
    public static class VectorCanvas
    {
        public const string kMenu_FIXED = "kMenu_FIXED";
        public const string kMenu_RANDOM = "kMenu_RANDOM";
    }
}

namespace Brimeto.SCS900.UI
{
    /// <summary>Status bar items that share one place on the bar; the stand-in keeps them in order.</summary>
    public class OverlappingStatusItemsController
    {
        public OverlappingStatusItemsController(IGCStatusBarItem[] items)
        {
            Items = items ?? new IGCStatusBarItem[0];
        }

        public IGCStatusBarItem[] Items { get; private set; }
    }
}

namespace Brimeto.SCS900.UI
{
    /// <summary>Numbered keys of the data a workflow hands the UI workflows it starts.</summary>
    public enum DataKeyType
    {
        DATA_KEY_MAP = 2,
    }
}
