namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using System.Collections.Generic;

    using Brimeto.Notelib;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.UI;

    /// <summary>
    /// A feature that checks a measured point against the design and saves the check point.
    /// </summary>
    public interface ICheckPointFeature
    {
        IGCPoint SaveCheckPoint(IGCUIFactory uiFactory, IGCMapManager mapManager, Report reportData, ICheckModel checkModel, IGCCheckPoint checkPoint, CheckReportDataModel checkReportDataModel, IDeviceData rawData, KeyValuePair<Guid, NLSmartString> checkPtCode, IWorkflowArgs workflowArgs);
    }
}
