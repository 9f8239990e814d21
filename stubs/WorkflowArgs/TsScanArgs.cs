// Stand-in for the host application: the TsScanArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TsScanArgs
    {
        public static readonly DoubleParam ScanHInterval = new DoubleParam("TsScanArgs.ScanHInterval", null, 0.0);
        public static readonly DoubleParam ScanMaxDistance = new DoubleParam("TsScanArgs.ScanMaxDistance", null, 0.0);
        public static readonly DoubleParam ScanMinDistance = new DoubleParam("TsScanArgs.ScanMinDistance", null, 0.0);
        public static readonly IntParam ScanTimeOut = new IntParam("TsScanArgs.ScanTimeOut", null, 0);
        public static readonly DoubleParam ScanVInterval = new DoubleParam("TsScanArgs.ScanVInterval", null, 0.0);
        public static readonly StringParam StartPointCode = new StringParam("TsScanArgs.StartPointCode", null, NLSmartString.Empty);
        public static readonly StringParam StartPointName = new StringParam("TsScanArgs.StartPointName", null, NLSmartString.Empty);
    }
}
