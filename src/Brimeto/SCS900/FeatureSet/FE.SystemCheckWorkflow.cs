using System.Collections.Generic;
using TheInstruments = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This workflow is designed to test whether the instrument setup is correct by measuring a control point.
    /// </summary>
    public class TsSystemCheckWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_CheckCtrlPt; }
        }

        public TsSystemCheckWorkflow(IWorkflowArgs args)
            : base(args)
        {
            SelectPointMapRecheckTask EstablishOrientaionTask = new SelectPointMapRecheckTask(base.Args);
            TakeMeasurementRecheckTask turnToBSTask = new TakeMeasurementRecheckTask(base.Args);
            TsCheckControlResultTask checkControlResultTask = new TsCheckControlResultTask(base.Args);

            AddTaskLink(EstablishOrientaionTask, turnToBSTask);
            AddTaskLink(turnToBSTask, checkControlResultTask);
            AddWizard(SCS900Strings.Workflow_CheckCtrlPt, EstablishOrientaionTask, turnToBSTask, checkControlResultTask);
            AddTaskLink(checkControlResultTask, CreateConditionChecker(checkControlResultTask.CheckAnotherPoint), EstablishOrientaionTask);
            AddInitialTask(EstablishOrientaionTask);
            SetFinalTask(checkControlResultTask, CreateConditionChecker(checkControlResultTask.NotCheckAnotherPoint));
        }
        
        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> items = new List<IWorkflowStatusItem>();

            items.Add(new TSStatusHelper(this));

            items.Add(new BatteryStatusHelper(this, false));

            return items;
        }

        private double backsightHA;//!< The horizontal angle of the instrument aim when the workflow started.
        private double backsightZA;//!< The vertical angle of the instrument aim when the workflow started.

         /// <summary>
        /// Initializes the workflow.
        /// </summary>
        /// <returns>True if the workflow was successfully started, false otherwise.</returns>
        protected override bool OnInit()
        {
            TheInstruments.TheInstruments.MeasureAngles(out backsightHA, out backsightZA, false);
            base.Args.SetData(WorkflowArgKey.CTRL_WAS_ALREADY_ORIENTED, false);
      
            return base.OnInit();
        }

        /// <summary>
        /// Restore the instrument aim to the original position
        /// </summary>
        protected void RestoreOriginalAim()
        {
            if (base.Args.GetData(WorkflowArgKey.CTRL_WAS_ALREADY_ORIENTED) != null && (bool)base.Args.GetData(WorkflowArgKey.CTRL_WAS_ALREADY_ORIENTED) == true)
            {
                if (this.ShowMessageBox(SCS900Strings.Msg_QueryRestoreAim, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                {
                    TheInstruments.TheInstruments.TurnTo(backsightHA, backsightZA, false);
                }

            }
        }

        /// <summary>
        /// Just before the workflow stops, restore the original instrument aim.
        /// </summary>
        /// <returns>True if the workflow can stop, false otherwise.</returns>
        protected override bool OnWorkflowCancel()
        {
            RestoreOriginalAim();
            
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Just before the workflow successfully finished, restore the original instrument aim.
        /// </summary>
        /// <returns>True if the workflow finishes, false if another point is to be checked.</returns>
        protected override bool OnWorkflowAccept()
        {
            if( false == Framework.WorkflowArgs.ControlPointArgs.CheckAnotherPt.BoolValue)
            {
                RestoreOriginalAim();
            }
            else
            {
                return false;
            }
            return true;
        }


    }
}
