// Stand-in for the host application: the ConnectInstrumentArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ConnectInstrumentArgs
    {
        public static readonly IntParam ActivePlusFreezingModeTimeout = new IntParam("ConnectInstrumentArgs.ActivePlusFreezingModeTimeout", null, 0);
        public static readonly IntParam DrSingleShotEdmMode = new IntParam("ConnectInstrumentArgs.DrSingleShotEdmMode", null, 0);
        public static readonly IntParam LastNetworkID = new IntParam("ConnectInstrumentArgs.LastNetworkID", null, 0);
        public static readonly IntParam TracklightState = new IntParam("ConnectInstrumentArgs.TracklightState", null, 0);
        public static readonly IntParam VehicleShotEdmMode = new IntParam("ConnectInstrumentArgs.VehicleShotEdmMode", null, 0);
        public static readonly IntParam WalkingShotEdmMode = new IntParam("ConnectInstrumentArgs.WalkingShotEdmMode", null, 0);
        public static readonly IntParam LastRadioChannel = new IntParam("ConnectInstrumentArgs.LastRadioChannel", null, 0);
        public static readonly IntParam StandingShotEdmMode = new IntParam("ConnectInstrumentArgs.StandingShotEdmMode", null, 0);
    }
}
