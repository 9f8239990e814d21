/*
 * Runs the GPS, site calibration and related workflows one at a time and checks the text of their
 * panels, the params they store and the state of the shared receiver. The Gps helpers reset the
 * receiver and the canned message box answer, set params, build RTK solutions, and start a
 * workflow with data put into its args before Start. They also print the active panel and the
 * messages shown. Positions and locator readings reach a running workflow through
 * WorkflowManager.Invoke, and the panel is printed after that. The receiver, params and canned
 * answer are shared by every test, so tests that change them put them back in a finally, usually
 * after closing the workflows.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The receiver of the GPS and site calibration tests. It is a plain stand-in: not connected until a
    /// test connects it, and it answers with the positions the test hands it.
    /// </summary>
    internal static class Gps
    {
        /// <summary>A fresh receiver state: disconnected, no position, mask 0.</summary>
        public static GPSInterface Reset()
        {
            // TheReceivers is one shared receiver, so its state carries from test to test unless
            // reset here.
            GPSInterface gps = GPSInterface.TheReceivers;
            gps.DisconnectGps();
            gps.ChangeReceiverElevationMask(0);
            // Clears any canned message box answer a previous test left behind.
            GCUIFactory.Answer = null;
            return gps;
        }

        /// <summary>Sets a param as the host's settings do.</summary>
        public static void Set(DoubleParam param, double value)
        {
            // Writes the value the way the host's settings do, so workflows read it as the param's
            // current value.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetDoubleValue(param, value);
        }

        /// <summary>
        /// Marks the data valid with an RTK fix. HRms and VRms are the horizontal and vertical
        /// precisions the panels show, and sats is the satellite count.
        /// </summary>
        public static gpsRawData Solution(double lat, double lng, double ht, double hrms, double vrms, int sats)
        {
            return new gpsRawData(lat, lng, ht)
            {
                m_bValidData = true,
                m_dHRms = hrms,
                m_dVRms = vrms,
                m_iNumSatsUsedInPos = sats,
                SolutionType = rtkSolutionType.RTK_SOLUTION_RTK,
            };
        }

        /// <summary>
        /// A job that a calling workflow starts with data in its args: created the way the host
        /// creates it, its args handed the data, started, its panel printed as the start prints it.
        /// </summary>
        public static IWorkflow Start(string workflowClass, params (string Name, object Value)[] data)
        {
            // The host loads the feature set plug-in, as the start does.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            // Cleared so Panel lists only the messages this run shows.
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            // Data is put into the args before Start, so the workflow already has it while it
            // builds its first panel.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(workflowClass);
            foreach (var entry in data)
            {
                workflow.Args.SetData(entry.Name, entry.Value);
            }

            workflow.Start();
            return workflow;
        }

        /// <summary>The active panel's controls (Label: Display, one a line) and the messages shown.</summary>
        public static string Panel()
        {
            var output = new StringWriter();
            // With no active workflow, or a panel that is not a GCExpandablePanel, only the
            // messages are printed.
            if (WorkflowManager.Instance.ActiveWorkflow?.CurrentPanel is GCExpandablePanel panel)
            {
                foreach (IHeadlessControl control in panel.AllControls().OfType<IHeadlessControl>())
                {
                    // Each line reads "Label: Display", the form the tests match, as in
                    // "Lbl_DeltaEasting: 0.250".
                    output.WriteLine("  {0}: {1}", control.Label, control.Display);
                }
            }

            foreach (var message in GCUIFactory.Messages)
            {
                output.WriteLine("message: {0}", message);
            }

            return output.ToString();
        }

        public static void CloseAll()
        {
            WorkflowManager.Instance.CloseAll();
        }

        /// <summary>A receiver connected and measuring static (no antenna height) on a site calibrated at 45 N 93 W = 2000 N 1000 E.</summary>
        public static GPSInterface StaticOnCalibratedSite()
        {
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            engine.Initialize();
            // The latitude and longitude are converted from degrees to radians before they go to
            // the engine.
            engine.LocalizationInitialization(NLMath.DEG2RAD(45.0), NLMath.DEG2RAD(-93.0), 0.0, 2000.0, 1000.0, true, false, false, string.Empty, 0, string.Empty, string.Empty);
            GPSInterface gps = Reset();
            gps.Connect();
            // Height 0 in static mode, so measured heights are not lowered by an antenna.
            gps.SetRoverAntennaHeight(0.0, MEASUREMODE.STATIC);
            return gps;
        }

        /// <summary>Ends the workflows, disconnects the receiver and takes the calibration away.</summary>
        public static void LeaveCalibratedSite()
        {
            // The workflows close before the receiver is changed, so none of them is still running
            // when it is reset.
            CloseAll();
            GPSInterface.TheReceivers.SetRoverAntennaHeight(0.0, MEASUREMODE.NONE);
            Reset();
            // Initializing the engine again takes away the localization set up by
            // StaticOnCalibratedSite.
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
        }
    }

    public class SatelliteViewTests
    {
        [Fact]
        public void HandedPositionShowsItsSatellitesAndPrecisions()
        {
            GPSInterface gps = Gps.Reset();
            // The receiver is connected before the workflow starts.
            gps.Connect();
            try
            {
                Gps.Start("SatelliteViewWorkflow");
                gpsRawData solution = Gps.Solution(0.785, -1.623, 250.0, 0.012, 0.025, 9);
                solution.m_dPdop = 1.84;
                solution.m_dHdop = 0.96;
                solution.m_dVdop = 1.57;
                WorkflowManager.Instance.Invoke(() => gps.HandPosition(solution, new NLLocation(1000.0, 2000.0, 250.0)));
                string panel = Gps.Panel();

                Assert.Contains("Lbl_SatsInUse, 9", panel);
                Assert.Contains("Lbl_PositionFix, RTK_SOLUTION_RTK", panel);
                Assert.Contains("Lbl_HorzPrecision_Abbr, 0.012", panel);
                Assert.Contains("Lbl_VertPrecision_Abbr, 0.025", panel);
                // The DOPs are shown to one decimal: 1.84 as 1.8, 0.96 as 1.0 and 1.57 as 1.6.
                Assert.Contains("PDOP:, 1.8)", panel);
                Assert.Contains("HDOP:, 1.0)", panel);
                Assert.Contains("VDOP:, 1.6)", panel);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class ChangeElevationMaskTests
    {
        [Fact]
        public void EnteredMaskIsSentToTheReceiver()
        {
            // The receiver starts at mask 10, so the panel's starting value and the stored result
            // can be told apart from the entered 15.
            Gps.Reset().ChangeReceiverElevationMask(10);

            string output = HostRun.Run("ChangeElevationMaskWorkflow", "Lbl_ElevationMask=15");

            // The panel first shows the receiver's current mask of 10. The 15 keyed in reaches the
            // receiver only on accept.
            Assert.Contains("Lbl_ElevationMask: 10", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal(15, GPSInterface.TheReceivers.GetElevationMask());
        }

        [Fact]
        public void EmptyMaskIsRefusedAndTheReceiverKeepsItsMask()
        {
            Gps.Reset().ChangeReceiverElevationMask(10);

            string output = HostRun.Run("ChangeElevationMaskWorkflow", "Lbl_ElevationMask=");

            Assert.Contains("Err_NotAValidValue", output);
            Assert.Contains("still open", output);
            // The refused entry leaves the receiver's mask unchanged.
            Assert.Equal(10, GPSInterface.TheReceivers.GetElevationMask());
        }
    }

    public class EnterAntennaHeightTests
    {
        [Fact]
        public void EnteredHeightIsStoredAndWithoutATaskLoggerTheTaskStaysOpen()
        {
            Gps.Reset();
            // Zeroed first so the 1.8 read afterwards can only have come from the entry.
            Gps.Set(ConnectGPSArgs.LastAntennaHeight, 0.0);

            string output = HostRun.Run("EnterAntennaHeightWorkflow", "Lbl_AntennaHeight=1.8");

            // Standing mode (no mode handed in): the height goes to the standing antenna height;
            // the action then needs the caller's task logger, which the start does not hand in.
            Assert.Equal(1.8, ConnectGPSArgs.LastAntennaHeight.DoubleValue, 6);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void EnteredStaticHeightIsStoredAndSentToTheReceiverInStaticMode()
        {
            GPSInterface gps = Gps.Reset();
            Gps.Set(ConnectGPSArgs.LastStaticAntennaHeight, 0.0);
            Gps.Set(ConnectGPSArgs.LastAntennaHeight, 1.8);
            try
            {
                // Handing in static mode sends the entry to the static antenna height instead of
                // the standing one.
                IWorkflow workflow = Gps.Start("EnterAntennaHeightWorkflow", (WorkflowParams.WFP_AntennaMeasureMode, MEASUREMODE.MEASUREMODE_STATIC));
                Site.Enter("Lbl_AntennaHeight", "1.25");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Equal(1.25, ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue, 6);
                // The height and the mode both reach the receiver, not only the stored param.
                Assert.Equal(1.25, gps.RoverAntennaHeight, 6);
                Assert.Equal(MEASUREMODE.MEASUREMODE_STATIC, gps.currentMeasureMode());
            }
            finally
            {
                Gps.CloseAll();
                // Puts the receiver and the static height param back to what the next test
                // expects.
                gps.SetRoverAntennaHeight(0.0, MEASUREMODE.NONE);
                Gps.Set(ConnectGPSArgs.LastStaticAntennaHeight, 0.0);
            }
        }

        [Fact]
        public void EmptyHeightIsRefused()
        {
            Gps.Reset();

            string output = HostRun.Run("EnterAntennaHeightWorkflow", "Lbl_AntennaHeight=");

            Assert.Contains("Err_NotAValidValue", output);
            Assert.Contains("still open", output);
        }
    }

    public class MoveBaseTests
    {
        [Fact]
        public void AcceptDisconnectsTheReceiverAndKeepsTheNewBase()
        {
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            // The new base's latitude, longitude and height are set as the workflow's input.
            // LastMoveBaseLatitude is zeroed so its copy can be seen.
            Gps.Set(ControlPointArgs.MoveBaseLat, 45.5);
            Gps.Set(ControlPointArgs.MoveBaseLng, -93.25);
            Gps.Set(ControlPointArgs.MoveBaseHt, 251.5);
            Gps.Set(ConnectGPSArgs.LastMoveBaseLatitude, 0.0);

            string output = HostRun.Run("MoveBaseWorkflow");

            // With no canned answer the instruction message box is answered OK.
            Assert.Contains("Msg_MoveBaseAndSetupAtLoc -> OK", output);
            Assert.Contains("finished: Accepted", output);
            // Moving the base disconnects the receiver on accept.
            Assert.False(gps.IsReceiverConnected());
            Assert.Equal(45.5, ConnectGPSArgs.LastMoveBaseLatitude.DoubleValue, 9);
            Assert.Equal(-93.25, ConnectGPSArgs.LastMoveBaseLongitude.DoubleValue, 9);
            Assert.Equal(251.5, ConnectGPSArgs.LastMoveBaseHeight.DoubleValue, 9);
        }

        [Fact]
        public void CancelledInstructionLeavesTheBaseAsItWas()
        {
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            Gps.Set(ControlPointArgs.MoveBaseLat, 45.5);
            Gps.Set(ConnectGPSArgs.LastMoveBaseLatitude, 0.0);
            // Cancel answers the instruction box, and the workflow then stays open with nothing
            // changed.
            GCUIFactory.Answer = MessageBoxResultType.Cancel;
            try
            {
                string output = HostRun.Run("MoveBaseWorkflow");

                Assert.Contains("still open", output);
                Assert.True(gps.IsReceiverConnected());
                Assert.Equal(0.0, ConnectGPSArgs.LastMoveBaseLatitude.DoubleValue);
            }
            finally
            {
                GCUIFactory.Answer = null;
            }
        }
    }

    public class CalibrationReportTests
    {
        [Fact]
        public void WithNoResultHandedInItAsksForThreeMeasurements()
        {
            // With no data in the args, the report asks for three measurements and still finishes
            // accepted.
            string output = HostRun.Run("CalibrationReportWorkflow");

            Assert.Contains("Msg_ThreeMeasurementsNeed", output);
            Assert.Contains("finished: Accepted", output);
        }

        [Fact]
        public void HandedResultShowsItsMessageAndTitle()
        {
            try
            {
                // The message, the tolerance flag and the title are handed in as args data, as a
                // calling workflow would.
                Gps.Start(
                    "CalibrationReportWorkflow",
                    ("Message", NLSmartString.FromFixedText("Residuals 0.012 m")),
                    ("IsOutOfTolerance", false),
                    ("CheckReportTitle", NLSmartString.FromFixedText("CP1")));
                string panel = Gps.Panel();

                Assert.Contains("Residuals 0.012 m", panel);
                // With IsOutOfTolerance false, the in-tolerance picture is shown.
                Assert.Contains("[picture In_Tolerance()]", panel);
                Assert.Contains("CP1", panel);
                Assert.DoesNotContain("Msg_ThreeMeasurementsNeed", panel);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class ComputeDatumShiftResultsTests
    {
        [Fact]
        public void ShowsTheShiftBetweenTheKnownAndTheMeasuredPoint()
        {
            try
            {
                // Known 500.000 / 600.000 / 50.000, measured 500.250 / 599.500 / 49.900:
                // |dE| = 0.250, |dN| = 0.500, |dElev| = 0.100.
                IWorkflow workflow = Gps.Start(
                    "ComputeDatumShiftResultsWorkflow",
                    ("SelectedLoc", new NLLocation(500.0, 600.0, 50.0)),
                    ("MeasuredLoc", new NLLocation(500.25, 599.5, 49.9)));
                string panel = Gps.Panel();
                Assert.Contains("Lbl_DeltaEasting: 0.250", panel);
                Assert.Contains("Lbl_DeltaNorthing: 0.500", panel);
                Assert.Contains("Lbl_DeltaElev: 0.100", panel);
                // The workflow puts its results group into its own args.
                Assert.NotNull(workflow.Args.GetData("ResultsGroup"));
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class CheckControlPointResultTests
    {
        /// <summary>
        /// Sets both calibration tolerances and prints the panel before the finally closes the
        /// workflow. The deltas in the panel are the same for every caller, so only the tolerance
        /// verdict changes.
        /// </summary>
        private static string Check(double toleranceH, double toleranceV)
        {
            Gps.Set(GPSSettingsArgs.CalibrationToleranceH, toleranceH);
            Gps.Set(GPSSettingsArgs.CalibrationToleranceV, toleranceV);
            try
            {
                // Control 1000 / 2000 / 100, measured 1000.030 / 1999.960 / 100.020:
                // dE 0.030, dN 0.040, horizontal 0.050, vertical 0.020.
                Gps.Start(
                    "CheckControlPointResultWorkflow",
                    ("CalcPos", new NLLocation(1000.0, 2000.0, 100.0)),
                    ("MeasPos", new NLLocation(1000.03, 1999.96, 100.02)));
                return Gps.Panel();
            }
            finally
            {
                Gps.CloseAll();
            }
        }

        [Fact]
        public void DeviationWithinToleranceIsReportedInTolerance()
        {
            // The horizontal √(0.03² + 0.04²) = 0.05 is within 0.06, and the vertical 0.02 is
            // within 0.03.
            string panel = Check(0.06, 0.03);

            Assert.Contains("Lbl_DeltaEasting: 0.030", panel);
            Assert.Contains("Lbl_DeltaNorthing: 0.040", panel);
            Assert.Contains("Lbl_DeltaElev: 0.020", panel);
            Assert.Contains("Info_PosPrecIsInTol", panel);
        }

        [Fact]
        public void HorizontalDistanceOverToleranceIsReportedOutOfTolerance()
        {
            // 0.050 horizontally is over 0.045, though each of dE and dN is under it.
            Assert.Contains("Info_PosPrecIsOutOfTol", Check(0.045, 0.03));
        }

        [Fact]
        public void VerticalDeviationOverToleranceIsReportedOutOfTolerance()
        {
            // Horizontal 0.05 is within 0.06, but the vertical 0.02 is over 0.015.
            Assert.Contains("Info_PosPrecIsOutOfTol", Check(0.06, 0.015));
        }

        /// <summary>
        /// The user last chose to check another point (and the calibration's scale is not fixed to 1):
        /// the result shows the check another point box ticked.
        /// </summary>
        [Fact]
        public void CheckAnotherPointBoxShowsTheLastChoice()
        {
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ControlPointArgs));
            // The current values are saved so the finally can put them back for later tests.
            bool checkAnother = ControlPointArgs.CheckAnotherPt.BoolValue;
            bool fixedScale = GPSSettingsArgs.UseFixedScale.BoolValue;
            modifier.SetBoolValue(ControlPointArgs.CheckAnotherPt, true);
            modifier.SetBoolValue(GPSSettingsArgs.UseFixedScale, false);
            try
            {
                // The ticked box shows as "[x]" followed by its item.
                Assert.Contains("Item_CheckAnotherPoint: [x] Item_CheckAnotherPoint", Check(0.06, 0.03));
            }
            finally
            {
                modifier.SetBoolValue(ControlPointArgs.CheckAnotherPt, checkAnother);
                modifier.SetBoolValue(GPSSettingsArgs.UseFixedScale, fixedScale);
            }
        }
    }

    public class BenchMyRoverCheckResultTests
    {
        [Fact]
        public void BenchDeltasOverTheHorizontalToleranceFail()
        {
            Gps.Set(GPSSettingsArgs.CalibrationToleranceH, 0.02);
            // The vertical 0.03 is within 0.05, so only the horizontal deviation can fail the
            // check.
            Gps.Set(GPSSettingsArgs.CalibrationToleranceV, 0.05);
            try
            {
                // Bench 10 / 20 / 5, rover 10.015 / 20.020 / 5.030.
                Gps.Start(
                    "BenchMyRoverCheckResultWorkflow",
                    ("CalcPos", new NLLocation(10.0, 20.0, 5.0)),
                    ("MeasPos", new NLLocation(10.015, 20.02, 5.03)));
                string panel = Gps.Panel();

                // dE 0.015, dN 0.020: horizontal 0.025 > 0.02.
                Assert.Contains("Lbl_DeltaEasting: 0.015", panel);
                Assert.Contains("Lbl_DeltaNorthing: 0.020", panel);
                Assert.Contains("Lbl_DeltaElev: 0.030", panel);
                Assert.Contains("Info_PosPrecIsOutOfTol", panel);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class StaticMeasurementTests
    {
        [Fact]
        public void HandedPrecisionsShowAgainstTheExpectedOnes()
        {
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            // The expected precisions are set as params. The panel shows them next to the
            // precisions of the position handed in.
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.05);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.08);
            try
            {
                Gps.Start("StaticMeasurementWorkflow", ("StaticModeStartTime", false), ("DataLoggingEnabled", "CP1"));
                WorkflowManager.Instance.Invoke(() => gps.HandPosition(Gps.Solution(45.0, -93.0, 250.0, 0.02, 0.03, 8), new NLLocation(1000.0, 2000.0, 250.0)));
                string panel = Gps.Panel();

                // The expected 0.05 is shown as set, and the measured precisions with three
                // decimals: 0.020 and 0.030.
                Assert.Contains("Lbl_HorzSmallAbbr, 0.05", panel);
                Assert.Contains("Lbl_HorzSmallAbbr, 0.020", panel);
                Assert.Contains("Lbl_VertSmallAbbr, 0.030", panel);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class StaticMeasurementEndTests
    {
        [Fact]
        public void WhenTheTimeIsUpInToleranceTheMeasurementEnds()
        {
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.05);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.08);
            var settings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object));
            // A 0 s measurement time means the first position handed in after a second is already
            // past the time.
            settings.SetIntValue(ConnectGPSArgs.StaticModeTime, 0);
            try
            {
                IWorkflow workflow = Gps.Start("StaticMeasurementWorkflow", ("StaticModeStartTime", false), ("DataLoggingEnabled", "CP1"));

                // A second into a 0 s measurement the time is up; 0.02 and 0.03 are within 0.05 and 0.08: the task posts OK.
                System.Threading.Thread.Sleep(1100);
                WorkflowManager.Instance.Invoke(() => gps.HandPosition(Gps.Solution(45.0, -93.0, 250.0, 0.02, 0.03, 8), new NLLocation(1000.0, 2000.0, 250.0)));

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
            }
            finally
            {
                // Puts the measurement time back to its default for later tests.
                settings.ResetParamValue(ConnectGPSArgs.StaticModeTime);
                Gps.CloseAll();
            }
        }
    }

    public class UtilityLocatorTestTests
    {
        [Fact]
        public void LocatorReadingShowsItsDepthFrequencyAndCurrent()
        {
            GPSInterface gps = Gps.Reset();
            try
            {
                Gps.Start("UtilityLocatorTestWorkflow");
                var reading = new RadioDetectionEventArg("M 1.20cm") { Depth = "1.20", FrequencyInHz = "33000", LocateCurrent = "45" };
                // The reading reaches the running workflow through Invoke, as positions do.
                WorkflowManager.Instance.Invoke(() => gps.HandRadioDetection(reading));
                string panel = Gps.Panel();

                Assert.Contains("M 1.20in", panel);
                Assert.Contains("33000", panel);
                Assert.Contains("45", panel);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class StatusTests
    {
        [Fact]
        public void ListsTheLoadedFeaturesTheHostHandsIn()
        {
            try
            {
                var loaded = new System.Collections.Generic.List<NLSmartString>
                {
                    NLSmartString.FromFixedText("Brimeto.SCS900.FeatureSet 1.0"),
                };
                // The loaded feature names are handed in as a list under the key the status
                // workflow reads.
                Gps.Start("StatusWorkflow", (Brimeto.SCS900.Resources.EnumData.DT_ROADWAY_LOADED_FEATURE, loaded));

                Assert.Contains("Brimeto.SCS900.FeatureSet 1.0", Gps.Panel());
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }
}
