using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Defines the <see cref="UtilityLocatorSetupWorkflow" />.
	/// </summary>
	public class UtilityLocatorSetupWorkflow : FeaturePanelBasedWorkflow
	{
		/// <summary>
		/// Gets the workflow name.
		/// </summary>
		public override NLSmartString WorkflowName 
            { get { return SCS900Strings.Txt_UtilityLocatorSetup; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="UtilityLocatorSetupWorkflow"/> class.
		/// </summary>
		/// <param name="args">The args<see cref="IWorkflowArgs"/>.</param>
		public UtilityLocatorSetupWorkflow(IWorkflowArgs args)
			: base(args)
		{
			UtilityLocatorSetupTask task1 = new UtilityLocatorSetupTask(Args);

			//
			// configure the workflow setup based on this workflow's requirements
			//

			AddInitialTask(task1);	
			SetFinalTask(task1);			

		}

        protected override bool OnWorkflowCancel()
        {
            var result = base.OnWorkflowCancel();
            return result;
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }

	}
}
