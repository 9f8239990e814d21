// Stand-in for the host application: the AtmosphericCorrectionsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class AtmosphericCorrectionsArgs
    {
        /// <summary>The action run once the corrections are applied, under the key AtmosphericCorrectionsTask reads it by.</summary>
        public const string FirstRun = "applyConfigFunc";

        public static readonly BoolParam ApplyCnRCorrection = new BoolParam("AtmosphericCorrectionsArgs.ApplyCnRCorrection", null, false);
        public static readonly BoolParam ApplyMSLCorrection = new BoolParam("AtmosphericCorrectionsArgs.ApplyMSLCorrection", null, false);
        public static readonly BoolParam ApplyScaleFactor = new BoolParam("AtmosphericCorrectionsArgs.ApplyScaleFactor", null, false);
        public static readonly BoolParam CorrectionOptionSet = new BoolParam("AtmosphericCorrectionsArgs.CorrectionOptionSet", null, false);
        public static readonly IntParam LastCalculatedPPM = new IntParam("AtmosphericCorrectionsArgs.LastCalculatedPPM", null, 0);
        public static readonly IntParam LastCustomPPM = new IntParam("AtmosphericCorrectionsArgs.LastCustomPPM", null, 0);
        public static readonly BoolParam LastIsCustomPPM = new BoolParam("AtmosphericCorrectionsArgs.LastIsCustomPPM", null, false);
        public static readonly DoubleParam LastPressure = new DoubleParam("AtmosphericCorrectionsArgs.LastPressure", null, 0.0);
        public static readonly DoubleParam LastTemperature = new DoubleParam("AtmosphericCorrectionsArgs.LastTemperature", null, 0.0);
        public static readonly BoolParam PressureReadFromInstrument = new BoolParam("AtmosphericCorrectionsArgs.PressureReadFromInstrument", null, false);
        public static readonly IntParam PressureUnit = new IntParam("AtmosphericCorrectionsArgs.PressureUnit", null, 0);
        public static readonly IntParam RawDataOutputBaudRate = new IntParam("AtmosphericCorrectionsArgs.RawDataOutputBaudRate", null, 0);
        public static readonly IntParam RawDataOutputComPort = new IntParam("AtmosphericCorrectionsArgs.RawDataOutputComPort", null, 0);
        public static readonly BoolParam RawDataOutputEnabled = new BoolParam("AtmosphericCorrectionsArgs.RawDataOutputEnabled", null, false);
        public static readonly IntParam RawDataOutputFormat = new IntParam("AtmosphericCorrectionsArgs.RawDataOutputFormat", null, 0);
        public static readonly IntParam RawDataOutputMode = new IntParam("AtmosphericCorrectionsArgs.RawDataOutputMode", null, 0);
        public static readonly IntParam ReticlePercentage = new IntParam("AtmosphericCorrectionsArgs.ReticlePercentage", null, 0);
        public static readonly DoubleParam ScaleFactor = new DoubleParam("AtmosphericCorrectionsArgs.ScaleFactor", null, 0.0);
        public static readonly BoolParam ShowCorrectionsAtStartup = new BoolParam("AtmosphericCorrectionsArgs.ShowCorrectionsAtStartup", null, false);
        public static readonly IntParam TemperatureUnit = new IntParam("AtmosphericCorrectionsArgs.TemperatureUnit", null, 0);
    }
}
