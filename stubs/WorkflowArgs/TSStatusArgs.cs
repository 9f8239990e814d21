// Stand-in for the host application: the TSStatusArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TSStatusArgs
    {
        public static bool EnableAutoLockButton;
        public static bool EnableDRButton;
        public static bool EnableEDMButton;
        public static bool EnableJoystickButton;
        public static bool EnableLaserButton;
        public static bool EnableLevelingButton;
        public static bool EnableSearchButton;
        public static bool EnableTracklightButton;
        public static bool EnableTurnToButton;
    }
}
