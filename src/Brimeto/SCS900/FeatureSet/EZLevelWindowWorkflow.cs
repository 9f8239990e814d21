/*
 * Runs a single panel task that is both the first and the final step, so the workflow has no other
 * steps. Its title comes from formatting the window text with the menu label. The Ok button is
 * hidden and the Cancel button reads Close. Accepting always returns true, and cancelling defers
 * to the base class.
 */
using Brimeto.Notelib;
using static Brimeto.SCS900.FeatureSet.BaseFeature;
using static Brimeto.SCS900.FeatureSet.FeatureController;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Common;
using Brimeto.SCS900.FeatureSet.Stakeout;

namespace Brimeto.SCS900.FeatureSet
{
    public class EZLevelWindowWorkflow : FeaturePanelBasedWorkflowWithStatusItems
    {
        public override NLSmartString WorkflowName
        {
            // The menu label is inserted into the window format string, so the title follows the
            // menu text.
            get { return SCS900Strings.Task_EZ_Level_WindowFormat(SCS900Strings.Menu_EZ_Level); }
        }
        public EZLevelWindowWorkflow(IWorkflowArgs args) : base(args)
        {
            // The measure mode status item is turned off before any task is added.
            ShowMeasureModeItem = false;

            EzLevelPanelTask pTask  = new EzLevelPanelTask(this.Args);

            // This workflow is just one task, which is the final one as well.
            AddInitialTask(pTask);
            SetFinalTask(pTask);

            // Hide the Ok button and show Close on the Cancel button.
            ShowOkButton(false);
            SetCancelButtonText(SCS900Strings.Btn_Close);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }
        /// <summary>
        /// Returns true without any checks, unlike cancel, which defers to the base class.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }        
    }
}
