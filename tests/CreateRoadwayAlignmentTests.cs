/*
 * Tests the create roadway alignment workflow by driving it panel by panel and checking what it
 * shows, refuses and saves. RoadKeyIn.Settings has to run before RoadKeyIn.Open. It sets the entry
 * params and attaches the RoadDocument that the final accept saves into. The flow moves through
 * three tasks: road name, horizontal grid, vertical grid. Tests that need a later task reach it
 * through RoadKeyIn.Open and RoadKeyIn.Horizontal. The preview tests in the second namespace block
 * skip the workflow's grids. They fill a KeyInProRoadBuilder directly with the same line and arc
 * and read the plan and profile maps it produces.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>
    /// Drives the create roadway alignment job: a road name, then the horizontal alignment keyed
    /// in by segments in its grid ("row,column=value" entries), then the vertical alignment.
    /// </summary>
    internal static class RoadKeyIn
    {
        /// <summary>A line east 100 m from the POB, a left arc of radius 50 through a quarter turn, a line north 50 m.</summary>
        public const string LineArcLine =
            "0,Column_Northing=1000;0,Col_Easting=2000;" +
            "1,Col_Type=Lbl_Line;1,Col_AzimuthN=90;1,Col_Length=100;" +
            "2,Col_Type=Lbl_Arc;2,Col_Direction=Value_LeftOfLine;2,Col_Radius=50;2,Col_Length=78.5398;" +
            "3,Col_Type=Lbl_Line;3,Col_Length=50";

        /// <summary>Segment entry, parabolas by length, northing first; a road file open with the job.</summary>
        public static RoadDocument Settings()
        {
            HostRun.FreshDevicesAndJob();
            // Mode 1 matches the grid strings here, which key rows by type, azimuth, radius and
            // length. AChosenExistingRoadIsTheRoadNameStored later switches this to 2 to provoke a
            // settings mismatch with a road made under 1.
            Drive.Params(typeof(KeyInRoadArgs)).SetIntValue(KeyInRoadArgs.HalSegmentEntryMethod, 1);
            // Parabolas by length are why the vertical grid gives the curve a Col_Length and why
            // the saved curve comes back as ValElementType.SymParabolaWithLength.
            Drive.Params(typeof(KeyInRoadArgs)).SetIntValue(KeyInRoadArgs.ValSymParabolaMethod, 4);
            // Northing first is why the grids list Column_Northing before Col_Easting.
            Drive.Params(typeof(OpenWOWorkflowArgs)).SetIntValue(OpenWOWorkflowArgs.CoordinateOrder, 1);
            var document = new RoadDocument();
            // The saved road lands in this document. Returning it lets a test check Roads and
            // SaveCount after the final accept.
            SCS900ShapeObjectDB.Instance.RoadDocument = document;
            return document;
        }

        /// <summary>Opens the job and names the road (accept leads to the horizontal alignment grid).</summary>
        public static void Open(string roadName)
        {
            Drive.Open("CreateRoadwayAlignmentWorkflow");
            Drive.Enter("Lbl_RoadName_Abbr", roadName);
            // The accept only moves on for a usable name. An empty or taken name keeps the
            // workflow on Task_RoadwayCreationOption, as the refusal tests check.
            Drive.Accept();
        }

        /// <summary>Keys in the line, arc and line, and accepts them (leads to the vertical alignment grid).</summary>
        public static void Horizontal()
        {
            Drive.Enter("Grid", LineArcLine);
            // Afterwards the workflow waits in Task_CreateVerticalAlignment, where callers key in
            // their vertical grid.
            Drive.Accept();
        }

        /// <summary>
        /// Reads the Display text of the control labelled "Grid". First throws if no such control
        /// is on the current panel, so call it only while a grid is shown.
        /// </summary>
        public static string Grid()
        {
            return Drive.Controls().First(c => c.Label == "Grid").Display;
        }
    }

    public class CreateRoadwayAlignmentTests
    {
        [Fact]
        public void TheRoadNameLeadsToTheHorizontalAlignmentGrid()
        {
            RoadKeyIn.Settings();
            // HostRun.Run keys in the name and returns the printed panels. "still open" in that
            // text shows the workflow did not finish after the name step.
            string output = HostRun.Run("CreateRoadwayAlignmentWorkflow", "Lbl_RoadName_Abbr=R9");

            Assert.Contains("[Task_CreateHorizontalAlignment]", output);
            // The fresh grid has the POB row selected (the asterisk), at station 0 with empty
            // coordinates, followed by one empty row to key into.
            Assert.Contains("Grid: *[0] Col_Type=Lbl_POB | Col_Station=0.000 m | Column_Northing= | Col_Easting=; [1] Col_Type=Lbl_Empty", output);
            Assert.Contains("still open", output);
            Assert.Equal("R9", KeyInRoadArgs.RoadName.StringValue);
        }

        [Fact]
        public void KeyedInLineArcAndGradesAreComputedAndSavedAsARoad()
        {
            RoadDocument document = RoadKeyIn.Settings();
            RoadKeyIn.Open("R1");
            // The grid is keyed in but not yet accepted, so the computed ends and end station can
            // be read first.
            Drive.Enter("Grid", RoadKeyIn.LineArcLine);

            // Each segment's end: east 100 m, then a quarter turn left around (2100, 1050), then north 50 m.
            string grid = RoadKeyIn.Grid();
            // Row 1 runs at azimuth 90 (due east) for 100 m from N 1000 E 2000, so its end is E
            // 2000 + 100 = 2100 with the northing unchanged.
            Assert.Contains("[1] Col_Type=Lbl_Line | Col_AzimuthN=90°00'00\" | Col_Length=100.000 m | Column_Northing=1000.000 m | Col_Easting=2100.000 m", grid);
            // The arc's 78.5398 m is π · 50 / 2, a quarter turn at radius 50. Turning left from
            // east around the centre 50 m north of E 2100, it ends at N 1050, E 2150, heading
            // north.
            Assert.Contains("Column_Northing=1050.000 m | Col_Easting=2150.000 m", grid);
            // Row 3 has no azimuth, so it carries on north from the arc's end: 1050 + 50 = 1100.
            Assert.Contains("Column_Northing=1100.000 m | Col_Easting=2150.000 m", grid);
            Assert.Contains("Lbl_EndStation", string.Join("\n", Drive.Controls().Select(c => c.Display)));
            // 100 + 78.5398 + 50 = 228.5398, shown to three decimals as 228.540.
            Assert.Contains("228.540", string.Join("\n", Drive.Controls().Select(c => c.Display)));
            Drive.Accept();
            Assert.Equal("Task_CreateVerticalAlignment", Drive.Task());

            // Taken before the last accept, so IsFinished and Result are read from this workflow
            // afterwards.
            IWorkflow workflow = WorkflowManager.Instance.ActiveWorkflow;
            // Station 0 at elevation 100, a 40 m symmetric curve on a VPI at station 100,
            // elevation 102, and a grade break at 228.54, the horizontal alignment's end station.
            Drive.Enter("Grid", "0,Column_Elevation=100;" +
                "1,Col_Type=Lbl_SymmetricalVerticalCurve;1,Col_StationVPI=100;1,Column_Elevation=102;1,Col_Length=40;" +
                "2,Col_Type=Lbl_GradeBreak;2,Col_StationVPI=228.54;2,Column_Elevation=100");
            Drive.Accept();

            Assert.True(workflow.IsFinished);
            Assert.Equal(WorkflowResult.Accepted, workflow.Result);
            KeyedInRoad road = Assert.Single(document.Roads);
            Assert.Equal("R1", road.Name);
            Assert.Equal("1", road.HalName);
            Assert.Equal(1, document.SaveCount);
            // The POB row and the trailing empty row are saved along with the three keyed
            // segments.
            Assert.Equal(new[] { HalElementType.POB, HalElementType.Line, HalElementType.Arc, HalElementType.Line, HalElementType.Empty },
                road.Hal.Select(e => e.Type).ToArray());
            // The vertical POB row is saved as a grade break and the last row as a grade break
            // point, with the empty row kept at the end.
            Assert.Equal(new[] { ValElementType.GradeBreak, ValElementType.SymParabolaWithLength, ValElementType.GradeBreakPoint, ValElementType.Empty },
                road.Val.Select(e => e.Type).ToArray());

            // The road's line in the job: line, arc (centre 2100/1050, turning left), line.
            var line = (JobPolyline)SCS900ShapeObjectDB.Instance.GetRoadByName("R1");
            // Only the line, arc and line become segments. The POB is the first segment's start,
            // not a segment of its own.
            Assert.Equal(3, line.SegmentCount);
            var arc = (IGCArcSegment)line.GetSegment(1);
            Assert.True(arc.Left);
            // In the polyline, x is the easting and y the northing, so the centre is E 2100, N
            // 1050.
            Assert.Equal(2100.0, arc.RadiusPoint.x, 6);
            Assert.Equal(1050.0, arc.RadiusPoint.y, 6);
            // The arc ends at station 100 + 78.5398 = 178.5398. Adding the final 50 m line gives
            // the 228.5398 end station.
            Assert.Equal(228.5398, arc.EndStation + 50.0, 3);
            // The last segment ends 50 m north of the arc's end at N 1050, which puts it at 1100.
            Assert.Equal(1100.0, line.GetSegment(2).Point2.Location.y, 3);
        }

        [Fact]
        public void AChosenExistingRoadIsTheRoadNameStored()
        {
            RoadKeyIn.Settings();
            RoadKeyIn.Open("R1");
            RoadKeyIn.Horizontal();
            // A single grade break at the end station is enough to finish the vertical alignment
            // and save R1.
            Drive.Enter("Grid", "0,Column_Elevation=100;1,Col_Type=Lbl_GradeBreak;1,Col_StationVPI=228.54;1,Column_Elevation=100");
            Drive.Accept();

            // A name typed for a new road, then the existing road chosen instead.
            Drive.Open("CreateRoadwayAlignmentWorkflow");
            Drive.Enter("Lbl_RoadName_Abbr", "R9");
            // Single throws unless the panel has exactly one radio group.
            Drive.Enter(Drive.Controls().OfType<Brimeto.SCS900.UI.GCRadioButtonGroupControl>().Single(), "Item_SelectExistingRoadway");
            // The name box is keyed again after the choice, so the existing road's name replaces
            // the R9 typed before.
            Drive.Enter("Lbl_RoadName_Abbr", "R1");
            Drive.Accept();

            Assert.Equal("Task_CreateHorizontalAlignment", Drive.Task());
            Assert.Equal("R1", KeyInRoadArgs.RoadName.StringValue);
            Drive.CloseAll();

            // Now keyed in by PI: the road's segment entry does not match, and cancel in the warning stays on the choice.
            Drive.Params(typeof(KeyInRoadArgs)).SetIntValue(KeyInRoadArgs.HalSegmentEntryMethod, 2);
            Drive.Open("CreateRoadwayAlignmentWorkflow");
            Drive.Enter(Drive.Controls().OfType<Brimeto.SCS900.UI.GCRadioButtonGroupControl>().Single(), "Item_SelectExistingRoadway");
            Drive.Enter("Lbl_RoadName_Abbr", "R1");
            // The canned Cancel answers the warning's message box. It is cleared in the finally so
            // a later workflow does not get it.
            Brimeto.SCS900.UI.GCUIFactory.Answer = Brimeto.SCS900.UI.MessageBoxResultType.Cancel;
            try
            {
                Drive.Accept();
            }
            finally
            {
                Brimeto.SCS900.UI.GCUIFactory.Answer = null;
            }

            Assert.Contains("Warning_Road_Setting_Notmatch", Drive.Messages());
            // Cancel keeps the workflow on the creation option task instead of going on to the
            // horizontal grid.
            Assert.Equal("Task_RoadwayCreationOption", Drive.Task());
            Drive.CloseAll();
        }
    }

    public class RoadwayAlignmentRefusalTests
    {
        [Fact]
        public void AMissingOrTakenRoadNameIsRefused()
        {
            RoadKeyIn.Settings();
            RoadKeyIn.Open(string.Empty);
            Assert.Contains("InvalidNameMsg(Substring_Road, 17", Drive.Messages());
            Assert.Equal("Task_RoadwayCreationOption", Drive.Task());
            // Closing here lets the second Open start a new workflow instead of keying into the
            // refused one.
            Drive.CloseAll();

            // Adding a road polyline named Main straight to the job makes that name taken for the
            // next Open.
            SCS900ShapeObjectDB.Instance.AddJobPolyline(new JobPolyline { Name = "Main", Type = PolylineType.Road });
            RoadKeyIn.Open("Main");
            Assert.Contains("Msg_RoadNameAlreadyExistsFormat(Main)", Drive.Messages());
            Assert.Equal("Task_RoadwayCreationOption", Drive.Task());
            Drive.CloseAll();
        }

        [Fact]
        public void AnEmptyOrBadHorizontalAlignmentIsRefused()
        {
            RoadKeyIn.Settings();
            RoadKeyIn.Open("R2");
            // The horizontal grid has nothing keyed yet, so the accept is refused.
            Drive.Accept();
            Assert.Contains("Err_DefineHorizontalAlignment", Drive.Messages());

            // A negative radius is refused by its cell; a spiral by the builder, which does not compute spirals.
            Drive.Enter("Grid", RoadKeyIn.LineArcLine + ";2,Col_Radius=-5");
            // Cleared so the check below can only be met by this accept's messages.
            GCUIMessages.Clear();
            Drive.Accept();
            Assert.Contains("Err_NotAValidValue", Drive.Messages());
            Assert.Equal("Task_CreateHorizontalAlignment", Drive.Task());

            // Only the named cells are keyed. The radius goes back to 50 and a spiral is added
            // after the last line, while the rest of the grid stays as before.
            Drive.Enter("Grid", "2,Col_Radius=50;4,Col_Type=Lbl_SpiralIn;4,Col_Radius=50;4,Col_Length=20");
            GCUIMessages.Clear();
            Drive.Accept();
            Assert.Contains("Err_NotAValidValue", Drive.Messages());
            Assert.Equal("Task_CreateHorizontalAlignment", Drive.Task());
            Drive.CloseAll();
        }

        [Fact]
        public void BadVerticalAlignmentsAreRefused()
        {
            RoadKeyIn.Settings();
            RoadKeyIn.Open("R3");
            // The horizontal alignment ends at station 228.5398, which the vertical grids below
            // fit inside.
            RoadKeyIn.Horizontal();

            // Stations must increase; the curve must fit between its neighbours; the alignment must end with a grade break.
            Drive.Enter("Grid", "1,Col_Type=Lbl_GradeBreak;1,Col_StationVPI=100;1,Column_Elevation=102;" +
                "2,Col_Type=Lbl_GradeBreak;2,Col_StationVPI=50;2,Column_Elevation=100");
            GCUIMessages.Clear();
            Drive.Accept();
            // The second VPI (50) comes before the first (100).
            Assert.Contains("Err_StationNotValid", Drive.Messages());

            // With station 200 in row 2 the order is right, but a 300 m curve at 100 spans 100 ±
            // 150, so from -50 to 250, past both neighbours at 0 and 200.
            Drive.Enter("Grid", "2,Col_StationVPI=200;1,Col_Type=Lbl_SymmetricalVerticalCurve;1,Col_StationVPI=100;1,Column_Elevation=102;1,Col_Length=300");
            GCUIMessages.Clear();
            Drive.Accept();
            Assert.Contains("Err_NotAValidValue", Drive.Messages());

            // A 40 m curve spans 80 to 120 and fits. Turning row 2 into a curve then leaves the
            // alignment ending on a curve instead of a grade break.
            Drive.Enter("Grid", "1,Col_Length=40;2,Col_Type=Lbl_SymmetricalVerticalCurve;2,Col_Length=10");
            GCUIMessages.Clear();
            Drive.Accept();
            Assert.Contains("Err_UnableToCreateAlignmentFormat(Lbl_AlignmentMustEndWithGradeBreak)", Drive.Messages());
            // Every refusal leaves the workflow on the vertical grid.
            Assert.Equal("Task_CreateVerticalAlignment", Drive.Task());
            Drive.CloseAll();
        }
    }

    /// <summary>
    /// Empties the message list so a message from an earlier accept cannot satisfy the next
    /// Contains check.
    /// </summary>
    internal static class GCUIMessages
    {
        public static void Clear()
        {
            Brimeto.SCS900.UI.GCUIFactory.Messages.Clear();
        }
    }
}

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;

    using Xunit;

    /// <summary>The preview maps show the alignment the builder holds: in plan, and its profile.</summary>
    public class CreateRoadwayPreviewMapTests
    {
        /// <summary>
        /// Fills the builder with the same start, line and arc as LineArcLine, without the closing
        /// line. It also gets a profile with a 40 m parabola between two grades.
        /// </summary>
        private static KeyInProRoadBuilder Builder()
        {
            var builder = new KeyInProRoadBuilder();
            RoadErrorInfo<HalElementData> halError = null;
            RoadErrorInfo<ValElementData> valError = null;
            // SetHal and SetVal return false when they refuse a list, filling the ref error.
            // Asserting them stops the test at the builder instead of at the map. π · 25 = 78.54
            // is a quarter turn at radius 50, and the line's π / 2 is azimuth 90, due east.
            Assert.True(builder.SetHal(new List<IHalElement>
            {
                new HalPOBElement(0, 1000, 2000),
                new HalSegmentLine(System.Math.PI / 2, 100),
                new HalSegmentArc(Brimeto.Notelib.NLConstants.MissingValue, System.Math.PI * 25, 50, CurveDirection.Left),
                new HalEmptyElement(),
            }, ref halError));
            Assert.True(builder.SetVal(new List<IValElement>
            {
                new ValPOBElement(0, 100),
                new ValPISymParabolaWithLength(100, 102, 40),
                new ValPIGradeBreak(228.54, 100),
                new ValEmptyElement(),
            }, ref valError));
            return builder;
        }

        [Fact]
        public void ThePlanPreviewShowsTheHorizontalAlignment()
        {
            KeyInProRoadBuilder builder = Builder();
            // The builder reaches the preview as data in the workflow's args, set before it
            // starts.
            Drive.Open("CreateRoadwayHalPreviewMapWorkflow", args => args.SetData("Roadway_Template_Builder", builder));
            var map = (GCMap)WorkflowManager.Instance.MapManager.GetPlanMap();

            SCS900Polyline shape = map.AlignmentShapes[Brimeto.SCS900.Framework.Utilities.GeneralSettings.RoadTemplateAlignmentName];
            // Three points: the POB, the line's end at E 2100, and the arc's end.
            Assert.Equal(3, shape.PointCount);
            Assert.Equal(2150.0, shape.GetPoint(2).Location.x, 6);
            Assert.Equal(1050.0, shape.GetPoint(2).Location.y, 6);
            // Three tangent points: the POB, the line to arc tangent point and the arc's end.
            Assert.Equal(3, map.AlignmentTangentPoints[Brimeto.SCS900.Framework.Utilities.GeneralSettings.RoadTemplateAlignmentName].Count);
            Drive.CloseAll();
        }

        [Fact]
        public void TheProfilePreviewShowsTheGradesAndTheParabola()
        {
            KeyInProRoadBuilder builder = Builder();
            Drive.Open("CreateRoadwayValPreviewMapWorkflow", args => args.SetData(FeatureDataNameConsts.KEYIN_ROADWAY_BULIDER, builder));
            var profile = (GCMap)WorkflowManager.Instance.MapManager.GetXSectionMap();

            SCS900Polyline shape = profile.AlignmentShapes[string.Empty];
            // Points are read in order, so the first and last are the alignment's start and end.
            List<Brimeto.Notelib.NLLocation> points = Enumerable.Range(0, shape.PointCount).Select(i => shape.GetPoint(i).Location).ToList();

            // Grades +2 % and -1.555 %; at the VPI the 40 m parabola lies (0.02 + 0.01555) * 40 / 8 below it.
            Assert.Equal(100.0, points.First().y, 6);
            // Grades are (102 - 100) / 100 = +2 % and (100 - 102) / 128.54 = -1.5559 %. The offset
            // is (0.02 + 0.015559) · 40 / 8 = 0.1778, so the curve lies at 102 - 0.1778 = 101.8222
            // at station 100.
            Assert.Equal(101.8222, points.Single(p => System.Math.Abs(p.x - 100) < 1e-9).y, 3);
            Assert.Equal(100.0, points.Last().y, 6);
            Drive.CloseAll();
        }
    }
}
