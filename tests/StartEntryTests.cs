namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Host;

    using Xunit;

    /// <summary>
    /// The start's entries that do the host's part: points and lines in the job, what to stake, a map tap,
    /// a left-bar or panel button, the instrument's station and shot, the receiver's position; and its refusals.
    /// </summary>
    public class StartEntryTests : IDisposable
    {
        /// <summary>The instrument and receiver that an entry connected are let go, the job's lines dropped.</summary>
        public void Dispose()
        {
            HostRun.FreshDevicesAndJob();
        }

        [Fact]
        public void DistanceBetweenTwoJobPointsTappedAfterTheLeftBarButton()
        {
            string output = HostRun.Run("ReviewEditDataWorkflow", "Point=SE1,21000,21000,10", "Point=SE2,21004,21003,12",
                "Button=ComputeDistance", "Tap=21000.3,21000.4", "Tap=21003.9,21003.2");

            // dN 4, dE 3: 5.000 in plan; dZ 2: sqrt(29) = 5.385 along the slope.
            Assert.Contains("Horizontal distance: 5.000", output);
            Assert.Contains("Slope distance: 5.385", output);
        }

        [Fact]
        public void StakingAJobLineShowsTheWayFromTheShotToTheLine()
        {
            string output = HostRun.Run("FEATURE_STAKE_OUT_LINE", "Point=SEL1,22000,22000,100", "Point=SEL2,22100,22000,110",
                "Line=SEL,SEL1,SEL2", "Stake=SEL", "Station=22000,21990,100,0", "Shot=90,90,7");

            // The shot lands 7 m east of the station, 3 m left of the line's start, which lies due east.
            Assert.Contains("topbar: 90.0000° 3.000", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Station_Abbr, 0.000 m) | ValueLabelWithValueFormat(Lbl_Offset_Abbr, -3.000 m)", output);
        }

        [Fact]
        public void TheReceiverPositionGivesTheWayToTheTappedPoint()
        {
            try
            {
                string output = HostRun.Run("SiteCalibrationAddPointWorkflow", "Point=SEC,23000,23000,100", "Tap=23000,23000", "Position=22996,22997,100");

                // From N 22996 / E 22997 the point lies 4 m north and 3 m east.
                Assert.Contains("Lbl_PointName: SEC", output);
                Assert.Contains("N 4.000 E 3.000", output);
            }
            finally
            {
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void ThePositionIsAStaticFixWithItsSatellitesAndPrecisionsOnTheSitesProjection()
        {
            // The site's projection: 45 N 93 W at N 2000 / E 1000; the receiver's tolerances 0.02 m and 0.03 m.
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.02);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.03);
            try
            {
                string output = HostRun.Run("GpsSystemCheckWorkflow", "Point=SEG,1999.96,1000.03,100", "Site=45,-93,2000,1000", "Position=2000,1000,100.02,9,0.01,0.02", "Lbl_PointName=SEG");

                // 9 satellites and precisions within the tolerances: the static position lies 0.040 m north, 0.030 m west and 0.020 m above the point.
                Assert.Contains("Lbl_DeltaNorthing: 0.040 m", output);
                Assert.Contains("Lbl_DeltaEasting: 0.030 m", output);
                Assert.Contains("Lbl_DeltaElev: 0.020 m", output);
            }
            finally
            {
                Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.0);
                Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.0);
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void ALabelInsideACompoundControlTakesItsValue()
        {
            string output = HostRun.Run("SiteCalibrationAddPointWorkflow", "Point=SED,24000,24000,100", "Lbl_PointName=SED");

            Assert.Contains("Lbl_PointName: SED", output);
            Assert.Contains("[Task_StaticModeSettings]", output);
        }

        [Fact]
        public void ButtonPressesAPanelButtonByItsText()
        {
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetBoolValue(CalibrationArgs.CalibrationFinalized, false);
            string output = HostRun.Run("SiteCalibratioWorkflow", "Button=Btn_Report");

            // The report of a calibration with no points yet asks for three measurements.
            Assert.Contains("[Workflow_CalibrationReport]", output);
            Assert.Contains("Msg_ThreeMeasurementsNeed", output);
        }

        [Fact]
        public void AButtonThatIsNeitherOnTheLeftBarNorOnThePanelIsRefused()
        {
            var output = new StringWriter();
            try
            {
                // ComputeDistance is a left-bar button of the review, not of the site calibration.
                Assert.Equal(2, Program.Run(new[] { "SiteCalibratioWorkflow", "Button=ComputeDistance" }, output));
                Assert.Contains("no button 'ComputeDistance' on the left bar or the panel", output.ToString());
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }

        [Fact]
        public void AnAcceptEntryTakesTheWizardToItsNextStepWhichTheEntriesAfterItFill()
        {
            string output = HostRun.Run("PointCreationWorkflow", "Point=SEA,25000,25000,12", "Button=iconPointCreationPointInDirection",
                "Tap=25000,25000", "Accept", "Lbl_HorizontalOffset=25", "Lbl_VerticalOffset=10%", "PointInDirection_ArrowRight=1");

            // The second step took the distance and slope; 25 m turned 90 degrees right of north from the origin is 25 m east, 2.5 m up.
            Assert.Contains("Lbl_HorizontalOffset: 25.000 m", output);
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint());
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("SEA"));
            Assert.Matches(@"stored: \S+ N 25000\.000 E 25025\.000 Z 14\.500", output);
        }

        [Fact]
        public void AfterAWaitTheStaticMeasurementEndsOnThePositionInTolerance()
        {
            // The site calibration's add point: the point, the static settings (0 s, 0.02 / 0.03 m), then a second
            // into the measurement the receiver reports 0.01 m: the measurement ends and with it the step.
            string output;
            try
            {
                output = HostRun.Run("SiteCalibrationAddPointWorkflow", "Point=SEW,6200,3500,55.5", "Site=38.5,-121.25,6200,3500",
                    "Position=6200,3500,55.5,9,0,0", "Lbl_PointName=SEW", "Accept", "Lbl_MinMeasuringTime=0", "Lbl_HorizontalTolerance=0.02",
                    "Lbl_VerticalTolerance=0.03", "Accept", "Wait=1.1", "Position=6200,3500,55.5,9,0.01,0.01");
            }
            finally
            {
                SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("SEW"));
                Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.0);
                Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.0);
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).ResetParamValue(ConnectGPSArgs.StaticModeTime);
            }

            Assert.Contains("[Task_StaticMeasurement]", output);
            Assert.EndsWith("finished: Accepted", output.Trim());
        }

        [Fact]
        public void AWorkflowWhoseConstructorFailsSaysWhereAndExitsOne()
        {
            var output = new StringWriter();

            // Run alone, the point manager's edit finds no point manager, which its caller hands it, while it is created.
            Assert.Equal(1, Program.Run(new[] { "PointManagerEditWorkflow" }, output));
            Assert.Contains("failed: Object reference not set to an instance of an object (NullReferenceException in PointManagerEditWorkflow..ctor)", output.ToString());
        }

        [Fact]
        public void ANameThatIsNoWorkflowOrFeatureExitsNonZero()
        {
            var output = new StringWriter();

            // RoadStationOffsetWorkflow is a task.
            Assert.Equal(2, Program.Run(new[] { "RoadStationOffsetWorkflow" }, output));
            Assert.Contains("'RoadStationOffsetWorkflow' is neither a WORKFLOW_TYPE member, a workflow class nor a FEATURE_TYPE member", output.ToString());
        }
    }
}
