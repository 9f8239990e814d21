// Stand-in for the host application: the JoystickArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class JoystickArgs
    {
        public static readonly IntParam LastJoystickHSpeed = new IntParam("JoystickArgs.LastJoystickHSpeed", null, 0);
        public static readonly IntParam LastJoystickVSpeed = new IntParam("JoystickArgs.LastJoystickVSpeed", null, 0);
    }
}
