// Stand-in for the host application: the line stake out and check settings' choice of elevation method.
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Data.DataManagement.Workflows
{
    /// <summary>The stake out line settings: which line elevation method applies first.</summary>
    public static class GetStakeoutLineParamsWorkflow
    {
        /// <summary>The line's own elevations unless the line is 2D, else the design surface when there is one, else a keyed-in elevation.</summary>
        public static StakeoutSettingArgs.StakeLineElevationMethod GetFirstValidMethod(bool isRoad, bool is2D, bool hasDesignSurface)
        {
            StakeoutSettingArgs.StakeLineElevations value = !is2D ? StakeoutSettingArgs.StakeLineElevations.POINT
                : hasDesignSurface ? StakeoutSettingArgs.StakeLineElevations.DESIGN_SURFACE
                : StakeoutSettingArgs.StakeLineElevations.USER_ENTERED;
            return new StakeoutSettingArgs.StakeLineElevationMethod(value, value.ToString());
        }
    }

    /// <summary>The check line settings: which line elevation method applies first.</summary>
    public static class GetCheckLineParamsWorkflow
    {
        /// <summary>The line's own elevations unless the line is 2D, else the design surface when there is one, else a keyed-in elevation.</summary>
        public static CheckSettingArgs.CheckLineElevationMethod GetFirstValidMethod(bool isStakeout, bool is2D, bool hasDesignSurface)
        {
            CheckSettingArgs.CheckLineElevations value = !is2D ? CheckSettingArgs.CheckLineElevations.FROM_LINE
                : hasDesignSurface ? CheckSettingArgs.CheckLineElevations.FROM_DESIGN_SURFACE
                : CheckSettingArgs.CheckLineElevations.USER_ENTERED;
            return new CheckSettingArgs.CheckLineElevationMethod(value, value.ToString());
        }
    }
}
