// Stand-in for the host application: the ConnectGPSArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ConnectGPSArgs
    {
        public const string ExternalCaller = "ConnectGPSArgs.ExternalCaller";
        public const string IsManholeInspectionMeasurementArg = "ConnectGPSArgs.IsManholeInspectionMeasurementArg";
        public const string RTPost = "ConnectGPSArgs.RTPost";

        public static readonly BoolParam DataLoggingEnabled = new BoolParam("ConnectGPSArgs.DataLoggingEnabled", null, false);
        public static readonly StringParam DataLoggingPointName = new StringParam("ConnectGPSArgs.DataLoggingPointName", null, NLSmartString.Empty);
        public static readonly DoubleParam LastAntennaHeight = new DoubleParam("ConnectGPSArgs.LastAntennaHeight", null, 0.0);
        public static readonly StringParam LastBasePointCode = new StringParam("ConnectGPSArgs.LastBasePointCode", null, NLSmartString.Empty);
        public static readonly BoolParam LastConnectionGps = new BoolParam("ConnectGPSArgs.LastConnectionGps", null, false);
        public static readonly IntParam LastConnectionType = new IntParam("ConnectGPSArgs.LastConnectionType", null, 0);
        public static readonly IntParam LastCorrectionMethod = new IntParam("ConnectGPSArgs.LastCorrectionMethod", null, 0);
        public static readonly DoubleParam LastDrivingAntennaHeight = new DoubleParam("ConnectGPSArgs.LastDrivingAntennaHeight", null, 0.0);
        public static readonly DoubleParam LastGpsHorzPrecision = new DoubleParam("ConnectGPSArgs.LastGpsHorzPrecision", null, 0.0);
        public static readonly DoubleParam LastGpsVertPrecision = new DoubleParam("ConnectGPSArgs.LastGpsVertPrecision", null, 0.0);
        public static readonly DoubleParam LastMoveBaseHeight = new DoubleParam("ConnectGPSArgs.LastMoveBaseHeight", null, 0.0);
        public static readonly DoubleParam LastMoveBaseLatitude = new DoubleParam("ConnectGPSArgs.LastMoveBaseLatitude", null, 0.0);
        public static readonly DoubleParam LastMoveBaseLongitude = new DoubleParam("ConnectGPSArgs.LastMoveBaseLongitude", null, 0.0);
        public static readonly StringParam LastMoveBasePointCode = new StringParam("ConnectGPSArgs.LastMoveBasePointCode", null, NLSmartString.Empty);
        public static readonly StringParam LastMoveBasePointName = new StringParam("ConnectGPSArgs.LastMoveBasePointName", null, NLSmartString.Empty);
        public static readonly IntParam LastSetupMode = new IntParam("ConnectGPSArgs.LastSetupMode", null, 0);
        public static readonly IntParam LastStaticAntMethod = new IntParam("ConnectGPSArgs.LastStaticAntMethod", null, 0);
        public static readonly DoubleParam LastStaticAntennaHeight = new DoubleParam("ConnectGPSArgs.LastStaticAntennaHeight", null, 0.0);
        public static readonly BoolParam LastStaticIsSlopeHt = new BoolParam("ConnectGPSArgs.LastStaticIsSlopeHt", null, false);
        public static readonly DoubleParam LastStaticSlopeHeight = new DoubleParam("ConnectGPSArgs.LastStaticSlopeHeight", null, 0.0);
        public static readonly BoolParam LastUseQuickRelease = new BoolParam("ConnectGPSArgs.LastUseQuickRelease", null, false);
        public static readonly DoubleParam LastWalkingAntennaHeight = new DoubleParam("ConnectGPSArgs.LastWalkingAntennaHeight", null, 0.0);
        public static readonly DoubleParam NewBaseEasting = new DoubleParam("ConnectGPSArgs.NewBaseEasting", null, 0.0);
        public static readonly DoubleParam NewBaseElevation = new DoubleParam("ConnectGPSArgs.NewBaseElevation", null, 0.0);
        public static readonly DoubleParam NewBaseHt = new DoubleParam("ConnectGPSArgs.NewBaseHt", null, 0.0);
        public static readonly DoubleParam NewBaseLat = new DoubleParam("ConnectGPSArgs.NewBaseLat", null, 0.0);
        public static readonly DoubleParam NewBaseLng = new DoubleParam("ConnectGPSArgs.NewBaseLng", null, 0.0);
        public static readonly DoubleParam NewBaseNorthing = new DoubleParam("ConnectGPSArgs.NewBaseNorthing", null, 0.0);
        public static readonly DoubleParam ReceivedBaseHeight = new DoubleParam("ConnectGPSArgs.ReceivedBaseHeight", null, 0.0);
        public static readonly DoubleParam ReceivedBaseLatitude = new DoubleParam("ConnectGPSArgs.ReceivedBaseLatitude", null, 0.0);
        public static readonly DoubleParam ReceivedBaseLongitude = new DoubleParam("ConnectGPSArgs.ReceivedBaseLongitude", null, 0.0);
        public static readonly StringParam ReceivedBaseName = new StringParam("ConnectGPSArgs.ReceivedBaseName", null, NLSmartString.Empty);
        public static readonly IntParam RecordingInterval = new IntParam("ConnectGPSArgs.RecordingInterval", null, 0);
        public static readonly IntParam StaticModeTime = new IntParam("ConnectGPSArgs.StaticModeTime", null, 0);

        /// <summary>True when the horizontal or vertical precision is worse than the last precision limits.</summary>
        public static bool IsGpsPositionOutOfAccuracy(bool usingNmea, double horzRms, double vertRms)
        {
            return horzRms > LastGpsHorzPrecision.DoubleValue || vertRms > LastGpsVertPrecision.DoubleValue;
        }
    }
}
