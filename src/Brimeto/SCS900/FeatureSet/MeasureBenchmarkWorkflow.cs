/*
 * Runs benchmark measuring as a single-panel workflow. The constructor makes one
 * BenchmarkElevationTask that is both the first and last task and labels the action button
 * Measure. Cancel and accept just defer to the base workflow.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data.JobData;
using Brimeto.Notelib.Extensions.Diagnostics.KnownTags;
using Brimeto.SCS900.DataModel.DataObjects.Base;
using Brimeto.SCS900.Data.JobData.Job;
using System.Windows.Forms;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Map.Objects;
using Brimeto.SCS900.Framework.UI.MapScript.Renderables;
using TSInstruments = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;

namespace Brimeto.SCS900.FeatureSet
{
    public class MeasureBenchmarkWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_MeasureBenchmark; }
        }

        public MeasureBenchmarkWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // One task instance shares this workflow's Args, so the data it writes there is
            // visible to the workflow.
            BenchmarkElevationTask InstrumentElevationTask = new BenchmarkElevationTask(this.Args);

            // Registering the same task as initial and final makes its panel the only step.
            AddInitialTask(InstrumentElevationTask);
            SetFinalTask(InstrumentElevationTask);
            SetActionButtonText(SCS900Strings.Btn_Measure);
        }

        /// <summary>
        /// Adds no behaviour; the base decides the cancel result.
        /// </summary>
        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Acceptance likewise is left entirely to the base workflow.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }
    }
}
