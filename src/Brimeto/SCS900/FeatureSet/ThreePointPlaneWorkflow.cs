/*
 * Runs a workflow made of one ThreePointPlaneTask, which is both its initial and its final task,
 * with the measure-mode status item turned on. Cancelling defers to the base class. Accepting
 * always returns true.
 */
using Brimeto.Notelib;
using Brimeto.Notelib.Threading;
using Brimeto.SCS900.Data.JobData.DataObjects;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Common;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.GPSControl;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Map;

using System.Windows.Forms;
using Brimeto.SCS900.Resources.Strings;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Three point plane workflow.
    /// Runs a single task that measures the points defining the plane.
    /// </summary>
    public class ThreePointPlaneWorkflow : FeaturePanelBasedWorkflowWithStatusItems
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Txt_ThreePointPlane; }
        }

        public ThreePointPlaneWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // This is set before the task is created, so the status item is enabled from the
            // start.
            ShowMeasureModeItem = true;
            // Add an initial task
            ThreePointPlaneTask measureTask = new ThreePointPlaneTask(Args, this);
            AddInitialTask(measureTask);
            SetFinalTask(measureTask);
        }


        /// <summary>
        /// Adds no behaviour of its own. The base class decides whether cancelling is allowed.
        /// </summary>
        protected override bool OnWorkflowCancel()
        {
            return (base.OnWorkflowCancel());
        }

        protected override bool OnWorkflowAccept()
        {
            return true;

        }
    }
}
