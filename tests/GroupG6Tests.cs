namespace Brimeto.SCS900.FeatureSet.Tests
{

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>
    /// The measure features' main action (the Enter key) on a shot handed to the stand-in instrument:
    /// the instrument, set up at 990 E 2000 N 100 Z with no instrument or target height, holds a shot
    /// 7 m due east, so the point measured lies at 997 E 2000 N 100 Z.
    /// </summary>
    public class MeasureFeatureTests
    {
        [Theory]
        [InlineData("FEATURE_NEW_FXL_MAP", "MeasureFXLMapFeature", "NonSurfaceMeasurePoint", "P100")]
        [InlineData("FEATURE_NEW_FXL_NO_MAP", "MeasureFXLNoMapFeature", "NonSurfaceMeasurePoint", "P100")]
        [InlineData("FEATURE_EXISTING_FXL_MAP", "MeasureFXLMapFeature", "MeasureNonSurfaceLine", "L100")]
        [InlineData("FEATURE_EXISTING_FXL_NO_MAP", "MeasureFXLNoMapFeature", "MeasureNonSurfaceLine", "L100")]
        public void MeasureStoresThePointAtTheShot(string feature, string shown, string status, string name)
        {
            HostRun.FreshDevicesAndJob();

            // A point feature names the point after the last point, a line feature after the last line point.
            string output = Measure(feature);
            IGCPoint stored = SCS900ShapeObjectDB.Instance.GetPointByName(name);
            SCS900ShapeObjectDB.Instance.DeletePoint(stored);

            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: ValueLabelWithValueFormat(Lbl_X, 997.000) | ValueLabelWithValueFormat(Lbl_Y, 2000.000)", output);
            Assert.Contains("status: " + status, output);
            Assert.NotNull(stored);
            Assert.Equal(new NLLocation(997, 2000, 100).ToString(), stored.Location.ToString());
        }

        [Fact]
        public void ContinuingALineFromTheStartWithoutALinePickedIsRefused()
        {
            HostRun.FreshDevicesAndJob();
            GlobalData.NewMeasureLine = null;

            // No line is picked and no last line is named: the feature refuses and the work order feature comes back.
            string output = Measure("FEATURE_CODE_FXL_MAP");

            Assert.Contains("feature: OpenWorkOrderFeature", output);
        }

        [Fact]
        public void ContinuingAPickedLineAddsThePointToIt()
        {
            HostRun.FreshDevicesAndJob();

            // The line L1 of the job, from 1000 E 2010 N to 1000 E 2000 N, picked on the map to go on with.
            IGCPoint start = JobLinePoint("A1", new NLLocation(1000, 2010, 100));
            IGCPoint end = JobLinePoint("A2", new NLLocation(1000, 2000, 100));
            var line = new JobPolyline { Name = "L1" };
            line.AddSegment(new JobSegment(start, end));
            IShapeAttributeMap lineAttributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(line);
            lineAttributes[PolylineAttributes.DataGroup] = jobDataGroup.Line;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(line, lineAttributes);
            SCS900ShapeObjectDB.Instance.AddJobPolyline(line);
            GlobalData.NewMeasureLine = line;
            string output;
            try
            {
                output = Measure("FEATURE_CODE_FXL_MAP");
            }
            finally
            {
                GlobalData.NewMeasureLine = null;
                SCS900ShapeObjectDB.Instance.DeleteJobPolyline(line);
                SCS900ShapeObjectDB.Instance.DeletePoint(start);
                SCS900ShapeObjectDB.Instance.DeletePoint(end);
            }

            IGCPoint stored = SCS900ShapeObjectDB.Instance.GetPointByName("L100");
            SCS900ShapeObjectDB.Instance.DeletePoint(stored);

            // The shot 997 E 2000 N is stored as the next line point and the line goes on from A2 to it.
            Assert.Contains("feature: MeasureExistingLineFeature", output);
            Assert.NotNull(stored);
            Assert.Equal(new NLLocation(997, 2000, 100).ToString(), stored.Location.ToString());
            Assert.Equal(3, line.PointCount);
            Assert.Same(stored, line.GetPoint(2));
        }

        /// <summary>A point of a measured line as the job keeps it: with its record type and curve flag.</summary>
        private static IGCPoint JobLinePoint(string name, NLLocation location)
        {
            IGCPoint point = SCS900ShapeObjectDB.Instance.CreateJobPoint(location, name);
            IShapeAttributeMap attributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
            attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Measured, jobPointSubType.SINGLE_POINT, jobPrecisionType.PrecisionBasic);
            attributes[PointAttributes.Curve] = false;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, attributes);
            return point;
        }

        /// <summary>Runs the feature from the start with Key=Enter on the instrument's shot (StakeStandIn), the last point names set to P100 and L100.</summary>
        private static string Measure(string feature)
        {
            WorkflowArgsQuickModifier names = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            names.SetValue(SaveObjectWorkflowArgs.LastPointName, NLSmartString.FromFixedText("P100"));
            names.SetValue(SaveObjectWorkflowArgs.LastLinePointName, NLSmartString.FromFixedText("L100"));
            return StakeStandIn.Run(null, feature, "Key=Enter");
        }
    }
}
