// Stand-in for the host application: the CommonArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CommonArgs
    {
        public const string USER_CANCELLED = "CommonArgs.USER_CANCELLED";
        public const string USE_DREAM_SHOT_WITHOUT_ENACTING_1 = "CommonArgs.USE_DREAM_SHOT_WITHOUT_ENACTING_1";
    }
}
