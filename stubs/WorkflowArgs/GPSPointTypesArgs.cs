// Stand-in for the host application: the GPSPointTypesArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class GPSPointTypesArgs
    {
        public const string IsLastStaticMeasurePoint = "GPSPointTypesArgs.IsLastStaticMeasurePoint";
        public const string MeasureMode = "GPSPointTypesArgs.MeasureMode";
    }
}
