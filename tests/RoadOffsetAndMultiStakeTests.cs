namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The road feature offset by the adjacent segment, the multi-stake record's hinge and top of stake.</summary>
    public class RoadOffsetAndMultiStakeTests
    {
        /// <summary>
        /// Road R34 runs north from 2000 E 1000 N 100 Z (level); at station 50 its feature is the left edge, 4 m left 0.08 lower
        /// (1996 E 1050 N 99.92 Z), and the next segment rises at 2 % to the centre. In the road feature stake out, the menu's
        /// feature offset by the adjacent segment (the next one, inward on the left) with a fixed offset of 2 m puts the target
        /// 2 m along that segment: 1998 E 99.96 Z. From the instrument's shot at the feature point the feature shows the target 2 m
        /// east (inward).
        /// </summary>
        [Fact]
        public void TheFeatureOffsetByTheNextSegmentPutsTheTargetAlongIt()
        {
            HostRun.FreshDevicesAndJob();
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 0); // best match (road features change it)
            StakeoutRoadSelectionWorkflow.LeaveRoad("R34", new NLLocation(2000, 1000, 100), new NLLocation(2000, 1100, 100), 50, new[] { -4, -0.08, 0, 0 });
            InstrumentsInterface instrument = StakeStandIn.Instrument(new NLLocation(1989, 1050, 99.92));
            var host = new HostController();
            try
            {
                host.Change("ChangeFeature", "FEATURE_STAKE_OUT_ROAD_XSECTION");
                WorkflowManager.Instance.Invoke(host.MainForm.MenuButtons.OfType<GCBitmapButtonControl>().First(b => b.Text.ToString() == "FeatureButton").PerformButtonClick);
                WorkflowManager.Instance.Invoke(host.MainForm.MenuItems.OfType<GCMenuItem>().Single(m => m.Text.ToString() == "Menu_Road_Feature_Offset").UserChoose);
                Drive.Enter(Drive.Controls().OfType<GCDropDownMenuControl>().Last(), "Lbl_SelectAdjacentSegment");
                Drive.Enter(Drive.Controls().OfType<GCEditableTextControl>().First(), "2");
                Drive.Accept();
                WorkflowManager.Instance.Invoke(() => instrument.HandShot(new TSShotData { m_dAngleRight = Math.PI / 2, m_dZenithAngle = Math.PI / 2, m_dSlopeDistance = 7.0 }));

                string topbars = string.Join("\n", host.MainForm.Topbars.OfType<GCScrollingTopbarControl>().Select(t => string.Join(" | ", t.Items.Select(i => i.Text))));
                Assert.Contains("90.0000° 2.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Inward_Abrv, 2.000)", topbars); // was: 0.0000° 0.000
                var feature = (IStakeoutModel)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow").GetData(Property.ArgsData.RoadAlignment);
                Assert.True(new NLLocation(1998, 1050, 99.96).IsEqual(feature.GetStakeoutLoc(null)));
            }
            finally
            {
                host.Close();
                Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing);
                Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).ResetParamValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption);
                var selection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
                foreach (string key in new[] { Property.ArgsData.RoadSelectedAlignment, Property.ArgsData.RoadAlignment, Property.ArgsData.RoadSurface, Property.ArgsData.RoadCatchPointStakeoutOption })
                {
                    selection.SetData(key, null);
                }

                selection.SetCurrentXSection(null);
                WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow").SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, null);
                Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetValue(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName, NLSmartString.Empty);
                SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().ForEach(SCS900ShapeObjectDB.Instance.DeleteJobPolyline);
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// The dual stake from the point catch point of H34 (987 E 1990 N 100 Z), as the start runs it: the catch point mark (997 E
        /// 1990 N 95 Z) staked with the top of stake at 96.2, the second mark with 96.4. The stored catch point record carries the
        /// hinge (H34, azimuth 90 degrees, the slope running right) and the catch point's top of stake, 96.2.
        /// </summary>
        [Fact]
        public void TheDualStakesRecordCarriesTheHingeAndTheTopOfStake()
        {
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            try
            {
                HostRun.Run("FEATURE_STAKE_OUT_LINE_CATCH_POINT", "Point=H34,1990,987,100", "Stake=H34", "Station=1990,990,95,0", "Shot=90,90,7", "Menu=Btn_Settings",
                    "Menu=Menu_CatchPointMarking", "Lbl_SelectCatchpointMethodPrompt=Item_DualStake", "Lbl_InnerOuterLateralOffset=2", "Accept", "Key=Enter",
                    "Item_StakePlacement_TopOfStake=96.2", "Accept", "Shot=90,90,9", "Key=Enter", "Item_StakePlacement_TopOfStake=96.4", "Accept");

                IGCPoint staked = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).Single(p => p.Location.IsEqual(new NLLocation(997, 1990, 95)));
                var hinge = (JOB_STAKEOUT_HINGEPT)staked[PointAttributes.HingePoint]; // was: no hinge record
                Assert.True(new NLLocation(987, 1990, 100).IsEqual(new NLLocation(hinge.dHingePtE, hinge.dHingePtN, hinge.dHingePtElv)));
                Assert.Equal(Math.PI / 2, hinge.dAzimuth, 6);
                Assert.False(hinge.bLeft);
                Assert.Equal(96.2, ((JOB_TOPOFSTAKE_ELV)staked[PointAttributes.TopOfStakeElv]).dTopOfStkElv, 6); // was: no top of stake
            }
            finally
            {
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)).ResetParamValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset);
                StakeStandIn.NewJobSettings();
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
