// Stand-in for the host application: the SCS900Tasks_Common_WorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class SCS900Tasks_Common_WorkflowArgs
    {
        public const string TaskDataChanged = "SCS900Tasks_Common_WorkflowArgs.TaskDataChanged";
    }
}
