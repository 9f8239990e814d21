// Stand-in for the host application: the EnableSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Declares four display and setup switches as static BoolParam objects. Each is built from its
    /// class-qualified name, null and false.
    /// </summary>
    public static class EnableSettingsArgs
    {
        public static readonly BoolParam DisplayPublishCoordinateSystemCalibration = new BoolParam("EnableSettingsArgs.DisplayPublishCoordinateSystemCalibration", null, false);
        public static readonly BoolParam DisplayRecheckSystemMessage = new BoolParam("EnableSettingsArgs.DisplayRecheckSystemMessage", null, false);
        public static readonly BoolParam DisplayTapHoldSystemCheckMessage = new BoolParam("EnableSettingsArgs.DisplayTapHoldSystemCheckMessage", null, false);
        public static readonly BoolParam EnableUtilityLocatorSetup = new BoolParam("EnableSettingsArgs.EnableUtilityLocatorSetup", null, false);
    }
}
