// Stand-in for the host application: the TsSetupSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TsSetupSettingsArgs
    {
        public static readonly DoubleParam LastSetupHTol = new DoubleParam("TsSetupSettingsArgs.LastSetupHTol", null, 0.0);
        public static readonly DoubleParam LastSetupVTol = new DoubleParam("TsSetupSettingsArgs.LastSetupVTol", null, 0.0);
    }
}
