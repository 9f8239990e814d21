// Stand-in for the host application: the StakeoutSettingArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StakeoutSettingArgs
    {
        public static readonly IntParam HasBeenShown = new IntParam("StakeoutSettingArgs.HasBeenShown", null, 0);
        public static readonly DoubleParam HorizontalTolerance = new DoubleParam("StakeoutSettingArgs.HorizontalTolerance", null, 0.0);
        public static readonly IntParam LineGenerateTangents = new IntParam("StakeoutSettingArgs.LineGenerateTangents", null, 0);
        public static readonly DoubleParam LineHOffset = new DoubleParam("StakeoutSettingArgs.LineHOffset", null, 0.0);
        public static readonly BoolParam LineIsFixedInterval = new BoolParam("StakeoutSettingArgs.LineIsFixedInterval", null, false);
        public static readonly DoubleParam LineStartStation = new DoubleParam("StakeoutSettingArgs.LineStartStation", null, 0.0);
        public static readonly DoubleParam LineVOffset = new DoubleParam("StakeoutSettingArgs.LineVOffset", null, 0.0);
        public static readonly IntParam ShowStakeMarkingDiagramIndex = new IntParam("StakeoutSettingArgs.ShowStakeMarkingDiagramIndex", null, 0);
        public static readonly IntParam StakeLineElevation = new IntParam("StakeoutSettingArgs.StakeLineElevation", null, 0);
        public static readonly IntParam TangentPointMethod = new IntParam("StakeoutSettingArgs.TangentPointMethod", null, 0);
        public static readonly IntParam StakePlacement = new IntParam("StakeoutSettingArgs.StakePlacement", null, 0);
        public static readonly IntParam StationAdvanceMethod = new IntParam("StakeoutSettingArgs.StationAdvanceMethod", null, 0);
        public static readonly DoubleParam StationInterval = new DoubleParam("StakeoutSettingArgs.StationInterval", null, 0.0);
        public static readonly DoubleParam SurfaceOffset = new DoubleParam("StakeoutSettingArgs.SurfaceOffset", null, 0.0);
        public static readonly IntParam SurfaceOffsetType = new IntParam("StakeoutSettingArgs.SurfaceOffsetType", null, 0);
        public static readonly DoubleParam UserEnteredLineElev = new DoubleParam("StakeoutSettingArgs.UserEnteredLineElev", null, NLConstants.MissingValue);

        /// <summary>A line elevation method as a list item: its value and display text.</summary>
        public class StakeLineElevationMethod
        {
            public StakeLineElevationMethod(StakeLineElevations value, string text)
            {
                Value = value;
                Text = text;
            }

            public StakeLineElevations Value { get; private set; }

            public string Text { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>Where a staked line's elevation comes from (the StakeLineElevation values 0..4).</summary>
        public enum StakeLineElevations
        {
            POINT,
            DESIGN_SURFACE_ORIGINAL,
            DESIGN_SURFACE,
            USER_ENTERED,
            NONE
        }

        public enum StakeMarkingTypes
        {
            kMarkGroundSurface,
            kMarkMeasuredPoint,
            kMarkTopOfStake
        }

        public enum StakePlacementEnum
        {
            AboveTop
        }
    }
}
