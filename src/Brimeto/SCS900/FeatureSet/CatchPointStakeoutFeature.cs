/*
 * Drives catch-point stakeout against a side slope whose cross-section line runs through a hinge
 * location. Each new position is projected onto that line. When it falls on the slope side within
 * the search distance, a catch point is calculated and becomes the target; otherwise the
 * projection or the hinge is targeted. The stake point, the projection and the catch-point model
 * are fields shared by the update, drawing, cut/fill and staking methods. Staking either records
 * the shot directly or fills a MARK_CP_SETTING workflow and stacks the line or preview mode, whose
 * return is handled by Activate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
  class CatchPointStakeoutFeature : StakeoutPointSideSlopeFeature, IStakeoutSlope, IStakeoutCatchPointFeature, IStakeoutPointLine
  {
    #region Members
    /// <summary>
    /// Largest distance between a position and its projection on the cross-section line that still
    /// allows a catch point to be calculated. UpdateStakeoutPoint and SetCutFillItems both test
    /// against it.
    /// </summary>
    private const double CATCH_POINT_SEARCH_DISTANCE = 4.0;

    /// <summary>
    /// Stays null until Activate builds it or a shot is staked, and CanStakeLocation returns false
    /// while it is null.
    /// </summary>
    protected StakeoutCatchPointModel CatchPointStakeModel = null;
    /// <summary>
    /// Foot of the perpendicular from the latest position to the line through the hinge. It is
    /// cleared on each update and stays null when the position is on the non-slope side.
    /// </summary>
    private NLLocation m_TargetCatchPointLocation = null;
    #endregion

    #region Properties
    public override FEATURE_TYPE FeatureID
    {
      get { return FEATURE_TYPE.FEATURE_STAKEOUT_CATCH_POINT; }
    }

    protected override jobPointSubType GetSubType()
    {
      return jobPointSubType.STAKEOUT_CATCHPOINT;
    }

    public IStakeoutCatchPointModel CatchPointModel
    {
      get { return CatchPointStakeModel; }
    }

    public double LastDirectionAngle
    {
      get { return m_dMoveAngle; }
    }

    protected override NLSmartString GetStakeoutReportLogHeader()
    {
      return SCS900Strings.Log_StakePointCatchPoint;
    }

    /// <summary>
    /// Hands back the shared field, which can still be null at this point.
    /// </summary>
    protected override BaseStakeoutModel CreateStakeoutModel()
    {
      return CatchPointStakeModel;
    }
    protected override uint GetReportItems
    {
      get
      {
        // Adds one flag bit to the base report mask with OR, so every item the base reports is
        // kept.
        return base.GetReportItems | 1024u;
      }
    }

    #endregion
    public override bool RestorePreviousState()
    {
      return base.RestorePreviousState();
    }
    #region Feature Overrides

    /// <summary>
    /// On a return from the line or preview modes this succeeds without the base lookup; any other
    /// previous mode goes through the base class.
    /// </summary>
    protected override bool GetStakeoutObject(IFeature pPreviousMode)
    {
      switch (pPreviousMode.FeatureID)
      {
        case FEATURE_TYPE.FEATURE_STAKEOUT_LINE:
        case FEATURE_TYPE.FEATURE_STAKEOUT_CATCH_POINT_PREVIEW:
          return true;

        default:
          return base.GetStakeoutObject(pPreviousMode);
      }
    }

    /// <summary>
    /// The next point to stake is picked from the stakeout list.
    /// </summary>
    protected override void GetNextStakePoint()
    {
      StackMode(FEATURE_TYPE.FEATURE_STAKEOUT_LIST);
    }

    public override bool Activate(IFeature pPreviousMode)
    {
      if (base.Activate(pPreviousMode) == false)
      {
        IsCancelled = true;
        return false;
      }

      // The catch-point model is built again only when entering from some other mode, so a return
      // from line or preview keeps the model already built.
      switch (pPreviousMode.FeatureID)
      {
        case FEATURE_TYPE.FEATURE_STAKEOUT_LINE:
        case FEATURE_TYPE.FEATURE_STAKEOUT_CATCH_POINT_PREVIEW:
          bool bStakeCP = StakeoutCatchPointSettingWorkflowArgs.StakeCPFeatureSuccess.BoolValue;

          // BeginInvoke queues the switch to the list on the UI thread, so it runs only after
          // Activate has returned true.
          if (bStakeCP)
          {
            ((IGCUIControl)m_mainForm).BeginInvoke(new EventHandler(OnDoWorkFlowDialog));
          }

          break;
        default:
          // A model is built for the current stake point, so CanStakeLocation has one to ask.
          CatchPointStakeModel = new StakeoutCatchPointModel(this, m_stakeoutPoint, false);

          break;
      }


      return true;
    }

    #endregion
    private void OnDoWorkFlowDialog(object sender, EventArgs eventArgs)
    {
      this.SwitchMode(FEATURE_TYPE.FEATURE_STAKEOUT_LIST);
    }
    protected override IGCPoint CreateStakeoutDesignPoint(string name, NLLocation loc)
    {
      IShapeAttributeMap attrMap;
      IGCPoint pt = SCS900ShapeObjectDB.Instance.CreateJobPoint(loc, name);
      attrMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(pt);

      attrMap[PointAttributes.DataGroup] = jobDataGroup.SCS900_STAKEOUT_DATATAG;

      SCS900ShapeObjectDB.Instance.SetAttributeValues(pt, attrMap);

      return pt;
    }

    /// <summary>
    /// Returns with no change when there is no hinge or the position is invalid. After that, the
    /// Enter key is offered only when a catch point was found.
    /// </summary>
    protected override void UpdateStakeoutPoint(NLLocation newLoc)
    {
      if (HingeLocation == null || newLoc.IsValid() == false)
      {
        return;
      }

      // The catch point is worked out on a stake point of its own, so the design point keeps its location.
      if (m_stakeoutPoint == UnadjustedStakeoutPoint)
      {
        m_stakeoutPoint = new StakePoint { Name = m_stakeoutPoint.Name };
      }

      // Invalidated first, so the location becomes valid again only if a catch point is calculated
      // on this call.
      m_stakeoutPoint.Location = NLLocation.GetInvalidLoc();

      // Compute the target location on the cross section
      bool bIsOnLeft = LocationIsOnLeft(newLoc);
      m_TargetCatchPointLocation = null;

      // The slope side is the left for a one-sided slope and the right for a two-sided slope.
      if ((bIsOnLeft && Direction == SlopeDirectionType.SLOPE_ON_ONESIDE_DIRECTION) ||
          (!bIsOnLeft && Direction == SlopeDirectionType.SLOPE_ON_TWOSIDE_DIRECTION))
      {
        // A one-sided slope uses the reversed azimuth. For example, an azimuth of 0.5 rad gives
        // 0.5 + π ≈ 3.64 rad.
        double angle = (Direction ==
          SlopeDirectionType.SLOPE_ON_ONESIDE_DIRECTION) ?
          (NLMath.Mod2PI(Azimuth + Math.PI)) : Azimuth;

        // Crossing the line from the hinge with the perpendicular through the position gives the
        // foot of that perpendicular.
        NLMath.LineXLine(HingeLocation, angle,
          newLoc, NLMath.Mod2PI(angle + Math.PI / 2), out m_TargetCatchPointLocation);

        // For example, a position 3.2 from its projection gets a catch point, while one 5.0 away
        // leaves only the projection as target.
        if (m_TargetCatchPointLocation.Inverse(newLoc) <= CATCH_POINT_SEARCH_DISTANCE)
        {
          m_stakeoutPoint.Location = CalcCatchPoint(newLoc, 0);
        }
      }


      // Target priority is the catch point first, then the projection, then the hinge.
      if (m_stakeoutPoint != null && m_stakeoutPoint.Location.IsValid())
      {
        SetTargetLocation(m_stakeoutPoint.Location);
      }
      else if (m_TargetCatchPointLocation != null && m_TargetCatchPointLocation.IsValid())
      {
        SetTargetLocation(m_TargetCatchPointLocation);
      }
      else
      {
        SetTargetLocation(HingeLocation);
      }

      if (m_stakeoutPoint != null && m_stakeoutPoint.Location.IsValid())
      {
        ShowEnterKey();
      }
      else
      {
        HideEnterKey();
      }
    }

    protected override void DrawPlanSelectedSlopeObject(NLLocation loc)
    {
      if (m_stakeoutPoint != null && m_stakeoutPoint.Location.IsValid())
      {
        // A light-gray guideline is drawn from the hinge to the catch point.
        MapLine guideline = new MapLine();
        guideline.Location1 = HingeLocation;
        guideline.SelectFlag = true;
        guideline.Color = Color.LightGray;
        guideline.Location2 = m_stakeoutPoint.Location;
        if (loc != null)
        {
          double dVDelta = 0;
          // The vertical offset comes from the stake method. Methods other than single or two
          // slope leave it at 0.
          if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.SINGLE_SLOPE_METHOD)
            dVDelta = StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue;
          else if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.TWO_SLOPE_METHOD)
            dVDelta = StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
          NLLocation loc1 = loc;
          // For example, a position at z 100.0 with an offset of 0.5 is tested at 100.5 against
          // the hinge elevation.
          if (dVDelta != 0)
            loc1 = new NLLocation(loc.x, loc.y, loc.z + dVDelta);

          if ((LocationIsOnLeft(loc1) &&
            Direction == SlopeDirectionType.SLOPE_ON_ONESIDE_DIRECTION) ||
            (!LocationIsOnLeft(loc1) &&
            Direction == SlopeDirectionType.SLOPE_ON_TWOSIDE_DIRECTION))
          {
            // Red means above the hinge with cut slopes on, and blue means below with fill slopes
            // on. An equal elevation, or that slope type turned off, leaves the line gray.
            if (loc1.z > HingeLocation.z && LineSideSlopeArgs.UseCutSlope.BoolValue)
            {
              guideline.Color = Color.Red;
            }
            else if (loc1.z < HingeLocation.z && LineSideSlopeArgs.UseFillSlope.BoolValue)
            {
              guideline.Color = Color.Blue;
            }
          }
        }
        _currentMapFrame.Map.GetTemporaryDB().AddTempObject(guideline);
      }
      else if (m_TargetCatchPointLocation != null &&
          m_TargetCatchPointLocation.IsValid())
      {
        // With no catch point found, only the projection on the cross-section line is marked.
        AddSelectedPointToMap(m_TargetCatchPointLocation, Color.LightGreen);
      }
    }

    /// <summary>
    /// The design elevation is the z of the stake helper's position on the cross section. It is the
    /// missing-elevation constant when the position or the hinge is invalid.
    /// </summary>
    protected override double GetElevationAtDesign(NLLocation newLoc)
    {
      if (newLoc.IsValid() == false ||
        m_stakeHelper.HingeLocation == null ||
        m_stakeHelper.HingeLocation.IsValid() == false)
      {
        return NLConstants.NL_DESIGN_MISSING_ELEVATION;
      }

      NLLocation pos;
      m_stakeHelper.GetStakePosOnXS(newLoc, out pos);

      return pos.z;
    }

    /// <summary>
    /// Whether the location can be staked with the catch point model.
    /// </summary>
    /// <returns></returns>
    public bool CanStakeLocation(NLLocation location)
    {
      StakeoutCatchPointModel stakeoutCatchPointModel = CatchPointStakeModel;
      if (stakeoutCatchPointModel == null)
        return false;

      if (CatchPointStakeModel.IsPointStakeable(location))
        return true;

      return false;
    }
    #region Settings
    protected override void GetSettingsContextMenuItems(List<MenuItems> items)
    {
      base.GetSettingsContextMenuItems(items);

      // COMMENT: add mark CP to the popup menu in setting mode
      items.Add(MenuItems.MI_STAKEOUT_CATCHPOINT_SETTINGS);
    }
    #endregion



    #region UI Methods

    protected override IGCStatusBarItem GetFeatureStatusItem1()
    {
      return m_UIFactory.CreateStakeoutCatchPointStatusItem(true);
    }
    protected override IGCMenuItem GetMenuItem(MenuItems item)
    {
      switch (item)
      {
        case MenuItems.MI_STAKEOUT_CATCHPOINT_SETTINGS:

          // Picking this item runs RunCatchPointWorkflow.
          IGCMenuItem menuItem = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_CatchPointMarking,
            "", 9,
            new EventHandler(RunCatchPointWorkflow));
          return menuItem;

        default:

          return base.GetMenuItem(item);
      }
    }

    /// <summary>
    /// Uses the projection left by the most recent UpdateStakeoutPoint. The base cut/fill is shown
    /// only when the same slope-side and distance test passes; otherwise the values come from the
    /// second design surface.
    /// </summary>
    protected override void SetCutFillItems(NLLocation newLoc)
    {
      if (newLoc != null && newLoc.IsValid())
      {
        bool bIsOnLeft = LocationIsOnLeft(newLoc);
        if (((bIsOnLeft && Direction == SlopeDirectionType.SLOPE_ON_ONESIDE_DIRECTION) ||
            (!bIsOnLeft && Direction == SlopeDirectionType.SLOPE_ON_TWOSIDE_DIRECTION)) &&
          m_TargetCatchPointLocation != null &&
          m_TargetCatchPointLocation.Inverse(newLoc) <= CATCH_POINT_SEARCH_DISTANCE)
        {
          base.SetCutFillItems(newLoc);
          return;
        }
      }

      // Every value starts as missing. The design delta is never calculated here, so it is always
      // shown as missing.
      double dDesignElev = NLConstants.NL_DESIGN_MISSING_ELEVATION;
      double dCutFill = NLConstants.NL_MISSING_VALUE;
      double dDeltaFromDesign = NLConstants.NL_MISSING_VALUE;
      double dThickness = NLConstants.NL_MISSING_VALUE;

      SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(
        newLoc,
        (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
        MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue,
        ref dDesignElev);

      dCutFill = NLMath.ComputeCutFill(dDesignElev, newLoc.z);

      // Thickness from the second or the current design surface
      if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
      {
        SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(
          newLoc,
          (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
          ref dThickness);
      }
      else if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
      {
        SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(
          newLoc,
          (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue,
          ref dThickness);
      }

      // Only the second-surface elevation and its cut/fill are filled in, while the first design
      // elevation and the first cut/fill slot are shown as missing.
      m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
            SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(dDesignElev, false, false));

      m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.NL_MISSING_VALUE, 1);
      m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(
          SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(dThickness, false, false));
      m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
            SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);

      m_cutFill2Ctrl.CutFillValueWithParam(dCutFill, 2);
      m_designDeltaCtrl.CutFillValueWithParam(dDeltaFromDesign, 3);
    }

    protected void RunCatchPointWorkflow(object sender, EventArgs e)
    {
      IWorkflow markCPWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MARK_CP_SETTING);
      // HideUI is set to false, so the settings workflow shows its UI to the user.
      markCPWorkflow.Args.HideUI = false;
      ExecuteWorkflow(markCPWorkflow);
    }
    protected override void DrawGuideArrow(NLLocation loc)
    {
      // There is nothing to draw without a valid target.
      if (m_StakeTargetLocation == null || m_StakeTargetLocation.IsValid() == false)
      {
        return;
      }

      double dElevation = NLLocation.IsNullOrInvalid(loc) == false ? loc.z : NLConstants.NL_MISSING_VALUE;

      // In the cross-section view, the arrow needs both a current elevation and a calculated catch
      // point.
      if (IsInXSView &&
        (NLConstants.IsMissingValue(dElevation) ||
         m_stakeoutPoint == null ||
         m_stakeoutPoint.Location.IsValid() == false))
      {
        return;
      }

      // The marker sits at the target's x and y, raised to the current elevation, so the lines
      // below read as horizontal and vertical offsets.
      AddSelectedPointToMap(new NLLocation(m_StakeTargetLocation.x, m_StakeTargetLocation.y, dElevation),
          Color.LightGreen);

      if (NLLocation.IsNullOrInvalid(loc) == false)
      {
        // A green line runs from the position to the marker, and a gray line runs from the target
        // up or down to the marker.
        UpdateTempLine(loc,
            new NLLocation(m_StakeTargetLocation.x, m_StakeTargetLocation.y, dElevation),
            NLConstants.NL_GREENCOLOR, true);

        UpdateTempLine(m_StakeTargetLocation,
                      new NLLocation(m_StakeTargetLocation.x,
                                     m_StakeTargetLocation.y,
                                     dElevation),
                      Color.LightGray, false);
      }
    }
    #endregion
    #region Stakeout Methods


    protected override IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
    {
      // Rebuilt on each shot from the current stake point, so it reflects the last catch point
      // calculated by UpdateStakeoutPoint.
      CatchPointStakeModel = new StakeoutCatchPointModel(this, m_stakeoutPoint, false);
      if (!CanStakeLocation(shotLocation))
      {
        return null;
      }

      switch (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue)
      {
        // Method 0 records the shot through the base staking with the catch-point model.
        case 0:

          return base.StakePoint(rawPos, shotLocation, CatchPointStakeModel);

        default:
          {
            IWorkflow stakeoutCpSettingWorkflow =
              WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MARK_CP_SETTING);

            // The workflow arguments carry the hinge-based cross-section plane, the shot, the raw
            // position, both top bars, the log header, the record types and the unadjusted design
            // point. The corner angles, alignment and station are set to null.
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE, null);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTXPLANE, new CPBasedXSectionPlane(
                                                                                                                     HingeLocation, HingeAzimuth, false));
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_SUBRECTYPE, GetSubType());
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE, null);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC, shotLocation);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTRAWPOS, rawPos);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR1, TopbarSettingsArg.StakeoutPointFirstTopbar);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR2, TopbarSettingsArg.StakeoutPointSecondTopbar);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LOG_SECTION, GetStakeoutReportLogHeader());
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_RECTYPE, GetRecType());
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT, null);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTSTATIONLOC, null);
            stakeoutCpSettingWorkflow.Args.SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_EXISTING_POINT, UnadjustedStakeoutPoint);

            // Method 2 stacks the catch-point preview, and any other non-zero method stacks line
            // stakeout. Activate handles the return from either one.
            if (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue != 2)
            {
              StackMode(FEATURE_TYPE.FEATURE_STAKEOUT_LINE);
            }
            else
            {
              StackMode(FEATURE_TYPE.FEATURE_STAKEOUT_CATCH_POINT_PREVIEW);
            }

            break;
          }
      }

      // Null is returned whenever no point is recorded here, either because the shot was rejected
      // or because the workflow path was taken.
      return null;

    }
    #endregion
  }

}
