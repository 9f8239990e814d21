/*
 * Sets up a workflow whose only task, MeasureHeightPanelTask, is both its first and final task,
 * with a Measure action button. Its title is chosen each time it is read: antenna-height wording
 * while a GPS receiver is connected, target-height wording otherwise.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class MeasureHeightWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
            =>
                GPSInterface.TheReceivers.IsReceiverConnected()
                    ? SCS900Strings.workflow_measureAntHeight
                    : SCS900Strings.workflow_measuretargetheight;

        public MeasureHeightWorkflow(IWorkflowArgs args) : base(args)
        {
            var task = new MeasureHeightPanelTask(Args);
            AddInitialTask(task);
            SetFinalTask(task);
            SetActionButtonText(SCS900Strings.Btn_Measure);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Accepting returns true directly rather than going through the base accept handling.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
