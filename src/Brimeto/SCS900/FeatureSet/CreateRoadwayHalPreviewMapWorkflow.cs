/*
 * Runs CreateRoadwayHalPreviewMapTask as the only task of a single-task workflow, building it from
 * the same args the workflow passes to its base.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data.Constants;
using Brimeto.SCS900.Framework.ModelBuilder;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class CreateRoadwayHalPreviewMapWorkflow : FeatureSingleTaskWorkflow
    {
        public CreateRoadwayHalPreviewMapWorkflow(IWorkflowArgs args)
            : base(args, new CreateRoadwayHalPreviewMapTask(args))
        {
        }
    }
}
