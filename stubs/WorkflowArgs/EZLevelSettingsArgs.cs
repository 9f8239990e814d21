// Stand-in for the host application: the EZLevelSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Declares the EZ level settings as static parameter objects. Each is built from its
    /// class-qualified name, a null second argument and a zero or false value.
    /// </summary>
    public static class EZLevelSettingsArgs
    {
        public static readonly DoubleParam BenchmarkElevation = new DoubleParam("EZLevelSettingsArgs.BenchmarkElevation", null, 0.0);
        public static readonly BoolParam EZLevelActive = new BoolParam("EZLevelSettingsArgs.EZLevelActive", null, false);
        public static readonly DoubleParam EZLevelElevation = new DoubleParam("EZLevelSettingsArgs.EZLevelElevation", null, 0.0);
        public static readonly DoubleParam OffsetElevation = new DoubleParam("EZLevelSettingsArgs.OffsetElevation", null, 0.0);
        public static readonly BoolParam Remasure = new BoolParam("EZLevelSettingsArgs.Remasure", null, false);
        public static readonly DoubleParam TargetHeight = new DoubleParam("EZLevelSettingsArgs.TargetHeight", null, 0.0);
        public static readonly DoubleParam ToleranceHigh = new DoubleParam("EZLevelSettingsArgs.ToleranceHigh", null, 0.0);
        public static readonly DoubleParam ToleranceLow = new DoubleParam("EZLevelSettingsArgs.ToleranceLow", null, 0.0);
    }
}
