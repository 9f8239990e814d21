// Stand-in for the host application: the WOTargetInfoArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class WOTargetInfoArgs
    {
        public const string ALLOW_SKIP = "WOTargetInfoArgs.ALLOW_SKIP";
        public const string STATION_NAME = "WOTargetInfoArgs.STATION_NAME";
    }
}
