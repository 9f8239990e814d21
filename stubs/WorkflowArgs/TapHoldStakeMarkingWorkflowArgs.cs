// Stand-in for the host application: the TapHoldStakeMarkingWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class TapHoldStakeMarkingWorkflowArgs : BaseWorkflowArgs
    {
        /// <summary>The report's title, or null for the default one.</summary>
        public NLSmartString StakeReportTitle { get; set; }

        /// <summary>The name of the staked point the report is about.</summary>
        public NLSmartString StakedPointName { get; set; } = NLSmartString.Empty;

        public enum eTapHoldStakeReportType
        {
            TapHoldStakeReportToDesignRoad,
            TapHoldStakeReportToPlane,
            TapHoldStakeReportToPoint,
            TapHoldStakeReportToRoad,
            TapHoldStakeReportToRoadHorizontalCatchPoint,
            TapHoldStakeReportToRoadSurface,
            TapHoldStakeReportToSurface
        }
    }
}
