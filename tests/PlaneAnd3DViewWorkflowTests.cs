/*
 * Tests for the plane definition, plane centre entry and 3D viewer workflows. PlanePointsAndParams
 * puts named points into the job and writes settings params before a run. DefinePlaneTests drives
 * the definition through ThreePointPlane, then checks the panel text, the stored settings and the
 * design file written under the project path. The other tests run a workflow through HostRun.Run
 * with "label=value" inputs and match its text output for "finished: Accepted" or "still open".
 * The tests share WorkflowManager, the shape database and the plan map, so those that start a
 * workflow themselves close every workflow in a finally block.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>What the plane tests share: points put into the stand-in job, params set before a run.</summary>
    internal static class PlanePointsAndParams
    {
        /// <summary>
        /// Each read calls CreateWorkflowArgsQuickModifier again, because nothing is cached here,
        /// so consecutive SetValue calls go through separate modifier objects for BaseWorkflowArgs.
        /// </summary>
        public static WorkflowArgsQuickModifier Params
        {
            get { return WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)); }
        }

        /// <summary>Puts a point into the job (replacing one of the same name).</summary>
        public static void PutPoint(string name, double easting, double northing, double elevation)
        {
            // Deleting first keeps the job to one point of the name and resets coordinates a
            // previous run may have left under it.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName(name));
            SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(easting, northing, elevation), name);
        }
    }

    public class DefinePlaneTests
    {
        /// <summary>
        /// Opens the plane definition and picks the three-point plane: the point picking
        /// (Define_Plane_Points) opens on the plane's points kept in the settings; the user accepts
        /// it, or cancels it and keys the names in.
        /// </summary>
        private static IWorkflow ThreePointPlane(string first, string second, string third, bool accept)
        {
            // The point picking reads these three names from the settings when it opens, so they
            // must be written before Gps.Start.
            PlanePointsAndParams.Params.SetValue(StakeoutPlaneSettingsArgs.PlaneFirstPoint, NLSmartString.FromFixedText(first));
            PlanePointsAndParams.Params.SetValue(StakeoutPlaneSettingsArgs.PlaneSecondPoint, NLSmartString.FromFixedText(second));
            PlanePointsAndParams.Params.SetValue(StakeoutPlaneSettingsArgs.PlaneThirdPoint, NLSmartString.FromFixedText(third));
            PlanePointsAndParams.Params.SetIntValue(StakeoutPlaneSettingsArgs.PlaneType, 0);
            // The definition workflow is kept and returned; choosing the three-point type makes
            // the point picking the active workflow, as the next assertion checks.
            IWorkflow workflow = Gps.Start("DefinePlaneWorkflow");
            Site.Enter("Lbl_PlaneType", "Txt_ThreePointPlane");
            Assert.Equal("ThreePointPlaneWorkflow", WorkflowManager.Instance.ActiveWorkflow.GetType().Name);
            // Accepting keeps the names seeded above; cancelling returns to the definition, where
            // the refusal test keys the names in field by field.
            if (accept)
            {
                WorkflowManager.Instance.ActiveWorkflow.Accept();
            }
            else
            {
                WorkflowManager.Instance.ActiveWorkflow.Cancel();
            }

            // The outer definition workflow is returned, not the picking one, so callers accept
            // and check the definition itself.
            return workflow;
        }

        [Fact]
        public void ThreePointPlaneIsSavedAsADesignThroughTheThreePointsAroundTheCentreAskedFor()
        {
            // A fresh folder per run ensures that the design file read at the end was written by
            // this run.
            string project = Path.Combine(Path.GetTempPath(), "gB2_project_" + Guid.NewGuid().ToString("N"));
            // The design lands under ProjectPath/Site1/Designs/Plane1/Plane1.tgc, which is the
            // path read back below.
            AllSiteSettings.ProjectPath = project;
            PlanePointsAndParams.Params.SetValue(OpenWOWorkflowArgs.SelectedSite, "Site1");
            // PL2 lies 10 m east of PL1 and 1 m higher, and PL3 lies 20 m north and 4 m lower,
            // which gives slopes of 0.1 east and -0.2 north through 50 m at 2000 E 1000 N.
            PlanePointsAndParams.PutPoint("PL1", 2000.0, 1000.0, 50.0);
            PlanePointsAndParams.PutPoint("PL2", 2010.0, 1000.0, 51.0);
            PlanePointsAndParams.PutPoint("PL3", 2000.0, 1020.0, 46.0);
            // The map's extents are saved and then cleared so that the plane's centre has to be
            // keyed in; the finally block restores them even when an assertion fails.
            var map = (GCMap)WorkflowManager.Instance.MapManager.GetPlanMap();
            NLExtents full = map.FullExtent;
            NLExtents current = map.CurrentExtent;
            map.FullExtent = map.CurrentExtent = null;
            try
            {
                IWorkflow workflow = ThreePointPlane("PL1", "PL2", "PL3", true);
                // The accepted picking shows the seeded PL2 as the definition's second point.
                Assert.Contains("Lbl_SecondPoint: PL2", Gps.Panel());
                Site.Enter("Lbl_SavePlaneAsDesign", "true");
                Site.Enter("Lbl_NewDesignName1", "Plane1");
                workflow.Accept();

                // The map shows nothing to cover, so the plane's centre is asked for.
                Site.Enter("Lbl_Northing", "1000");
                Site.Enter("Lbl_Easting", "2000");
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                Assert.Contains("Lbl_StakeoutPlaneSaved", Gps.Panel());
                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
            }
            finally
            {
                // Closing all workflows first leaves no open workflow behind for the next test,
                // whatever the outcome here.
                Gps.CloseAll();
                map.FullExtent = full;
                map.CurrentExtent = current;
            }

            // The type param, set to 0 before the run, reads 2 once the three-point plane is
            // saved.
            Assert.Equal(2, StakeoutPlaneSettingsArgs.PlaneType.IntValue);
            Assert.Equal("PL2", StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);

            // The plane rises 1 m in 10 m east (0.1) and falls 4 m in 20 m north (-0.2): every corner of
            // the saved surface, 500 m each way from the centre 2000 E 1000 N, lies at 50 + 0.1 (E - 2000) - 0.2 (N - 1000).
            string[][] corners = File.ReadAllLines(Path.Combine(project, "Site1", "Designs", "Plane1", "Plane1.tgc"))
                .Where(l => l.StartsWith("v ")).Select(l => l.Split(' ')).ToArray();
            // Only lines starting with "v " are vertices, and exactly four are expected, one per
            // corner of the square surface.
            Assert.Equal(4, corners.Length);
            foreach (string[] v in corners)
            {
                // The invariant culture keeps parsing independent of the machine's culture; fields
                // 1 to 3 after the "v" tag are read as easting, northing and elevation.
                double e = double.Parse(v[1], CultureInfo.InvariantCulture);
                double n = double.Parse(v[2], CultureInfo.InvariantCulture);
                Assert.Equal(500.0, Math.Abs(e - 2000.0), 6);
                Assert.Equal(500.0, Math.Abs(n - 1000.0), 6);
                // For example, the corner at 2500 E 1500 N must lie at 50 + 0.1 × 500 − 0.2 × 500
                // = 50 + 50 − 100 = 0.
                Assert.Equal(50.0 + 0.1 * (e - 2000.0) - 0.2 * (n - 1000.0), double.Parse(v[3], CultureInfo.InvariantCulture), 6);
            }
        }

        /// <summary>
        /// The cases are a point used twice, a name missing from the job, and PR2D, which is
        /// created with no elevation.
        /// </summary>
        [Theory]
        [InlineData("PR1", "PR1", "PR3", "Err_CantUseSamePoint")]
        [InlineData("PR1", "PR2", "NOSUCH", "Msg_UnableFindPoint")]
        [InlineData("PR1", "PR2", "PR2D", "Err_InvalidPointType")]
        public void ThreePointPlaneRefusesPointsThatMakeNoPlane(string first, string second, string third, string message)
        {
            // PR1 to PR3 form a valid flat plane, so each case fails only on the names it keys in.
            PlanePointsAndParams.PutPoint("PR1", 0.0, 0.0, 10.0);
            PlanePointsAndParams.PutPoint("PR2", 10.0, 0.0, 10.0);
            PlanePointsAndParams.PutPoint("PR3", 0.0, 10.0, 10.0);
            // PR2D is recreated from a two-coordinate location each run, replacing any earlier
            // one.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("PR2D"));
            SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(5.0, 5.0), "PR2D");
            try
            {
                // Empty seeded names and a cancelled picking leave the three name fields on the
                // definition panel to be keyed in.
                IWorkflow workflow = ThreePointPlane(string.Empty, string.Empty, string.Empty, false);
                Site.Enter("Lbl_FirstPoint", first);
                Site.Enter("Lbl_SecondPoint", second);
                Site.Enter("Lbl_ThirdPoint", third);
                workflow.Accept();

                Assert.Contains(message, Gps.Panel());
                // A refused set of points leaves the definition open with the message on its
                // panel.
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Gps.CloseAll();
            }
        }

        [Fact]
        public void SavingTheSlopingPlaneNeedsADesignName()
        {
            // A three-point plane left without its points would open the point picking first.
            PlanePointsAndParams.Params.SetIntValue(StakeoutPlaneSettingsArgs.PlaneType, 0);
            // PO1 exists, so the missing design name is the only thing left to refuse.
            PlanePointsAndParams.PutPoint("PO1", 0.0, 0.0, 10.0);

            // Saving as a design is requested without a name; the run must report the empty value
            // and stay open.
            string output = HostRun.Run("DefinePlaneWorkflow", "Lbl_PlaneType=Txt_SlopingPlane", "Lbl_OriginPt=PO1",
                "Lbl_SavePlaneAsDesign=true");

            Assert.Contains("Err_ValueCannotBeEmpty", output);
            Assert.Contains("still open", output);
        }
    }

    public class EnterPlaneCenterPointTests
    {
        [Fact]
        public void EnteredCentreIsStored()
        {
            // The keyed northing 1000.5 and easting 2000 are checked to 9 decimals in the centre
            // location params after acceptance.
            string output = HostRun.Run("EnterPlaneCenterPointWorkflow", "Lbl_Northing=1000.5", "Lbl_Easting=2000");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(1000.5, StakeoutPlaneCenterLocationArgs.PtNorthing.DoubleValue, 9);
            Assert.Equal(2000.0, StakeoutPlaneCenterLocationArgs.PtEasting.DoubleValue, 9);
        }

        [Fact]
        public void BlankCoordinateIsRefused()
        {
            // A blank northing is refused and keeps the workflow open.
            string output = HostRun.Run("EnterPlaneCenterPointWorkflow", "Lbl_Northing=");

            Assert.Contains("Err_NotAValidValue", output);
            Assert.Contains("still open", output);
        }
    }

    public class Show3DViewTests
    {
        [Fact]
        public void ThreeDViewerOpensAndStaysUntilClosed()
        {
            // With no inputs, the viewer's panel label appears in the output and the workflow does
            // not finish.
            string output = HostRun.Run("Show3DViewWorkflow");

            Assert.Contains("[Lbl_3DSurfaceViewer]", output);
            Assert.Contains("still open", output);
        }
    }
}
