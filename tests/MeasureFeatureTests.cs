namespace Brimeto.SCS900.FeatureSet.Tests
{

    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.JobData;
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

            // The line L1 of the job, from 1000 E 2010 N to 1000 E 2000 N, picked on the map to go on with (Measure=L1).
            string output = Measure("FEATURE_CODE_FXL_MAP", "Point=A1,2010,1000,100", "Point=A2,2000,1000,100", "Line=L1,A1,A2", "Measure=L1");
            IGCPolyline line = SCS900ShapeObjectDB.Instance.GetLineByName("L1");
            IGCPoint stored = SCS900ShapeObjectDB.Instance.GetPointByName("L100");
            SCS900ShapeObjectDB.Instance.DeleteJobPolyline(line);
            foreach (string name in new[] { "A1", "A2", "L100" })
            {
                SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName(name));
            }

            // The shot 997 E 2000 N is stored as the next line point and the line goes on from A2 to it.
            Assert.Contains("feature: MeasureExistingLineFeature", output);
            Assert.Contains("stored line: L1: A1 A2 L100", output);
            Assert.Equal(new NLLocation(997, 2000, 100).ToString(), stored.Location.ToString());
            Assert.Same(stored, line.GetPoint(2));
        }

        [Fact]
        public void EditAttributesOnThePickedLineWithNoDefaultCodeOpensNothing()
        {
            HostRun.FreshDevicesAndJob();

            // The line L1, picked to go on with, held halfway along; the job's FXL file has no default code: nothing to edit.
            string output = HostRun.Run("FEATURE_CODE_FXL_MAP", "Point=A1,2100,1000,100", "Point=A2,2000,1000,100", "Line=L1,A1,A2", "Measure=L1",
                "Hold=2050,1000", "Menu=EditAttributes");
            SCS900ShapeObjectDB.Instance.DeleteJobPolyline(SCS900ShapeObjectDB.Instance.GetLineByName("L1"));
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("A1"));
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("A2"));

            Assert.Contains("menu L1: EditAttributes", output);
        }

        [Theory]
        [InlineData("FEATURE_EXISTING_FXL_MAP")]
        [InlineData("FEATURE_EXISTING_FXL_NO_MAP")]
        public void MeasuringANewLineWithALineCodeStoresTheLineWithItsCode(string feature)
        {
            HostRun.FreshDevicesAndJob();
            FxlFile codes = SCS900ShapeObjectDB.Instance.GetFxlFile();
            var kerb = new FxlCode("G6KERB", FXLFILE_FEATURE.FXLFT_LINESTRING);
            codes.m_CodeLists.Add(kerb);
            codes.SetCodeAttribute("G6KERB");
            WorkflowArgsQuickModifier selected = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
            selected.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), NLSmartString.FromFixedText("G6KERB"));
            string output;
            try
            {
                // Two shots from 990 E 2000 N: 7 m due east, then 5 m due north (HA 0), each stored with Enter.
                output = Measure(feature, "Measure=", "Key=Enter", "Shot=0,90,5");
            }
            finally
            {
                codes.m_CodeLists.Remove(kerb);
                codes.SetCodeAttribute("");
                selected.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), NLSmartString.Empty);
            }

            IGCPolyline line = SCS900ShapeObjectDB.Instance.GetAllRegularPolylines().Find(l => l.ToString() == "G6KERB");
            string code = ((FxlJobFileHandler)SCS900ShapeObjectDB.Instance.GetJobFxlHandler()).ReadCodeNameFromPolyHeaderRecord((GCJobPolyline)line);
            SCS900ShapeObjectDB.Instance.DeleteJobPolyline(line);
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("L100"));
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("L101"));

            // The line, named after its code, runs from 997 E 2000 N to 990 E 2005 N, and its header record holds the code.
            Assert.Contains("stored: L100 N 2000.000 E 997.000 Z 100.000", output);
            Assert.Contains("stored: L101 N 2005.000 E 990.000 Z 100.000", output);
            Assert.Contains("stored line: G6KERB: L100 L101", output);
            Assert.Equal("G6KERB", code);
        }

        /// <summary>Runs the feature from the start with the entries and Key=Enter on the instrument's shot (StakeStandIn), the last point names set to P100 and L100.</summary>
        private static string Measure(string feature, params string[] entries)
        {
            WorkflowArgsQuickModifier names = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            names.SetValue(SaveObjectWorkflowArgs.LastPointName, NLSmartString.FromFixedText("P100"));
            names.SetValue(SaveObjectWorkflowArgs.LastLinePointName, NLSmartString.FromFixedText("L100"));
            try
            {
                return StakeStandIn.Run(null, new[] { feature }.Concat(entries).Concat(new[] { "Key=Enter" }).ToArray());
            }
            finally
            {
                names.ResetParamValue(SaveObjectWorkflowArgs.LastObjectType); // Measure= makes a line the last object measured
            }
        }
    }
}
