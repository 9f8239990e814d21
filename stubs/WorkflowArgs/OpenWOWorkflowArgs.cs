// Stand-in for the host application: the OpenWOWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class OpenWOWorkflowArgs
    {
        public static readonly IntParam AngleUnit = new IntParam("OpenWOWorkflowArgs.AngleUnit", null, 0);
        public static readonly IntParam AzimuthFormat = new IntParam("OpenWOWorkflowArgs.AzimuthFormat", null, 0);
        public static readonly IntParam CoordinateOrder = new IntParam("OpenWOWorkflowArgs.CoordinateOrder", null, 0);
        public static readonly StringParam CurrentOperatorName = new StringParam("OpenWOWorkflowArgs.CurrentOperatorName", null, NLSmartString.Empty);
        public static readonly IntParam GridCoord = new IntParam("OpenWOWorkflowArgs.GridCoord", null, 0);
        public static readonly BoolParam HideCancelButton = new BoolParam("OpenWOWorkflowArgs.HideCancelButton", null, false);
        public static readonly StringParam InstallEulaDateTime = new StringParam("OpenWOWorkflowArgs.InstallEulaDateTime", null, NLSmartString.Empty);
        public static readonly BoolParam OpenLastWOJob = new BoolParam("OpenWOWorkflowArgs.OpenLastWOJob", null, false);
        public static readonly StringParam SelectedDesign = new StringParam("OpenWOWorkflowArgs.SelectedDesign", null, NLSmartString.Empty);
        public static readonly StringParam SelectedSite = new StringParam("OpenWOWorkflowArgs.SelectedSite", null, NLSmartString.Empty);
        public static readonly StringParam SelectedWorkOrder = new StringParam("OpenWOWorkflowArgs.SelectedWorkOrder", null, NLSmartString.Empty);
        public static readonly BoolParam SendDiagnosticsData = new BoolParam("OpenWOWorkflowArgs.SendDiagnosticsData", null, false);
        public static readonly BoolParam ShowEula = new BoolParam("OpenWOWorkflowArgs.ShowEula", null, false);
        public static readonly IntParam StationFormat = new IntParam("OpenWOWorkflowArgs.StationFormat", null, 0);
        public static readonly IntParam SurveyUnit = new IntParam("OpenWOWorkflowArgs.SurveyUnit", null, 0);
    }
}
