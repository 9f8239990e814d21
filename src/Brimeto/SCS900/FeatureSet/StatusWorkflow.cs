/*
 * Wraps one StatusPanelTask as a close-only workflow, using it as both the initial and the final
 * task, with OK hidden and Cancel labelled Close. The name comes from the EXTRA_WORKFLOW_NAME arg
 * and is null if that arg is absent or is not an NLSmartString.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Features;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class StatusWorkflow : FeaturePanelBasedWorkflow
    {
        public override Notelib.NLSmartString WorkflowName
        {
            get
            {
                Notelib.NLSmartString sName = Args.GetData(EXTRA_WORKFLOW_NAME) as Notelib.NLSmartString;
                return sName;
            }
        }


        public StatusWorkflow(IWorkflowArgs args) : base(args) 
        {

            StatusPanelTask task = new StatusPanelTask(args);

            AddInitialTask(task);
            SetFinalTask(task);
            SetCancelButtonText(SCS900Strings.Btn_Close);
            ShowOkButton(false);
        }
    }
}
