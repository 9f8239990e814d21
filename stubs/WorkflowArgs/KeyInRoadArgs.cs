// Stand-in for the host application: the KeyInRoadArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Declares the road key-in settings as static parameter objects. Each is built from its
    /// class-qualified name, null and a zero, empty or false value.
    /// </summary>
    public static class KeyInRoadArgs
    {
        public static readonly IntParam HalSegmentEntryMethod = new IntParam("KeyInRoadArgs.HalSegmentEntryMethod", null, 0);
        public static readonly BoolParam OverwriteFlag = new BoolParam("KeyInRoadArgs.OverwriteFlag", null, false);
        public static readonly StringParam RoadName = new StringParam("KeyInRoadArgs.RoadName", null, NLSmartString.Empty);
        public static readonly IntParam ValSymParabolaMethod = new IntParam("KeyInRoadArgs.ValSymParabolaMethod", null, 0);
    }
}
