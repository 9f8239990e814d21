/*
 * Shows a close-only panel with two tabs, built by CutCatchPointBitmapTask and
 * FillCatchPointBitmapTask. Each tab pictures the stake type currently selected in
 * StakeoutCatchPointSettingWorkflowArgs.
 */
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class ShowCatchpointBitmapWorkfow : FeaturePanelBasedWorkflow
    {
        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Title_SelectCatchpointMethodPrompt; }
        }

        public ShowCatchpointBitmapWorkfow(IWorkflowArgs args)
              : base(args)
        { 
            CatchPointBitmapTask showCatchpointCutTask = new CutCatchPointBitmapTask(args);
            CatchPointBitmapTask showCatchpointFillTask = new FillCatchPointBitmapTask(args);

            EnableTabView(new WorkflowPanelTask[] { showCatchpointCutTask, showCatchpointFillTask }, false);

            // With no OK button the user leaves through the cancel button, relabelled Close;
            // OnWorkflowAccept returns true, so an accept never blocks.
            ShowOkButton(false);
            SetCancelButtonText(SCS900Strings.Btn_Close);
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }

    }
      
} //namespace Brimeto.SCS900.FeatureSet
