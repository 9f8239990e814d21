/*
 * Lets the user enter the instrument height, either directly as a vertical height or, on
 * instruments with tilt, as a slope height that is converted to vertical. The task panel pre-fills
 * the last stored height, checks the entry, stores the vertical value in the shared LastHI
 * parameter and then writes it to the instrument. On accept, the workflow takes the station point
 * passed in the arguments under "JobDB", sets the instrument location and height from it, and
 * replaces the at-station data.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs.Param;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.RTF.UI;
using Brimeto.SCS900.Framework.RTF.Filter;

class EnterInstrumentHeightTask : WorkflowPanelTask
{
    public EnterInstrumentHeightTask(IWorkflowArgs args)
        : base(args)
    {
    }

    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_EnterInstrumentHeight;
        }
    }

    private IGCEditableTextControl m_editable;
    protected IGCComboBoxControl measurementMethodCombo;
    protected IGCBitmapControl heightBitmap;
    /// <summary>
    /// True while the slope-height item is selected. Only OnSelectedItemChanged sets it, and
    /// OnValidateData reads it to choose the minimum limit and the conversion.
    /// </summary>
    private bool m_bGEType;

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
                m_editable = UIFactory.CreateEditableTextControl(true);
                m_editable.LabelText = SCS900Strings.Lbl_InstrumentVerticalHeight;
                // Pre-fills the field with the stored LastHI value and its unit, so the previous
                // height is offered again.
                m_editable.ValueText = Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.LastHI.ValueWithUnit;
                panel.AddControl(m_editable);

                this.measurementMethodCombo = UIFactory.CreateComboBoxControl();
                this.measurementMethodCombo.LabelText = SCS900Strings.Lbl_MeasurementMethod;
                // add entries to combobox
                this.measurementMethodCombo.AddItem(SCS900Strings.Item_VerticalHeight);
                // The slope-height choice is offered only when the instrument reports tilt
                // capability; otherwise the mode stays vertical and m_bGEType stays false.
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.HasTilt))
                {
                    this.measurementMethodCombo.AddItem(SCS900Strings.Item_SlopeHeight);
                }
                this.measurementMethodCombo.SelectedItem = SCS900Strings.Item_VerticalHeight;
                panel.AddControl(this.measurementMethodCombo);
                // The handler is attached after the initial selection, so that selection is not
                // routed through OnSelectedItemChanged by this subscription; the vertical defaults
                // set above take its place.
                this.measurementMethodCombo.OnSelectedItemChanged += new EventHandler(this.OnSelectedItemChanged);

                this.heightBitmap = UIFactory.CreateBitmapControl();
                // The combo was just set to the vertical item, so the panel opens with the
                // vertical-height picture that matches the label.
                if (this.measurementMethodCombo.SelectedItem == SCS900Strings.Item_VerticalHeight)
                {
                    this.heightBitmap.SetBitmap(SCS900Bitmaps.TsHeight, true, XorStringDecoder.Decode("", 59886));
                }
                panel.AddControl(this.heightBitmap);

                this.RefreshPanelDisplay();
                return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        // An empty field fails with the not-a-valid-value message before any parsing.
        if (this.m_editable.ValueText.IsEmpty())
        {
            errorMsg = SCS900Strings.Err_NotAValidValue;
            return false;
        }
        double value = 0.0f;

        IDoubleFormatter formatterToUse = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);

        // in slope height case apply higher limits for minimum
        if (this.m_bGEType)
        {
            // For slope entry the distance formatter gets a minimum-value validator, so parsing
            // applies the helper's minimum slope height as a lower limit.
            double minSlopeHeight = NLHelper.GetMinSlopeHeight();
            formatterToUse = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance, new MinValidator<double>(minSlopeHeight));
        }
        value = formatterToUse.FromString(this.m_editable.ValueText.ToString());
        if (this.m_bGEType)
        {
            // Slope input is converted here, so LastHI holds a vertical height in both modes.
            value = NLHelper.ConvertSlopeToVerticalHeight(value);
        }
        // OnAction and the workflow's accept step both read the height from this shared parameter.
        this.SetDoubleParamValue(Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.LastHI, value);
        return true;
    }

    //finally set NM HI to entered value
    protected override bool OnAction()
    {
        // Reads the height that OnValidateData stored, so this step relies on validation having
        // run first.
        double height = Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.LastHI.DoubleValue;
        InstrumentsInterface.TheInstruments.HI = height;
        return true;
    }

    private void OnSelectedItemChanged(object sender, EventArgs e)
    {
        // Recomputed from the combo on each change; any item other than the vertical one is
        // treated as slope.
        bool bVTSelected = (this.measurementMethodCombo.SelectedItem == SCS900Strings.Item_VerticalHeight);

        if (bVTSelected)
        {
            this.m_bGEType = false;
            this.heightBitmap.SetBitmap(SCS900Bitmaps.TsHeight, true, XorStringDecoder.Decode("", 59886));
            this.m_editable.LabelText = SCS900Strings.Lbl_InstrumentVerticalHeight;
        }
        else
        {
            this.m_bGEType = true;
            this.heightBitmap.SetBitmap(SCS900Bitmaps.TsHeight_Slope, true, XorStringDecoder.Decode("", 59886));
            this.m_editable.LabelText = SCS900Strings.Lbl_InstrumentSlopeHeight;
        }
        // Redraws the panel so the new label and picture show.
        this.RefreshPanelDisplay();
    }
}

namespace Brimeto.SCS900.FeatureSet
{
    public class EnterInstrumentHeightWorkflow : FeaturePanelBasedWorkflow
    {
        public override Brimeto.Notelib.NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_EnterInstrumentHeight;
            }
        }

        public EnterInstrumentHeightWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // One task serves as both initial and final task, so the workflow consists of a single
            // panel.
            EnterInstrumentHeightTask task = new EnterInstrumentHeightTask(base.Args);

            this.AddInitialTask(task);
            this.SetFinalTask(task);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // The base accept runs first; its result is ignored, and this method returns true in
            // every case.
            base.OnWorkflowAccept();
            NLLocation stationLoc = NLLocation.GetInvalidLoc();
            object jobDbData = base.Args.GetData("JobDB");
            // Without a station point under "JobDB", nothing beyond the base accept happens; the
            // cast throws InvalidCastException if the object is not an IGCPoint.
            if (jobDbData != null)
            {
                IGCPoint project = (IGCPoint)jobDbData;
                stationLoc = project.Location;
                base.SetParamValue(Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.LastStationPt, NLSmartString.FromFixedText(project.Name));
                // The location and height reach the setup helper only for a valid location and
                // only when the instrument provides a helper; the height passed is the vertical
                // LastHI value.
                if (stationLoc.IsValid())
                {
                    if (global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetTsSetupHelper() != null)
                    {
                        global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetTsSetupHelper().SetInstrumentLoc(stationLoc);
                        global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetTsSetupHelper().SetInstHeight(Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.LastHI.DoubleValue);
                    }
                }
                // The station record carries shot data stamped with the current UTC time.
                TSShotData data = new TSShotData();
                data.m_shotTimeInUTC = DateTime.UtcNow;
                TsDeviceData stationData = new TsDeviceData(data);
                // Existing station data is cleared before the point is set as a programmatically
                // created station occupation with its name and location.
                global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.ResetStationData();
                global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.SetAtStationData(jobPointRecType.JobStationOcc, jobPointSubType.JobSubTypeStationProgrammatically, project.Name, string.Empty, project.Location, stationData);
                // A scale factor from the projection is generated only for a 3D location.
                if (stationLoc.Is3d())
                {
                    global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GenerateTsScaleFactorFromProjection(stationLoc);
                }
            }
            return true;
        }
    }
}
