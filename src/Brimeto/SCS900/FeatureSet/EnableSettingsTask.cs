namespace Brimeto.SCS900.FeatureSet
{
#region Namespace Imports

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.WorkflowArgs;

#endregion
	
	/// <summary>
	/// Settings panel that shows one checkbox per reminder flag and copies the ticked states back
	/// into the workflow arguments when the panel is validated.
	/// </summary>
	public class EnableSettingsTask : WorkflowPanelTask
	{
	#region Class Level Variables
	
		IGCCheckBoxGroupControl cln;
		
	#endregion
		
		public override NLSmartString TaskName
    {
        get
        {
				    	return SCS900Strings.Task_CheckControlPtResults;
				}
		}
		
        
        #region Constructors and Destructors
        
        public EnableSettingsTask( IWorkflowArgs args ) : base( args )
        {
            
        }
        
        #endregion
        
        #region Base Class Overrides
        
        /// <summary>
        /// Called when WorkflowPanelTask is created.
        /// </summary>
        /// <param name="panel">
        /// The GCExpandablePanel that is attached to the WorkflowPanelTask.
        /// </param>
        /// <param name="UIFactory">
        /// The GCUIFactory that is used for creating standard UI elements.
        /// </param>
        protected override bool OnCreatePanel( IGCExpandablePanel panel, IGCUIFactory UIFactory )
        {
            cln = UIFactory.CreateCheckBoxGroupControl();
            
            // Checkbox order fixes the indexes used by SetChecked and IsChecked below: 0 recheck
            // control, 1 tap-and-hold check, 2 published calibration, 3 utility locator.
            // Reordering these lines without changing those indexes mixes up the settings.
            cln.AddCheckBox( SCS900Strings.Lbl_PromptForCheckControl );
            cln.AddCheckBox( SCS900Strings.Lbl_PromptForSystemTapHoldCheck );
            cln.AddCheckBox( SCS900Strings.Lbl_PromptForPublishedCSCalibration );
            // The utility locator box exists only when the advanced measurement module is
            // licensed, so index 3 is valid only under this same check.
            if ( GCDocumentManager.Instance.Application.VerifyLicensedForModule( SCS900AppModules.AdvancedMeasurement ) )
            {
                cln.AddCheckBox( SCS900Strings.Lbl_EnableUtilityLocatorSetup );
            }
            
            cln.SetChecked( 0, EnableSettingsArgs.DisplayRecheckSystemMessage.BoolValue );
            cln.SetChecked( 1, EnableSettingsArgs.DisplayTapHoldSystemCheckMessage.BoolValue );
            cln.SetChecked( 2, EnableSettingsArgs.DisplayPublishCoordinateSystemCalibration.BoolValue );
            // Repeats the license check so index 3 is never set on a group that holds only three
            // boxes.
            if ( GCDocumentManager.Instance.Application.VerifyLicensedForModule( SCS900AppModules.AdvancedMeasurement ) )
            {
                cln.SetChecked( 3, EnableSettingsArgs.EnableUtilityLocatorSetup.BoolValue );
            }
            
            panel.AddControl( cln );
            
            return true;
        }
        
        /// <summary>
        /// Called when workflow validates input and data in the WorkflowPanelTask.
        /// </summary>
        /// <param name="errorMsg">
        /// The error message to display in the Feature Application status bar
        /// if validation fails.
        /// </param>
        protected override bool OnValidateData( out NLSmartString errorMsg )
        {
            // Validation never fails here; the method always returns true with no message.
            errorMsg = null;

            // Retrieve all of the fields entered/selected by the user.
            
            base.SetBoolParamValue( EnableSettingsArgs.DisplayRecheckSystemMessage, cln.IsChecked( 0 ) );
            base.SetBoolParamValue( EnableSettingsArgs.DisplayTapHoldSystemCheckMessage, cln.IsChecked( 1 ) );
            base.SetBoolParamValue( EnableSettingsArgs.DisplayPublishCoordinateSystemCalibration, cln.IsChecked( 2 ) );
            // Without the license the utility locator setting is not written, so its stored value
            // stays as it was.
            if ( GCDocumentManager.Instance.Application.VerifyLicensedForModule( SCS900AppModules.AdvancedMeasurement ) )
            {
                base.SetBoolParamValue( EnableSettingsArgs.EnableUtilityLocatorSetup, cln.IsChecked( 3 ) );
            }
            
            return true;
        }
        
        /// <summary>
        /// Called when workflow continues, after all panels have been validated.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
        
        #endregion
    }
}
