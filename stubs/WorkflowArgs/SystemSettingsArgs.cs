// Stand-in for the host application: the SystemSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class SystemSettingsArgs
    {
        public static readonly BoolParam DisplayVersionWarning = new BoolParam("SystemSettingsArgs.DisplayVersionWarning", null, false);

        public static readonly StringParam ActiveDisplayLanguage = new StringParam("SystemSettingsArgs.ActiveDisplayLanguage", null, NLSmartString.Empty);
    }
}
