/*
 * Builds a workflow from a single ChangeElevationMaskTask, which is both its first and its last
 * task, and accepts completion with no further checks.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class ChangeElevationMaskWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Item_ChangeElevationMask; }
        }

        public ChangeElevationMaskWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The same instance is passed to both AddInitialTask and SetFinalTask, so this one
            // panel task is the whole workflow.
            ChangeElevationMaskTask changeElevationMask = new ChangeElevationMaskTask(args);

            //Add the task to start the workflow
            AddInitialTask(changeElevationMask);

            //Add the task to finish the workflow.
            SetFinalTask(changeElevationMask);
        }


        /// <summary>
        /// Returns true unconditionally; checking the entered value happens in the task's
        /// OnValidateData.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }

    }
}
