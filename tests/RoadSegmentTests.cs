namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The road feature's offset by the adjacent segment of its cross-section (SelectRoadFeatureOffsetWorkflow).</summary>
    public class RoadSegmentTests
    {
        /// <summary>
        /// Road R7 runs east from N 500 E 300 Z 20 to E 400 Z 21 (Road=R7,500,300,20,500,400,21,50,-5,-0.1,-7,0.5,0,0,4,-0.08):
        /// at station 50 the centre is E 350 N 500 Z 20.5, left is north. The feature, the left edge 5 m left 0.1 lower, is
        /// N 505 Z 20.4; the segment after it runs to the centre, the one before it from the slope's top 7 m left (N 507, Z 21).
        /// On the left, the adjacent segment first taken is the next one (inward); the back arrow takes the previous one; a tap
        /// 2 m left at 20.47 (0.01 above the inner segment) takes the next one again; with the stake marks shown, a tap 6.9 m
        /// left at 20.9 picks the slope's top as the stake location.
        /// </summary>
        [Fact]
        public void TheArrowsAndTapsPickTheSegmentsBesideTheFeature()
        {
            HostRun.FreshDevicesAndJob();
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);
            StakeoutRoadSelectionWorkflow.LeaveRoad("R7", new NLLocation(300, 500, 20), new NLLocation(400, 500, 21), 50, new[] { -5, -0.1, -7, 0.5, 0, 0, 4, -0.08 });
            var selection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
            var feature = (BaseRoadStakeFeatureObjModel)selection.GetData(Property.ArgsData.RoadAlignment);
            try
            {
                // The road selection leaves the road feature model and the page for the feature offset (wfRoadSettingRoadFeatureOffset).
                IWorkflow workflow = Drive.Open("SelectRoadFeatureOffsetWorkflow");
                System.Action<double, double> tap = (offset, elevation) => ((MapBasedWorkflowTask)WorkflowManager.Instance.ActiveWorkflow.CurrentTask).TapMap(new NLLocation(offset, elevation));
                System.Func<NLLocation[], bool> adjacent = ends =>
                {
                    IGCSegment segment = ((AdjacentSegmentBasedRoadFeatureOffsetObject)feature.OffsetObj).AdjacentSegment;
                    return segment.Point1.Location.IsEqual(ends[0]) && segment.Point2.Location.IsEqual(ends[1]);
                };
                var inner = new[] { new NLLocation(350, 505, 20.4), new NLLocation(350, 500, 20.5) };
                var outer = new[] { new NLLocation(350, 507, 21), new NLLocation(350, 505, 20.4) };

                Drive.Enter(Drive.Controls().OfType<GCDropDownMenuControl>().Last(), "Lbl_SelectAdjacentSegment");
                Assert.True(adjacent(inner));
                Drive.Enter("BackArrow", string.Empty);
                Assert.True(adjacent(outer));
                Assert.True(((AdjacentSegmentBasedRoadFeatureOffsetObject)feature.OffsetObj).AdjPreviousSegment);
                tap(-2, 20.47);
                Assert.True(adjacent(inner));
                Drive.Enter("StakeCross", string.Empty);
                tap(-6.9, 20.9);
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                Assert.True(adjacent(inner));
                Assert.False(((AdjacentSegmentBasedRoadFeatureOffsetObject)feature.OffsetObj).AdjPreviousSegment);
                Assert.True(outer[0].IsEqual(feature.OffsetObj.StakeOffsetPoint.Location));
            }
            finally
            {
                Drive.CloseAll();
                ForgetTheRoad();
            }
        }

        /// <summary>
        /// The road cross-section feature's Menu_Road_Feature_Offset opens the feature offset on the road the selection left. Road R34
        /// runs north from 2000 E 1000 N 100 Z; at station 50 its feature, the left edge, is 4 m left 0.08 lower (1996 E 1050 N 99.92 Z)
        /// and the next segment rises at 2 % to the centre: an offset of 2 m by that segment puts the target 2 m along it (1998 E 99.96 Z),
        /// and the instrument's shot at the edge shows it 2 m east (inward).
        /// </summary>
        [Fact]
        public void TheFeatureOffsetByTheNextSegmentPutsTheTargetAlongIt()
        {
            HostRun.FreshDevicesAndJob();
            // The best match of the road features (which leave it on station), as a fresh start finds it.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 0);
            try
            {
                string shown = HostRun.Run("FEATURE_STAKE_OUT_ROAD_XSECTION", "Road=R34,1000,2000,100,1100,2000,100,50,-4,-0.08,0,0", "Station=1050,1989,99.92,0",
                    "Menu=Menu_Road_Feature_Offset", "Lbl_DefineGrade=Lbl_SelectAdjacentSegment", "Lbl_FixedHorzOffset=2", "Accept", "Shot=90,90,7");

                Assert.Contains("[Lbl_DefineFeatureOffset]", shown);
                Assert.Contains("topbar: 90.0000° 2.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Inward_Abrv, 2.000)", shown);
                var feature = (IStakeoutModel)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow").GetData(Property.ArgsData.RoadAlignment);
                Assert.True(new NLLocation(1998, 1050, 99.96).IsEqual(feature.GetStakeoutLoc(null)));
            }
            finally
            {
                ForgetTheRoad();
            }
        }

        /// <summary>The road selection forgets the road and its models, and the job its roads.</summary>
        internal static void ForgetTheRoad()
        {
            var selection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
            foreach (string key in new[] { Property.ArgsData.RoadSelectedAlignment, Property.ArgsData.RoadAlignment, Property.ArgsData.RoadSurface, Property.ArgsData.RoadCatchPointStakeoutOption })
            {
                selection.SetData(key, null);
            }

            selection.SetCurrentXSection(null);
            WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow").SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, null);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetValue(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName, NLSmartString.Empty);
            SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().ForEach(SCS900ShapeObjectDB.Instance.DeleteJobPolyline);
            HostRun.FreshDevicesAndJob();
        }

        /// <summary>
        /// The custom tie's point list button (DefineCustomTieTask.SelectButtonClicked) lists the cross-section's three points for the
        /// host's point pick; the hinge picked before, 6 m right, stays (the pick step stands in and picks nothing).
        /// </summary>
        [Fact]
        public void TheCustomTiesPointListButtonOpensThePick()
        {
            var hinge = new LocationPoint(new NLLocation(1006.0, 2040.0, 9.88));
            var model = new RoadStakeCatchPointCustomTieObjModel((IGCXSection)null) { FeaturePoint = hinge };
            IWorkflow workflow = DefineCustomTieTests.OpenOnACrossSection(model);
            try
            {
                var tie = (RoadStakeCatchPointCustomTieObjModel)workflow.Args.GetData(WFArgConstant.STAKEOUT_ROAD_OBJECT);
                Drive.Enter("List_List", string.Empty); // was: a null list (ArgumentNullException in the button's handler)

                Assert.Same(hinge, tie.FeaturePoint);
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }
}
