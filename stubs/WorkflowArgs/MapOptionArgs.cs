// Stand-in for the host application: the MapOptionArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class MapOptionArgs
    {
        public static readonly StringParam CVMap_LastComputedDesignName = new StringParam("MapOptionArgs.CVMap_LastComputedDesignName", null, NLSmartString.Empty);
        public static readonly BoolParam CVMap_NeedUpdateElevation = new BoolParam("MapOptionArgs.CVMap_NeedUpdateElevation", null, false);
        public static readonly BoolParam ShowCrossSectionLine = new BoolParam("MapOptionArgs.ShowCrossSectionLine", null, false);
        public static readonly BoolParam ShowCutFillGrid = new BoolParam("MapOptionArgs.ShowCutFillGrid", null, false);
        public static readonly BoolParam ShowCutFillSurfaceGrid = new BoolParam("MapOptionArgs.ShowCutFillSurfaceGrid", null, false);
        public static readonly BoolParam ShowDesignContours = new BoolParam("MapOptionArgs.ShowDesignContours", null, false);
        public static readonly BoolParam ShowDesignMap = new BoolParam("MapOptionArgs.ShowDesignMap", null, false);
        public static readonly BoolParam ShowEbubble = new BoolParam("MapOptionArgs.ShowEbubble", null, false);
        public static readonly BoolParam ShowElevGrid = new BoolParam("MapOptionArgs.ShowElevGrid", null, false);
        public static readonly BoolParam ShowGrid = new BoolParam("MapOptionArgs.ShowGrid", null, false);
        public static readonly BoolParam ShowLightBar = new BoolParam("MapOptionArgs.ShowLightBar", null, false);
        public static readonly BoolParam ShowRoadway = new BoolParam("MapOptionArgs.ShowRoadway", null, false);
        public static readonly BoolParam ShowStakeoutPts = new BoolParam("MapOptionArgs.ShowStakeoutPts", null, false);
    }
}
