// Stand-in for the host application: the StationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StationArgs
    {
        public const string DREAMSHOT_WITHOUT_ENACTING_DO_NOT_STORE_RESULTS = "StationArgs.DREAMSHOT_WITHOUT_ENACTING_DO_NOT_STORE_RESULTS";
    }
}
