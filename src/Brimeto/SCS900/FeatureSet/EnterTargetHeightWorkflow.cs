/*
 * Wraps one TargetHeightPanel as a complete workflow. The constructor registers the same panel
 * instance as both the initial and the final task, so the workflow consists of that single panel.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Notification;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.Systems;

namespace Brimeto.SCS900.FeatureSet
{
    public class EnterTargetHeightWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
		{
           get
            {
                return SCS900Strings.Workflow_TargetHeight;
            }
        }
        public EnterTargetHeightWorkflow(IWorkflowArgs args)
            : base(args)
		{
            TargetHeightPanel task = new TargetHeightPanel(this.Args);
            this.AddInitialTask(task);
			this.SetFinalTask(task);
		
        }
        protected override bool OnWorkflowCancel()
        {
			return base.OnWorkflowCancel();
			

        }
		  protected override bool OnWorkflowAccept()
        {
            
						// Accepting reports success straight away and does not call the base
						// implementation.
						return true;

        }
	 }
}
