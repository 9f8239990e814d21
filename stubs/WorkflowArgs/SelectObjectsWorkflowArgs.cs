// Stand-in for the host application: the SelectObjectsWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class SelectObjectsWorkflowArgs
    {
        public const string ArgNameItemSelected = "SelectObjectsWorkflowArgs.ArgNameItemSelected";
        public const string InitialObject = "SelectObjectsWorkflowArgs.InitialObject";
        public const string MultiSelectModes = "SelectObjectsWorkflowArgs.MultiSelectModes";
        public const string ReturnSelectedObjects = "SelectObjectsWorkflowArgs.ReturnSelectedObjects";

        public static readonly BoolParam IncludeArcsCircles = new BoolParam("SelectObjectsWorkflowArgs.IncludeArcsCircles", null, false);
        public static readonly IntParam LastObjectMethod = new IntParam("SelectObjectsWorkflowArgs.LastObjectMethod", null, 0);

        public enum SelectionFilters
        {
            Alignment,
            All,
            AllValidFilterFlags,
            CheckPoints,
            DesignSurfaces,
            LineWorkItems,
            Point,
            Polyline,
            RoadWorkItems,
            UtilityLines,
            UtilityObjects
        }
    }
}
