// Stand-in for the host application: the MeasureArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class MeasureArgs
    {
        public const string HorMeasSave = "MeasureArgs.HorMeasSave";
        public const string IsLiveData = "MeasureArgs.IsLiveData";
        public const string LastTSShot = "MeasureArgs.LastTSShot";
        public const string PerformStartStop = "MeasureArgs.PerformStartStop";
        public const string RedoMode = "MeasureArgs.RedoMode";
    }
}
