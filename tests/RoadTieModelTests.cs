namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>Road catch point stake out on a custom tie the user defined.</summary>
    public class RoadTieModelTests
    {
        /// <summary>
        /// On the road of DefineCustomTieTests (in the job), the user defines a cut tie rising 0.5 a metre from the
        /// left edge (6 m left of station 40 at 9.7), and the road selection leaves the road, its cross-section at
        /// station 40 and the tie (under the name the tie slope selection hands it back by, SelectRoadTieSlopeTask.cs:456)
        /// in the road settings the feature reads. Then the job runs.
        /// </summary>
        private static void OnACustomTie(Action job)
        {
            HostRun.FreshDevicesAndJob();

            // No target height, on the instrument and in the job (other jobs set them), which the feature's setup check gives the instrument.
            InstrumentsInterface.TheInstruments.HR = 0.0;
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(TsSetupArgs)).SetDoubleValue(TsSetupArgs.LastHR, 0.0);
            JobPolyline road = DefineCustomTieTests.Road();
            SCS900ShapeObjectDB.Instance.AddJobPolyline(road);
            var alignment = new SCS900PolyAlignment(road);
            IGCPoint hinge = SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(994.0, 2040.0, 9.7), "TIEHINGE");
            IWorkflow defineTie = DefineCustomTieTests.OpenOnACrossSection(new RoadStakeCatchPointCustomTieObjModel((IGCXSection)null) { FeaturePoint = hinge }, alignment);
            IWorkflowArgs roadSettings = WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow");
            var roadSelection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
            try
            {
                DefineCustomTieTests.KeyInCutTie();
                Drive.Accept();
                roadSettings.SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, alignment);
                roadSelection.SetCurrentXSection(DefineCustomTieTests.CrossSection);
                roadSelection.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints, defineTie.Args.GetData(WFArgConstant.STAKEOUT_ROAD_OBJECT));
                job();
            }
            finally
            {
                Drive.CloseAll();
                roadSettings.SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, null);
                roadSelection.SetCurrentXSection(null);
                roadSelection.SetData(StakeoutRoadSettingWorkflowArgs.RoadStakeCatchPoints, null);
                SCS900ShapeObjectDB.Instance.DeletePoint(hinge);
                SCS900ShapeObjectDB.Instance.DeleteJobPolyline(road);
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void TheFeatureShowsTheWayToWhereTheTieMeetsTheShot()
        {
            OnACustomTie(() =>
            {
                // The shot lands 9 m left of station 40 at 11.7: the tie from 9.7 reaches 11.7 at 10 m left, 1 m further west.
                string output = HostRun.Run("FEATURE_STAKE_OUT_ROAD_CATCH_POINT", "Station=2030,991,11.7,0", "Shot=0,90,10");

                Assert.Contains("feature: StakeoutRoadCatchPointFeature", output);
                Assert.Contains("topbar: 270.0000° 1.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Outward_Abrv, 1.000)", output);
            });
        }

        [Fact]
        public void AfterTheTieSlopeSelectionOfItsMenuTheFeatureComesBackOnTheRoad()
        {
            OnACustomTie(() =>
            {
                var host = new HostController();
                try
                {
                    host.Change("ChangeFeature", "FEATURE_STAKE_OUT_ROAD_CATCH_POINT");
                    var featureKey = (GCBitmapButtonControl)host.MainForm.MenuButtons[1];
                    WorkflowManager.Instance.Invoke(featureKey.PerformButtonClick);
                    GCMenuItem tieSlopes = host.MainForm.MenuItems.OfType<GCMenuItem>().Single(m => m.Text.ToString() == "Menu_Road_TieSlope_Selection");
                    WorkflowManager.Instance.Invoke(tieSlopes.UserChoose);

                    Assert.Equal("StakeoutRoadCatchPointFeature", host.Top);
                }
                finally
                {
                    host.Close();
                }
            });
        }
    }
}
