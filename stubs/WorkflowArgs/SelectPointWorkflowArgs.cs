// Stand-in for the host application: the SelectPointWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class SelectPointWorkflowArgs
    {
        public const string SelectionAlignment = "SelectPointWorkflowArgs.SelectionAlignment";
        public const string SelectionPoint = "SelectPointWorkflowArgs.SelectionPoint";
        public const string SelectionPoints = "SelectPointWorkflowArgs.SelectionPoints";
    }
}
