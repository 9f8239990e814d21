/*
 * Defines a feature-panel workflow that shows the selected favorite code's value as its name and
 * registers a single LineOptionsTask, built from the same args, as both its initial and final
 * task.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Status;
using Brimeto.SCS900.Framework.SystemConfig;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class MeasureLineWithFXLCodeWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            // The name is looked up on each get, so it follows whichever code is selected at that
            // moment, not the one selected when the workflow was built.
            get { return FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value; }
        }

        public MeasureLineWithFXLCodeWorkflow(IWorkflowArgs args)
            : base(args)
        {
            LineOptionsTask attributeTask = new LineOptionsTask(Args);
            this.AddInitialTask(attributeTask);
            this.SetFinalTask(attributeTask);
        }
    }
}
