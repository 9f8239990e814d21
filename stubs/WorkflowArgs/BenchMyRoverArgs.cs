// Stand-in for the host application: the BenchMyRoverArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class BenchMyRoverArgs
    {
        public const string NewBaseLoc = "BenchMyRoverArgs.NewBaseLoc";

        public static readonly StringParam BenchPointName = new StringParam("BenchMyRoverArgs.BenchPointName", null, NLSmartString.Empty);
        public static readonly DoubleParam DeltaEasting = new DoubleParam("BenchMyRoverArgs.DeltaEasting", null, 0.0);
        public static readonly DoubleParam DeltaElevation = new DoubleParam("BenchMyRoverArgs.DeltaElevation", null, 0.0);
        public static readonly DoubleParam DeltaNorthing = new DoubleParam("BenchMyRoverArgs.DeltaNorthing", null, 0.0);

        /// <summary>True once a bench point was measured, so that the deltas hold its values.</summary>
        public static bool HasValidDeltas()
        {
            return !BenchPointName.Value.IsEmpty();
        }
    }
}
