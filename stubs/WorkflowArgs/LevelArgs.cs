// Stand-in for the host application: the LevelArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class LevelArgs
    {
        public static readonly IntParam LastLaserPlummetState = new IntParam("LevelArgs.LastLaserPlummetState", null, 0);
        public static readonly BoolParam LastLevelCompensatorEnabled = new BoolParam("LevelArgs.LastLevelCompensatorEnabled", null, false);
    }
}
