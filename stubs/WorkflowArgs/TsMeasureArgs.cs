// Stand-in for the host application: the TsMeasureArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TsMeasureArgs
    {
        public const string MeasureOnly = "TsMeasureArgs.MeasureOnly";
        public const string MeasureTask = "TsMeasureArgs.MeasureTask";
        public const string StoreMeasurement = "TsMeasureArgs.StoreMeasurement";
    }
}
