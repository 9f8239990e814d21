namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>The multi-stake record's hinge, slope and top of stake.</summary>
    public class MultiStakeRecordTests
    {
        /// <summary>
        /// The dual stake from the point catch point of H34 (987 E 1990 N 100 Z), as the start runs it: the catch point mark (997 E
        /// 1990 N 95 Z) staked with the top of stake at 96.2, the second mark with 96.4. The stored catch point record carries the
        /// hinge (H34, azimuth 90 degrees, the fill slope running right, -1 as the plain catch point record stores it) and the catch
        /// point's top of stake, 96.2.
        /// </summary>
        [Fact]
        public void TheDualStakesRecordCarriesTheHingeAndTheTopOfStake()
        {
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            try
            {
                HostRun.Run("FEATURE_STAKE_OUT_LINE_CATCH_POINT", "Point=H34,1990,987,100", "Stake=H34", "Station=1990,990,95,0", "Shot=90,90,7", "Menu=Btn_Settings",
                    "Menu=Menu_CatchPointMarking", "Lbl_SelectCatchpointMethodPrompt=Item_DualStake", "Lbl_InnerOuterLateralOffset=2", "Accept", "Key=Enter",
                    "Item_StakePlacement_TopOfStake=96.2", "Accept", "Shot=90,90,9", "Key=Enter", "Item_StakePlacement_TopOfStake=96.4", "Accept");

                IGCPoint staked = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).Single(p => p.Location.IsEqual(new NLLocation(997, 1990, 95)));
                var hinge = (JOB_STAKEOUT_HINGEPT)staked[PointAttributes.HingePoint]; // was: no hinge record
                Assert.True(new NLLocation(987, 1990, 100).IsEqual(new NLLocation(hinge.dHingePtE, hinge.dHingePtN, hinge.dHingePtElv)));
                Assert.Equal(Math.PI / 2, hinge.dAzimuth, 6);
                Assert.False(hinge.bLeft);
                Assert.Equal(-1, hinge.dSlope, 6); // the fill slope, 1:1 down; was: 0
                Assert.Equal(96.2, ((JOB_TOPOFSTAKE_ELV)staked[PointAttributes.TopOfStakeElv]).dTopOfStkElv, 6); // was: no top of stake
            }
            finally
            {
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)).ResetParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset);
                StakeStandIn.NewJobSettings();
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
