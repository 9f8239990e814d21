// Stand-in for the host application: the View3DDispalySettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class View3DDispalySettingsArgs
    {
        public static readonly DoubleParam ControlPoint3DWidth = new DoubleParam("View3DDispalySettingsArgs.ControlPoint3DWidth", null, 0.0);
        public static readonly DoubleParam StakeoutFlag3DWidth = new DoubleParam("View3DDispalySettingsArgs.StakeoutFlag3DWidth", null, 0.0);
        public static readonly DoubleParam TotalStation3DWidth = new DoubleParam("View3DDispalySettingsArgs.TotalStation3DWidth", null, 0.0);
    }
}
