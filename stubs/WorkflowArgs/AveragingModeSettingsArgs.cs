// Stand-in for the host application: the AveragingModeSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class AveragingModeSettingsArgs
    {
        public static readonly DoubleParam AveragingModeAngleTolerance = new DoubleParam("AveragingModeSettingsArgs.AveragingModeAngleTolerance", null, 0.0);
        public static readonly DoubleParam AveragingModeDistanceTolerance = new DoubleParam("AveragingModeSettingsArgs.AveragingModeDistanceTolerance", null, 0.0);
        public static readonly IntParam AveragingModeMeasurementSets = new IntParam("AveragingModeSettingsArgs.AveragingModeMeasurementSets", null, 0);
        public static readonly BoolParam AveragingModeUseAutolock = new BoolParam("AveragingModeSettingsArgs.AveragingModeUseAutolock", null, false);
        public static readonly DoubleParam DRAveragingModeAngleTolerance = new DoubleParam("AveragingModeSettingsArgs.DRAveragingModeAngleTolerance", null, 0.0);
        public static readonly DoubleParam DRAveragingModeDistanceTolerance = new DoubleParam("AveragingModeSettingsArgs.DRAveragingModeDistanceTolerance", null, 0.0);
        public static readonly IntParam DRAveragingModeMeasurementSets = new IntParam("AveragingModeSettingsArgs.DRAveragingModeMeasurementSets", null, 0);
    }
}
