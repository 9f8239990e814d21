// Stand-in for the host application: the StakeoutPlaneCenterLocationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StakeoutPlaneCenterLocationArgs
    {
        public static readonly DoubleParam PtEasting = new DoubleParam("StakeoutPlaneCenterLocationArgs.PtEasting", null, 0.0);
        public static readonly DoubleParam PtNorthing = new DoubleParam("StakeoutPlaneCenterLocationArgs.PtNorthing", null, 0.0);
    }
}
