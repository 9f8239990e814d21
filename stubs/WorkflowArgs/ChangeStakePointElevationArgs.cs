// Stand-in for the host application: the ChangeStakePointElevationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ChangeStakePointElevationArgs
    {
        public const string DesignElev = "ChangeStakePointElevationArgs.DesignElev";
        public const string IsLineStakeout = "ChangeStakePointElevationArgs.IsLineStakeout";
        public const string MeasuredElev = "ChangeStakePointElevationArgs.MeasuredElev";
        public const string NoDesignElev = "ChangeStakePointElevationArgs.NoDesignElev";
        public const string RelativeCheck = "ChangeStakePointElevationArgs.RelativeCheck";
    }
}
