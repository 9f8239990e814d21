// Stand-in for the host application: the GeneralReportWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class GeneralReportWorkflowArgs
    {
        public const string InfomationObjectString = "GeneralReportWorkflowArgs.InfomationObjectString";
        public const string ReportTypeString = "GeneralReportWorkflowArgs.ReportTypeString";
    }
}
