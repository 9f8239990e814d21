/*
 * Tests the road selection workflows through a shared setup, RoadCaller.Give. It closes open
 * workflows, puts a level 100 m alignment and a surface stake type into the named workflow's args,
 * clears any stake model and zeroes the shared station and offset parameters. Tests then either
 * run the workflow from start to end with HostRun.Run and search its text output, or open it with
 * Drive to key values into single controls before accepting. Station, offset and option values
 * live in static parameters that outlast a test, so tests that change them put them back in
 * finally blocks.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>What the road stakeout feature gives the road selection workflows before it runs them.</summary>
    internal static class RoadCaller
    {
        /// <summary>A 100 m road running north from (1000, 2000) at elevation 10, no cross-sections.</summary>
        public static IWorkflowArgs Give(string workflow)
        {
            // Loads the feature set's assembly, as the start does, so the workflows it holds can
            // be found by name.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            // Closes workflows an earlier test left open before the args are filled.
            WorkflowManager.Instance.CloseAll();
            var line = new SCS900Polyline();
            line.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0, 10.0), new NLLocation(1000.0, 2100.0, 10.0), false, 0, 0));
            // The returned args are the object the tests read back after the run, so results such
            // as the stake model are checked on it.
            IWorkflowArgs args = WorkflowManager.Instance.GetWorkflowArgs(workflow);
            args.SetData(StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData, new SCS900PolyAlignment(line));
            args.SetData(StakeoutRoadSettingWorkflowArgs.DiscoverObjectName, StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.SURFACE);
            // Nulled so that a model found after accept can only have been made by this run.
            args.SetData(StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel, null);
            // Station and offset are shared parameters, not args data; both start at 0, so the
            // first row shows station 0 and offset 0.000 m.
            var settings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs));
            settings.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, 0.0);
            settings.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset, 0.0);
            return args;
        }
    }

    public class TestMapTests
    {
        [Fact]
        public void AcceptMakesTheSurfaceToStakeAtTheRoadStart()
        {
            IWorkflowArgs args = RoadCaller.Give("TestMapWorkflow");
            string output = HostRun.Run("TestMapWorkflow");

            Assert.Contains("Lbl_Station_Abbr: 0 | ToolsSettings: [button] | Lbl_Offset_Abbr: 0.000 m", output);
            // On a wide screen the elevation shows in the second row only, the third stays empty.
            Assert.Contains("  : Lbl_Elevation | 10.000 m\n  : \n", output.Replace("\r\n", "\n"));
            Assert.Contains("finished: Accepted", output);
            // The accepted model is of the surface kind, matching the SURFACE discover object set
            // in Give.
            Assert.IsType<RoadStakeHalValSurfaceObjModel>(args.GetData(StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel));
        }

        [Fact]
        public void OnARoadWithoutElevationAcceptKeepsTheMissingElevationDiscoverOption()
        {
            IWorkflowArgs args = RoadCaller.Give("TestMapWorkflow");
            var flat = new SCS900Polyline();
            // Locations built from two coordinates give a road with no elevation, replacing the
            // level one from Give.
            flat.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0), new NLLocation(1000.0, 2100.0), false, 0, 0));
            args.SetData(StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData, new SCS900PolyAlignment(flat));
            var settings = Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs));
            // The elevation option and entered elevation go back to their defaults so that values
            // from earlier tests do not carry into this run.
            settings.ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption);
            settings.ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered);
            try
            {
                string output = HostRun.Run("TestMapWorkflow");

                Assert.Contains("finished: Accepted", output);
                // The discover option is a static parameter, read after the run and reset in
                // finally so that later tests start from its default.
                Assert.Equal(3, StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue);
            }
            finally
            {
                settings.ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption);
                settings.ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption);
                settings.ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered);
            }
        }

        [Fact]
        public void EnteredStationAndOffsetAreKept()
        {
            RoadCaller.Give("TestMapWorkflow");
            // The station and offset sit in the top row, which the start's Label=value does not reach.
            IWorkflow workflow = Drive.Open("TestMapWorkflow");
            try
            {
                Drive.Enter("Lbl_Station_Abbr", "40");
                Drive.Enter("Lbl_Offset_Abbr", "2.5");
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                // 40 lies inside the road's 0 to 100 m, so the keyed station is kept as entered.
                Assert.Equal(40.0, StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue, 6);
                Assert.Equal(2.5, StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue, 6);
                var model = Assert.IsType<RoadStakeHalValSurfaceObjModel>(workflow.Args.GetData(StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel));
                // The keyed offset also reaches the built surface model as its fixed horizontal
                // offset.
                Assert.Equal(2.5, model.Offset.FixedHorizontalOffset, 6);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class RoadStationRangeTests
    {
        [Fact]
        public void StationBeyondTheRoadEndIsWarnedAndTakenFromTheStart()
        {
            RoadCaller.Give("TestMapWorkflow");
            IWorkflow workflow = Drive.Open("TestMapWorkflow");
            try
            {
                // 150 is past the end of the single 100 m segment made in Give.
                Drive.Enter("Lbl_Station_Abbr", "150");
                Drive.Accept();

                Assert.Contains("Err_EnteredRoadStationOutOfBound", Drive.Messages());
                Assert.Equal("Accepted", workflow.Result.ToString());
                // The workflow still accepts, with the station set back to 0, the road start.
                Assert.Equal(0.0, StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue, 6);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class SelectRoadObjectsTests
    {
        internal static IWorkflowArgs Give(StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath path)
        {
            // Builds on the common road args and adds what the object selection workflow reads:
            // task path, selected object type, alignment and stake object type.
            IWorkflowArgs args = RoadCaller.Give("SelectRoadObjectsWorkflow");
            args.SetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH, path);
            args.SetData(WorkflowArgNames.SELECTED_ROAD_OBJ_TYPE, StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.ALIGN);
            // The alignment put in by RoadCaller.Give is copied under the alignment key as well,
            // so both keys hold the same object.
            args.SetData(WorkflowArgNames.GCALIGNMENT, args.GetData(StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData));
            args.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeObjType, StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface);
            return args;
        }

        [Fact]
        public void StationAloneNeedsARoadWithCrossSections()
        {
            // The alignment from Give has no cross-sections, which the station-only path needs.
            Give(StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.STAKEOUT_STATION_ONLY);
            string output = HostRun.Run("SelectRoadObjectsWorkflow");

            // No cross-section at the station: accept does not move on.
            Assert.Contains("Lbl_Station: 0 | ToolsSettings: [button]", output);
            Assert.Contains("still open", output);
        }
    }

    public class KeyInRoadTests
    {
        [Fact]
        public void OpensOnTheKeyInRoadIcons()
        {
            // Runs with no road args set up; the first screen is the icon menu with its tap
            // prompt.
            string output = HostRun.Run("KeyInRoadWorkflow");

            Assert.Contains("Menu_KeyInRoads | Button_Help: [button] | IconKeyInRoadSettings: [button]", output);
            Assert.Contains("Lbl_TapAnIcon", output);
            Assert.Contains("still open", output);
        }
    }
}
