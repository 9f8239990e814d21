/*
 * Builds and runs the EZ Level settings panel. It has fields for benchmark elevation, EZ Level
 * elevation, the two tolerances, target or antenna height, and target type, and it pre-fills them
 * from EZLevelSettingsArgs, the general tolerance settings, or the receiver and total station
 * setup args. Whether a GPS receiver is connected decides which height source, labels and
 * measuring workflows are used. OnValidateData parses the edits back into EZLevelSettingsArgs, and
 * OnAction measures a position and stores OffsetElevation as measured height minus the stored
 * TargetHeight. The shared EZLevelSettingsArgs.Remasure flag switches the panel between
 * first-measure and re-measure behaviour, and OnAction raises it while it runs the follow-up
 * workflow.
 */
using System;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Data;
using System.Drawing;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.UI;
using GpsAPIWrapper = Brimeto.SCS900.Driver.GPS.GpsAPIWrapper;
namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Panel task of the EZ Level settings workflow. Its state is the controls built in
    /// OnCreatePanel plus the measure mode and static-antenna flag, which the click handlers and
    /// OnAction reuse later.
    /// </summary>
    class EZLevelSettingsPanelTask : WorkflowPanelTask
    {
        /// <summary>
        /// When set, every change of the action button text is mirrored to this workflow. When it
        /// is null, the mirroring is skipped and only this task's own button changes.
        /// </summary>
        public EZLevelSettingsWorkflow ParentWorkflow;
        /// <summary>
        /// Read from the workflow args in OnCreatePanel, with UNKNOWN when absent. It picks the
        /// height source there and the measuring workflow in SCS900ButtonAction and OnAction.
        /// </summary>
        MEASUREMODE currentMeasureMode;
        IGCCheckBoxGroupControl measureBenchmarkCheckBox;
        IGCStaticTextControl benchmarkInfoText;
        IGCEditableTextControl benchmarkElevationEdit;
        IGCBitmapButtonControl benchmarkPickButton;
        IGCEditableTextControl ezLevelElevationEdit;
        IGCEditableTextControl toleranceAboveEdit;
        IGCEditableTextControl toleranceBelowEdit;
        IGCBitmapControl dividerBitmap;
        IGCEditableTextControl targetHeightEdit;
        IGCClickableTextControl targetTypeText;
        IGCBitmapButtonControl measureHeightButton;
        public override Brimeto.Notelib.NLSmartString TaskName
        {
            get { return SCS900Strings.Task_EZ_Level_SettingsFormat(SCS900Strings.Menu_EZ_Level); }
        }
        /// <summary>
        /// Index returned by AddCheckBox for the single benchmark checkbox. Every IsChecked and
        /// SetChecked call on the group uses it.
        /// </summary>
        int measureBenchmarkIndex;
        /// <summary>
        /// Set only in the static GPS branch of OnCreatePanel and handed to the GPS_EZLEVEL
        /// workflow in SCS900ButtonAction. It stays false in every other mode.
        /// </summary>
        bool isLastStaticMeasurePoint;

        public EZLevelSettingsPanelTask(IWorkflowArgs args)
            : base(args)
        { }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Defaulting to UNKNOWN means that with no mode argument none of the mode-specific
            // height branches below match, so the target height stays 0.0.
            this.currentMeasureMode = MEASUREMODE.UNKNOWN;
            object measureMode = Args.GetData(MeasureModeArgs.MeasureMode);
            if (measureMode != null)
                this.currentMeasureMode = (MEASUREMODE)measureMode;

            measureBenchmarkCheckBox = UIFactory.CreateCheckBoxGroupControl();
            measureBenchmarkIndex = measureBenchmarkCheckBox.AddCheckBox(SCS900Strings.Lbl_Measure_Benchmark);
            // The checkbox always starts unchecked, so in re-measure mode the benchmark is kept
            // unless the user ticks it.
            measureBenchmarkCheckBox.SetChecked(measureBenchmarkIndex, false);
            measureBenchmarkCheckBox.ItemClick += new ItemClickHandler(OnMeasureBMCheckChured);
            panel.AddControl(measureBenchmarkCheckBox);
            // The measure-benchmark choice is offered only in re-measure mode. On a first pass
            // OnAction measures the benchmark unconditionally.
            if (EZLevelSettingsArgs.Remasure.BoolValue)
                measureBenchmarkCheckBox.VisibleInLayout = true;
            else
                measureBenchmarkCheckBox.VisibleInLayout = false;

            benchmarkInfoText = UIFactory.CreateStaticTextControl();
            benchmarkInfoText.StaticText = SCS900Strings.Lbl_Target_BenchmarkFormat(SCS900Strings.Btn_Measure);
            benchmarkInfoText.HasBorder = false;
            benchmarkInfoText.IsMultiLine = true;
            panel.AddControl(benchmarkInfoText);

            benchmarkElevationEdit = UIFactory.CreateEditableTextControl(true);
            benchmarkElevationEdit.LabelText = SCS900Strings.Lbl_Benchmark_Elevation;
            benchmarkElevationEdit.ValueWidthType = UIControlWidthType.LabelValueWidthHalvesValue;
            
            // In re-measure mode the stored benchmark is shown. Because the box was just cleared,
            // the info text and edit start disabled until OnMeasureBmCheckChangedClick enables
            // them.
            if (EZLevelSettingsArgs.Remasure.BoolValue)
            {
                benchmarkElevationEdit.ValueText = EZLevelSettingsArgs.BenchmarkElevation.ValueWithUnit;
                if (!measureBenchmarkCheckBox.IsChecked(measureBenchmarkIndex))
                {
                    benchmarkInfoText.Enabled = benchmarkElevationEdit.Enabled = false;
                }
            }

            // The pick button sits inside the benchmark edit and opens the enter-elevation
            // workflow through OnBenchmarkMeasureClick.
            benchmarkPickButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.PointPick, false);
            benchmarkElevationEdit.AddBitmapButton(benchmarkPickButton);
            benchmarkPickButton.Click += new EventHandler(OnBenchmarkMeasureClick);
            panel.AddControl(benchmarkElevationEdit);

            ezLevelElevationEdit = UIFactory.CreateEditableTextControl(true);
            ezLevelElevationEdit.LabelText = SCS900Strings.Lbl_EZ_Level_ElevationFormat(SCS900Strings.Menu_EZ_Level);
            ezLevelElevationEdit.ValueWidthType =UIControlWidthType.LabelValueWidthHalvesValue;

            // The EZ Level elevation is pre-filled only when re-measuring; on a first pass it
            // starts empty and must be typed before OnValidateData accepts it.
            if (EZLevelSettingsArgs.Remasure.BoolValue)
            {
                ezLevelElevationEdit.ValueText = EZLevelSettingsArgs.EZLevelElevation.ValueWithUnit;
            }
            panel.AddControl(ezLevelElevationEdit);

            toleranceAboveEdit = UIFactory.CreateEditableTextControl(true);
            toleranceAboveEdit.LabelText = SCS900Strings.Lbl_ToleranceAbove;
            toleranceAboveEdit.ValueWidthType = UIControlWidthType.LabelValueWidthHalvesValue;
            // A stored EZ tolerance of exactly 0.0 counts as unset, so the general high tolerance
            // from the measurement settings is shown instead.
            if (EZLevelSettingsArgs.ToleranceHigh.DoubleValue != 0.0)
                toleranceAboveEdit.ValueText = EZLevelSettingsArgs.ToleranceHigh.ValueWithUnit;
            else
                toleranceAboveEdit.ValueText = MeasurementSettingWorkflowArgs.HighTolerance.ValueWithUnit;
            toleranceAboveEdit.RefreshDisplay();
            panel.AddControl(toleranceAboveEdit);

            toleranceBelowEdit = UIFactory.CreateEditableTextControl(true);
            toleranceBelowEdit.LabelText = SCS900Strings.Lbl_ToleranceBelow;
            toleranceBelowEdit.ValueWidthType = UIControlWidthType.LabelValueWidthHalvesValue;
            // Same fallback as the upper tolerance: a stored 0.0 shows the general low tolerance.
            if (EZLevelSettingsArgs.ToleranceLow.DoubleValue != 0.0)
                toleranceBelowEdit.ValueText = EZLevelSettingsArgs.ToleranceLow.ValueWithUnit;
            else
                toleranceBelowEdit.ValueText = MeasurementSettingWorkflowArgs.LowTolerance.ValueWithUnit;
            toleranceBelowEdit.RefreshDisplay();
            panel.AddControl(toleranceBelowEdit);

            dividerBitmap = UIFactory.CreateBitmapControl();
            dividerBitmap.SetBitmap(UIFactory.GetWorkflowDividerImage(), false, "EZWorkflowDivider");
            dividerBitmap.Size = dividerBitmap.SmartBitmap.Size;
            panel.AddControl(dividerBitmap);

            targetHeightEdit = UIFactory.CreateEditableTextControl(true);
            targetHeightEdit.ValueWidthType = UIControlWidthType.LabelValueWidthHalvesValue;

            // Stays 0.0 when no branch below matches, for example in UNKNOWN mode or a receiver
            // mode outside the listed ones.
            double height = 0.0;
            // With a receiver connected, the height comes from the GPS antenna settings; otherwise
            // it comes from the total station target heights per measure mode.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                if (EZLevelSettingsArgs.Remasure.BoolValue)
                {
                    height = EZLevelSettingsArgs.TargetHeight.DoubleValue;
                }
                else if (currentMeasureMode == MEASUREMODE.STANDARD || currentMeasureMode == MEASUREMODE.WALKING || currentMeasureMode == MEASUREMODE.VEHICLE || currentMeasureMode == MEASUREMODE.ATRVEHICLE)
                {
                    height = ConnectGPSArgs.LastAntennaHeight.DoubleValue;
                }
                else if (currentMeasureMode == MEASUREMODE.STATIC)
                {
                    // Reads the current antenna, sets iMeasureTo from the last static antenna
                    // method (a negative stored method becomes 0), then fetches that antenna's
                    // parameters. A radius that is neither 0.0 nor -9.99e+27 selects the last
                    // static slope height.
                    GpsAPIWrapper.RTK_ANTENNAINFO ai;
                    GPSInterface.TheReceivers.GetAntenna(true, out ai);
                    ai.iMeasureTo = ConnectGPSArgs.LastStaticAntMethod.IntValue >= 0 ? ConnectGPSArgs.LastStaticAntMethod.IntValue : 0;
                    GPSInterface.TheReceivers.GetAntennaParameters(ref ai);
                    if (ai.dRadius != 0.0 && ai.dRadius != -9.99e+27d)
                    {
                        height = ConnectGPSArgs.LastStaticSlopeHeight.DoubleValue;
                        isLastStaticMeasurePoint = true;
                    }
                    else
                    {
                        // Without a usable radius, the last static antenna height is used unless
                        // it is a missing value, in which case the general last antenna height is
                        // used.
                        if (NLConstants.IsMissingValue(ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue))
                        {
                            height = ConnectGPSArgs.LastAntennaHeight.DoubleValue;
                        }
                        else
                        {
                            height = ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;
                        }
                        isLastStaticMeasurePoint = false;
                    }
                }
            }
            else
            {
                // Re-measure on a total station shows the stored TargetHeight. That value is
                // vertical, because OnValidateData converts slope to vertical before storing, so
                // it is converted back to slope when the target type is RoundSlopeHeight.
                if (EZLevelSettingsArgs.Remasure.BoolValue)
                {
                    height = EZLevelSettingsArgs.TargetHeight.DoubleValue;
                    if (ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.RoundSlopeHeight)
                        height = NLHelper.ConvertVerticalToSlopeHeight(height);
                }
                else if (currentMeasureMode == MEASUREMODE.STANDARD)
                {
                    // Standard mode applies the same slope conversion to the last HR value; the
                    // other modes show their stored target height unchanged.
                    if (ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.RoundSlopeHeight)
                        height = NLHelper.ConvertVerticalToSlopeHeight(TsSetupArgs.LastHR.DoubleValue);
                    else
                        height = TsSetupArgs.LastHR.DoubleValue;
                }
                else if (currentMeasureMode == MEASUREMODE.WALKING)
                {
                    height = TsSetupArgs.LastWalkingTargetHt.DoubleValue;
                }
                else if (currentMeasureMode == MEASUREMODE.VEHICLE || currentMeasureMode == MEASUREMODE.ATRVEHICLE)
                {
                    height = TsSetupArgs.LastVehicleTargetHt.DoubleValue;
                }
                else if (currentMeasureMode == MEASUREMODE.AVERAGING)
                {
                    height = TsSetupArgs.LastAveragingModeHt.DoubleValue;
                }
                else if (currentMeasureMode == MEASUREMODE.WALKDR || currentMeasureMode == MEASUREMODE.VEHICLEDR || currentMeasureMode == MEASUREMODE.AVERAGINGDR || currentMeasureMode == MEASUREMODE.TUNNELING)
                {
                    height = TsSetupArgs.LastDRTargetHt.DoubleValue;
                }
            }

            // The label follows the same split as the height source: antenna height for GPS, and
            // slope or target height for a total station depending on the target type.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
                targetHeightEdit.LabelText = SCS900Strings.Lbl_AntennaHeight;
            else
                if (ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.RoundSlopeHeight)
                    targetHeightEdit.LabelText = SCS900Strings.lbl_SlopeHeight;
                else
                    targetHeightEdit.LabelText = SCS900Strings.Lbl_TargetHeight;
            // Formatted with the EditableDistanceFields type, the same type OnValidateData uses to
            // parse this field back.
            IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableDistanceFields);
            targetHeightEdit.ValueText = df.ToString(height, true, true);
            panel.AddControl(targetHeightEdit);

            targetTypeText = UIFactory.CreateClickableTextControl();
            targetTypeText.LabelText = SCS900Strings.Lbl_TargetType;
            targetTypeText.ValueWidthType = UIControlWidthType.LabelValueWidthHalvesValue;
            // A custom target shows its user-given name; any other type shows the instrument's
            // prism name for that type.
            if (ChangeTargetArgs.GetChangeTargetType != PrismTypes.RoundCustomValue)
                targetTypeText.ValueText = InstrumentsInterface.TheInstruments.GetPrismName(ChangeTargetArgs.GetChangeTargetType);
            else
                targetTypeText.ValueText = ChangeTargetArgs.CustomTargetName.Value;

            // The measure button is placed inside the target height edit and runs
            // SCS900ButtonAction.
            measureHeightButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Measure, false);
            measureHeightButton.Click += new EventHandler(SCS900ButtonAction);
            targetHeightEdit.AddBitmapButton(measureHeightButton);
            panel.AddControl(targetTypeText);
            targetTypeText.ButtonClicked += new EventHandler(HandleTargetButtonClick);
            // Target type applies only to total station prisms, so it is hidden while a GPS
            // receiver is connected.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                targetTypeText.VisibleInLayout = false;
            }
            else
                targetTypeText.VisibleInLayout = true;

            NLSmartString buttonText;
            // A first pass shows Measure because OnAction will measure. Re-measure starts with
            // Accept because the benchmark box is unchecked; OnMeasureBmCheckChangedClick changes
            // it later.
            if (EZLevelSettingsArgs.Remasure.BoolValue)
            {
                buttonText = SCS900Strings.Btn_Accept;
            }
            else
            {
                buttonText = SCS900Strings.Btn_Measure;
            }
            this.SetActionButtonText(buttonText);
            if (ParentWorkflow != null)
            {
                ParentWorkflow.SetActionButtonText(buttonText);
            }
            this.RefreshPanelButtons();
            return true;
        }

        //When measure BM checkbox is checked enable and disable other controls
        void OnMeasureBMCheckChured(int index)
        {
            // The state is read from the checkbox itself rather than from the clicked index; the
            // group holds only the one benchmark box.
            bool isMeasureBMChecked = measureBenchmarkCheckBox.IsChecked(measureBenchmarkIndex);

            OnMeasureBmCheckChangedClick(isMeasureBMChecked);
            RefreshPanelDisplay();
        }

        /// <summary>
        /// Ticking enables the benchmark fields and shows Measure, since OnAction will then measure
        /// the benchmark. Unticking disables them and shows Accept, since OnAction will then only
        /// store the settings.
        /// </summary>
        void OnMeasureBmCheckChangedClick(bool isMeasureBMChecked)
        {
            benchmarkInfoText.Enabled = benchmarkElevationEdit.Enabled = isMeasureBMChecked;
            NLSmartString buttonText;
            if (isMeasureBMChecked)
                buttonText = SCS900Strings.Btn_Measure;
            else
                buttonText = SCS900Strings.Btn_Accept;
            SetActionButtonText(buttonText);
            if (ParentWorkflow != null)
            {
                ParentWorkflow.SetActionButtonText(buttonText);
            }
            RefreshPanelButtons();
        }

        /// <summary>
        /// This method takes user to the elevation control
        /// </summary>
        protected void OnBenchmarkMeasureClick(object sender, EventArgs e)
        {
            IDoubleFormatter df;
            // The enter-elevation workflow is started with a fixed Mode value, no initial object
            // and point measuring turned off.
            IWorkflow enterElevation = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ENTERELEVATION);
            enterElevation.Args.SetData(EnterElevationArgs.Mode, 384u);
            {
                enterElevation.Args.SetData(SelectObjectsWorkflowArgs.InitialObject, (object)null);
            }
            ((SelectObjectsWorkflowArgs)enterElevation.Args).AllowPointMeasuring = false;
            // If the workflow does not complete, the benchmark edit keeps its current text.
            if (!this.ExecuteWorkflow(enterElevation)) return;
            // The chosen point is read back from InitialObject. Its z is formatted with
            // EditableHDVDLL, the type OnValidateData uses to parse the benchmark edit.
            IGCPoint p = (IGCPoint)enterElevation.Args.GetData(SelectObjectsWorkflowArgs.InitialObject);
            {
                df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableHDVDLL);
            }
            benchmarkElevationEdit.ValueText = df.ToString(p.Location.z);
            RefreshPanelDisplay();
        }

        private void HandleTargetButtonClick(object sender, EventArgs e)
        {
            // Runs the target type workflow. On success it reads the updated global
            // ChangeTargetArgs, refreshes the type text and updates the height label; the height
            // value itself is left as entered.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TARGETTYPE);
            if (!this.ExecuteWorkflow(wf))
            {
                return;
            }
            if (ChangeTargetArgs.GetChangeTargetType == PrismTypes.RoundCustomValue)
                targetTypeText.ValueText = ChangeTargetArgs.CustomTargetName.Value;
            else
                targetTypeText.ValueText = InstrumentsInterface.TheInstruments.GetPrismName(ChangeTargetArgs.GetChangeTargetType);
            UpdateTargetHeightLabel();
            RefreshPanelDisplay();
        }
        private void SCS900ButtonAction(object sender, EventArgs e)
        {
            // With a receiver, static mode runs GPS_EZLEVEL with the static slope flag, the
            // continuous modes run GPS_EZLEVEL_CONTINUOUS with the current mode, and any other GPS
            // mode starts nothing.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                if (currentMeasureMode == MEASUREMODE.STATIC)
                {
                    IWorkflow ezLevelWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_EZLEVEL);
                    ezLevelWf.Args.SetData(GPSPointTypesArgs.IsLastStaticMeasurePoint, this.isLastStaticMeasurePoint);
                    ExecuteWorkflow(ezLevelWf);
                }
                else if (currentMeasureMode == MEASUREMODE.STANDARD || currentMeasureMode == MEASUREMODE.WALKING || currentMeasureMode == MEASUREMODE.VEHICLE || currentMeasureMode == MEASUREMODE.ATRVEHICLE)
                {
                    IWorkflow ezLevelContinuousWf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_EZLEVEL_CONTINUOUS);
                    ezLevelContinuousWf.Args.SetData(GPSPointTypesArgs.MeasureMode, currentMeasureMode);
                    ExecuteWorkflow(ezLevelContinuousWf);
                }
            }
            else
            {
                // A total station always runs PERFORMEZLEVELTOTALSTATION. Standard mode is passed
                // to it as WALKING and every other mode as is; after it returns, the args are set
                // back to STANDARD.
                IWorkflow ezLevelTotalStationWF = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PERFORMEZLEVELTOTALSTATION);
                if (currentMeasureMode == MEASUREMODE.STANDARD)
                    ezLevelTotalStationWF.Args.SetData(CommonWorkflowArgs.MeasureMode, MEASUREMODE.WALKING);
                else
                    ezLevelTotalStationWF.Args.SetData(CommonWorkflowArgs.MeasureMode, currentMeasureMode);
                base.ExecuteWorkflow(ezLevelTotalStationWF);
                if (currentMeasureMode == MEASUREMODE.STANDARD)
                    ezLevelTotalStationWF.Args.SetData(CommonWorkflowArgs.MeasureMode, currentMeasureMode);
            }
        }

        /// <summary>
        /// Mirrors the total station label choice from OnCreatePanel. It is only reached after a
        /// target type change, which happens only while the type text is visible, meaning no
        /// receiver is connected.
        /// </summary>
        protected void UpdateTargetHeightLabel()
        {
            if (ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.RoundSlopeHeight)
            {
                targetHeightEdit.LabelText = (SCS900Strings.lbl_SlopeHeight);
            }
            else
            {
                targetHeightEdit.LabelText = (SCS900Strings.Lbl_TargetHeight);
            }
        }

        /// <summary>
        /// Both elevations must be non-empty. This also applies while the benchmark field is
        /// disabled; in re-measure mode it already holds the stored benchmark text.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            if (benchmarkElevationEdit.ValueText.IsEmpty() || ezLevelElevationEdit.ValueText.IsEmpty())
            {
                errorMsg = Brimeto.SCS900.Resources.SCS900Strings.Err_NotAValidValue;
                return false;
            }

            IDoubleFormatter df;
            // Both elevations are parsed with EditableHDVDLL and stored, matching the formatter
            // used when the pick button fills the benchmark.
            df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableHDVDLL);
            double benchmarkElevation = df.FromString(benchmarkElevationEdit.ValueText.ToString());
            base.SetDoubleParamValue(EZLevelSettingsArgs.BenchmarkElevation, benchmarkElevation);
            double elevation = df.FromString(ezLevelElevationEdit.ValueText.ToString());
            base.SetDoubleParamValue(EZLevelSettingsArgs.EZLevelElevation, elevation);
            // The tolerance is written only when its text differs from both the stored EZ value
            // and the general value. For example, a 0.0 EZ tolerance displayed as the general
            // default is left at 0.0, so it keeps falling back on the next open.
            if (!toleranceAboveEdit.ValueText.Equals(EZLevelSettingsArgs.ToleranceHigh.ValueWithUnit))
            {
                if (!(toleranceAboveEdit.ValueText.Equals(MeasurementSettingWorkflowArgs.HighTolerance.ValueWithUnit)))
                {
                    double h = df.FromString(toleranceAboveEdit.ValueText.ToString());
                    base.SetDoubleParamValue(EZLevelSettingsArgs.ToleranceHigh, h);
                }
            }
            // Same rule for the lower tolerance: text equal to the general low tolerance leaves
            // the stored EZ value unchanged.
            if (!((toleranceBelowEdit.ValueText.Equals(EZLevelSettingsArgs.ToleranceLow.ValueWithUnit))))
            {

                if (!(toleranceBelowEdit.ValueText.Equals(MeasurementSettingWorkflowArgs.LowTolerance.ValueWithUnit)))
                {
                    double l = df.FromString(toleranceBelowEdit.ValueText.ToString());
                    base.SetDoubleParamValue(EZLevelSettingsArgs.ToleranceLow, l);
                }
            }


            // Only for a slope-height target is the parser given a minimum, from
            // NLHelper.GetMinSlopeHeight. Other target types are parsed without that bound.
            double minHeight = -9.99e+27d;
            df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableDistanceFields);
            if (ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.RoundSlopeHeight)
            {
                minHeight = NLHelper.GetMinSlopeHeight();
                df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableDistanceFields, new MinValidator<double>(minHeight));
            }
            double height = df.FromString(targetHeightEdit.ValueText.ToString());
            // A slope height is converted to vertical, so TargetHeight is always stored as a
            // vertical height, which OnAction subtracts and OnCreatePanel converts back for
            // display.
            if (ChangeTargetArgs.ChangeTargetType.IntValue == (int)PrismTypes.RoundSlopeHeight)
            {
                height = NLHelper.ConvertSlopeToVerticalHeight(height);
            }

            base.SetDoubleParamValue(EZLevelSettingsArgs.TargetHeight, height);
            return true;
        }
        protected override bool OnAction()
        {
            // Measures on a first pass or when the benchmark box is ticked. In re-measure mode
            // with the box unticked, no measurement is made and the existing OffsetElevation is
            // kept.
            if (!EZLevelSettingsArgs.Remasure.BoolValue || measureBenchmarkCheckBox.IsChecked(measureBenchmarkIndex))
            {
                // Keeps this initial -9.99e+27 value when the receiver reports that same value as
                // its height, and that value is then stored.
                double elevation = -9.99e+27d;
                if (GPSInterface.TheReceivers.IsReceiverConnected())
                {
                    IDeviceData actualPosition = null;
                    NLLocation mapLocation = NLLocation.GetInvalidLoc();
                    // Static GPS checks the latest raw position first. It fails when no position
                    // exists, or when a GPS position uses fewer than four satellites, which shows
                    // the not-enough-satellites message.
                    if (this.currentMeasureMode == MEASUREMODE.STATIC)
                    {
                        GPSInterface.TheReceivers.GetLastRawPosition(out actualPosition);
                        if (actualPosition == null)
                        {
                            base.ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                            return false;
                        }
                        if (actualPosition.GetDataType() == DeviceDataType.GPS)
                        {
                            if (((GpsDeviceData)actualPosition).GPSData.m_iNumSatsUsedInPos < 4)
                            {
                                base.GetUIFactory().ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                                return false; 
                            }
                        }
                        // When data logging is enabled, a new logged point is requested with an
                        // empty initial name, and a failed or cancelled logging workflow aborts
                        // the action.
                        if (ConnectGPSArgs.DataLoggingEnabled.BoolValue)
                        {
                            IWorkflow dataLogging = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_CHECK_DATA_LOGGING);
                            dataLogging.Args.SetData(CheckDataLoggingArgs.IsToCreateNewPoint, true);
                            dataLogging.Args.SetData(CheckDataLoggingArgs.InitialPointName, string.Empty);
                            if (!base.ExecuteWorkflow(dataLogging))
                            {
                                return false;
                            }
                        }

                        //We should not allow user to tick on use Measure BM, if point logging is failed. 
                        IWorkflow goToLeft = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_MANUAL_CONTROL_GOTO);
                        // The manual goto workflow starts from the data logging point name;
                        // anything other than success aborts before the static position is read.
                        goToLeft.Args.SetData(GPSManualControlGotoArgs.InitialPointName, ConnectGPSArgs.DataLoggingPointName.StringValue);
                        if (!(base.ExecuteWorkflow(goToLeft) == true))
                        {
                            return false;
                        }

                        // After the goto, the last static location and raw position are read. A
                        // null position or invalid data each abort with their own error message.
                        GPSInterface.TheReceivers.GetLastStaticMapLocation(ref mapLocation);
                        GPSInterface.TheReceivers.GetLastStaticRawPosition(out actualPosition);
                        GpsDeviceData staticPosition = (GpsDeviceData)actualPosition;
                        if (staticPosition == null)
                        {
                            base.ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                            return false;
                        }

                        if (staticPosition != null && staticPosition.GPSData.m_bValidData == false)
                        {
                            base.GetUIFactory().ShowErrorMessage(SCS900Strings.Err_LostCommunicationToReceiver);
                            return false;
                        }

                        // For example, a static height of 102.500 with a stored TargetHeight of
                        // 2.000 gives an elevation of 100.500.
                        if (staticPosition != null && staticPosition.GPSData.m_dHt != -9.99e+27d)
                        {
                            elevation = staticPosition.GPSData.m_dHt - EZLevelSettingsArgs.TargetHeight.DoubleValue;
                        }
                    }
                    else
                    {
                        // Non-static GPS modes use the latest map location and raw position
                        // directly, with the same null and validity checks as the static path but
                        // no satellite count, logging or goto step.
                        GPSInterface.TheReceivers.GetLastMapLocation(ref mapLocation);
                        GPSInterface.TheReceivers.GetLastRawPosition(out actualPosition);
                        GpsDeviceData position = (GpsDeviceData)actualPosition;
                        if (position == null)
                        {
                            base.ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
                            return false;
                        }

                        if (position != null && position.GPSData.m_bValidData == false)
                        {
                            base.GetUIFactory().ShowErrorMessage(SCS900Strings.Err_LostCommunicationToReceiver);
                            return false;
                        }

                        if (position != null && position.GPSData.m_dHt != -9.99e+27d)
                        {
                            elevation = position.GPSData.m_dHt - EZLevelSettingsArgs.TargetHeight.DoubleValue;
                        }
                    }
                }
                else
                {
                    // A total station takes a shot through the target setup elevation workflow,
                    // with the click check off and not as a last measured point. If it does not
                    // complete, nothing is stored.
                    IWorkflow tstargetsetupelevation = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_TARGET_SETUP_ELEVATION);
                    tstargetsetupelevation.Args.SetData(TargetSetupElevationArgs.PerformCheckForClick, false);
                    tstargetsetupelevation.Args.SetData(TargetSetupElevationArgs.IsLastMeasuredPoint, false);
                    if (!base.ExecuteWorkflow(tstargetsetupelevation))
                    {
                        return false;
                    }
                    TSShotData result = (TSShotData)tstargetsetupelevation.Args.GetData(TargetSetupElevationArgs.MeasuredData);
                    // ComputeHdVd fills in the shot's vertical distance, and the stored vertical
                    // TargetHeight is subtracted from it.
                    InstrumentsInterface.TheInstruments.ComputeHdVd(ref result);
                    elevation = result.m_dVerticalDistance - EZLevelSettingsArgs.TargetHeight.DoubleValue;
                }
                // Both the GPS and total station paths end here, so OffsetElevation is written
                // only when a measurement was taken.
                base.SetDoubleParamValue(EZLevelSettingsArgs.OffsetElevation, elevation);
            }

            // On a first pass, the follow-up settings workflow runs with Remasure true, so code
            // that reads the flag during it (as OnCreatePanel does) sees re-measure mode. The flag
            // is reset afterwards.
            if (!EZLevelSettingsArgs.Remasure.BoolValue)
            {
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.EZLEVELSETTINGSNEW);

                base.SetBoolParamValue(EZLevelSettingsArgs.Remasure, true);

                base.ExecuteWorkflow(workflow);
                base.SetBoolParamValue(EZLevelSettingsArgs.Remasure, false);
            }

            return true;
        }
    }
}
