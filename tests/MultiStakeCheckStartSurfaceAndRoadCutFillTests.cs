namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Map;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The multi-stake features stake their marks and hand back to the catch point feature below them; the
    /// check start on a plain job point; a measured surface with a point that has no elevation; the road cross-section's cut/fill.
    /// </summary>
    public class MultiStakeCheckStartSurfaceAndRoadCutFillTests
    {
        private static WorkflowArgsQuickModifier Settings
        {
            get { return WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)); }
        }

        /// <summary>
        /// The point catch point from I29P (987 E 1990 N 100 Z), the instrument at 990 E 1990 N 95 Z, the shot 7 m east at 997 E 95 Z:
        /// the 1:1 fill slope meets the ground 5 m out at 992 E (the slope runs east, azimuth 90 degrees). With the catch point method
        /// chosen, Enter stacks the multi-stake feature; the start's last print shows the catch point feature back on top, the way
        /// from the last shot to the catch point (west), and the job stored the shot and the catch point only; then the check.
        /// </summary>
        private static void FromTheCatchPoint(string[] marking, string[] stake, Action<string, string, List<IGCPoint>> check)
        {
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            try
            {
                string output = HostRun.Run(new[] { "FEATURE_STAKE_OUT_LINE_CATCH_POINT", "Point=I29P,1990,987,100", "Stake=I29P", "Station=1990,990,95,0", "Shot=90,90,7",
                    "Menu=Btn_Settings", "Menu=Menu_CatchPointMarking" }.Concat(marking).Concat(new[] { "Accept", "Key=Enter" }).Concat(stake).ToArray());
                List<IGCPoint> stored = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList();
                string last = output.Substring(output.LastIndexOf("-- accept --"));
                Assert.Contains("status: StakeoutCatchPoint", last);
                Assert.Equal(2, stored.Count(p => p.Name != "I29P"));
                Assert.Contains(stored, p => p.Name.StartsWith("CP") && p.Location.IsEqual(new NLLocation(992, 1990, 95)));
                check(output, last, stored);
            }
            finally
            {
                foreach (Param setting in new Param[] { StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset,
                    StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillRailWidth })
                {
                    Settings.ResetParamValue(setting);
                }

                StakeStandIn.NewJobSettings();
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// Dual stake, lateral offset 2: once the catch point mark is staked the second mark lies 2 m further east, 999 E; the
        /// shot there stakes it and the feature hands back (from 999 E the catch point is 7 m west). The stored shot's stake
        /// reference carries the hinge azimuth, 90 degrees.
        /// </summary>
        [Fact]
        public void DualStakeMarksTheLateralOffsetAndHandsBackToTheCatchPoint()
        {
            FromTheCatchPoint(new[] { "Lbl_SelectCatchpointMethodPrompt=Item_DualStake", "Lbl_InnerOuterLateralOffset=2" },
                new[] { "Item_StakePlacement_TopOfStake=96", "Accept", "Shot=90,90,9", "Key=Enter", "Item_StakePlacement_TopOfStake=96", "Accept" }, (output, last, stored) =>
            {
                Assert.Contains("topbar: 90.0000° 2.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 2.000)", output);
                Assert.Contains("topbar: 270.0000° 7.000", last);
                var reference = (JOB_STAKEOUT_REFPT)stored.Single(p => p.Location.IsEqual(new NLLocation(997, 1990, 95)))[PointAttributes.StakeRefPoint];
                Assert.Equal("I29P", reference.wzPointName);
                Assert.Equal(Math.PI / 2, reference.dAzimuth, 6);
            });
        }

        /// <summary>
        /// Batter rail, cut rails 0.5 in and 1.2 wide, fill rails 0.6 in and 1.4 wide: the catch point (95 Z) lies below the hinge
        /// (100 Z), a fill, so from the shot at the catch point mark (997 E) the inner rail is 0.6 m east; once it is staked, the
        /// outer rail 0.6 + 1.4 = 2 m east; staking that hands back (from 997 E the catch point is 5 m west).
        /// </summary>
        [Fact]
        public void BatterRailStakesTheFillRailsOutFromTheCatchPointAndHandsBack()
        {
            FromTheCatchPoint(new[] { "Lbl_SelectCatchpointMethodPrompt=Item_BatterRail", "Lbl_CutBatterRailWidth=1.2", "Lbl_CutInnerStakeOffset=0.5",
                    "Lbl_FillBatterRailWidth=1.4", "Lbl_FillInnerStakeOffset=0.6" },
                new[] { "Key=Enter", "Item_StakePlacement_TopOfStake=96", "Accept", "Shot=90,90,7", "Accept", "Key=Enter", "Item_StakePlacement_TopOfStake=96", "Accept" }, (output, last, stored) =>
            {
                Assert.Contains("topbar: 90.0000° 0.600 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 0.600)", output);
                Assert.Contains("topbar: 90.0000° 2.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 2.000)", output);
                Assert.Contains("topbar: 270.0000° 5.000", last);
            });
        }

        /// <summary>
        /// The line catch point at a fixed interval (station 0 of the line due north from 1000 E 2000 N 100 Z, slope on the left) with
        /// the batter rail: the shot 990 E 2000.03 N lies 3 cm off the cross-section at station 0, within the stake tolerance of 5 cm,
        /// so Enter goes on to the batter rail without the out of tolerance question.
        /// </summary>
        [Fact]
        public void LineBatterRailAtAFixedIntervalTakesAShotWithinTolerance()
        {
            HostRun.FreshDevicesAndJob();
            InstrumentsInterface.TheInstruments.ResetHAVA(); // no shot of an earlier job reaches the line feature as it opens
            StakeStandIn.NewJobSettings();
            Settings.SetBoolValue(StakeoutSettingArgs.LineIsFixedInterval, true);
            Settings.SetDoubleValue(StakeoutSettingArgs.HorizontalTolerance, 0.05);
            try
            {
                string output = HostRun.Run("FEATURE_STAKE_OUT_CATCH_POINT", "Point=I29A,2000,1000,100", "Point=I29B,2100,1000,110", "Line=I29L,I29A,I29B", "Stake=I29L",
                    "Station=2000.03,983,95,0", "Shot=90,90,7", "Menu=Btn_Settings", "Menu=Menu_CatchPointMarking", "Lbl_SelectCatchpointMethodPrompt=Item_BatterRail", "Accept", "Key=Enter", "Accept");

                Assert.DoesNotContain("Err_RoadBatterRailCatchOutofTol", output);
                Assert.DoesNotContain("status: StakeoutCatchPoint", output.Substring(output.LastIndexOf("-- accept --")));
            }
            finally
            {
                Settings.ResetParamValue(StakeoutSettingArgs.LineIsFixedInterval);
                Settings.ResetParamValue(StakeoutSettingArgs.HorizontalTolerance);
                StakeStandIn.NewJobSettings();
                Site.RemovePoints("I29A", "I29B");
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// The line catch point on the line due north from 1000 E 2000 N 100 Z (slope on the left) with the dual stake: the shot
        /// 987 E 2000 N 100 Z, at station 0, is taken (Enter) and the dual stake stakes its mark there. The next shot, 980 E 2002 N,
        /// left of the line and 2 m north of station 0's cross-section, shows the mark 7.280 m away at 105.95 degrees, 2 m ahead and 7 m in.
        /// </summary>
        [Fact]
        public void LineDualStakeShowsHowFarAheadAShotLeftOfTheLineIs()
        {
            HostRun.FreshDevicesAndJob();
            InstrumentsInterface.TheInstruments.ResetHAVA(); // no shot of an earlier job reaches the line feature as it opens
            StakeStandIn.NewJobSettings();
            try
            {
                string output = HostRun.Run("FEATURE_STAKE_OUT_CATCH_POINT", "Point=DS_A,2000,1000,100", "Point=DS_B,2100,1000,110", "Line=DS_L,DS_A,DS_B", "Stake=DS_L",
                    "Station=2000,980,100,0", "Shot=90,90,7", "Menu=Btn_Settings", "Menu=Menu_CatchPointMarking", "Lbl_SelectCatchpointMethodPrompt=Item_DualStake", "Accept",
                    "Key=Enter", "Item_StakePlacement_TopOfStake=96", "Accept", "Shot=0,90,2");

                Assert.Contains("topbar: 105.9454° 7.280 | ValueLabelWithValueFormat(Lbl_Ahead_Abrv, 2.000) | ValueLabelWithValueFormat(Lbl_Inward_Abrv, 7.000)", output);
            }
            finally
            {
                StakeStandIn.NewJobSettings();
                Site.RemovePoints("DS_A", "DS_B");
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// The check start on a plain job point C29 (1000 E 2000 N 100 Z, no inspection record), checked by the check point method:
        /// the check point feature opens on it and shows its design elevation, 100 m.
        /// </summary>
        [Fact]
        public void CheckStartOnAPlainJobPointOpensTheCheckPointFeatureOnIt()
        {
            HostRun.FreshDevicesAndJob();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            GlobalData.NewCheckObject = SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(1000, 2000, 100), "C29");
            Settings.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)HostController.Feature("STAKEOUT_CHECK_POINT"));
            var host = new HostController();
            try
            {
                host.Change("ChangeFeature", "FEATURE_CHECK_LINE");
                Assert.Equal("CheckPointFeature", host.Top);

                string topbars = string.Join("\n", host.MainForm.Topbars.OfType<GCScrollingTopbarControl>().Select(t => string.Join(" | ", t.Items.Select(i => i.Text))));
                Assert.Contains("ValueLabelWithValueFormat(Lbl_DesignElevation1_Abbr, 100.000 m)", topbars);
            }
            finally
            {
                host.Close();
                Settings.ResetParamValue(SelectObjectsWorkflowArgs.LastObjectMethod);
                GlobalData.NewCheckObject = null;
                GlobalData.LastCheckObject = null;
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// A 40 m by 30 m pad (corners 10 Z, centre 18 Z) with a job point inside that has no elevation: the measured surface
        /// leaves that point out and is the four triangles from the centre to the pad's sides.
        /// </summary>
        [Fact]
        public void MeasuredSurfaceLeavesOutAPointWithNoElevation()
        {
            HostRun.FreshDevicesAndJob();
            JobPointsAndArgs.PutPad("I29B", 70000);
            JobPointsAndArgs.PutPoint("I29B6", 70030, 70010, NLConstants.MissingValue);
            try
            {
                IWorkflowArgs args = JobPointsAndArgs.ArgsOf("GenerateMeasuredSurfaceTTMWorkflow");
                args.SetData(ArgKeys.MEASURED_SURFACE_PATH, null);

                string output = HostRun.Run("GenerateMeasuredSurfaceTTMWorkflow");

                Assert.Contains("finished: Accepted", output);
                string[] surface = File.ReadAllLines((string)args.GetData(ArgKeys.MEASURED_SURFACE_PATH));
                Assert.Equal(new[] { "points 5", "faces 4" }, surface.Where(l => l.StartsWith("points") || l.StartsWith("faces")));
            }
            finally
            {
                Site.RemovePoints("I29B1", "I29B2", "I29B3", "I29B4", "I29B5", "I29B6");
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// Road R1 (as RoadStakeTests has it) staked on its cross-section at station 40, the road feature found by station: the shot
        /// 3 m right at 10.5 lies 0.18 above the road feature (10.32), a cut of 0.180 on the first cut/fill item.
        /// </summary>
        [Fact]
        public void RoadCrossSectionShowsItsCutFill()
        {
            HostRun.FreshDevicesAndJob();
            Settings.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 1);
            var selection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
            try
            {
                string output = HostRun.Run("FEATURE_STAKE_OUT_ROAD_XSECTION", "Road=R1,1000,2000,10,1100,2000,11,40,4,-0.08,-8,0.88,-6,-0.12,0,0", "Station=1040,1990,10.5,0", "Shot=90,90,13");

                Assert.Contains("ValueLabelWithValueFormat(Lbl_Cut_ParamFormat(1), 0.180) | ValueLabelWithValueFormat(Lbl_DesignElevation1_Abbr, 10.320)", output);
            }
            finally
            {
                Settings.ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption);
                foreach (string key in new[] { Property.ArgsData.RoadSelectedAlignment, Property.ArgsData.RoadAlignment, Property.ArgsData.RoadSurface, Property.ArgsData.RoadCatchPointStakeoutOption })
                {
                    selection.SetData(key, null);
                }

                selection.SetCurrentXSection(null);
                WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow").SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, null);
                Settings.SetValue(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName, NLSmartString.Empty);
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
