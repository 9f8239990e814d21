namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The multi stake catch point features (dual stake, batter rail) stack on top of the catch point
    /// stake out feature, as the host stacks them; with no catch point handed over (the catch point
    /// feature's Enter hands it: MultiStakeEnterTests) they refuse and hand back to it.
    /// </summary>
    public class MultiStakeCatchPointTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_DUAL_CATCH_POINT")]
        [InlineData("FEATURE_STAKE_OUT_BATTER_RAIL")]
        public void StackedWithNoCatchPointItHandsBack(string feature)
        {
            HostRun.FreshDevicesAndJob();
            GlobalData.NewStakeObject = StakeStandIn.Line();
            JobPointsAndArgs.ArgsOf("StakeoutCatchPointSettingWorkflow").SetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC, null);
            var host = new HostController();
            try
            {
                Assert.Equal("StakeoutCatchPointFeature", host.Change("ChangeFeature", "FEATURE_STAKE_OUT_CATCH_POINT").GetType().Name);
                host.Change("StackFeature", feature);

                Assert.Equal("StakeoutCatchPointFeature", host.Top);
            }
            finally
            {
                host.Close();
                GlobalData.NewStakeObject = null;
            }
        }
    }

    /// <summary>
    /// The catch point features' Enter with the dual stake (1) or batter rail (2) method: the multi-stake feature
    /// takes the catch point and stakes its marks (dual stake: one more shot; batter rail: inner and outer rail),
    /// each after its top of stake, then records the catch point against its design. The method is chosen in the
    /// feature's catch point marking menu entry.
    /// </summary>
    public class MultiStakeEnterTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_LINE_CATCH_POINT", 1, "DualStakeCatchPointFeature", 1)]
        [InlineData("FEATURE_STAKE_OUT_LINE_CATCH_POINT", 2, "BatterRailStakeoutFeature", 2)]
        [InlineData("FEATURE_STAKE_OUT_CATCH_POINT", 1, "DualStakeCatchPointFeature", 1)]
        [InlineData("FEATURE_STAKE_OUT_CATCH_POINT", 2, "BatterRailStakeoutFeature", 2)]
        public void EnterStakesTheMarksAndStoresTheCatchPoint(string feature, int method, string multiStake, int marks)
        {
            // The point catch point stakes the slope from P1 987 E 1990 N 100 Z, the shot is 997 E 1990 N 95 Z:
            // 5 m below the hinge, so the 1:1 fill slope meets the ground 5 m out, at 992 E 1990 N 95 Z.
            // The line catch point stakes the slope left of the line due north from 1000 E 2000 N 100 Z, the shot is
            // 987 E 2000 N 100 Z: level with the hinge, so the slope meets the ground at the hinge, 1000 E 2000 N 100 Z.
            bool point = feature == "FEATURE_STAKE_OUT_LINE_CATCH_POINT";
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            GlobalData.NewStakeObject = point ? SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(987, 1990, 100), "P1") : (IGCShapeObject)StakeStandIn.Line();
            StakeStandIn.Instrument(point ? new NLLocation(990, 1990, 95) : new NLLocation(980, 2000, 100));
            var settings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs));
            var host = new HostController();
            List<IGCPoint> stored;
            try
            {
                host.Change("ChangeFeature", feature);

                // The method is chosen in the feature's catch point marking (MARK_CP_SETTING, STAKEOUT_CATCH_SETTING).
                WorkflowManager.Instance.Invoke(((GCBitmapButtonControl)host.MainForm.MenuButtons[1]).PerformButtonClick);
                foreach (string entry in new[] { "Btn_Settings", "Menu_CatchPointMarking" })
                {
                    WorkflowManager.Instance.Invoke(host.MainForm.MenuItems.OfType<GCMenuItem>().Single(m => m.Text.ToString() == entry).UserChoose);
                }

                Assert.Equal("StakeoutCatchPointSettingWorkflow", WorkflowManager.Instance.ActiveWorkflow.GetType().Name);
                Site.Enter("Lbl_SelectCatchpointMethodPrompt", method == 1 ? "Item_DualStake" : "Item_BatterRail");
                WorkflowManager.Instance.ActiveWorkflow.Accept();
                Assert.Equal(method, StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue);
                WorkflowManager.Instance.Invoke(() => host.MainForm.UserKeyDown(Keys.Enter));
                Assert.Equal(multiStake, host.Top);
                for (int mark = method == 1 ? 0 : 1; mark <= marks; mark++)
                {
                    // The dual stake asks the catch point's top of stake as it opens; each mark is staked with Enter.
                    if (mark > 0)
                    {
                        WorkflowManager.Instance.Invoke(() => host.MainForm.UserKeyDown(Keys.Enter));
                    }

                    Site.Enter("Item_StakePlacement_TopOfStake", "96");
                    WorkflowManager.Instance.ActiveWorkflow.Accept();
                }

                stored = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList();
            }
            finally
            {
                host.Close();
                GlobalData.NewStakeObject = null;
                settings.ResetParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod);
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }

            Assert.Contains(stored, p => p.Location.IsEqual(point ? new NLLocation(997, 1990, 95) : new NLLocation(987, 2000, 100)));
            Assert.Contains(stored, p => p.Name.StartsWith("CP") && p.Location.IsEqual(point ? new NLLocation(992, 1990, 95) : new NLLocation(1000, 2000, 100)));
        }
    }

    /// <summary>Side slope and catch point stake out: the slope runs from its hinge (on the line, or the point) at the set grade.</summary>
    public class SideSlopeStakeTests
    {
        /// <summary>As StakeStandIn.Run, with the instrument set up at <paramref name="easting"/> E 2000 N 100 Z (the shot lands 7 m east).</summary>
        private static string RunFrom(double easting, IGCShapeObject stakeObject, params string[] args)
        {
            return StakeStandIn.Run(new NLLocation(easting, 2000, 100), stakeObject, args);
        }

        [Theory]
        [InlineData("FEATURE_STAKE_OUT_LINE_SIDE_SLOPE", "SideSlopeStakeoutFeature")]
        [InlineData("FEATURE_STAKE_OUT_CATCH_POINT", "StakeoutCatchPointFeature")]
        public void OffTheSlopeLineShowsTheWayBackToTheHinge(string feature, string shown)
        {
            HostRun.FreshDevicesAndJob();

            string output = RunFrom(1000, StakeStandIn.Line(), feature);

            // The slope runs left of the line; the shot 1007 E 2000 N is 7 m right of the line's start,
            // the hinge, which lies 7 m due west (inward) on the same cross section.
            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: 270.0000° 7.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Inward_Abrv, 7.000)", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Offset_Abbr, 7.000 m)", output);
        }

        [Fact]
        public void PointSideSlopeStakesOnTheSlopeBelowTheShot()
        {
            HostRun.FreshDevicesAndJob();

            string output = RunFrom(980, new LocationPoint(new NLLocation(987, 1990, 100), "P1"), "FEATURE_STAKE_OUT_SIDE_SLOPE_STAKE");

            // The slope runs north from the point 987 E 1990 N (azimuth 0): the shot 987 E 2000 N is
            // 10 m along it, so the stake position on the fill slope (1:1 down) lies right below the shot.
            Assert.Contains("feature: StakeoutPointSideSlopeFeature", output);
            Assert.Contains("topbar: 0.0000° 0.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 0.000)", output);
        }
    }
}
