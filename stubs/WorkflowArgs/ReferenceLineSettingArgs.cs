// Stand-in for the host application: the ReferenceLineSettingArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ReferenceLineSettingArgs
    {
        public static readonly DoubleParam LineHOffset = new DoubleParam("ReferenceLineSettingArgs.LineHOffset", null, 0.0);
        public static readonly DoubleParam LineStartStation = new DoubleParam("ReferenceLineSettingArgs.LineStartStation", null, 0.0);
    }
}
