/*
 * Exercises the site calibration, add-point and datum shift workflows. Each test seeds workflow
 * args and job points, starts a workflow through Gps or HostRun, and checks the panel text, the
 * stored args and the state of the receiver or projection engine. Resume is the shared setup: it
 * resets the projection engine, writes three calibration points and the tolerances into the args,
 * then starts the calibration workflow. The engine, the args and the job database are reached
 * through Instance and are shared by every test. Tests that change them undo it in finally blocks
 * by closing workflows, resetting the receiver or engine and removing the points they created.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class SiteCalibrationTests
    {
        /// <summary>
        /// Three points on the meridian 93 W, 0.001 degree apart (111.132 m at 45 N, see
        /// NoControlPointCalibrationTests), all measured at 250 m: the horizontal fit is exact;
        /// their elevations 100.00, 100.03, 99.97 give a height shift of the mean, -150.00.
        /// </summary>
        private static string StoredPoints()
        {
            return "<CalibrationPointList>"
                + Row("CAL1", 2000.0, 45.000, 100.00)
                + Row("CAL2", 2111.132, 45.001, 100.03)
                + Row("CAL3", 2222.264, 45.002, 99.97)
                + "</CalibrationPointList>";
        }

        private static string Row(string name, double north, double lat, double elevation)
        {
            // Formats with the invariant culture so the doubles are always written with a '.'
            // decimal point, whatever the machine's culture. Latitude and the fixed longitude of
            // -93 degrees are converted to radians. Northing, elevation, the fixed easting 1000
            // and the height 250 stay as given.
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "<CalibrationPointList><Point_Name>{0}</Point_Name><Northing>{1}</Northing><Easting>1000</Easting><Elevation>{2}</Elevation>"
                + "<Latitude>{3}</Latitude><Longitude>{4}</Longitude><Height>250</Height><UseHoriz>true</UseHoriz><UseVert>true</UseVert>"
                + "<AntennaHeight>2</AntennaHeight></CalibrationPointList>",
                name, north, elevation, NLMath.DEG2RAD(lat), NLMath.DEG2RAD(-93.0));
        }

        /// <summary>Opens the calibration on the stored points (the args' hidden "viewing" entry is set).</summary>
        internal static IProjectionEngine Resume(double toleranceV)
        {
            // Initialize runs on the engine before any args are written, so a calibration left by
            // an earlier test is not carried in; each finally block below repeats the same reset.
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            engine.Initialize();
            WorkflowArgsQuickModifier m = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object));
            m.SetBoolValue(CalibrationArgs.CalibrationFinalized, false);
            m.SetValue(CalibrationArgs.CalibrationPoints, NLSmartString.FromFixedText(StoredPoints()));
            m.SetValue(GPSSettingsArgs.GeoidName, NLSmartString.Empty);
            m.SetDoubleValue(GPSSettingsArgs.CalibrationToleranceH, 0.02);
            // Only the vertical tolerance differs between callers: 0.05 leaves the vertical RMS of
            // 0.0245 within tolerance, while 0.02 puts it out.
            m.SetDoubleValue(GPSSettingsArgs.CalibrationToleranceV, toleranceV);
            // All args are written before Gps.Start, so the workflow starts with them in place;
            // the engine is returned so the caller can read the fit results.
            Gps.Start("SiteCalibratioWorkflow", (string.Empty, true));
            return engine;
        }

        [Fact]
        public void AcceptAsksWhetherToGoOnCalibrating()
        {
            // The receiver is reset and the calibration marked not finalized before HostRun starts
            // the workflow.
            Gps.Reset();
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetBoolValue(CalibrationArgs.CalibrationFinalized, false);

            string output = HostRun.Run("SiteCalibratioWorkflow");

            // Together these show the instruction, the four buttons in this order, the accept
            // confirmation and "still open": accepting asks whether to go on instead of ending the
            // workflow.
            Assert.Contains("Msg_CalibrationInstructionFormat(Btn_AddPoint)", output);
            Assert.Contains("[Btn_AddPoint] [Btn_Settings] [Btn_MoveGpsBase] [Btn_Report]", output);
            Assert.Contains("Msg_AcceptCalibrationConfirmation", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void ResumedPointsShowTheirResidualsAndTheVerticalRms()
        {
            try
            {
                IProjectionEngine engine = Resume(0.05);
                string panel = Gps.Panel();

                // Fitted minus known elevation: 100.00 - 100.00, 100.00 - 100.03, 100.00 - 99.97; the
                // RMS of the three is sqrt((0 + 0.0009 + 0.0009) / 3) = 0.024.
                Assert.Contains("[x] CAL1 [x] 0.000 [x] 0.000", panel);
                Assert.Contains("[x] CAL2 [x] 0.000 [x] -0.030", panel);
                Assert.Contains("[x] CAL3 [x] 0.000 [x] 0.030", panel);
                Assert.True(engine.IsCalibrated());
                double east, north, elevation, slopeNorth, slopeEast, shift;
                engine.LocalizationGetResultsVertical(out east, out north, out elevation, out slopeNorth, out slopeEast, out shift);
                // The last out value is compared at four decimals: sqrt(0.0006) = 0.024495, which
                // rounds to 0.0245.
                Assert.Equal(0.0245, shift, 4);
            }
            finally
            {
                // Closing the workflows and reinitializing the engine keeps this calibration from
                // reaching the other tests.
                Gps.CloseAll();
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            }
        }

        [Fact]
        public void TheBaseCannotMoveWhileTheCalibrationIsOutOfTolerance()
        {
            try
            {
                // The vertical RMS 0.0245 is above 0.02.
                Resume(0.02);
                // With the calibration out of tolerance, pressing the move base button puts an
                // info message in the panel.
                Site.Press("Btn_MoveGpsBase");

                Assert.Contains("Info_CannotMoveOutOfTolBase", Gps.Panel());
            }
            finally
            {
                Gps.CloseAll();
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            }
        }

        [Fact]
        public void AddingAPointWithNoReceiverIsRefused()
        {
            // Gps.Reset runs without the Connect call that the add-point tests make after it, so
            // no receiver is connected and adding a point must be refused.
            Gps.Reset();
            try
            {
                Resume(0.05);
                Site.Press("Btn_AddPoint");

                Assert.Contains("Err_RoverConnectionRequired", Gps.Panel());
            }
            finally
            {
                Gps.CloseAll();
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            }
        }
    }

    public class SiteCalibrationAddPointTests
    {
        /// <summary>
        /// Removes any D3CAL left by an earlier run before creating it again at 1000 E 2000 N 100
        /// Z. It then picks the point by name and accepts. The caller accepts the returned workflow
        /// a second time, after entering the static settings.
        /// </summary>
        private static IWorkflow PickPoint()
        {
            Site.RemovePoints("D3CAL");
            SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(1000.0, 2000.0, 100.0), "D3CAL");
            IWorkflow workflow = Gps.Start("SiteCalibrationAddPointWorkflow");
            Site.Enter("Lbl_PointName", "D3CAL");
            workflow.Accept();
            return workflow;
        }

        [Fact]
        public void AcceptWithNoPointPickedIsRefused()
        {
            // Accepting without a point name reports an empty value and leaves the workflow open.
            string output = HostRun.Run("SiteCalibrationAddPointWorkflow");

            Assert.Contains("Err_ValueCannotBeEmpty", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void PickedPointLeadsToTheStaticSettingsWhichAreStoredAndSentToTheReceiver()
        {
            // Reset returns the receiver, which is connected here so the workflow has one to send
            // the tolerances to; the finally block resets it again.
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            try
            {
                IWorkflow workflow = PickPoint();
                Site.Enter("Lbl_MinMeasuringTime", "30");
                Site.Enter("Lbl_HorizontalTolerance", "0.02");
                Site.Enter("Lbl_VerticalTolerance", "0.04");
                workflow.Accept();

                // One accept both stores the time and tolerances in ConnectGPSArgs and sets the
                // tolerances on the receiver; the precision argument 6 compares to six decimals.
                Assert.Equal(30, ConnectGPSArgs.StaticModeTime.IntValue);
                Assert.Equal(0.02, ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue, 6);
                Assert.Equal(0.04, ConnectGPSArgs.LastGpsVertPrecision.DoubleValue, 6);
                Assert.Equal(0.02, gps.HorizontalPrecisionTolerance, 6);
                Assert.Equal(0.04, gps.VerticalPrecisionTolerance, 6);

                // The static measurement follows, held to the tolerances entered.
                string panel = Gps.Panel();
                Assert.Contains("ValueLabelWithValueFormat(Lbl_HorzSmallAbbr, 0.02)", panel);
                Assert.Contains("ValueLabelWithValueFormat(Lbl_VertSmallAbbr, 0.04)", panel);
            }
            finally
            {
                Gps.CloseAll();
                Gps.Reset();
                Site.RemovePoints("D3CAL");
            }
        }
    }

    public class ComputeDatumShiftTests
    {
        [Fact]
        public void WithNoReceiverNothingIsMeasured()
        {
            Gps.Reset();

            // With no receiver the point name field is still shown, and the workflow finishes
            // Accepted.
            string output = HostRun.Run("ComputeDatumShiftWorkflow");

            Assert.Contains("Lbl_PointName", output);
            Assert.Contains("finished: Accepted", output);
        }

        [Fact]
        public void ShiftIsTheKnownPointLessTheStaticPositionAndTheTolerancesAreRestored()
        {
            Site.RemovePoints("D3DS");
            // The known point lies 0.5 m east, 0.25 m north and 0.1 m above the position measured
            // below. The stored precisions 0.03 and 0.05 are set first so the test can check they
            // are back afterwards.
            SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(1000.5, 2000.25, 100.0), "D3DS");
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.03);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.05);
            GPSInterface gps = Gps.StaticOnCalibratedSite();
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            try
            {
                // Measured static on the origin, 99.9 m high: grid 1000, 2000, 99.9 (no height shift).
                // Its precisions are within the 0.15 m that the measurement holds to (a position
                // outside them would make the task measure again and again).
                gps.HandPosition(Gps.Solution(NLMath.DEG2RAD(45.0), NLMath.DEG2RAD(-93.0), 99.9, 0.01, 0.02, 9), new NLLocation(1000.0, 2000.0, 99.9));
                IWorkflow workflow = Gps.Start("ComputeDatumShiftWorkflow");
                Site.Enter("Lbl_PointName", "D3DS");
                workflow.Accept();

                // The results step shows the shift; accepting it sets the shift.
                Assert.Contains("Lbl_DeltaEasting: 0.500", Gps.Panel());
                // Accepting the active workflow, the results step, is what applies the shift.
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                double dx, dy, dz, rx, ry, rz;
                engine.GetRtxDatumShift(out dx, out dy, out dz, out rx, out ry, out rz);
                // Known minus measured: 1000.5 - 1000.0 = 0.5, 2000.25 - 2000.0 = 0.25 and 100.0 -
                // 99.9 = 0.1.
                Assert.Equal(0.5, dx, 6);
                Assert.Equal(0.25, dy, 6);
                Assert.Equal(0.1, dz, 6);
                // The 0.15 m held to during the static measurement does not stay: the stored
                // horizontal precision and both receiver tolerances are back to 0.03 and 0.05.
                Assert.Equal(0.03, ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue, 6);
                Assert.Equal(0.03, gps.HorizontalPrecisionTolerance, 6);
                Assert.Equal(0.05, gps.VerticalPrecisionTolerance, 6);
                Assert.True(workflow.IsFinished);
            }
            finally
            {
                // Leaving the calibrated site and removing D3DS undo the setup even when an
                // assertion fails.
                Gps.LeaveCalibratedSite();
                Site.RemovePoints("D3DS");
            }
        }
    }
}
