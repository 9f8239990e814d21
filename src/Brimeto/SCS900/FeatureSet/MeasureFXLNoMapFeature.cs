/*
 * Replaces the map of the FXL measuring feature with a code list that covers the map area, with a
 * filter dropdown above it, for point or line measuring. AddMapFrames builds the control, fills
 * the dropdown from the FXL file's categories and groups, and fills the list through GetFxlCodes.
 * Choosing a filter saves the filter type and group to FxlFavoriteEditWorkflowArgs, then rebuilds
 * the dropdown, the code list and the left bars. m_bUpdatingFilter is shared state that stops this
 * rebuild from starting again while the dropdown is being refilled. Clicks in the list and on
 * favorite buttons keep both in step and write the code attribute to the FXL file. OnFxlSettings
 * switches to the map-based feature and copies the measuring state across.
 */
using System;
using System.Linq;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.UI;

#pragma warning disable 0618

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// DT: No Map & Select FXL code
    /// </summary>
    public partial class MeasureFXLNoMapFeature : MeasureFXLMapFeature
    {
        #region "Fields/Properties"

        /// <summary>
        /// Created in AddMapFrames and disposed and set to null in RemoveMapFrames; every method
        /// that uses it dereferences it without a null check, so they must run while the map frames
        /// exist.
        /// </summary>
        protected IGCFxlCodeListEditControl m_FxlCodeListControl;

        /// <summary>
        /// Set to true around InitFxlGroups and UpdateFxlCodes so that ChangeFxlFilter returns at
        /// once if setting the dropdown's selection raises OnSelectedItemChanged during a refill.
        /// </summary>
        private bool m_bUpdatingFilter;
        private bool m_bFilterInitialized;

        #endregion

        public MeasureFXLNoMapFeature(bool bMeasurePoint) : base(bMeasurePoint)
        {
        }

        /// <summary>
        /// Each constructor flag maps to one of two feature IDs: true gives the point method and
        /// false gives the line method.
        /// </summary>
        public override FEATURE_TYPE FeatureID
        {
            get
            {
                switch (m_bMeasurePoint ? 1 : 0)
                {
                    case 1:
                        return FEATURE_TYPE.DT_MEASURE_FXL_NO_MAP_POINT_METHOD;
                    default:
                        return FEATURE_TYPE.DT_MEASURE_FXL_NO_MAP_LINE_METHOD;
                }
            }
        }

        public override bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess)
        {
            return base.PreHandleActivate(pPreviousMode, out bSuccess);
        }


        #region "FXL Functions"

        /// <summary>
        ///Create FXL bitmap button, used for initialization
        /// </summary>
        protected override IGCBitmapButtonControl CreateFxlSettingsBitmapControl()
        {
            // The callback field is passed by ref, so the factory can assign the delegate that
            // OnFxlSettings later invokes before it switches modes.
            return m_UIFactory.CreateFxlSettings1BitmapControl(ref m_SetFxlSettingButtonPressed);
        }

        /// <summary>
        /// AddMapFrames
        /// </summary>
    	protected override void AddMapFrames()
        {
            base.AddMapFrames();

            // Create a new FXL Code List Edit Control and add it to the mainform.
            m_FxlCodeListControl = m_UIFactory.CreateFxlCodeListEditControl();

            // Set up the code list filter dropdown control.
            IGCComboBoxControl filterComboBox = m_FxlCodeListControl.GetCodeFiltertComboBox();
            filterComboBox.LabelText = Brimeto.SCS900.Resources.SCS900Strings.Label_FXL_Code_Filter;
            filterComboBox.WidthType = UIControlWidthType.TUCOWT_50_PERCENT;

            // The control stays hidden while it is filled and wired up, and is shown at the end of
            // this method.
            m_FxlCodeListControl.Visible = false;
            m_mainForm.AddMapCoverControl(m_FxlCodeListControl);
            // List clicks select a code, and list drags move over or drop onto the favorite bar
            // kept in m_leftToolBarForFxl.
            m_FxlCodeListControl.ClickFxlButton += ClickFxlListCode;
            m_FxlCodeListControl.DropFxlButton += DropFxlListButton;
            m_FxlCodeListControl.DragFxlButton += DragFavoriteFxlButton;

            // The dropdown and code list are filled only while m_bFilterInitialized is false, and
            // the update guard is raised around the fill.
            if (!m_bFilterInitialized)
            {
                m_bUpdatingFilter = true;
                InitFxlGroups();
                UpdateFxlCodes();
            }
            // Cleared on both paths, so the filter handler registered below is never blocked by a
            // flag left set.
            m_bUpdatingFilter = false;

            // Register to events
            m_FxlCodeListControl.GetCodeFiltertComboBox().OnSelectedItemChanged += OnFilterComboBoxSelectedItemChanged;
            // The handlers are attached only after the first fill, so building the dropdown here
            // cannot call ChangeFxlFilter.
            m_FxlCodeListControl.GetCodeListButton().Click += OnCodeListEditButtonClicked;

            m_FxlCodeListControl.Visible = true;
        }

        /// <summary>
        /// Clear items in comboBox first, then add three types of group into the comboBox.
        /// </summary>
        private void InitFxlGroups()
        {
            // Rebuilds the dropdown from scratch and reselects the entry whose type and name match
            // the last saved favorite type and group.
            IGCComboBoxControl filterComboBox = m_FxlCodeListControl.GetCodeFiltertComboBox();
            SCS900ShapeObjectDB shapeObjectDB = SCS900ShapeObjectDB.Instance;

            // Initialize the drop-down box
            NLSmartString lastGroupSaved = FxlFavoriteEditWorkflowArgs.GetLastFavoriteGroup();
            FXLFILE_FILTER lastFavoriteType = FxlFavoriteEditWorkflowArgs.GetLastFavoriteType();
            filterComboBox.RemoveAll();
            filterComboBox.Enabled = true;
            // Stays -1 when no entry matches the saved type and name, which leaves the dropdown
            // with no selection.
            int iSelectIndex = -1;

            //-All codes option
            int ixOption = filterComboBox.AddItem(new FilterChoice(FXLFILE_FILTER.FXL_FILTER_ALL,
                                                               FxlFavoriteEditWorkflowArgs.GetDisplayGroupName(FxlFavoriteEditWorkflowArgs.AllFxlGroup)), false, false, true);
            // "All" is chosen when no group was saved or the saved type is All; a later category
            // or group match would override this index.
            if (lastGroupSaved.IsEmpty() || lastFavoriteType == FXLFILE_FILTER.FXL_FILTER_ALL)
                iSelectIndex = ixOption;

            //-Categories
            for (int ct = 0; ct < shapeObjectDB.GetFxlFile().m_CategoryGroupList.Count(); ct++)
            {
                FxlGroup fxlCategoryGroup  = shapeObjectDB.GetFxlFile().m_CategoryGroupList[ct];
                if (!string.IsNullOrEmpty(fxlCategoryGroup.m_sGroupName))
                {
                    bool bEnable;
                    // bEnable is true only for the last entry in the category list. For example,
                    // with three categories only the one at index 2 passes true. The All entry
                    // also passes true for this argument, and group entries leave it out.
                    if (ct == shapeObjectDB.GetFxlFile().m_CategoryGroupList.Count() - 1)
                        bEnable = true;
                    else
                        bEnable = false;

                    ixOption = filterComboBox.AddItem(new FilterChoice(FXLFILE_FILTER.FXL_FILTER_CATEGORY,
                        NLSmartString.FromFixedText(fxlCategoryGroup.m_sGroupName)), false, false, bEnable);
                    // Both type and name must match, so a category and a group that share a name
                    // are still told apart by the saved filter type.
                    if (lastFavoriteType == FXLFILE_FILTER.FXL_FILTER_CATEGORY &&
                        lastGroupSaved == NLSmartString.FromFixedText(fxlCategoryGroup.m_sGroupName))
                        iSelectIndex = ixOption;
                }
            }

            //-Local codes
            for (int gp = 0; gp < shapeObjectDB.GetFxlFile().m_GroupLists.Count(); gp++)
            {
                FxlGroup fxlGroup = SCS900ShapeObjectDB.Instance.GetFxlFile().m_GroupLists[gp];

                // Group entries with an empty name get no dropdown entry, just as unnamed
                // categories are skipped above.
                if (string.IsNullOrEmpty(fxlGroup.m_sGroupName))
                    continue; // Not a group, ignore

                ixOption = filterComboBox.AddItem(
                    new FilterChoice(FXLFILE_FILTER.FXL_FILTER_GROUP,
                                 NLSmartString.FromFixedText(fxlGroup.m_sGroupName)), false, false);
                if (lastFavoriteType == FXLFILE_FILTER.FXL_FILTER_GROUP &&
                    lastGroupSaved == NLSmartString.FromFixedText(fxlGroup.m_sGroupName))
                    iSelectIndex = ixOption;
            }

            // Setting the index can raise the selection-changed event, which the update guard in
            // ChangeFxlFilter absorbs.
            filterComboBox.SelectedIndex = iSelectIndex;
        }

        /// <summary>
        /// Save the chosen filter, then rebuild the filter list, the code list and the favorite bar.
        /// </summary>
        private void ChangeFxlFilter()
        {
            // Ignores the selection changes caused by this class's own refills of the dropdown.
            if (m_bUpdatingFilter)
                return;

            WorkflowArgsQuickModifier quickModifier =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
            // The selected item is the FilterChoice added in InitFxlGroups, and it carries both
            // the filter type and the shown group name.
            FilterChoice filterChoice = m_FxlCodeListControl.GetCodeFiltertComboBox().SelectedItem as FilterChoice;
            // The filter type is stored as an int. InitFxlGroups reads it back through
            // GetLastFavoriteType to choose the entry to reselect.
            quickModifier.SetIntValue(FxlFavoriteEditWorkflowArgs.LastFavoriteType, (int)filterChoice.FilterType);
            // The shown name comes from FilterChoice.ToSmartString and goes through
            // GetSavedGroupName before it is stored as the last favorite group.
            quickModifier.SetValue(FxlFavoriteEditWorkflowArgs.LastFavoriteGroup,
                FxlFavoriteEditWorkflowArgs.GetSavedGroupName(m_FxlCodeListControl.GetCodeFiltertComboBox().SelectedItem.ToSmartString()));

            // The saved choice is written first, so the refill below reselects the entry the user
            // just picked.
            m_bUpdatingFilter = true;
            InitFxlGroups();
            UpdateFxlCodes();
            m_bUpdatingFilter = false;

            // The left bars are removed, the FXL favorite bar is destroyed, and then AddLeftBars
            // builds them again, in that order.
            m_mainForm.RemoveAllLeftbars();
            DestroyFxlBar();
            AddLeftBars();
        }

        /// <summary>
        /// Update fxl codes.
        /// </summary>
        private void UpdateFxlCodes()
        {
            // Clear the list
            m_FxlCodeListControl.RemoveAllFxlCodes();

            // Read before the list is cleared and applied again after the refill, so the highlight
            // survives when the code is still in the filtered list.
            NLSmartString selectedCode = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;

            // Get all codes from specified group
            foreach (FxlCode fxlCode in GetFxlCodes())
            {
                // Add to the code list
                m_FxlCodeListControl.AddFxlCode(fxlCode.GetCodeName());
            }

            // Refresh the list so the new items are displayed
            m_FxlCodeListControl.SelectedCode = selectedCode;
            // The buttons are refreshed after SelectedCode is set, so the new items and the
            // highlight appear together.
            m_FxlCodeListControl.RefreshButtons();
        }

        /// <summary>
        /// Dispose the code list control.
        /// </summary>
        protected override void RemoveMapFrames()
        {
            base.RemoveMapFrames();

            // Nulling the field after Dispose makes any later use of the control fail at once
            // instead of touching a disposed control.
            m_FxlCodeListControl.Dispose();
            m_FxlCodeListControl = null;
        }

        /// <summary>
        /// Reset the selected code
        /// </summary>
        protected override void ResetSelectedFxlCode()
        {
          	base.ResetSelectedFxlCode();
    		// The code list highlight is cleared along with the base selection, so the list and
    		// the favorites stay in step.
    		m_FxlCodeListControl.SelectedCode = NLSmartString.Empty;
        }

        /// <summary>
        /// Click the FXL Favorite Code.
        /// </summary>
        /// <param name="button"></param>
        protected override void ClickFxlFavoriteCode(IGCBitmapButtonControl button)
        {
            NLSmartString e = NLSmartString.Empty;
            // A pressed favorite selects its text; releasing it selects the empty code, which
            // clears the selection everywhere.
            NLSmartString codeName = button.Pressed ? button.Text : e;

            // The same code goes to the shared selection, to the list highlight and to the FXL
            // file's code attribute. An empty code is written as an empty string.
            SetSelectedFxlCode(codeName);
            m_FxlCodeListControl.SelectedCode = codeName;

            // Save the changes
            SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(codeName.ToString());
        }

        /// <summary>
        /// Click a code in the code list.
        /// </summary>
        /// <param name="button"></param>
        private void ClickFxlListCode(IGCBitmapButtonControl button)
        {
            NLSmartString codeName = NLSmartString.Empty;
            // The code is read from the list control's SelectedCode, not from the button; when the
            // button is not pressed the empty code deselects.
            if (button.Pressed)
                codeName = m_FxlCodeListControl.SelectedCode;

            // SelectFxlCode also updates the favorite buttons, so a code that is among the
            // favorites shows as pressed there as well.
            SelectFxlCode(codeName);

            // Save the changes
            SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(codeName.ToString());
        }

        /// <summary>
        /// Drag a code of the code list over the favorite bar.
        /// </summary>
        /// <param name="bitmapButton"></param>
        /// <param name="screenPnt"></param>
        private void DragFavoriteFxlButton(IGCBitmapButtonControl bitmapButton, System.Drawing.Point screenPnt)
        {
            // Forwards the drag to the favorite bar so it can show the button being dragged under
            // the screen point.
            m_leftToolBarForFxl.DragButtonToHere(bitmapButton, screenPnt);
        }

        /// <summary>
        /// Drop a code of the code list onto a favorite button.
        /// </summary>
        /// <param name="dragButton"></param>
        /// <param name="screenPnt"></param>
        private void DropFxlListButton(IGCBitmapButtonControl dragButton, System.Drawing.Point screenPnt)
        {
            // The drag preview is cleared first, even when the drop lands on no favorite button.
            m_leftToolBarForFxl.ClearDraggedButton();

            for (int i = 0; i < m_FXLFavoriteButtons.Count; i++)
            {
                IGCBitmapButtonControl button = m_FXLFavoriteButtons[i];

                // The screen point is converted into each button's client coordinates; the first
                // button that contains it takes the drop.
                if (button.ClientRectangle.Contains(button.PointToClient(screenPnt)))
                {
                    // re-enable the button
                    button.Enabled = true;

                    // The favorite copies both the code text and the pressed state, so dropping
                    // the selected code leaves its favorite pressed.
                    button.Text = dragButton.Text;
                    button.Pressed = dragButton.Pressed;

                    // set the favorite name
                    WorkflowArgsQuickModifier quickModifier =
                        WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
                    // Index i links the button's position in m_FXLFavoriteButtons to the favorite
                    // slot key returned by GetFavoriteCode.
                    quickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetFavoriteCode(i), dragButton.Text);

                    // Only one favorite is changed per drop.
                    return;
                }
            }
        }

        /// <summary>
        /// DropFavoriteFxlButton function
        /// </summary>
        /// <param name="bitmapButton"></param>
        /// <param name="screenPnt"></param>
        protected override void DropFavoriteFxlButton(IGCBitmapButtonControl bitmapButton, System.Drawing.Point screenPnt)
        {
            // Captured before the base call because that call can clear the button's text.
            NLSmartString droppedCode = bitmapButton.Text;

            // After the base handler, if the button was emptied and its code was the selected one,
            // the list highlight is cleared as well.
            base.DropFavoriteFxlButton(bitmapButton, screenPnt);

            // The selected code left the favorites - clear the selection of the code list
            if (bitmapButton.Text.IsEmpty() &&
                FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value == droppedCode)
                m_FxlCodeListControl.SelectedCode = NLSmartString.Empty;
        }

        /// <summary>
        /// Set chosen fxl code
        /// Caller: ClickFxlListCode
        /// </summary>
        /// <param name="codeName"></param>
        private void SelectFxlCode(NLSmartString codeName)
        {
            // After the shared selection is set, the favorite whose text equals the code is
            // pressed unless the code is empty, and every other favorite is released.
            SetSelectedFxlCode(codeName);

            // Set appropriate states
            foreach (IGCBitmapButtonControl button in m_FXLFavoriteButtons)
            {
                // update the favor code button
                if (button.Text == codeName)
                    button.Pressed = !codeName.IsEmpty();
                else
                    button.Pressed = false;
            }

            // Update the selected item of the code list control
            m_FxlCodeListControl.SelectedCode = codeName;
        }

        /// <summary>
        /// Switch to the FXL coding feature with map and hand over the measurement state.
        /// </summary>
        protected override void OnFxlSettings()
        {
            // Chooses the map-based point or line feature that matches this feature's measuring
            // mode.
            FEATURE_TYPE measurementMode = m_bMeasurePoint
                                                  ? FEATURE_TYPE.DT_MEASURE_FXL_POINT_METHOD
                                                  : FEATURE_TYPE.DT_MEASURE_FXL_LINE_METHOD;

            // Activate line or point mode - if required, switch the mode
            if (CanChangeMeasureMode(measurementMode))
            {
                // The callback the factory assigned in CreateFxlSettingsBitmapControl runs only
                // when the mode change is allowed.
                if (m_SetFxlSettingButtonPressed != null)
                    m_SetFxlSettingButtonPressed();

                // The button states are read before SwitchMode, while this feature is still the
                // active one.
                bool bOffsetLineButtonPressStatus = GetOffsetLineButtonPressStatus();
                bool bOffsetButtonPressStatus = GetOffsetButtonPressStatus();
                bool bCurvePointButtonPressStatus = GetCurvePointButtonPressStatus();

                // The new feature is cast to MeasureFXLMapFeature and its fields are set directly,
                // so its state is filled in after it has been activated.
                IFeature pMeasureFeature = SwitchMode(measurementMode);
                MeasureFXLMapFeature measureFXLMapFeature = pMeasureFeature as MeasureFXLMapFeature;

                // The branch follows measurementMode: a line target takes the full line state and
                // a point target takes only the reference point and the dialog flags.
                if (!measureFXLMapFeature.m_bMeasurePoint)
                {
                    // Line measurement state
                    measureFXLMapFeature.m_measuredPoints.AddRange(m_measuredPoints);
                    // The line and offset objects below are assigned by reference, so both
                    // features use the same instances; the measured points are appended to the new
                    // feature's list.
                    measureFXLMapFeature.m_line = m_line;
                    measureFXLMapFeature.m_parameterDialogWasShown = m_parameterDialogWasShown;
                    measureFXLMapFeature.m_FXLParameterDialogWasShown = m_FXLParameterDialogWasShown;
                    measureFXLMapFeature.m_closeOnCompletion = m_closeOnCompletion;
                    measureFXLMapFeature.SetOffsetLineButton(bOffsetLineButtonPressStatus);
                    measureFXLMapFeature.m_bMeasureCurvePoint = m_bMeasureCurvePoint;
                    // SetCurvePointButton comes after m_bMeasureCurvePoint is copied, and
                    // SetCurvePointButtonPress below after RangeOffSetButtons, so each button
                    // setup sees the state it needs.
                    measureFXLMapFeature.SetCurvePointButton();
                    measureFXLMapFeature.m_savedOffsetRefLine = m_savedOffsetRefLine;
                    measureFXLMapFeature.m_offsetReferenceLine = m_offsetReferenceLine;
                    measureFXLMapFeature.m_returnLineOffsetSuffix = m_returnLineOffsetSuffix;
                    measureFXLMapFeature.m_offsetLineHelper = m_offsetLineHelper;
                    measureFXLMapFeature.m_1stPointOfOffsetReferenceLine = m_1stPointOfOffsetReferenceLine;
                    measureFXLMapFeature.m_bChooseExistingLine = m_bChooseExistingLine;
                    measureFXLMapFeature.m_isInOffsetMode = m_isInOffsetMode;
                    measureFXLMapFeature.m_previousRawData = m_previousRawData;
                    measureFXLMapFeature.RangeOffSetButtons();
                    measureFXLMapFeature.SetCurvePointButtonPress(bCurvePointButtonPressStatus);
                    measureFXLMapFeature.m_iOffsetLinePointCount = m_iOffsetLinePointCount;
                    // The alignment is activated last, once all copied line and offset state is in
                    // place.
                    measureFXLMapFeature.ActivateAlignment();
                }
                else
                {
                    // Point measurement state
                    measureFXLMapFeature.m_referencePoint = m_referencePoint;
                    measureFXLMapFeature.m_parameterDialogWasShown = m_parameterDialogWasShown;
                    measureFXLMapFeature.m_FXLParameterDialogWasShown = m_FXLParameterDialogWasShown;
                    // Only the offset buttons' pressed state carries over for point measuring.
                    measureFXLMapFeature.SetOffsetButtons(bOffsetButtonPressStatus);
                }
            }
        }

        #region "Feature Base Class"

        /// <summary>
        /// Override to activate fxl code
        /// </summary>
        /// <param name="pPreviousMode"></param>
        /// <returns></returns>
        public override bool Activate(IFeature pPreviousMode)
        {
            bool activated = base.Activate(pPreviousMode);
            return activated;
        }

        /// <summary>
        /// Override to close fxl items
        /// </summary>
        /// <param name="bFromWorkflow"></param>
        /// <returns></returns>
        public override bool Deactivate(bool bFromWorkflow)
        {
            // Temporary objects are removed and the current map frame redrawn before the base
            // deactivation runs.
            RemoveTempObjects();
            // refresh the current mapframe if there is one
            if (_currentMapFrame != null)
                _currentMapFrame.Map.RedrawTemporaryObjects(default(System.Drawing.Rectangle), false);
            return base.Deactivate(bFromWorkflow);
        }
        #endregion

        #region "Event Handlers"
        /// <summary>
        /// OnFilterComboBoxSelectedItemChanged
        /// </summary>
        void OnFilterComboBoxSelectedItemChanged(object sender, EventArgs e)
        {
            ChangeFxlFilter();
        }

        /// <summary>
        /// OnCodeListEditButtonClicked：Click CodeListEditButton to edit favorite fxl codes. 
        /// </summary>
        void OnCodeListEditButtonClicked(object sender, EventArgs e)
        {
            ClickCodeListEditButton();
        }
        #endregion

        /// <summary>
        /// Entry of the code list filter: filter type and group name.
        /// </summary>
        private class FilterChoice : INLFormattableSmartString
        {
            /// <summary>
            /// One dropdown entry: FilterType tells All, category or group apart, and GroupName is
            /// the text shown.
            /// </summary>
            public FXLFILE_FILTER FilterType;
            public NLSmartString GroupName;

            public FilterChoice(FXLFILE_FILTER filterType, NLSmartString groupName)
            {
                FilterType = filterType;
                GroupName = groupName;
            }

            /// <summary>
            /// The dropdown shows this text, and ChangeFxlFilter passes it to GetSavedGroupName
            /// when it saves the filter.
            /// </summary>
            public NLSmartString ToSmartString()
            {
                return GroupName;
            }

            public override string ToString()
            {
                return GroupName.ToString();
            }
        }
    }
    #endregion
        
}
