/*
 * Defines a workflow made of a single ScanMeasurePointTask. The same instance is registered as
 * both the initial and the final task, so that one panel is the whole workflow, and the args are
 * shared with the task.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class ScanMeasurePointWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_Measure_Point_Settings;
            }
        }

        public ScanMeasurePointWorkflow(IWorkflowArgs args)
            : base(args)
        {
            ScanMeasurePointTask measurePointTask = new ScanMeasurePointTask(args);
            base.AddInitialTask(measurePointTask);
            base.SetFinalTask(measurePointTask);
        }
    }
}
