/*
 * Drives road cross-section feature stakeout: it extends the base road stakeout mode with
 * feature-selection and feature-offset menu items, a second-segment design elevation and cut/fill
 * readout, and a guide-line offset check before a stake point is stored. The working road model is
 * read from a feature-begin workflow in SetWorkingRoadModel, and each settings or selection
 * workflow that succeeds reloads it, then calls UpdateTempObjects(null) and
 * OnDesignElevationChange so the display follows the new model. Top bars are first filled with
 * missing values by PopulateTopBars and then filled in on each position update by SetCutFillItems.
 * StakePoint runs a fixed series of checks and prompts, and any of them can cancel the shot.
 */
using Brimeto.Notelib;
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
  // Road Feature Mode
  class StakeoutRoadXSectionFeature : BaseStakeoutRoadFeature, IFeature, IAlignmentFeature
  {
    #region Overrides
    /// <summary>
    /// Detail mode needs the base conditions and also needs no random offset on the road model;
    /// once a random offset is applied, detail mode is off.
    /// </summary>
    protected override bool IsDetailModeReady()
    {
      return base.IsDetailModeReady() && ((IStakeoutRoadFeatureModel)RoadModel).IsRandomOffsetApplied() == false;
    }

    protected override jobPointSubType GetSubType()
    {
      return jobPointSubType.jptStakeFeature;
    }

    protected override NLSmartString GetStakeoutReportLogHeader()
    {
      return SCS900Strings.Log_StakeRoadFeature;
    }
    
    /// <summary>
    /// The two feature-specific entries are appended after whatever the base list already holds, so
    /// they appear last in the context menu.
    /// </summary>
    protected override void GetStakeoutFeatureContextMenuItems(System.Collections.Generic.List<Brimeto.SCS900.FeatureSet.BaseFeature.MenuItems> items, ref NLSmartString title)
    {
      base.GetStakeoutFeatureContextMenuItems(items, ref title);
      items.Add(MenuItems.MI_ROAD_XSECTION_FEATURE_SELECTION);
      items.Add(MenuItems.MI_ROAD_XSECTION_FEATURE_OFFSET);
    }

    /// <summary>
    /// Builds the menu items for the two entries added above; every other item is passed to the
    /// base class.
    /// </summary>
    protected override IGCMenuItem GetRoadStakeoutMenuItem(MenuItems item)
    {
      switch (item)
      {
        case MenuItems.MI_ROAD_XSECTION_FEATURE_SELECTION:
          return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Road_Feature_Selection, XorStringDecoder.Decode("", 60126), 9, DisplayRoadSelectionHandler);
        case MenuItems.MI_ROAD_XSECTION_FEATURE_OFFSET:
          return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Road_Feature_Offset, XorStringDecoder.Decode("", 60291), 9, DisplayOffsetHandler);
        default:
          return base.GetRoadStakeoutMenuItem(item);
      }
    }

    /// <summary>
    /// Adds bits 0x7000 to the base report flags, plus bit 0x800 unless the StakePlacement setting
    /// is 2. For example, with StakePlacement 1 the added mask is 0x7800.
    /// </summary>
    protected override uint GetReportItems
    {
      get
      {
        uint items = 0x7000u;
        if(2 != StakeoutSettingArgs.StakePlacement.IntValue)
          items |= 0x800u;

        return base.GetReportItems | items;
      }
    }

    /// <summary>
    /// Uses the same pair of road topbar settings that ConfigureTopbars passes to the
    /// configure-topbar workflow, so the edited layout is the one shown.
    /// </summary>
    protected override void AddTopControls()
    {
      SetEnterKeyText();
      
      PopulateTopBars(TopbarSettingsArg.StakeoutRoadFirstTopbar,TopbarSettingsArg.StakeoutRoadSecondTopbar);
    }

    protected override void ConfigureTopbars(Object sender, EventArgs e)
    {
      IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wfConfigureTopbar);
      workflow.Args.SetData(WorkflowParameterNames.TOPBAR1, TopbarSettingsArg.StakeoutRoadFirstTopbar);
      workflow.Args.SetData(WorkflowParameterNames.TOPBAR2, TopbarSettingsArg.StakeoutRoadSecondTopbar);
      ExecuteWorkflow(workflow);
    }

    /// <summary>
    /// In dual-segment mode the extra elevation and cut/fill controls start with missing values and
    /// blank parameter labels. SetCutFillItems replaces them once a position arrives.
    /// </summary>
    protected override void PopulateTopBars(StringParam topbar1, StringParam topbar2)
    {
      NLSmartString designElstr, fillstr;

      base.PopulateTopBars(topbar1, topbar2);
      if (RoadModel != null && ((IStakeoutRoadFeatureModel)RoadModel).IsDualSegmentOffsetApplied() == true)
      {
        m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(NLConstants.NL_MISSING_DOUBLE, false, false));
        m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.NL_MISSING_DOUBLE, 1);
        designElstr = SCS900Strings.Lbl_DesignElevation_ParamFormat(NLSmartString.FromFixedText(""));
        fillstr = SCS900Strings.Lbl_Fill_ParamFormat(NLSmartString.FromFixedText(""));
        m_roadDualSegmentdesignElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(designElstr, FormatHorizontalDistance(NLConstants.NL_MISSING_DOUBLE, false, false));
        m_roadDualSegmentCutCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(fillstr, FormatHorizontalDistance(NLConstants.NL_MISSING_DOUBLE, false, false));
      }
    }


    /// <summary>
    /// With no road model, both offsets are passed on as missing values, so the top bars show
    /// blanks rather than stale numbers. The subgrade and second-surface offset settings are always
    /// added.
    /// </summary>
    protected override void UpdateOffsetTopBars(NLLocation currentLoc)
    {
      double offset, dist4ThinkLine;
      if (RoadModel!=null)
        ((IStakeoutRoadFeatureModel)RoadModel).GetHorzAndVertOffsets(currentLoc, out offset, out dist4ThinkLine);
      else
        offset = dist4ThinkLine = NLConstants.NL_MISSING_DOUBLE;
      
      UpdateOffsetTopBars(offset, dist4ThinkLine, StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue, MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue);
    }
    
    protected override void OnLineOffsetCtrlClicked(object sender, EventArgs e)
    {
      DisplayOffsetHandler(sender, e); 
    }

    protected override bool DetermineStakeInformation(NLLocation userLoc)
    {
      if (false == base.DetermineStakeInformation(userLoc))
        return false;    
      return true;
    }

    protected override void UpdateRoadUIOnPositionUpdate(NLLocation newLoc)
    {
      base.UpdateRoadUIOnPositionUpdate(newLoc);
    } 
    
    /// <summary>
    /// The feature-begin workflow is only created so its arguments can be read, and it is never
    /// executed. When no feature model is found the method returns false and RoadModel keeps its
    /// old value.
    /// </summary>
    protected override bool SetWorkingRoadModel()
    {      
      IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wfFeatureBegin);
      IStakeoutRoadFeatureModel roadModel = workflow.Args.GetData(WorkflowParameterNames.ROAD_FEATURE_MODEL) as IStakeoutRoadFeatureModel;
      if (roadModel == null)
        return false;
        
      // If the settings mark the feature offset as missing, the offset page is shown before the
      // model is accepted, so the user can supply it. The model obtained above is assigned
      // whatever that workflow returns.
      bool missedOffsetFlag = StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue;
      if (missedOffsetFlag)
      {       
        workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wfRoadSettingRoadFeatureOffset); 
        workflow.Args.SetData(WorkflowParameterNames.SHOW_ROAD_SELECTION_PAGE_FROM, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.FeatureOffsetPage);
        workflow.Args.HideUI = false;
        ExecuteWorkflow(workflow);
      }
      RoadModel = roadModel;
      return true;
    }


    /// <summary>
    /// The cross-section map extent is saved before the workflow and put back in the finally block,
    /// so the view survives the workflow even if it throws. A null or empty saved extent is not
    /// restored.
    /// </summary>
    protected virtual void DisplayRoadSelectionHandler(object sender, EventArgs e)
    {
      NLExtents pExt = m_mapManager.GetXSectionMap().GetCurrentMapExtent();
      try
      {
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wfRoadSettingRoadSelection);
        workflow.Args.SetData(WorkflowParameterNames.SHOW_ROAD_SELECTION_PAGE_FROM, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.FeatureModePage);
        workflow.Args.HideUI = false;
        // The model is reloaded and the display redrawn only when the workflow reports success; a
        // cancel leaves the current model as it was.
        if (true == ExecuteWorkflow(workflow))
        {
          SetWorkingRoadModel();
          UpdateTempObjects(null);
          OnDesignElevationChange();
        }        
      }
      finally
      {
        if (pExt != null && false == pExt.IsEmpty())
        {
          m_mapManager.GetXSectionMap().SetCurrentMapExtent(pExt);
        }
      }
    }

    /// <summary>
    /// Same save-and-restore extent pattern as the road selection handler, but it opens the feature
    /// offset page directly.
    /// </summary>
    protected virtual void DisplayOffsetHandler(object sender, EventArgs e)
    {
      NLExtents pExt = m_mapManager.GetXSectionMap().GetCurrentMapExtent();

      
      try
      {
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wfRoadSettingRoadFeatureOffset);
        workflow.Args.HideUI = false;
        if (true == ExecuteWorkflow(workflow))
        {
          SetWorkingRoadModel();
          UpdateTempObjects(null);
          OnDesignElevationChange();
        }
      }
      finally
      {
        if (pExt != null && false == pExt.IsEmpty())
        {
          m_mapManager.GetXSectionMap().SetCurrentMapExtent(pExt);
        }
      }
    }
            
    /// <summary>
    /// Offers a station change starting from the current working station; if that workflow fails,
    /// the model is not reloaded.
    /// </summary>
    protected override void stakeoutNewStation(object sender, EventArgs e)
    {
      if (ExecuteChangeStationWorkflow(RoadModel.WorkingStation.Station, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.XSectionPage, false) == false)
        return;      
      SetWorkingRoadModel();
      UpdateTempObjects(null);      
    }

    protected override void OnDesignElevationChange()
    {
      base.OnDesignElevationChange();
    }
    
    protected override void OnChangeRoadSetting(object sender, EventArgs e)
    {
      ShowRoadSettingsWorkflow();      
    }

    /// <summary>
    /// The subgrade, offset type and offset direction are captured before the settings workflow so
    /// the method can tell afterwards whether any of them changed.
    /// </summary>
    protected override void ShowRoadSettingsWorkflow()
    {
      double subgrade;
      int roadOffsetType;
      int roadOffsetDirection;
      IWorkflow workflow;

      // Road settings workflow
      workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wfRoadSettings);
      subgrade = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
      roadOffsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
      roadOffsetDirection = StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue;
      // A cancelled workflow changes nothing. After acceptance the station interval is always
      // applied, even when the three captured values are unchanged.
      if (ExecuteWorkflow(workflow) == false)
        return;

      // Set station interval
      m_alignment.StationInterval = StakeoutSettingArgs.StationInterval.DoubleValue; 

      // If none of the three captured values changed, the method returns here and the station
      // recompute and refresh below are skipped.
      if (subgrade == StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue &&
          roadOffsetType == StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue &&
          roadOffsetDirection == StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue)
        return;

      // Re-compute station
      double curStation = RoadModel.WorkingStation.Station;
      // In random interval mode the station at the current location is used instead of the working
      // station, but only when it is not missing.
      if (IsInRandomIntervalMode && m_currentLocationStation != null)
      {
        if (false == NLConstants.IsMissingValue(m_currentLocationStation.Station))
          curStation = m_currentLocationStation.Station;
      }

      // Tries the front workflow page first and falls back to the back page when that fails. The
      // model is reloaded and the coverage map recomputed whichever page was used.
      if (false == ExecuteChangeStationWorkflow(curStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.WorkflowPageFront, true))
        ExecuteChangeStationWorkflow(curStation, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.WorkflowPageBack, false);
      SetWorkingRoadModel();
      UpdateTempObjects(null);
      OnDesignElevationChange();
      ReComputeCoverageMapOnActivate(null, true);
    }
    
    protected override void UpdateGuidanceToolBarItemValues(NLLocation newLoc)
    {
      // The feature-specific guidance is used only with a model, a valid location and a discover
      // option other than ON_STATION; in any other case the base toolbar logic runs.
      if (RoadModel != null && newLoc.IsValid() && StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue != (int)RoadDiscoverOption.ON_STATION)
      {        
        NLLocation stakeLoc = ((IStakeoutModel)RoadModel).GetStakeoutLoc(newLoc);
        double inOrOut = ComputeInOrOut(RoadModel.WorkingStation.Point, stakeLoc, m_currentTangentLocOnXSec);
        
        // With a random offset in random interval mode, the ahead/back value is shown as missing
        // and only in/out is reported.
        if (IsInRandomIntervalMode && ((IStakeoutRoadFeatureModel)RoadModel).IsRandomOffsetApplied())
          UpdateAheadAndInOut(NLConstants.NL_MISSING_DOUBLE, inOrOut);
        else
          UpdateAheadAndInOut(m_dAheadOrBack, inOrOut);
        
        // Guidance GoTo info
        UpdateGoInfo(stakeLoc, newLoc);
        // Dn, Ne, Elevation info
        UpdateDeltaNEZInfo(stakeLoc, newLoc);
      }
      else
        base.UpdateGuidanceToolBarItemValues(newLoc);            
    }

    /// <summary>
    /// Outside dual-segment mode the base cut/fill display is used unchanged.
    /// </summary>
    protected override void SetCutFillItems(NLLocation newLoc)
    {
      double fillCut1, fillCut2, secondSurfaceCutFill, designElevation2, designTickness, thickness;
      NLSmartString designElstr, fillstr;
      NLLocation designLoc1, designLoc2;

      if (RoadModel == null || ((IStakeoutRoadFeatureModel)RoadModel).IsDualSegmentOffsetApplied() == false)
      { 
        base.SetCutFillItems(newLoc);
        return;
      }
      
      designElevation2 = NLConstants.NL_MISSING_DOUBLE;
      secondSurfaceCutFill = NLConstants.NL_MISSING_DOUBLE;
      designTickness = NLConstants.NL_MISSING_DOUBLE;
      thickness = NLConstants.NL_MISSING_DOUBLE;

      // second design surface
      SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref designElevation2);
      secondSurfaceCutFill = NLMath.ComputeCutFill(designElevation2, newLoc.z);
      // Thickness comes from the second design surface when it is loaded. Failing that, it comes
      // from the main design surface, but only if that surface is loaded and is a TTM. Otherwise
      // thickness stays missing.
      if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
        SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref thickness);
      else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
        SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue, ref thickness);

      m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(designElevation2, false, false));
      m_cutFill2Ctrl.CutFillValueWithParam(secondSurfaceCutFill, 2);
      m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(thickness, false, false));

      designElstr = SCS900Strings.Lbl_DesignElevation_ParamFormat(NLSmartString.FromFixedText(""));
      fillstr = SCS900Strings.Lbl_Fill_ParamFormat(NLSmartString.FromFixedText(""));

      // In ON_STATION mode the road-based first and dual-segment values are blanked and the method
      // returns, skipping the design-thickness update.
      if (StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue == (int)RoadDiscoverOption.ON_STATION)
      {
        m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
        m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.NL_MISSING_DOUBLE, 1);
        m_roadDualSegmentdesignElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(designElstr, NLConstants.NL_MISSING_SMARTSTRING);
        m_roadDualSegmentCutCtrl.BackColor = Color.Transparent;
        m_roadDualSegmentCutCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(fillstr, NLConstants.NL_MISSING_SMARTSTRING);
        return;
      }

      // cut/fill 1
      designLoc1 = ((IStakeoutModel)RoadModel).GetStakeoutLoc(newLoc);
      // A null or 2D stakeout location is replaced by an invalid location, so the later z reads
      // never dereference null.
      if (null == designLoc1 ||  designLoc1.Is3d() == false)
        designLoc1 = NLLocation.GetInvalidLoc();

      // cut/fill 2
      designLoc2 = ((IStakeoutRoadFeatureModel)RoadModel).GetDualProjStakeoutLoc(newLoc);    
      if (designLoc2 == null || designLoc2.Is3d() == false)
        designLoc2 = NLLocation.GetInvalidLoc();

      m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(designLoc1.z, false, false));
      m_roadDualSegmentdesignElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(designElstr, FormatHorizontalDistance(designLoc2.z, false, false));
      fillCut1 = NLMath.ComputeCutFill(designLoc1.z, newLoc.z);
      m_cutFill1Ctrl.CutFillValueWithParam(fillCut1, 1);

      fillCut2 = NLMath.ComputeCutFill(designLoc2.z, newLoc.z);
      // A missing second cut/fill gets a transparent background. A negative value is labelled as
      // fill and turns green when its magnitude is under LowTolerance, otherwise blue. A positive
      // value is labelled as cut and turns green when under HighTolerance, otherwise red. For
      // example, -0.03 with LowTolerance 0.05 shows green.
      if (NLConstants.IsMissingValue(fillCut2))
      {
        fillstr = SCS900Strings.Lbl_Fill_ParamFormat(NLSmartString.FromFixedText(""));
        m_roadDualSegmentCutCtrl.BackColor = Color.Transparent;
      }
      else if (fillCut2 < 0)
      {
        fillstr = SCS900Strings.Lbl_Fill_ParamFormat(NLSmartString.FromFixedText(""));
        m_roadDualSegmentCutCtrl.BackColor = (NLMath.Abs(fillCut2) < MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue) ? NLConstants.NL_GREENCOLOR : Color.Blue;
      }
      else
      {
        fillstr = SCS900Strings.Lbl_Cut_ParamFormat(NLSmartString.FromFixedText(""));
        m_roadDualSegmentCutCtrl.BackColor = (fillCut2 < MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue) ? NLConstants.NL_GREENCOLOR : Color.Red;
      }
      
      // The displayed number is always the absolute value; the fill or cut label carries the sign.
      m_roadDualSegmentCutCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(fillstr, FormatHorizontalDistance(NLMath.Abs(fillCut2), false, false));

      // Design thickness is the first design elevation minus the second-surface elevation, e.g.
      // 102.40 - 102.10 = 0.30. It stays missing unless both are present.
      if (false == NLConstants.IsMissingValue(designLoc1.z) && false == NLConstants.IsMissingValue(designElevation2))
        designTickness = designLoc1.z - designElevation2;
        
      m_designDeltaCtrl.CutFillValueWithParam(designTickness, 3);
    }

    /// <summary>
    /// Each step returns null to abandon the shot: stakeability check, top-of-stake prompt,
    /// guide-line check, then report. Only a shot that passes all of them is written as a record.
    /// </summary>
    protected override IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
    {
      if (false == IsShotStakeable(shotLocation))
        return null;

      // The prompted top-of-stake elevation is stored in a field because
      // IsSubGradeLineTopOfStakeAvailable copies it into the model.
      if (false == PromptForTopOfStakeMeasurement(shotLocation.z, out m_topOfStakeElevation))
        return null;

      double offset = StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.DoubleValue;
      // The guide-line validation runs only for a positive offset; zero or negative offsets skip
      // it.
      if (offset > 0)
      {
        if (false == IsSubGradeLineTopOfStakeAvailable(shotLocation))
          return null;
      }
      
      if (false == ShowReportWorkflow(shotLocation))
        return null;
      
      return WriteStakePointRecord(rawPos, shotLocation);
    }
    #endregion Overrides

    #region Public
    override public FEATURE_TYPE FeatureID { get { return FEATURE_TYPE.foroad; } }

    /// <summary>
    /// Activation fails when there is no previous mode, before the base activation is attempted.
    /// </summary>
    override public bool Activate(IFeature pPreviousMode)
    {
      if (null == pPreviousMode)
        return false;
      if (false == base.Activate(pPreviousMode))
        return false;

      return true;
    }
    #endregion

    #region Private
    /// <summary>
    /// Pushes the stored top-of-stake elevation into the model before validating, so the guide-line
    /// check uses the value just entered. On failure the model's error message is shown and the
    /// stake is abandoned.
    /// </summary>
    private bool IsSubGradeLineTopOfStakeAvailable(NLLocation shotLocation)
    {
      NLSmartString errorMessage;

      ((IStakeoutModel)RoadModel).TopOfStake = m_topOfStakeElevation;
      if (false == ((IStakeoutRoadFeatureModel)RoadModel).IsGuideLineOffsetValid(shotLocation, out errorMessage))
      {
        m_UIFactory.ShowErrorMessage(errorMessage);
        return false;
      }
      return true;
    }
    #endregion
  }
}
