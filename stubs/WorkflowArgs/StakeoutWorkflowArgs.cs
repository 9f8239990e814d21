// Stand-in for the host application: the StakeoutWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StakeoutWorkflowArgs
    {
        public const string USER_SELECTED_ROAD_CATCH_POINT = "StakeoutWorkflowArgs.USER_SELECTED_ROAD_CATCH_POINT";
    }
}
