// Stand-in for the host application: the TargetSetupElevationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TargetSetupElevationArgs
    {
        public const string IsLastMeasuredPoint = "TargetSetupElevationArgs.IsLastMeasuredPoint";
        public const string MeasuredData = "TargetSetupElevationArgs.MeasuredData";
        public const string PerformCheckForClick = "TargetSetupElevationArgs.PerformCheckForClick";
    }
}
