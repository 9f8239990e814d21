#region Using Directives

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet;

#endregion

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// used to review created vertical alignment for create roadway workflow
    /// </summary>
    public class CreateRoadwayValPreviewMapWorkflow : FeatureSingleTaskWorkflow
    {
        #region Constructors

        public CreateRoadwayValPreviewMapWorkflow(IWorkflowArgs args)
            : base(args, new CreateRoadwayValPreviewMapTask(args))
        {
        }
        #endregion
    }
}
