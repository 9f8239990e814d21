using System;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Workflow;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Base class for panel based workflows whose right function key opens the instrument
    /// control tool, but only while connected to an SSeries instrument.
    /// </summary>
    public abstract class FeaturePanelBasedWorkflow : PanelBasedWorkflow
    {
        /// <summary>
        /// An abstract class for a workflow which used to control instrument.
        /// </summary>
        /// <param name="args"></param>
        public FeaturePanelBasedWorkflow(IWorkflowArgs args) : base(args)
        {
        }

        /// <summary>
        /// Opens the instrument control tool when connected to an SSeries instrument.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void OnRightfunctionKey(object sender, EventArgs args)
        {
            // Check connection state
            if (!InstrumentsInterface.TheInstruments.ConnectedToInstrument)
                return;

            if (InstrumentsInterface.TheInstruments.IsBrimetoSSeriesInstrument() &&
                !InstrumentsInterface.TheInstruments.IsConnectionLost())
            {
                // Open instrument control tool
                base.ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow((WORKFLOW_TYPE)WorkflowManager.WorkflowTypeEx.INSTRUMENT_CONTROL));
            }

        }
    }
}
