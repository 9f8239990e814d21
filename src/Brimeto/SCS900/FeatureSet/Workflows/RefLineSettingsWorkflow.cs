/*
 * Runs a one-step workflow whose only task, a RefLineSettingsTask, is registered as both the
 * initial and the final task, so finishing that task ends the workflow.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class RefLineSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_RefLineSettings;
            }
        }

        public RefLineSettingsWorkflow(IWorkflowArgs args) :
                    base(args)
        {
            // The task is built from the workflow's Args together with the LineStartStation and
            // LineHOffset values of ReferenceLineSettingArgs.
            RefLineSettingsTask referenceLineTask =
                    new RefLineSettingsTask(Args, 
                    ReferenceLineSettingArgs.LineStartStation,
                    ReferenceLineSettingArgs.LineHOffset);
            AddInitialTask(referenceLineTask);
            SetFinalTask(referenceLineTask);
        }
    }
}
