// Stand-in for the host application: the MeasureHeightArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class MeasureHeightArgs
    {
        public static readonly DoubleParam GroundElevationParam = new DoubleParam("MeasureHeightArgs.GroundElevationParam", null, 0.0);
        public static readonly DoubleParam MeasuredPoleHeightParam = new DoubleParam("MeasureHeightArgs.MeasuredPoleHeightParam", null, 0.0);
    }
}
