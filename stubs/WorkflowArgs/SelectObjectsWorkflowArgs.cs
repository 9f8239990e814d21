// Stand-in for the host application: the SelectObjectsWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class SelectObjectsWorkflowArgs : BaseWorkflowArgs
    {
        public const string ArgNameItemSelected = "SelectObjectsWorkflowArgs.ArgNameItemSelected";
        public const string InitialObject = "SelectObjectsWorkflowArgs.InitialObject";
        public const string MultiSelectModes = "SelectObjectsWorkflowArgs.MultiSelectModes";
        public const string ReturnSelectedObjects = "SelectObjectsWorkflowArgs.ReturnSelectedObjects";

        public static readonly BoolParam IncludeArcsCircles = new BoolParam("SelectObjectsWorkflowArgs.IncludeArcsCircles", null, false);
        public static readonly IntParam LastObjectMethod = new IntParam("SelectObjectsWorkflowArgs.LastObjectMethod", null, 0);

        /// <summary>Selection takes objects of every class until the caller sets a class filter.</summary>
        public SelectObjectsWorkflowArgs()
        {
            SetData(Brimeto.SCS900.Resources.CommonConstants.constSelectObjectWorkflowArgClassFilter, uint.MaxValue);
        }

        /// <summary>Whether the user may measure a new point instead of picking one.</summary>
        public bool AllowPointMeasuring { get; set; } = true;

        /// <summary>Whether the selection panel shows its New button.</summary>
        public bool ShowNewButton { get; set; }

        /// <summary>Whether only points with an elevation may be picked.</summary>
        public bool NeedToCheckFor3DPoints { get; set; }

        /// <summary>Which objects a selection takes: flags, as the code combines and tests them bit by bit.</summary>
        [Flags]
        public enum SelectionFilters
        {
            CheckPoints = 1,
            LineWorkItems = 2,
            RoadWorkItems = 4,
            DesignSurfaces = 8,
            UtilityObjects = 16,
            UtilityLines = 32,
            Point = CheckPoints,
            Polyline = LineWorkItems | RoadWorkItems,
            Alignment = LineWorkItems | RoadWorkItems,
            All = CheckPoints | LineWorkItems | RoadWorkItems | DesignSurfaces | UtilityObjects,
            AllValidFilterFlags = All | UtilityLines
        }
    }
}
