namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Map;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The job's points and utility objects looked up as the point manager and the check selection ask for them.</summary>
    public class JobLookupTests
    {
        [Fact]
        public void PointManagerEditSavesAPointUnderItsOwnName()
        {
            IGCPoint point = PointManagerEditTests.FirstPoint();
            PointManagerEditTests.Open();
            try
            {
                PointManagerEditTests.Edit("Lbl_PointCode", "HYDRANT");
                PointManagerEditTests.Save();

                Assert.Equal(string.Empty, B4.Messages());
                Assert.Equal("000B4EDIT", point.Name);
                Assert.Equal("HYDRANT", point.Code);
            }
            finally
            {
                B4.CloseAll();
            }
        }

        /// <summary>A valve and a water line 30 m east of it, in the job.</summary>
        private static IGCPoint UtilityJob()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            if (db.GetLineByName("I16W") == null)
            {
                var line = new UtilityLinePolyline { Name = "I16W", UnitLength = 10.0 };
                line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(16030, 16000, 50)), new LocationPoint(new NLLocation(16030, 16100, 50))));
                db.AddJobPolyline(line);
                db.SavePoint(new UtilityNodePoint("I16V", new NLLocation(16000, 16000, 50), SupportedUtilityNodeType.Valve));
            }

            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs)).SetBoolValue(MapOptionArgs.ShowDesignMap, true);
            return db.GetPointByName("I16V");
        }

        [Fact]
        public void CheckSelectionTakesTheUtilityNodeTappedOnTheMap()
        {
            IGCPoint valve = UtilityJob();
            IWorkflow workflow = B4.Open("SelectCheckObjFromMapWorkflow");
            try
            {
                B4.Tap(new NLLocation(16002, 16001));
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Same(valve, SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject);
            }
            finally
            {
                SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = null;
                B4.CloseAll();
            }
        }

        [Theory]
        [InlineData("I16V")]
        [InlineData("i16w")]
        public void CheckSelectionTakesTheUtilityObjectNamed(string name)
        {
            UtilityJob();
            IWorkflow workflow = B4.Open("SelectCheckObjFromMapWorkflow");
            try
            {
                B4.Enter(B4.Panel().AllControls().OfType<GCEditableTextControl>().Single(c => c.Display == "Value_Pick"), name);
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Equal(name.ToUpperInvariant(), SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject.ToString());
            }
            finally
            {
                SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = null;
                B4.CloseAll();
            }
        }
    }

    public class ThreeDViewTests
    {
        [Fact]
        public void TheViewKeepsTheSurfaceAndObjectsItIsHanded()
        {
            var objects = new List<View3D_MapObject> { new View3D_MapObject { ObjectType = View3D_MapObjectTypes.ControlPoint, X = 10, Y = 20, Z = 3 } };
            IWorkflowArgs args = WorkflowManager.Instance.GetWorkflowArgs("Show3DViewWorkflow");
            args.SetData("MeasuredSurfaceFileName", "measured.ttm");
            args.SetData(View3D_MapObject.InitMapObjects, objects);
            B4.Open("Show3DViewWorkflow");
            try
            {
                var view = (GCPanel3DMapControl)((MapBasedWorkflowTask)WorkflowManager.Instance.ActiveWorkflow.CurrentTask).CurrentMapControl;
                Assert.Equal("measured.ttm", view.MeasuredSurfaceTTMFileName);
                Assert.Same(objects, view.MapObjects);
            }
            finally
            {
                args.SetData("MeasuredSurfaceFileName", null);
                args.SetData(View3D_MapObject.InitMapObjects, null);
                B4.CloseAll();
            }
        }
    }

    public class SelectRoadObjectsDefaultPathTests
    {
        [Fact]
        public void AcceptAtTheStationAndOffsetMakesTheSurfaceToStake()
        {
            IWorkflowArgs args = RoadCaller.Give("SelectRoadObjectsWorkflow");
            args.SetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.DEFAULT);
            args.SetData(WorkflowArgNames.SELECTED_ROAD_OBJ_TYPE, StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.ALIGN);
            args.SetData(WorkflowArgNames.GCALIGNMENT, args.GetData(StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData));
            args.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeObjType, StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface);

            string output = HostRun.Run("SelectRoadObjectsWorkflow");

            Assert.Contains("[Lbl_SelectStation]", output);
            Assert.Contains("finished: Accepted", output);
            Assert.IsType<RoadStakeHalValSurfaceObjModel>(args.GetData(StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel));
        }
    }
}
