// Stand-in for the host application: the StakeoutCatchPointSettingWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class StakeoutCatchPointSettingWorkflowArgs : BaseWorkflowArgs
    {
        /// <summary>
        /// The catch point settings' args start with the last top bars set to the host's own top bar settings
        /// (no items until a stake out feature hands over its top bars with STAKEOUT_CP_LASTTOPBAR1/2).
        /// </summary>
        public StakeoutCatchPointSettingWorkflowArgs()
        {
            SetData(STAKEOUT_CP_LASTTOPBAR1, LastTopbar1);
            SetData(STAKEOUT_CP_LASTTOPBAR2, LastTopbar2);
        }

        public static readonly StringParam LastTopbar1 = new StringParam("StakeoutCatchPointSettingWorkflowArgs.LastTopbar1", null, string.Empty);
        public static readonly StringParam LastTopbar2 = new StringParam("StakeoutCatchPointSettingWorkflowArgs.LastTopbar2", null, string.Empty);

        public const string STAKEOUT_CP_ALINGMENT = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT";
        public const string STAKEOUT_CP_CORNER_LARGE_ANGLE = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE";
        public const string STAKEOUT_CP_CORNER_SMALL_ANGLE = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE";
        public const string STAKEOUT_CP_EXISTING_POINT = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_EXISTING_POINT";
        public const string STAKEOUT_CP_LASTLOC = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC";
        public const string STAKEOUT_CP_LASTRAWPOS = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTRAWPOS";
        public const string STAKEOUT_CP_LASTSTATIONLOC = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTSTATIONLOC";
        public const string STAKEOUT_CP_LASTTOPBAR1 = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR1";
        public const string STAKEOUT_CP_LASTTOPBAR2 = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR2";
        public const string STAKEOUT_CP_LASTXPLANE = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTXPLANE";
        public const string STAKEOUT_CP_LOG_SECTION = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LOG_SECTION";
        public const string STAKEOUT_CP_RECTYPE = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_RECTYPE";
        public const string STAKEOUT_CP_SUBRECTYPE = "StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_SUBRECTYPE";

        public static readonly IntParam SelectedCPBatterRailTravelerType = new IntParam("StakeoutCatchPointSettingWorkflowArgs.SelectedCPBatterRailTravelerType", null, 0);
        public static readonly IntParam SelectedCPMethod = new IntParam("StakeoutCatchPointSettingWorkflowArgs.SelectedCPMethod", null, 0);
        public static readonly DoubleParam StakeCPBatterRailCutInnerOffset = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset", null, 0.0);
        public static readonly DoubleParam StakeCPBatterRailCutRailWidth = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth", null, 0.0);
        public static readonly DoubleParam StakeCPBatterRailFillInnerOffset = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset", null, 0.0);
        public static readonly DoubleParam StakeCPBatterRailFillRailWidth = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillRailWidth", null, 0.0);
        public static readonly DoubleParam StakeCPBatterRailTravelerLen = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerLen", null, 0.0);
        public static readonly IntParam StakeCPBatterRailTravelerType = new IntParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerType", null, 0);
        public static readonly DoubleParam StakeCPDualLateralOffset = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset", null, 0.0);
        public static readonly DoubleParam StakeCPDualVOffsetToNail = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail", null, 0.0);
        public static readonly BoolParam StakeCPFeatureSuccess = new BoolParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPFeatureSuccess", null, false);
        public static readonly IntParam StakeCPMethod = new IntParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod", null, 0);
        public static readonly DoubleParam StakeCPSingleVOffsetToNail = new DoubleParam("StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail", null, 0.0);

        /// <summary>The selected catch point method as a stake type.</summary>
        /// <summary>Reads horizontal distances typed in the job's units.</summary>
        public static readonly IDoubleFormatter HFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance);

        /// <summary>Reads vertical distances typed in the job's units.</summary>
        public static readonly IDoubleFormatter VFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance);

        public static StakeType StakeMethod
        {
            get { return (StakeType)SelectedCPMethod.IntValue; }
        }

        public enum StakeType
        {
            AlignmentSingle,
            BATTER_RAIL,
            BothInterval,
            DUAL_STAKE,
            None,
            SINGLE_SLOPE_METHOD,
            SINGLE_STAKE,
            SingleInterval,
            TWO_SLOPE_METHOD
        }

        public enum StakeoutCatchPointMethod
        {
            MethodSingleStakeBaseV
        }

        public enum TravelType
        {
            TAPE
        }
    }
}
