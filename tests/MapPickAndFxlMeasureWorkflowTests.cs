/*
 * Helpers and tests for map pick workflows and for the measure workflows that use an FXL code. A
 * test either runs a workflow through HostRun.Run with named entries and reads what it printed, or
 * opens it with MapPickRun.Open, taps job points through MapPickRun.Tap, accepts, and reads the
 * result and the kept args. Settings such as the plane's point names and the save options are set
 * through quick modifiers before a run and read back from the static args after it. Points use B7
 * names placed from 7700 to 9000 in plan, and are reused by name rather than deleted between
 * tests.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;
    using System.Reflection;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>What the map pick tests share: job points far from the other tests' ones, a job opened by class name, map taps.</summary>
    internal static class MapPickRun
    {
        /// <summary>
        /// An existing point with the name is returned as it is, whatever coordinates are given, so
        /// a name reused with other coordinates keeps its first location.
        /// </summary>
        public static IGCPoint Point(string name, double x, double y, double z)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            return db.GetPointByName(name) ?? db.CreateJobPoint(new NLLocation(x, y, z), name);
        }

        /// <summary>The args the host keeps for the workflow class, which its caller fills.</summary>
        public static IWorkflowArgs Args(string workflow)
        {
            // Loads the FeatureSet assembly before the args are looked up by workflow class name.
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            // The returned args are the object the manager keeps, so data set on it before a run
            // is seen by the workflow and read back after.
            return WorkflowManager.Instance.GetWorkflowArgs(workflow);
        }

        /// <summary>Opens the workflow by class name, with no instrument or receiver connected.</summary>
        public static IWorkflow Open(string workflow)
        {
            // Closing first leaves the new workflow as the only active one, which Tap relies on
            // when it reads ActiveWorkflow.
            WorkflowManager.Instance.CloseAll();
            InstrumentsInterface.TheInstruments.Disconnect();
            GPSInterface.TheReceivers.DisconnectGps();
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            // Clearing the messages makes Messages report only what this run showed.
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            IWorkflow opened = WorkflowManager.Instance.CreateWorkflow(workflow);
            // Started before returning, so its current task is ready for Tap.
            opened.Start();
            return opened;
        }

        public static void Tap(params IGCPoint[] points)
        {
            // The cast throws if the current task is not a MapBasedWorkflowTask.
            var task = (MapBasedWorkflowTask)WorkflowManager.Instance.ActiveWorkflow.CurrentTask;
            foreach (IGCPoint point in points)
            {
                // Taps at the point's plan position with elevation 0, so the pick is made by
                // easting and northing alone.
                task.TapMap(new NLLocation(point.Location.x, point.Location.y, 0));
            }
        }

        public static string Messages()
        {
            // One message per line, or an empty string when none was shown.
            return string.Join("\n", GCUIFactory.Messages);
        }

        public static MapPolyline[] DrawnLines()
        {
            // Reads the plan map's temporary objects, where a workflow draws its pick aids,
            // keeping only polylines.
            var tempDB = (MapTemporaryDB)WorkflowManager.Instance.MapManager.GetPlanMap().GetTemporaryDB();
            return tempDB.Objects.OfType<MapPolyline>().ToArray();
        }
    }

    public class ThreePointPlaneTests
    {
        /// <summary>The names of the plane's points kept in the settings (empty: none).</summary>
        private static void Plane(string first, string second, string third)
        {
            // An empty name leaves that plane point unset.
            var plane = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutPlaneSettingsArgs));
            plane.SetValue(StakeoutPlaneSettingsArgs.PlaneFirstPoint, NLSmartString.FromFixedText(first));
            plane.SetValue(StakeoutPlaneSettingsArgs.PlaneSecondPoint, NLSmartString.FromFixedText(second));
            plane.SetValue(StakeoutPlaneSettingsArgs.PlaneThirdPoint, NLSmartString.FromFixedText(third));
        }

        [Fact]
        public void APlaneAlreadyDefinedByThreeJobPointsIsAcceptedAsItIs()
        {
            MapPickRun.Point("B7PL7", 7700, 8200, 100);
            MapPickRun.Point("B7PL8", 7800, 8200, 101);
            MapPickRun.Point("B7PL9", 7700, 8300, 102);
            Plane("B7PL7", "B7PL8", "B7PL9");

            // No entries are given, so the workflow finishes with the three names already stored.
            string output = HostRun.Run("ThreePointPlaneWorkflow");

            Assert.Contains("finished: Accepted", output);
            // The second name is still the one set before the run.
            Assert.Equal("B7PL8", StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
        }

        [Fact]
        public void ThreePointsPickedOnTheMapAreStoredAsThePlane()
        {
            IGCPoint a = MapPickRun.Point("B7PL1", 7700, 7700, 100);
            IGCPoint b = MapPickRun.Point("B7PL2", 7800, 7700, 101);
            IGCPoint c = MapPickRun.Point("B7PL3", 7700, 7800, 102);
            Plane(string.Empty, string.Empty, string.Empty);
            IWorkflow workflow = MapPickRun.Open("ThreePointPlaneWorkflow");
            try
            {
                // Tap order fixes the order stored: a first, b second, c third.
                MapPickRun.Tap(a, b, c);
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // Names rather than coordinates are stored, read back from the settings args.
                Assert.Equal("B7PL1", StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue);
                Assert.Equal("B7PL2", StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
                Assert.Equal("B7PL3", StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue);
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }

        [Fact]
        public void APointTappedAgainIsDroppedAndA2DPointIsRefused()
        {
            IGCPoint a = MapPickRun.Point("B7PL4", 7700, 8000, 100);
            IGCPoint b = MapPickRun.Point("B7PL5", 7800, 8000, 101);
            IGCPoint c = MapPickRun.Point("B7PL6", 7700, 8100, 102);
            IGCPoint flat = MapPickRun.Point("B7PL2D", 7800, 8100, NLConstants.MissingValue);
            Plane(string.Empty, string.Empty, string.Empty);
            IWorkflow workflow = MapPickRun.Open("ThreePointPlaneWorkflow");
            try
            {
                // Trace: a is picked, b is picked, the second b drops it again, and the 2D point
                // is refused, leaving only a.
                MapPickRun.Tap(a, b, b, flat);
                Assert.Contains("Err_InvalidPointType", MapPickRun.Messages());

                // Without three points, accept measures a point: no instrument is connected.
                workflow.Accept();
                // Open disconnected every instrument and receiver, so measuring fails and the
                // workflow stays open.
                Assert.Contains("Err_FailedToMeasure", MapPickRun.Messages());
                Assert.False(workflow.IsFinished);

                // b and c join a, giving three points in the order a, b, c.
                MapPickRun.Tap(b, c);
                workflow.Accept();
                Assert.Equal("B7PL4", StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue);
                Assert.Equal("B7PL5", StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
                Assert.Equal("B7PL6", StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue);
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }
    }

    public class SelectPointFromMapTests
    {
        [Fact]
        public void ThePointItsCallerHandsItIsShownAndAcceptHandsItBack()
        {
            IGCPoint point = MapPickRun.Point("B7SP1", 7700, 8400, 50);
            var args = (SelectObjectsWorkflowArgs)MapPickRun.Args("SelectPointFromMapWorkflow");
            // The default object is the point the workflow is handed and shows on start.
            args.SetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject, point);

            string output = HostRun.Run("SelectPointFromMapWorkflow");

            Assert.Contains("Lbl_PointName: B7SP1", output);
            Assert.Contains("finished: Accepted", output);
            // Accepting without a tap hands back the same point it was given.
            Assert.Same(point, args.GetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject));
        }

        [Fact]
        public void APointTappedOnTheMapIsHandedBack()
        {
            IGCPoint point = MapPickRun.Point("B7SP3", 7900, 8400, 51);
            var args = (SelectObjectsWorkflowArgs)MapPickRun.Args("SelectPointFromMapWorkflow");
            // Cleared because the args outlive a test and could still hold the point of an earlier
            // one.
            args.SetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject, null);
            IWorkflow workflow = MapPickRun.Open("SelectPointFromMapWorkflow");
            try
            {
                // Tapping picks the point, as no default object is set.
                MapPickRun.Tap(point);
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Same(point, args.GetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject));
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }

        [Fact]
        public void A2DPointIsRefusedWhere3DIsNeededAndNothingPickedIsRefusedWithoutMeasuring()
        {
            IGCPoint flat = MapPickRun.Point("B7SP2D", 7800, 8400, NLConstants.MissingValue);
            var args = (SelectObjectsWorkflowArgs)MapPickRun.Args("SelectPointFromMapWorkflow");
            // With measuring off and 3D points required, neither a 2D pick nor an empty accept can
            // finish the workflow.
            args.AllowPointMeasuring = false;
            args.NeedToCheckFor3DPoints = true;
            args.SetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject, null);
            IWorkflow workflow = MapPickRun.Open("SelectPointFromMapWorkflow");
            try
            {
                MapPickRun.Tap(flat);
                Assert.Contains("Err_InvalidPointType", MapPickRun.Messages());

                workflow.Accept();
                // With measuring off, an empty accept shows this error instead of trying to
                // measure.
                Assert.Contains("Err_SelectAnItem", MapPickRun.Messages());
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                // Restored because these kept args are shared with the other select tests.
                args.AllowPointMeasuring = true;
                args.NeedToCheckFor3DPoints = false;
                WorkflowManager.Instance.CloseAll();
            }
        }
    }

    public class SelectPointWithDirectionTests
    {
        [Fact]
        public void ThePickedPointIsDrawnAsTheDirectionFromTheOrigin()
        {
            IGCPoint origin = MapPickRun.Point("B7DO", 7700, 8700, 20);
            IGCPoint toward = MapPickRun.Point("B7DT", 7730, 8740, 21);
            // The origin is named through the plane settings args, which the workflow reads the
            // origin from.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutPlaneSettingsArgs)).SetValue(StakeoutPlaneSettingsArgs.OriginalPoint, NLSmartString.FromFixedText("B7DO"));
            var args = (SelectObjectsWorkflowArgs)MapPickRun.Args("SelectPointWithDirectionWorkflow");
            args.SetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject, null);
            IWorkflow workflow = MapPickRun.Open("SelectPointWithDirectionWorkflow");
            try
            {
                MapPickRun.Tap(toward);

                // One arrow from the origin to the picked point: 30 m east, 40 m north, 50 m long.
                MapPolyline arrow = Assert.Single(MapPickRun.DrawnLines());
                Assert.True(arrow.DrawArrowsFlag);
                IMapSegment segment = Assert.Single(arrow.GetSegments());
                var line = (MapLine)segment;
                Assert.Equal(7700, line.Location1.x, 6);
                Assert.Equal(8700, line.Location1.y, 6);
                // The length is checked rather than the end point, with Inverse giving the
                // distance between the two ends.
                Assert.Equal(50.0, line.Location1.Inverse(line.Location2), 6);

                workflow.Accept();
                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // The picked point, not the origin, is handed back.
                Assert.Same(toward, args.GetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject));
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }
    }

    public class SelectCheckObjFromMapTests
    {
        [Fact]
        public void AnObjectNameTheJobDoesNotHoldIsRefused()
        {
            // With no entry, the name taken is Value_Pick, which the job does not hold, so the
            // workflow is refused and left open.
            string output = HostRun.Run("SelectCheckObjFromMapWorkflow");

            Assert.Contains("Err_ObjectNameDoesntExistFormat(Value_Pick)", output);
            Assert.Contains("still open", output);
        }
    }
    public class MeasureWithFxlCodeTests
    {
        /// <summary>The job's code list holds the code, which the measure feature made the current one.</summary>
        private static void CurrentCode(string code, FXLFILE_FEATURE feature)
        {
            // Looks the code up in the job's FXL file and adds it, with a property of the same
            // name, only if it is missing, so repeated tests don't add duplicates.
            FxlFile file = SCS900ShapeObjectDB.Instance.GetFxlFile();
            if (!file.FindCode(code, out FxlCode fxlCode))
            {
                fxlCode = new FxlCode(code, feature);
                fxlCode.SetProperty(new FxlCodeProperty { sName = code });
                file.m_CodeLists.Add(fxlCode);
            }

            // Makes the code the current one the measure workflows read.
            file.SetCodeAttribute(code);
            var save = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            // Turned off so the measure workflows show their other options as well as the FXL
            // attributes.
            save.SetValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, false);
        }

        [Fact]
        public void ThePointNameAndOptionsEnteredAreKeptForTheMeasurement()
        {
            CurrentCode("B7TREE", FXLFILE_FEATURE.FXLFT_POINT);

            // The point name and the show every time option are entered, then the workflow
            // finishes.
            string output = HostRun.Run("MeasurePointWithFXLCodeWorkflow", "Lbl_PointName=B7FX1", "Lbl_ShowEveryTime=Value_Yes");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal("B7FX1", SaveObjectWorkflowArgs.LastPointName.StringValue);
            Assert.True(SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue);
            // The point type kept after the run is asserted as 3.
            Assert.Equal(3, SaveObjectWorkflowArgs.LastPointType.IntValue);
        }

        [Fact]
        public void ANameTheJobHoldsIsRefusedWithTheNextFreeOne()
        {
            CurrentCode("B7TREE", FXLFILE_FEATURE.FXLFT_POINT);
            // The job already holds B7FX5, so entering that name must be refused.
            MapPickRun.Point("B7FX5", 7700, 9000, 1);

            string output = HostRun.Run("MeasurePointWithFXLCodeWorkflow", "Lbl_PointName=B7FX5");

            // The refusal names the next free name, the numeric suffix raised by one: B7FX5 gives
            // B7FX6.
            Assert.Contains("Err_PtNameExistsNextIsFormat(B7FX6)", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void TheLineIsNamedAfterItsCodeAndTheOptionsAreKept()
        {
            CurrentCode("B7KERB", FXLFILE_FEATURE.FXLFT_LINESTRING);
            // GENERIC_FXL is set on the kept args before the run.
            MapPickRun.Args("MeasureLineWithFXLCodeWorkflow").SetData(WorkflowArgsKeywords.GENERIC_FXL, true);

            string output = HostRun.Run("MeasureLineWithFXLCodeWorkflow", "Lbl_ShowAttributeEveryTime=Value_Yes");

            // No line name is entered, so the one shown is the current code.
            Assert.Contains("Lbl_LineName: B7KERB", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal("B7KERB", SaveObjectWorkflowArgs.LastLineName.StringValue);
            Assert.True(SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue);
            // The object type kept after the run is asserted as 1.
            Assert.Equal(1, SaveObjectWorkflowArgs.LastObjectType.IntValue);
        }
    }
}
