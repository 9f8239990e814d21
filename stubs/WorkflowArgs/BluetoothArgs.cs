// Stand-in for the host application: the BluetoothArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class BluetoothArgs
    {
        public const string RunningByUser = "BluetoothArgs.RunningByUser";
    }
}
