// Stand-in for the host application: the PointWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class PointWorkflowArgs
    {
        public const string Point_Name_Type = "PointWorkflowArgs.Point_Name_Type";
        public const string Point_Offset_Info = "PointWorkflowArgs.Point_Offset_Info";
        public const string Point_Sub_Type = "PointWorkflowArgs.Point_Sub_Type";
        public const string Raw_Position = "PointWorkflowArgs.Raw_Position";
    }
}
