/*
 * Sets up an information-bar configuration workflow that shows two bar configuration tasks, one
 * for bar index 1 and one for index 2, as tabs of a single panel-based workflow.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.SurveySystem;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Configure Infobar Workflow Class
    /// </summary>
    public class ConfigureTopbarWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.ConfigureInformationBars; }
        }

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Workflow Arguments</param>
        public ConfigureTopbarWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // Both tasks get the same workflow arguments, and each picks its own bar's stored
            // string from them by its index.
            TopbarConfigTask topbarTask1 = null, topbarTask2 = null;
            topbarTask1 = new TopbarConfigTask(this.Args, 1); // topbar 1
            topbarTask2 = new TopbarConfigTask(this.Args, 2); // topbar 2

            // The tasks are passed in index order, so the first tab edits bar 1 and the second
            // edits bar 2.
            EnableTabView(new WorkflowPanelTask[2] { topbarTask1, topbarTask2 }, false);
        }
        #endregion
    }
}
