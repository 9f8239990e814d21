// Stand-in for the host application: the DisplaySlopeValueSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class DisplaySlopeValueSettingsArgs
    {
        public static readonly IntParam DisplaySlopeFormatType = new IntParam("DisplaySlopeValueSettingsArgs.DisplaySlopeFormatType", null, 0);
        public static readonly IntParam DisplayVDistanceMethodType = new IntParam("DisplaySlopeValueSettingsArgs.DisplayVDistanceMethodType", null, 0);
        public static readonly IntParam StakeReportDisplaySlopeRatioType = new IntParam("DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeRatioType", null, 0);
        public static readonly DoubleParam StakeReportDisplaySlopeTolerance = new DoubleParam("DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeTolerance", null, 0.0);
        public static readonly IntParam StakeReportDisplaySlopeType = new IntParam("DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType", null, 0);
    }
}
