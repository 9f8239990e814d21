/*
 * Tests that drive workflows stopping at a host step, then check what each leaves in the job
 * database, the workflow args and the task log. Stake features run through StakeStandIn.Run with a
 * location, a staked object and entered values. The measure height, setup add point and GPS system
 * check workflows run through HostRun.Run or are started and accepted step by step. Each test
 * resets the shared singletons (HostRun.FreshDevicesAndJob, or removing the point names it
 * creates) before and after, because the job database and workflow manager outlive a test and test
 * parallelization is disabled.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Data.JobData;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>
    /// The jobs that wait on a host step: the shot, top of stake and record steps hand back their data,
    /// and the check result step is the project's own, so each job reaches its result.
    /// </summary>
    public class HostStepTests
    {
        /// <summary>What is staked: a job point, a job line, nothing (a surface or plane), or the point a slope runs from (in the job or not).</summary>
        private static IGCShapeObject StakeObject(string kind)
        {
            // "point" and "slope in job" add a point to the job, and "line" adds the polyline from
            // StakeStandIn.Line. "slope" builds a LocationPoint that is never added to the job.
            // Any other kind, such as the "none" rows, gives null, so the feature runs without a
            // staked object.
            switch (kind)
            {
                case "point":
                    return SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(1000, 2000, 100), "P1");
                case "line":
                    IGCPolyline line = StakeStandIn.Line();
                    SCS900ShapeObjectDB.Instance.AddJobPolyline(line);
                    return line;
                case "slope":
                    return new LocationPoint(new NLLocation(987, 1990, 100), "P1");
                case "slope in job":
                    // Same place as "slope"; only whether the job holds the point differs.
                    return SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(987, 1990, 100), "P1");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each row gives the feature, the kind of staked object, the location handed to Run and
        /// the expected title of the last task log section. The shot is asserted 7 m east of that
        /// location, e.g. 990, 2000, 100 gives 997, 2000, 100.
        /// </summary>
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_POINT", "point", 990, 2000, 100, "Log_StakePoint")]
        [InlineData("FEATURE_STAKE_OUT_POINT_MENU", "point", 990, 2000, 100, "Log_StakePoint")]
        [InlineData("FEATURE_STAKE_OUT_LINE", "line", 990, 2000, 100, "Log_StakeLine")]
        [InlineData("FEATURE_STAKE_OUT_POINT_ON_LINE", "line", 990, 2000, 100, "Log_StakeLine")]
        [InlineData("FEATURE_STAKE_OUT_SURFACE", "none", 990, 2000, 100, "Log_StakeSurface")]
        [InlineData("FEATURE_STAKE_OUT_PLANE", "none", 990, 2000, 100, "Log_StakeoutPlane")]
        [InlineData("FEATURE_STAKE_OUT_LINE_SIDE_SLOPE", "line", 980, 2000, 100, "Log_StakeLineSideSlope")]
        [InlineData("FEATURE_STAKE_OUT_CATCH_POINT", "line", 980, 2000, 100, "Log_StakeLineCatchPoint")]
        [InlineData("FEATURE_STAKE_OUT_SIDE_SLOPE_STAKE", "slope", 980, 2000, 100, "Log_StakePointSlope")]
        [InlineData("FEATURE_STAKE_OUT_LINE_CATCH_POINT", "slope in job", 990, 1990, 95, "Log_StakePointCatchPoint")]
        public void StakeEnterStoresTheShotUnderTheNextFreeNameAndLogsItsReport(string feature, string kind, double easting, double northing, double elevation, string report)
        {
            HostRun.FreshDevicesAndJob();
            // Snapshot taken before the staked object is created, so the cleanup below also
            // deletes a staked job point along with the recorded shot.
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            IGCShapeObject stakeObject = StakeObject(kind);
            // Computed before the run from the last stake name, so it is the name the feature is
            // expected to store the shot under.
            string name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(StakeMarkingWorkflowArgs.LastStakePointName.StringValue);
            try
            {
                // Enter asks for the top of the stake, then records the shot (7 m east of the instrument)
                // under the job's next free name; the stake report goes to the task log.
                StakeStandIn.Run(new NLLocation(easting, northing, elevation), stakeObject, feature, "Key=Enter", "Item_StakePlacement_TopOfStake=101.25");

                IGCPoint staked = SCS900ShapeObjectDB.Instance.GetPointByName(name);
                // Worked for the 980 rows: the stored point must be at 987, 2000, 100.
                Assert.True(staked.Location.IsEqual(new NLLocation(easting + 7, northing, elevation)));
                // The entered top of stake is kept as a point attribute and compared to 6 decimal
                // places.
                Assert.Equal(101.25, ((JOB_TOPOFSTAKE_ELV)staked[PointAttributes.TopOfStakeElv]).dTopOfStkElv, 6);
                Assert.Equal(report, GCDocumentManager.Instance.TaskLogger.Sections.Last().Title.ToString());
            }
            finally
            {
                // Removes only points the run added; FreshDevicesAndJob then deletes any job
                // polyline the "line" kind added.
                foreach (IGCPoint point in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before))
                {
                    SCS900ShapeObjectDB.Instance.DeletePoint(point);
                }

                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void ATopOfStakeThatIsNoNumberShowsTheErrorAndStaysOpen()
        {
            HostRun.FreshDevicesAndJob();
            IGCShapeObject stakeObject = StakeObject("point");
            string name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(StakeMarkingWorkflowArgs.LastStakePointName.StringValue);
            try
            {
                // "abc" cannot be parsed, so the entry is refused and the feature stays on the
                // step.
                string output = StakeStandIn.Run(new NLLocation(990, 2000, 100), stakeObject, "FEATURE_STAKE_OUT_POINT", "Key=Enter", "Item_StakePlacement_TopOfStake=abc");

                Assert.Contains("Err_InvalidNumber", output);
                // No point was recorded under the name the next shot would have taken.
                Assert.Null(SCS900ShapeObjectDB.Instance.GetPointByName(name));
            }
            finally
            {
                // No snapshot is taken here, so the staked point is deleted by hand.
                SCS900ShapeObjectDB.Instance.DeletePoint((IGCPoint)stakeObject);
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void MeasureHeightOnTheInstrumentIsTheShotAboveTheGround()
        {
            HostRun.FreshDevicesAndJob();
            Instrument.TS.Connect();
            Instrument.TS.SetStation(new NLLocation(990, 2000, 100));
            Instrument.TS.HI = 1.5;
            Instrument.TS.HR = 2.0;
            Instrument.Shot(Math.PI / 2, 80.0 * Math.PI / 180.0, 7.0);
            try
            {
                string output = HostRun.Run("MeasureHeightWorkflow", "Lbl_GroundElevation=99");

                // The pole's top is shot without a target height: 100 + 1.5 + 7 cos 80° high, over ground at 99.
                Assert.Contains("finished: Accepted", output);
                // Worked: 7 cos 80° ≈ 1.2155, so the expected pole height is about 100 + 1.5 +
                // 1.2155 − 99 ≈ 3.7155 m.
                Assert.Equal(100.0 + 1.5 + (7.0 * Math.Cos(80.0 * Math.PI / 180.0)) - 99.0, MeasureHeightArgs.MeasuredPoleHeightParam.DoubleValue, 6);
                // The target height set before the run is still 2.0 after it.
                Assert.Equal(2.0, Instrument.TS.HR, 6);
            }
            finally
            {
                Instrument.Reset();
            }
        }

        [Fact]
        public void MeasureControlPointEnterStoresTheNamedControlPointAtTheShot()
        {
            HostRun.FreshDevicesAndJob();
            // Removed before and after, so a CP9 left by an earlier run can neither collide with
            // the entered name nor break the single match below.
            Site.RemovePoints("CP9");
            try
            {
                string output = StakeStandIn.Run(null, "FEATURE_MEASURE_CP", "Key=Enter", "Lbl_PointName=CP9", "Lbl_PointCode=CTRL");

                Assert.Contains("[Task_MeasureControlPt]", output);
                // Assert.Single fails on zero or several CP9 points, then the one found must lie 7
                // m east of the 990 station.
                Assert.True(Assert.Single(SCS900ShapeObjectDB.Instance.GetAllPoints(null), p => p.Name == "CP9").Location.IsEqual(new NLLocation(997, 2000, 100)));
            }
            finally
            {
                Site.RemovePoints("CP9");
            }
        }

        [Fact]
        public void SetupAddPointHandsItsCallerThePickedPointAndTheShot()
        {
            Instrument.ConnectServo();
            Instrument.TS.InitializeTsSetupHeper(false);
            Instrument.Shot(Math.PI / 2, Math.PI / 2, 20.0);
            Site.RemovePoints("BS1");
            // BS1 is removed first, so the control point created here is the only BS1 the workflow
            // can pick.
            IGCPoint backsight = SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(1100.0, 2000.0, 50.0), "BS1");
            try
            {
                IWorkflow workflow = Gps.Start("TsSetupAddPointWorkflow");
                Site.Enter(string.Empty, "BS1");
                workflow.Accept();
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // Assert.Same requires the very object created above to be handed back, not an
                // equal point.
                Assert.Same(backsight, workflow.Args.GetData(TsSetupArgs.SelectedPt));
                // The slope distance handed back equals the 20.0 given to Instrument.Shot.
                Assert.Equal(20.0, ((TSShotData)workflow.Args.GetData(DataID.RECORDSHOT_TSSHOTDATA)).m_dSlopeDistance, 6);
            }
            finally
            {
                // Closing every workflow before the reset leaves no open workflow still holding
                // the instrument or point.
                Gps.CloseAll();
                Instrument.Reset();
                Site.RemovePoints("BS1");
            }
        }

        [Fact]
        public void GpsSystemCheckShowsTheStaticPositionsDeviationFromTheControlPoint()
        {
            Site.RemovePoints("CHK1");
            // The control point sits 0.03 m east, 0.04 m south and 0.02 m below the static
            // position handed in below, which gives the three deltas the panel must show.
            SCS900ShapeObjectDB.Instance.AppendControlPoint(new NLLocation(1000.03, 1999.96, 100.0), "CHK1", string.Empty);
            GPSInterface gps = Gps.StaticOnCalibratedSite();
            try
            {
                // Measured static on the origin, 100.02 m high: grid 1000, 2000, 100.02.
                gps.HandPosition(Gps.Solution(NLMath.DEG2RAD(45.0), NLMath.DEG2RAD(-93.0), 100.02, 0.01, 0.02, 9), new NLLocation(1000.0, 2000.0, 100.02));
                IWorkflow workflow = Gps.Start("GpsSystemCheckWorkflow");
                Site.Enter("Lbl_PointName", "CHK1");
                workflow.Accept();

                string panel = Gps.Panel();
                Assert.Contains("Lbl_DeltaEasting: 0.030 m", panel);
                Assert.Contains("Lbl_DeltaNorthing: 0.040 m", panel);
                Assert.Contains("Lbl_DeltaElev: 0.020 m", panel);

                // Accepting the result logs the check with the deviation.
                WorkflowManager.Instance.ActiveWorkflow.Accept();
                // The check's log section is the newest one, so it is read with Last.
                GCTaskSection log = GCDocumentManager.Instance.TaskLogger.Sections.Last();
                Assert.Equal("Log_SystemCheck", log.Title.ToString());
                Assert.Contains(log.Lines, l => l.Contains("Lbl_DeltaNorthing: 0.040 m"));
            }
            finally
            {
                Gps.LeaveCalibratedSite();
                Site.RemovePoints("CHK1");
            }
        }
    }
}
