namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The general report of a line (a tap and hold's line information hands the line and the tap).</summary>
    public class LineReportTests
    {
        /// <summary>
        /// A closed line P1 (1000 N 2000 E, 10) → P2 (1000, 2030, 13) → P3 (1040, 2030, 11) → P1, tapped 1 m east of P2-P3.
        /// That segment: 40 m north, 2 m down: slope length √1604 = 40.050, grade -5 %, bearing 0°. The line: 30 + 40 + 50
        /// = 120 m in plan, √909 + √1604 + √2501 = 30.150 + 40.050 + 50.010 = 120.210 along the slope, back at 10 (difference
        /// 0), area 30 × 40 / 2 = 600 m².
        /// </summary>
        [Fact]
        public void TheReportShowsTheTappedSegmentAndTheLinesLengthsAndArea()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IGCPoint p1 = db.CreateJobPoint(new NLLocation(2000, 1000, 10), "LR1");
            IGCPoint p2 = db.CreateJobPoint(new NLLocation(2030, 1000, 13), "LR2");
            IGCPoint p3 = db.CreateJobPoint(new NLLocation(2030, 1040, 11), "LR3");
            var line = new JobPolyline { Name = "LR" };
            line.AddSegment(new JobSegment(p1, p2));
            line.AddSegment(new JobSegment(p2, p3));
            line.AddSegment(new JobSegment(p3, p1));
            db.AddJobPolyline(line);
            IWorkflowArgs args = CallerArgs.Of("GeneralReportWorkflow");
            args.SetData(ArgLabels.REPORT_GENERAL_ARG_TYPE, GeneralReportArgs.eGeneralReportType.eLineInfo);
            args.SetData(ArgLabels.GENERAL_POINT_ARG_POINT, new GeneralReportArgs.GeneralLineInfomation { m_line = line, m_locTap = new NLLocation(2031, 1020) });
            try
            {
                string output = HostRun.Run("GeneralReportWorkflow");

                Assert.Contains("Lbl_SegmentInfo | Lbl_SlopeLength: 40.050 m | Lbl_HorizontalLength: 40.000 m | Lbl_ElevDifference: -2.000 m | Lbl_SlopePercent: -5.00% | Unit_Bearing: 0°00'00\"", output);
                Assert.Contains("Report_Group_Total_Line | Lbl_SlopeLength: 120.210 m | Lbl_HorizontalLength: 120.000 m | Lbl_ElevDifference: 0.000 m | Lbl_Area: 600.00 m²", output);
            }
            finally
            {
                db.DeleteJobPolyline(line);
                new[] { p1, p2, p3 }.ToList().ForEach(db.DeletePoint);
            }
        }
    }

    /// <summary>The surface elevation step of a 2D object offers the road's subgrade offset while a road is the design (Road=), else the surface offset.</summary>
    public class RoadDesignTests
    {
        [Theory]
        [InlineData(false, "Lbl_SurfaceOffset:  | Value_Above | 0.200 m")]
        [InlineData(true, "Lbl_SubgradeOffset:  | Value_Above | 0.350 m")]
        public void TheSurfaceElevationStepOffersTheRoadSubgradeWhileARoadIsTheDesign(bool road, string shown)
        {
            HostRun.FreshDevicesAndJob();
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSubgrade, 0.35);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection, 0);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MeasurementSettingWorkflowArgs)).SetDoubleValue(MeasurementSettingWorkflowArgs.SurfaceOffset, 0.2);
            try
            {
                string output = HostRun.Run(new[] { "Define2DObjectElevationWorkflow", "Design=1000,2000,10", "Lbl_DefineElevation=Add surface elevation" }
                    .Concat(road ? new[] { "Road=R5,1000,2000,10,1100,2000,11,40,4,-0.08,-4,-0.08" } : new string[0]).ToArray());

                Assert.True(output.Contains(shown), output);
            }
            finally
            {
                WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow").SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, null);
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSubgrade, 0.0);
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MeasurementSettingWorkflowArgs)).SetDoubleValue(MeasurementSettingWorkflowArgs.SurfaceOffset, 0.0);
                SCS900ShapeObjectDB.Instance.DesignSurface = new DesignSurface();
                HostRun.FreshDevicesAndJob();
            }
        }
    }

    /// <summary>A BNA build's Check entry of the home menu: the job's utility run lines are listed before the check object is picked.</summary>
    public class SelectCheckObjectTests
    {
        /// <summary>The home menu's Check opens the pick of the run and object (CREATE_ROAD_INSPECTION); the utility line W1, a run of the inspection, picked on the map, is the check object.</summary>
        [Fact]
        public void TheCheckEntryTakesThePickedUtilityLineAsTheCheckObject()
        {
            HostRun.FreshDevicesAndJob();
            GCUIFactory.Messages.Clear();
            var line = new UtilityLinePolyline { Name = "W1" };
            line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(2000, 1000, 50), "A"), new LocationPoint(new NLLocation(2100, 1000, 50), "B")));
            InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
            inspection.RunPolylines.Add(line);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs)).SetBoolValue(MapOptionArgs.ShowDesignMap, true);
            GCDocumentManager.Instance.IsBNABuild = true;
            var host = new HostController();
            try
            {
                host.Change("ChangeFeature", "FEATURE_EXISTING_FXL_MAP");
                WorkflowManager.Instance.Invoke(() =>
                {
                    host.MainForm.MenuButtons.OfType<GCBitmapButtonControl>().First(b => b.Text.ToString() == "HomeButton").PerformButtonClick();
                    host.MainForm.MenuItems.OfType<GCMenuItem>().First(m => m.Text.ToString() == "Menu_Check").UserChoose();
                });
                StepByStepRun.Tap(new NLLocation(2040, 1001));
                Drive.Accept();

                // No Err_UtilityNetworkNeededForFeature: the check object is the picked line.
                Assert.Empty(GCUIFactory.Messages);
                Assert.Same(line, GlobalData.NewCheckObject);
            }
            finally
            {
                host.Close();
                GCDocumentManager.Instance.IsBNABuild = false;
                inspection.RunPolylines.Remove(line);
                inspection.ActivePolyline = null;
                inspection.ActiveRunPolyline = null;
                inspection.ActiveObject = null;
                GlobalData.LastCheckObject = GlobalData.NewCheckObject = null;
                HostRun.FreshDevicesAndJob();
            }
        }
    }

    /// <summary>The check object's pick from the map: the run of the picked line (its own run), whose alignment becomes the reference line.</summary>
    public class SelectCheckRunTests
    {
        /// <summary>W2, a run of the inspection, runs 100 m north from 2000 N 1000 E; a tap 1 m east of it at 2040 N picks it: station 40, offset 1 right.</summary>
        [Fact]
        public void APickedUtilityLineIsTheRunAndItsAlignmentTheReferenceLine()
        {
            HostRun.FreshDevicesAndJob();
            var line = new UtilityLinePolyline { Name = "W2" };
            line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(1000, 2000, 50), "A"), new LocationPoint(new NLLocation(1000, 2100, 50), "B")));
            SCS900ShapeObjectDB.Instance.InspectionDataManager.RunPolylines.Add(line);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs)).SetBoolValue(MapOptionArgs.ShowDesignMap, true);
            try
            {
                string output = HostRun.Run("SelectCheckObjFromMapWorkflow", "Tap=2040,1001");

                Assert.Contains("finished: Accepted", output);
                Assert.Same(line, SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline);
                Assert.Same(line, GlobalData.ReferencePolyLine);
                StationPoint station;
                double offset;
                Assert.True(GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(new NLLocation(1001, 2040), out station, out offset, false));
                Assert.Equal(40.0, station.Station, 6);
                Assert.Equal(1.0, offset, 6);
            }
            finally
            {
                InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
                inspection.RunPolylines.Remove(line);
                inspection.ActiveRunPolyline = null;
                inspection.ActiveObject = null;
                GlobalData.ReferencePolyLine = null;
                GlobalData.ReferenceAlignment = null;
                SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(null);
                HostRun.FreshDevicesAndJob();
            }
        }
    }

    /// <summary>The general report of a point lists the FXL attributes its record holds.</summary>
    public class PointAttributeReportTests
    {
        /// <summary>Point FA1 is coded FENCE, whose one attribute MATERIAL holds PVC.</summary>
        [Fact]
        public void TheReportListsThePointsAttributes()
        {
            var code = new FxlCode("FENCE", FXLFILE_FEATURE.FXLFT_POINT);
            code.AppendAttribute(new FXLStringAttribute { m_sName = "MATERIAL" });
            var record = new FxlCodeAttribute(code);
            FXLAttribute material;
            record.GetAttribute(0, out material);
            ((FXLStringAttribute)material).SetUserValue("PVC");
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IGCPoint point = db.CreateJobPoint(new NLLocation(2000, 1000, 10), "FA1");
            ((Brimeto.SCS900.Data.JobData.FxlJobFileHandler)db.GetJobFxlHandler()).SetPointAttribute((Brimeto.SCS900.Data.JobData.GCJobPoint)point, record);
            IWorkflowArgs args = CallerArgs.Of("GeneralReportWorkflow");
            args.SetData(ArgLabels.REPORT_GENERAL_ARG_TYPE, GeneralReportArgs.eGeneralReportType.ePoint);
            args.SetData(ArgLabels.GENERAL_POINT_ARG_POINT, point);
            try
            {
                Assert.Contains("Lbl_FxlInfo | MATERIAL: PVC", HostRun.Run("GeneralReportWorkflow"));
            }
            finally
            {
                db.DeletePoint(point);
            }
        }
    }

    /// <summary>A surface line's new segment may not cross a surface line of the job.</summary>
    public class SurfaceLineCrossingTests
    {
        /// <summary>
        /// Shots from 2000 N 990 E: 7 m east (2000, 997), then 5 m north (2005, 990). The surface line S9 from (2001, 990) to
        /// (2004, 997) crosses that segment halfway (2002.5, 993.5): the second point is refused.
        /// </summary>
        [Fact]
        public void APointWhoseSegmentCrossesASurfaceLineIsRefused()
        {
            HostRun.FreshDevicesAndJob();
            GCUIFactory.Messages.Clear();
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            var surfaceLine = new JobPolyline { Name = "S9" };
            surfaceLine.AddSegment(new JobSegment(new LocationPoint(new NLLocation(990, 2001, 100), "A"), new LocationPoint(new NLLocation(997, 2004, 100), "B")));
            db.AddJobPolyline(surfaceLine);
            IShapeAttributeMap attributes = db.CreateAttributeMap(surfaceLine);
            attributes[PolylineAttributes.DataGroup] = jobDataGroup.SurfaceLine;
            db.SetAttributeValues(surfaceLine, attributes);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs)).SetBoolValue(SaveObjectWorkflowArgs.IsSurfaceLine, true);
            var before = db.GetAllPoints(null);
            try
            {
                string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Measure=", "Station=2000,990,100,0", "Shot=90,90,7", "Key=Enter", "Shot=0,90,5", "Key=Enter");

                Assert.Contains("Err_CannotRecPt_LnSegCrossSurfLn", output);
                Assert.Contains(" N 2000.000 E 997.000 Z 100.000", output);
                Assert.DoesNotContain("N 2005.000 E 990.000", output);
            }
            finally
            {
                db.GetAllPoints(null).Except(before).ToList().ForEach(db.DeletePoint);
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs)).SetBoolValue(SaveObjectWorkflowArgs.IsSurfaceLine, false);
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
