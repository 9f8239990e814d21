/*
 * Lets the user measure two opposite corners of an angular search window on the instrument, then
 * sends that window to the instrument and stores it in the workflow's machine-control args.
 * OnCreatePanel builds the controls, saves the current autolock state and switches autolock off.
 * Each Set button runs one of four measure methods; each method fills a pair of corner angle
 * fields and raises that corner's flag. OnAction uses the flags to pick a diagonal, checks the
 * spans and their order, and restores autolock on success, and OnDestroyPanel restores it as well.
 * ResetSearchWindow clears the flags and shows every Set button again.
 */
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Position;
using Brimeto.Notelib;
using System;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

internal class SearchWindowPanelTask : WorkflowPanelTask
{
    /// <summary>
    /// Extra scale for every bitmap on the panel. OnCreatePanel sets it to 0.8 in portrait and 1
    /// otherwise before scaling the first bitmap, and every later bitmap swap reuses it.
    /// </summary>
    private double fScaleFactor = 0.8;
    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_DefineSearchWindow;
        }
    }
    
    public SearchWindowPanelTask(IWorkflowArgs args)
        : base(args)
    {
    }
    
    
    /// <summary>
    /// Added to the panel only for an MC/OEM instrument, and OnAction reads its selection only in
    /// that case.
    /// </summary>
    protected IGCComboBoxControl ModeComboBox;
    protected IGCStaticTextControl InfoText;
    protected IGCButtonGroupControl UpperLeftSetButtons;
    protected IGCButtonGroupControl LowerRightSetButtons;
    protected IGCButtonGroupControl LowerLeftSetButtons;
    protected IGCButtonGroupControl UpperRightSetButtons;
    protected IGCButtonGroupControl ResetButtons;
    protected IGCBitmapControl SearchWindowBitmap;
    protected IGCButtonGroupControl JoystickButtons;
    
    /// <summary>
    /// Autolock state saved in OnCreatePanel just before autolock is switched off. OnAction, on
    /// success, and OnDestroyPanel turn autolock back on only when this is true.
    /// </summary>
    private bool bHAutoLockEnabled;
    /// <summary>
    /// A measure method sets its corner flag only after its angles are stored, and
    /// ResetSearchWindow clears all four flags. OnAction relies on the flags alone to decide which
    /// diagonal's angle fields it reads.
    /// </summary>
    private bool m_bIsTopLeftPtsked;
    private bool m_bIsBottomRightPtsked;
    private bool m_bIsBottomLeftPtsked;
    private bool m_bIsTopRightPtsked;
    /// <summary>
    /// Raw horizontal and zenith angles per corner, in radians, since they are compared against
    /// Math.PI and DEG2RAD values. A reset does not clear them; only the flags say whether they
    /// count.
    /// </summary>
    private double dTopLeftHz;
    private double dTopLeftVa;
    private double dBottomRightHz;
    private double dBottomRightVa;
    private double dBottomLeftHz;
    private double dBottomLeftVa;
    private double dTopRightHz;
    private double dTopRightVa;
    /// <summary>
    /// Kept from OnCreatePanel so that the measure and reset methods can rescale bitmaps later.
    /// </summary>
    private IGCUIFactory m_IGCUIFactory;
    
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        if (UIFactory.IsPortrait)
        {
            fScaleFactor = 0.8;
        }
        else
        {
            fScaleFactor = 1;
        }
        {
            m_IGCUIFactory = UIFactory;
        }
        {
            ModeComboBox = UIFactory.CreateComboBoxControl();
            ModeComboBox.LabelText = SCS900Strings.Lbl_InstrumentMode;
            ModeComboBox.WidthType = UIControlWidthType.PercentageOfRemainingWidthUnderLastControl;
            ModeComboBox.AddItem(SCS900Strings.Item_MachineControl);
            ModeComboBox.AddItem(SCS900Strings.Item_OEM);
            // Instruments that are not MC/OEM never show the selector, so IsOEM is fixed to false
            // here; OnAction leaves it alone for them.
            if (InstrumentsInterface.TheInstruments.IsInstrumentMC_OEM())
            {
                panel.AddControl(ModeComboBox);
            }
            else
            {
                SetBoolParamValue(WorkflowArgs.MachineControlArgs.IsOEM, false);
            }
        }
        {
            InfoText = UIFactory.CreateStaticTextControl();
            InfoText.StaticText = SCS900Strings.Txt_SearchWindowFormat(SCS900Strings.Btn_Set);
            InfoText.IsMultiLine = true;
            panel.AddControl(InfoText);
        }
        {
            // The controls are added in this sequence: upper-left Set, Joystick, lower-right Set,
            // bitmap, lower-left Set, Reset, upper-right Set. Set groups get AutoWidth 30 and the
            // Joystick and Reset groups get 40. This Set runs MeasureUpperLeft, which fills the
            // TopLeft fields.
            UpperLeftSetButtons = UIFactory.CreateButtonGroupControl();
            UpperLeftSetButtons.AddButton(SCS900Strings.Btn_Set, new EventHandler(OnMeasureUpperLeftClick));
            UpperLeftSetButtons.AutoWidth = 30;
            panel.AddControl(UpperLeftSetButtons);
        }
        {
            JoystickButtons = UIFactory.CreateButtonGroupControl();
            JoystickButtons.AddButton(SCS900Strings.Btn_Joystick, new EventHandler(OnJoystickClick));
            JoystickButtons.AutoWidth = 40;
            panel.AddControl(JoystickButtons);
        }
        {
            LowerRightSetButtons = UIFactory.CreateButtonGroupControl();
            // This Set runs MeasureLowerRight, which fills the TopRight fields.
            LowerRightSetButtons.AddButton(SCS900Strings.Btn_Set, new EventHandler(OnMeasureLowerRightClick));
            LowerRightSetButtons.AutoWidth = 30;
            panel.AddControl(LowerRightSetButtons);
        }
        {
            SearchWindowBitmap = UIFactory.CreateBitmapControl();
            SearchWindowBitmap.SetBitmap(UIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.searchwindow_initial, fScaleFactor), true, "searchwindow_initial");
            panel.AddControl(SearchWindowBitmap);
        }
        {
            LowerLeftSetButtons = UIFactory.CreateButtonGroupControl();
            // This Set runs MeasureUpperRight, which fills the BottomLeft fields.
            LowerLeftSetButtons.AddButton(SCS900Strings.Btn_Set, new EventHandler(OnMeasureUpperRightClick));
            LowerLeftSetButtons.AutoWidth = 30;
            panel.AddControl(LowerLeftSetButtons);
        }
        {
            ResetButtons = UIFactory.CreateButtonGroupControl();
            ResetButtons.AddButton(SCS900Strings.Btn_Reset, new EventHandler(OnResetClick));
            ResetButtons.AutoWidth = 40;
            panel.AddControl(ResetButtons);
        }
        {
            UpperRightSetButtons = UIFactory.CreateButtonGroupControl();
            // This Set runs MeasureLowerLeft, which fills the BottomRight fields.
            UpperRightSetButtons.AddButton(SCS900Strings.Btn_Set, new EventHandler(OnMeasureLowerLeftClick));
            UpperRightSetButtons.AutoWidth = 30;
            panel.AddControl(UpperRightSetButtons);
        }
        {
            // The state is read before autolock is disabled, so it can be put back after the
            // corners are measured.
            bHAutoLockEnabled = InstrumentsInterface.TheInstruments.IsAutolockOn();
            InstrumentsInterface.TheInstruments.SetAutolock(false);
        }
        return true;
    }
    
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        // There are no field checks here; all search-window validation happens in OnAction.
        errorMsg = null;
        return true;
    }
    
    protected override bool OnAction()
    {
        // opposite corners are needed: upper left & lower right and/or lower left & upper right
        if ((m_bIsTopLeftPtsked == false && m_bIsBottomRightPtsked == false && m_bIsBottomLeftPtsked == false && m_bIsTopRightPtsked == false) || m_bIsTopLeftPtsked != m_bIsBottomRightPtsked || m_bIsBottomLeftPtsked != m_bIsTopRightPtsked)
        {
            // Reached when no corner is set, or when a diagonal has only one of its two corners.
            // Example: TopLeft set and BottomRight not gives TopLeft != BottomRight, so this error
            // shows. When both diagonals are complete the check passes, and the
            // TopLeft/BottomRight pair is used.
            ShowErrorMessage(SCS900Strings.Err_NeedBothCorners);
            return false;
        }
        bool bInvalid = false;
        bool fFullStatus = false;
        double fStartHA, fEndHA;
        // The TopLeft/BottomRight pair takes priority whenever it is complete; otherwise the
        // BottomLeft/TopRight pair is used.
        if (m_bIsTopLeftPtsked == true && m_bIsBottomRightPtsked == true)
        {
            fStartHA = dTopLeftHz;
            fEndHA = dBottomRightHz;
        }
        else
        {
            fStartHA = dBottomLeftHz;
            fEndHA = dTopRightHz;
        }
        NLMath.NormalizeAngles(ref fStartHA, ref fEndHA);
        // After NormalizeAngles, a horizontal span under 5° triggers a full-turn question.
        // Example: start 10° and end 12° give 2°, so the user is asked. Yes sets fFullStatus; No
        // marks the window invalid.
        if (NLMath.Abs(fStartHA - fEndHA) < NLMath.DEG2RAD(5))
        {
            if (ShowYesNoMessage(SCS900Strings.Info_SearchWindow_HA360) == MessageBoxResultType.Yes)
            {
                fFullStatus = true;
            }
            else
            {
                bInvalid = true;
            }
        }
        if (bInvalid == false)
        {
            // The zenith span must reach 2° for whichever pair is flagged. With both pairs
            // flagged, either pair being too small fails.
            if ((m_bIsTopLeftPtsked == true && NLMath.Abs(dTopLeftVa - dBottomRightVa) < NLMath.DEG2RAD(2)) || (m_bIsBottomLeftPtsked == true && NLMath.Abs(dBottomLeftVa - dTopRightVa) < NLMath.DEG2RAD(2)))
            {
                ShowErrorMessage(SCS900Strings.Err_SearchWindow_VA_TooSmall);
                bInvalid = true;
            }
        }
        // the upper corner must have the smaller zenith angle
        if (bInvalid == true || (m_bIsTopLeftPtsked == true && dTopLeftVa > dBottomRightVa) || (m_bIsBottomLeftPtsked == true && dBottomLeftVa < dTopRightVa))
        {
            // Also reached after an earlier failed check, so every rejection shows this error and
            // clears all corners. For TopLeft/BottomRight, the top zenith must not exceed the
            // bottom one. For the other pair, the BottomLeft zenith must not be below the TopRight
            // one.
            ShowErrorMessage(SCS900Strings.Err_WrongSearchWindow);
            ResetSearchWindow();
            return false;
        }
        double fLeftHA, fRightHA, fTopVa, fBottomVa;
        // The edges come from the same pair as the checks. The top zenith comes from the upper
        // corner and the bottom zenith from the lower one.
        if (m_bIsTopLeftPtsked == true && m_bIsBottomRightPtsked == true)
        {
            fTopVa = dTopLeftVa;
            fBottomVa = dBottomRightVa;
            fLeftHA = dTopLeftHz;
            fRightHA = dBottomRightHz;
        }
        else
        {
            fTopVa = dTopRightVa;
            fBottomVa = dBottomLeftVa;
            fLeftHA = dBottomLeftHz;
            fRightHA = dTopRightHz;
        }
        // A full-turn window is sent with left and right HA both 0.
        if (fFullStatus == true)
        {
            fLeftHA = 0;
            fRightHA = 0;
        }
        // The instrument is set before any arg is written, so a refusal leaves the args untouched
        // and autolock still off.
        if (InstrumentsInterface.TheInstruments.SetSearchWindow(fLeftHA, fRightHA, fTopVa, fBottomVa) == false)
        {
            ShowErrorMessage(SCS900Strings.Err_FailedToSetSearchWindow);
            return false;
        }
        // IsOEM follows the selector only when the selector was shown.
        if (InstrumentsInterface.TheInstruments.IsInstrumentMC_OEM())
        {
            if ((ModeComboBox.SelectedItem == SCS900Strings.Item_OEM))
            {
                SetBoolParamValue(WorkflowArgs.MachineControlArgs.IsOEM, true);
            }
            else
            {
                SetBoolParamValue(WorkflowArgs.MachineControlArgs.IsOEM, false);
            }
        }
        // These args receive exactly the values sent to the instrument, including the 0/0
        // full-turn case.
        SetDoubleParamValue(WorkflowArgs.MachineControlArgs.LeftHA, fLeftHA);
        SetDoubleParamValue(WorkflowArgs.MachineControlArgs.RightHA, fRightHA);
        SetDoubleParamValue(WorkflowArgs.MachineControlArgs.TopVA, fTopVa);
        SetDoubleParamValue(WorkflowArgs.MachineControlArgs.BottmVA, fBottomVa);
        // restore autolock settings
        if ((bHAutoLockEnabled == true))
        {
            InstrumentsInterface.TheInstruments.SetAutolock(true);
        }
        return true;
    }
    
    protected override void OnDestroyPanel()
    {
        // restore autolock settings
        if ((bHAutoLockEnabled == true))
        {
            // This also covers leaving the panel without a successful OnAction. It applies only
            // when autolock was on at panel creation.
            InstrumentsInterface.TheInstruments.SetAutolock(true);
        }
        base.OnDestroyPanel();
    }
    
    /// <summary>
    /// Fills the TopLeft corner. A manual connection runs a measure workflow and reads the raw
    /// angles from its shot; otherwise the angles come straight from the instrument. If any step
    /// returns false, the method returns with the flag, bitmap and buttons unchanged.
    /// </summary>
    protected void MeasureUpperLeft()
    {
        if (InstrumentsInterface.TheInstruments.IsManualConnection())
        {
            // The measure workflow is configured through these two args before it runs.
            IWorkflow measureWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TSS_MEASURE);
            measureWf.Args.SetData(WorkflowArgs.CommonArgs.USE_DREAM_SHOT_WITHOUT_ENACTING_1, false);
            measureWf.Args.SetData(WorkflowArgs.StationArgs.DREAMSHOT_WITHOUT_ENACTING_DO_NOT_STORE_RESULTS, true);
            if (ExecuteWorkflow(measureWf) == false)
            {
                return ;
            }
            // The shot is read from the workflow args under this key and cast to TSShotData. Its
            // raw right angle and raw zenith become the TopLeft angles.
            TSShotData dshot = (TSShotData)measureWf.Args.GetData(WorkflowArgs.CommonArgs.USER_CANCELLED);
            dTopLeftHz = dshot.m_dRawAngleRight;
            dTopLeftVa = dshot.m_dRawZenithAngle;
        }
        else
        {
            if (InstrumentsInterface.TheInstruments.MeasureAngles(out dTopLeftHz, out dTopLeftVa, true) == false)
            {
                return ;
            }
            // A zenith above π (180°) means the reverse face. Flip turns the instrument and a
            // second reading replaces both angles. If that reading fails, the fields may hold the
            // first reading, but the flag stays unset.
            if ((dTopLeftVa > Math.PI))
            {
                // change to direct position
                InstrumentsInterface.TheInstruments.Flip();
                if (InstrumentsInterface.TheInstruments.MeasureAngles(out dTopLeftHz, out dTopLeftVa, true) == false)
                {
                    return ;
                }
            }
        }
        m_bIsTopLeftPtsked = true;
        // Shows the combined diagonal picture when the opposite corner is already flagged, and
        // otherwise the single-corner picture.
        if ((m_bIsBottomRightPtsked))
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.upperleftlowerright, fScaleFactor), true, "upperleftlowerright");
        }
        else
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.upperleft, fScaleFactor), true, "upperleft");
        }
        RefreshPanelDisplay();
        // Hides the groups wired to MeasureLowerRight and MeasureUpperRight (the other diagonal),
        // so BottomRight, through the upper-right group, is the only corner left to add.
        LowerRightSetButtons.Visible = false;
        LowerRightSetButtons.VisibleInLayoutButHide = true;
        LowerLeftSetButtons.Visible = false;
        LowerLeftSetButtons.VisibleInLayoutButHide = true;
    }
    
    /// <summary>
    /// Same steps as MeasureUpperLeft, but fills the TopRight fields and flag. It is run by the
    /// lower-right group.
    /// </summary>
    protected void MeasureLowerRight()
    {
        if (InstrumentsInterface.TheInstruments.IsManualConnection())
        {
            IWorkflow measureWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TSS_MEASURE);
            measureWf.Args.SetData(WorkflowArgs.CommonArgs.USE_DREAM_SHOT_WITHOUT_ENACTING_1, false);
            measureWf.Args.SetData(WorkflowArgs.StationArgs.DREAMSHOT_WITHOUT_ENACTING_DO_NOT_STORE_RESULTS, true);
            if (ExecuteWorkflow(measureWf) == false)
            {
                return ;
            }
            TSShotData dshot = (TSShotData)measureWf.Args.GetData(WorkflowArgs.CommonArgs.USER_CANCELLED);
            dTopRightHz = dshot.m_dRawAngleRight;
            dTopRightVa = dshot.m_dRawZenithAngle;
        }
        else
        {
            if (InstrumentsInterface.TheInstruments.MeasureAngles(out dTopRightHz, out dTopRightVa, true) == false)
            {
                return ;
            }
            if ((dTopRightVa > Math.PI))
            {
                // change to direct position
                InstrumentsInterface.TheInstruments.Flip();
                if (InstrumentsInterface.TheInstruments.MeasureAngles(out dTopRightHz, out dTopRightVa, true) == false)
                {
                    return ;
                }
            }
        }
        m_bIsTopRightPtsked = true;
        if ((m_bIsBottomLeftPtsked))
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.lowerleftupperright, fScaleFactor), true, "lowerleftupperright");
        }
        else
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.upperright, fScaleFactor), true, "upperright");
        }
        RefreshPanelDisplay();
        // Hides the groups wired to MeasureUpperLeft and MeasureLowerLeft, leaving BottomLeft,
        // through the lower-left group, as the corner to add.
        UpperLeftSetButtons.Visible = false;
        UpperLeftSetButtons.VisibleInLayoutButHide = true;
        UpperRightSetButtons.Visible = false;
        UpperRightSetButtons.VisibleInLayoutButHide = true;
    }
    
    /// <summary>
    /// Same steps as MeasureUpperLeft, but fills the BottomLeft fields and flag. It is run by the
    /// lower-left group.
    /// </summary>
    protected void MeasureUpperRight()
    {
        if (InstrumentsInterface.TheInstruments.IsManualConnection())
        {
            IWorkflow measureWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TSS_MEASURE);
            measureWf.Args.SetData(WorkflowArgs.CommonArgs.USE_DREAM_SHOT_WITHOUT_ENACTING_1, false);
            measureWf.Args.SetData(WorkflowArgs.StationArgs.DREAMSHOT_WITHOUT_ENACTING_DO_NOT_STORE_RESULTS, true);
            if (ExecuteWorkflow(measureWf) == false)
            {
                return ;
            }
            TSShotData dshot = (TSShotData)measureWf.Args.GetData(WorkflowArgs.CommonArgs.USER_CANCELLED);
            dBottomLeftHz = dshot.m_dRawAngleRight;
            dBottomLeftVa = dshot.m_dRawZenithAngle;
        }
        else
        {
            if (InstrumentsInterface.TheInstruments.MeasureAngles(out dBottomLeftHz, out dBottomLeftVa, true) == false)
            {
                return ;
            }
            if ((dBottomLeftVa > Math.PI))
            {
                // change to direct position
                InstrumentsInterface.TheInstruments.Flip();
                if (InstrumentsInterface.TheInstruments.MeasureAngles(out dBottomLeftHz, out dBottomLeftVa, true) == false)
                {
                    return ;
                }
            }
        }
        m_bIsBottomLeftPtsked = true;
        // Both corners of the BottomLeft/TopRight diagonal share one picture, whichever was
        // measured first.
        if ((m_bIsTopRightPtsked))
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.lowerleftupperright, fScaleFactor), true, "lowerleftupperright");
        }
        else
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.lowerleft, fScaleFactor), true, "lowerleft");
        }
        RefreshPanelDisplay();
        // Hides the same groups as after a TopRight measurement, leaving TopRight, through the
        // lower-right group, to complete the pair.
        UpperLeftSetButtons.VisibleInLayoutButHide = true;
        UpperLeftSetButtons.Visible = false;
        UpperRightSetButtons.Visible = false;
        UpperRightSetButtons.VisibleInLayoutButHide = true;
    }
    
    /// <summary>
    /// Same steps as MeasureUpperLeft, but fills the BottomRight fields and flag. It is run by the
    /// upper-right group.
    /// </summary>
    protected void MeasureLowerLeft()
    {
        if (InstrumentsInterface.TheInstruments.IsManualConnection())
        {
            IWorkflow measureWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TSS_MEASURE);
            measureWf.Args.SetData(WorkflowArgs.CommonArgs.USE_DREAM_SHOT_WITHOUT_ENACTING_1, false);
            measureWf.Args.SetData(WorkflowArgs.StationArgs.DREAMSHOT_WITHOUT_ENACTING_DO_NOT_STORE_RESULTS, true);
            if (ExecuteWorkflow(measureWf) == false)
            {
                return ;
            }
            TSShotData dshot = (TSShotData)measureWf.Args.GetData(WorkflowArgs.CommonArgs.USER_CANCELLED);
            dBottomRightHz = dshot.m_dRawAngleRight;
            dBottomRightVa = dshot.m_dRawZenithAngle;
        }
        else
        {
            if (InstrumentsInterface.TheInstruments.MeasureAngles(out dBottomRightHz, out dBottomRightVa, true) == false)
            {
                return ;
            }
            if ((dBottomRightVa > Math.PI))
            {
                // change to direct position
                InstrumentsInterface.TheInstruments.Flip();
                if (InstrumentsInterface.TheInstruments.MeasureAngles(out dBottomRightHz, out dBottomRightVa, true) == false)
                {
                    return ;
                }
            }
        }
        m_bIsBottomRightPtsked = true;
        if ((m_bIsTopLeftPtsked))
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.upperleftlowerright, fScaleFactor), true, "upperleftlowerright");
        }
        else
        {
            SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.lowerright, fScaleFactor), true, "lowerright");
        }
        RefreshPanelDisplay();
        // Hides the groups for the other diagonal, leaving TopLeft, through the upper-left group,
        // to complete the pair.
        LowerRightSetButtons.Visible = false;
        LowerRightSetButtons.VisibleInLayoutButHide = true;
        LowerLeftSetButtons.Visible = false;
        LowerLeftSetButtons.VisibleInLayoutButHide = true;
    }
    
    /// <summary>
    /// Clears all four flags without touching the stored angles, restores the initial picture and
    /// shows every Set group again. OnAction also calls it after rejecting a window.
    /// </summary>
    protected void ResetSearchWindow()
    {
        m_bIsTopLeftPtsked = false;
        m_bIsBottomRightPtsked = false;
        m_bIsBottomLeftPtsked = false;
        m_bIsTopRightPtsked = false;
        SearchWindowBitmap.SetBitmap(m_IGCUIFactory.ScaleBitmapWithExtraScaleFactor(SCS900Bitmaps.searchwindow_initial, fScaleFactor), true, "searchwindow_initial");
        RefreshPanelDisplay();
        LowerRightSetButtons.Visible = true;
        LowerRightSetButtons.VisibleInLayoutButHide = false;
        UpperLeftSetButtons.Visible = true;
        UpperLeftSetButtons.VisibleInLayoutButHide = false;
        LowerLeftSetButtons.Visible = true;
        LowerLeftSetButtons.VisibleInLayoutButHide = false;
        UpperRightSetButtons.Visible = true;
        UpperRightSetButtons.VisibleInLayoutButHide = false;
    }
    
    protected void RunJoystickWorkflow()
    {
        // The workflow's result is not read here, and running it changes no corner fields or
        // flags.
        IWorkflow TPEntryWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TSS_JOYSTICK_MEASURE_ANGLE_BEFORE_SEARCH_WINDOW);
        ExecuteWorkflow(TPEntryWf);
    }
    
    public bool IsOemEnabled()
    {
        // Returns false when IsOEM has no valid value. IsOemDisabled also returns false then, so
        // both can be false at the same time.
        return WorkflowArgs.MachineControlArgs.IsOEM.IsValid && WorkflowArgs.MachineControlArgs.IsOEM.BoolValue;
    }
    
    public bool IsOemDisabled()
    {
        return WorkflowArgs.MachineControlArgs.IsOEM.IsValid && (WorkflowArgs.MachineControlArgs.IsOEM.BoolValue == false);
    }
    
    /// <summary>
    /// Each handler only forwards to its method; which group calls which handler is decided in
    /// OnCreatePanel.
    /// </summary>
    private void OnMeasureUpperLeftClick(object sender, System.EventArgs e)
    {
        this.MeasureUpperLeft();
    }
    
    private void OnJoystickClick(object sender, System.EventArgs e)
    {
        this.RunJoystickWorkflow();
    }
    
    private void OnMeasureLowerRightClick(object sender, System.EventArgs e)
    {
        this.MeasureLowerRight();
    }
    
    private void OnMeasureUpperRightClick(object sender, System.EventArgs e)
    {
        this.MeasureUpperRight();
    }
    
    private void OnResetClick(object sender, System.EventArgs e)
    {
        this.ResetSearchWindow();
    }
    
    private void OnMeasureLowerLeftClick(object sender, System.EventArgs e)
    {
        this.MeasureLowerLeft();
    }
}
