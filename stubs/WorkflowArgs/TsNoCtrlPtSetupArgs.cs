// Stand-in for the host application: the TsNoCtrlPtSetupArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TsNoCtrlPtSetupArgs
    {
        public static readonly DoubleParam LastInstrumentHeight = new DoubleParam("TsNoCtrlPtSetupArgs.LastInstrumentHeight", null, 0.0);
    }
}
