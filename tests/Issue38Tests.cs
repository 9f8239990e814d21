namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>Issue 38: the multi-stake record's slope, the road feature offset by a grade, a line with a 2D end.</summary>
    public class Issue38Tests
    {
        /// <summary>
        /// The catch point of hinge H (1000 E 2000 N) staked from a station at 990 E 2000 N 46 Z with a shot due east, then marked:
        /// the dual stake (lateral offset 2) of hinge 50 with the catch point 4 m out and 4 m below, on the fill slope (-1); the batter
        /// rails (inner offset 0.5, width 1) of hinge 44 with the catch point 2 m out and 2 m above, on the cut slope (+1). The stored
        /// catch point record's hinge carries that slope, as the plain catch point record stores it.
        /// </summary>
        [Theory]
        [InlineData(50, -1, "Shot=90,90,14 Menu=Btn_Settings Menu=Menu_CatchPointMarking Lbl_SelectCatchpointMethodPrompt=Item_DualStake Lbl_InnerOuterLateralOffset=2 "
            + "Accept Key=Enter Accept Shot=90,90,16 Key=Enter Accept")]
        [InlineData(44, 1, "Shot=90,90,12 Menu=Btn_Settings Menu=Menu_CatchPointMarking Lbl_SelectCatchpointMethodPrompt=Item_BatterRail Lbl_CutInnerStakeOffset=0.5 "
            + "Lbl_CutBatterRailWidth=1 Accept Key=Enter Shot=90,90,12.5 Key=Enter Accept Shot=90,90,13.5 Key=Enter Accept")]
        public void TheMultiStakeRecordCarriesTheSlopeOfTheCatchPoint(double hinge, double slope, string marking)
        {
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            try
            {
                HostRun.Run(new[] { "FEATURE_STAKE_OUT_LINE_CATCH_POINT", "Point=H,2000,1000," + hinge, "Stake=H", "Station=2000,990,46,0" }.Concat(marking.Split(' ')).ToArray());

                IGCPoint record = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).Single(p => p[PointAttributes.HingePoint] != null);
                Assert.Equal(slope, ((JOB_STAKEOUT_HINGEPT)record[PointAttributes.HingePoint]).dSlope, 6); // was: 0
            }
            finally
            {
                foreach (Param setting in new Param[] { StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset,
                    StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth })
                {
                    WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)).ResetParamValue(setting);
                }

                StakeStandIn.NewJobSettings();
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
