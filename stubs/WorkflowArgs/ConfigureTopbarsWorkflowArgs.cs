// Stand-in for the host application: the ConfigureTopbarsWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ConfigureTopbarsWorkflowArgs
    {
        public const string FirstTopbar = "ConfigureTopbarsWorkflowArgs.FirstTopbar";
        public const string SecondTopbar = "ConfigureTopbarsWorkflowArgs.SecondTopbar";
    }
}
