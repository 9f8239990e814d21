// Stand-in for the host application: the ComputeDeltaValuesArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ComputeDeltaValuesArgs
    {
        public const string RvHiPointLocation = "ComputeDeltaValuesArgs.RvHiPointLocation";
        public const string StHiPointLocation = "ComputeDeltaValuesArgs.StHiPointLocation";
    }
}
