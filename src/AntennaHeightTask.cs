/*
 * Lets the user enter the rover antenna height for the measure mode given in the workflow args,
 * shows a picture that matches the mode and receiver, and sends the value to the receiver.
 * OnCreatePanel reads the mode and two flags from Args and builds a height field for standing and
 * static modes only. In standing mode on a Rocky receiver it also adds a Yes/No quick-release
 * combo. UpdateImage picks the bitmap and runs again whenever the combo changes. OnValidateData
 * writes the typed height into the ConnectGPSArgs parameter for the mode. OnAction reads the value
 * back from that parameter, not from the text field, and passes it to the receiver.
 */
using System;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Data;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;



class AntennaHeightTask : WorkflowPanelTask
{
    IGCEditableTextControl m_antennaHeightControl;
    /// <summary>
    /// True only when OnCreatePanel added the height field. It controls the keyboard, the OK
    /// button, validation and OnAction.
    /// </summary>
    bool m_bIsAntennaHeight = false;
    protected IGCBitmapControl ImageControl;
    /// <summary>
    /// Standing is used when Args carries no measure mode.
    /// </summary>
    MEASUREMODE m_measureMode;
    IGCComboBoxControl m_quickReleaseCombo;
    /// <summary>
    /// Read from Args. In walking and vehicle modes on a Rocky, it selects the quick-release
    /// pictures.
    /// </summary>
    bool m_forceQuickReleaseToAsk;
    bool m_forceRestasisOnBaseToAsk;
    /// <summary>
    /// Kept so that UpdateImage can scale bitmaps when the combo event calls it after panel
    /// creation.
    /// </summary>
    IGCUIFactory m_uiFactory;

