/*
 * Drives the site-setup workflows through their headless panels and checks what they show and what
 * they leave behind. The workflows covered are locator setup, control point entry, static control
 * point measurement, the GPS system check, benching the rover and its results, benchmark
 * measurement, and calibration with no control point. A test either hands HostRun.Run label=value
 * entries, or starts a workflow with Gps.Start, fills it through the Site helpers, accepts it, and
 * then reads the panel text or the workflow args. The tests share the WorkflowManager's args, the
 * job database singleton and the projection engine, so most set the args they assert on beforehand
 * and undo what they added in a finally block.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>What the tests of the calibration and control jobs share.</summary>
    internal static class Site
    {
        /// <summary>Presses the button with this text on the active panel, as a user would.</summary>
        public static void Press(string button)
        {
            // The cast throws if the active workflow's panel is not an expandable panel, and First
            // throws if no button group shows "[button]". Either way the test fails at this step
            // instead of pressing the wrong control.
            var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
            IHeadlessControl buttons = panel.AllControls().OfType<GCButtonGroupControl>()
                .First(b => b.Display.Contains("[" + button + "]"));
            // The press goes through WorkflowManager.Invoke, the same path Enter and the key
            // presses in the other tests take.
            WorkflowManager.Instance.Invoke(() => buttons.UserEnter(button));
        }

        /// <summary>Enters a value into the control with this label on the active panel.</summary>
        public static void Enter(string label, string value)
        {
            var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
            // Label must match exactly; if two controls share a label, only the first one gets the
            // value.
            IHeadlessControl control = panel.AllControls().OfType<IHeadlessControl>().First(c => c.Label == label);
            WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
        }

        /// <summary>Takes the points of these names out of the job.</summary>
        public static void RemovePoints(params string[] names)
        {
            foreach (string name in names)
            {
                // Looks the name up again after every delete, so all points sharing the name go,
                // one per pass. The loop ends when the lookup returns null.
                for (IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(name); point != null; point = SCS900ShapeObjectDB.Instance.GetPointByName(name))
                {
                    SCS900ShapeObjectDB.Instance.DeletePoint(point);
                }
            }
        }
    }

    /// <summary>
    /// Locator setup workflow tests: the choices that are stored on accept, and the entries it
    /// refuses.
    /// </summary>
    public class UtilityLocatorSetupTests
    {
        [Fact]
        public void ComPortLocatorSettingsAreStoredOnAccept()
        {
            // Puts COM port 0 and depth correction off into the args first, so the asserts below
            // can only pass if the workflow itself wrote 3 and true.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetIntValue(UtilityLocatorSetupArgs.LastUsedComPort, 0);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetBoolValue(UtilityLocatorSetupArgs.ApplyDepth, false);

            // The second brand is the one on a COM port (its name is hidden text, shown empty).
            string output = HostRun.Run("UtilityLocatorSetupWorkflow", "Lbl_Brand=", "Lbl_COMPort=3", "Lbl_ApplyDepthCorrection=Value_Yes");

            // The empty brand entry picks the brand the panel shows as RD8100, which is stored as
            // index 1. The COM port and the Yes answer land in their own args.
            Assert.Contains("Lbl_Brand: RD8100", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal(1, UtilityLocatorSetupArgs.LastDeviceBrand.IntValue);
            Assert.Equal(3, UtilityLocatorSetupArgs.LastUsedComPort.IntValue);
            Assert.True(UtilityLocatorSetupArgs.ApplyDepth.BoolValue);
        }

        [Fact]
        public void ComPortThatIsNoNumberIsRefused()
        {
            // A COM port of "x" fails number parsing, and the workflow stays open instead of
            // finishing.
            string output = HostRun.Run("UtilityLocatorSetupWorkflow", "Lbl_Brand=", "Lbl_COMPort=x");

            Assert.Contains("Err_InvalidNumber", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void ConnectingABluetoothLocatorWithNoDeviceAddedIsRefused()
        {
            // Brand 0 is selected beforehand, so Connect is pressed for that brand with a freshly
            // reset receiver and no device added.
            Gps.Reset();
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetIntValue(UtilityLocatorSetupArgs.LastDeviceBrand, 0);
            try
            {
                Gps.Start("UtilityLocatorSetupWorkflow");
                Site.Press("Btn_Connect");

                Assert.Contains("Err_NoDeviceAdded", Gps.Panel());
            }
            finally
            {
                // Closing in finally keeps a failed assert from leaving this workflow active for
                // the next test.
                Gps.CloseAll();
            }
        }
    }

    /// <summary>
    /// Tests for entering control points by hand: saving one, a name clash with the given point
    /// list, and a missing coordinate.
    /// </summary>
    public class AddControlPointsTests
    {
        /// <summary>
        /// The list passed as ALL_POINTS is the one the workflow checks names against, and it also
        /// receives saved points, as Assert.Single(points) shows.
        /// </summary>
        private static IWorkflow Start(List<IGCPoint> points)
        {
            return Gps.Start(
                "AddControlPointsWorkflow",
                (AddEditPointsWorkflowArgs.ALL_POINTS, points),
                (AddEditPointsWorkflowArgs.ALLOW_1D, false));
        }

        /// <summary>Closes the panel; the question whether to stay for the unsaved entry is answered No.</summary>
        private static void Close()
        {
            // Answering No to the stay-for-unsaved-entry question lets CloseAll finish. Resetting
            // the answer to null in finally gives later tests the default box behaviour again.
            GCUIFactory.Answer = MessageBoxResultType.No;
            try
            {
                Gps.CloseAll();
            }
            finally
            {
                GCUIFactory.Answer = null;
            }
        }

        [Fact]
        public void SavedPointGoesIntoTheJobAndTheNameMovesOn()
        {
            // Clears both names first, so a point left over from an earlier run can't make CP7
            // look taken or shift the next proposed name.
            Site.RemovePoints("CP7", "CP8");
            var points = new List<IGCPoint>();
            try
            {
                Start(points);
                Site.Enter("Lbl_PointName", "CP7");
                Site.Enter("Lbl_PointCode", "IRON");
                Site.Enter("Lbl_Northing", "2000.5");
                Site.Enter("Lbl_Easting", "1000.25");
                Site.Enter("Lbl_Elevation", "101.75");
                // On accept the entry is stored as a control point. Easting becomes x, northing y,
                // elevation z, and the code is kept in the Description attribute.
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                IGCPoint stored = SCS900ShapeObjectDB.Instance.GetPointByName("CP7");
                Assert.NotNull(stored);
                Assert.True(stored.IsControlPoint());
                NLLocation location = ((INLPointLocation)stored).Location;
                Assert.Equal(1000.25, location.x, 6);
                Assert.Equal(2000.5, location.y, 6);
                Assert.Equal(101.75, location.z, 6);
                Assert.Equal("IRON", stored[PointAttributes.Description]);
                // Exactly one point was added to the caller's list, the one just saved.
                Assert.Single(points);

                // The panel stays open for the next point, named on from the saved one.
                Assert.Contains("Lbl_PointName: CP8", Gps.Panel());
            }
            finally
            {
                Close();
                // Only CP7 is removed, because CP8 was proposed as the next name but never saved.
                Site.RemovePoints("CP7");
            }
        }

        [Fact]
        public void TakenNameIsReplacedByTheNextFreeOneAndNothingIsStored()
        {
            Site.RemovePoints("CP7", "CP8");
            // CP7 sits only in the passed list, at 0/0/0, not in the job. The clash below
            // therefore comes from the list alone.
            var taken = new List<IGCPoint> { new LocationPoint(new NLLocation(0.0, 0.0, 0.0), "CP7") };
            try
            {
                Start(taken);
                Site.Enter("Lbl_PointName", "CP7");
                Site.Enter("Lbl_Northing", "2000");
                Site.Enter("Lbl_Easting", "1000");
                Site.Enter("Lbl_Elevation", "100");
                WorkflowManager.Instance.ActiveWorkflow.Accept();
                string panel = Gps.Panel();

                // The workflow names the clash and the replacement (CP7, CP8), puts CP8 in the
                // name field, and stores nothing under CP7.
                Assert.Contains("Err_Next_PointFormat(CP7, CP8)", panel);
                Assert.Contains("Lbl_PointName: CP8", panel);
                Assert.Null(SCS900ShapeObjectDB.Instance.GetPointByName("CP7"));
            }
            finally
            {
                Close();
            }
        }

        [Fact]
        public void MissingNorthingIsRefused()
        {
            // Northing is never entered, so accepting runs into the empty northing field.
            Site.RemovePoints("CP7");
            try
            {
                Start(new List<IGCPoint>());
                Site.Enter("Lbl_PointName", "CP7");
                Site.Enter("Lbl_Easting", "1000");
                Site.Enter("Lbl_Elevation", "100");
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                // The empty northing is refused as an invalid number, and no point is stored.
                Assert.Contains("Err_InvalidNumber", Gps.Panel());
                Assert.Null(SCS900ShapeObjectDB.Instance.GetPointByName("CP7"));
            }
            finally
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Tests for measuring a static control point whose position is passed back to the requestor
    /// through the MoveBase args.
    /// </summary>
    public class MeasureControlPointTests
    {
        /// <summary>
        /// A requestor that moves the base (Bluetooth connection mode) asks for the static position:
        /// the receiver is set to static and handed a solution.
        /// </summary>
        private static GPSInterface StaticReceiver(int sats)
        {
            // Prepares the receiver in a fixed order: reset, connect, 1.5 m antenna in static
            // mode, precision limits, then one solution with the given satellite count.
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            gps.SetRoverAntennaHeight(1.5, MEASUREMODE.STATIC);
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.05);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.08);
            gps.HandPosition(Gps.Solution(45.125, -93.5, 251.25, 0.01, 0.02, sats), new NLLocation(1000.0, 2000.0, 251.25));
            // The MoveBase args are zeroed after the position is handed in. A 0 afterwards
            // therefore means the workflow passed nothing on.
            Gps.Set(ControlPointArgs.MoveBaseLat, 0.0);
            Gps.Set(ControlPointArgs.MoveBaseLng, 0.0);
            Gps.Set(ControlPointArgs.MoveBaseHt, 0.0);
            return gps;
        }

        private static void Measure(string name)
        {
            // ConnectionMode true stands for the requestor that moves the base, as described in
            // StaticReceiver's summary.
            Gps.Start("MeasureControlPointWorkflow", (WorkflowArgs.ConnectionMode, true), (string.Empty, false));
            Site.Enter("Lbl_PointName", name);
            WorkflowManager.Instance.ActiveWorkflow.Accept();
        }

        [Fact]
        public void StaticPositionIsHandedToTheRequestor()
        {
            StaticReceiver(8);
            try
            {
                Measure("BASE1");

                // The solution's latitude, longitude and height come back unchanged to nine
                // places, and the entered name is kept as the last control point name.
                Assert.Equal(45.125, ControlPointArgs.MoveBaseLat.DoubleValue, 9);
                Assert.Equal(-93.5, ControlPointArgs.MoveBaseLng.DoubleValue, 9);
                Assert.Equal(251.25, ControlPointArgs.MoveBaseHt.DoubleValue, 9);
                Assert.Equal("BASE1", ControlPointArgs.LastCtrlPointName.StringValue);
            }
            finally
            {
                Gps.CloseAll();
            }
        }

        [Fact]
        public void FewerThanFourSatellitesAreRefused()
        {
            // Three satellites, one below the four the test name sets as the floor.
            StaticReceiver(3);
            try
            {
                Measure("BASE1");

                // Refused with the satellite message, and MoveBaseLat stays at the 0 set in
                // StaticReceiver.
                Assert.Contains("Msg_NotEnoughSVs", Gps.Panel());
                Assert.Equal(0.0, ControlPointArgs.MoveBaseLat.DoubleValue);
            }
            finally
            {
                Gps.CloseAll();
            }
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            StaticReceiver(8);
            try
            {
                // The name field is left empty while the receiver has a valid 8-satellite static
                // solution, so only the name can cause the refusal.
                Measure(string.Empty);

                Assert.Contains("Err_ValueCannotBeEmpty", Gps.Panel());
                Assert.Equal(0.0, ControlPointArgs.MoveBaseLat.DoubleValue);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    /// <summary>
    /// Tests for the GPS system check: a known point with no receiver, and a missing or unknown
    /// point.
    /// </summary>
    public class GpsSystemCheckTests
    {
        /// <summary>
        /// Starts a new check each call and returns the panel text after accept, error messages
        /// included.
        /// </summary>
        private static string Check(string name)
        {
            Gps.Start("GpsSystemCheckWorkflow");
            Site.Enter("Lbl_PointName", name);
            WorkflowManager.Instance.ActiveWorkflow.Accept();
            return Gps.Panel();
        }

        [Fact]
        public void KnownPointWithNoReceiverEndsTheCheck()
        {
            // Reset with no Connect leaves the check without a receiver.
            Gps.Reset();
            Site.RemovePoints("CHK1");
            // CHK1 is added as a control point with an elevation, so the point lookup succeeds.
            SCS900ShapeObjectDB.Instance.AppendControlPoint(new NLLocation(1000.0, 2000.0, 100.0), "CHK1", string.Empty);
            try
            {
                IWorkflow workflow = Gps.Start("GpsSystemCheckWorkflow");
                Site.Enter("Lbl_PointName", "CHK1");
                workflow.Accept();

                // With a known point and no receiver, accept ends the workflow as Accepted.
                Assert.True(workflow.IsFinished);
                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
            }
            finally
            {
                Gps.CloseAll();
                Site.RemovePoints("CHK1");
            }
        }

        [Fact]
        public void NoPointOrAnUnknownOneIsRefused()
        {
            Gps.Reset();
            Site.RemovePoints("NOPE");
            try
            {
                // CloseAll between the two checks makes the second Check start a fresh workflow
                // instead of typing into the refused one.
                Assert.Contains("Err_NeedToSelectPoint", Check(string.Empty));
                Gps.CloseAll();
                // NOPE was removed from the job above, so the name can't be selected and is quoted
                // in the error.
                Assert.Contains("Err_PointNotSelectableFormat(NOPE)", Check("NOPE"));
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class BenchMyRoverTests
    {
        [Fact]
        public void PointWithNoElevationCannotBeBenchedOn()
        {
            // Connected this time, so the refusal below comes from the point and not from a
            // missing receiver.
            Gps.Reset().Connect();
            Site.RemovePoints("BM2D");
            // Only two coordinates are given, so BM2D has no elevation.
            SCS900ShapeObjectDB.Instance.AppendControlPoint(new NLLocation(1000.0, 2000.0), "BM2D", string.Empty);
            try
            {
                IWorkflow workflow = Gps.Start("BenchMyRoverWorkflow");
                Site.Enter("Lbl_PointName", "BM2D");
                workflow.Accept();

                // Refused as the wrong point type, and the workflow stays open.
                Assert.Contains("Err_InvalidPointType", Gps.Panel());
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Gps.CloseAll();
                Site.RemovePoints("BM2D");
            }
        }

        [Fact]
        public void TheStaticPositionOnTheBenchShowsItsOffsetsAndKeepsThem()
        {
            // The coordinate order arg is fixed at 0, so the delta labels read the same whatever a
            // previous test left there.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetIntValue(OpenWOWorkflowArgs.CoordinateOrder, 0);
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.05);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.08);
            Site.RemovePoints("BM1");
            // Bench BM1 at 1000.03 E, 1999.96 N, 100.0. Against the rover at 1000 E, 2000 N,
            // 100.02, the differences are 0.03, 0.04 and 0.02 m.
            SCS900ShapeObjectDB.Instance.AppendControlPoint(new NLLocation(1000.03, 1999.96, 100.0), "BM1", string.Empty);
            GPSInterface gps = Gps.StaticOnCalibratedSite();
            try
            {
                // Static on the calibration's origin, 100.02 m high: grid 1000 E, 2000 N, 100.02.
                gps.HandPosition(Gps.Solution(NLMath.DEG2RAD(45.0), NLMath.DEG2RAD(-93.0), 100.02, 0.01, 0.02, 9), new NLLocation(1000.0, 2000.0, 100.02));
                IWorkflow workflow = Gps.Start("BenchMyRoverWorkflow");
                Site.Enter("Lbl_PointName", "BM1");
                workflow.Accept();

                // Accepting on a bench with an elevation switches to the results workflow.
                Assert.Equal("BenchMyRoverResultsWorkflow", WorkflowManager.Instance.ActiveWorkflow.GetType().Name);
                string panel = Gps.Panel();
                Assert.Contains("Lbl_DeltaEasting: 0.030", panel);
                Assert.Contains("Lbl_DeltaNorthing: 0.040", panel);
                Assert.Contains("Lbl_DeltaElev: 0.020", panel);

                // The bench less the rover is kept for the rover's positions.
                WorkflowManager.Instance.ActiveWorkflow.Accept();
                Assert.Equal("BM1", BenchMyRoverArgs.BenchPointName.StringValue);
                // Bench minus rover: N 1999.96 − 2000 = −0.04, E 1000.03 − 1000 = 0.03, Elev 100 −
                // 100.02 = −0.02. The panel above shows these without sign.
                Assert.Equal(-0.04, BenchMyRoverArgs.DeltaNorthing.DoubleValue, 6);
                Assert.Equal(0.03, BenchMyRoverArgs.DeltaEasting.DoubleValue, 6);
                Assert.Equal(-0.02, BenchMyRoverArgs.DeltaElevation.DoubleValue, 6);
            }
            finally
            {
                // Leaves the calibrated site and resets every bench arg, so later tests see no
                // bench offset applied to the rover's positions.
                Gps.LeaveCalibratedSite();
                Site.RemovePoints("BM1");
                WorkflowArgsQuickModifier bench = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BenchMyRoverArgs));
                bench.ResetParamValue(BenchMyRoverArgs.BenchPointName);
                bench.ResetParamValue(BenchMyRoverArgs.DeltaNorthing);
                bench.ResetParamValue(BenchMyRoverArgs.DeltaEasting);
                bench.ResetParamValue(BenchMyRoverArgs.DeltaElevation);
            }
        }

        [Fact]
        public void WithAReceiverAPointMustBeSelected()
        {
            // A connected receiver but no point name: refused before any bench lookup.
            Gps.Reset().Connect();
            try
            {
                Gps.Start("BenchMyRoverWorkflow");
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                Assert.Contains("Err_NeedToSelectPoint", Gps.Panel());
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class BenchMyRoverResultsTests
    {
        [Fact]
        public void ShowsTheOffsetsBetweenTheBenchAndTheRoverPosition()
        {
            // Same coordinate order as the bench test, so the labels match.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object)).SetIntValue(OpenWOWorkflowArgs.CoordinateOrder, 0);
            try
            {
                // Bench 10 / 20 / 5, rover 10.015 / 19.980 / 5.030: |dE| 0.015, |dN| 0.020, |dElev| 0.030.
                Gps.Start(
                    "BenchMyRoverResultsWorkflow",
                    (ComputeDeltaValuesArgs.StHiPointLocation, new NLLocation(10.0, 20.0, 5.0)),
                    (ComputeDeltaValuesArgs.RvHiPointLocation, new NLLocation(10.015, 19.98, 5.03)));
                // The results workflow is started straight from the two location args, with no
                // receiver or job point involved.
                string panel = Gps.Panel();

                Assert.Contains("Lbl_DeltaEasting: 0.015", panel);
                Assert.Contains("Lbl_DeltaNorthing: 0.020", panel);
                // Each delta is shown to three decimals. Rover north 19.98 against bench 20
                // appears as 0.020.
                Assert.Contains("Lbl_DeltaElev: 0.030", panel);
            }
            finally
            {
                Gps.CloseAll();
            }
        }
    }

    public class MeasureBenchmarkTests
    {
        [Fact]
        public void EnteredInstrumentHeightGoesToTheInstrumentAndTheShotGivesTheStationElevation()
        {
            // The benchmark instrument height is zeroed first, so the 1.5 asserted later must come
            // from the entry.
            Gps.Set(TsSetupArgs.MeasureBenchmarkHI, 0.0);
            // The workflow's args are taken before the run so its stored data can be read once it
            // has finished.
            IWorkflowArgs args = WorkflowManager.Instance.GetWorkflowArgs("MeasureBenchmarkWorkflow");
            Instrument.ConnectServo();
            // One shot, 20 m at 95°, is queued on the servo instrument before the workflow starts.
            Instrument.Shot(System.Math.PI / 2, 95.0 * System.Math.PI / 180.0, 20.0);
            try
            {
                string output = HostRun.Run("MeasureBenchmarkWorkflow", "Lbl_Elevation=100", "Lbl_InstrumentHeight=1.5");

                Assert.Contains("finished: Accepted", output);
                Assert.Equal(1.5, TsSetupArgs.MeasureBenchmarkHI.DoubleValue, 6);
                // The entered height reaches both the stored arg and the instrument's HI.
                Assert.Equal(1.5, Instrument.TS.HI, 6);

                // The target on the benchmark (100) is 1.5 + 20 cos 95° - HR above the station's ground. The task keeps
                // that elevation under a hidden key, which XorStringDecoder gives back empty.
                double rise = 1.5 + (20.0 * System.Math.Cos(95.0 * System.Math.PI / 180.0)) - Instrument.TS.HR;
                // Worked through: 20 cos 95° = −1.743, so rise = −0.243 − HR; with HR 0 the
                // station ground would be 100.243.
                Assert.Equal(100.0 - rise, (double)args.GetData(string.Empty), 6);
            }
            finally
            {
                // Resets the instrument even when an assert fails, so the queued shot and the 1.5
                // HI don't carry over.
                Instrument.Reset();
            }
        }

        [Fact]
        public void EmptyBenchmarkElevationIsRefused()
        {
            // Only the instrument height is given; the empty benchmark elevation keeps the
            // workflow open.
            string output = HostRun.Run("MeasureBenchmarkWorkflow", "Lbl_InstrumentHeight=1.5");

            Assert.Contains("Err_ValueCannotBeEmpty", output);
            Assert.Contains("still open", output);
        }
    }

    /// <summary>
    /// Tests for calibrating the site from one entered point and a static position on it.
    /// </summary>
    public class NoControlPointCalibrationTests
    {
        [Fact]
        public void StaticPositionOnTheEnteredPointCalibratesTheSite()
        {
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            // Initialize clears any calibration, so IsCalibrated starts false and the assert below
            // shows this workflow calibrated the site.
            engine.Initialize();
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            Gps.Set(ConnectGPSArgs.LastGpsHorzPrecision, 0.05);
            Gps.Set(ConnectGPSArgs.LastGpsVertPrecision, 0.08);
            try
            {
                IWorkflow workflow = Gps.Start("NoControlPointCalibrationWorkflow");
                Site.Enter("Lbl_PointName", "CAL1");
                Site.Enter("Lbl_Easting", "1000");
                Site.Enter("Lbl_Northing", "2000");
                Site.Enter("Lbl_Elevation", "100");

                // The panel set the receiver to static; it measures 45 N 93 W (radians), 250 m on the point.
                gps.HandPosition(Gps.Solution(NLMath.DEG2RAD(45.0), NLMath.DEG2RAD(-93.0), 250.0, 0.01, 0.02, 8), new NLLocation(0.0, 0.0, 0.0));
                // The position is handed in after the grid values are entered and before accept,
                // which uses it as the static measurement on CAL1.
                workflow.Accept();

                Assert.True(engine.IsCalibrated());

                // The point itself: no residual.
                double horizontal, vertical, residual3d;
                ProjectionLocalizationDimension dimension;
                // With one point, index 0 is CAL1 itself, matched exactly, so both residuals are
                // zero.
                engine.LocalizationGetControlPointResiduals(0, out horizontal, out vertical, out residual3d, out dimension);
                Assert.Equal(0.0, horizontal, 6);
                Assert.Equal(0.0, vertical, 6);

                // 0.001 degree north of it: the WGS84 meridian radius at 45 degrees is
                // a(1-e2)/(1-e2 sin2 45)^1.5 = 6367381.8 m, so 111.132 m further north; 1 m higher
                // on the ellipsoid is 1 m higher on the site (height shift 100 - 250).
                double north, east, elevation;
                // Same longitude, so east stays 1000. Height 251 gives 251 − 250 + 100 = 101.
                engine.GeodeticToPlaneCoordinate(NLMath.DEG2RAD(45.001), NLMath.DEG2RAD(-93.0), 251.0, out north, out east, out elevation);
                Assert.Equal(2111.132, north, 3);
                Assert.Equal(1000.0, east, 6);
                Assert.Equal(101.0, elevation, 6);
            }
            finally
            {
                Gps.CloseAll();
                // Initializes again in finally so the calibration doesn't reach tests that expect
                // an uncalibrated engine.
                engine.Initialize();
            }
        }

        [Fact]
        public void FewerThanFourSatellitesAreRefused()
        {
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            engine.Initialize();
            GPSInterface gps = Gps.Reset();
            gps.Connect();
            // The three-satellite position is handed in before the run, so it is already current
            // when the workflow asks for it.
            gps.HandPosition(Gps.Solution(45.0, -93.0, 250.0, 0.01, 0.02, 3), new NLLocation(0.0, 0.0, 0.0));

            // The run enters all four values and accepts, so only the satellite count can cause
            // the refusal.
            string output = HostRun.Run("NoControlPointCalibrationWorkflow", "Lbl_PointName=CAL1", "Lbl_Easting=1000", "Lbl_Northing=2000", "Lbl_Elevation=100");

            Assert.Contains("Msg_NotEnoughSVs", output);
            // After the refusal the engine is still uncalibrated.
            Assert.False(engine.IsCalibrated());
        }

        [Fact]
        public void WithoutAStaticPositionItIsRefusedAndNothingIsCalibrated()
        {
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            engine.Initialize();
            // Reset with no Connect: there is no static position for the workflow to take.
            Gps.Reset();

            string output = HostRun.Run("NoControlPointCalibrationWorkflow", "Lbl_PointName=CAL1", "Lbl_Easting=1000", "Lbl_Northing=2000", "Lbl_Elevation=100");

            // The missing measurement is reported, the workflow stays open, and the engine stays
            // uncalibrated.
            Assert.Contains("Err_FailedToTakeMeasurement", output);
            Assert.Contains("still open", output);
            Assert.False(engine.IsCalibrated());
        }
    }
}
