// Stand-in for the host application: the SaveIssueReportLauncherWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class SaveIssueReportLauncherWorkflowArgs
    {
        public const string LastSaveIssueReportOwnerPoint = "SaveIssueReportLauncherWorkflowArgs.LastSaveIssueReportOwnerPoint";
        public const string LastSaveIssueReportType = "SaveIssueReportLauncherWorkflowArgs.LastSaveIssueReportType";
    }
}
