// Stand-in for the host application: the TccArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TccArgs
    {
        public static readonly BoolParam ClosedSite = new BoolParam("TccArgs.ClosedSite", null, false);
        public static readonly StringParam DeviceFriendlyName = new StringParam("TccArgs.DeviceFriendlyName", null, NLSmartString.Empty);
        public static readonly StringParam Org = new StringParam("TccArgs.Org", null, NLSmartString.Empty);
        public static readonly StringParam Password = new StringParam("TccArgs.Password", null, NLSmartString.Empty);
    }
}
