/*
 * Presents measurement settings as a one-task feature panel workflow. When the workflow is
 * accepted, it refreshes the map of the feature held in the workflow arguments.
 */
namespace Brimeto.SCS900.FeatureSet
{
	using Brimeto.Notelib;
	using Brimeto.SCS900.Framework;
	using Brimeto.SCS900.Framework.Map;
	using Brimeto.SCS900.Framework.Sandbox;
	using Brimeto.SCS900.Framework.WorkflowArgs;
	using Brimeto.SCS900.Framework.Workflow;
	using Brimeto.SCS900.Resources;

	public class MeasureRoadSettingWorkflow : FeaturePanelBasedWorkflow
	{
		public override NLSmartString WorkflowName
		{
			get => SCS900Strings.Workflow_MeasurementSettings;
		}

		protected override bool OnWorkflowAccept()
		{
			IFeature feature = (IFeature)base.Args.GetData(BaseWorkflowArgs.Feature_Data);
			IGCMapManager map = feature.MapManager;

			// A feature without a map manager skips the refresh, and acceptance still continues to
			// the base class.
			if (map != null)
			{
				map.UpdateDesignElevations();
				map.SetCoverageSize(MeasurementSettingBaseArgs.GridSize.DoubleValue);
				map.RedrawAll();
			}

			return base.OnWorkflowAccept();
		}

		public MeasureRoadSettingWorkflow(IWorkflowArgs args)
		  : base(args)
		{
			// The one task is both the initial and the final task, so the workflow has a single
			// step.
			StakeoutRoadSettingsTask mwsinitialtask = new StakeoutRoadSettingsTask(base.Args);
			{
				base.AddInitialTask(mwsinitialtask);
				base.SetFinalTask(mwsinitialtask);
			}
		}
	}
}
