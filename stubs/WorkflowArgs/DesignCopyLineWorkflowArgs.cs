// Stand-in for the host application: the DesignCopyLineWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class DesignCopyLineWorkflowArgs
    {
        public const string ARGNAME_DISPLAY_MESSAGE = "DesignCopyLineWorkflowArgs.ARGNAME_DISPLAY_MESSAGE";
        public const string ARGNAME_SHOW_ELEVATION_INFO = "DesignCopyLineWorkflowArgs.ARGNAME_SHOW_ELEVATION_INFO";
    }
}
