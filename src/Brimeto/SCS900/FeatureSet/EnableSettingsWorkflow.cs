namespace Brimeto.SCS900.FeatureSet
{
#region Namespace Imports

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

#endregion
	
	public class EnableSettingsWorkflow : FeaturePanelBasedWorkflow
	{
		public override NLSmartString WorkflowName 
		{
		    get
		    {
						return SCS900Strings.Btn_Settings;
		    }
		}
		
		#region Constructors and Destructors
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="args">
		/// The Arguments retrieved from the Feature Application's Workflow Broker.
		/// Use these to retrieve any values from previously done tasks.
		/// </param>
		public EnableSettingsWorkflow( IWorkflowArgs args ) : base( args )
		{
		    // Add the Initial Task and Final Task.
		    EnableSettingsTask panel = new EnableSettingsTask( this.Args );
		    
		    // One task serves as both initial and final task, so the workflow is a single panel
		    // and accepting it follows that panel's validation.
		    base.AddInitialTask( panel );
		    base.SetFinalTask( panel );
		    
		}
		
		#endregion
		
		#region Base Class Override Methods
		
		protected override bool OnWorkflowCancel()
		{
		    return base.OnWorkflowCancel();
		}
		
		/// <summary>
		/// Called if Workflow accepted.
		/// </summary>
		protected override bool OnWorkflowAccept()
		{
		    // Accept does no work of its own; the values were already stored when the panel was
		    // validated.
		    return true;
		}
		
		#endregion
	}
}
