/*
 * Lets the user view and edit the target height for a total-station setup, with the behaviour
 * chosen by a measure mode read from the workflow args. OnCreatePanel always adds a bitmap, but
 * adds the editable height and the target-type selector only in static mode. Without them, the
 * panel is a read-only picture with a Close button. OnValidateData parses the entered height,
 * turns a slope height back into a vertical one, and stores it in the TsSetupArgs parameter for
 * the mode. OnAction reads that same parameter back and sends it to the instrument's HR. Clicking
 * the target type runs the change-target workflow, then UpdateDisplay redraws the label and
 * bitmap.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Filter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Topo;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.ProjectManagement;
using Brimeto.SCS900.UI;               
using Brimeto.SCS900.MapDataModel;
using Brimeto.SCS900.MapCore;
using Brimeto.SCS900.Data.NoteFile;

namespace Brimeto.SCS900.FeatureSet
{
    class TargetHeightPanel : WorkflowPanelTask
    {
        /// <summary>
        /// Height editor; it is created on every OnCreatePanel call but is added to the panel only
        /// in static mode.
        /// </summary>
        private IGCEditableTextControl m_editTargetHt;
        /// <summary>
        /// True only once the height editor has been added. Validation and action are skipped while
        /// it is false.
        /// </summary>
        private bool m_editTargetPresent = false;
        protected IGCClickableTextControl TargetTypeControl;
        protected IGCBitmapControl TargetBitmapControl;
        /// <summary>
        /// Measure mode read in OnCreatePanel; it drives the label, the bitmap and which
        /// TsSetupArgs parameter is stored and read.
        /// </summary>
        private MEASUREMODE m_MeasureMode = MEASUREMODE.MM_STATIC;
        /// <summary>
        /// Factory kept from OnCreatePanel so UpdateDisplay can scale bitmaps later.
        /// </summary>
        private Brimeto.SCS900.UI.IGCUIFactory UIFactory;
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_EnterHeight; }
        }

        public TargetHeightPanel(IWorkflowArgs e)
            : base(e)
		{
		
		}

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_editTargetPresent = false;
            this.UIFactory = UIFactory;
            // When the args carry no measure mode, the panel falls back to static, and the reset
            // on the next line discards any mode from an earlier creation.
            object o = Args.GetData(ENTER_MODEL_KEYS.MEASUREMODE);
            this.m_MeasureMode = MEASUREMODE.MM_STATIC;
            if (o != null)
                this.m_MeasureMode = (MEASUREMODE)o;

            m_editTargetHt = UIFactory.CreateEditableTextControl(true);
            // Slope targets show a slope-height label; every other target type shows the plain
            // target-height label.
            m_editTargetHt.LabelText = (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE) 
                    ? SCS900Strings.lbl_SlopeHeight : SCS900Strings.Lbl_TargetHeight;
            m_editTargetHt.ValueWidthType = UIControlWidthType.Relative;

            // Only static mode gets an editable height and the target-type selector.
            if (m_MeasureMode == MEASUREMODE.MM_STATIC)      
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
                {
                    // LastHR holds a vertical height, so for a slope target it is converted to a
                    // slope height and formatted in meters before display.
                    double slopeHeight = NLHelper.ConvertVerticalToSlopeHeight(TsSetupArgs.LastHR.DoubleValue);
                   IDoubleFormatter  formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Meters);
                    m_editTargetHt.ValueText = formatter.ToString(slopeHeight, true, true);
                }
                else
                {
                    m_editTargetHt.ValueText = TsSetupArgs.LastHR.ValueWithUnit;
                }

                panel.AddControl(m_editTargetHt);
                m_editTargetPresent = true;

               

            }

            // The target-type selector appears only together with the height editor, so its click
            // handler is hooked only in static mode.
            if (m_editTargetPresent)
            {
                TargetTypeControl = UIFactory.CreateClickableTextControl();
                TargetTypeControl.LabelText = SCS900Strings.Lbl_TargetType;

                // A custom target shows its stored custom name; any other type shows the name the
                // instrument gives for that prism type.
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.GetChangeTargetType == PrismTypes.PT_CUSTOM)
                    TargetTypeControl.ValueText = ChangeTargetArgs.CustomTargetName.Value;
                else
                    TargetTypeControl.ValueText = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetPrismName(Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.GetChangeTargetType);

                TargetTypeControl.ValueWidthType = UIControlWidthType.Relative;

                panel.AddControl(TargetTypeControl);

                // Hook the target type button click
                //can be opened only in static mode
                TargetTypeControl.ButtonClicked += new EventHandler(PrismTypeButton_Clicked);
            }

            // Add the bitmap

            TargetBitmapControl = UIFactory.CreateBitmapControl();
            NLSmartBitmap bitmap;
            // Bitmap choice: walking mode picks the walking image, in its slope or plain form.
            // Road and inline-offset modes pick the vehicle image. Every other mode, static
            // included, picks the standing image, in its slope or plain form.
            if (m_MeasureMode == MEASUREMODE.MM_WALKING)
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
                {
                    bitmap = SCS900Bitmaps.TsWalkingHeight_Slope_vga;
                }
                else
                {
                    bitmap = SCS900Bitmaps.TsWalkingHeight_vga;
                }
            }
            else if (m_MeasureMode == MEASUREMODE.MM_ROAD || m_MeasureMode == MEASUREMODE.MM_INLINE_OFFSET)
            {
                bitmap = SCS900Bitmaps.TsVehicleHeight_vga;

            }
            else
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
                {
                    bitmap = SCS900Bitmaps.TsStandingHeight_Slope_vga;
                }
                else
                {
                    bitmap = SCS900Bitmaps.TsStandingHeight_vga;
                }
            }

            TargetBitmapControl.SetBitmap(UIFactory.ScaleBitmap(bitmap), true, "TargetHeightBitmap");
            panel.AddControl(TargetBitmapControl);

            // With no height editor there is nothing to confirm, so OK is hidden and Cancel is
            // relabelled Close.
            if (!m_editTargetPresent)
            {
                ShowOkButton(false);
                SetCancelButtonText(SCS900Strings.Btn_Close);
            }

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Nothing was editable, so validation passes without storing anything.
            if (!m_editTargetPresent)
                return true;

            if (m_editTargetHt.ValueText.IsEmpty())
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }

            // For slope targets the meters formatter is given a MinValidator at the minimum slope
            // height. For other targets the plain meters formatter is used.
            double minSlopeHeight = 0.0;
            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Meters);
            if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
            {
                minSlopeHeight = NLHelper.GetMinSlopeHeight();
                formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Meters, new MinValidator<double>(minSlopeHeight));
            }

            
            double value = formatter.FromString(m_editTargetHt.ValueText.ToString());

            // The entered slope height is turned back into a vertical height, the reverse of the
            // conversion in OnCreatePanel, so the stored parameter always holds a vertical value.
            if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
            {
                value = NLHelper.ConvertSlopeToVerticalHeight(value);
            }

            // Each mode writes its own parameter. A mode with no case here leaves every parameter
            // unchanged.
            switch (m_MeasureMode)
            {
                case MEASUREMODE.MM_STATIC:
                    SetDoubleParamValue(TsSetupArgs.LastHR, value);
                    break;
                case MEASUREMODE.MM_WALKING:
                    SetDoubleParamValue(TsSetupArgs.LastWalkingTargetHt, value);
                    break;
                case MEASUREMODE.MM_ROAD:
                case MEASUREMODE.MM_INLINE_OFFSET:
                    SetDoubleParamValue(TsSetupArgs.LastVehicleTargetHt, value);
                    break;
                case MEASUREMODE.MM_STOP_GO:
                    SetDoubleParamValue(TsSetupArgs.LastAveragingModeHt, value);
                    break;
                case MEASUREMODE.MM_REMOTE_RADIAL:
                case MEASUREMODE.MM_XY_REMOTE_RADIAL:
                    SetDoubleParamValue(TsSetupArgs.LastDRTargetHt, value);
                    break;
            }
            
            return true;
        }

        /// <summary>
        /// Repeats OnCreatePanel's label and bitmap rules after the target type may have changed,
        /// so the two must be kept in step. It uses m_editTargetHt, which the click handler that
        /// calls it only reaches in static mode, when the editor exists.
        /// </summary>
        protected void UpdateDisplay()
        {
            NLSmartBitmap bitmap;

            if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
                m_editTargetHt.LabelText = SCS900Strings.lbl_SlopeHeight;
            else
                m_editTargetHt.LabelText = SCS900Strings.Lbl_TargetHeight;

            if (this.m_MeasureMode == MEASUREMODE.MM_WALKING)
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
                    bitmap = SCS900Bitmaps.TsWalkingHeight_Slope_vga;
                else
                    bitmap = SCS900Bitmaps.TsWalkingHeight_vga;
            }
            else if (this.m_MeasureMode == MEASUREMODE.MM_ROAD || this.m_MeasureMode == MEASUREMODE.MM_INLINE_OFFSET)
            {
                bitmap = SCS900Bitmaps.TsVehicleHeight_vga;
            }
            else
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.PT_SLOPE)
                    bitmap = SCS900Bitmaps.TsStandingHeight_Slope_vga;
                else
                    bitmap = SCS900Bitmaps.TsStandingHeight_vga;
            }
            TargetBitmapControl.SetBitmap(UIFactory.ScaleBitmap(bitmap), true, "TargetHeightBitmap");
        }

        protected override bool OnAction()
        {
            // Without the editor no height was entered, so the instrument is left untouched.
            if (!m_editTargetPresent ) //Diplay control not available
                return true;// Workflow succeeded as no data to save
          
            // LastHR is the default for modes the switch does not list. The mapping matches
            // OnValidateData, so the value just stored is the one read back.
            double tgtHt = TsSetupArgs.LastHR.DoubleValue;

            switch (m_MeasureMode)
            {
                case MEASUREMODE.MM_STATIC:
                    tgtHt = TsSetupArgs.LastHR.DoubleValue;
                    break;
                case MEASUREMODE.MM_WALKING:
                    tgtHt = TsSetupArgs.LastWalkingTargetHt.DoubleValue;
                    break;
                case MEASUREMODE.MM_ROAD:
                case MEASUREMODE.MM_INLINE_OFFSET:
                    tgtHt = TsSetupArgs.LastVehicleTargetHt.DoubleValue;
                    break;
                case MEASUREMODE.MM_STOP_GO:
                    tgtHt = TsSetupArgs.LastAveragingModeHt.DoubleValue;
                    break;
                case MEASUREMODE.MM_REMOTE_RADIAL:
                case MEASUREMODE.MM_XY_REMOTE_RADIAL:
                    tgtHt = TsSetupArgs.LastDRTargetHt.DoubleValue;
                    break;
            }

            // The chosen height is pushed to the instrument as its HR.
            InstrumentsInterface.TheInstruments.HR = tgtHt;

           
            return true;
        }


        // EventHandler function to execute when the Target Height Type button is clicked 
        void PrismTypeButton_Clicked(object sender, EventArgs e)
        {
            // Runs the change-target workflow, which may change ChangeTargetArgs. The selector
            // text is then read again from those args once ExecuteWorkflow returns.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.EDIT_CHANGE_TARGET);

            ExecuteWorkflow(workflow);

            if (TargetTypeControl != null)
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.GetChangeTargetType == PrismTypes.PT_CUSTOM)
                    TargetTypeControl.ValueText = ChangeTargetArgs.CustomTargetName.Value;
                else
                    TargetTypeControl.ValueText = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetPrismName(Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.GetChangeTargetType);

            }

            // The label and bitmap are updated first, then the panel is redrawn so the new text
            // and image become visible.
            UpdateDisplay();
	
            RefreshPanelDisplay();

        }
    }
}
