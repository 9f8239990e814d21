/*
 * Runs a double-face collimation measurement, one step per Measure press, and records the old and
 * new horizontal and vertical collimation errors in the workflow arguments. The panel holds
 * instructions, a count selector offering 3 to 9 sets, and a live observation count for each face.
 * OnCreatePanel, OnValidateData, OnAction and Reset share three fields: numSets (the target
 * count), curNumSets (progress on the current face) and inFace2. OnAction measures face 1 numSets
 * times, turns servo instruments towards face 2, measures face 2 numSets times, then finishes the
 * collimation. Reset, also run when the panel is reopened, cancels the instrument process and
 * starts again at face 1.
 */
using System;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Double face collimation
    /// This measurement measures the observed angles
    /// from the instrument to targets in both face positions of the
    /// instrument. These observed angles are used to calculate the
    /// collimation errors.
    /// </summary>
    public class HAVACollimationTask : WorkflowPanelTask
    {
        /// <summary>
        /// Holds the multi-line target instruction shown at the top of the panel.
        /// </summary>
        protected IGCStaticTextControl m_textCtrl;
        /// <summary>
        /// Offers the set count; it is disabled from the first measurement until Reset, so the
        /// count cannot change mid-sequence.
        /// </summary>
        protected IGCComboBoxControl m_numOfMeasurementsCtrl;
        protected IGCStaticTextControl m_face1LabelText;
        /// <summary>
        /// Shows the number of face 1 observations completed so far; updated after each successful
        /// face 1 measurement.
        /// </summary>
        protected IGCStaticTextControl m_face1ValueText;
        protected IGCStaticTextControl m_face2LabelText;
        /// <summary>
        /// Shows the number of face 2 observations completed so far; updated after each successful
        /// face 2 measurement.
        /// </summary>
        protected IGCStaticTextControl m_face2ValueText;
        /// <summary>
        /// Holds the instruction text that names the Measure button.
        /// </summary>
        public IGCStaticTextControl staticTextCtrl1;
        
        // the completed number of measurements at each face position
        // limited to a maximum of 'numSets'
        private int curNumSets = 0;
        /// <summary>
        /// The default of 3 is replaced from the workflow arguments in OnCreatePanel,
        /// OnValidateData and Reset.
        /// </summary>
        private int numSets = 3;
        /// <summary>
        /// Chooses between MeasureCollimationC1 and MeasureCollimationC2, and decides which counter
        /// label is updated.
        /// </summary>
        private bool inFace2 = false;

        /// <summary>
        /// Initializes a new instance of the HAVACollimationTask class.
        /// </summary>
        /// <param name="args">Workflow arguments.</param>
        public HAVACollimationTask(IWorkflowArgs args)
            : base(args)
        {
            // Labels the action button Measure, matching the instruction text built in
            // OnCreatePanel.
            SetActionButtonText(SCS900Strings.Btn_Measure);
        }

        /// <summary>
        /// Gets the title of the task.
        /// </summary>
        /// <value>The title of the task.</value>
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Menu_TsCalibration;
            }
        }

        /// <summary>
        /// Create the UI for the collimation task
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            int i;

            // Counters and face are cleared here, so a newly built panel always starts at face 1
            // with zero observations.
            numSets = (int)WorkflowArgs.CollimationArgs.MeasurementSets.IntValue;
            curNumSets = 0;

            inFace2 = false;

            m_textCtrl = UIFactory.CreateStaticTextControl();
            m_textCtrl.IsMultiLine = true;
            m_textCtrl.StaticText = SCS900Strings.Msg_SetTargetText;

            panel.AddControl(m_textCtrl);

            // the number of sets
            m_numOfMeasurementsCtrl = UIFactory.CreateComboBoxControl();
            m_numOfMeasurementsCtrl.LabelText = SCS900Strings.Lbl_NumberOfMeasurements;
            m_numOfMeasurementsCtrl.WidthType = UIControlWidthType.CheckSetManyItemsWidth;

            // The loop adds the items 3 through 9; 10 is excluded because the loop stops before
            // it.
            for (i = 3; i < 10; i++)
            {
                m_numOfMeasurementsCtrl.AddItem(NLSmartString.From(i));
            }
            // Preselects the stored set count so the selector matches the workflow argument.
            m_numOfMeasurementsCtrl.SelectedItem = WorkflowArgs.CollimationArgs.MeasurementSets.Value;

            panel.AddControl(m_numOfMeasurementsCtrl);

            staticTextCtrl1 = UIFactory.CreateStaticTextControl();
            staticTextCtrl1.IsMultiLine = true;
            staticTextCtrl1.HasBorder = false;
            staticTextCtrl1.StaticText = SCS900Strings.Txt_PressMeasureFormat(SCS900Strings.Btn_Measure);

            panel.AddControl(staticTextCtrl1);

            // observation counts
            IGCCompoundControl compField;
            IGCCompoundControl compField1;

            m_face1LabelText = UIFactory.CreateStaticTextControl();
            m_face1LabelText.StaticTextLabel = SCS900Strings.Lbl_Face1Obervation;
            m_face1ValueText = UIFactory.CreateStaticTextControl();
            // Both counters start at zero because curNumSets was cleared just above.
            m_face1ValueText.StaticText = NLSmartString.From(curNumSets);

            compField = UIFactory.CreateCompoundControl();
            compField.AddLeftControl(m_face1LabelText);
            compField.AddRightControl(m_face1ValueText);
            panel.AddControl(compField);

            m_face2LabelText = UIFactory.CreateStaticTextControl();
            m_face2LabelText.StaticTextLabel = SCS900Strings.Lbl_Face2Observations;
            m_face2ValueText = UIFactory.CreateStaticTextControl();
            m_face2ValueText.StaticText = NLSmartString.From(curNumSets);

            compField1 = UIFactory.CreateCompoundControl();
            compField1.AddLeftControl(m_face2LabelText);
            compField1.AddRightControl(m_face2ValueText);
            panel.AddControl(compField1);

            return true;    
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Parses the selected item text, for example "5" becomes 5, and stores it; numSets is
            // then read back from the argument, so both values agree.
            SetIntParamValue(WorkflowArgs.CollimationArgs.MeasurementSets, System.Convert.ToInt32(m_numOfMeasurementsCtrl.SelectedItem.ToString()));

            numSets = (int)WorkflowArgs.CollimationArgs.MeasurementSets.IntValue;

            return true;
        }
        protected override bool OnAction()
        {
            // all measurements of both faces are already complete
            if (curNumSets == numSets && inFace2)
                return true;

            // Only the very first press (face 1, no sets yet) starts the collimation, places the
            // instrument in face 1 and saves the previous errors.
            if (inFace2 == false && curNumSets == 0)
            {
                // Locks the set count so numSets stays fixed for the rest of the sequence.
                m_numOfMeasurementsCtrl.Enabled = false;

                // set the instrument into face 1
                InstrumentsInterface.TheInstruments.SetInstrumentInFace1();

                if (InstrumentsInterface.TheInstruments.StartCollimation(InstrumentAPIWrapper.COLLIMATIONTYPE.COLLIMATION_HORIZONTALANGLE) == false)
                {
                    ShowErrorMessage(InstrumentsInterface.TheInstruments.GetLastTsErrorMsg());
                    return false;
                }
            
                // get the old collimation errors and save them
                double oldError, oldError2;
                // The ref arguments must be definitely assigned before the calls.
                oldError = oldError2 = 0.0;

                InstrumentsInterface.TheInstruments.GetCurrentCollimationErrorH(ref oldError);
                InstrumentsInterface.TheInstruments.GetCurrentCollimationErrorV(ref oldError2);

                // Saved before any measurement, so these hold the errors in force before this run.
                SetDoubleParamValue(WorkflowArgs.CollimationArgs.OldHError, oldError);
                SetDoubleParamValue(WorkflowArgs.CollimationArgs.OldVError, oldError2);
            }

            if (inFace2 == false)
            {
                // A failed measurement returns before curNumSets is incremented, so the next press
                // retries the same set.
                if (InstrumentsInterface.TheInstruments.MeasureCollimationC1() == false)
                {
                    ShowErrorMessage(SCS900Strings.Err_UnableToMeasureCollimation);
                    return false;
                }
                else
                {
                    curNumSets++;

                    m_face1ValueText.StaticText = NLSmartString.From(curNumSets);

                }
            }
            else
            {
                if (InstrumentsInterface.TheInstruments.MeasureCollimationC2() == false)
                {
                    ShowErrorMessage(SCS900Strings.Err_UnableToMeasureCollimation);
                    return false;
                }
                else
                {
                    curNumSets++;

                    m_face2ValueText.StaticText = NLSmartString.From(curNumSets);
                }
            }

            // With numSets 3, the first two presses on a face return here; the third completes
            // that face.
            if (curNumSets < numSets)
                return false;

            // face 1 is complete, continue in face 2
            if (inFace2 == false)
            {
                // Only servo instruments are turned by a sub-workflow here, with MeasurementType
                // set to true; after a failed turn the method returns and inFace2 stays false.
                if (InstrumentsInterface.TheInstruments.HasServo)
                {
                    IWorkflow changeFaceWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TURN_INSTRUMENT_TO_FACE2);
                    changeFaceWorkflow.Args.SetData(WorkflowArgs.CollimationArgs.MeasurementType, true);
                    if (ExecuteWorkflow(changeFaceWorkflow) == false)
                        return false;
                }
                
                // The counter is reused for face 2, so the face 1 label stays at numSets; with 3
                // sets, the sixth measuring press falls through to FinishCollimation.
                curNumSets = 0;        
                inFace2 = true;
                return false;
            }

            // both faces are complete, so compute the error
            double hFinaleError, vFinaleError;
            double deltaC;
            NLSmartString errMsg;
            
            // Returns the new horizontal and vertical errors and deltaC through out parameters;
            // deltaC is not used afterwards.
            if (InstrumentsInterface.TheInstruments.FinishCollimation(out hFinaleError, out vFinaleError, out deltaC) == false)
            {
                errMsg = InstrumentsInterface.TheInstruments.GetLastTsErrorMsg();
                
                // The too-large case is recognised by comparing the instrument's last message with
                // the resource string, and the user is asked about redoing.
                if (errMsg == SCS900Strings.Err_CollimationErrorTooLarge)
                {
                    if (ShowYesNoMessage(SCS900Strings.Err_RedoCollimation, SCS900Strings.Btn_Yes, SCS900Strings.Btn_No) == MessageBoxResultType.No)
                    {

                        // Answering No cancels the collimation, zeroes the counters and re-enables
                        // the selector; the next press restarts at face 1, including
                        // StartCollimation. Servo instruments are also turned with MeasurementType
                        // false.
                        Reset();
                        if (InstrumentsInterface.TheInstruments.HasServo)
                        {
                            IWorkflow changeFaceWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TURN_INSTRUMENT_TO_FACE2);
                            changeFaceWorkflow.Args.SetData(WorkflowArgs.CollimationArgs.MeasurementType, false);
                            if (ExecuteWorkflow(changeFaceWorkflow) == false)
                                return false;
                        }
                        
                        return false;
                    }
                    else
                    {
                        // Otherwise the run ends with both error flags set and the new errors
                        // still stored below.
                        SetBoolParamValue(WorkflowArgs.CollimationArgs.GotError, true);
                        SetBoolParamValue(WorkflowArgs.CollimationArgs.ErrorTooLarge, true);
                    }
                }
                else
                {
                    // Any other failure is shown and flagged as an error that is not too large,
                    // then processing continues to the turn and the stores below.
                    ShowErrorMessage(errMsg);
                    SetBoolParamValue(WorkflowArgs.CollimationArgs.GotError, true);
                    SetBoolParamValue(WorkflowArgs.CollimationArgs.ErrorTooLarge, false);
                }
            }
            else
            {
                SetBoolParamValue(WorkflowArgs.CollimationArgs.GotError, false);
                SetBoolParamValue(WorkflowArgs.CollimationArgs.ErrorTooLarge, false);

            }

            // Reached after success and after either recorded error; servo instruments are turned
            // with MeasurementType false before the new errors are stored.
            if (InstrumentsInterface.TheInstruments.HasServo)
            {
                IWorkflow changeFaceWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TURN_INSTRUMENT_TO_FACE2);
                changeFaceWorkflow.Args.SetData(WorkflowArgs.CollimationArgs.MeasurementType, false);
                if (ExecuteWorkflow(changeFaceWorkflow) == false)
                    return false;
            }
            
            
            // Stores whatever FinishCollimation wrote to the out parameters, including when it
            // reported failure.
            SetDoubleParamValue(WorkflowArgs.CollimationArgs.NewHError, hFinaleError);

            SetDoubleParamValue(WorkflowArgs.CollimationArgs.NewVError, vFinaleError);

            
            return true;
        }

        /// <summary>
        /// Returns the task to its initial state: the set count is reread from the arguments, face
        /// 1 is selected, the selector is re-enabled, the instrument's collimation process is
        /// cancelled and both labels show 0.
        /// </summary>
        protected void Reset()
        {
            numSets = (int)WorkflowArgs.CollimationArgs.MeasurementSets.IntValue;
            curNumSets = 0;
            inFace2 = false;

            m_numOfMeasurementsCtrl.Enabled = true;

            InstrumentsInterface.TheInstruments.CancelCollimationProcess();

            m_face1ValueText.StaticText = NLSmartString.From(curNumSets);
            m_face2ValueText.StaticText = NLSmartString.From(curNumSets);

        }
        /// <summary>
        /// Reopening the task panel discards any partial measurement sequence.
        /// </summary>
        protected override void OnUpdateOpenedTaskPanel()
        {
            Reset();
        }

    }
}
