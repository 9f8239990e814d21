// Stand-in for the host application: the ConnectUtilityLocatorArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ConnectUtilityLocatorArgs
    {
        public static readonly StringParam SelectedBtUtilityLocator = new StringParam("ConnectUtilityLocatorArgs.SelectedBtUtilityLocator", null, NLSmartString.Empty);
        public static readonly StringParam SelectedDeviceBtAddress = new StringParam("ConnectUtilityLocatorArgs.SelectedDeviceBtAddress", null, NLSmartString.Empty);
    }
}
