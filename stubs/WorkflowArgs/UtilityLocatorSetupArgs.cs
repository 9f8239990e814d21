// Stand-in for the host application: the UtilityLocatorSetupArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class UtilityLocatorSetupArgs
    {
        public static readonly BoolParam ApplyDepth = new BoolParam("UtilityLocatorSetupArgs.ApplyDepth", null, false);
        public static readonly IntParam LastDeviceBrand = new IntParam("UtilityLocatorSetupArgs.LastDeviceBrand", null, 0);
        public static readonly StringParam LastDeviceName = new StringParam("UtilityLocatorSetupArgs.LastDeviceName", null, NLSmartString.Empty);
        public static readonly IntParam LastUsedComPort = new IntParam("UtilityLocatorSetupArgs.LastUsedComPort", null, 0);
    }
}
