// Stand-in for the host application: the StakeMarkingWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StakeMarkingWorkflowArgs
    {
        public const string REPORT = "StakeMarkingWorkflowArgs.REPORT";
        public const string STAKEMARK_DATAMODEL = "StakeMarkingWorkflowArgs.STAKEMARK_DATAMODEL";
        public const string STAKEMARK_DESIGN = "StakeMarkingWorkflowArgs.STAKEMARK_DESIGN";
        public const string STAKEMARK_FXLATTRIBUTE = "StakeMarkingWorkflowArgs.STAKEMARK_FXLATTRIBUTE";
        public const string STAKEMARK_INITFLAGS = "StakeMarkingWorkflowArgs.STAKEMARK_INITFLAGS";
        public const string STAKEMARK_REPORT = "StakeMarkingWorkflowArgs.STAKEMARK_REPORT";
        public const string STAKEMARK_SHOT_LOCATION = "StakeMarkingWorkflowArgs.STAKEMARK_SHOT_LOCATION";
        public const string STAKEMARK_STAKE_CODE = "StakeMarkingWorkflowArgs.STAKEMARK_STAKE_CODE";
        public const string STAKEMARK_STAKE_NAME = "StakeMarkingWorkflowArgs.STAKEMARK_STAKE_NAME";
        public const string STAKEMARK_USESTAKENAMEENABLED = "StakeMarkingWorkflowArgs.STAKEMARK_USESTAKENAMEENABLED";
        public const string STAKEOUT_MODEL = "StakeMarkingWorkflowArgs.STAKEOUT_MODEL";
        public const string STAKE_CODE = "StakeMarkingWorkflowArgs.STAKE_CODE";
        public const string STAKE_DESIGN_CODE = "StakeMarkingWorkflowArgs.STAKE_DESIGN_CODE";
        public const string STAKE_DESIGN_POINT_NAME = "StakeMarkingWorkflowArgs.STAKE_DESIGN_POINT_NAME";
        public const string STAKE_FXLCODE = "StakeMarkingWorkflowArgs.STAKE_FXLCODE";
        public const string STAKE_ITEM_LIST = "StakeMarkingWorkflowArgs.STAKE_ITEM_LIST";
        public const string STAKE_LOCATION = "StakeMarkingWorkflowArgs.STAKE_LOCATION";
        public const string STAKE_NAME = "StakeMarkingWorkflowArgs.STAKE_NAME";

        public static readonly StringParam LastStakePointName = new StringParam("StakeMarkingWorkflowArgs.LastStakePointName", null, NLSmartString.Empty);
        public static readonly BoolParam LastStkCodeEntered = new BoolParam("StakeMarkingWorkflowArgs.LastStkCodeEntered", null, false);
        public static readonly IntParam UseDesignName = new IntParam("StakeMarkingWorkflowArgs.UseDesignName", null, 0);
    }
}
