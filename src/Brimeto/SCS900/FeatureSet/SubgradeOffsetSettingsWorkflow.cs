/*
 * Offers only the subgrade offset setting as a one-page workflow, reusing the stakeout road
 * setting title. On accept it refreshes the selected feature's map in the same way as the full
 * road setting workflow before the base accept runs. The single SubgradeOffsetTask is both initial
 * and final task.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.EventBrokers;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class SubgradeOffsetSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_StakeoutRoadSetting; }
        }

        protected override bool OnWorkflowAccept()
        {
            IFeature selectedFeature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

            IGCMapManager manager = selectedFeature.MapManager;
            if (manager != null)
            {
                manager.UpdateDesignElevations();
                // The coverage size is taken from the global MeasurementSettingBaseArgs.GridSize
                // value, not from the feature or the args.
                manager.SetCoverageSize(MeasurementSettingBaseArgs.GridSize.DoubleValue);
                manager.RedrawAll();
            }
            return base.OnWorkflowAccept();
        }

        public SubgradeOffsetSettingsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SubgradeOffsetTask subgradeOffsetFeatureSettingTask = new SubgradeOffsetTask(this.Args);

            AddInitialTask(subgradeOffsetFeatureSettingTask);
            SetFinalTask(subgradeOffsetFeatureSettingTask);
        }
    }
}
