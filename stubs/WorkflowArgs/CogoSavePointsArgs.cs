// Stand-in for the host application: the CogoSavePointsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CogoSavePointsArgs
    {
        public static readonly StringParam CogoExtractFromPointName = new StringParam("CogoSavePointsArgs.CogoExtractFromPointName", null, NLSmartString.Empty);
        public static readonly IntParam LastPointType = new IntParam("CogoSavePointsArgs.LastPointType", null, 0);

        public static readonly IntParam CogoElevationOption = new IntParam("CogoSavePointsArgs.CogoElevationOption", null, 0);
        public static readonly DoubleParam CogoEnteredElevation = new DoubleParam("CogoSavePointsArgs.CogoEnteredElevation", null, 0.0);
    }
}
