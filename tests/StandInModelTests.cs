/*
 * Drives the product's workflows one step at a time through StepByStepRun and checks the job data
 * they leave behind. The tests cover a point edited and saved in the point manager, and a valve or
 * water line picked for inspection by a map tap or a typed name. They also cover a 3D view handed
 * its surface file and map objects through workflow args, a road object selection accepted on its
 * default path, and the review's volume and contour reports over pads built from job points. Most
 * tests close every workflow in a finally block, and those that change shared singleton state (the
 * inspection's active object, workflow args, the design surface) put it back there.
 */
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
            // Taken before the editor opens; the asserts read this same object, so the save must
            // update it in place.
            IGCPoint point = PointManagerEditTests.FirstPoint();
            PointManagerEditTests.Open();
            try
            {
                PointManagerEditTests.Edit("Lbl_PointCode", "HYDRANT");
                PointManagerEditTests.Save();

                // An empty message log means the save raised no error or warning.
                Assert.Equal(string.Empty, StepByStepRun.Messages());
                Assert.Equal("000B4EDIT", point.Name);
                Assert.Equal("HYDRANT", point.Code);
            }
            finally
            {
                // Runs even when an assert fails, so the editor does not stay open into the next
                // test.
                StepByStepRun.CloseAll();
            }
        }

        /// <summary>A valve and a water line 30 m east of it, in the job.</summary>
        private static IGCPoint UtilityJob()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // The objects are created only when the line is missing, so repeated calls reuse one
            // valve and one line instead of adding duplicates; the valve is taken to exist
            // whenever the line does.
            if (db.GetLineByName("I16W") == null)
            {
                // The line runs 100 m from (16030, 16000) to (16030, 16100), 30 in the first
                // coordinate from the valve at (16000, 16000).
                var line = new UtilityLinePolyline { Name = "I16W", UnitLength = 10.0 };
                line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(16030, 16000, 50)), new LocationPoint(new NLLocation(16030, 16100, 50))));
                db.AddJobPolyline(line);
                db.SavePoint(new UtilityNodePoint("I16V", new NLLocation(16000, 16000, 50), SupportedUtilityNodeType.Valve));
            }

            // Sets ShowDesignMap on the shared MapOptionArgs; the option stays set after the test.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs)).SetBoolValue(MapOptionArgs.ShowDesignMap, true);
            // Looked up by name, so callers get the stored valve even when this call did not
            // create it.
            return db.GetPointByName("I16V");
        }

        [Fact]
        public void CheckSelectionTakesTheUtilityNodeTappedOnTheMap()
        {
            IGCPoint valve = UtilityJob();
            IWorkflow workflow = StepByStepRun.Open("SelectCheckObjFromMapWorkflow");
            try
            {
                // The tap is 2 and 1 off the valve and about 28 from the line at 16030, so the
                // valve is the object picked.
                StepByStepRun.Tap(new NLLocation(16002, 16001));
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // Assert.Same requires the very object stored in the job, not an equal copy.
                Assert.Same(valve, SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject);
            }
            finally
            {
                // ActiveObject lives on the database singleton, so it is cleared here so the next
                // selection test does not see this pick.
                SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = null;
                StepByStepRun.CloseAll();
            }
        }

        /// <summary>
        /// The valve's name as stored and the line's name in lower case both select; the active
        /// object's text is expected in upper case in each case.
        /// </summary>
        [Theory]
        [InlineData("I16V")]
        [InlineData("i16w")]
        public void CheckSelectionTakesTheUtilityObjectNamed(string name)
        {
            UtilityJob();
            IWorkflow workflow = StepByStepRun.Open("SelectCheckObjFromMapWorkflow");
            try
            {
                // Single throws unless exactly one editable text shows Value_Pick, which fails the
                // test before anything is entered.
                StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<GCEditableTextControl>().Single(c => c.Display == "Value_Pick"), name);
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Equal(name.ToUpperInvariant(), SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject.ToString());
            }
            finally
            {
                SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = null;
                StepByStepRun.CloseAll();
            }
        }
    }

    public class ThreeDViewTests
    {
        [Fact]
        public void TheViewKeepsTheSurfaceAndObjectsItIsHanded()
        {
            var objects = new List<View3D_MapObject> { new View3D_MapObject { ObjectType = View3D_MapObjectTypes.ControlPoint, X = 10, Y = 20, Z = 3 } };
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet"); // the view's workflow is the plug-in's, as the start loads it
            // The args are set before Open so the view finds them when the workflow starts.
            IWorkflowArgs args = WorkflowManager.Instance.GetWorkflowArgs("Show3DViewWorkflow");
            args.SetData("MeasuredSurfaceFileName", "measured.ttm");
            args.SetData(View3D_MapObject.InitMapObjects, objects);
            StepByStepRun.Open("Show3DViewWorkflow");
            try
            {
                // The casts require the current task to be map based and its map control the 3D
                // panel; anything else throws InvalidCastException.
                var view = (GCPanel3DMapControl)((MapBasedWorkflowTask)WorkflowManager.Instance.ActiveWorkflow.CurrentTask).CurrentMapControl;
                Assert.Equal("measured.ttm", view.MeasuredSurfaceTTMFileName);
                // The view must hold the list instance it was handed, not a copy.
                Assert.Same(objects, view.MapObjects);
            }
            finally
            {
                // These args outlive the workflow, so both values are cleared for later tests.
                args.SetData("MeasuredSurfaceFileName", null);
                args.SetData(View3D_MapObject.InitMapObjects, null);
                StepByStepRun.CloseAll();
            }
        }
    }

    public class SelectRoadObjectsDefaultPathTests
    {
        [Fact]
        public void AcceptAtTheStationAndOffsetMakesTheSurfaceToStake()
        {
            // The road stake out feature hands over a road and the default path (its line, no cross-sections).
            IWorkflowArgs args = SelectRoadObjectsTests.Give(StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.DEFAULT);

            // The host's output is text; the asserts look in it for the station panel and the
            // accepted finish.
            string output = HostRun.Run("SelectRoadObjectsWorkflow");

            Assert.Contains("[Lbl_SelectStation]", output);
            Assert.Contains("finished: Accepted", output);
            // An accept on the default path leaves a RoadStakeHalValSurfaceObjModel in the args
            // under RoadDiscoverStakeoutRoadModel.
            Assert.IsType<RoadStakeHalValSurfaceObjModel>(args.GetData(StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel));
        }
    }
    /// <summary>The review's volume and contour tasks, computed from the job's points and the boundary picked.</summary>
    public class ReviewVolumeAndContourTests
    {
        /// <summary>A 40 m by 30 m pad: its boundary at elevation 10 (open: the task closes it), its centre point at 18.</summary>
        private static void Pad(double x, double y)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // Every name carries x, so pads at different x are separate objects in the one job;
            // for x 17000 the line is I16B17000.
            var line = new JobPolyline { Name = "I16B" + x, Type = PolylineType.Line };
            IGCPoint[] corners =
            {
                StepByStepRun.Point("I16C1" + x, x, y, 10), StepByStepRun.Point("I16C2" + x, x + 40, y, 10),
                StepByStepRun.Point("I16C3" + x, x + 40, y + 30, 10), StepByStepRun.Point("I16C4" + x, x, y + 30, 10),
            };
            // Starting at 1 links each corner to the one before it: three segments C1-C2, C2-C3
            // and C3-C4, leaving C4-C1 open.
            for (int i = 1; i < corners.Length; i++)
            {
                line.AddSegment(new JobSegment(corners[i - 1], corners[i]));
            }

            db.AddJobPolyline(line);
            // The centre at (x + 20, y + 15) lies 8 m above the boundary, so the surface over the
            // pad is a pyramid with this point as its apex.
            StepByStepRun.Point("I16P1" + x, x + 20, y + 15, 18);
        }

        private static string Report()
        {
            IWorkflow report = WorkflowManager.Instance.ActiveWorkflow;
            Assert.Equal("ReportWorkflow", report.GetType().Name);
            // The report is the text of every headless control's display joined by newlines;
            // callers search it with Contains.
            return string.Join("\n", ((GCExpandablePanel)report.CurrentPanel).AllControls().OfType<IHeadlessControl>().Select(c => c.Display));
        }

        /// <summary>Opens the review on the volume task, taps the pad's boundary at x, lets the user set the task, accepts: the report shown.</summary>
        private static string Volume(double x, System.Action settings)
        {
            Pad(x, 17000);
            IWorkflow workflow = StepByStepRun.Open("ReviewEditDataWorkflow");
            try
            {
                // With the pad at y 17000, the tap at (x + 20, 17000) lands mid-way along the
                // C1-C2 edge, which picks the boundary.
                StepByStepRun.Tap(new NLLocation(x + 20, 17000));
                // Runs between the tap and the accept, so the caller's entries go onto the volume
                // task's panel.
                settings();
                workflow.Accept();
                return Report();
            }
            finally
            {
                StepByStepRun.CloseAll();
            }
        }

        [Fact]
        public void StockpileVolumeOverTheBoundarysMeanElevation()
        {
            string report = Volume(17000, () => { });

            // A pyramid 8 m above the base at 10 on the 1200 m2 pad: 1200 * 8 / 3.
            Assert.Contains("Area: 1200.000", report);
            // The base is the boundary's mean elevation, 10, with all four corners at 10; the
            // whole pyramid lies above it, so cut and volume are both 3200.
            Assert.Contains("Cut: 3200.000", report);
            Assert.Contains("Volume: 3200.000", report);
        }

        [Fact]
        public void VolumeToAnElevationTakesCutLessFillShrunkByTheFactor()
        {
            string report = Volume(17100, () =>
            {
                // The first drop-down is the volume type and the last one picks shrinkage; its
                // factor, 0.1, goes into the last editable text.
                StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<GCDropDownMenuControl>().First(), "Item_VolumeType_MeasuredToElevation");
                StepByStepRun.Enter(StepByStepRun.Panel().Find("Lbl_EnterElevation"), "12");
                StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<GCDropDownMenuControl>().Last(), "Item_Shrinkage");
                StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<GCEditableTextControl>().Last(), "0.1");
            });

            // Above 12 the pyramid's top 6 m of 8: a pyramid on 1200 * 0.75^2 = 675 m2, 675 * 6 / 3 = 1350 cut;
            // the whole pyramid and the pad's 2 m up to 12 net 3200 - 2400 = 800, so 550 fill; 800 shrunk by a tenth.
            Assert.Contains("Cut: 1350.000", report);
            Assert.Contains("Fill: 550.000", report);
            Assert.Contains("Volume: 720.000", report);
        }

        /// <summary>
        /// In a job with no design surface the user taps the pad's boundary, which the task closes: the volume type
        /// menu offers a stockpile and a volume to an elevation, and the stockpile's 3200 m3 is reported.
        /// </summary>
        [Fact]
        public void WithNoDesignTheVolumeMenuOffersStockpileAndElevation()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IDesignSurface design = db.DesignSurface;
            // The design surface belongs to the shared database, so it is saved above and restored
            // in finally.
            db.DesignSurface = null;
            List<string> menu = null;
            try
            {
                // The lambda fills menu while the volume task's panel is still open, before the
                // accept replaces that panel with the report.
                string report = Volume(17200, () => menu = StepByStepRun.Panel().AllControls().OfType<GCDropDownMenuControl>().First().ItemTexts());

                Assert.Equal(new[] { "Item_VolumeType_Stockpile", "Item_VolumeType_MeasuredToElevation" }, menu);
                Assert.Contains("Volume: 3200.000", report);
            }
            finally
            {
                db.DesignSurface = design;
                // The pad at x 17200 is removed by its derived names: line I16B17200, corners
                // I16C117200 to I16C417200 and centre I16P117200.
                db.DeleteJobPolyline(db.GetLineByName("I16B17200"));
                foreach (string name in new[] { "I16C117200", "I16C217200", "I16C317200", "I16C417200", "I16P117200" })
                {
                    db.DeletePoint(db.GetPointByName(name));
                }
            }
        }

        [Fact]
        public void ContoursAreNoCloserThanTheSurfacesRangeAllows()
        {
            // Three points 10 m apart in plan, at elevations -50000, 0 and 50000.
            IGCPoint[] surface = { StepByStepRun.Point("I16K1", 18000, 18000, -50000), StepByStepRun.Point("I16K2", 18010, 18000, 0), StepByStepRun.Point("I16K3", 18000, 18010, 50000) };
            var workflow = (PanelBasedWorkflow)StepByStepRun.Open("ReviewEditDataWorkflow");
            try
            {
                workflow.PressLeftBarButton(UIBitmapButton.GenerateSurfaceContourMap);
                IHeadlessControl interval = StepByStepRun.Panel().AllControls().OfType<GCEditableTextControl>().Last();
                // The task offers 1000.000 m as its interval, which is also the minimum it
                // accepts.
                Assert.Equal("1000.000 m", interval.Display);

                // A tap on the map shows the task's accept button.
                StepByStepRun.Tap(new NLLocation(18005, 18005));
                StepByStepRun.Enter(interval, "500");
                workflow.Accept();
                // 500 is refused with the minimum named in the message, and the task stays open
                // for the next entry into the same control.
                Assert.Contains("Err_ValueOutsideMinRangeFormat(1000.000 m)", StepByStepRun.Messages());

                StepByStepRun.Enter(interval, "2500");
                workflow.Accept();

                // The accepted interval is stored on the plan map's user-defined contours,
                // compared to 6 decimals.
                Assert.Equal(2500.0, ((GCMap)WorkflowManager.Instance.MapManager.GetPlanMap()).UserDefinedContours.DistInterval, 6);
                // Both extremes, -50000 and 50000, are multiples of 2500, so contours fall exactly
                // at the surface's lowest and highest points.
                Assert.Contains("Lowest contour: -50000.000", Report());
                Assert.Contains("Highest contour: 50000.000", Report());
            }
            finally
            {
                StepByStepRun.CloseAll();
                // The surface points are deleted only after the workflows have closed.
                foreach (IGCPoint point in surface)
                {
                    SCS900ShapeObjectDB.Instance.DeletePoint(point);
                }
            }
        }
    }
}
