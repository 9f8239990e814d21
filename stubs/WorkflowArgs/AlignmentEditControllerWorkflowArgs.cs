// Stand-in for the host application: the AlignmentEditControllerWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class AlignmentEditControllerWorkflowArgs
    {
        public const string EDIT_ALIGNMENT = "AlignmentEditControllerWorkflowArgs.EDIT_ALIGNMENT";
        public const string EDIT_FOR_POINT_MODE = "AlignmentEditControllerWorkflowArgs.EDIT_FOR_POINT_MODE";
        public const string EDIT_POLYLINE = "AlignmentEditControllerWorkflowArgs.EDIT_POLYLINE";
        public const string HAVE_ALIGNMENT_OVER_SURFACE = "AlignmentEditControllerWorkflowArgs.HAVE_ALIGNMENT_OVER_SURFACE";
        public const string PROJECTED_STATIONPOINT = "AlignmentEditControllerWorkflowArgs.PROJECTED_STATIONPOINT";
        public const string USE_DESIGN_LINE = "AlignmentEditControllerWorkflowArgs.USE_DESIGN_LINE";
    }
}
