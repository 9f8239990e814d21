/*
 * Runs a ComputeDatumShiftResultsTask as the single task of a feature-panel workflow, named from
 * the measure-datum-shift log string. The constructor builds that one task from the workflow's
 * Args. Cancel handling is left to the base class, and accept handling is overridden to report
 * success with no work of its own.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.Feature.Tasks;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Operations.OperationPath;
using Brimeto.SCS900.Framework.Operations.OperationPath.OperationPathElement;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Utilities.Display;
using Brimeto.SCS900.Framework.Utilities.MathNumerics;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class ComputeDatumShiftResultsWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Log_MeasureDatumShift; }
        }

        public ComputeDatumShiftResultsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            ComputeDatumShiftResultsTask task = new ComputeDatumShiftResultsTask(Args);

            // The same instance is registered as both initial and final task, so it is the only
            // task this constructor adds.
            AddInitialTask(task);
            SetFinalTask(task);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Returns true without touching any task data.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
