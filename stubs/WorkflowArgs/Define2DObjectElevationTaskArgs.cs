// Stand-in for the host application: the Define2DObjectElevationTaskArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class Define2DObjectElevationTaskArgs
    {
        public const string HasActiveDesignPoints = "Define2DObjectElevationTaskArgs.HasActiveDesignPoints";
        public const string HasActiveDesignRoad = "Define2DObjectElevationTaskArgs.HasActiveDesignRoad";
        public const string HasActiveDesignSurface = "Define2DObjectElevationTaskArgs.HasActiveDesignSurface";
        public const string UnderlyingObject = "Define2DObjectElevationTaskArgs.UnderlyingObject";
        public const string UnderlyingObjectHasElevation = "Define2DObjectElevationTaskArgs.UnderlyingObjectHasElevation";
    }
}
