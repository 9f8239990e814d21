// Stand-in for the host application: the AddEditPointsWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class AddEditPointsWorkflowArgs
    {
        public const string ALLOW_1D = "AddEditPointsWorkflowArgs.ALLOW_1D";
        public const string ALL_POINTS = "AddEditPointsWorkflowArgs.ALL_POINTS";
        public const string SELECTED_POINT = "AddEditPointsWorkflowArgs.SELECTED_POINT";

        public static readonly BoolParam IsAddingOrEditingPoint = new BoolParam("AddEditPointsWorkflowArgs.IsAddingOrEditingPoint", null, false);
        public static readonly BoolParam IsControlPoint = new BoolParam("AddEditPointsWorkflowArgs.IsControlPoint", null, false);
        public static readonly BoolParam IsFindingPoint = new BoolParam("AddEditPointsWorkflowArgs.IsFindingPoint", null, false);
    }
}
