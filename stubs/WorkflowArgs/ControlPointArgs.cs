// Stand-in for the host application: the ControlPointArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ControlPointArgs
    {
        public static readonly BoolParam CheckAnotherPt = new BoolParam("ControlPointArgs.CheckAnotherPt", null, false);
        public static readonly BoolParam ExistingPoint = new BoolParam("ControlPointArgs.ExistingPoint", null, false);
        public static readonly StringParam LastCtrlPointCode = new StringParam("ControlPointArgs.LastCtrlPointCode", null, NLSmartString.Empty);
        public static readonly StringParam LastCtrlPointName = new StringParam("ControlPointArgs.LastCtrlPointName", null, NLSmartString.Empty);
        public static readonly DoubleParam MoveBaseHt = new DoubleParam("ControlPointArgs.MoveBaseHt", null, 0.0);
        public static readonly DoubleParam MoveBaseLat = new DoubleParam("ControlPointArgs.MoveBaseLat", null, 0.0);
        public static readonly DoubleParam MoveBaseLng = new DoubleParam("ControlPointArgs.MoveBaseLng", null, 0.0);
        public static readonly IntParam OutOfToleranceOption = new IntParam("ControlPointArgs.OutOfToleranceOption", null, 0);
        public static readonly BoolParam StationSetup = new BoolParam("ControlPointArgs.StationSetup", null, false);
    }
}
