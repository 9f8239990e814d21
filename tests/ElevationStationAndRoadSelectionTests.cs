/*
 * Opens four picking workflows and checks what each offers and what it hands back: the elevation
 * method for a 2D object, a point from a road cross section, a station on a line, and a road from
 * the job. Tests either run a workflow by name with entries and read the text output ("finished:
 * …" or "still open"), or open it with data put into its args, enter values into its controls,
 * accept, and read the result from the args. The named points and polylines the tests create are
 * deleted before creation or in finally, so a rerun finds no leftover objects with the same names.
 * The selections made in the station tests are kept in shared args, so one open can affect the
 * next.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Resources;

    using Xunit;

    public class Define2DObjectElevationTests
    {
        [Fact]
        public void EnteredElevationIsStored()
        {
            // The option is first reset to none, so the later check on enterElevation can pass
            // only because of the choice entered in this run.
            Drive.Params(typeof(Define2DObjectElevationArgs)).SetIntValue(Define2DObjectElevationArgs.ElevationOption,
                (int)Define2DObjectElevationArgs.Define2DObjectElevations.none);

            string output = HostRun.Run("Define2DObjectElevationWorkflow", "Lbl_DefineElevation=Enter elevation", "Lbl_Elevation=123.45");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal((int)Define2DObjectElevationArgs.Define2DObjectElevations.enterElevation, Define2DObjectElevationArgs.ElevationOption.IntValue);
            Assert.Equal(123.45, Define2DObjectElevationArgs.EnteredElevation.DoubleValue, 6);
        }

        [Fact]
        public void WithoutADesignOnlyNoneEnteredAndLineworkAreOffered()
        {
            Drive.Open("Define2DObjectElevationWorkflow");
            try
            {
                // The first control is the method combo. With no design in the job the combo lists
                // only these three choices.
                var methods = (Brimeto.SCS900.UI.GCComboBoxControl)Drive.Controls()[0];
                Assert.Equal(new[] { "None", "Enter elevation", "Use linework" }, methods.ItemTexts());
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void ReferencePointGivesItsElevationAndItsNameIsStored()
        {
            // Any E2REF left by an earlier run is removed first, so the name picked below refers
            // to the point at 55.5.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("E2REF"));
            SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(10.0, 20.0, 55.5), "E2REF");

            // Choosing linework with a reference point fills the elevation field from that point's
            // elevation, 55.500, and the point's name is stored in the args.
            string output = HostRun.Run("Define2DObjectElevationWorkflow", "Lbl_DefineElevation=Use linework", "Lbl_ReferencePoint=E2REF");

            Assert.Contains("Lbl_Elevation: 55.500", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal("E2REF", Define2DObjectElevationArgs.ExtractFromPointName.StringValue);
        }

        [Fact]
        public void LineworkWithoutAPointIsRefused()
        {
            // With linework chosen and no point name entered, accepting shows
            // Err_EnterValidPointName and leaves the workflow open.
            string output = HostRun.Run("Define2DObjectElevationWorkflow", "Lbl_DefineElevation=Use linework");

            Assert.Contains("Err_EnterValidPointName", output);
            Assert.Contains("still open", output);
        }
    }

    public class SelectRoadXSectionPointListItemTests
    {
        /// <summary>
        /// Coordinates are passed as easting, northing, elevation. Any point with the same name is
        /// deleted first so that each run creates a fresh one.
        /// </summary>
        private static IGCPoint JobPoint(string name, double easting, double northing, double elevation)
        {
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName(name));
            return SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(easting, northing, elevation), name);
        }

        [Fact]
        public void PointsShowTheirOffsetAndSlopeTowardsTheCentrelineAndThePickedOneIsHandedBack()
        {
            // A road running north through (100, 200, 50): a point 6 m left 0.3 m lower, the centre, 6 m right 0.12 m lower.
            IGCPoint left = JobPoint("XSL", 94.0, 203.0, 49.7);
            IGCPoint centre = JobPoint("XSC", 100.0, 203.0, 50.0);
            IGCPoint right = JobPoint("XSR", 106.0, 203.0, 49.88);
            IWorkflow workflow = Drive.Open("SelectRoadXSectionPointListItemWorkflow", args =>
            {
                // The workflow reads both the point list and the cross section plane from its
                // args. Without them it cancels, as the last test in this class shows.
                args.SetData(SCS900Constants.WorkflowDataKeys.WORKFLOW_DATA_KEY_POINT_LIST, new[] { left, centre, right });
                args.SetData(SCS900Constants.WorkflowDataKeys.WORKFLOW_DATA_KEY_ALIGNMENT, new XSectionPlane(new NLLocation(100.0, 200.0, 50.0), 0.0));
            });
            try
            {
                string list = Drive.Controls()[0].Display;
                // The offsets are eastings minus 100, with left negative. Each slope is the
                // elevation difference to the centre divided by the offset: (49.7 − 50) / −6 gives
                // −5% when read towards the centreline, and (49.88 − 50) / 6 gives −2%. The centre
                // point has no offset to divide by, so it shows "?".
                Assert.Equal("XSL, -6.000 m, -5.00%; XSC, 0.000 m, ?; XSR, 6.000 m, -2.00%", list);

                Drive.Enter(Drive.Controls()[0], "XSR");
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                // The picked point comes back as the same instance that was put into the list.
                Assert.Same(right, workflow.Args.GetData(CrossDataKeys.SelectedPoint));
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void WithoutACrossSectionNothingIsOffered()
        {
            string output = HostRun.Run("SelectRoadXSectionPointListItemWorkflow");

            Assert.Contains("finished: Cancelled", output);
        }
    }

    public class SelectStationTests
    {
        /// <summary>
        /// Each call opens a new SelectStationWorkflow on a new copy of the line. The caller is
        /// responsible for closing it.
        /// </summary>
        private static IWorkflow OpenOnANorthLine()
        {
            // A 100 m line running north from (1000, 2000), stations from 0.
            var line = new SCS900Polyline();
            line.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0, 10.0), new NLLocation(1000.0, 2100.0, 10.0), false, 0, 0));
            // A stake's station pick (the line check start sets this false: CheckLineFeature.cs:158).
            Drive.Params(typeof(StakeoutLineSettingWorkflowArgs)).SetBoolValue(StakeoutLineSettingWorkflowArgs.StakeoutFeature, true);
            return Drive.Open("SelectStationWorkflow", args =>
            {
                args.SetData(WorkflowDataString.kPolyAlignment, new SCS900PolyAlignment(line));
                args.SetData(WorkflowDataString.kIs2D, false);
            });
        }

        [Fact]
        public void EnteredStationIsHandedBackWithItsLocationOnTheLine()
        {
            IWorkflow workflow = OpenOnANorthLine();
            try
            {
                Drive.Enter("Lbl_Station", "40");
                Drive.Accept();

                var picked = (StationPoint)workflow.Args.GetData(WorkflowDataString.kSelectedStationPoint);
                // Station 40 on a line running north from 2000 N is at 2040 N, with the easting
                // unchanged at 1000.
                Assert.Equal(40.0, picked.Station, 6);
                Assert.Equal(1000.0, picked.Point.x, 6);
                Assert.Equal(2040.0, picked.Point.y, 6);
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void PlusAndMinusStepToTheNextStationOfTheIntervalAndStopAtTheEnds()
        {
            Drive.Params(typeof(StakeoutSettingArgs)).SetDoubleValue(StakeoutSettingArgs.StationInterval, 25.0);
            // This first pick of 40 sets where the next open starts. With a 25 m interval, "+"
            // then goes 40 → 50 → 75 → 100 and stays at 100 at the line's end, and "-" goes back
            // to 75.
            OpenOnANorthLine();
            Drive.Enter("Lbl_Station", "40");
            Drive.Accept();
            OpenOnANorthLine();
            try
            {
                Drive.Enter("Lbl_Station", "+");
                string first = Drive.Controls().First(c => c.Label == "Lbl_Station").Display;
                Drive.Enter("Lbl_Station", "+");
                Drive.Enter("Lbl_Station", "+");
                Drive.Enter("Lbl_Station", "+");
                string last = Drive.Controls().First(c => c.Label == "Lbl_Station").Display;
                Drive.Enter("Lbl_Station", "-");
                string back = Drive.Controls().First(c => c.Label == "Lbl_Station").Display;

                Assert.Equal("50", first);
                Assert.Equal("100", last);
                Assert.Equal("75", back);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class SelectRoadFromMapTests
    {
        [Fact]
        public void JobRoadsAreOfferedAndThePickedOneIsHandedBack()
        {
            // The road must have the Road type to be listed. The combo then offers "?" as the
            // empty choice plus this road, which means the job holds no other roads.
            var road = (JobPolyline)SCS900ShapeObjectDB.Instance.CreateJobPolyline();
            road.Name = "E2Road";
            road.Type = PolylineType.Road;
            road.AddSegment(new NLLineSegment(new NLLocation(0.0, 0.0, 5.0), new NLLocation(0.0, 100.0, 6.0), false, 0, 0));
            SCS900ShapeObjectDB.Instance.AddJobPolyline(road);
            try
            {
                IWorkflow workflow = Drive.Open("SelectRoadFromMapWorkflow");
                var names = (Brimeto.SCS900.UI.GCComboBoxControl)Drive.Controls().First(c => c.Label == "Lbl_RoadName");
                Assert.Equal(new[] { "?", "E2Road" }, names.ItemTexts());

                Drive.Enter(names, "E2Road");
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                // The road key holds the polyline object itself, not its name.
                Assert.Same(road, workflow.Args.GetData(Brimeto.SCS900.Base.FeatureConstants.ROAD_POLYLINE_NAME_KEY));
            }
            finally
            {
                Drive.CloseAll();
                // The road is deleted after the workflow closes, so later tests do not find an
                // extra road in the list.
                SCS900ShapeObjectDB.Instance.DeleteJobPolyline(road);
            }
        }

        [Fact]
        public void NoRoadPickedKeepsItOpen()
        {
            // If nothing is picked the name stays "?", and accepting leaves the workflow open.
            string output = HostRun.Run("SelectRoadFromMapWorkflow");

            Assert.Contains("Lbl_RoadName: ?", output);
            Assert.Contains("still open", output);
        }
    }
}
