/*
 * Drives three workflows through the host with no screen: the EZ level window placing a shot
 * against a set level, a stockpile scan recording one point per shot, and the road measure
 * settings being accepted. Each test writes its settings into the shared workflow args before it
 * opens the workflow, because a workflow reads those values when it starts. Results come from the
 * displays of the active panel's controls, from the point count in the job database, or from the
 * args themselves after Accept. The EZ level and stockpile tests close every workflow and reset
 * the devices and job in finally, so the singletons do not carry state into other tests.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class EZLevelWindowTests
    {
        [Theory]
        // Benchmark 100 m, target 1.5 m: a shot 3 m up reads 101.500 m, 0.500 m above the 101 m level.
        [InlineData(3.0, "[picture EZLevelAbove(0.500, 101.500 m)]")]
        // 2.4 m up reads 100.900 m, 0.100 m below.
        [InlineData(2.4, "[picture EZLevelBelow(100.900 m, 0.100)]")]
        // 2.51 m up reads 101.010 m: within the 0.02 m tolerance above.
        [InlineData(2.51, "[picture EZLevelWithin(0.010, 101.010 m, )]")]
        public void ShotShowsTheElevationAgainstTheLevel(double rise, string shown)
        {
            // Every EZ level setting is written here, including the zero offset and both
            // tolerances, so a value left in the shared args by another test cannot move the
            // expected readings.
            HostRun.FreshDevicesAndJob();
            WorkflowArgsQuickModifier settings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(EZLevelSettingsArgs));
            settings.SetDoubleValue(EZLevelSettingsArgs.BenchmarkElevation, 100.0);
            settings.SetDoubleValue(EZLevelSettingsArgs.EZLevelElevation, 101.0);
            settings.SetDoubleValue(EZLevelSettingsArgs.TargetHeight, 1.5);
            settings.SetDoubleValue(EZLevelSettingsArgs.OffsetElevation, 0.0);
            settings.SetDoubleValue(EZLevelSettingsArgs.ToleranceHigh, 0.02);
            settings.SetDoubleValue(EZLevelSettingsArgs.ToleranceLow, 0.02);
            // The station sits at the origin, so the shot's rise is the target's height above the
            // instrument. The expected readings follow benchmark + rise − target height, for
            // example 100 + 2.4 − 1.5 = 100.9, and that is compared with the 101 m level.
            InstrumentsInterface.TheInstruments.Connect();
            InstrumentsInterface.TheInstruments.SetStation(new NLLocation(0.0, 0.0, 0.0));
            MeasureFeature.HandTo("EZLevelWindowWorkflow");
            try
            {
                WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_EZLEVEL).Start();
                // The zenith angle is measured from the vertical. atan2(10, rise) and a slope
                // distance of √(100 + rise²) put the target 10 m out and rise metres up; for rise
                // 3 that gives about 1.279 rad and 10.440 m.
                double zenith = Math.Atan2(10.0, rise);
                WorkflowManager.Instance.Invoke(() => InstrumentsInterface.TheInstruments.HandShot(
                    new TSShotData { m_dAngleRight = 0.0, m_dZenithAngle = zenith, m_dSlopeDistance = Math.Sqrt(100.0 + rise * rise) }));

                // The expected picture text is looked for among all the displays on the current
                // panel, so its position on the panel does not matter.
                var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
                Assert.Contains(shown, panel.Controls.OfType<IHeadlessControl>().Select(c => c.Display));
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
                HostRun.FreshDevicesAndJob();
            }
        }
    }

    public class StockpileScanRunningTests
    {
        [Fact]
        public void ScanStoresAPointAShotAndPausesWhenTheInstrumentMeasuresNoMore()
        {
            Stockpile.PutBoundaryInJob();
            // The count is taken after the boundary is put in the job, so the assertion checks
            // only the points the scan adds.
            int points = SCS900ShapeObjectDB.Instance.GetAllPoints(null).Count;
            try
            {
                string shown = Stockpile.Scan(Shot(2.0), Shot(2.1), Shot(2.2));

                Assert.Contains("Lbl_Points_RecordedFormat(3)", shown);
                Assert.Equal(points + 3, SCS900ShapeObjectDB.Instance.GetAllPoints(null).Count);
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// The shots differ only in horizontal angle, so each of the three is a separate position
        /// at 40 m slope distance.
        /// </summary>
        private static TSShotData Shot(double angle)
        {
            return new TSShotData { m_bValidData = true, m_dAngleRight = angle, m_dZenithAngle = 1.5, m_dSlopeDistance = 40.0 };
        }
    }

    public class MeasureRoadSettingTests
    {
        [Fact]
        public void AcceptStoresTheSettingsAndSizesTheFeaturesCoverageGrid()
        {
            // The grid size is set before the workflow opens; the test then checks that Accept
            // passes it on to the map manager's coverage size.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MeasurementSettingBaseArgs)).SetDoubleValue(MeasurementSettingBaseArgs.GridSize, 2.5);
            // A subgrade offset left below the design by an earlier test would preselect "below".
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSubgrade, 0.0);
            MeasureFeature.HandTo("MeasureRoadSettingWorkflow");

            string output = HostRun.Run("MeasureRoadSettingWorkflow", "Lbl_SubgradeOffset=0.15");

            Assert.Contains("finished: Accepted", output);
            // The entered 0.15 replaces the zero written before the run, so the stored value can
            // only have come from this acceptance.
            Assert.Equal(0.15, StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue, 6);
            Assert.Equal(2.5, ((Brimeto.SCS900.Framework.Map.GCMapManager)WorkflowManager.Instance.MapManager).CoverageSize, 6);
        }
    }
}
