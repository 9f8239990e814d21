/*
 * Assembles the system settings workflow as a tabbed panel of four tasks that all share the same
 * workflow arguments, and uses a NullSynchronousCommand as its final command.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
	public class SystemSettingsWorkflow : FeaturePanelBasedWorkflow
	{
		#region Properties

		public override NLSmartString WorkflowName
		{
			get { return SCS900Strings.Workflow_SystemSettings; }
		}

		#endregion Properties

		#region Methods
		protected override WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
		{
			return new NullSynchronousCommand(task);
		}
		#endregion
		public SystemSettingsWorkflow(IWorkflowArgs args)
			: base(args)
		{
			#region Tabs Add
			AboutInfoTask aboutInfoTask = new AboutInfoTask(args);
			VersionInfoTask versionInfoTask = new VersionInfoTask(args);
			ModulesTask systemModuleTask = new ModulesTask(args);
			RegionalSettingsTask regionalSettingsTask = new RegionalSettingsTask(args);
			// The tasks are passed to EnableTabView in this order, with the task header flag set
			// to false.
			WorkflowPanelTask[] taskList = new WorkflowPanelTask[] { aboutInfoTask, versionInfoTask, systemModuleTask, regionalSettingsTask };
			EnableTabView(taskList, false /*showTaskHeader*/);
			#endregion
		}
	}
}
