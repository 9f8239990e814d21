// Stand-in for the host application: the MeasurementSettingWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class MeasurementSettingWorkflowArgs
    {
        public static readonly DoubleParam CutDisplayInterval = new DoubleParam("MeasurementSettingWorkflowArgs.CutDisplayInterval", null, 0.0);
        public static readonly BoolParam EnableMachineMeasureup = new BoolParam("MeasurementSettingWorkflowArgs.EnableMachineMeasureup", null, false);
        public static readonly DoubleParam FillDisplayInterval = new DoubleParam("MeasurementSettingWorkflowArgs.FillDisplayInterval", null, 0.0);
        public static readonly DoubleParam HighTolerance = new DoubleParam("MeasurementSettingWorkflowArgs.HighTolerance", null, 0.0);
        public static readonly DoubleParam LowTolerance = new DoubleParam("MeasurementSettingWorkflowArgs.LowTolerance", null, 0.0);
        public static readonly DoubleParam SecondSurfaceOffset = new DoubleParam("MeasurementSettingWorkflowArgs.SecondSurfaceOffset", null, 0.0);
        public static readonly IntParam SecondSurfaceOffsetType = new IntParam("MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType", null, 0);
        public static readonly DoubleParam SurfaceOffset = new DoubleParam("MeasurementSettingWorkflowArgs.SurfaceOffset", null, 0.0);
        public static readonly IntParam SurfaceOffsetType = new IntParam("MeasurementSettingWorkflowArgs.SurfaceOffsetType", null, 0);
    }
}
