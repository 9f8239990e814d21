// Stand-in for the host application: the GPSSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Declares the GPS calibration, geoid and scale settings as static parameter objects. Each is
    /// built from its class-qualified name, null and a zero, empty or false value.
    /// </summary>
    public static class GPSSettingsArgs
    {
        public static readonly DoubleParam CalibrationToleranceH = new DoubleParam("GPSSettingsArgs.CalibrationToleranceH", null, 0.0);
        public static readonly DoubleParam CalibrationToleranceV = new DoubleParam("GPSSettingsArgs.CalibrationToleranceV", null, 0.0);
        public static readonly StringParam GeoidFileName = new StringParam("GPSSettingsArgs.GeoidFileName", null, NLSmartString.Empty);
        public static readonly StringParam GeoidName = new StringParam("GPSSettingsArgs.GeoidName", null, NLSmartString.Empty);
        public static readonly IntParam NumPtTiltPlane = new IntParam("GPSSettingsArgs.NumPtTiltPlane", null, 0);
        public static readonly BoolParam UseFixedScale = new BoolParam("GPSSettingsArgs.UseFixedScale", null, false);
    }
}
