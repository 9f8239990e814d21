// Stand-in for the host application: the MachineControlArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Holds the machine control settings in two forms. Four string keys name data passed between
    /// steps. Eight static parameter objects each carry their class-qualified name, null and a zero
    /// or false value.
    /// </summary>
    public static class MachineControlArgs
    {
        public const string ALL_MACHINES = "MachineControlArgs.ALL_MACHINES";
        public const string IS_MODIFIED = "MachineControlArgs.IS_MODIFIED";
        public const string SELECTED_MACHINE = "MachineControlArgs.SELECTED_MACHINE";

        public static readonly DoubleParam BottmVA = new DoubleParam("MachineControlArgs.BottmVA", null, 0.0);
        public static readonly BoolParam IsAddOrEdit = new BoolParam("MachineControlArgs.IsAddOrEdit", null, false);
        public static readonly BoolParam IsOEM = new BoolParam("MachineControlArgs.IsOEM", null, false);
        public static readonly DoubleParam LeftHA = new DoubleParam("MachineControlArgs.LeftHA", null, 0.0);
        public static readonly IntParam NetworkID = new IntParam("MachineControlArgs.NetworkID", null, 0);
        public static readonly IntParam RadioChannel = new IntParam("MachineControlArgs.RadioChannel", null, 0);
        public static readonly DoubleParam RightHA = new DoubleParam("MachineControlArgs.RightHA", null, 0.0);
        public static readonly DoubleParam TopVA = new DoubleParam("MachineControlArgs.TopVA", null, 0.0);

        public const string MACHINE_LIST_FILE = "MachineControlArgs.MACHINE_LIST_FILE";
    }
}
