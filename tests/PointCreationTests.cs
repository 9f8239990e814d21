/*
 * Drives the point creation workflow headlessly and checks the points its tasks store against
 * hand-computed coordinates. Each test puts points or lines into the shared job database, then
 * calls Create. Create starts the workflow, presses one task's left bar button, taps the map, lets
 * an optional callback edit the panel, and accepts. It then returns the job points that were not
 * there before. The before and after sets come from the database's private points list, read by
 * reflection. Create's finally block deletes created points, new polylines and the test's own
 * objects, so the singleton database is left as the test found it.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The point creation workflow: each creation task reached by its left bar button, fed points and
    /// lines put into the job, and the points its accept stores checked against a hand computation.
    /// </summary>
    public class PointCreationTests
    {
        /// <summary>
        /// One shared database instance serves every test and helper, so anything a test leaves
        /// behind is seen by the next test.
        /// </summary>
        private static readonly SCS900ShapeObjectDB Db = SCS900ShapeObjectDB.Instance;

        /// <summary>A 100 m line running east at northing 12200, rising from 20 m to 30 m.</summary>
        private static IGCPolyline EastLine()
        {
            var line = new JobPolyline { Name = "B8LINE", Type = PolylineType.Line };
            // One straight segment of plan length 100: a tap at easting 12040 lies on it, and its
            // halfway point is easting 12050 at height 20 + (30 - 20) / 2 = 25.
            line.AddSegment(new NLLineSegment(new NLLocation(12000, 12200, 20), new NLLocation(12100, 12200, 30), false, 0, 100));
            Db.AddJobPolyline(line);
            return line;
        }

        private static List<IGCPoint> JobPoints()
        {
            // Copies the private list so the snapshot does not change when the job changes later;
            // if the field is missing or of another type, an empty list is used.
            return Db.GetType().GetField("points", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Db) is List<IGCPoint> points
                ? new List<IGCPoint>(points)
                : new List<IGCPoint>();
        }

        private static IGCPoint Point(string name, double x, double y, double z)
        {
            // Reuses a point already stored under that name, in which case its stored location is
            // kept and x, y and z are ignored.
            return Db.GetPointByName(name) ?? Db.CreateJobPoint(new NLLocation(x, y, z), name);
        }

        private static IHeadlessControl Control(IWorkflow workflow, Func<IHeadlessControl, bool> which)
        {
            // Takes the first matching control on the current panel; First throws if none matches,
            // which fails the test at that step.
            return ((GCExpandablePanel)workflow.CurrentPanel).AllControls().OfType<IHeadlessControl>().First(which);
        }

        private static string Panel(IWorkflow workflow)
        {
            // One line per headless control, so tests can search the panel's text for a label or a
            // value.
            return string.Join("\n", ((GCExpandablePanel)workflow.CurrentPanel).AllControls().OfType<IHeadlessControl>().Select(c => c.Label + ": " + c.Display));
        }

        /// <summary>
        /// Opens the workflow, presses the task's button on the left bar, taps the map at each location,
        /// lets <paramref name="then"/> act, accepts; gives back the points accept put into the job
        /// (taken out again, with what the test put in).
        /// </summary>
        private static List<IGCPoint> Create(UIBitmapButton button, IEnumerable<IGCShapeObject> testObjects, Action<IWorkflow> then, params NLLocation[] taps)
        {
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            // Cleared so that assertions on messages see only those raised during this run.
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            // Snapshots are taken before the workflow starts, so everything the workflow adds is
            // found by difference afterwards.
            List<IGCPoint> before = JobPoints();
            List<IGCPolyline> linesBefore = Db.GetAllRegularPolylines();
            var workflow = (PanelBasedWorkflow)WorkflowManager.Instance.CreateWorkflow("PointCreationWorkflow");
            try
            {
                workflow.Start();
                workflow.PressLeftBarButton(button);
                var task = (MapBasedWorkflowTask)workflow.CurrentTask;
                // Taps are made in the order given; for the intersection task the first two taps
                // give one line and the last two the other.
                foreach (NLLocation tap in taps)
                {
                    task.TapMap(tap);
                }

                // The callback runs after the taps and before accept; null skips it.
                then?.Invoke(workflow);
                workflow.Accept();
                // Accept stores the result but leaves the workflow open on its task.
                Assert.False(workflow.IsFinished);
                // The result is computed before the finally block deletes these same points from
                // the job; the returned objects still hold their locations for the assertions.
                return JobPoints().Except(before).ToList();
            }
            finally
            {
                // The workflow is closed before its points and lines are deleted.
                WorkflowManager.Instance.CloseAll();
                foreach (IGCPoint created in JobPoints().Except(before))
                {
                    Db.DeletePoint(created);
                }

                // Also removes polylines the workflow stored, such as lines, arcs or circles.
                foreach (IGCPolyline created in Db.GetAllRegularPolylines().Except(linesBefore))
                {
                    Db.DeleteJobPolyline(created);
                }

                foreach (IGCShapeObject testObject in testObjects)
                {
                    // Test objects other than points are taken as polylines; any other shape type
                    // would throw on the cast.
                    if (testObject is IGCPoint point)
                    {
                        Db.DeletePoint(point);
                    }
                    else
                    {
                        Db.DeleteJobPolyline((IGCPolyline)testObject);
                    }
                }
            }
        }

        private static void AssertAt(IGCPoint point, double x, double y, double z)
        {
            // Three decimals compares to the millimetre.
            Assert.Equal(x, point.Location.x, 3);
            Assert.Equal(y, point.Location.y, 3);
            Assert.Equal(z, point.Location.z, 3);
        }

        [Fact]
        public void OpensOnTheInitialTaskThatAsksForAnIcon()
        {
            string output = HostRun.Run("PointCreationWorkflow");

            Assert.Contains("Menu_CreatePtsAndLines", output);
            Assert.Contains("Lbl_TapAnIcon", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void IntersectionOfTheTwoDiagonalsOfASquare()
        {
            // Line 1 from (12000, 12000) to (12100, 12100), line 2 from (12100, 12000) to (12000, 12100): they cross at (12050, 12050).
            IGCPoint a = Point("B8IA", 12000, 12000, 10);
            // The diagonals of a 100 m square cross at its centre; all four corners share height
            // 10, so the crossing point does too.
            IGCPoint b = Point("B8IB", 12100, 12100, 10);
            IGCPoint c = Point("B8IC", 12100, 12000, 10);
            IGCPoint d = Point("B8ID", 12000, 12100, 10);

            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationIntersectionOfLines, new[] { a, b, c, d }, null,
                a.Location, b.Location, c.Location, d.Location);

            AssertAt(Assert.Single(created), 12050, 12050, 10);
        }

        [Fact]
        public void MidPointOfALineHalfwayInPlanAndHeight()
        {
            IGCPolyline line = EastLine();

            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationMidPointsOfLine, new[] { line }, null, new NLLocation(12040, 12200, 0));

            AssertAt(Assert.Single(created), 12050, 12200, 25);
        }

        [Fact]
        public void EndPointsOfALine()
        {
            IGCPolyline line = EastLine();

            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationEndPointsOfLine, new[] { line }, null, new NLLocation(12040, 12200, 0));

            // The start of the line comes first, then its end.
            Assert.Equal(2, created.Count);
            AssertAt(created[0], 12000, 12200, 20);
            AssertAt(created[1], 12100, 12200, 30);
        }

        [Fact]
        public void ATapFiveCentimetresOffTheLinePicksIt()
        {
            IGCPolyline line = EastLine();

            // The tap is 0.05 m north of the line and still selects it.
            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationMidPointsOfLine, new[] { line }, null, new NLLocation(12040, 12200.05, 0));

            AssertAt(Assert.Single(created), 12050, 12200, 25);
        }

        [Fact]
        public void SubdivideALineIntoFourSegmentsGivesItsThreeInnerPoints()
        {
            IGCPolyline line = EastLine();

            // The editable field showing the default count 2 is set to 4 on the workflow manager's
            // thread; four 25 m parts give inner points at 12025, 12050 and 12075, at heights
            // 22.5, 25 and 27.5.
            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationSubdivideLine, new[] { line },
                workflow => WorkflowManager.Instance.Invoke(() => Control(workflow, c => c is IGCEditableTextControl && c.Display == "2").UserEnter("4")),
                new NLLocation(12040, 12200, 0));

            Assert.Equal(3, created.Count);
            AssertAt(created[0], 12025, 12200, 22.5);
            AssertAt(created[1], 12050, 12200, 25);
            AssertAt(created[2], 12075, 12200, 27.5);
        }

        [Fact]
        public void RadiusPointOfAnArcIsItsCentre()
        {
            // A quarter circle of radius 100 from (12200, 12000) round the centre (12300, 12000) to (12300, 12100).
            var arc = new JobPolyline { Name = "B8ARC", Type = PolylineType.Line };
            // The length 157.08 is a quarter of 2 × π × 100.
            arc.AddSegment(new NLArcSegment(new NLLocation(12200, 12000, 5), new NLLocation(12300, 12000, 5), new NLLocation(12300, 12100, 5), false, false, 0, 157.08));
            Db.AddJobPolyline(arc);

            // The tap lies on the arc (100 m from the centre), 28 m off its chord.
            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationRadiusPoint, new[] { arc }, null, new NLLocation(12240, 12080, 0));

            AssertAt(Assert.Single(created), 12300, 12000, 5);
        }

        [Fact]
        public void LineThroughTappedPointsStoresItsVerticesAsJobPoints()
        {
            IGCPoint a = Point("B8LA", 12000, 12300, 11);
            IGCPoint b = Point("B8LB", 12100, 12300, 12);
            IGCPoint c = Point("B8LC", 12100, 12400, 13);

            // All three vertices are stored as points; only the first and last are checked.
            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationCreateCogoLine, new[] { a, b, c }, null, a.Location, b.Location, c.Location);

            Assert.Equal(3, created.Count);
            AssertAt(created[0], 12000, 12300, 11);
            AssertAt(created[2], 12100, 12400, 13);
        }

        [Fact]
        public void ArcThroughThreePointsHasTheRadiusOfTheirCircle()
        {
            // (12000, 12500), (12100, 12500) and (12100, 12600) lie on the circle round (12050, 12550): radius 50 * sqrt(2) = 70.711.
            IGCPoint a = Point("B8AA", 12000, 12500, 10);
            IGCPoint b = Point("B8AB", 12100, 12500, 10);
            IGCPoint c = Point("B8AC", 12100, 12600, 10);
            string panel = null;

            // The panel text is captured before accept, while the arc's values are still shown.
            Create(UIBitmapButton.iconPointCreationArc, new[] { a, b, c }, workflow => panel = Panel(workflow), a.Location, b.Location, c.Location);

            Assert.Contains("70.711 m", panel);
        }

        [Fact]
        public void AnArcThroughAThirdPointSweepsTheWayThatPassesIt()
        {
            // Round the centre (12000, 12900), radius 100: start due west, end due north, third point north-west.
            // The arc runs clockwise from west to north: the DXF file (arcs counterclockwise) has it from 90° to 180°.
            IGCPoint a = Point("B8WA", 11900, 12900, 10);
            IGCPoint b = Point("B8WB", 12000, 13000, 10);
            // The third point lies 45 degrees between west and north: 50√2 ≈ 70.711 west and north
            // of the centre, which puts it 100 from the centre, on the circle.
            IGCPoint c = Point("B8WC", 12000 - (50 * Math.Sqrt(2)), 12900 + (50 * Math.Sqrt(2)), 10);
            // A unique temporary project folder keeps this run's DXF output apart from other runs.
            string project = Path.Combine(Path.GetTempPath(), "b8_arc_" + Guid.NewGuid().ToString("N"));
            // Site, design and project path decide where the arc's DXF is written: the project
            // folder, then Site1/Designs/D1/Default.dxf.
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OpenWOWorkflowArgs));
            modifier.SetValue(OpenWOWorkflowArgs.SelectedSite, NLSmartString.FromFixedText("Site1"));
            modifier.SetValue(OpenWOWorkflowArgs.SelectedDesign, NLSmartString.FromFixedText("D1"));
            AllSiteSettings.ProjectPath = project;
            // DXF documents the job holds are snapshotted privately, so that the finally block can
            // drop only the ones this test opened.
            var documents = (List<DxfDocument>)Db.GetType().GetField("dxfDocuments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Db);
            List<DxfDocument> documentsBefore = documents.ToList();
            try
            {
                Create(UIBitmapButton.iconPointCreationArc, new[] { a, b, c }, null, a.Location, b.Location, c.Location);

                string[] dxf = File.ReadAllLines(Path.Combine(project, "Site1", "Designs", "D1", "Default.dxf"));
                // In DXF, group code 50 is the start angle and 51 the end angle, each value on the
                // line after its code. North is 90° and west 180°, so a counterclockwise 90 to 180
                // is the same arc as clockwise from west to north.
                Assert.Equal("90", dxf[Array.IndexOf(dxf, "50") + 1]);
                Assert.Equal("180", dxf[Array.IndexOf(dxf, "51") + 1]);
            }
            finally
            {
                documents.RemoveAll(d => !documentsBefore.Contains(d));
                modifier.ResetParamValue(OpenWOWorkflowArgs.SelectedSite);
                modifier.ResetParamValue(OpenWOWorkflowArgs.SelectedDesign);
                AllSiteSettings.ProjectPath = string.Empty;
                if (Directory.Exists(project))
                {
                    Directory.Delete(project, true);
                }
            }
        }

        [Fact]
        public void CircleRoundACentrePointThroughASecondPoint()
        {
            IGCPoint centre = Point("B8CA", 12000, 12700, 10);
            // The rim is 30 east and 40 north of the centre, so the radius is √(30² + 40²) = 50.
            IGCPoint rim = Point("B8CB", 12030, 12740, 10);
            string panel = null;
            bool nameShown = false;

            Create(UIBitmapButton.iconPointCreationCircle, new[] { centre, rim }, workflow =>
            {
                panel = Panel(workflow);
                // A control whose display starts with "Circle" must be visible while the circle is
                // defined.
                nameShown = ((IGCUIControl)Control(workflow, c => c.Display.StartsWith("Circle"))).Visible;
            }, centre.Location, rim.Location);

            Assert.Contains("Lbl_Radius | 50.000 m", panel);
            Assert.True(nameShown);
        }

        [Fact]
        public void PointInDirectionTurnedRightFromTheOriginAtTheEnteredDistance()
        {
            // From the origin, 25 m turned 90 degrees right of north: 25 m east.
            IGCPoint origin = Point("B8PD", 12400, 12400, 12);

            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationPointInDirection, new[] { origin }, workflow =>
            {
                // The first accept takes the chosen origin and moves on to the distance and
                // direction task.
                workflow.Accept();
                Assert.Equal("PointInDirectionTask2", workflow.CurrentTask.GetType().Name);
                WorkflowManager.Instance.Invoke(() =>
                {
                    Control(workflow, c => c.Label == "Lbl_HorizontalOffset").UserEnter("25");
                    // Entering the right arrow turns the direction 90 degrees right of north, so
                    // 25 m lands at easting 12400 + 25 = 12425, at the origin's height.
                    Control(workflow, c => c.Label == "PointInDirection_ArrowRight").UserEnter(string.Empty);
                });
            }, origin.Location);

            AssertAt(Assert.Single(created), 12425, 12400, 12);
        }

        [Fact]
        public void PointInDirectionRisesByTheTypedSlope()
        {
            // 20 m straight ahead at 10 %: 2 m above the origin's 12.
            IGCPoint origin = Point("B8PS", 12600, 12400, 12);

            // With no turn, the direction stays north: 20 m gives northing 12420, and 10 % of 20 m
            // gives a rise of 2, so height 14.
            List<IGCPoint> created = Create(UIBitmapButton.iconPointCreationPointInDirection, new[] { origin }, workflow =>
            {
                workflow.Accept();
                WorkflowManager.Instance.Invoke(() =>
                {
                    Control(workflow, c => c.Label == "Lbl_HorizontalOffset").UserEnter("20");
                    Control(workflow, c => c.Label == "Lbl_VerticalOffset").UserEnter("10%");
                });
            }, origin.Location);

            AssertAt(Assert.Single(created), 12600, 12420, 14);
        }

        [Fact]
        public void APointInDirectionWithinHalfAFootOfTheOriginAsksFirstAndNoStoresNothing()
        {
            IGCPoint origin = Point("B8PC", 12500, 12400, 12);
            // Makes the next message box answer No.
            GCUIFactory.Answer = MessageBoxResultType.No;

            List<IGCPoint> created;
            try
            {
                created = Create(UIBitmapButton.iconPointCreationPointInDirection, new[] { origin }, workflow =>
                {
                    workflow.Accept();
                    // 0.1 m is less than half a foot (0.1524 m), which triggers the prompt.
                    WorkflowManager.Instance.Invoke(() => Control(workflow, c => c.Label == "Lbl_HorizontalOffset").UserEnter("0.1"));
                }, origin.Location);
            }
            finally
            {
                // Reset so the canned answer does not reach other tests.
                GCUIFactory.Answer = null;
            }

            Assert.Contains("Msg_PointCloseToOriginalPointFormat", string.Join("\n", GCUIFactory.Messages));
            // Answering No means accept stores no point.
            Assert.Empty(created);
        }
    }
}
