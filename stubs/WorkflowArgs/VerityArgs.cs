// Stand-in for the host application: the VerityArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class VerityArgs
    {
        public static readonly StringParam Password = new StringParam("VerityArgs.Password", null, NLSmartString.Empty);
        public static readonly StringParam URL = new StringParam("VerityArgs.URL", null, NLSmartString.Empty);
        public static readonly StringParam Username = new StringParam("VerityArgs.Username", null, NLSmartString.Empty);
    }
}
