/*
 * Builds and validates the input panel for one side slope definition, in point or line mode
 * depending on the runtime type of Args. OnCreatePanel fills the cut and fill slope inputs, their
 * enable checkboxes and a direction control from stored parameters. OnValidateData reads them
 * back, rejects invalid input and writes the parameters for the active mode. In point mode the
 * direction is an azimuth, which can be picked through a nested back-azimuth workflow when an
 * origin point is present. In line mode it is a left or right choice.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet;

// Workflow task : get line side slope or point side slope
class LineSideSlopePanelTask : WorkflowPanelTask
{
    /// <summary>
    /// Checkbox wrapper around CutSlopeInput; its Checked state decides whether the cut slope is
    /// used at all.
    /// </summary>
    protected IGCLabeledValueControl CutSlopeControl;

    protected IGCLabeledValueControl FillSlopeControl;

    protected IGCEnterSlopeControl CutSlopeInput;

    protected IGCEnterSlopeControl FillSlopeInput;

    /// <summary>
    /// Created only in line mode, while BearingControl is created only in point mode, so the other
    /// one stays null; the IsPointSideSlope branches keep every access on the control that exists.
    /// </summary>
    protected IGCComboBoxControl  DirectionCombo;

    protected IGCEnterBearingOrAzimuthControl BearingControl;

    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_LineSideSlope;
        }
    }
    
    public LineSideSlopePanelTask(IWorkflowArgs e)
        : base(e)
    {
        base.SetActionButtonText(SCS900Strings.Btn_OK);
    }

    /// <summary>
    /// Returns success without writing anything; all parameters are stored in OnValidateData.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }

    protected bool IsPointSideSlope()
    {
        return Args is PointSideSlopeArgs;
    }
    
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Point side slope values are read first and are replaced as a set by the line values when
        // Args is not PointSideSlopeArgs.
        bool use_cut_slope = PointSideSlopeArgs.UseCutSlope.BoolValue;
        bool use_fill_slope = PointSideSlopeArgs.UseFillSlope.BoolValue;
        double cut_slope = PointSideSlopeArgs.CutSlope.DoubleValue;
        double fill_slope = PointSideSlopeArgs.FillSlope.DoubleValue;
        if (!IsPointSideSlope())
        {
            use_cut_slope = LineSideSlopeArgs.UseCutSlope.BoolValue;
            use_fill_slope = LineSideSlopeArgs.UseFillSlope.BoolValue;
            cut_slope = LineSideSlopeArgs.CutSlope.DoubleValue;
            fill_slope = LineSideSlopeArgs.FillSlope.DoubleValue;
        }
        CutSlopeInput = UIFactory.CreateEnterSlopeControl(false);
       
        CutSlopeControl = UIFactory.CreateLabeledValueControl(SCS900Strings.Lbl_CutSlope,CutSlopeInput);
        CutSlopeInput.Slope = cut_slope;            
        CutSlopeControl.ValueWidthType = UIControlWidthType.Long;
        CutSlopeControl.DisplayCheckbox = true;
        CutSlopeControl.Checked = use_cut_slope;
        panel.AddControl(CutSlopeControl);
        FillSlopeInput = UIFactory.CreateEnterSlopeControl(false);
                    
        FillSlopeControl = UIFactory.CreateLabeledValueControl(SCS900Strings.Lbl_FillSlope, FillSlopeInput);
        FillSlopeInput.Slope = fill_slope; 
        FillSlopeControl.ValueWidthType = UIControlWidthType.Long;
        FillSlopeControl.DisplayCheckbox = true;
        FillSlopeControl.Checked = use_fill_slope;
        panel.AddControl(FillSlopeControl);
        if (CutSlopeInput != null)
        {
            if (FillSlopeInput != null)
            {
                // The two slope inputs are linked to each other, with one call for each direction.
                CutSlopeInput.LinkSlopeMethod(FillSlopeInput);
                FillSlopeInput.LinkSlopeMethod(CutSlopeInput);
            }
        }

        if (!IsPointSideSlope())
        {
            DirectionCombo = UIFactory.CreateComboBoxControl();           
            DirectionCombo.LabelText =SCS900Strings.Lbl_DirectionLeftRight;
            DirectionCombo.AddItem(SCS900Strings.Value_LeftDirection);
            DirectionCombo.AddItem(SCS900Strings.Value_RightDirection);
            // Index 0 is left and 1 is right; OnValidateData maps back with SelectedIndex == 0, so
            // the item order here must stay in step with it.
            DirectionCombo.SelectedIndex = (LineSideSlopeArgs.IsLeft.BoolValue == true ? 0 : 1);
            panel.AddControl(DirectionCombo);            
        }   
        else
        {
            BearingControl = UIFactory.CreateEnterBearingOrAzimuthControl();
            BearingControl.LabelText = SCS900Strings.Lbl_DirectionLeftRight;
            BearingControl.SetValue(PointSideSlopeArgs.Azimuth.DoubleValue);
            BearingControl.ValueWidthType = UIControlWidthType.Long;
            // The pick button is offered only when an origin point exists, because
            // OnPickAzimuthPoints casts that data to a point and reads its location.
            if (Args.GetData(PointSideSlopeArgs.ORIGIN_POINT) != null)
            {
                BearingControl.EnablePickOrMeasurePointButton(OnPickAzimuthPoints);
            }
            panel.AddControl(BearingControl);
        }
        return true;
    }

    protected void OnPickAzimuthPoints()
    {
        IGCPoint from_point;
        IGCPoint to_point;                            
        IWorkflow task =WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.BACK_AZIMUTH);
        // The nested workflow gets two inputs, uint.MaxValue under one key and null under another;
        // after it succeeds, the picked point is read back from the second key.
        task.Args.SetData(XorStringDecoder.Decode("", 58526), uint.MaxValue);
        task.Args.SetData(XorStringDecoder.Decode("", 57424), (object)null);
        if (base.ExecuteWorkflow(task))
        {
            to_point = (IGCPoint)task.Args.GetData(XorStringDecoder.Decode("", 57424));
            from_point = (IGCPoint)GetData(PointSideSlopeArgs.ORIGIN_POINT);
            // The azimuth runs from the origin point to the picked point and goes through Mod2PI,
            // as it does in OnValidateData. If the nested workflow does not succeed, the control
            // keeps its current value.
            BearingControl.SetValue(NLMath.Mod2PI(from_point.Location.Azimuth(to_point.Location)));
        }            
    }
    
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        // Stored values act as fallbacks, so an unchecked slope keeps its previous stored value
        // rather than taking whatever the input shows.
        double cut_slope = PointSideSlopeArgs.CutSlope.DoubleValue;
        double fill_slope = PointSideSlopeArgs.FillSlope.DoubleValue;
        if (!IsPointSideSlope())
        {
            cut_slope = LineSideSlopeArgs.CutSlope.DoubleValue;
            fill_slope = LineSideSlopeArgs.FillSlope.DoubleValue;
        }
        bool use_cut_slope = CutSlopeControl.Checked;
        bool use_fill_slope = FillSlopeControl.Checked;
        // At least one of cut or fill must be checked; if both are unchecked, the panel is
        // rejected.
        if (!(use_cut_slope || use_fill_slope))
        {
            errorMsg = SCS900Strings.Err_SelectCutFillOrBothValues;
            return false;
        }
        if (use_cut_slope)
        {                
            // Only checked slopes are recalculated and checked, so an invalid entry in an
            // unchecked input is ignored.
            if (!CutSlopeInput.RecalculateSlope())
            {                        
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            cut_slope = CutSlopeInput.Slope;
        }
        if (use_fill_slope)
        {                
            if (!FillSlopeInput.RecalculateSlope())
            {                        
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            fill_slope = FillSlopeInput.Slope;
        }     
        // Every failure path returns before any parameter is written, so a rejected panel leaves
        // all stored values unchanged.
        double azimuth;
        //Point side slope needs azimuth value
        if (IsPointSideSlope())
        {
            if (!BearingControl.Parse(out azimuth))
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            this.SetDoubleParamValue(PointSideSlopeArgs.Azimuth, NLMath.Mod2PI(azimuth));
        }
        else//Left right direction for line side slope
        {
            // IsLeft is true only when the first item, left, is selected.
            this.SetBoolParamValue(LineSideSlopeArgs.IsLeft, DirectionCombo.SelectedIndex == 0);
        }
        if (IsPointSideSlope())              
        {
            this.SetDoubleParamValue(PointSideSlopeArgs.CutSlope, cut_slope);
            this.SetDoubleParamValue(PointSideSlopeArgs.FillSlope, fill_slope);
            this.SetBoolParamValue(PointSideSlopeArgs.UseCutSlope, use_cut_slope);
            this.SetBoolParamValue(PointSideSlopeArgs.UseFillSlope, use_fill_slope);
        }
        else
        {
            this.SetDoubleParamValue(LineSideSlopeArgs.CutSlope, cut_slope);
            this.SetDoubleParamValue(LineSideSlopeArgs.FillSlope, fill_slope);
            this.SetBoolParamValue(LineSideSlopeArgs.UseCutSlope, use_cut_slope);
            this.SetBoolParamValue(LineSideSlopeArgs.UseFillSlope, use_fill_slope);
        }
        return true;
    }
}
