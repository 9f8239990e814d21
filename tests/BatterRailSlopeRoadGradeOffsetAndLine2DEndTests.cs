namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>The multi-stake record's slope, the road feature offset by a grade, a line with a 2D end.</summary>
    public class BatterRailSlopeRoadGradeOffsetAndLine2DEndTests
    {
        /// <summary>
        /// The catch point of hinge H (1000 E 2000 N 44 Z) staked from a station at 990 E 2000 N 46 Z with a shot due east, 2 m out and
        /// 2 m above, then marked with batter rails (inner offset 0.5, width 1): the stored catch point record's hinge carries the cut
        /// slope, +1 (1:1 up), as the plain catch point record stores it (the dual stake's fill slope: MultiStakeRecordTests).
        /// </summary>
        [Fact]
        public void TheBatterRailRecordCarriesTheSlopeOfTheCatchPoint()
        {
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            try
            {
                HostRun.Run("FEATURE_STAKE_OUT_LINE_CATCH_POINT", "Point=H,2000,1000,44", "Stake=H", "Station=2000,990,46,0", "Shot=90,90,12", "Menu=Btn_Settings",
                    "Menu=Menu_CatchPointMarking", "Lbl_SelectCatchpointMethodPrompt=Item_BatterRail", "Lbl_CutInnerStakeOffset=0.5", "Lbl_CutBatterRailWidth=1", "Accept",
                    "Key=Enter", "Shot=90,90,12.5", "Key=Enter", "Accept", "Shot=90,90,13.5", "Key=Enter", "Accept");

                IGCPoint record = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).Single(p => p[PointAttributes.HingePoint] != null);
                Assert.Equal(1, ((JOB_STAKEOUT_HINGEPT)record[PointAttributes.HingePoint]).dSlope, 6); // was: 0
            }
            finally
            {
                foreach (Param setting in new Param[] { StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset,
                    StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth })
                {
                    WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)).ResetParamValue(setting);
                }

                StakeStandIn.NewJobSettings();
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// Road R38 runs north from 2000 E 1000 N 100 Z; at station 50 its feature (the template's first point) is 4 m left or right,
        /// 0.08 lower (1996 or 2004 E 1050 N 99.92 Z). The feature offset by a grade (Lbl_DefineGrade) of 5 % or -3 % and 2 m puts the target
        /// 2 m across the road away from the centreline, 0.1 higher or 0.06 lower: 1994 E 100.02 Z, 2006 E 99.86 Z; the instrument's
        /// shot at the feature shows it 2 m outward.
        /// </summary>
        [Theory]
        [InlineData(-4, "5", "Shot=90,90,7", 1994, 100.02, "270.0000° 2.000")]
        [InlineData(4, "-3", "Shot=90,90,15", 2006, 99.86, "90.0000° 2.000")]
        public void TheFeatureOffsetByAGradeGoesAcrossTheRoadAtThatGrade(double side, string grade, string shot, double east, double elevation, string go)
        {
            HostRun.FreshDevicesAndJob();
            // The best match of the road features (which leave it on station), as a fresh start finds it.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 0);
            try
            {
                string shown = HostRun.Run("FEATURE_STAKE_OUT_ROAD_XSECTION", "Road=R38,1000,2000,100,1100,2000,100,50," + side + ",-0.08,0,0", "Station=1050,1989,99.92,0",
                    "Menu=Menu_Road_Feature_Offset", "Lbl_DefineGrade=Slope_1_to_N", "Lbl_DefineGrade=" + grade, "Lbl_FixedHorzOffset=2", "Accept", shot);

                Assert.Contains("topbar: " + go + " | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Outward_Abrv, 2.000)", shown);
                var feature = (IStakeoutModel)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow").GetData(Property.ArgsData.RoadAlignment);
                Assert.True(new NLLocation(east, 1050, elevation).IsEqual(feature.GetStakeoutLoc(null))); // was: the feature point
            }
            finally
            {
                RoadSegmentTests.ForgetTheRoad();
            }
        }

        /// <summary>A grade that is no number is refused (Err_NotAValidValue, SelectRoadFeatureOffsetTask.cs:507-510) and the offset stays open.</summary>
        [Fact]
        public void AGradeThatIsNoNumberIsRefused()
        {
            HostRun.FreshDevicesAndJob();
            try
            {
                string shown = HostRun.Run("FEATURE_STAKE_OUT_ROAD_XSECTION", "Road=R38,1000,2000,100,1100,2000,100,50,-4,-0.08,0,0", "Menu=Menu_Road_Feature_Offset",
                    "Lbl_DefineGrade=Slope_1_to_N", "Lbl_DefineGrade=x", "Lbl_FixedHorzOffset=2", "Accept");

                string accepted = shown.Substring(shown.LastIndexOf("-- accept --"));
                Assert.Contains("Err_NotAValidValue", accepted); // was: failed, the entry refused by the stand-in's slope box
                Assert.Contains("[Lbl_DefineFeatureOffset]", accepted);
            }
            finally
            {
                RoadSegmentTests.ForgetTheRoad();
            }
        }

        /// <summary>
        /// Line L from A (1000 E 2000 N 100 Z) 10 m east to B, which has no elevation, staked from a station at 1005 E 1995 N 101.5 Z
        /// with a shot 5 m due north (on the line at station 5): the design elevation is missing, so the cut/fill is too.
        /// </summary>
        [Fact]
        public void ALineWithA2DEndHasNoDesignElevation()
        {
            HostRun.FreshDevicesAndJob();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            try
            {
                string shown = HostRun.Run("FEATURE_STAKE_OUT_LINE", "Point=A,2000,1000,100", "Point=B,2000,1010", "Line=L,A,B", "Stake=L", "Station=1995,1005,101.5,0", "Shot=0,90,5");

                Assert.Contains("Lbl_Station_Abbr, 5.000 m", shown);
                // was: Lbl_Cut_ParamFormat(1), 1.500 and 100.000 m (the first end's elevation)
                Assert.Contains("ValueLabelWithValueFormat(Lbl_Fill_ParamFormat(1), ?) | ValueLabelWithValueFormat(Lbl_DesignElevation1_Abbr, ?)",
                    shown.Substring(shown.LastIndexOf("-- entered --")));
            }
            finally
            {
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
