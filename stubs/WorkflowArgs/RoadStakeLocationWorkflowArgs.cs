// Stand-in for the host application: the RoadStakeLocationWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class RoadStakeLocationWorkflowArgs
    {
        /// <summary>Data keys, indexed by StakeRoadKeyNames.</summary>
        public static readonly string[] kcf =
        {
            "RoadStakeLocationWorkflowArgs.MODEL",
            "RoadStakeLocationWorkflowArgs.ROAD",
        };

        public enum StakeRoadKeyNames
        {
            MODEL,
            ROAD
        }
    }
}
