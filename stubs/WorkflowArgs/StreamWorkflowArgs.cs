// Stand-in for the host application: the StreamWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StreamWorkflowArgs
    {
        public const string ButtonPanelMeasureKeyUp = "StreamWorkflowArgs.ButtonPanelMeasureKeyUp";
        public const string HaveTask = "StreamWorkflowArgs.HaveTask";
        public const string TheShotData = "StreamWorkflowArgs.TheShotData";
    }
}
