using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class DistanceCorrectionsTask : WorkflowPanelTask
{
    /// <summary>
    /// The task name.
    /// </summary>
    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_DistanceCorrections; }
    }

    /// <summary>
    /// Creates a new instance of DistanceCorrectionsTask.
    /// </summary>
    /// <param name="workflowParent">The object that implements IWorkflowArgs</param>
    public DistanceCorrectionsTask(IWorkflowArgs workflowParent)
        : base(workflowParent)
    {
    }

    #region Local Variables

    private IGCStaticTextControl m_TextMessage = null;
    private IGCCheckBoxGroupControl m_mslCorrectionOption = null;
    private IGCCheckBoxGroupControl m_applyDistanceCorrectionCB = null;
    private IGCStaticTextControl m_ScaleFactorText = null;
    private IGCRadioButtonGroupControl m_scaleFactorRBGroup = null;
    private IGCStaticSpacerControl m_staticSpacer = null;
    private IGCEditableTextControl m_scaleFactorEntry = null;
    private bool m_paramsChanged = false;

    #endregion

    #region IParamsPanel Members

    /// <summary>
    /// Creates the control panel for this parameter page.
    /// </summary>
    /// <param name="panel">The expandable panel to receive the parameter controls</param>
    /// <param name="UIFactory">The factory used to create UI controls.</param>
    /// <returns>True if this task should be visible. Return false to disable (hide) this task</returns>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        this.m_TextMessage = UIFactory.CreateStaticTextControl();
        m_TextMessage.IsMultiLine = true;
        m_TextMessage.StaticText = SCS900Strings.Txt_ApplyDistanceCorrection;
        panel.AddControl(m_TextMessage);

        // Add the option to apply the curvature and refraction.
        // It is always applied and cannot be changed by the user.
        m_applyDistanceCorrectionCB = UIFactory.CreateCheckBoxGroupControl();
        m_applyDistanceCorrectionCB.AddCheckBox(SCS900Strings.Txt_CurvatureAndRefraction);
        // Checked and disabled so the user cannot turn off curvature and refraction.
        m_applyDistanceCorrectionCB.SetChecked(0, true);
        m_applyDistanceCorrectionCB.Enabled = false;
        panel.AddControl(m_applyDistanceCorrectionCB);

        m_mslCorrectionOption = UIFactory.CreateCheckBoxGroupControl();
        m_mslCorrectionOption.AddCheckBox(SCS900Strings.Txt_MSLCorrection);
        // Starts from the stored workflow setting so an unchanged panel produces no change in
        // validation.
        m_mslCorrectionOption.SetChecked(0, AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue);

        panel.AddControl(m_mslCorrectionOption);

        // Scale Factor Text
        this.m_ScaleFactorText = UIFactory.CreateStaticTextControl();
        m_ScaleFactorText.IsMultiLine = true;
        m_ScaleFactorText.StaticText = SCS900Strings.Txt_ScaleFactor;
        panel.AddControl(m_ScaleFactorText);

        // Blank Spot
        this.m_staticSpacer = UIFactory.CreateStaticSpacerControl();
        m_staticSpacer.AutoWidth = 5;
        panel.AddControl(m_staticSpacer);

        // Add a Radio button with the other values.
        this.m_scaleFactorRBGroup = UIFactory.CreateRadioButtonGroupControl();
        m_scaleFactorRBGroup.AddRadioButton(SCS900Strings.Lbl_Entered);
        m_scaleFactorRBGroup.AddRadioButton(SCS900Strings.Lbl_Computed);
        m_scaleFactorRBGroup.AutoWidth = 50;

        // Toggling the source enables or clears the entry field; the stored values change only
        // after validation.
        m_scaleFactorRBGroup.ItemClick += new ItemClickHandler(OnScaleSourceChanged);
        panel.AddControl(m_scaleFactorRBGroup);

        // get the actual control
        this.m_scaleFactorEntry = UIFactory.CreateEditableTextControl(true);

        // Some UI stuff
        m_scaleFactorEntry.ValueWidthType = UIControlWidthType.LargeWidth;
        m_scaleFactorEntry.AutoWidth = 45;
        panel.AddControl(m_scaleFactorEntry);

        // The entered option is shown when a scale factor was stored as applied; otherwise the
        // entry is disabled and empty.
        if (AtmosphericCorrectionsArgs.ApplyScaleFactor.BoolValue == true)
        {
            m_scaleFactorRBGroup.SelectedItem = SCS900Strings.Lbl_Entered;
            this.m_scaleFactorEntry.Enabled = true;
            // change the text of the item.
            this.m_scaleFactorEntry.ValueText = ((Param)AtmosphericCorrectionsArgs.ScaleFactor).Value;
        }
        else
        {
            // The computed scale factor is used, so grey out the entry.
            m_scaleFactorRBGroup.SelectedItem = SCS900Strings.Lbl_Computed;
            this.m_scaleFactorEntry.Enabled = false;
        }
        return true;
    }

    /// <summary>
    /// Changes the text in the editable text control depending upon the radio button clicked text.
    /// </summary>
    /// <param name="clickID"></param>
    protected void OnScaleSourceChanged(int clickID)
    {
        bool saveTypedValue = this.m_scaleFactorRBGroup.SelectedItem == SCS900Strings.Lbl_Entered;
        if (saveTypedValue == true)
        {
            this.m_scaleFactorEntry.Enabled = true;
            // Restores the stored value instead of any text typed before switching away, since
            // switching to computed clears the field.
            this.m_scaleFactorEntry.ValueText = ((Param)AtmosphericCorrectionsArgs.ScaleFactor).Value;
        }
        else
        {
            this.m_scaleFactorEntry.Enabled = false;
            this.m_scaleFactorEntry.ValueText = NLSmartString.Empty;
        }
        // Needed so the cleared or restored text and enabled state are shown at once.
        this.m_scaleFactorEntry.RefreshDisplay();
    }

    #region Task Action

    /// <summary>
    /// Checks to see if there is a change in the values.
    /// </summary>
    /// <param name="errorMsg"></param>
    /// <returns></returns>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        // The flag is recomputed on every validation and read later by OnAction, so validation
        // must run before the action for the report to be written.
        this.m_paramsChanged = false;

        // The curvature and refraction option is always checked in the panel,
        // so a different stored setting counts as a change.
        bool cnRCHecked = AtmosphericCorrectionsArgs.ApplyCnRCorrection.BoolValue;
        // This control is always checked and disabled, so this compares the stored setting against
        // true.
        bool cnRControlChecked = this.m_applyDistanceCorrectionCB.IsChecked(0);
        if (cnRCHecked != cnRControlChecked)
            this.m_paramsChanged = true;

        // Find if there is a change in the MSL
        if (AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue != this.m_mslCorrectionOption.IsChecked(0))
            this.m_paramsChanged = true;

        // Whether the entered scale factor is selected.
        bool ScaleFactorRBname = false;
        if (m_scaleFactorRBGroup.SelectedItem == SCS900Strings.Lbl_Entered)
            ScaleFactorRBname = true;
        if (AtmosphericCorrectionsArgs.ApplyScaleFactor.BoolValue != ScaleFactorRBname)
            this.m_paramsChanged = true;

        if (ScaleFactorRBname == true)
        {
            // convert the value to double and ensure that the value is between 0.9 TO 1.1
            MinMaxValidator<double> scaleFacMinMaxValidator
                = new MinMaxValidator<double>(0.9, 1.1);
            // The formatter parses the typed text against the 0.9 to 1.1 range, for example 1.0004
            // passes while 1.2 is outside it.
            double readScaleFactor = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Etc8210,
                scaleFacMinMaxValidator).FromString(this.m_scaleFactorEntry.ValueText.ToString());

            // Only an entered value is compared; with the computed option selected, the stored
            // scale factor is ignored.
            if (readScaleFactor != AtmosphericCorrectionsArgs.ScaleFactor.DoubleValue)
                this.m_paramsChanged = true;
        }

        // No change to any of the settings: nothing to do.
        if (this.m_paramsChanged == true)
        {
            // The corrections have already been set once and cannot be changed again.
            if (AtmosphericCorrectionsArgs.CorrectionOptionSet.BoolValue == true)
            {
                // Once the options are set, any difference is reported but validation still
                // succeeds, and none of the panel values are saved.
                if (true == this.m_paramsChanged)
                    this.ShowInfoMessage(SCS900Strings.Err_DistanceCorrectionNotChanged);
                return true;
            }
            else
            {
                // Show a warning saying that the correction can be set only once
                MessageBoxResultType result = this.ShowMessageBox(SCS900Strings.Info_DistanceCorrectionSetOnce, MessageBoxType.Error | MessageBoxType.YesNo);
                // Answering No keeps the user on this step with nothing written back to the
                // workflow.
                if (result == MessageBoxResultType.No)
                    return false;
                // Set the parameters back in the workflow.
                this.SetBoolParamValue(AtmosphericCorrectionsArgs.ApplyMSLCorrection, this.m_mslCorrectionOption.IsChecked(0));
                this.SetBoolParamValue(AtmosphericCorrectionsArgs.ApplyScaleFactor, ScaleFactorRBname);
                // Checks the value just written, so the entered scale factor is stored only when
                // the entered option was chosen.
                if (AtmosphericCorrectionsArgs.ApplyScaleFactor.BoolValue == true)
                {
                    // the entered scale factor
                    MinMaxValidator<double> scaleFacMinMaxValidator
                        = new MinMaxValidator<double>(0.9, 1.1);
                    // The text is parsed a second time here rather than reusing the value read
                    // during the comparison.
                    this.SetDoubleParamValue(AtmosphericCorrectionsArgs.ScaleFactor, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Etc8210,
                        scaleFacMinMaxValidator).FromString(this.m_scaleFactorEntry.ValueText.ToString()));
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Action if the user has pressed the button next
    /// </summary>
    /// <returns></returns>
    protected override bool OnAction()
    {
        // Nothing is logged or locked unless validation found a difference from the stored
        // settings.
        if (m_paramsChanged == true)
        {
            // The user has pressed the next button. let the user not change the things next time.
            if (AtmosphericCorrectionsArgs.CorrectionOptionSet.BoolValue == false)
            {
                // Marks the corrections as set so later visits only show the not-changed message
                // instead of saving.
                base.SetBoolParamValue(AtmosphericCorrectionsArgs.CorrectionOptionSet, true);
                // The section is printed with a timestamp so the job's report log records when the
                // corrections were chosen.
                IGCTaskSection taskSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_DistanceCorrections, LoggerFlags.PrintSection | LoggerFlags.PrintTimeStamp);

                // Write the report.
                ReportGroupItem distanceCorrections = new ReportGroupItem(0, null, null);
                // The MSL factor line is added only when the correction is on; its value comes
                // from the instrument, not from this panel.
                distanceCorrections.AddItem(SCS900Strings.Lbl_ApplyMSLCorrection, AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue ? SCS900Strings.Btn_Yes : SCS900Strings.Btn_No);
                if (true == AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue)
                    distanceCorrections.AddItem(SCS900Strings.Lbl_MSLFactor, Formatters.Instance.GetDoubleFormatter(
                        DoubleFormatTypes.Etc8210).ToString(InstrumentsInterface.TheInstruments.GetMSLScaleFactor()));

                // The scale factor.
                distanceCorrections.AddItem(SCS900Strings.Lbl_ApplyScaleFactor, SCS900Strings.Btn_Yes);
                // Reports either the stored entered value or the instrument's computed value, both
                // formatted with 6 as the last argument.
                if (true == AtmosphericCorrectionsArgs.ApplyScaleFactor.BoolValue)
                    distanceCorrections.AddItem(SCS900Strings.Lbl_ScaleFactorEntered, Formatters.Instance.GetDoubleFormatter(
                        DoubleFormatTypes.Etc8210).ToString(AtmosphericCorrectionsArgs.ScaleFactor.DoubleValue, false, false, 6));
                else
                    distanceCorrections.AddItem(SCS900Strings.Lbl_ScaleFactorComputed, Formatters.Instance.GetDoubleFormatter(
                        DoubleFormatTypes.Etc8210).ToString(InstrumentsInterface.TheInstruments.GetScaleFactor(), false, false, 6));

                taskSection.AddReportGroupItem(distanceCorrections);
                // Saving the section commits the report group to the task log; items added after
                // this call are not part of it.
                taskSection.Save();
            }
        }
        return true;
    }
    #endregion
    #endregion
}
