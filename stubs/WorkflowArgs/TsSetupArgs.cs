// Stand-in for the host application: the TsSetupArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class TsSetupArgs
    {
        public const string IsSelectingStaPt = "TsSetupArgs.IsSelectingStaPt";
        public const string SelectedPt = "TsSetupArgs.SelectedPt";
        public const string TurnToSelectedPt = "TsSetupArgs.TurnToSelectedPt";

        public static readonly BoolParam CheckAnotherPt = new BoolParam("TsSetupArgs.CheckAnotherPt", null, false);
        public static readonly DoubleParam LastAveragingModeHt = new DoubleParam("TsSetupArgs.LastAveragingModeHt", null, 0.0);
        public static readonly DoubleParam LastDRAveragingOffset = new DoubleParam("TsSetupArgs.LastDRAveragingOffset", null, 0.0);
        public static readonly DoubleParam LastDRTargetHt = new DoubleParam("TsSetupArgs.LastDRTargetHt", null, 0.0);
        public static readonly DoubleParam LastDrMaxDist = new DoubleParam("TsSetupArgs.LastDrMaxDist", null, 0.0);
        public static readonly DoubleParam LastDrMinDist = new DoubleParam("TsSetupArgs.LastDrMinDist", null, 0.0);
        public static readonly DoubleParam LastDrOffset = new DoubleParam("TsSetupArgs.LastDrOffset", null, 0.0);
        public static readonly DoubleParam LastDrStdDev = new DoubleParam("TsSetupArgs.LastDrStdDev", null, 0.0);
        public static readonly DoubleParam LastHI = new DoubleParam("TsSetupArgs.LastHI", null, 0.0);
        public static readonly DoubleParam LastHR = new DoubleParam("TsSetupArgs.LastHR", null, 0.0);
        public static readonly BoolParam LastIsAngleOnly = new BoolParam("TsSetupArgs.LastIsAngleOnly", null, false);
        public static readonly StringParam LastMeasureMode = new StringParam("TsSetupArgs.LastMeasureMode", null, NLSmartString.Empty);
        public static readonly StringParam LastRefPt = new StringParam("TsSetupArgs.LastRefPt", null, NLSmartString.Empty);
        public static readonly DoubleParam LastReferenceE = new DoubleParam("TsSetupArgs.LastReferenceE", null, 0.0);
        public static readonly DoubleParam LastReferenceN = new DoubleParam("TsSetupArgs.LastReferenceN", null, 0.0);
        public static readonly DoubleParam LastReferenceZ = new DoubleParam("TsSetupArgs.LastReferenceZ", null, 0.0);
        public static readonly IntParam LastSetupMethod = new IntParam("TsSetupArgs.LastSetupMethod", null, 0);
        public static readonly DoubleParam LastStationE = new DoubleParam("TsSetupArgs.LastStationE", null, 0.0);
        public static readonly DoubleParam LastStationN = new DoubleParam("TsSetupArgs.LastStationN", null, 0.0);
        public static readonly StringParam LastStationPt = new StringParam("TsSetupArgs.LastStationPt", null, NLSmartString.Empty);
        public static readonly StringParam LastStationPtCode = new StringParam("TsSetupArgs.LastStationPtCode", null, NLSmartString.Empty);
        public static readonly DoubleParam LastStationZ = new DoubleParam("TsSetupArgs.LastStationZ", null, 0.0);
        public static readonly DoubleParam LastVehicleTargetHt = new DoubleParam("TsSetupArgs.LastVehicleTargetHt", null, 0.0);
        public static readonly DoubleParam LastWalkingTargetHt = new DoubleParam("TsSetupArgs.LastWalkingTargetHt", null, 0.0);
        public static readonly BoolParam LastZoomExtent = new BoolParam("TsSetupArgs.LastZoomExtent", null, false);
        public static readonly DoubleParam MeasureBenchmarkHI = new DoubleParam("TsSetupArgs.MeasureBenchmarkHI", null, 0.0);
        public static readonly BoolParam StandingModeUseAutolock = new BoolParam("TsSetupArgs.StandingModeUseAutolock", null, false);
        public static readonly BoolParam UseAveragingMode = new BoolParam("TsSetupArgs.UseAveragingMode", null, false);
        public static readonly BoolParam UseWeakSignal = new BoolParam("TsSetupArgs.UseWeakSignal", null, false);
    }
}
