/*
 * Builds the total station calibration wizard as a fixed chain of five tasks: compensator
 * calibration, HA/VA collimation, its results, tracker collimation, and tracker collimation
 * results. All five tasks are built from the same workflow args. Cancelling asks for confirmation
 * and, only when the user agrees, aborts any collimation in progress and turns the instrument back
 * to face 1 before the base cancel runs.
 */
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Control;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.RunTimeTests;

namespace Brimeto.SCS900.FeatureSet
{
    public class TsCalibrationWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        { 
            get
            {
                return SCS900Strings.Task_TurnInstrumentTo;
            }
        }

        #region properties

        public override bool IsTransparentWindow
        {
            get
            {
                return true;
            }
        }
        
        #endregion

        public TsCalibrationWorkflow(IWorkflowArgs args) : base(args)
        {
            CompensatorCalibrationTask task1 = new CompensatorCalibrationTask(base.Args);  

            HAVACollimationTask task2 = new HAVACollimationTask(base.Args);

            // Each AddTaskLink joins one task to the next, so the order is strictly linear;
            // inserting a step means relinking both of its neighbours.
            base.AddTaskLink(task1, task2);

            CollimationResultsTask task3 = new CollimationResultsTask(base.Args);

            base.AddTaskLink(task2, task3);

            TrackerCollimationTask task4 = new TrackerCollimationTask(base.Args);

            base.AddTaskLink(task3, task4);

            TrackerCollimationResultsTask task5 = new TrackerCollimationResultsTask(base.Args);

            base.AddTaskLink(task4, task5);

            // task5 is marked final and task1 initial, and the action button reads Finish; the
            // wizard lists the same five tasks in the same order under the calibration menu title.
            base.SetFinalTask(task5);

            base.AddInitialTask(task1);

            base.SetActionButtonText(SCS900Strings.Btn_Finish);

            base.AddWizard(SCS900Strings.Menu_TsCalibration, task1, task2, task3, task4, task5);
        }

        /// <summary>
        /// Adds nothing to the base initialisation.
        /// </summary>
        protected override bool OnInit()
        {
            return base.OnInit();
        }

        protected override bool OnWorkflowCancel()
        {
            MessageBoxResultType result = ShowMessageBox(SCS900Strings.Info_ExitTsCalibration, MessageBoxType.YESNO);
            // Answering No returns false and keeps the workflow open; only Yes reaches the
            // instrument calls and the base cancel.
            if (result == MessageBoxResultType.NO)
                return false;
            else
            {
                // The collimation is cancelled before the face change, so the instrument ends in
                // face 1 whichever step the user quit from.
                InstrumentsInterface.TheInstruments.CancelCollimationProcess();
                InstrumentsInterface.TheInstruments.SetInstrumentInFace1();
            }
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }
    }
}
