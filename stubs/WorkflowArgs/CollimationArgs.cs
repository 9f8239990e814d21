// Stand-in for the host application: the CollimationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CollimationArgs
    {
        public const string MeasurementType = "CollimationArgs.MeasurementType";

        public static readonly BoolParam ErrorTooLarge = new BoolParam("CollimationArgs.ErrorTooLarge", null, false);
        public static readonly BoolParam GotError = new BoolParam("CollimationArgs.GotError", null, false);
        public static readonly IntParam MeasurementSets = new IntParam("CollimationArgs.MeasurementSets", null, 0);
        public static readonly DoubleParam NewHError = new DoubleParam("CollimationArgs.NewHError", null, 0.0);
        public static readonly DoubleParam NewVError = new DoubleParam("CollimationArgs.NewVError", null, 0.0);
        public static readonly DoubleParam OldHError = new DoubleParam("CollimationArgs.OldHError", null, 0.0);
        public static readonly DoubleParam OldVError = new DoubleParam("CollimationArgs.OldVError", null, 0.0);
    }
}
