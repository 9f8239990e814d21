// Stand-in for the host application: the DataLoggingArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class DataLoggingArgs
    {
        public const string AutoCollection = "DataLoggingArgs.AutoCollection";
        public const string DataLoggingPointName = "DataLoggingArgs.DataLoggingPointName";
        public const string DirectInput = "DataLoggingArgs.DirectInput";
    }
}
