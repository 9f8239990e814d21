/*
 * Defines two single-panel workflows: one runs the bench measurement task and one shows its
 * results. Each registers one task as both its initial and its final task, accepts unconditionally
 * and leaves cancelling to the base class. Only the measurement workflow adds GPS and battery
 * status items.
 */
using CalibrationPointListUtil;
using Brimeto.SCS900.Framework.Workflow;
using System.Collections.Generic;

namespace Brimeto.SCS900.FeatureSet
{
    // BenchMyRover
    public class BenchMyRoverWorkflow : FeaturePanelBasedWorkflow
    {
        public override Notelib.NLSmartString WorkflowName { get { return Brimeto.SCS900.Resources.SCS900Strings.Log_BenchMyRover; } }

        public BenchMyRoverWorkflow(IWorkflowArgs args)
            : base(args)
        {
            BenchMyRoverMeasureTask _pointSelectionTask = new BenchMyRoverMeasureTask(Args);
            // The measurement task is both the first and the last step.
            AddInitialTask(_pointSelectionTask);
            SetFinalTask(_pointSelectionTask);
            SetActionButtonText(Brimeto.SCS900.Resources.SCS900Strings.Btn_Measure);

        }

        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            var list = new List<IWorkflowStatusItem>();

            list.Add(new GpsStatusHelper(this));
            list.Add(new BatteryStatusHelper(this, true));

            return list;
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Accepting always succeeds, with no checks at the workflow level.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }


    //BenchMyRoverResults workflow
    public class BenchMyRoverResultsWorkflow : FeaturePanelBasedWorkflow
    {
        public override Notelib.NLSmartString WorkflowName { get { return Brimeto.SCS900.Resources.SCS900Strings.Log_BenchMyRoverResults; } }

        public BenchMyRoverResultsWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The results task reads its locations from the same Args object this workflow was
            // created with.
            BenchMyRoverResultsTask  panel = new BenchMyRoverResultsTask(Args);
            AddInitialTask(panel);
            SetFinalTask(panel);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
