namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The check of a design point (a utility valve of the job), run as the host changes features: the
    /// check start feature, which switches to the check point feature. From the start alone the check
    /// point feature has no check start feature before it and refuses (StakeSelectionTests).
    /// </summary>
    public class CheckPointFeatureTests : IDisposable
    {
        private readonly HostController host;
        private readonly System.Collections.Generic.List<IGCPoint> pointsBefore = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());

        public CheckPointFeatureTests()
        {
            HostRun.FreshDevicesAndJob();
            GCUIFactory.Messages.Clear();
            var valve = new UtilityNodePoint("V1", new NLLocation(1000, 2000, 100), SupportedUtilityNodeType.Valve) { XYTolerance = 0.05 };
            SCS900ShapeObjectDB.Instance.SavePoint(valve);
            var run = new UtilityLinePolyline { Name = "W1", UnitLength = 10.0 };
            run.AddSegment(new JobSegment(new LocationPoint(new NLLocation(1000, 1990, 100), "A"), new LocationPoint(new NLLocation(1000, 2010, 100), "B")));
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = valve;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline = run;
            GlobalData.NewCheckObject = valve;

            // On a calibrated site the receiver is 3 cm east of the valve and 0.2 m lower: 1000.03 E 2000 N 99.8 Z.
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            engine.LocalizationInitialization(NLMath.DEG2RAD(45.0), NLMath.DEG2RAD(-93.0), 250.0, 2000.0, 1000.0, true, false, false, "SITE", 0, string.Empty, string.Empty);
            engine.LocalizationApplyAdjustmentToCoordinateSystem("SITE", string.Empty, 0);
            GPSInterface.TheReceivers.Connect();
            GPSInterface.TheReceivers.HandPosition(new gpsRawData { m_bValidData = true, m_dHt = 99.8, m_iNumSatsUsedInPos = 8 }, new NLLocation(1000.03, 2000, 99.8));

            // The check start feature, on a point checked by the check point method, switches to
            // STAKEOUT_CHECK_POINT: the check point feature, which takes the point from it.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs)).SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)HostController.Feature("STAKEOUT_CHECK_POINT"));
            host = new HostController();
            host.Change("ChangeFeature", "FEATURE_CHECK_LINE");
            Assert.Equal("CheckPointFeature", host.Top);
        }

        [Fact]
        public void ReportsTheDeltasToTheDesignPointAndStoresTheCheck()
        {
            IWorkflow confirm = PressEnter();
            string report = Shown(confirm);

            // Measured minus design: 3 cm east, 0.2 m down; 3 cm off, within the valve's 5 cm.
            Assert.Contains("Lbl_DesignPoint | Lbl_PointName: V1 | Lbl_Northing: 2000.000 m | Lbl_Easting: 1000.000 m | Lbl_Elevation: 100.000 m", report);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: 0.030 m | Lbl_DeltaElev: -0.200 m | Lbl_DeltaHDist: 0.030 m | Lbl_HorizontalTolerance: 0.050 m", report);
            string name = PointName(confirm);

            confirm.Accept();

            Assert.Equal(WorkflowResult.Accepted, confirm.Result);
            // Stored after the design point, which takes the job's next free number as its name too.
            IGCPoint stored = SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint();
            Assert.Equal(name, stored.Name);
            Assert.Equal(1000.03, stored.Location.x, 6);
            Assert.Equal(99.8, stored.Location.z, 6);
        }

        [Fact]
        public void ACheckTiedToTheLastOneIsRefusedForAnotherOperator()
        {
            SetOperator("ANN");
            IWorkflow first = PressEnter();
            first.Accept();
            Assert.Equal(WorkflowResult.Accepted, first.Result);

            // After a node is checked the user picks the next run and object (CREATE_ROAD_INSPECTION): the valve again.
            IWorkflow pick = WorkflowManager.Instance.ActiveWorkflow;
            Assert.Equal("SelectCheckObjFromMapWorkflow", pick.GetType().Name);
            StepByStepRun.Enter(StepByStepRun.Panel().AllControls().OfType<GCEditableTextControl>().Single(c => c.Display == "Value_Pick"), "V1");
            pick.Accept();

            // The next check is tied to the last report, which another operator made.
            SetOperator("BOB");
            IWorkflow second = PressEnter();
            string name = PointName(second);
            second.Accept();

            Assert.Contains(GCUIFactory.Messages, m => m.ToString().Contains("Err_DifferentOperatorDetectedFormat(ANN, BOB)"));
            Assert.Equal(WorkflowResult.Cancelled, second.Result);
            Assert.Null(SCS900ShapeObjectDB.Instance.GetPointByName(name));
        }

        public void Dispose()
        {
            WorkflowManager.Instance.CloseAll();
            host.Close();
            SetOperator(string.Empty);
            GlobalData.NewCheckObject = null;
            GlobalData.LastCheckObject = null;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = null;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline = null;
            foreach (IGCPoint point in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(pointsBefore).ToList())
            {
                SCS900ShapeObjectDB.Instance.DeletePoint(point);
            }

            HostRun.FreshDevicesAndJob();
        }

        /// <summary>The user presses Enter on the main window; the check confirm workflow shows.</summary>
        private IWorkflow PressEnter()
        {
            WorkflowManager.Instance.Invoke(() => host.MainForm.UserKeyDown(Keys.Enter));
            IWorkflow confirm = WorkflowManager.Instance.ActiveWorkflow;
            Assert.Equal("CheckConfirmWorkflow", confirm.GetType().Name);
            return confirm;
        }

        private static string Shown(IWorkflow workflow)
        {
            return string.Join("\n", ((GCExpandablePanel)workflow.CurrentPanel).Controls.OfType<IHeadlessControl>().Select(c => c.ToString()));
        }

        /// <summary>The name the checked point gets (the confirm panel's point name).</summary>
        private static string PointName(IWorkflow confirm)
        {
            return ((GCExpandablePanel)confirm.CurrentPanel).Controls.OfType<IHeadlessControl>().Single(c => c.Label == "Lbl_PointName").Display;
        }

        private static void SetOperator(string name)
        {
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OpenWOWorkflowArgs)).SetValue(OpenWOWorkflowArgs.CurrentOperatorName, NLSmartString.FromFixedText(name));
        }
    }
}
