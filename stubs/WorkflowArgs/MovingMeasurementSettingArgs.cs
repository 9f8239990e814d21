// Stand-in for the host application: the MovingMeasurementSettingArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class MovingMeasurementSettingArgs
    {
        public static readonly DoubleParam Density = new DoubleParam("MovingMeasurementSettingArgs.Density", null, 0.0);
        public static readonly DoubleParam ElevationChange = new DoubleParam("MovingMeasurementSettingArgs.ElevationChange", null, 0.0);
        public static readonly IntParam RecordIntervalMode = new IntParam("MovingMeasurementSettingArgs.RecordIntervalMode", null, 0);
        public static readonly IntParam Time = new IntParam("MovingMeasurementSettingArgs.Time", null, 0);
    }
}
