using Brimeto.SCS900.Base;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Workflow for selecting a road from the map
    /// </summary>
    public class SelectRoadFromMapWorkflow : FeatureSingleTaskWorkflow
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectRoadFromMapWorkflow"/> class.
        /// </summary>
        /// <param name="args">The workflow args.</param>
        public SelectRoadFromMapWorkflow(IWorkflowArgs args)
            : base(args, new SelectRoadPanelTask(args))
        {
        }

        #endregion
    }
}