    protected override bool ShouldShowKeyboard
    {
        get
        {
            // Outside WVGA mode the keyboard always shows. In WVGA mode it shows only when there
            // is a height field to type into.
            if (!GetUIFactory().Application.IsWVGAUIMode)
                return true;

            if (!this.m_bIsAntennaHeight)
                return false;

            return true;
        }
    }

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_NoCtrlPointGpsCalib; }
    }

    public AntennaHeightTask(IWorkflowArgs pArgs)
        : base(pArgs)
    {
        m_bIsAntennaHeight = false;
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Reset on every panel build, so the flag reflects only the controls added in this call.
        m_bIsAntennaHeight = false;
        this.m_uiFactory = UIFactory;
        object measureModeFld = Args.GetData(WorkflowParams.WFP_AntennaMeasureMode);
        m_measureMode = MEASUREMODE.MEASUREMODE_STANDING;
        // An absent value keeps standing. A present value must unbox to MEASUREMODE, or the cast
        // throws.
        if (measureModeFld != null)
            m_measureMode = (MEASUREMODE)measureModeFld;
        object forceQuickReleaseFld = Args.GetData(WorkflowParams.WFP_ForceQuickReleaseToAsk);
        // A flag missing from Args keeps the field's current value, which is false for a new task.
        if (forceQuickReleaseFld != null)
            m_forceQuickReleaseToAsk = (bool)forceQuickReleaseFld;
        object RestasisOnBaseFld = Args.GetData(WorkflowParams.WFP_ForceRestasisOnBaseToAsk);
        if (RestasisOnBaseFld != null)
            m_forceRestasisOnBaseToAsk = (bool)RestasisOnBaseFld;
        m_antennaHeightControl = UIFactory.CreateEditableTextControl(true);
        
        // Antenna height value depends on the measure mode
        m_antennaHeightControl.LabelText = SCS900Strings.Lbl_AntennaHeight;
        m_antennaHeightControl.ValueWidthType = UIControlWidthType.UICONTROL_WIDTH_90;

        // Only standing and static modes get a height field. Every other mode shows just the
        // picture.
        if (m_measureMode == MEASUREMODE.MEASUREMODE_STANDING)
        {
            // Ask for quick release only if the receiver is a Rocky
            if (GPSInterface.TheReceivers.IsCurrentReceiverRocky())
            {
                this.m_quickReleaseCombo = UIFactory.CreateComboBoxControl();
                this.m_quickReleaseCombo.LabelText = SCS900Strings.Lbl_UsingQuickRelease;
                this.m_quickReleaseCombo.WidthType = UIControlWidthType.UICONTROL_WIDTH_90;
                this.m_quickReleaseCombo.AutoPopupInTask = true;
                this.m_quickReleaseCombo.OnSelectedItemChanged += new EventHandler(this.OnQuickReleaseChanged);
                panel.AddControl(this.m_quickReleaseCombo);
                // Yes is index 0 and No is index 1. OnValidateData relies on index 0 meaning Yes.
                this.m_quickReleaseCombo.AddItem(SCS900Strings.Btn_Yes);
                this.m_quickReleaseCombo.AddItem(SCS900Strings.Btn_No);
                // Preselects the quick-release choice saved by the last successful validation.
                if (WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease.BoolValue == true)
                    this.m_quickReleaseCombo.SelectedItem = SCS900Strings.Btn_Yes;
                else
                    this.m_quickReleaseCombo.SelectedItem = SCS900Strings.Btn_No;
            }

            // Prefills the field with the last standing height, formatted with its unit.
            m_antennaHeightControl.ValueText = WorkflowArgs.ConnectGPSArgs.LastAntennaHeight.ValueWithUnit;
            panel.AddControl(m_antennaHeightControl);
            m_bIsAntennaHeight = true;
        }
        else if (m_measureMode == MEASUREMODE.MEASUREMODE_STATIC)
        {
            // Static mode prefills from its own saved height, so it does not share a value with
            // standing mode.
            m_antennaHeightControl.ValueText = WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit;
            panel.AddControl(m_antennaHeightControl);
            m_bIsAntennaHeight = true;
        }
        
        ImageControl = UIFactory.CreateBitmapControl();
        // UpdateImage needs ImageControl and, in standing mode, the combo, so it is called after
        // both exist.
        UpdateImage();
        panel.AddControl(ImageControl);

        if (!m_bIsAntennaHeight)
        {
            // With no height field there is nothing to confirm, so OK is hidden and Cancel becomes
            // Close.
            base.ShowOkButton(false);
            base.SetCancelButtonText(SCS900Strings.Btn_Close);
        }

        return true;
    }


    /// <summary>
    /// Picks the picture from the measure mode and receiver type. Walking and the two vehicle modes
    /// use the quick-release variant on a Rocky only when m_forceQuickReleaseToAsk is set. A
    /// Tennisball receiver gets its own picture, and other receivers get the plain one. Every other
    /// mode, standing and static included, follows the combo. For example, a Rocky with Yes
    /// selected shows the quick-release mount, while a Rocky with No selected, or with no combo,
    /// falls through to the standing picture.
    /// </summary>
    protected void UpdateImage()
    {
        MEASUREMODE measuremode = m_measureMode;

        switch (measuremode)
        {
        case MEASUREMODE.MEASUREMODE_WALKING:
            {
                bool bIsupStaticRocky = GPSInterface.TheReceivers.IsCurrentReceiverRocky();
                if (bIsupStaticRocky)
                {
                    bool bForceQuickRelease = this.m_forceQuickReleaseToAsk;
                    if (bForceQuickRelease == true)
                    {
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.walkingheight_QR), true, null);
                        return;
                    }

                    ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.walkingheight), true, null);
                    return;

                }
                else
                {
                    bool bIsPocket = GPSInterface.TheReceivers.IsCurrentReceiverTennisball();
                    if (bIsPocket)
                    {
                        bool bForceRestasis = this.m_forceRestasisOnBaseToAsk;
                        if (bForceRestasis == true)
                        {
                            ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.SPS585_Walking_Antenna), true, null);
                            return;
                        }
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.SPS585_Walking_Antenna), true, null);
                    }
                    else
                    {
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.walkingheight), true, null);
                    }
                }
                break;
            }
        case MEASUREMODE.MEASUREMODE_KINEMATIC:
        case MEASUREMODE.MEASUREMODE_DRIVING:
            {
                bool bIsupStaticRocky = GPSInterface.TheReceivers.IsCurrentReceiverRocky();
                if (bIsupStaticRocky)
                {
                    bool bForceQuickRelease = this.m_forceQuickReleaseToAsk;
                    if (bForceQuickRelease == true)
                    {
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.VehicleHeight_QR), true, null);
                        return;
                    }

                    ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.VehicleHeight), true, null);
                    return;
                }
                else
                {
                    bool bIsPocket = GPSInterface.TheReceivers.IsCurrentReceiverTennisball();
                    if (bIsPocket)
                    {
                        bool bForceRestasis = this.m_forceRestasisOnBaseToAsk;
                        if (bForceRestasis == true)
                        {
                            ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.SPS585_Vehicle_Antenna), true, null);
                            return;
                        }
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.SPS585_Vehicle_Antenna), true, null);
                    }
                    else
                    {
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.VehicleHeight), true, null);
                    }
                }
                break;
            }
        default:
            {
                bool bIsupStaticRocky = GPSInterface.TheReceivers.IsCurrentReceiverRocky();
                if (bIsupStaticRocky)
                {
                    // The combo exists only in standing mode, so static mode on a Rocky reaches
                    // the plain standing picture.
                    if (this.m_quickReleaseCombo != null && this.m_quickReleaseCombo.SelectedItem == SCS900Strings.Btn_Yes)
                    {
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.Quick_release_mount), true, null);
                        return;
                    }
                }
                else
                {
                    bool bIsPocket = GPSInterface.TheReceivers.IsCurrentReceiverTennisball();
                    if (bIsPocket)
                    {
                        ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.SPS585_Standing_Antenna), true, null);
                        return;
                    }
                }
                // Reached by receivers that are neither Rocky nor Tennisball, and by a Rocky
                // without quick release selected.
                ImageControl.SetBitmap(m_uiFactory.ScaleBitmap(SCS900Bitmaps.StandingHeight), true, null);
                break;
            }
        }
    }

    /// <summary>
    /// Saves the quick-release choice, then stores the entered height under the current mode. It
    /// returns false only for an empty field, with errorMsg set. Panels without a height field pass
    /// at once.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        if (!m_bIsAntennaHeight)
            return true;

        // Check that the antenna height is valid
        if (m_antennaHeightControl.ValueText.IsEmpty())
        {
            errorMsg = SCS900Strings.Err_NotAValidValue;
            return false;
        }

        // Check quick release
        if (GPSInterface.TheReceivers.IsCurrentReceiverRocky() && m_quickReleaseCombo != null)
        {
            // A nonempty selection other than index 0, that is No, saves false.
            if (m_quickReleaseCombo.SelectedIndex == 0)
                SetBoolParamValue(WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease, true);
            else
                SetBoolParamValue(WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease, false);
        }

        // Emptiness is the only check above, and turning the text into a length is left to this
        // shared formatter.
        IDoubleFormatter fromLength = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLEFORMATTYPE_LENGTH_WITHOUTUNIT);
        double fAntennaHeight = fromLength.FromString(m_antennaHeightControl.ValueText.ToString());
        MEASUREMODE measureMode = MEASUREMODE.MEASUREMODE_WALKING;
        measureMode = m_measureMode;

        // Each mode keeps its own saved height, so standing and static values do not overwrite
        // each other. Kinematic and driving share one value.
        switch (measureMode)
        {
        case MEASUREMODE.MEASUREMODE_STANDING:
            {
                SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastAntennaHeight, fAntennaHeight);
                break;
            }
        case MEASUREMODE.MEASUREMODE_WALKING:
            {
                SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastWalkingAntennaHeight, fAntennaHeight);
                break;
            }
        case MEASUREMODE.MEASUREMODE_KINEMATIC:
        case MEASUREMODE.MEASUREMODE_DRIVING:
            {
                SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastDrivingAntennaHeight, fAntennaHeight);
                break;
            }
        case MEASUREMODE.MEASUREMODE_STATIC:
            {
                SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight, fAntennaHeight);
                break;
            }
        default:
            {
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Redraws the picture whenever quick release is toggled, because the standing image depends on
    /// the combo selection. The panel is then refreshed so the new bitmap appears.
    /// </summary>
    protected void OnQuickReleaseChanged(Object sender, System.EventArgs arg)
    {
        UpdateImage();
        base.RefreshPanelDisplay();
    }

    /// <summary>
    /// Sends the saved height for the current mode to the rover receiver. In standing mode it then
    /// writes a report section with the mode, the height and, on a Rocky, the quick-release choice.
    /// </summary>
    protected override bool OnAction()
    {
        if (!m_bIsAntennaHeight)
            return true;

        // Starts from the standing height, which stays in place for any mode the switch does not
        // name.
        double fAntennaHeight = WorkflowArgs.ConnectGPSArgs.LastAntennaHeight.DoubleValue;

        MEASUREMODE measureMode = m_measureMode;

        switch (measureMode)
        {
        case MEASUREMODE.MEASUREMODE_STANDING:
            {
                fAntennaHeight = WorkflowArgs.ConnectGPSArgs.LastAntennaHeight.DoubleValue;
                break;
            }
        case MEASUREMODE.MEASUREMODE_WALKING:
            {
                fAntennaHeight = WorkflowArgs.ConnectGPSArgs.LastWalkingAntennaHeight.DoubleValue;
                break;
            }
        case MEASUREMODE.MEASUREMODE_KINEMATIC:
        case MEASUREMODE.MEASUREMODE_DRIVING:
            {
                fAntennaHeight = WorkflowArgs.ConnectGPSArgs.LastDrivingAntennaHeight.DoubleValue;
                break;
            }
        case MEASUREMODE.MEASUREMODE_STATIC:
            {
                fAntennaHeight = WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;
                break;
            }
        default:
            {
                break;
            }
        }

        // The mode is passed along with the height, so the receiver knows which kind of height
        // this is.
        GPSInterface.TheReceivers.SetRoverAntennaHeight(fAntennaHeight, m_measureMode);

        if (m_measureMode == MEASUREMODE.MEASUREMODE_STANDING)
        {
            IGCTaskLogger taskLogger = GetData(WorkflowParams.WFP_TaskLogger) as IGCTaskLogger;
            // Without a task logger OnAction reports failure, even though the height has already
            // been sent to the receiver.
            if (taskLogger == null)
                return false;

            // The section is opened with both statistics and log flags, and it holds a single
            // report group.
            IGCTaskSection taskSubLog = taskLogger.StartSection(SCS900Strings.Workflow_AntennaHeight, LoggerFlags.LF_STATISTICS | LoggerFlags.LF_LOG);
            ReportGroupItem itemGroup = new ReportGroupItem(0, null, null);
            itemGroup.AddItem(SCS900Strings.Lbl_MeasureMode, SCS900Strings.Menu_Standing);
            itemGroup.AddItem(SCS900Strings.Lbl_AntennaHeight, WorkflowArgs.ConnectGPSArgs.LastAntennaHeight.ValueWithUnit);
            if (GPSInterface.TheReceivers.IsCurrentReceiverRocky())
            {
                // The logged value is the one OnValidateData just saved from the combo.
                itemGroup.AddItem(SCS900Strings.Lbl_UsingQuickRelease, WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease.BoolValue == true ? SCS900Strings.Value_Yes : SCS900Strings.Value_No);
            }
            taskSubLog.AddReportGroupItem(itemGroup);

            // Save commits the section once its report group has been added.
            taskSubLog.Save();
        }

        return true;
    }
}
