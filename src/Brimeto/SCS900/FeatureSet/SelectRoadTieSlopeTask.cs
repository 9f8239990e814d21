/*
 * Lets the user choose a tie slope on a road's working cross section. OnInit reads the alignment,
 * the station and the working cross section from the workflow args. It then builds a catch-point
 * model, reusing the one already stored in the args when it can. Map taps, the arrow and
 * plus/minus keys and the drop-down each move the model's working slope, and each then redraws the
 * map objects and resyncs the drop-down. The more-info button runs a nested workflow that can
 * replace the model with a custom tie model. OnAction writes the chosen model back to the args and
 * adjusts the tie flags.
 */
using System;
using System.Linq;

using Brimeto.Notelib;

using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSetUtil;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using FrBase = Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
  public class SelectRoadTieSlopeTask : BasicSelectRoadTask
  {
    /// <summary>
    /// Station read from RoadSelectedStation in OnInit.
    /// </summary>
    double m_takeOffStartStation;
    /// <summary>
    /// Alignment read from the args in OnInit.
    /// </summary>
    IGCAlignment m_alignment;
    /// <summary>
    /// Working cross section, assigned only when InitWorkingCrossSection succeeds; the model, the
    /// map and the Sloe-slope checks below all read it.
    /// </summary>
    public IGCXSection m_crossSection;
    IGCStaticTextControl            _staticMessage1_Control;
    IGCStaticTextControl            _staticMessage2_Control;
    IGCDropDownMenuControl          _slopeCombo_Control;
    IGCBitmapButtonControl          _btnMoreSlopeInfo_Control;
    RoadStakeCatchPointObjModel _roadPointModel;

    /// <summary>
    /// Hides the on-screen keyboard in WVGA UI mode and shows it otherwise.
    /// </summary>
    protected override bool ShouldShowKeyboard 
    { 
      get 
      { 
        return GetUIFactory().Application.IsWVGAUIMode ? false : true; 
      }
    }
    
    protected override Framework.Map.eMapViewMode InitMapMode { get { return Framework.Map.eMapViewMode.BirdEyeViewShowCrossSections;} }
    /// <summary>
    /// Two top rows: the first holds the task title and the slope drop-down, the second holds the
    /// slope values text and the more-info button.
    /// </summary>
    protected override int NumberOfTopControls { get { return 2; } }

    public override Brimeto.Notelib.NLSmartString TaskName {get{return SCS900Strings.Lbl_SelectTieSlope;}}

    #region Initialization methods

    public SelectRoadTieSlopeTask(Framework.Workflow.IWorkflowArgs args) : base(args)
    {
    }
    private RoadStakeCatchPointObjModel RoadStakeCatchPointModel
    {
        get { return _roadPointModel; }
        set { _roadPointModel = value; }
    }

    /// <summary>
    /// Fails when the args hold no working cross section. It also fails when no tie source exists:
    /// neither the outer-segment-as-tie flag nor the custom-tie flag is set, and the section has no
    /// Sloe slopes.
    /// </summary>
    private bool InitWorkingCrossSection()
    {
        var workingCrossSection = GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadWorkingXSection) as IGCXSection;
        if (workingCrossSection == null) return false;

        var isSloeSelectedAsTie = FrBase.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue ||
            FrBase.StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie.BoolValue ||
            workingCrossSection.GetSlopes(XSegmentType.Sloe).Any();
        if (!isSloeSelectedAsTie)
            return false;

        m_crossSection = workingCrossSection;
        return true;
    }

    /// <summary>
    /// A fresh model for m_crossSection is built when the args hold none, or when
    /// CreateNewStakeoutRoadModel on the stored one does not yield a RoadStakeCatchPointObjModel.
    /// Otherwise that derived model is used. Returns true in every case.
    /// </summary>
    private bool InitRoadPointObjModel()
    {
        RoadStakeCatchPointModel = null;
        var stakoutCatchPointRoadModel =
            base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints) as RoadStakeCatchPointObjModel;
        if (stakoutCatchPointRoadModel == null)
        {
            RoadStakeCatchPointModel = new RoadStakeCatchPointObjModel(m_crossSection);
        }
        else
        {
            var roadStakeCatchPointObjModel =
                stakoutCatchPointRoadModel.CreateNewStakeoutRoadModel(m_crossSection) as RoadStakeCatchPointObjModel;
            if (roadStakeCatchPointObjModel == null)
            {
                RoadStakeCatchPointModel = new RoadStakeCatchPointObjModel(m_crossSection);
            }
            else
            {
                RoadStakeCatchPointModel = roadStakeCatchPointObjModel;
            }
        }

        // Passes true only when the outer segment is to act as tie and the section has no Sloe
        // slopes of its own; any other combination passes false.
        if (FrBase.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue &&
            m_crossSection.GetSlopes(XSegmentType.Sloe).Count<IXSectionSlope>() == 0)
        {
            RoadStakeCatchPointModel.CreateUserDefinedTieSlopes(true);
        }
        else
        {
            RoadStakeCatchPointModel.CreateUserDefinedTieSlopes(false);
        }
        return true;
    }

    #endregion
    #region Process of handling user input

    /// <summary>
    /// The combo's item order matches GetSlopes, as OnUpdateFirstTopControl fills it, so the
    /// selected index maps straight onto a slope.
    /// </summary>
    void OnNewComboBoxValue(object sender, EventArgs e)
    {
        if (RoadStakeCatchPointModel == null)
            return;

        RoadStakeCatchPointModel.SelectObjectFromList(((IGCComboBoxControl)_slopeCombo_Control).SelectedIndex);
        UpdateXSectionObjects();
        UpdateSlopeDropListControl();
    }

    #endregion
    #region Message handling stuff

    /// <summary>
    /// Wraps the current working slope in a custom-tie model and runs the
    /// deSelectRoadStakingObjectWorkflowArgs workflow on it. On success, the model that workflow
    /// leaves in its args replaces this task's model. On failure, only the temporary model's
    /// SelectNode is cleared. Either way, the map is then reset to m_crossSection and the controls
    /// are refreshed.
    /// </summary>
    void OnValidateStakeDefinedSlope(object sender, EventArgs e)
    {
        var customTieModel = new RoadStakeCatchPointCustomTieObjModel(
            RoadStakeCatchPointModel.WorkingSlope, RoadStakeCatchPointModel.WorkingXSection);
        customTieModel.SetCustomTieSlope(RoadStakeCatchPointModel.WorkingSlope);

        var workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.deSelectRoadStakingObjectWorkflowArgs);
        workflow.Args.SetData(
            FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints,
            customTieModel);

        var inputResult = ExecuteWorkflow(workflow);
        if (inputResult)
        {
            var roadStakeCatchPointCustomTieModel =
                (RoadStakeCatchPointCustomTieObjModel)(workflow.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints) as
                IStakeoutRoadCatchPointModel);

            if (roadStakeCatchPointCustomTieModel != null)
            {
                RoadStakeCatchPointModel = roadStakeCatchPointCustomTieModel;
                // SelectNode is cleared on whichever custom-tie model survives, so node selection
                // does not carry back into this task.
                roadStakeCatchPointCustomTieModel.SelectNode = false;
            }
        }
        else
        {
            customTieModel.SelectNode = false;
        }

        var mapControl = CurrentMapControl.Map as IGCXSectionMap;
        if (mapControl == null)
            return;
        // Puts the task's own cross section back on the map after the nested workflow.
        mapControl.SetXSection(m_crossSection);

        if (RoadStakeCatchPointModel == null)
            return;
        UpdateXSectionObjects();

        var topControls = new TopControlType[1];
        UpdateTopControls(topControls);
        UpdateSlopeDropListControl();
    }

    /// <summary>
    /// Adds the model's cross-section map objects to the temporary map database; nothing is added
    /// while there is no model.
    /// </summary>
    protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
    {
        if (RoadStakeCatchPointModel != null)
        {
            foreach (IMapObject mapObj in RoadStakeCatchPointModel.GetXSectionMapObjects(null, CurrentUIFactory, true))
            {
                mapTempDB.AddTempObject(mapObj);
            }
        }
    }

    /// <summary>
    /// Shows m_crossSection, clears the current location and zooms to the section's base extents
    /// with a 0.125 border adjustment. On first map init along the Defined path, the
    /// custom-without-slope and outer-segment-as-tie cases also reset the working slope and queue
    /// an info prompt.
    /// </summary>
    protected override void OnInitMap(IGCMap map)
    {
        IGCXSectionMap xSectMap = map as IGCXSectionMap;
        if (xSectMap == null)
            return;
        xSectMap.SetXSection(m_crossSection);

        CurrentMapControl.Map.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
        NLExtents extents = m_crossSection.GetBaseXSectionExtent();
        extents.AdjustBorder(0.125);
        CurrentMapControl.Map.ZoomRect(extents);

        var option =
            (FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp)
            FrBase.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;
        var stakoutCatchPoints =
            (RoadStakeCatchPointObjModel)(base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints) as IStakeoutRoadCatchPointModel);

        // IsMapInitialized limits this block to the first init, so later map refreshes keep the
        // user's choice.
        if (!IsMapInitialized &&
            (FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadPathOption) ==
                FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.Defined)
        {
            // True when discovery is Custom but no working slope has been picked yet, either
            // because the args hold no catch-point model or because it has no working slope.
            var customWithoutSlope = option == FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.Custom &&
                                     (stakoutCatchPoints == null || stakoutCatchPoints.WorkingSlope == null);
            if ((customWithoutSlope || FrBase.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue) &&
                m_crossSection.GetSlopes(XSegmentType.Sloe).Count<IXSectionSlope>() > 0)
            {
                if (RoadStakeCatchPointModel != null)
                {
                    // Rebuilds the user tie slopes without the outer segment, since real Sloe
                    // slopes exist, and drops any preselected working slope.
                    RoadStakeCatchPointModel.CreateUserDefinedTieSlopes(false);
                    RoadStakeCatchPointModel.ClearWorkingSlope();
                }

                var controlArg = CurrentMapControl as System.Windows.Forms.Control;
                if (controlArg != null)
                {
                    // Reading Handle makes Windows Forms create the control's window handle if it
                    // does not exist yet. The message is then posted through BeginInvoke, so it
                    // runs after OnInitMap returns.
                    IntPtr intPtr = controlArg.Handle;
                    ((IGCUIControl)CurrentMapControl).BeginInvoke(new EventHandler(OnInitMapHandler));
                }
            }
        }

        if (RoadStakeCatchPointModel != null)
            UpdateXSectionObjects();
    }

    /// <summary>
    /// Selects the slope nearest the tapped location. The pick tolerance is 25 device units on the
    /// platform named "BrimetoWindowsWindowsCEPlatform" and 20 elsewhere, converted to view
    /// distance. handled is set only when a model exists.
    /// </summary>
    protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
    {
        if (RoadStakeCatchPointModel != null)
        {
            int result = String.Compare(Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.PlatformInternalName, "BrimetoWindowsWindowsCEPlatform");
            if (result == 0)
                RoadStakeCatchPointModel.SelectObjectOnNewMousePosition(loc, SelectionRoadObjType.Slope, CurrentMapControl.DeviceDistanceToView(25));
            else
                RoadStakeCatchPointModel.SelectObjectOnNewMousePosition(loc, SelectionRoadObjType.Slope, CurrentMapControl.DeviceDistanceToView(20));
            UpdateXSectionObjects();
            UpdateSlopeDropListControl();
            handled = true;
        }
    }

    /// <summary>
    /// Plus acts as the right key and minus as the left key.
    /// </summary>
    protected override void OnKeyPlus(System.Windows.Forms.KeyEventArgs e)
    {
        OnRightButton(e);
    }

    protected override void OnKeyMinus(System.Windows.Forms.KeyEventArgs e)
    {
        OnLeftButton(e);
    }

    /// <summary>
    /// With RoadStationOrientation 0, the left key selects the previous slope; any other value
    /// reverses this. The right key mirrors it. e.Handled is set even when there is no model.
    /// </summary>
    protected override void OnLeftButton(System.Windows.Forms.KeyEventArgs e)
    {
        if (RoadStakeCatchPointModel != null)
        {
            if (FrBase.StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == 0)
            { 
                RoadStakeCatchPointModel.SelectPreviousObject(SelectionRoadObjType.Slope);
            }
            else
            {
                RoadStakeCatchPointModel.SelectNextObject(SelectionRoadObjType.Slope);
            }

            UpdateXSectionObjects();
            UpdateSlopeDropListControl();
        }
        e.Handled = true;
    }

    protected override void OnRightButton(System.Windows.Forms.KeyEventArgs e)
    {
        if (RoadStakeCatchPointModel != null) 
        {
            if (FrBase.StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == 0)
            {
                RoadStakeCatchPointModel.SelectNextObject(SelectionRoadObjType.Slope);
            }
            else
            {
                RoadStakeCatchPointModel.SelectPreviousObject(SelectionRoadObjType.Slope);
            }

            UpdateXSectionObjects();
            UpdateSlopeDropListControl();
        }
        e.Handled = true;
    }

    protected override void OnCancel()
    {
    }

    #endregion
    #region override methods from WorkflowObject

    #region Update methods

    /// <summary>
    /// Finds the position of the working slope in GetSlopes order, or 0 if there is no working
    /// slope or it is not in the list. For example, with slopes A, B, C and working slope B, the
    /// index is 1. It then rebuilds only the first top row. The model is read without a null check;
    /// every caller checks it first.
    /// </summary>
    protected void UpdateSlopeDropListControl()
    {
      int selIndex = 0;
      int index = 0;
      foreach (IXSectionSlope segment in RoadStakeCatchPointModel.GetSlopes())
      {
        if (RoadStakeCatchPointModel.WorkingSlope != null &&
          RoadStakeCatchPointModel.WorkingSlope == segment)
          selIndex = index;
        index++;
      }
      ((IGCComboBoxControl)_slopeCombo_Control).SelectedIndex = selIndex;

      var topControls = new TopControlType[1];
      topControls[0] = TopControlType.FirstTopControl;
      UpdateTopControls(topControls);
    }

    /// <summary>
    /// The title and combo are created once. OnNewComboBoxValue is subscribed only at creation, so
    /// repeat calls add no extra handlers. The combo items are cleared and refilled from slope
    /// names on every call, and the selection is set by the same index search as
    /// UpdateSlopeDropListControl.
    /// </summary>
    protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      if (_staticMessage1_Control == null)
      {
        _staticMessage1_Control = UIFactory.CreateStaticTextControl();
        _staticMessage1_Control.StaticText = TaskName;
        _staticMessage1_Control.HasBorder = false;
      }
      topControl.AddLeftControl(_staticMessage1_Control);
      if (_slopeCombo_Control == null )
      {
        _slopeCombo_Control = UIFactory.CreateDropDownMenuControl();
        _slopeCombo_Control.TextDisplayPositionType = TextDisplayPositionType.AtBottom;
        ((IGCComboBoxControl)_slopeCombo_Control).OnSelectedItemChanged +=
          new EventHandler(OnNewComboBoxValue);
      }
      
      ((IGCComboBoxControl)_slopeCombo_Control).RemoveAll();
      if (RoadStakeCatchPointModel != null)
        foreach (IXSectionSlope segment in RoadStakeCatchPointModel.GetSlopes())
          ((IGCComboBoxControl)_slopeCombo_Control).AddItem(segment.Name);
      int selIndex = 0;
      int index = 0;
      if (RoadStakeCatchPointModel != null)
        foreach (IXSectionSlope segment in RoadStakeCatchPointModel.GetSlopes())
        {
          if (RoadStakeCatchPointModel.WorkingSlope != null &&
            RoadStakeCatchPointModel.WorkingSlope == segment)
            selIndex = index;
          index++;
        }
      ((IGCComboBoxControl)_slopeCombo_Control).SelectedIndex = selIndex;
      topControl.AddRightControl(_slopeCombo_Control);
    }

    /// <summary>
    /// The text and button are created once, and the Click handler is subscribed only at creation.
    /// The text shows the ahead and behind slope values, and any side the model leaves null is
    /// shown as NL_MISSING_SMARTSTRING.
    /// </summary>
    protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      if (_staticMessage2_Control == null)
      {
        _staticMessage2_Control = UIFactory.CreateStaticTextControl();
        _staticMessage2_Control.HasBorder = false;
      }
 
      if (_btnMoreSlopeInfo_Control == null)
      {
        _btnMoreSlopeInfo_Control = UIFactory.CreateBitmapButtonControl(UIBitmapButton.BTN_MOREINFO);
        _btnMoreSlopeInfo_Control.Click += new EventHandler(OnValidateStakeDefinedSlope);
      }
      if (RoadStakeCatchPointModel == null)
      {
        _staticMessage2_Control.StaticText = NLConstants.NL_MISSING_SMARTSTRING;
      }
      else
      {
        // Set the text based on two slopes state. 
        NLSmartString aheadSlopeInfo, behindSlopeInfo;
        RoadStakeCatchPointModel.GetSlopeText(out aheadSlopeInfo, out behindSlopeInfo);
        if (aheadSlopeInfo != null &&
            behindSlopeInfo != null)
        {
          _staticMessage2_Control.StaticText =
            SCS900Strings.Lbl_TieSlopeValuesFormat(aheadSlopeInfo, behindSlopeInfo);
        }
        else if (aheadSlopeInfo != null)
        {
          _staticMessage2_Control.StaticText =
            SCS900Strings.Lbl_TieSlopeValuesFormat(aheadSlopeInfo, NLConstants.NL_MISSING_SMARTSTRING);
        }
        else if (behindSlopeInfo != null)
        {
          _staticMessage2_Control.StaticText =
            SCS900Strings.Lbl_TieSlopeValuesFormat(NLConstants.NL_MISSING_SMARTSTRING, behindSlopeInfo);
        }
        else
        {
          _staticMessage2_Control.StaticText = NLConstants.NL_MISSING_SMARTSTRING;
        }
      }

      topControl.AddLeftControl(_staticMessage2_Control);
      topControl.AddRightControl(_btnMoreSlopeInfo_Control);
    }

    #endregion

    #region Initialization methods

    /// <summary>
    /// Order matters: the working cross section must be set before the model is built, because the
    /// model is constructed from m_crossSection. If either step fails, the rest of OnInit is
    /// skipped and the model stays null.
    /// </summary>
    protected override void OnInit()
    {
      var alignment = base.Args.GetData(
        FrBase.StakeoutRoadSettingWorkflowArgs.RoadIGCAlignment) as IGCAlignment;
      m_alignment = alignment;

      var takeOffStartStation = FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;
      m_takeOffStartStation = takeOffStartStation;

      if (!InitWorkingCrossSection())
            return;

      if (!InitRoadPointObjModel())
            return;   

      if ((FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadPathOption) ==
                          FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.Defined)
      {
            // On the Defined path, when the outer segment is flagged as tie but real Sloe slopes
            // exist, the Cancel button is hidden.
            if (FrBase.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue && m_crossSection.GetSlopes(XSegmentType.Sloe).Count() > 0)
                ShowCancelButton(false);
      }
    }

    #endregion
    #region Action related methods

      /// <summary>
      /// Only the button is disposed; the text controls and combo references are just dropped.
      /// </summary>
      protected override void OnDestroy()
    {
      _staticMessage1_Control = null;
      if (_btnMoreSlopeInfo_Control != null)
      {
        _btnMoreSlopeInfo_Control.Dispose();
        _btnMoreSlopeInfo_Control = null;
      }
      _staticMessage2_Control = null;
      _slopeCombo_Control = null;
    }

    /// <summary>
    /// With hidden UI, the result comes entirely from ValidateSelectionOnHideUI and none of the
    /// later steps run. Otherwise a valid model is required, or an error is shown and the action
    /// fails.
    /// </summary>
    protected override bool OnAction()
    {
      if (base.Args.HideUI)
      {
          return ValidateSelectionOnHideUI();
      }
      else
      {
          if (RoadStakeCatchPointModel == null || !RoadStakeCatchPointModel.IsObjectValid())
          {
              ShowErrorMessage(SCS900Strings.Err_SelectOrDefineTie);
              return false;
          }
      }

      // Sets RoadDefinedCustomTie when the custom tie is the working slope; otherwise the unused
      // custom tie is removed from the model before it is stored.
      if(RoadStakeCatchPointModel.CustomTieIsWorkingSlope())
      {
            SetBoolParamValue(FrBase.StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie, true);
      }
      else
      {
            RoadStakeCatchPointModel.ClearCustomTieSlope();
      }

      base.Args.SetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints,
                        RoadStakeCatchPointModel);
      // On the Defined path, the outer-segment-as-tie flag is cleared once the section is known to
      // have Sloe slopes.
      if ((FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadPathOption) ==
                          FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.Defined &&
          FrBase.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue == true)
      {
    if (m_crossSection.GetSlopes(XSegmentType.Sloe).Count<IXSectionSlope>() > 0)
    {
          SetBoolParamValue(FrBase.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie, false);
    }

      }
      return true;
    }

    /// <summary>
    /// Derives a catch-point model for the current working cross section from the model stored in
    /// the args. If none can be derived, it succeeds only when discovery is Custom. When it
    /// succeeds and discovery was Custom, the discovery option is set to 1, and the derived model
    /// replaces the stored one.
    /// </summary>
    protected override bool ValidateSelectionOnHideUI()
    {
        var workingCrossSection = GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadWorkingXSection) as IGCXSection;
        if (workingCrossSection == null)
            return false;

        var stakeCath = base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints) as IStakeoutRoadCatchPointModel;
        if (stakeCath == null)
            return false;

        var roadStakeCatchModel =
            ((IStakeoutRoadModel)stakeCath).CreateNewStakeoutRoadModel(workingCrossSection) as IStakeoutRoadCatchPointModel;

        var option =
            (FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp)
            FrBase.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;

        if (roadStakeCatchModel == null)
        {
            if (option == FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.Custom)
                return true;
            return false;
        }
        if (option == FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.Custom)
            SetIntParamValue(FrBase.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 1);
        base.Args.SetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints,
                          roadStakeCatchModel);
        return true;
    }

    /// <summary>
    /// Applies only to CrossSlope selections and returns false for other types, or when the args
    /// hold no catch-point model. It returns true when validation fails; with the UI shown and no
    /// fixed interval, the path option is then switched to Intersection. A successful validation
    /// still writes the derived model to the args.
    /// </summary>
    public bool InvalidStationSelection()
    {
        var selectionType =
            (FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeObjType);
        if (selectionType == FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CrossSlope)
        {
            if (base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints)
                  == null)
                return false;

            var noObjectsSelected = !ValidateSelectionOnHideUI();
            if (noObjectsSelected)
            {
                if (!Args.HideUI)
                {
                    if (!FrBase.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
                    {
                        SetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadPathOption,
                                FrBase.StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.Intersection);
                    }
                }
            }
            return noObjectsSelected;
        }
        return false;
    }

    /// <summary>
    /// True only for CrossSlope selections that pass ValidateSelectionOnHideUI, which may rewrite
    /// the args as a side effect.
    /// </summary>
    public bool ValidStationSelection()
    {
        var selectionType =
            (FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)base.Args.GetData(FrBase.StakeoutRoadSettingWorkflowArgs.RoadStakeObjType);
        if (selectionType == FrBase.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CrossSlope)
            return ValidateSelectionOnHideUI();
        return false;
    }


    /// <summary>
    /// Runs through the BeginInvoke queued in OnInitMap and tells the user a defined tie was found
    /// at the station.
    /// </summary>
    private void OnInitMapHandler(object sender, EventArgs args)
    {
        ShowInfoMessage(SCS900Strings.Prompt_FoundDefinedTieOnStation);
    }
    #endregion

    #endregion
  }
}
