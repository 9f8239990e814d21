// Stand-in for the host application: the GPSLogFileArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class GPSLogFileArgs
    {
        public static readonly StringParam LogFileName = new StringParam("GPSLogFileArgs.LogFileName", null, NLSmartString.Empty);
    }
}
