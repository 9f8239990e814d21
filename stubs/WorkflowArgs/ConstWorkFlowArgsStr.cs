// Stand-in for the host application: the ConstWorkFlowArgsStr workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ConstWorkFlowArgsStr
    {
        public const string EnableDataLogging = "ConstWorkFlowArgsStr.EnableDataLogging";
        public const string LastPointName = "ConstWorkFlowArgsStr.LastPointName";
        public const string ManholeBoxOrientation = "ConstWorkFlowArgsStr.ManholeBoxOrientation";
        public const string ManholeCenterLocationSavedArg = "ConstWorkFlowArgsStr.ManholeCenterLocationSavedArg";
        public const string ManholeCoverDist = "ConstWorkFlowArgsStr.ManholeCoverDist";
        public const string ManholeFirstSecondThirdPts = "ConstWorkFlowArgsStr.ManholeFirstSecondThirdPts";
        public const string ManholePrdBoxLength = "ConstWorkFlowArgsStr.ManholePrdBoxLength";
        public const string ManholePrdBoxWidth = "ConstWorkFlowArgsStr.ManholePrdBoxWidth";
        public const string ManholePrdCenterTol = "ConstWorkFlowArgsStr.ManholePrdCenterTol";
        public const string ManholePrdCoverCenterLocation = "ConstWorkFlowArgsStr.ManholePrdCoverCenterLocation";
        public const string ManholePrdCoverRadius = "ConstWorkFlowArgsStr.ManholePrdCoverRadius";
        public const string ManholePrdCoverRadiusTol = "ConstWorkFlowArgsStr.ManholePrdCoverRadiusTol";
        public const string ManholePrdRadius = "ConstWorkFlowArgsStr.ManholePrdRadius";
        public const string ManholePrdRadiusTol = "ConstWorkFlowArgsStr.ManholePrdRadiusTol";

        public const string ManholeType = "ConstWorkFlowArgsStr.ManholeType";
    }
}
