namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The WORKFLOW_TYPE members joined to the project's workflows, each opened the way its caller
    /// opens it: the project's workflow shows its panel where the stand-in ended at once.
    /// </summary>
    public class JoinedWorkflowTests
    {
        private static void Shows(string workflow, string task)
        {
            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            Assert.Equal(workflow, active.GetType().Name);
            Assert.Equal(task, active.CurrentTask.TaskName.ToString());
            Assert.NotNull(active.CurrentPanel);
        }

        /// <summary>The user presses the button (or clickable control) with this text on the active panel.</summary>
        private static void Press(string button)
        {
            var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
            IHeadlessControl control = panel.AllControls().OfType<IHeadlessControl>()
                .First(c => c.Label == button || (c is GCButtonGroupControl && c.Display.Contains("[" + button + "]")));
            WorkflowManager.Instance.Invoke(() => control.UserEnter(button));
        }

        [Theory]
        [InlineData("TakePhotoUsingCameraWorkflow", "Settings", "CameraSettingsWorkflow", "Task_CameraSettings")]
        [InlineData("EnterTargetHeightWorkflow", "Lbl_TargetType", "ChangeTargetWorkflow", "Task_SelectInstrumentTarget")]
        [InlineData("KeyInRoadWorkflow", "IconKeyInRoadSettings", "KeyInRoadSettingsWorkflow", "Task_KeyInRoadSettings")]
        [InlineData("TSStatusWorkflow", "TurnToControlPanelButton", "TurnToTargetWorkflow", "Task_TurnInstrumentTo")]
        public void AButtonOfAWorkflowOpensIt(string caller, string button, string workflow, string task)
        {
            // The turn-to button is enabled for an instrument with a servo, as a measure feature sets it.
            Instrument.ConnectServo();
            TSStatusArgs.EnableTurnToButton = true;
            try
            {
                Gps.Start(caller);
                Press(button);

                Shows(workflow, task);
            }
            finally
            {
                Gps.CloseAll();
                TSStatusArgs.EnableTurnToButton = false;
                Instrument.Reset();
            }
        }

        [Theory]
        [InlineData("Btn_Report", "CalibrationReportWorkflow", "Workflow_CalibrationReport")]
        [InlineData("Btn_MoveGpsBase", "MoveBaseWorkflow", "Task_MoveGpsBase")]
        public void ASiteCalibrationButtonOpensIt(string button, string workflow, string task)
        {
            try
            {
                // The calibration resumed on three points within tolerance.
                SiteCalibrationTests.Resume(0.05);
                Site.Press(button);

                Shows(workflow, task);
            }
            finally
            {
                Gps.CloseAll();
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            }
        }

        [Theory]
        [InlineData("FEATURE_STAKE_OUT_PLANE", "Menu_DefinePlane", "DefinePlaneWorkflow", "Menu_DefinePlane")]
        [InlineData("FEATURE_STAKE_OUT_ROAD_CATCH_POINT", "Btn_Settings,Workflow_StakeoutRoadSetting", "StakeoutRoadSettingWorkflow", "Lbl_StationInterval")]
        [InlineData("FEATURE_STAKE_OUT_ROAD_XSECTION", "Btn_Settings,Workflow_StakeoutRoadSetting", "StakeoutRoadFeatureSettingWorkflow", "Lbl_StationInterval")]
        public void AFeatureMenuEntryOpensIt(string feature, string entries, string workflow, string task)
        {
            HostRun.FreshDevicesAndJob();
            var host = new HostController();
            try
            {
                host.Change("ChangeFeature", feature);

                // The feature key shows the feature's menu; the user chooses the entries one after another.
                var featureKey = (GCBitmapButtonControl)host.MainForm.MenuButtons[1];
                WorkflowManager.Instance.Invoke(featureKey.PerformButtonClick);
                foreach (string entry in entries.Split(','))
                {
                    GCMenuItem item = host.MainForm.MenuItems.OfType<GCMenuItem>().Single(m => m.Text.ToString() == entry);
                    WorkflowManager.Instance.Invoke(item.UserChoose);
                }

                Shows(workflow, task);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void TappingTheTargetLostMessageOfAMeasuringMapTaskSearchesForTheTarget()
        {
            // A servo instrument set up on a station; the three-point plane's map task measures with it.
            Instrument.ConnectServo();
            Instrument.TS.SetStation(new NLLocation(0, 0, 0));
            try
            {
                Gps.Start("ThreePointPlaneWorkflow");
                Instrument.TS.SetAutolock(true);

                // Autolock on and no target locked: the task shows that the target is lost.
                ShownMessage lost = GCUIFactory.Messages.Last(m => m.Floating != null);
                Assert.Equal("Err_TargetLockLost", lost.Text.ToString());
                WorkflowManager.Instance.Invoke(lost.Floating.UserClick);

                Shows("SearchTargetWorkflow", "Task_SearchForTsTarget");
            }
            finally
            {
                Gps.CloseAll();
                Instrument.Reset();
            }
        }

        [Fact]
        public void TheThreeDSurfaceViewerButtonShowsTheLoadedDesignInThreeD()
        {
            try
            {
                // A design surface (a plane) is loaded; the review data's 3D viewer button shows it.
                string output = HostRun.Run("ReviewEditDataWorkflow", "Design=2000,1000,100", "Button=Show3DSurfaceViewer");

                Assert.Contains("[Lbl_3DSurfaceViewer]", output);
            }
            finally
            {
                Gps.CloseAll();
                SCS900ShapeObjectDB.Instance.DesignSurface = new DesignSurface();
            }
        }
    }

    /// <summary>
    /// The stake features' chains, driven as the host drives them: the features switch or stack to the
    /// FEATURE_TYPE names joined to the stake features. The instrument is StakeStandIn's (a shot at
    /// 997 E 2000 N 100 Z); the job holds the point P7 (1000 E 2000 N 100 Z) and the line L7 due north from it.
    /// </summary>
    public class StakeChainTests : IDisposable
    {
        private readonly SelectionFeatureRun run;

        public StakeChainTests()
        {
            run = new SelectionFeatureRun("FEATURE_COGO_STAKE_SLOPE_STAKE");
            StakeStandIn.Instrument();
        }

        public void Dispose()
        {
            GlobalData.NewStakeObject = null;
            run.Dispose();
        }

        [Theory]
        [InlineData("P7", "StakeoutPointFeature", "90.0000° 3.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000)")]
        [InlineData("L7", "AlignmentStakeoutFeature", "ValueLabelWithValueFormat(Lbl_Offset_Abbr, -3.000 m)")]
        public void StakeSelectionStacksTheStakeFeature(string name, string shown, string way)
        {
            run.Enter("Lbl_MapObject", name);
            run.PressEnter();

            Assert.Equal(shown, run.Top);
            Assert.Contains(way, run.Topbar);
        }

        [Theory]
        [InlineData("P7", "SideSlopeWorkflow", "StakeoutPointFeature", "90.0000° 3.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000)")]
        [InlineData("L7", null, "AlignmentStakeoutFeature", "ValueLabelWithValueFormat(Lbl_Offset_Abbr, -3.000 m)")]
        public void StakeStartSwitchesToTheStakeFeature(string name, string step, string shown, string way)
        {
            GlobalData.NewStakeObject = name == "P7" ? (IGCShapeObject)run.Point : run.Line;
            run.Change("FEATURE_STAKE_OUT_START");

            // A point is staked with its side slope (_SideSlopeWorkflow), which the user accepts.
            IWorkflow open = WorkflowManager.Instance.ActiveWorkflow;
            Assert.Equal(step, open?.GetType().Name);
            open?.Accept();

            Assert.Equal(shown, run.Top);
            Assert.Contains(way, run.Topbar);
        }
    }
}
