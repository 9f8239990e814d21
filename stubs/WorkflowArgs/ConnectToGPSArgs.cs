// Stand-in for the host application: the ConnectToGPSArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ConnectToGPSArgs
    {
        /// <summary>Whether the receiver is connected as a rover.</summary>
        public static class IsRover
        {
            /// <summary>Data key of the flag (bool).</summary>
            public const string Arg = "ConnectToGPSArgs.IsRover";
        }
    }
}
