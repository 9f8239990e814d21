/*
 * Builds the panel that takes a benchmark elevation and measures to it so the instrument's own
 * elevation can be derived and recorded. OnCreatePanel adds the elevation field and, when the
 * instrument has no control points, an instrument height field. Each field has a button that fills
 * it from another workflow. OnValidateData parses both fields into shared state (the benchmark
 * elevation and the instrument HI), and OnAction then uses that state with the shot data to
 * compute the target elevation and record a backsight. So validation must run before the action.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet;


/// <summary>
/// Benchmark measuring task whose elevation field can be typed in or picked from a map point.
/// </summary>
class BenchmarkElevationTask : TakeMeasurementTask
{
    /// <summary>
    /// Marks a coordinate or elevation as not set; both elevation fields below start with this
    /// value until validation and action assign them.
    /// </summary>
    private const double InvalidCoordinate = NLConstants.MissingValue;

    private Brimeto.SCS900.UI.IGCEditableTextControl m_elevation;
    private Brimeto.SCS900.UI.IGCStaticTextControl m_title_text;
    
    /// <summary>
    /// Button next to the elevation field that selects the benchmark point
    /// </summary>
    private Brimeto.SCS900.UI.IGCBitmapButtonControl m_hiBitmapButton;
    /// <summary>
    /// Stays null unless the instrument had no control points when the panel was built, so every
    /// use checks for null first.
    /// </summary>
    private Brimeto.SCS900.UI.IGCEditableTextControl m_instrumentHeight; // Instrument Height
    private Brimeto.SCS900.UI.IGCBitmapButtonControl m_prevHeightBitmapButton;
    /// <summary>
    /// Parsed from the elevation field in OnValidateData and read in OnAction.
    /// </summary>
    private double m_benchMarkElevation = InvalidCoordinate;
    private double m_fTargetElevation = InvalidCoordinate;

    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get
        {
            return Brimeto.SCS900.Resources.SCS900Strings.Workflow_InstrumentElevation;
        }
    }

    public BenchmarkElevationTask(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs e)
        : base(e)
    {
        // Base-class flag that puts the shared measurement task into benchmark mode.
        m_bIsMeasureBenchmark = true;
    }

    protected override bool OnCreatePanel(Brimeto.SCS900.UI.IGCExpandablePanel panel, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
    {
        this.m_title_text = UIFactory.CreateStaticTextControl();
        this.m_title_text.IsMultiLine = true;
        this.m_title_text.StaticText = Brimeto.SCS900.Resources.SCS900Strings.Text_EnterBenchmarkElevation;
        // The control point count decides whether the instrument height field is needed; with zero
        // points the user must enter HI here.
        int count = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetControlPoints().Count;

        this.m_elevation = UIFactory.CreateEditableTextControl(true); 
        this.m_elevation.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_Elevation;
        this.m_hiBitmapButton = UIFactory.CreateBitmapButtonControl(Brimeto.SCS900.UI.UIBitmapButton.HInst, false);
        this.m_hiBitmapButton.Click += new System.EventHandler(OnSelectBenchmarkPoint);
        this.m_elevation.AddBitmapButton(this.m_hiBitmapButton);
        this.m_elevation.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.PARTIALWIDTH;

        panel.AddControl(this.m_title_text);
        panel.AddControl(this.m_elevation);

        if (count == 0)
        {
            this.m_instrumentHeight = UIFactory.CreateEditableTextControl(true);
            // Prefills with the last height entered in the no-control-point setup, shown with its
            // unit.
            this.m_instrumentHeight.ValueText = Brimeto.SCS900.Framework.WorkflowArgs.TsNoCtrlPtSetupArgs.LastInstrumentHeight.ValueWithUnit;
            this.m_prevHeightBitmapButton = UIFactory.CreateBitmapButtonControl(Brimeto.SCS900.UI.UIBitmapButton.Prev_Height, false);
            this.m_prevHeightBitmapButton.Click += new System.EventHandler(OnPrevheightButtonClick);
            this.m_instrumentHeight.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Lbl_InstrumentHeight;
            this.m_instrumentHeight.AddBitmapButton(this.m_prevHeightBitmapButton);
            this.m_instrumentHeight.ValueWidthType = Brimeto.SCS900.UI.UIControlWidthType.PARTIALWIDTH;
            panel.AddControl(this.m_instrumentHeight);
        }

        // The base panel setup runs after this task's controls are added; its result is ignored
        // and the method always returns true.
        base.OnCreatePanel(panel, UIFactory);

        return true;
    }

    protected void OnSelectBenchmarkPoint(object sender, System.EventArgs e)
    {
        // Opens a point picker that shows points without names and does not allow measuring new
        // ones.
        Brimeto.SCS900.Framework.Workflow.IWorkflow workflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(
            Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE.SELECT_OBJECTS);
        workflow.Args.SetData(SCS900Constants.MAP_POINTS_DISPLAY_MODE, (uint)Brimeto.SCS900.Framework.Workflow.SELECT_OBJECTS_DISPLAY_MODE.POINTS_WITHOUT_NAMES);
        // Clears the destination slot so the picker's result is the only point read back below.
        workflow.Args.SetData(SCS900Constants.SETUP_UI_DEST_POINT, null);
        Brimeto.SCS900.Framework.WorkflowArgs.SelectObjectsWorkflowArgs selectObjectsArgs = (SelectObjectsWorkflowArgs)workflow.Args;
        selectObjectsArgs.AllowPointMeasuring = false;
        // If the picker is cancelled or fails, the elevation field keeps its current text.
        if (!base.ExecuteWorkflow(workflow)) 
        {
            return;
        }

        Brimeto.SCS900.Framework.Data.IGCPoint point = (Brimeto.SCS900.Framework.Data.IGCPoint)workflow.Args.GetData(SCS900Constants.SETUP_UI_DEST_POINT);
        Brimeto.SCS900.Framework.Converter.IDoubleFormatter elevationFormatter = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.Elevation);
        // Only the picked point's z is used, formatted as an elevation. For example, a point at z
        // 152.3 fills the field with that elevation.
        this.m_elevation.ValueText = elevationFormatter.ToString(point.Location.z);

        base.RefreshPanelDisplay();
    }

    protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
    {
        // An empty elevation is rejected before anything is parsed or pushed to the instrument.
        if (this.m_elevation.ValueText.IsEmpty())
        {
            errorMsg = Brimeto.SCS900.Resources.SCS900Strings.Err_ValueCannotBeEmpty;
            return false;
        }
        
        // we need to set all these data required to take the reading because they might
        // have cahnged periodically.

        if (null != this.m_instrumentHeight)
        {
            Brimeto.SCS900.Framework.Converter.IDoubleFormatter heightFormatter = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.CoordinateDistance);
            Brimeto.SCS900.Framework.Workflow.DoubleParam param = Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.MeasureBenchmarkHI;
            // Parses the height text with the distance formatter, stores it in the benchmark HI
            // parameter, and then copies it to the instrument's HI. OnAction reads that HI again.
            param.DoubleValue = heightFormatter.FromString(this.m_instrumentHeight.ValueText.ToString());
            this.SetDoubleParamValue(Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.MeasureBenchmarkHI, param.DoubleValue);
            Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.HI = Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.MeasureBenchmarkHI.DoubleValue;
        }

        Brimeto.SCS900.Framework.Converter.IDoubleFormatter elevationFormatter = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.Elevation);
        // Saved for OnAction; this parse must run on every validation because the field may have
        // changed since the last run.
        m_benchMarkElevation = elevationFormatter.FromString(this.m_elevation.ValueText.ToString());

        // Base validation runs only after HI and the benchmark elevation are set, so any base
        // check sees current values.
        if (false == base.OnValidateData(out errorMsg))
        {
            return false;
        }

        return true;
    }

    private void OnPrevheightButtonClick(object sender, System.EventArgs e)
    {
        Brimeto.SCS900.Framework.Workflow.IWorkflow workflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE.PREVIOUS_HEIGHT);

        if (base.ExecuteWorkflow(workflow))
        {
            if (null != this.m_instrumentHeight)
            {
                this.m_instrumentHeight.ValueText = Brimeto.SCS900.Framework.WorkflowArgs.TsSetupArgs.LastHI.ValueWithUnit;
            }
        }
    }

    protected override bool OnAction()
    {
        // Nothing below runs unless the base action succeeds.
        bool bRtn = base.OnAction();

        if (false == bRtn)
        {
            return false;
        }

        Brimeto.SCS900.Framework.Position.TSShotData shotData = (Brimeto.SCS900.Framework.Position.TSShotData)Args.GetData(SCS900Constants.SETUP_UI_SHOT_DATA);

        // Defaults to an empty list when no repeated shots are stored, so the backsight call never
        // gets null.
        List<TsRepShotData> reps = new List<TsRepShotData>();
        if (null != Args.GetData(SCS900Constants.SETUP_UI_REPS_SHOT_DATA))
        {
            reps = (List<TsRepShotData>)Args.GetData(SCS900Constants.SETUP_UI_REPS_SHOT_DATA);
        }

        // Horizontal position is irrelevant here; only the z of the computed point is used.
        NLLocation baseLoc = new NLLocation(0,0, this.m_benchMarkElevation);
     
        NLLocation targetLoc = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.CalculateNextPtFromShot(baseLoc, shotData, Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.HR, Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.HI);
        // Reflects the computed z about the benchmark, which is 2 × benchmark − z. For example,
        // benchmark 100.0 and computed z 101.5 give 98.5.
        double dTargetElevation = this.m_benchMarkElevation - (targetLoc.z - this.m_benchMarkElevation);
        m_fTargetElevation = dTargetElevation;
        // Stores the derived elevation in the workflow args for later steps.
        Args.SetData(XorStringDecoder.Decode("", 58418), m_fTargetElevation);

        ShotPrismInfo shotPrismInfo = new ShotPrismInfo();
        shotPrismInfo.ePrismType = (PrismTypes)Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.ChangeTargetType.IntValue;
        // For the MINI prism type the info keeps its default values; the other types get the
        // instrument's constant, the HR as target height and a zero offset.
        if (shotPrismInfo.ePrismType != PrismTypes.MINI)
        {
            shotPrismInfo.dPrismConstant = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.GetPrismConstant(shotPrismInfo.ePrismType);

            shotPrismInfo.dTargetHeight = Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.HR;

            shotPrismInfo.dPrismOffset = 0;

            if (shotPrismInfo.ePrismType == PrismTypes.Custom)
            {
                shotPrismInfo.sCustomPrismName = Brimeto.SCS900.Framework.WorkflowArgs.ChangeTargetArgs.CustomTargetName.StringValue;
            }
        }

        // Both locations carry unset north/east; the base carries only the derived elevation.
        baseLoc = new NLLocation(InvalidCoordinate, InvalidCoordinate, m_fTargetElevation);
        targetLoc = new NLLocation(InvalidCoordinate, InvalidCoordinate);

        TsDeviceData inputDeviceData = new TsDeviceData(shotData);
        // Records the shot as a backsight point measurement using the target elevation, shot data,
        // repeated shots, prism info, HR and the instrument's offset.
        Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.AddBacksightStationData(jobPointRecType.BsShot, jobPointSubType.PointMeasurement, "", "", baseLoc, targetLoc, inputDeviceData, Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.HR, reps, shotPrismInfo, Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.TSDROFFSET);

        return true;
    }

}
