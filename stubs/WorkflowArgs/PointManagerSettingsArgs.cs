// Stand-in for the host application: the PointManagerSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class PointManagerSettingsArgs
    {
        public static readonly BoolParam ShowControlPoints = new BoolParam("PointManagerSettingsArgs.ShowControlPoints", null, false);
        public static readonly BoolParam ShowDesignPoints = new BoolParam("PointManagerSettingsArgs.ShowDesignPoints", null, false);
        public static readonly BoolParam ShowMeasurePoints = new BoolParam("PointManagerSettingsArgs.ShowMeasurePoints", null, false);
        public static readonly BoolParam ShowStakeoutPoints = new BoolParam("PointManagerSettingsArgs.ShowStakeoutPoints", null, false);
    }
}
