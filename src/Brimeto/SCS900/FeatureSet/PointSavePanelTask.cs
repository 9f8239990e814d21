/*
 * Builds and runs the point-save panel of a workflow: point name and code fields, a point type
 * combo, an optional vertical offset row, a "show every time" yes/no combo and, for features
 * carrying radio detection data, a divider followed by read-only utility locator readings. The
 * constructor seeds LastPointName with the next available name. OnCreatePanel fills the controls
 * from the saved SaveObjectWorkflowArgs values and the selected favorite code. OnValidateData
 * checks the name and writes the control values back into those args, and OnAction records the
 * object type. OnCreatePanel has to run before OnValidateData, because validation reads controls
 * it creates, and before AddMeasurementDetails, which needs uiPanel and uiFactory.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Action;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Computation;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;

namespace Brimeto.SCS900.FeatureSet
{
    class PointSavePanelTask : WorkflowPanelTask
    {
        /// <summary>
        /// Sentinel for missing double readings; a utility row is added only when its reading
        /// differs exactly from this value.
        /// </summary>
        private const double dNoData = NLConstants.MissingValue;
        /// <summary>
        /// Sentinel for missing integer readings, so a genuine reading of -1 is treated as absent
        /// and gets no row.
        /// </summary>
        private const int iNoData = -1;

        /// <summary>
        /// Holds two YesNoFormatWrapper items, yes at index 0 and no at index 1, which
        /// OnCreatePanel and OnValidateData both rely on.
        /// </summary>
        IGCComboBoxControl cbDisplayEveryTime;
        /// <summary>
        /// Offers VOffset at index 0 and Elevation at index 1; it stays null when the measurement
        /// offset option is disabled.
        /// </summary>
        IGCComboBoxControl cbAppliedOffsetType;

        IGCEditableTextControl etPointCode;
        IGCEditableTextControl etPointName;

        IGCStaticTextControl stUDepth;
        IGCStaticTextControl stUDepthValue;
        /// <summary>
        /// Each item* field keeps the compound row built for that reading and is assigned only when
        /// the reading is present.
        /// </summary>
        IGCCompoundControl itemUDepth;

        IGCStaticTextControl stUFF;
        IGCStaticTextControl stUFFValue;
        IGCCompoundControl itemUFF;

        IGCStaticTextControl stULocC;
        IGCStaticTextControl stULocCValue;
        IGCCompoundControl itemULocC;

        IGCStaticTextControl stUPhase;
        IGCStaticTextControl stUPhaseValue;
        IGCCompoundControl itemUPhase;

        IGCStaticTextControl stUSS;
        IGCStaticTextControl stUSSValue;
        IGCCompoundControl itemUSS;

        IGCStaticTextControl stUGain;
        IGCStaticTextControl stUGainValue;
        IGCCompoundControl itemUGain;

        IGCStaticTextControl stUFreqHz;
        IGCStaticTextControl stUFreqHzValue;
        IGCCompoundControl itemUFreqHz;

        IGCStaticTextControl stUDir;
        IGCStaticTextControl stUDirValue;
        IGCCompoundControl itemUDir;

        IGCStaticTextControl stUMode;
        IGCStaticTextControl stUModeValue;
        IGCCompoundControl itemUMode;

        IGCStaticTextControl stUIndex;
        IGCStaticTextControl stUIndexValue;
        IGCCompoundControl itemUIndex;

        IGCStaticTextControl stAdjustDepth;
        IGCStaticTextControl stAdjustDepthValue;
        IGCCompoundControl itemAdjustDepth;

        /// <summary>
        /// Null when the offset option is disabled; OnValidateData checks for null before saving
        /// the offset.
        /// </summary>
        IGCEditableTextControl etAppliedOffset;

        /// <summary>
        /// Captured in OnCreatePanel so the helper methods can append rows to the same panel later.
        /// </summary>
        IGCExpandablePanel uiPanel;
        IGCComboBoxControl cbPointType;

        IGCUIFactory uiFactory;
        /// <summary>
        /// Creates the workflow divider image and sizes the control to the bitmap itself, so it
        /// separates the utility rows from the point fields.
        /// </summary>
        private IGCBitmapControl checkAndCreateBitmap()
        {
            IGCBitmapControl _bitmapControl = uiFactory.CreateBitmapControl();
            _bitmapControl.SetBitmap(uiFactory.GetWorkflowDividerImage(), false,"");
            _bitmapControl.Size = _bitmapControl.SmartBitmap.Size;
            return _bitmapControl;
        }


        /// <summary>
        /// Appends one label/value row for each reading that is not the sentinel, in a fixed order:
        /// depth, fault find signal, locate current, phase, signal strength, gain, frequency,
        /// current direction, mode and file index, followed by the depth-applied row. Double
        /// readings go through the shared double formatters and integer readings through the
        /// sign-aware integer formatter.
        /// </summary>
        private void checkAndCreateUtilityLocatorData(JOB_UTILITY_LOCATOR_DATA _data)
        {
            if (_data.dDepth != dNoData)
            {
                IGCStaticTextControl depthLabel = uiFactory.CreateStaticTextControl();
                depthLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityDepth;
                IGCStaticTextControl depthContent = uiFactory.CreateStaticTextControl();
                // Depth uses its own format type, at most three fraction digits, and passes true
                // as the last argument, unlike the other double readings.
                depthContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax3FractionDigits).ToString(_data.dDepth, false, true);
                IGCCompoundControl depthComponent = uiFactory.CreateCompoundControl();
                depthComponent.AddLeftControl(depthLabel);
                depthComponent.AddRightControl(depthContent);

                itemUDepth = depthComponent;
                uiPanel.AddControl(itemUDepth);

            }
            if (_data.dFaultFindSignal != dNoData)
            {
                IGCStaticTextControl signalLabel = uiFactory.CreateStaticTextControl();
                signalLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityFaultFindSignal;
                IGCStaticTextControl signalContent = uiFactory.CreateStaticTextControl();
                signalContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax163ActualDigits).ToString(_data.dFaultFindSignal, false, false);
                IGCCompoundControl signalComponent = uiFactory.CreateCompoundControl();
                signalComponent.AddLeftControl(signalLabel);
                signalComponent.AddRightControl(signalContent);

                itemUFF = signalComponent;
                uiPanel.AddControl(itemUFF);
            }
            if (_data.dLocateCurrent != dNoData)
            {
                IGCStaticTextControl locateCurrentLabel = uiFactory.CreateStaticTextControl();
                locateCurrentLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityLocateCurrent;
                IGCStaticTextControl locateCurrentContent = uiFactory.CreateStaticTextControl();
                locateCurrentContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax163ActualDigits).ToString(_data.dLocateCurrent, false, false);
                IGCCompoundControl locateCurrentComponent = uiFactory.CreateCompoundControl();
                locateCurrentComponent.AddLeftControl(locateCurrentLabel);
                locateCurrentComponent.AddRightControl(locateCurrentContent);

                itemULocC = locateCurrentComponent;
                uiPanel.AddControl(itemULocC);
            }
            if (_data.dPhase != dNoData)
            {
                IGCStaticTextControl phaseLabel = uiFactory.CreateStaticTextControl();
                phaseLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityPhase;
                IGCStaticTextControl phaseContent = uiFactory.CreateStaticTextControl();
                phaseContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax163ActualDigits).ToString(_data.dPhase, false, false);
                IGCCompoundControl phaseComponent = uiFactory.CreateCompoundControl();
                phaseComponent.AddLeftControl(phaseLabel);
                phaseComponent.AddRightControl(phaseContent);

                itemUPhase = phaseComponent;
                uiPanel.AddControl(itemUPhase);
            }
            if (_data.dSignalStrength != dNoData)
            {
                IGCStaticTextControl signalStrengthLabel = uiFactory.CreateStaticTextControl();
                signalStrengthLabel.StaticTextLabel = SCS900Strings.Lbl_UtilitySignalStrength;
                IGCStaticTextControl signalStrengthContent = uiFactory.CreateStaticTextControl();
                signalStrengthContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax163ActualDigits).ToString(_data.dSignalStrength, false, false);
                IGCCompoundControl signalStrengthComponent = uiFactory.CreateCompoundControl();
                signalStrengthComponent.AddLeftControl(signalStrengthLabel);
                signalStrengthComponent.AddRightControl(signalStrengthContent);

                itemUSS = signalStrengthComponent;
                uiPanel.AddControl(itemUSS);

            }
            if (_data.dGain != dNoData)
            {
                IGCStaticTextControl gainLabel = uiFactory.CreateStaticTextControl();
                gainLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityGain;
                IGCStaticTextControl gainContent = uiFactory.CreateStaticTextControl();
                gainContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax163ActualDigits).ToString(_data.dGain, false, false);
                IGCCompoundControl gainComponent = uiFactory.CreateCompoundControl();
                gainComponent.AddLeftControl(gainLabel);
                gainComponent.AddRightControl(gainContent);

                itemUGain = gainComponent;
                uiPanel.AddControl(itemUGain);
            }
            if (_data.dFrequencyInHz != dNoData)
            {
                IGCStaticTextControl freqInHzLabel = uiFactory.CreateStaticTextControl();
                freqInHzLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityFrequencyInHz;
                IGCStaticTextControl freqInHzContent = uiFactory.CreateStaticTextControl();
                freqInHzContent.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatNoDataMax163ActualDigits).ToString(_data.dFrequencyInHz, false, false);
                IGCCompoundControl freqInHzComponent = uiFactory.CreateCompoundControl();
                freqInHzComponent.AddLeftControl(freqInHzLabel);
                freqInHzComponent.AddRightControl(freqInHzContent);

                itemUFreqHz = freqInHzComponent;
                uiPanel.AddControl(itemUFreqHz);
            }
            // Integer readings are compared against iNoData rather than dNoData.
            if (_data.iCurrentDirection != iNoData)
            {
                IGCStaticTextControl currentDirectionLabel = uiFactory.CreateStaticTextControl();
                currentDirectionLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityCurrentDirection;
                IGCStaticTextControl currentDirectionContent = uiFactory.CreateStaticTextControl();
                currentDirectionContent.StaticText = Formatters.Instance.GetIntFormatter(IntFormatTypes.FormatDifferentiateZeroSigns).ToString(_data.iCurrentDirection);
                IGCCompoundControl currentDirectionComponent = uiFactory.CreateCompoundControl();
                currentDirectionComponent.AddLeftControl(currentDirectionLabel);
                currentDirectionComponent.AddRightControl(currentDirectionContent);

                itemUDir = currentDirectionComponent;
                uiPanel.AddControl(itemUDir);
            }
            if (_data.iMode != iNoData)
            {
                IGCStaticTextControl modeLabel = uiFactory.CreateStaticTextControl();
                modeLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityMode;
                IGCStaticTextControl modeContent = uiFactory.CreateStaticTextControl();
                modeContent.StaticText = Formatters.Instance.GetIntFormatter(IntFormatTypes.FormatDifferentiateZeroSigns).ToString(_data.iMode);
                IGCCompoundControl modeComponent = uiFactory.CreateCompoundControl();
                modeComponent.AddLeftControl(modeLabel);
                modeComponent.AddRightControl(modeContent);

                itemUMode = modeComponent;
                uiPanel.AddControl(itemUMode);
            }
            if (_data.iFileIndex != iNoData)
            {
                IGCStaticTextControl fileIndexLabel = uiFactory.CreateStaticTextControl();
                fileIndexLabel.StaticTextLabel = SCS900Strings.Lbl_UtilityFileIndex;
                IGCStaticTextControl fileIndexContent = uiFactory.CreateStaticTextControl();
                fileIndexContent.StaticText = Formatters.Instance.GetIntFormatter(IntFormatTypes.FormatDifferentiateZeroSigns).ToString(_data.iFileIndex);
                IGCCompoundControl fileIndexComponent = uiFactory.CreateCompoundControl();
                fileIndexComponent.AddLeftControl(fileIndexLabel);
                fileIndexComponent.AddRightControl(fileIndexContent);

                itemUIndex = fileIndexComponent;
                uiPanel.AddControl(itemUIndex);
            }
            // The depth-applied row is added even when every reading is missing, showing Yes or No
            // from bAdjustedElevation.
            IGCStaticTextControl labelBAD = uiFactory.CreateStaticTextControl();
            labelBAD.StaticTextLabel = SCS900Strings.Item_DepthApplied;
            IGCStaticTextControl contentBAD = uiFactory.CreateStaticTextControl();
            contentBAD.StaticText = _data.bAdjustedElevation ? SCS900Strings.Lbl_Yes : SCS900Strings.Lbl_No;
            IGCCompoundControl itemBAD = uiFactory.CreateCompoundControl();
            itemBAD.AddLeftControl(labelBAD);
            itemBAD.AddRightControl(contentBAD);

            itemAdjustDepth = itemBAD;
            uiPanel.AddControl(itemAdjustDepth);
        }

        /// <summary>
        /// Replaces the stored last point name with the next available name derived from it, so the
        /// panel opens with a fresh suggestion rather than the name just used.
        /// </summary>
        public PointSavePanelTask(IWorkflowArgs e)
            : base(e)
        {
            Notelib.NLSmartString default_name = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastPointName.StringValue));
            SetParamValue(SaveObjectWorkflowArgs.LastPointName, default_name);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {

            // Both are stored for AddMeasurementDetails and checkAndCreateUtilityLocatorData,
            // which run inside this method and add to the same panel.
            uiPanel = panel;
            uiFactory = UIFactory;

            //point info
            etPointName = UIFactory.CreatePointNameEditControl();
            etPointName.ValueWidthType = UIControlWidthType.LabelWidth;
            string _nextPointName = (SaveObjectWorkflowArgs.LastPointName.Value).ToString();
            // Adjusts the name by ref if it already exists in the job's points table; the boolean
            // result is ignored here, whereas OnValidateData treats true as a changed name.
            AddPointToDBWorkflow.FindUniqueConcatenatedPointName(ref _nextPointName, ProjectDB.POINTS_TABLE, (string)GetData(BaseWorkflowArgs.Job_Identifier));
            etPointName.ValueText = Notelib.NLSmartString.FromFixedText(_nextPointName);
            // Limits typed point names to 15 characters.
            etPointName.MaxLength = 15;
            etPointName.LabelText = SCS900Strings.Lbl_PointName;
            etPointName.RefreshDisplay();
            panel.AddControl(etPointName);

            etPointCode = UIFactory.CreatePointCodeEditControl();
            etPointCode.ValueWidthType = UIControlWidthType.LabelWidth;
            etPointCode.ValueText = SaveObjectWorkflowArgs.LastPointCode.Value;
            etPointCode.LabelText = SCS900Strings.Lbl_PointCode;
            etPointCode.RefreshDisplay();

            // The selected favorite code decides both whether the code field is locked and which
            // point types are offered.
            NLSmartString _code = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;

            if (!_code.IsEmpty())
            {
                FxlCode _fxlCode ;
                // Only a code found in the FXL file as a point feature code is preset and locked;
                // a code that is not found or is a line code leaves the saved code editable.
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(_code.ToString(), out _fxlCode)
                    && (_fxlCode != null)
                    && _fxlCode.IsPointFeatureCode())
                {
                    etPointCode.ValueText = _code;
                    // disable it when we have default text in this control
                    etPointCode.Enabled = false;
                }
            }
            else
            {
                // With no favorite code and the road default-input setting on, the name field
                // leaves the tab order and focus goes to the code field at the end of panel
                // creation.
                if (StakeoutRoadSettingWorkflowArgs.RoadDefaultPointInput.BoolValue)
                {
                    etPointName.TabStop = false;
                }
            }
            panel.AddControl(etPointCode);

            //default values for cbPointType.
            cbPointType = UIFactory.CreateComboBoxControl();
            cbPointType.WidthType = UIControlWidthType.LabelWidth;
            panel.AddControl(cbPointType);
            cbPointType.LabelText = SCS900Strings.Lbl_PointType;


            // Fills the combo from the selected code's allowed types and reselects the saved type
            // only when it appears in that list; otherwise the combo keeps its default selection.
            foreach (PointType ptype in EnumeratePointTypesForSelectedCode())
            {
                cbPointType.AddItem(ptype);
                if (SaveObjectWorkflowArgs.LastPointType.IsValid
                    && SaveObjectWorkflowArgs.LastPointType.IntValue == (int)ptype.Value)
                {
                    cbPointType.SelectedItem = ptype;
                }
            }

            // Repeats the FXL lookup; for a point feature code the list holds exactly one type, so
            // the combo is locked on it.
            if (!_code.IsEmpty())
            {
                FxlCode _fxlCode;
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(_code.ToString(), out _fxlCode)
                    && (_fxlCode != null)
                    && _fxlCode.IsPointFeatureCode())
                {

                    // disable it when we have default text in this control
                    cbPointType.Enabled = false;
                }
            }

            // Offset
            if (StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue)
            {
                etAppliedOffset = UIFactory.CreateEditableTextControl(true);
                etAppliedOffset.ValueText = SaveObjectWorkflowArgs.LastPointOffset.ValueWithUnit;
                etAppliedOffset.ValueWidthType = UIControlWidthType.Expand;
                cbAppliedOffsetType = UIFactory.CreateComboBoxControl();
                cbAppliedOffsetType.AddItem(SCS900Strings.Lbl_VOffset);
                cbAppliedOffsetType.AddItem(SCS900Strings.Lbl_Elevation);
                // Restores the saved option as an index, 0 for VOffset and 1 for Elevation.
                cbAppliedOffsetType.SelectedIndex = SaveObjectWorkflowArgs.LastPointOffsetOption.IntValue;
                cbAppliedOffsetType.WidthType = UIControlWidthType.PreferredWidth;
                IGCStaticTextControl appliedOffsetLabel = UIFactory.CreateStaticTextControl();
                appliedOffsetLabel.StaticTextLabel = SCS900Strings.Lbl_VerticalOffset;
                IGCCompoundControl appliedOffsetControl = UIFactory.CreateCompoundControl();
                appliedOffsetControl.AddLeftControl(appliedOffsetLabel);
                appliedOffsetControl.AddRightControl(cbAppliedOffsetType);
                // The combo and the offset text box share the right side of one row, combo first.
                appliedOffsetControl.AddRightControl(etAppliedOffset);
                panel.AddControl(appliedOffsetControl);
            }
            else
            {
                etAppliedOffset = null;
                cbAppliedOffsetType = null;
            }

            //Show every time
            cbDisplayEveryTime = UIFactory.CreateComboBoxControl();
            cbDisplayEveryTime.WidthType = UIControlWidthType.LabelWidth;
            panel.AddControl(cbDisplayEveryTime);
            cbDisplayEveryTime.LabelText = SCS900Strings.Lbl_ShowEveryTime;
            cbDisplayEveryTime.AddItem(new YesNoFormatWrapper(true));
            cbDisplayEveryTime.AddItem(new YesNoFormatWrapper(false));
            // Maps the saved flag to the yes/no order above: true selects index 0, false selects
            // index 1.
            cbDisplayEveryTime.SelectedIndex = SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue ? 0 : 1;

            #region "Utility Locator Data"

            // Utility locator rows are added after all the point fields, so they appear below the
            // show-every-time combo.
            AddMeasurementDetails();
            

            #endregion

            // Focus and refresh apply only when no favorite code locked the code field and default
            // point input is enabled.
            if (_code.IsEmpty())
            {
                if (StakeoutRoadSettingWorkflowArgs.RoadDefaultPointInput.BoolValue)
                {
                    etPointCode.Focus();
                    RefreshPanelDisplay();
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the workflow's feature data and casts it directly to BaseMeasureFeature, so it
        /// requires that type. It adds nothing unless radio detection is handled and raw radio data
        /// exists; otherwise it adds the divider and then the locator rows.
        /// </summary>
        protected void AddMeasurementDetails()
        {
            IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
            if (!((BaseMeasureFeature)feature).ShouldHandleRadioDetection)
                return;
            if (((BaseMeasureFeature)feature).m_utilityLocatorData.sRawRadioData == null)
                return;

            JOB_UTILITY_LOCATOR_DATA utilityLocatorData = ((BaseMeasureFeature)feature).m_utilityLocatorData;
            IGCBitmapControl _bitmapControl = checkAndCreateBitmap();
            uiPanel.AddControl(_bitmapControl);

            checkAndCreateUtilityLocatorData(utilityLocatorData);
        }

        /// <summary>
        /// Stores the typed name first, so the uniqueness and validity checks read the current
        /// text. If the name is taken, the helper's replacement is stored, shown in the field and
        /// reported, and validation fails, so the user must confirm the suggestion on a second
        /// attempt. All other values are written back only after both name checks pass.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = NLSmartString.Empty;
            string _nextPointName = null;
            bool _success = false;
            NLSmartString _ret;
            SetParamValue(SaveObjectWorkflowArgs.LastPointName, etPointName.ValueText);

            _nextPointName = SaveObjectWorkflowArgs.LastPointName.StringValue;
            // A true result means the typed name already existed and _nextPointName now holds a
            // different one.
            if (AddPointToDBWorkflow.FindUniqueConcatenatedPointName(ref _nextPointName, ProjectDB.POINTS_TABLE, (string)GetData(BaseWorkflowArgs.Job_Identifier)))
            {
                _ret = Notelib.NLSmartString.FromFixedText(_nextPointName);
                SetParamValue(SaveObjectWorkflowArgs.LastPointName, _ret);
                etPointName.ValueText = _ret;
                errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(_ret);
                return false;
            }

            // The second check runs on the name as typed, because a changed name would already
            // have returned above.
            if (!SCS900ShapeObjectDB.Instance.IsValidPointName(SaveObjectWorkflowArgs.LastPointName.StringValue, true))
            {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
                return false;
            }

            // Compares the display text of the selected wrapper with the Yes string; any other
            // selection saves false.
            if (cbDisplayEveryTime.SelectedItem.ToSmartString() == SCS900Strings.Value_Yes)
                _success = true;
            SetBoolParamValue(SaveObjectWorkflowArgs.ShowEveryTimePoint, _success);

            // These null checks correspond to the offset row being disabled in OnCreatePanel.
            if (etAppliedOffset != null)
                SetParamValue(SaveObjectWorkflowArgs.LastPointOffset, etAppliedOffset.ValueText);

            if (cbAppliedOffsetType != null)
                SetIntParamValue(SaveObjectWorkflowArgs.LastPointOffsetOption, cbAppliedOffsetType.SelectedIndex);

            // Uses the selected item as a PointType, so the combo must hold a PointType selection
            // at this point.
            SetIntParamValue(SaveObjectWorkflowArgs.LastPointType, (int)(cbPointType.SelectedItem as PointType).Value);
            SetParamValue(SaveObjectWorkflowArgs.LastPointCode, etPointCode.ValueText);
            return true;
        }

        /// <summary>
        /// Runs lazily as an iterator. An empty code, a code not found in the FXL file and a code
        /// that is not a point feature code all yield every entry of m_pointTypes. A point feature
        /// code yields one type: REGULAR_CONTROL_POINT when the code is in the surface, otherwise
        /// PLAIN_CONTROL_POINT.
        /// </summary>
        internal IEnumerable<PointType> EnumeratePointTypes(NLSmartString pointCode)
        {
            if (pointCode.IsEmpty())
            {
                foreach (PointType ptype in SaveObjectWorkflowArgs.m_pointTypes)
                {
                    yield return ptype;
                }
                yield break;
            }

            FxlCode _fxlCode;
            if ((SCS900ShapeObjectDB.Instance.GetFxlFile()).FindCode(pointCode.ToString(), out _fxlCode)
                && _fxlCode != null)
            {
                if (_fxlCode.IsPointFeatureCode())
                {
                    if (_fxlCode.IsCodeInSurface())
                    {
                        //It can be shot as regular control point or design point
                        yield return new PointType(jobPointRecType.REGULAR_CONTROL_POINT);
                    }
                    else
                    {
                        //It can only be control point
                        yield return new PointType(jobPointRecType.PLAIN_CONTROL_POINT);
                    }
                }
                else
                {
                    foreach (PointType ptype in SaveObjectWorkflowArgs.m_pointTypes)
                    {
                        yield return ptype;
                    }
                }
            }
            else
            {
                foreach (PointType ptype in SaveObjectWorkflowArgs.m_pointTypes)
                {
                    yield return ptype;
                }
            }
        }
        /// <summary>
        /// Records object type 0 in the args when the panel's action runs, and always reports
        /// success.
        /// </summary>
        protected override bool OnAction()
        {
            SetIntParamValue(SaveObjectWorkflowArgs.LastObjectType, 0);
            return true;
        }

        /// <summary>
        /// Reads the favorite code at enumeration time, the same selection OnCreatePanel uses to
        /// lock the code field.
        /// </summary>
        internal IEnumerable<PointType> EnumeratePointTypesForSelectedCode()
        {
            return EnumeratePointTypes(FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value);
        }

        /// <summary>
        /// The menu label for points serves as the task's display name.
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Menu_Point; }
        }
    }
}
