/*
 * Shows and stores the total-station scan settings: minimum distance, maximum distance and
 * timeout. OnCreatePanel fills three editable fields from WorkflowArgs.TsScanArgs and attaches a
 * measure button to each distance field. A click resets the instrument range limits, switches to
 * reflectorless EDM and runs a GET_TS_OBSERVATION child workflow. It then writes the measured
 * slope distance into the field and restores the previous EDM mode. OnValidateData parses the
 * three fields back into TsScanArgs, so the panel must be created before validation runs.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Position;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task for scanning settings.
    /// </summary>
    public class StockpileScanningSettings1Task : WorkflowPanelTask
    {
        #region IWorkflowTask members
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_Stockpile_Scanning_Settings;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StockpileScanningSettings1Task(IWorkflowArgs args)
            : base(args)
        {
        }
        #endregion IWorkflowTask members

        #region controls
        /// <summary>
        /// Distance fields are created in OnCreatePanel and read in OnValidateData, so they stay
        /// null until the panel has been built.
        /// </summary>
        protected IGCEditableTextControl m_minDistanceCtrl = null;
        protected IGCEditableTextControl m_maxDistanceCtrl = null;
                /// <summary>
                /// Measure buttons attached to the distance fields; each Click handler fills its
                /// own field with a measured slope distance.
                /// </summary>
                protected IGCBitmapButtonControl m_bitmapCtrlMax = null;
        protected IGCBitmapButtonControl m_bitmapCtrlMin = null;
        /// <summary>
        /// Timeout field, shown from the stored parameter and parsed back as a whole number.
        /// </summary>
        protected IGCEditableTextControl m_textBoxTimeout = null;
        #endregion controls
         
        #region protected methods
        /// <summary>
        /// Creates the panel to be displayed in the scanning settings task.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_minDistanceCtrl = UIFactory.CreateEditableTextControl(true);
            m_minDistanceCtrl.ValueWidthType = UIControlWidthType.halfOFMax;
            m_minDistanceCtrl.LabelText = SCS900Strings.Lbl_MinDistance;
            // Prefilled with the stored setting as text including its unit, so the user starts
            // from the current value.
            m_minDistanceCtrl.ValueText = WorkflowArgs.TsScanArgs.ScanMinDistance.ValueWithUnit;
            panel.AddControl(m_minDistanceCtrl);

            m_maxDistanceCtrl = UIFactory.CreateEditableTextControl(true);
            m_maxDistanceCtrl.ValueWidthType = UIControlWidthType.halfOFMax;
            m_maxDistanceCtrl.LabelText = SCS900Strings.Lbl_MaxDistance;
            m_maxDistanceCtrl.ValueText = WorkflowArgs.TsScanArgs.ScanMaxDistance.ValueWithUnit;
            panel.AddControl(m_maxDistanceCtrl);

            // The button is added to the text control rather than to the panel, so it sits beside
            // the field it fills.
            m_bitmapCtrlMin = UIFactory.CreateBitmapButtonControl(UIBitmapButton.TTA_MEASURE);
            m_bitmapCtrlMin.Click += new System.EventHandler(this.minMeasure_Click);
            m_minDistanceCtrl.AddBitmapButton(m_bitmapCtrlMin);

            m_bitmapCtrlMax = UIFactory.CreateBitmapButtonControl(UIBitmapButton.TTA_MEASURE);
            m_bitmapCtrlMax.Click += new System.EventHandler(this.maxMeasure_Click);
            m_maxDistanceCtrl.AddBitmapButton(m_bitmapCtrlMax);

            m_textBoxTimeout = UIFactory.CreateEditableTextControl(true);
            m_textBoxTimeout.ValueWidthType = UIControlWidthType.halfOFMax;
            m_textBoxTimeout.LabelText = SCS900Strings.Lbl_Timeout_Seconds;
            // ScanTimeOut is read through a cast to Param to get its display Value.
            m_textBoxTimeout.ValueText = ((Param)WorkflowArgs.TsScanArgs.ScanTimeOut).Value;
            panel.AddControl(m_textBoxTimeout);
            return true;
        }

        protected void minMeasure_Click(object sender, EventArgs e)
        {
            // Sets instrument range limits of 2 and 5000. When the instrument accepts them, the
            // stored min and max scan distances are overwritten with these values before
            // measuring.
            ResetRangeLimit(2d, 5000d);

            // The current EDM mode is kept so it can be put back after the shot, whether or not
            // the observation succeeded.
            InstrumentsInterface.EdmModes initialEDMMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.EDM_REFLECTORLESS);
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GET_TS_OBSERVATION);
            // Two flags are placed in the child workflow's args under decoder-produced keys before
            // it runs.
            workflow.Args.SetData(XorStringDecoder.Decode("", 59403), true);
            workflow.Args.SetData(XorStringDecoder.Decode("", 57514), false);

            if (this.ExecuteWorkflow(workflow))
            {
                // The shot result is read back from the child workflow's args. Only its slope
                // distance is used, formatted with the basic-operation double formatter.
                TSShotData data = (TSShotData)workflow.Args.GetData(XorStringDecoder.Decode("", 58424));
                m_minDistanceCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STANDARD_BASIC_OPERATION).ToString(data.m_dSlopeDistance);
            }
            // Reached on both the success path and the failed or cancelled path, so the instrument
            // leaves this handler in its earlier EDM mode.
            InstrumentsInterface.TheInstruments.SetShotEdmMode(initialEDMMode);
        }

        protected void maxMeasure_Click(object sender, EventArgs e)
        {
            // Same sequence as minMeasure_Click, but the measured distance goes into the maximum
            // distance field.
            ResetRangeLimit(2d, 5000d);

            InstrumentsInterface.EdmModes initialEDMMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.EDM_REFLECTORLESS);
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GET_TS_OBSERVATION);
            workflow.Args.SetData(XorStringDecoder.Decode("", 59403), true);
            workflow.Args.SetData(XorStringDecoder.Decode("", 57514), false);
            if (this.ExecuteWorkflow(workflow))
            {
                TSShotData data = (TSShotData)workflow.Args.GetData(XorStringDecoder.Decode("", 58424));
                m_maxDistanceCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STANDARD_BASIC_OPERATION).ToString(data.m_dSlopeDistance);
            }
                        InstrumentsInterface.TheInstruments.SetShotEdmMode(initialEDMMode);
        }

        /// <summary>
        /// reset the range limit for the TPS
        /// </summary>
        /// <param name="dMin">minimum </param>
        /// <param name="dMax">maximum</param>
        public void ResetRangeLimit(double dMin, double dMax)
        {
            // NLConstants.MissingValue is passed as the third setting. The stored scan args change
            // only when the instrument reports success, so a refused setting leaves them as they
            // were.
            bool bStatus = InstrumentsInterface.TheInstruments.SetDRSettings(dMin, dMax, NLConstants.MissingValue);
            if (bStatus)
            {
              // Example: a successful ResetRangeLimit(2, 5000) stores ScanMaxDistance = 5000 and
              // ScanMinDistance = 2.
              SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanMaxDistance, dMax);
              SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanMinDistance, dMin);
            }
        }

        /// <summary>
        /// Validates given details
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            double dMinDist;
            double dMaxDist;
            int iTimeout;

            // initialize
            errorMsg = null;
            // Distances are parsed with the STANDARD double formatter, while the measure buttons
            // write their text with STANDARD_BASIC_OPERATION.
            IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STANDARD);

            // min distance
            dMinDist = doubleFormatter.FromString(m_minDistanceCtrl.ValueText.ToString());
            // Each value is written to TsScanArgs as soon as it is parsed, before the next field
            // is read.
            SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanMinDistance, dMinDist);

            // max distance
            dMaxDist = doubleFormatter.FromString(m_maxDistanceCtrl.ValueText.ToString());
            SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanMaxDistance, dMaxDist);

            // timeout
            IIntFormatter intFormatter = Formatters.Instance.GetIntFormatter(IntFormatTypes.GENERAL_NUMBER);
            // The timeout is parsed as an integer with the GENERAL_NUMBER formatter and stored
            // through SetIntParamValue.
            iTimeout = intFormatter.FromString(m_textBoxTimeout.ValueText.ToString());
            SetIntParamValue(WorkflowArgs.TsScanArgs.ScanTimeOut, iTimeout);
            // Returns true in every case with errorMsg null, so the parsed values are kept as they
            // are.
            return true;
        }

        /// <summary>
        /// Nothing to do here, because validation has already stored the settings.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
        #endregion protected methods
    }
}
