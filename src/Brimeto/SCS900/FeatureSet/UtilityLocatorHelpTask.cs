using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Defines the <see cref="UtilityLocatorHelpTask" />.
	/// </summary>
	public class UtilityLocatorHelpTask : WorkflowPanelTask
	{
        private IGCStaticTextControl _staticText;
		#region Constructors / Creation
		/// <summary>
		/// Gets the task name. name that appears in the workflow navigator panel (top left panel).
		/// </summary>
		public override NLSmartString TaskName { get { return SCS900Strings.Lbl_Help; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="UtilityLocatorHelpTask"/> class.
		/// </summary>
		/// <param name="args">The args<see cref="IWorkflowArgs"/>.</param>
		public UtilityLocatorHelpTask(IWorkflowArgs args)
			: base(args)
		{
            ShowOkButton(false);
            SetCancelButtonText(SCS900Strings.Btn_Close);
			
		}

        /// <summary>
        /// The OnCreatePanel.
        /// </summary>
        /// <param name="panel">The panel<see cref="IGCExpandablePanel"/>.</param>
        /// <param name="UIFactory">The UIFactory<see cref="IGCUIFactory"/>.</param>

        protected override bool OnCreatePanel(Brimeto.SCS900.UI.IGCExpandablePanel panel, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
        {
            _staticText = UIFactory.CreateStaticTextControl();
            _staticText.StaticText = SCS900Strings.Txt_HelpForUtilityLocatorFormat(SCS900Strings.Btn_Test);
            _staticText.IsMultiLine = true;

            panel.AddControl(_staticText);
            return true;
        }
 		#endregion Constructors / Creation
		#region Public & Protected
		/// <summary>
		/// If you want to perform some action when the Next or Finish button is clicked (or when the Last button
        /// is clicked if the Next and Finish buttons are disabled), you can over-ride this equivalent of OnOk()
        /// Return true to exit the workflow after this call to OnAction()
        /// Return false to remain in teh workflow after the Finish or Next or Last button is pressed.
        /// </summary>
        /// <returns>The <see cref="bool"/>.</returns>
        protected override bool OnAction()
        {
            return true;
        }

		#endregion Public & Protected
	}
}
