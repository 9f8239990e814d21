/*
 * Runs a two-step stakeout of the inner and then the outer batter rail at a catch point.
 * Initialize reads the last cross-section plane, the last location and the alignment from the
 * workflow arguments, and takes the hinge value from the previous feature's catch-point model. It
 * then builds the rail model and computes first the catch point and then both rails. Each
 * MeasurePoint call recomputes the rails for the shot and stakes the current rail. A successful
 * inner stake advances to the outer rail, and a successful outer stake leaves the feature.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Model;

namespace Brimeto.SCS900.FeatureSet
{
  class BatterRailStakeoutFeature : BaseMultiStakeCatchPointFeature
  {
    /// <summary>
    /// Holds the value copied from the previous model's HingeAzimuth and is passed to every rail
    /// calculation.
    /// </summary>
    double hingeAngle = 0.0f;

    public override FEATURE_TYPE FeatureID
    {
      get
      {
        return FEATURE_TYPE.BATTERRAIL_CATCH_POINT;
      }
    }

    private double HingeGrade
    {
      get
      {
        return this.hingeAngle;
      }
      set
      {
        this.hingeAngle = value;
      }
    }

    protected override uint GetReportItems
    {
      get
      {
        // Adds two report flags to the base set with a bitwise OR, so the base flags are kept.
        return base.GetReportItems | 131072u | 64u;
      }
    }

    // ---------------------------------------------------
    // ----------- protected functions -------------------

    protected override void UpdateViewText()
    {
      if (null != StakeModel)
      {
        // Outside the cross-section view, the map text names the rail that is currently being
        // staked.
        if (!IsInXSView)
          (m_mainForm as IGCMapBaseForm).SetCatchPointText((StakeModel as Brimeto.SCS900.DataModel.BatterRailStakeCatchPointModel).StakeState == Brimeto.SCS900.DataModel.BatterRailStakeCatchPointModel.BatterRailStakeType.Inner ? SCS900Strings.Lbl_InnerRail : SCS900Strings.Lbl_OuterRail);
        else
          (m_mainForm as IGCMapBaseForm).SetViewText(SCS900Strings.Lbl_Selected_X_Section);
      }
    }

    protected override bool Initialize(IFeature pPreviousMode, Framework.Workflow.IWorkflow workflow)
    {
      NLLocation tgtLoc;
      bool bSuccess = base.Initialize(pPreviousMode, workflow);

      if (false == bSuccess)
        return false;

      // Grab data needed for measurement
      IXSectionPlane lastPlane = workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTXPLANE) as IXSectionPlane;
      tgtLoc = workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC) as NLLocation;
      WorkingAlignment = workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT) as IGCAlignment;

      // Both the location and the plane are required, but a null alignment does not stop
      // initialization.
      if ((null == tgtLoc) || (null == lastPlane))
        return false;

      //Get the stored azimuth value
      //Store this separately as we can only access it in this specific
      HingeGrade = (pPreviousMode as IStakeoutCatchPointFeature).CatchPointModel.HingeAzimuth;

      // Initialize and go
      StakeModel = new BatterRailStakeCatchPointModel((pPreviousMode as IStakeoutCatchPointFeature).CatchPointModel, tgtLoc, lastPlane);
      // The rails depend on the catch point, so they are computed only after it succeeds. An
      // invalid location is passed because no shot exists yet.
      if ((StakeModel as BatterRailStakeCatchPointModel).CalculateCatchPointLocation(tgtLoc))
        return (StakeModel as BatterRailStakeCatchPointModel).CalculateRailLocations(NLLocation.GetInvalidLoc(), HingeGrade);
      return false;
    }

    protected override IGCPoint MeasurePoint(bool showUI, NLLocation shotLocation, IDeviceData rawPosData, IGCPoint refPoint, bool bAdvanceToNext)
    {
      //In hindsight, MeasurePoint should return a boolean and not a 'point'

      if (false == PreMeasurePoint(shotLocation, rawPosData))
        return null;

      //Update the rail state based on provided location
      if (false == (StakeModel as BatterRailStakeCatchPointModel).CalculateRailLocations(shotLocation, HingeGrade))
        return null;

      // Light the point
      if (StakePoint(rawPosData, shotLocation) == true)
      {
        // The state is read after a successful stake and decides whether to move on to the outer
        // rail or finish.
        switch ((StakeModel as BatterRailStakeCatchPointModel).StakeState)
        {
          case BatterRailStakeCatchPointModel.BatterRailStakeType.Inner:
            (StakeModel as BatterRailStakeCatchPointModel).ChangeRailState(BatterRailStakeCatchPointModel.BatterRailStakeType.Outer);
            UpdateViewText();
            break;
          // Any state other than Inner exits the feature.
          default:
            // Once Outer Rail handled leave feature
            this.ExitFeature(true);
            break;
        }
      }
      else
      {
        //Restore inner station
        (StakeModel as BatterRailStakeCatchPointModel).RestorePreviousState();
      }

      // Returns null on every path, so callers cannot tell success from failure by the return
      // value.
      return null;
    }
  }
}
