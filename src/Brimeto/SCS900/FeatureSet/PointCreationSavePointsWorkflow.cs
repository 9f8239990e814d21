/*
 * Runs AddNewPointsElevationTask as a single-task feature workflow and, on clean-up, resets the
 * shared workflow data entries that point creation uses.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointCreationSavePointsWorkflow : FeatureSingleTaskWorkflow
    {
        public PointCreationSavePointsWorkflow(IWorkflowArgs args) : base(args, new AddNewPointsElevationTask(args))
        {
        }

        protected override void OnCleanUp()
        {
            // The keys are plain strings, so they must match exactly those used by the code that
            // reads them. The clean-up clears the selection-layer, map-view, custom-attribute, FXL
            // and division entries and sets PointCreation.Reset to true.
            base.SetData("CSD.ClearSelectionLayer", false);
            base.SetData("frmMap.ActiveView", null);
            base.SetData("Workflow.CustomAttributes", false);
            base.SetData("Workflow.FXL", false);
            base.SetData("Workflow.CustomAttributes", false);            
            base.SetData("PointCreation.DivisionData", null);
            base.SetData("PointCreation.Reset", true);            
        }
    }
}
