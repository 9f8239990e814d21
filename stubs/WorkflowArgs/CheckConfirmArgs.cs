// Stand-in for the host application: the CheckConfirmArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CheckConfirmArgs
    {
        public const string CheckModel = "CheckConfirmArgs.CheckModel";
        public const string CheckPointCode = "CheckConfirmArgs.CheckPointCode";
        public const string Report = "CheckConfirmArgs.Report";
        public const string UiInputModel = "CheckConfirmArgs.UiInputModel";
    }
}
