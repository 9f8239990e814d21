// Stand-in for the host application: the DisplaySlopeValueSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class DisplaySlopeValueSettingsArgs
    {
        public static readonly IntParam DisplaySlopeFormatType = new IntParam("DisplaySlopeValueSettingsArgs.DisplaySlopeFormatType", null, 0);
        public static readonly IntParam DisplayVDistanceMethodType = new IntParam("DisplaySlopeValueSettingsArgs.DisplayVDistanceMethodType", null, 0);
        public static readonly IntParam StakeReportDisplaySlopeRatioType = new IntParam("DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeRatioType", null, 0);
        public static readonly DoubleParam StakeReportDisplaySlopeTolerance = new DoubleParam("DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeTolerance", null, 0.0);
        public static readonly IntParam StakeReportDisplaySlopeType = new IntParam("DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeType", null, 0);

        /// <summary>The entry method of a slope control for the display settings: vertical distances when
        /// those are chosen, else the slope as a ratio (1:N) when ratios are always shown, else with an elevation.</summary>
        public static SlopeMethod GetSlopeMethod(SlopeDisplayMethodType displayMethod, DisplayRatioType ratioType, VDistanceMethodType vDistanceMethod)
        {
            if (vDistanceMethod == VDistanceMethodType.VerticalDistance)
            {
                return SlopeMethod.VerticalDistance;
            }

            return displayMethod == SlopeDisplayMethodType.Always_DisplayRatio ? SlopeMethod.Slope_1_to_N : SlopeMethod.Elevation;
        }
    }
}
