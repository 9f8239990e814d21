// Stand-in for the host application: the PointManagerWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class PointManagerWorkflowArgs
    {
        public const string EditingLine = "PointManagerWorkflowArgs.EditingLine";
        public const string FxlAttributes = "PointManagerWorkflowArgs.FxlAttributes";
        public const string IgnoreSortedIndex = "PointManagerWorkflowArgs.IgnoreSortedIndex";
        public const string LayoutEquipment = "PointManagerWorkflowArgs.LayoutEquipment";
        public const string MapDataUpdated = "PointManagerWorkflowArgs.MapDataUpdated";
        public const string SelectionChanged = "PointManagerWorkflowArgs.SelectionChanged";
        public const string pointFilterForRecallPtMgr = "PointManagerWorkflowArgs.pointFilterForRecallPtMgr";

        public static readonly BoolParam AccessFromTapHold = new BoolParam("PointManagerWorkflowArgs.AccessFromTapHold", null, false);
        public static readonly BoolParam ControlPointsOnly = new BoolParam("PointManagerWorkflowArgs.ControlPointsOnly", null, false);
        public static readonly BoolParam FXLCodeUpdated = new BoolParam("PointManagerWorkflowArgs.FXLCodeUpdated", null, false);
        public static readonly BoolParam ShowPointInfoFirst = new BoolParam("PointManagerWorkflowArgs.ShowPointInfoFirst", null, false);
    }
}
