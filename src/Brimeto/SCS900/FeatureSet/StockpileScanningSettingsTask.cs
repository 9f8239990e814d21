/*
 * Collects the settings for a stockpile scan and writes them into the scan workflow arguments: the
 * start point name and code, the horizontal and vertical scan intervals, the minimum and maximum
 * distance, and a timeout. OnCreatePanel builds the controls and fills them from TsScanArgs. Where
 * those values are missing, it falls back to the last saved point or to the setup distance range.
 * The browse and measure buttons run nested workflows and copy their result into one control.
 * OnValidateData checks the name, runs the attribute editor for point feature codes, and parses
 * and stores the values. OnAction reads the stored intervals back and passes them to the stockpile
 * data manager.
 */
using System;
using System.Linq;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.Notelib;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class StockpileScanningSettingsTask : WorkflowPanelTask
    {
        public StockpileScanWorkflow m_Workflow;

        protected IGCEditableTextControl m_NameControl;
        protected IGCEditableTextControl m_CodeControl;
        protected IGCBitmapButtonControl m_changePointCodeButton;
        protected IGCEditableTextControl m_minDistanceCtrl;
        protected IGCEditableTextControl m_maxDistanceCtrl;

        /// <summary>
        /// Buttons attached to the minimum and maximum distance fields; each one takes a live
        /// instrument measurement and copies its slope distance into its field.
        /// </summary>
        protected IGCBitmapButtonControl m_bitmapCtrlMax;
        protected IGCBitmapButtonControl m_bitmapCtrlMin;
        protected IGCEditableTextControl m_textBoxControlH;
        protected IGCEditableTextControl m_textBoxControlV;
        protected IGCEditableTextControl m_textBoxTimeout;

        /// <summary>
        /// Title shown for this task, taken from the localized string resources.
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_Stockpile_Scanning_Settings; }
        }

        /// <summary>
        /// Returns None, so this task asks for no status items to be shown.
        /// </summary>
        public override StatusItemVisible GetStatusItemVisibility()
        {
            return StatusItemVisible.None;
        }

        public StockpileScanningSettingsTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Adds the name, code, interval, distance and timeout controls to the panel, and always
        /// returns true.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_NameControl = UIFactory.CreateEditableTextControl();
            m_NameControl.LabelText = SCS900Strings.Lbl_PointName;
            // Point names typed here are limited to 15 characters.
            m_NameControl.MaxLength = 15;
            m_NameControl.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;

            // If no start name is stored yet, both name and code are seeded from the last saved
            // point, so a new scan picks up from that point.
            if (WorkflowArgs.TsScanArgs.StartPointName.Value.IsEmpty())
            {
                SetParamValue(WorkflowArgs.TsScanArgs.StartPointName, WorkflowArgs.SaveObjectWorkflowArgs.LastPointName.Value);
                SetParamValue(WorkflowArgs.TsScanArgs.StartPointCode, WorkflowArgs.SaveObjectWorkflowArgs.LastPointCode.Value);
            }
            // The name shown is the next available name derived from the stored start name, not
            // the stored name itself.
            m_NameControl.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(WorkflowArgs.TsScanArgs.StartPointName.StringValue));
            panel.AddControl(m_NameControl);

            m_CodeControl = UIFactory.CreateEditableTextControl();
            m_CodeControl.LabelText = SCS900Strings.Lbl_PointCode;
            m_CodeControl.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;
            m_CodeControl.ValueText = WorkflowArgs.TsScanArgs.StartPointCode.Value;
            panel.AddControl(m_CodeControl);

            // The code browse button is added only when the feature library holds at least one
            // code list and either the advanced measurement or measure module is licensed;
            // otherwise the code can only be typed.
            if (SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count() > 0)
            {
                if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement) ||
                    GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure))
                {
                    m_changePointCodeButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.BROWSE);
                    m_changePointCodeButton.Click += new System.EventHandler(OnChangeCode);
                    m_CodeControl.AddRightSideControl(m_changePointCodeButton);
                }
            }

            m_textBoxControlH = UIFactory.CreateEditableTextControl(true);
            m_textBoxControlH.LabelText = SCS900Strings.Lbl_HorizontalInterval;
            m_textBoxControlH.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;
            // Intervals are shown with their unit attached, and validation parses this text back.
            m_textBoxControlH.ValueText = WorkflowArgs.TsScanArgs.ScanHInterval.ValueWithUnit;
            m_textBoxControlH.RefreshDisplay();
            panel.AddControl(m_textBoxControlH);

            m_textBoxControlV = UIFactory.CreateEditableTextControl(true);
            m_textBoxControlV.LabelText = SCS900Strings.Lbl_VerticalInterval;
            m_textBoxControlV.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;
            m_textBoxControlV.ValueText = WorkflowArgs.TsScanArgs.ScanVInterval.ValueWithUnit;
            m_textBoxControlV.RefreshDisplay();
            panel.AddControl(m_textBoxControlV);

            m_minDistanceCtrl = UIFactory.CreateEditableTextControl(true);
            m_minDistanceCtrl.LabelText = SCS900Strings.Lbl_MinDistance;
            m_minDistanceCtrl.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;
            // A missing-value sentinel in the scan args means no minimum has been set, so the last
            // minimum from the setup args is shown instead.
            if(NLConstants.IsMissingValue(WorkflowArgs.TsScanArgs.ScanMinDistance.DoubleValue))
                m_minDistanceCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrMinDist.ValueWithUnit;
            else
                m_minDistanceCtrl.ValueText = WorkflowArgs.TsScanArgs.ScanMinDistance.ValueWithUnit;
            panel.AddControl(m_minDistanceCtrl);

            // Pressing this button runs minMeasure_Click, which fills the minimum distance from a
            // measured shot.
            m_bitmapCtrlMin = UIFactory.CreateBitmapButtonControl(UIBitmapButton.CONTINUOUS_SURVEY_LOG);
            m_bitmapCtrlMin.Click += new System.EventHandler(this.minMeasure_Click);
            m_minDistanceCtrl.AddBitmapButton(m_bitmapCtrlMin);

            m_maxDistanceCtrl = UIFactory.CreateEditableTextControl(true);
            m_maxDistanceCtrl.LabelText = SCS900Strings.Lbl_MaxDistance;
            m_maxDistanceCtrl.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;
            // Same fallback as the minimum: the last setup maximum is shown when the scan maximum
            // is missing.
            if (NLConstants.IsMissingValue(WorkflowArgs.TsScanArgs.ScanMaxDistance.DoubleValue))
                m_maxDistanceCtrl.ValueText = WorkflowArgs.TsSetupArgs.LastDrMaxDist.ValueWithUnit;
            else
                m_maxDistanceCtrl.ValueText = WorkflowArgs.TsScanArgs.ScanMaxDistance.ValueWithUnit;
            panel.AddControl(m_maxDistanceCtrl);

            m_bitmapCtrlMax = UIFactory.CreateBitmapButtonControl(UIBitmapButton.CONTINUOUS_SURVEY_LOG);
            m_bitmapCtrlMax.Click += new System.EventHandler(this.maxMeasure_Click);
            m_maxDistanceCtrl.AddBitmapButton(m_bitmapCtrlMax);

            m_textBoxTimeout = UIFactory.CreateEditableTextControl(true);
            m_textBoxTimeout.LabelText = SCS900Strings.Lbl_Timeout_Seconds;
            m_textBoxTimeout.ValueWidthType = UIControlWidthType.BreakIntoParamColumns;
            // The timeout is shown as a plain value without a unit and is parsed as an unsigned
            // integer on validation.
            m_textBoxTimeout.ValueText = WorkflowArgs.TsScanArgs.ScanTimeOut.Value;

            panel.AddControl(m_textBoxTimeout);
            return true;
        }

        /// <summary>
        /// Runs the code selection workflow, listing all codes filtered by control type; if it
        /// succeeds and returns a selected name, that name replaces the code text.
        /// </summary>
        protected void OnChangeCode(object sender, System.EventArgs e)
        {
            IWorkflow codeSelect = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SELECT_CODE);
            codeSelect.Args.SetData(WorkflowArgs.CodeSelectWorkflowArgs.ShowAllCodes, true);
            codeSelect.Args.SetData(WorkflowArgs.CodeSelectWorkflowArgs.CodeFilteredByControlType, true);
            if (ExecuteWorkflow(codeSelect))
            {
                Object data = codeSelect.Args.GetData(WorkflowArgs.SelectWorkflowArgsBase.SelectedName);
                if (data != null)
                {
                    string code = (string)data;
                    m_CodeControl.ValueText = NLSmartString.FromFixedText(code);
                }
            }
            // Both selection flags are set back to null after the workflow, whether or not a code
            // was chosen.
            codeSelect.Args.SetData(WorkflowArgs.CodeSelectWorkflowArgs.ShowAllCodes, null);
            codeSelect.Args.SetData(WorkflowArgs.CodeSelectWorkflowArgs.CodeFilteredByControlType, null);
        }

        /// <summary>
        /// Temporarily sets the instrument's distance range to fixed values with a missing standard
        /// deviation, switches the shot mode to ShotNavigation, and takes a measure-only shot that
        /// is not stored. The slope distance of a successful shot becomes the minimum distance.
        /// </summary>
        protected void minMeasure_Click(object sender, System.EventArgs e)
        {
            InstrumentsInterface.TheInstruments.SetDRSettings(2, 5000, NLConstants.MissingValue);
            // The current shot mode is saved here and restored at the end, whether or not the
            // measurement succeeded.
            InstrumentsInterface.EdmModes previousEdmMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.ShotNavigation);

            IWorkflow measureWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_MEASURE);
            // StoreMeasurement false together with MeasureOnly true makes the shot only supply a
            // distance, without recording a point.
            measureWorkflow.Args.SetData(WorkflowArgs.TsMeasureArgs.StoreMeasurement, false);
            measureWorkflow.Args.SetData(WorkflowArgs.TsMeasureArgs.MeasureOnly, true);
            bool bRet = ExecuteWorkflow(measureWorkflow);

            // The setup distance range and standard deviation are restored only on instruments
            // capable of accuracy or standard deviation mode; other instruments keep the fixed
            // range set above.
            bool MEASURESet = InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.eshAccuracyMODE);
            if (MEASURESet || InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.eshStdDevMODE))
            {
                InstrumentsInterface.TheInstruments.SetDRSettings(WorkflowArgs.TsSetupArgs.LastDrMinDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrMaxDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrStdDev.DoubleValue);
            }

            if (bRet)
            {
                // The measure workflow returns its shot in the MeasureTask argument, and the slope
                // distance is written as an unsigned distance text.
                TSShotData shot = (TSShotData)measureWorkflow.Args.GetData(WorkflowArgs.TsMeasureArgs.MeasureTask);
                m_minDistanceCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UNSIGNED_DISTANCE_DENSED).ToString(shot.m_dSlopeDistance);
            }
            InstrumentsInterface.TheInstruments.SetShotEdmMode(previousEdmMode);
        }
        /// <summary>
        /// Same sequence as minMeasure_Click, but the measured slope distance is written into the
        /// maximum distance field.
        /// </summary>
        protected void maxMeasure_Click(object sender, System.EventArgs e)
        {
            InstrumentsInterface.TheInstruments.SetDRSettings(2, 5000, NLConstants.MissingValue);
            InstrumentsInterface.EdmModes previousEdmMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.ShotNavigation);

            IWorkflow measureWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_MEASURE);
            measureWorkflow.Args.SetData(WorkflowArgs.TsMeasureArgs.StoreMeasurement, false);
            measureWorkflow.Args.SetData(WorkflowArgs.TsMeasureArgs.MeasureOnly, true);
            bool bRet = ExecuteWorkflow(measureWorkflow);

            var levelSet = InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.eshAccuracyMODE);
            if (levelSet || InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.eshStdDevMODE))
            {
                InstrumentsInterface.TheInstruments.SetDRSettings(WorkflowArgs.TsSetupArgs.LastDrMinDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrMaxDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrStdDev.DoubleValue);
            }

            if (bRet)
            {
                TSShotData shot = (TSShotData)measureWorkflow.Args.GetData(WorkflowArgs.TsMeasureArgs.MeasureTask);
                m_maxDistanceCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UNSIGNED_DISTANCE_DENSED).ToString(shot.m_dSlopeDistance);
            }
            InstrumentsInterface.TheInstruments.SetShotEdmMode(previousEdmMode);
        }

        /// <summary>
        /// Checks the panel input and stores it in the scan args, returning false on the first
        /// failure. A false result with a null errorMsg means the user was already informed or
        /// cancelled.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // If the name is valid but already taken, the field is replaced with the next
            // available name and the message reports it. Validating again then accepts the
            // suggested name.
            if(SCS900ShapeObjectDB.Instance.IsValidPointName(m_NameControl.ValueText.ToString(), true))
            {
                IGCPoint o = SCS900ShapeObjectDB.Instance.GetPointByName(m_NameControl.ValueText.ToString());
                if(o != null)
                {
                    string pointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(m_NameControl.ValueText.ToString());
                    m_NameControl.ValueText = NLSmartString.FromFixedText(pointName);
                    errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(m_NameControl.ValueText);
                    return false;
                }
            }
            else
            {
                // An invalid name is reported here through a message box, so errorMsg stays null.
                ShowErrorMessage(SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point));
                return false;
            }
            // Name and code are stored before the attribute and numeric checks, so they stay
            // stored even if a later check fails.
            SetParamValue(WorkflowArgs.TsScanArgs.StartPointName, m_NameControl.ValueText);
            SetParamValue(WorkflowArgs.TsScanArgs.StartPointCode, m_CodeControl.ValueText);
            // Attributes from an earlier validation are cleared first, so a code without
            // attributes does not keep stale ones.
            this.SetData(WorkflowArgs.SelectCodeWorkflowArgs.NewCodeAttributes, null);

            // If this is a point feature code and it has attributes, show the fxl attribute edit
            if (!m_CodeControl.ValueText.IsEmpty())
            {
                FxlCode fxlCode;
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(m_CodeControl.ValueText.ToString(), out fxlCode))
                {
                    // Only point feature codes found in the feature library get attributes; other
                    // codes leave NewCodeAttributes null.
                    if (fxlCode.IsPointFeatureCode())
                    {
                        WorkflowArgsQuickModifier modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                        modifier.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
                        FxlCodeAttribute fxlAttributes = new FxlCodeAttribute(fxlCode);
                        // The attribute editor opens only when the code has supported attributes.
                        // Cancelling it fails validation without a message, while a code with no
                        // supported attributes still stores its empty attribute object.
                        if (fxlAttributes.GetSupportedAttributeCount() > 0)
                        {
                            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FXL_ATTRIBUTE_EDIT);
                            wf.Args.SetData(FxlAttributeEditWorkflowArgs.FxlAttributes, fxlAttributes);
                            if (!ExecuteWorkflow(wf))
                            {
                                errorMsg = null;
                                return false;
                            }
                        }
                        this.SetData(WorkflowArgs.SelectCodeWorkflowArgs.NewCodeAttributes, fxlAttributes);
                    }
                }
            }

            // All distance and interval fields are parsed with the metric densed distance
            // formatter.
            IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.METRIC_DENSED_DISTANCE);


            // Maximum and minimum are stored exactly as parsed, before the interval checks run, so
            // they persist even if an interval is rejected.
            double maxdistance = doubleFormatter.FromString(m_maxDistanceCtrl.ValueText.ToString());
            double mindistance = doubleFormatter.FromString(m_minDistanceCtrl.ValueText.ToString());
            SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanMaxDistance, maxdistance);
            SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanMinDistance, mindistance);
          
            double hInterval = doubleFormatter.FromString(m_textBoxControlH.ValueText.ToString());
            // A value that IsZeroDistance treats as zero passes even if it is slightly negative;
            // any other negative value is rejected.
            if(!NLMath.IsZeroDistance(hInterval) && (hInterval < 0))
            {
                errorMsg = SCS900Strings.Err_TheValueCanNotBeNegative;
                return false;
            }

            double vInterval = doubleFormatter.FromString(m_textBoxControlV.ValueText.ToString());
            if(!NLMath.IsZeroDistance(vInterval) && (vInterval < 0))
            {
                errorMsg = SCS900Strings.Err_TheValueCanNotBeNegative;
                return false;
            }
            // Both intervals are written only after both have passed the sign check.
            SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanHInterval, hInterval);
            SetDoubleParamValue(WorkflowArgs.TsScanArgs.ScanVInterval, vInterval);
            
            IIntFormatter intFormatter = Formatters.Instance.GetIntFormatter(IntFormatTypes.UNSIGNED_INT);
            // The timeout text is parsed as an unsigned integer and cast to int before being
            // stored.
            int timeout = (int)intFormatter.FromString(m_textBoxTimeout.ValueText.ToString());
            SetIntParamValue(WorkflowArgs.TsScanArgs.ScanTimeOut, timeout);
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// Reads the stored intervals back from the scan args, sets them on the shared stockpile
        /// data manager, then builds its map grid table, which follows the intervals set just
        /// before; always returns true.
        /// </summary>
        protected override bool OnAction()
        {
            StockpileScanDataManager dataManager = StockpileScanDataManager.GetInstance();
            var hinter = WorkflowArgs.TsScanArgs.ScanHInterval.DoubleValue;
            var Vinter = WorkflowArgs.TsScanArgs.ScanVInterval.DoubleValue;
            dataManager.SetDistanceIntervals(hinter, Vinter);
            dataManager.BuildMapGridTable();
            return true;
        }
    }
}
