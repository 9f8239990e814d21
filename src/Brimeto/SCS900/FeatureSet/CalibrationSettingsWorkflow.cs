/*
 * Sets up the calibration settings workflow as one GPS calibration panel task that is both its
 * initial and final task, while accept and cancel just call the base behaviour.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class CalibrationSettingsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_CalibrationSettings; }
        }

        public CalibrationSettingsWorkflow(IWorkflowArgs args): base(args)
        {
            // One shared instance serves as both the first and the last task, so the workflow has
            // a single step.
            var panelTask = new global::GpsCalibrationPanelTask(Args);
            AddInitialTask(panelTask);
            SetFinalTask(panelTask);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }
    }
}
