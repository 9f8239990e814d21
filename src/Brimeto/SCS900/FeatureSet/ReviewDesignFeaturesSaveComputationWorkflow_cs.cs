using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Feature Workflow class to base various Feature Workflow on
    /// so that fn key actions are the same for all of them.
    /// </summary>
    public abstract class FeatureSingleTaskWorkflow : SingleTaskWorkflow
    {
        public FeatureSingleTaskWorkflow(IWorkflowArgs args, WorkflowPanelTask task)
            : base(args, task)
        {
        }

        /// <summary>
        /// If connected to an S series instrument and the connection is not lost
        /// then invoke the tc adapter.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="args">event args.</param>
        protected override void OnRightfunctionKey(object sender, EventArgs args)
        {
            // if connected to an S series instrument and the connection is not lost
            // then invoke tc adapter
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument &&
                InstrumentsInterface.TheInstruments.IsBrimetoSSeriesInstrument() &&
                !InstrumentsInterface.TheInstruments.IsConnectionLost())
            {
                IWorkflow tcAdapter = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.INSTRUMENT_COMMUNICATIONS);
                this.ExecuteWorkflow(tcAdapter); 
            }
        }
    }

    /// <summary>
    /// The Workflow to save and complete the computation.
    /// </summary>
    public class ReviewDesignFeaturesSaveComputationWorkflow : FeatureSingleTaskWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Lbl_Save_Computation; }
        }

        public ReviewDesignFeaturesSaveComputationWorkflow(IWorkflowArgs args)
            : base(args, new ReportSummaryTask(args))
        {
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
