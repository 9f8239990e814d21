/*
 * Tests for the offset line and offset point workflows, point manager add and edit, key-in
 * position, boundary-on-map and temporary-line workflows. StepByStepRun opens a workflow directly,
 * either by name through the manager or by constructing its class with caller args. It also
 * installs a new GCUIFactory and clears the shared message list, so Messages() reports only the
 * current run. Tests then enter values into panel controls, tap the map and accept, and read
 * results from the workflow's args, the shape database or the collected messages. Points made by
 * Point stay in the job and are reused by name across tests, and directly opened workflows are
 * closed in finally blocks.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>Runs a job step by step where the start's one accept is not enough (map taps, data its caller hands it).</summary>
    internal static class StepByStepRun
    {
        /// <summary>
        /// The plug-in assembly is loaded before CreateWorkflow looks the class up by name; the
        /// message list is cleared and a new UI factory installed so that each run starts with no
        /// messages.
        /// </summary>
        public static IWorkflow Open(string workflow)
        {
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            IWorkflow opened = WorkflowManager.Instance.CreateWorkflow(workflow);
            // The opened workflow is returned even after a sub-workflow becomes the active one, so
            // tests can accept it and read its Result and Args.
            opened.Start();
            return opened;
        }

        /// <summary>As the host does for a workflow whose constructor reads what its caller put in its args.</summary>
        public static IWorkflow Open(string workflow, IWorkflowArgs args)
        {
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            // The class is looked up by its full name in the plug-in's namespace; passing true
            // makes a misspelled name throw instead of returning null.
            Type type = Assembly.Load("Brimeto.SCS900.FeatureSet").GetType("Brimeto.SCS900.FeatureSet." + workflow, true);
            // Activator chooses the constructor that takes the args object, so the workflow reads
            // the caller's data while it is being built, before Start.
            var opened = (IWorkflow)Activator.CreateInstance(type, args);
            opened.Start();
            return opened;
        }

        public static GCExpandablePanel Panel()
        {
            // The active workflow's panel is cast directly, so a panel of another type throws
            // InvalidCastException.
            return (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
        }

        public static void Tap(params NLLocation[] taps)
        {
            // The current task must be map-based; the taps are applied in the order given, which
            // sets the order of the picked points.
            var task = (MapBasedWorkflowTask)WorkflowManager.Instance.ActiveWorkflow.CurrentTask;
            foreach (NLLocation tap in taps)
            {
                task.TapMap(tap);
            }
        }

        public static void Enter(IHeadlessControl control, string value)
        {
            WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
        }

        public static string Messages()
        {
            // The messages are joined with newlines, and an empty list gives string.Empty, which
            // the edit test compares against.
            return string.Join("\n", GCUIFactory.Messages);
        }

        public static void CloseAll()
        {
            WorkflowManager.Instance.CloseAll();
        }

        public static IGCPoint Point(string name, double x, double y, double z)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // An existing point of the name is returned as it is, so the coordinates passed in
            // apply only the first time the name is created.
            return db.GetPointByName(name) ?? db.CreateJobPoint(new NLLocation(x, y, z), name);
        }

        /// <summary>A static param of a project's args class, found by name (tests name no src type).</summary>
        public static T Param<T>(string argsClass, string field)
        {
            Type type = Assembly.Load("Brimeto.SCS900.FeatureSet").GetType("Brimeto.SCS900.FeatureSet." + argsClass, true);
            // The field must be public and static; a missing name makes GetField return null, and
            // the GetValue call then throws a NullReferenceException.
            return (T)type.GetField(field, BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }
    }

    public class OffsetLineTests
    {
        [Fact]
        public void AnOffsetToTheLeftIsStoredNegative()
        {
            // For example, a left offset of 2.5 is stored as direction 0 and horizontal offset
            // −2.5.
            string output = HostRun.Run("OffsetLineWorflow", "Lbl_HorizontalOffset=2.5", "HorizontalOffsetDirection=Left");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(0, StepByStepRun.Param<IntParam>("OffsetLineWorkflowArgs", "OffsetDirection").IntValue);
            Assert.Equal(-2.5, StepByStepRun.Param<DoubleParam>("OffsetLineWorkflowArgs", "HOffset").DoubleValue, 6);
        }
    }

    public class OffsetPointTests
    {
        [Fact]
        public void TheReferencePointAndOffsetAreStored()
        {
            StepByStepRun.Point("B4OP", 6000, 6000, 0);

            // Unlike the offset line, a left offset here is stored as direction 2 and the offset
            // stays positive at 1.5.
            string output = HostRun.Run("OffsetPointWorflow", "Lbl_ReferencePoint=B4OP", "HorizontalOffsetDirection=Left", "Lbl_HorizontalOffset=1.5");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal("B4OP", StepByStepRun.Param<StringParam>("OffsetPointWorkflowArgs", "ReferencePoint").StringValue);
            Assert.Equal(2, StepByStepRun.Param<IntParam>("OffsetPointWorkflowArgs", "OffsetDirection").IntValue);
            Assert.Equal(1.5, StepByStepRun.Param<DoubleParam>("OffsetPointWorkflowArgs", "HOffset").DoubleValue, 6);
        }

        [Fact]
        public void WithoutAReferencePointItIsRefused()
        {
            // An empty reference point is refused and the workflow stays open.
            string output = HostRun.Run("OffsetPointWorflow", "Lbl_ReferencePoint=");

            Assert.Contains("Err_EnterValidPointName", output);
            Assert.Contains("still open", output);
        }
    }

    public class PointManagerAddTests
    {
        private static IWorkflow Open(params IGCPoint[] known)
        {
            // The point manager hands over the job's points; 1D control points are not offered.
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            // The args the manager keeps for the workflow are filled before it opens: the list of
            // known points, which may include points not stored in the job, and a false flag that
            // excludes 1D control points.
            IWorkflowArgs args = WorkflowManager.Instance.GetWorkflowArgs("PointManagerAddWorkflow");
            args.SetData(AddEditPointsWorkflowArgs.ALL_POINTS, known.ToList());
            args.SetData(AddEditPointsWorkflowArgs.ALLOW_1D, false);
            return StepByStepRun.Open("PointManagerAddWorkflow");
        }

        private static void Enter(string label, string value)
        {
            // Controls are found by their label on the active panel.
            StepByStepRun.Enter(StepByStepRun.Panel().Find(label), value);
        }

        [Fact]
        public void AKeyedIn3DControlPointIsHandedBack()
        {
            IWorkflow workflow = Open();
            try
            {
                Enter("Lbl_PointName", "B4NEW");
                Enter("Lbl_PointCode", "CP");
                Enter("Lbl_Easting", "100");
                Enter("Lbl_Northing", "200");
                Enter("Lbl_Elevation", "10");
                // The coordinates 100, 200 and 10 come back as x, y and z of the point handed back
                // under SELECTED_POINT.
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                var point = (IGCPoint)workflow.Args.GetData(AddEditPointsWorkflowArgs.SELECTED_POINT);
                Assert.Equal("B4NEW", point.Name);
                Assert.Equal(100.0, point.Location.x, 6);
                Assert.Equal(200.0, point.Location.y, 6);
                Assert.Equal(10.0, point.Location.z, 6);
                Assert.True(AddEditPointsWorkflowArgs.IsControlPoint.BoolValue);
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }

        [Fact]
        public void ANameInTheJobOrAddedBeforeMovesOnToTheNextFree()
        {
            // B4P7 is stored in the job; B4Q1 was added in this session but is not stored yet.
            IWorkflow workflow = Open(StepByStepRun.Point("B4P7", 10, 10, 0), new ControlShapePoint(null, new NLLocation(20, 20, 0), "B4Q1", string.Empty));
            try
            {
                Enter("Lbl_PointName", "B4P7");
                Enter("Lbl_Easting", "1");
                Enter("Lbl_Northing", "2");
                Enter("Lbl_Elevation", "3");
                // A name already in the job is replaced by the next free one (B4P7 becomes B4P8)
                // and the workflow does not finish.
                workflow.Accept();
                Assert.Equal("B4P8", StepByStepRun.Panel().Find("Lbl_PointName").Display);

                // A name found only in the passed list is refused with a message and moves on to
                // B4Q2 in the same way.
                Enter("Lbl_PointName", "B4Q1");
                workflow.Accept();
                Assert.Contains("Err_Next_PointFormat", StepByStepRun.Messages());
                Assert.Equal("B4Q2", StepByStepRun.Panel().Find("Lbl_PointName").Display);
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }
    }

    public class PointManagerEditTests
    {
        internal static IWorkflow Open()
        {
            // The point manager hands over its list: sorted by name, the point comes first.
            var manager = new SCS900PointManager();
            var args = new BaseWorkflowArgs();
            // The same manager object is set under two keys, the empty key and
            // "POINT_MANAGER_ARG", before the args go to the workflow's constructor.
            args.SetData(string.Empty, manager);
            args.SetData("POINT_MANAGER_ARG", manager);
            return StepByStepRun.Open("PointManagerEditWorkflow", args);
        }

        /// <summary>The value box that follows the field's label.</summary>
        internal static void Edit(string label, string value)
        {
            // Controls are searched in panel order; the first non-compound control with the label
            // is taken, and the first editable text box after it receives the value.
            var controls = StepByStepRun.Panel().AllControls().OfType<IHeadlessControl>().ToList();
            int at = controls.FindIndex(c => c.Label == label && !(c is IGCCompoundControl));
            StepByStepRun.Enter(controls.Skip(at + 1).OfType<GCEditableTextControl>().First(), value);
        }

        internal static void Save()
        {
            // The save button is found by its displayed text and triggered by entering its own
            // name.
            StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<IHeadlessControl>().First(c => c.Display == "[Btn_Save]"), "Btn_Save");
        }

        /// <summary>A control point whose name sorts first in the job.</summary>
        internal static IGCPoint FirstPoint()
        {
            // The "000" prefix makes the name sort first, so the edit panel opens on this point;
            // once the save test renames it, later calls no longer find it and create a new one.
            return SCS900ShapeObjectDB.Instance.GetPointByName("000B4EDIT")
                ?? SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(500, 600, 7), "000B4EDIT");
        }

        [Fact]
        public void SaveWritesTheEditedNameCodeAndPlanPositionToTheJobPoint()
        {
            // The test keeps the job's own point object, so the assertions after Save read the
            // stored changes directly.
            IGCPoint point = FirstPoint();
            Open();
            try
            {
                Edit("Lbl_PointName", "000B4EDITED");
                Edit("Lbl_PointCode", "KERB");
                Edit("Lbl_Easting", "510");
                Edit("Lbl_Northing", "620");
                // The elevation is not edited; only the name, code and plan position are checked.
                Save();

                // No messages means the save went through without a refusal.
                Assert.Equal(string.Empty, StepByStepRun.Messages());
                Assert.Equal("000B4EDITED", point.Name);
                Assert.Equal("KERB", point.Code);
                Assert.Equal(510.0, point.Location.x, 6);
                Assert.Equal(620.0, point.Location.y, 6);
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }

        [Fact]
        public void ANameOfAnotherJobPointIsRefused()
        {
            // B4TAKEN has no trailing number, so the proposed free name appends 1, while B4P7
            // above went up to B4P8.
            StepByStepRun.Point("B4TAKEN", 30, 30, 0);
            IGCPoint point = FirstPoint();
            Open();
            try
            {
                Edit("Lbl_PointName", "B4TAKEN");
                Save();

                Assert.Contains("Err_Next_PointFormat(B4TAKEN, B4TAKEN1)", StepByStepRun.Messages());
                // The refused save leaves the point's old name in place.
                Assert.Equal("000B4EDIT", point.Name);
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }
    }

    public class KeyInPositionTests
    {
        [Fact]
        public void TheKeyedInPositionIsHandedBackAsEastingNorthingElevation()
        {
            IWorkflow workflow = StepByStepRun.Open("KeyInPositionWorkflow");
            try
            {
                GCExpandablePanel panel = StepByStepRun.Panel();
                // Northing is keyed first, but the location handed back under DataInput holds
                // easting in x, northing in y and elevation in z.
                StepByStepRun.Enter(panel.Find("Lbl_Northing"), "5000");
                StepByStepRun.Enter(panel.Find("Lbl_Easting"), "2000");
                StepByStepRun.Enter(panel.Find("Lbl_Elevation"), "100");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                var location = (NLLocation)workflow.Args.GetData(WorkflowPanelBasedModeArgs.DataInput);
                Assert.Equal(2000.0, location.x, 6);
                Assert.Equal(5000.0, location.y, 6);
                Assert.Equal(100.0, location.z, 6);
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }
    }

    public class CreateBoundaryOnMapTests
    {
        private static IWorkflow Open()
        {
            // The caller says which points may be tapped.
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            // The point-type mask has every bit set before the workflow opens.
            WorkflowManager.Instance.GetWorkflowArgs("CreateBoundaryOnMapWorkflow").SetData("SelectedPointTypes", uint.MaxValue);
            return StepByStepRun.Open("CreateBoundaryOnMapWorkflow");
        }

        [Fact]
        public void ThreeTappedPointsMakeAClosedNamedBoundaryInTheJob()
        {
            IGCPoint a = StepByStepRun.Point("B4BA", 7000, 7000, 1);
            IGCPoint b = StepByStepRun.Point("B4BB", 7100, 7000, 2);
            IGCPoint c = StepByStepRun.Point("B4BC", 7100, 7100, 3);
            IWorkflow workflow = Open();
            try
            {
                // Each tap lands within a few metres of a job point, and the segment assertions
                // below require the tapped points to be exactly a, b and c.
                StepByStepRun.Tap(new NLLocation(7001, 7001), new NLLocation(7099, 7002), new NLLocation(7098, 7097));
                // Single() requires the panel to hold exactly one editable text box, which is the
                // boundary name.
                IHeadlessControl name = StepByStepRun.Panel().AllControls().OfType<GCEditableTextControl>().Single();
                StepByStepRun.Enter(name, "B4Boundary");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                IGCPolyline line = SCS900ShapeObjectDB.Instance.GetLineByName("B4Boundary");
                Assert.NotNull(line);

                // a-b-c and back to a: closed.
                Assert.Equal(3, line.SegmentCount);
                // The segments start at a, b and c in tap order, and the last segment ends back at
                // a.
                Assert.Same(a, line.GetSegment(0).Point1);
                Assert.Same(b, line.GetSegment(1).Point1);
                Assert.Same(c, line.GetSegment(2).Point1);
                Assert.Same(a, line.GetSegment(2).Point2);
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }

        [Fact]
        public void AnUnnamedBoundaryOrOneOfTwoPointsIsRefused()
        {
            StepByStepRun.Point("B4RA", 8000, 8000, 0);
            StepByStepRun.Point("B4RB", 8100, 8000, 0);
            IWorkflow workflow = Open();
            try
            {
                // Accepting with nothing tapped and no name first reports the empty value.
                workflow.Accept();
                Assert.Contains("Err_ValueCannotBeEmpty", StepByStepRun.Messages());

                // Two points with a name are still refused for having fewer than three, and no
                // line of that name is stored.
                StepByStepRun.Tap(new NLLocation(8000, 8000), new NLLocation(8100, 8000));
                StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<GCEditableTextControl>().Single(), "B4Short");
                workflow.Accept();

                Assert.Contains("Err_Need3Pts", StepByStepRun.Messages());
                Assert.False(workflow.IsFinished);
                Assert.Null(SCS900ShapeObjectDB.Instance.GetLineByName("B4Short"));
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }
    }

    public class DefineTempLineTests
    {
        [Fact]
        public void TwoTappedPointsMakeATemporaryLineThatIsNotStored()
        {
            IGCPoint a = StepByStepRun.Point("B4TA", 9000, 9000, 0);
            IGCPoint b = StepByStepRun.Point("B4TB", 9003, 9004, 0);
            IWorkflow workflow = StepByStepRun.Open("DefineTempLineWorkflow");
            try
            {
                StepByStepRun.Tap(new NLLocation(9000, 9000), new NLLocation(9003, 9004));
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // The line is read from the workflow's args under its task key, and it must not
                // appear among the job's regular polylines.
                var line = (IGCPolyline)workflow.Args.GetData("DefineTempLineTask_KEY_LINEOBJECT_TEMP");
                Assert.Equal(1, line.SegmentCount);
                Assert.Same(a, line.GetSegment(0).Point1);
                Assert.Same(b, line.GetSegment(0).Point2);
                Assert.DoesNotContain(line, SCS900ShapeObjectDB.Instance.GetAllRegularPolylines());
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }
    }
}
