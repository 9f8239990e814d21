using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Workflow for selecting a folder. Displays a list of folders available 
    /// for selection and also provides the ability to create a new folder.
    /// </summary>
    public class SelectFolderWorkflow : FeaturePanelBasedWorkflow
    {
        /// <inheritdoc />
        public override NLSmartString WorkflowName
        {
            // The title is built from a shared "select X" format filled with the folder item name.
            get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Item_Folder); }
        }

        /// <summary>
        /// Initialize a new instance of the SelectFolderWorkflow class.
        /// </summary>
        public SelectFolderWorkflow(IWorkflowArgs args) : base(args)
        {
            // The same panel instance serves as both the first and the last task, so this workflow
            // runs a single step.
            var panelTask = new SelectFolderPanel(args, this);

            AddInitialTask(panelTask);
            SetFinalTask(panelTask);
        }

        #region Public Methods
        /// <summary>
        /// Event handler for the panel's KeyDown event.
        /// </summary>
        public void Panel_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the workflow and Enter confirms it; Handled is set so the key is not
            // processed again by the panel or its parent controls.
            if (e.KeyCode == Keys.Escape)
            {
                base.SendCancelEvent();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Enter)
            {
                PostOKEvent();
                e.Handled = true;
            }
        } 
        #endregion
    }
}
