/*
 * Runs attribute editing as a one-step workflow: the constructor makes a single
 * FxlAttributeEditTask from the shared args, and the title falls back to the Workflow_Attributes
 * resource string whenever the configured title is empty.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class FxlAttributeEditWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Summary for AttributeEdit Workflow.
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                if (FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle.Value.IsEmpty()) return SCS900Strings.Workflow_Attributes;
                return FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle.Value;
            }
        }

        public FxlAttributeEditWorkflow(IWorkflowArgs args)
            : base(args)
        {
            FxlAttributeEditTask attributeEditTask = new FxlAttributeEditTask(this.Args);

            AddInitialTask(attributeEditTask);
            // The same task is both initial and final, so accepting its page ends the workflow
            // with no further steps.
            SetFinalTask(attributeEditTask);
        }
    }
}
