// Stand-in for the host application: the CheckMarkingWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CheckMarkingWorkflowArgs
    {
        public const string Inspections = "CheckMarkingWorkflowArgs.Inspections";
        public const string checkPtID = "CheckMarkingWorkflowArgs.checkPtID";
        public const string selectedCheckReportType = "CheckMarkingWorkflowArgs.selectedCheckReportType";

        public static readonly StringParam LastCheckPointName = new StringParam("CheckMarkingWorkflowArgs.LastCheckPointName", null, NLSmartString.Empty);
        public static readonly StringParam MeasurementType = new StringParam("CheckMarkingWorkflowArgs.MeasurementType", null, NLSmartString.Empty);
        public static readonly IntParam UseDesignName = new IntParam("CheckMarkingWorkflowArgs.UseDesignName", null, 0);
    }
}
