// Stand-in for the host application: the CoordinateSystemArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CoordinateSystemArgs
    {
        public static readonly StringParam LastGeoidFileName = new StringParam("CoordinateSystemArgs.LastGeoidFileName", null, NLSmartString.Empty);
    }
}
