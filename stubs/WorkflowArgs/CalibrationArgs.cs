// Stand-in for the host application: the CalibrationArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CalibrationArgs
    {
        public const string ResumeCalibration = "CalibrationArgs.ResumeCalibration";
        public const string StartOver = "CalibrationArgs.StartOver";

        public static readonly BoolParam CalibrationFinalized = new BoolParam("CalibrationArgs.CalibrationFinalized", null, false);
        public static readonly BoolParam CalibrationLocked = new BoolParam("CalibrationArgs.CalibrationLocked", null, false);
        public static readonly StringParam CalibrationPoints = new StringParam("CalibrationArgs.CalibrationPoints", null, NLSmartString.Empty);
        public static readonly DoubleParam ControlPtEasting = new DoubleParam("CalibrationArgs.ControlPtEasting", null, 0.0, Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.Easting);
        public static readonly DoubleParam ControlPtElevation = new DoubleParam("CalibrationArgs.ControlPtElevation", null, 0.0);
        public static readonly StringParam ControlPtName = new StringParam("CalibrationArgs.ControlPtName", null, NLSmartString.Empty);
        public static readonly DoubleParam ControlPtNorthing = new DoubleParam("CalibrationArgs.ControlPtNorthing", null, 0.0, Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.Northing);
        public static readonly StringParam FinalizedData = new StringParam("CalibrationArgs.FinalizedData", null, NLSmartString.Empty);
        public static readonly StringParam GeoidFileName = new StringParam("CalibrationArgs.GeoidFileName", null, NLSmartString.Empty);

        public const string CalibrationGroup = "Calibration";
        public const string StaVariance = "StaVariance";
    }
}
