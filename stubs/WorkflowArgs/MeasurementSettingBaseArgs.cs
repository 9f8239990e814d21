// Stand-in for the host application: the MeasurementSettingBaseArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class MeasurementSettingBaseArgs
    {
        public static readonly DoubleParam GridSize = new DoubleParam("MeasurementSettingBaseArgs.GridSize", null, 0.0);
    }
}
