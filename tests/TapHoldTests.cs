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

    /// <summary>
    /// The map's tap and hold in the features, from the start: Hold=N,E shows the host's popup of the operations that the feature
    /// enables for the object under the finger, Menu=ENTRY picks one, and the feature's ProcessTapHold does it.
    /// </summary>
    public class TapHoldTests : IDisposable
    {
        /// <summary>The job line TH_L: TH_A (7000 N 6000 E 100) → TH_B (7000, 6020, 101) → TH_C (7010, 6020, 102).</summary>
        private static readonly string[] Line = { "Point=TH_A,7000,6000,100", "Point=TH_B,7000,6020,101", "Point=TH_C,7010,6020,102", "Line=TH_L,TH_A,TH_B,TH_C" };

        private readonly List<IGCPoint> before;

        /// <summary>The settings that the stake and check starts set, as they were.</summary>
        private readonly Dictionary<Param, object> settings = new Param[]
        {
            CheckSettingArgs.LineStartStation, CheckSettingArgs.LineHOffset, CheckSettingArgs.LineVOffset, CheckSettingArgs.CheckLineElevation,
            CheckSettingArgs.CheckLineIsFixedInterval, StakeoutLineSettingWorkflowArgs.SelectedStation, StakeoutLineSettingWorkflowArgs.StakeoutFeature,
            StakeoutLineSettingWorkflowArgs.LineSettinsSet, SelectObjectsWorkflowArgs.LastObjectMethod,
        }.ToDictionary(p => p, p => (object)(p as BoolParam)?.BoolValue ?? (object)(p as IntParam)?.IntValue ?? ((DoubleParam)p).DoubleValue);

        public TapHoldTests()
        {
            HostRun.FreshDevicesAndJob();
            before = SCS900ShapeObjectDB.Instance.GetAllPoints(null);
        }

        public void Dispose()
        {
            SCS900ShapeObjectDB.Instance.GetAllPoints(null).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
            InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
            inspection.ActivePolyline = null;
            inspection.ActiveRunPolyline = null;
            inspection.ActiveObject = null;
            inspection.RunPolylines.Clear();
            GlobalData.NewCheckObject = GlobalData.LastCheckObject = GlobalData.LastStakeoutObject = null;
            GlobalData.ClearReferenceLine(true);
            WorkflowArgsQuickModifier quick = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs));
            quick.SetBoolValue(MapOptionArgs.ShowDesignMap, false);
            foreach (KeyValuePair<Param, object> setting in settings)
            {
                quick.SetValue(setting.Key, setting.Value);
            }

            HostRun.FreshDevicesAndJob();
        }

        /// <summary>The start on the feature, with the line TH_L in the job.</summary>
        private static string Run(string feature, params string[] entries)
        {
            return HostRun.Run(new[] { feature }.Concat(Line).Concat(entries).ToArray());
        }

        /// <summary>
        /// A check feature on the valve TH_V1, as the check start opens it; the design map shows, and the job's utility run TH_W
        /// (6030 E, 7000 → 7100 N, 101) starts at the valve TH_V2 (5 cm tolerance).
        /// </summary>
        private static void UtilityJob()
        {
            var v1 = new UtilityNodePoint("TH_V1", new NLLocation(6000, 7000, 100), SupportedUtilityNodeType.Valve);
            SCS900ShapeObjectDB.Instance.SavePoint(v1);
            SCS900ShapeObjectDB.Instance.SavePoint(new UtilityNodePoint("TH_V2", new NLLocation(6030, 7000, 101), SupportedUtilityNodeType.Valve) { XYTolerance = 0.05 });
            var run = new UtilityLinePolyline { Name = "TH_W" };
            run.AddSegment(new JobSegment(new LocationPoint(new NLLocation(6030, 7000, 101), "A"), new LocationPoint(new NLLocation(6030, 7100, 111), "B")));
            SCS900ShapeObjectDB.Instance.AddJobPolyline(run);
            SCS900ShapeObjectDB.Instance.InspectionDataManager.RunPolylines.Add(run);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs)).SetBoolValue(MapOptionArgs.ShowDesignMap, true);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs)).SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)HostController.Feature("STAKEOUT_CHECK_POINT"));
            GlobalData.NewCheckObject = v1;
        }

        [Fact]
        public void StakeAPointFromAMeasureFeature()
        {
            // The instrument 10 m west of TH_A shoots 7 m due east: 3 m short of it. Accept takes the stake start's side slope step.
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Station=7000,5990,100,0", "Hold=7000.4,6000.3", "Accept", "Menu=StakePoint", "Accept", "Shot=90,90,7");

            Assert.Contains("menu TH_A: DeletePoint", output);
            Assert.Contains("menu TH_A: StakePoint", output);
            Assert.Contains("[Task_LineSideSlope]", output);
            Assert.Contains("topbar: 90.0000° 3.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 3.000)", output);
        }

        [Fact]
        public void StakeALineFromTheStakeTapHandler()
        {
            // The shot 3 m due north of the instrument (6995 N 6010 E) lies 2 m south of TH_L's first segment, at station 10.
            string output = Run("FEATURE_CODE_FXL_NO_MAP", "Station=6995,6010,100,0", "Hold=7000.5,6010", "Menu=StakeLine", "Shot=0,90,3");

            Assert.Contains("ValueLabelWithValueFormat(Lbl_Inward_Abrv, 2.000) | ValueLabelWithValueFormat(Lbl_Station_Abbr, 10.000 m) | ValueLabelWithValueFormat(Lbl_Offset_Abbr, 2.000 m)", output);
        }

        /// <summary>
        /// At a fixed interval the stake of TH_L starts at its start station: from the shot 3 m due north of the instrument
        /// (6998 N 6010 E 100, at station 10), TH_A (7000 N 6000 E 100) lies 10.198 m away at 281.31 degrees, level with it.
        /// </summary>
        [Fact]
        public void StakeALineAtAFixedIntervalShowsTheWayToItsStartStation()
        {
            WorkflowArgsQuickModifier stakeSettings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs));
            stakeSettings.SetBoolValue(StakeoutSettingArgs.LineIsFixedInterval, true);
            try
            {
                string output = Run("FEATURE_CODE_FXL_NO_MAP", "Station=6995,6010,100,0", "Hold=7000.5,6010", "Menu=StakeLine", "Shot=0,90,3");

                Assert.Contains("topbar: 281.3099° 10.198 | ", output);
                Assert.Contains("ValueLabelWithValueFormat(Lbl_Cut_ParamFormat(1), 0.000) | ValueLabelWithValueFormat(Lbl_DesignElevation1_Abbr, 100.000 m)", output);
            }
            finally
            {
                stakeSettings.ResetParamValue(StakeoutSettingArgs.LineIsFixedInterval);
            }
        }

        [Fact]
        public void CheckAValveInACheckFeature()
        {
            UtilityJob();

            // The shot 10.03 m due east of the instrument (7000 N 6020 E 101): 3 cm east of TH_V2, within its 5 cm.
            string output = HostRun.Run("FEATURE_CHECK_LINE", "Station=7000,6020,101,0", "Hold=7000.5,6030", "Menu=CheckPoint", "Shot=90,90,10.03", "Key=Enter");

            Assert.Contains("Lbl_DesignPoint | Lbl_PointName: TH_V2 | Lbl_Northing: 7000.000 m | Lbl_Easting: 6030.000 m | Lbl_Elevation: 101.000 m", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: 0.030 m | Lbl_DeltaElev: 0.000 m | Lbl_DeltaHDist: 0.030 m | Lbl_HorizontalTolerance: 0.050 m", output);
            Assert.Matches(@"stored: \S+ N 7000\.000 E 6030\.030 Z 101\.000", output);
        }

        [Fact]
        public void CheckAUtilityLineInACheckFeature()
        {
            UtilityJob();

            // TH_W at station 10: 6030 E 7010 N 102; the shot 7 m due east of the instrument (7010 N 6020 E 100): 6027 E 7010 N 100,
            // 3 m west of it. The line being checked can't be deleted (CheckLineFeature2).
            string output = HostRun.Run("FEATURE_CHECK_LINE", "Station=7010,6020,100,0", "Hold=7010,6029", "Menu=CheckLine", "Shot=90,90,7", "Key=Enter", "Hold=7010,6029", "Menu=DeleteLine");

            Assert.Contains("menu TH_W: CheckLine", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: -3.000 m | Lbl_DeltaElev: -2.000 m | Lbl_DeltaHDist: 3.000 m", output);
            Assert.Matches(@"stored: \S+ N 7010\.000 E 6027\.000 Z 100\.000", output);
            Assert.Contains("Warning_DeleteCurrentStakeLine", output);
            Assert.NotNull(SCS900ShapeObjectDB.Instance.GetLineByName("TH_W"));
        }

        [Fact]
        public void SelectAndClearTheReferenceLine()
        {
            // The second hold, on the reference line, offers to clear it.
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Hold=7001,6010", "Menu=SelectAsReferenceLine", "Hold=7001,6010", "Menu=UnselectRefLine");

            Assert.Contains("menu TH_L: UnselectRefLine", output);
            Assert.Null(GlobalData.ReferencePolyLine);
        }

        [Fact]
        public void ContinueMeasuringALine()
        {
            // The shot 5 m due north of the instrument at 7010 N 6030 E 102 goes on TH_L after TH_C.
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Station=7010,6030,102,0", "Hold=7001,6010", "Menu=ContinueMeasuring", "Shot=0,90,5", "Key=Enter");

            Assert.Matches(@"stored: (\S+) N 7015\.000 E 6030\.000 Z 102\.000", output);
            Assert.Matches(@"stored line: TH_L: TH_A TH_B TH_C \S+", output);
        }

        [Fact]
        public void LineInformation()
        {
            // The tapped segment TH_A-TH_B: 20 m east, 1 m up (√401 = 20.025, 5 %); the line 20 + 10 m in plan, 20.025 + √101 = 30.075 along it.
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Hold=7001,6010", "Menu=LineInformation");

            Assert.Contains("Lbl_SegmentInfo | Lbl_SlopeLength: 20.025 m | Lbl_HorizontalLength: 20.000 m | Lbl_ElevDifference: 1.000 m | Lbl_SlopePercent: 5.00% | Unit_Bearing: 90°00'00\"", output);
            Assert.Contains("Report_Group_Total_Line | Lbl_SlopeLength: 30.075 m | Lbl_HorizontalLength: 30.000 m | Lbl_ElevDifference: 2.000 m; Report_Group_Points | TH_A | TH_B | TH_C", output);
        }

        [Fact]
        public void PointInformation()
        {
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Hold=7000,6019", "Menu=PointInformation");

            // In the job's coordinate order (north or east first).
            Assert.Contains("Lbl_PointInformation | Lbl_PointName: TH_B | Lbl_PointCode: ? | ", output);
            Assert.Matches(@"Lbl_(Easting: 6020\.000 m \| Lbl_Northing: 7000\.000|Northing: 7000\.000 m \| Lbl_Easting: 6020\.000) m \| Lbl_Elevation: 101\.000 m", output);
        }

        [Fact]
        public void TheStakeReportOfAStakedPoint()
        {
            // TH_D staked 3 m west of it (Enter, then the top of stake step), then the report on the staked point.
            string output = HostRun.Run("FEATURE_STAKE_OUT_POINT", "Point=TH_D,7000,6000,100", "Stake=TH_D", "Station=7000,5990,100,0", "Shot=90,90,7", "Key=Enter", "Accept",
                "Hold=7000,5997", "Menu=StakeoutReport");

            Assert.Contains("Lbl_DesignPoint | Lbl_PointName: TH_D | Lbl_Northing: 7000.000 m | Lbl_Easting: 6000.000 m | Lbl_Elevation: 100.000 m", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: -3.000 m | Lbl_DeltaElev: 0.000 m | Lbl_DeltaHDist: 3.000 m", output);
        }

        [Fact]
        public void DeleteAPoint()
        {
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Point=TH_P,7050,6050,100", "Hold=7050,6050", "Menu=DeletePoint");

            Assert.Contains("Warning_DeletePointFormat(TH_P) -> OK", output);
            Assert.Null(SCS900ShapeObjectDB.Instance.GetPointByName("TH_P"));
        }

        [Fact]
        public void DeleteALineWithItsPoints()
        {
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Hold=7001,6010", "Menu=DeleteLine");

            Assert.Contains("Warning_DeleteAllPointsOnLine -> OK", output);
            Assert.Null(SCS900ShapeObjectDB.Instance.GetLineByName("TH_L"));
            Assert.Null(SCS900ShapeObjectDB.Instance.GetPointByName("TH_B"));
        }

        [Fact]
        public void MakeALinePointACurvePointAndBack()
        {
            string output = Run("FEATURE_EXISTING_FXL_MAP", "Hold=7000,6019", "Menu=MakePointCurve", "Hold=7000,6019", "Accept", "Menu=MakeLinePoint");

            Assert.Contains("menu TH_B: MakeLinePoint", output);
            Assert.Equal(false, SCS900ShapeObjectDB.Instance.GetPointByName("TH_B")[PointAttributes.Curve]);
        }

        [Theory]
        [InlineData("FEATURE_STAKE_OUT_POINT", "Stake=TH_A", "Hold=7000,6000", "Menu=DeletePoint", "Warning_DeleteCurrentStakedPoint")]
        [InlineData("FEATURE_STAKE_OUT_LINE", "Stake=TH_L", "Hold=7001,6010", "Menu=DeleteLine", "Warning_DeleteCurrentStakeLine")]
        public void TheStakeFeaturesKeepWhatTheyStake(string feature, string stake, string hold, string menu, string refusal)
        {
            string output = Run(feature, stake, hold, menu);

            Assert.Contains(refusal, output);
            Assert.NotNull(SCS900ShapeObjectDB.Instance.GetPointByName("TH_A"));
            Assert.NotNull(SCS900ShapeObjectDB.Instance.GetLineByName("TH_L"));
        }
    }
}
