namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Data.JobData;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>The four road features stake a road the host's road selection left (Road=), from the start.</summary>
    public class RoadStakeTests
    {
        /// <summary>
        /// Road R1 runs north from (1000, 2000, 10) to (1100, 2000, 11), selected at station 40 (centre 10.4): its template's first
        /// point (the road feature) is 4 m right 0.08 lower, its outer left segment rises 1 over 2 from 6 m left (10.28) to 8 m left.
        /// </summary>
        private const string Road = "Road=R1,1000,2000,10,1100,2000,11,40,4,-0.08,-8,0.88,-6,-0.12,0,0";

        /// <summary>Runs the job on road R1 and checks the points it stored; then puts the job and the road selection back.</summary>
        private static void OnRoadR1(System.Action<List<IGCPoint>> check, params string[] job)
        {
            OnRoadR1(null, check, job.Concat(new[] { Road }).ToArray());
        }

        /// <summary>The same, on road R1 left by the selection before the job runs, with the catch point model the selection holds then.</summary>
        private static void OnRoadR1(IStakeoutRoadCatchPointModel catchPoint, System.Action<List<IGCPoint>> check, params string[] job)
        {
            HostRun.FreshDevicesAndJob();
            StakeStandIn.NewJobSettings(); // the catch point method: staked at any station
            InstrumentsInterface.TheInstruments.HR = 0.0;
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(TsSetupArgs)).SetDoubleValue(TsSetupArgs.LastHR, 0.0);
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            var selection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
            try
            {
                if (catchPoint != null)
                {
                    System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet"); // the road settings workflow is the plug-in's, as the start loads it
                    StakeoutRoadSelectionWorkflow.LeaveRoad("R1", new NLLocation(2000, 1000, 10), new NLLocation(2000, 1100, 11), 40, new[] { 4, -0.08, -8, 0.88, -6, -0.12, 0, 0 });
                    selection.SetData(StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL, catchPoint);
                }

                HostRun.Run(job);
                check(SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList());
            }
            finally
            {
                foreach (IGCPoint point in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before))
                {
                    SCS900ShapeObjectDB.Instance.DeletePoint(point);
                }

                foreach (string key in new[] { Property.ArgsData.RoadSelectedAlignment, Property.ArgsData.RoadAlignment, Property.ArgsData.RoadSurface, Property.ArgsData.RoadCatchPointStakeoutOption })
                {
                    selection.SetData(key, null);
                }

                selection.SetCurrentXSection(null);
                WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow").SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, null);
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs)).SetValue(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName, NLSmartString.Empty);
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>
        /// The road feature (4 m right, 10.32) staked from 3 m right at 10.5: cut 0.18. The surface at 3 m right: 10.4 - 0.02 * 3 = 10.34,
        /// cut 0.16. The catch point from 9.5 m left at 11.78: the tie from 10.28 rising 0.5 a metre meets 11.78 3 m out, 9 m left, cut 0.
        /// The road feature of the home screen (FEATURE_COGO_STAKE_REFERENCE_STRING) stakes catch points by default.
        /// </summary>
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_ROAD_XSECTION", "10.5", "13", 2003, 2004, 10.32, 4, 3)]
        [InlineData("FEATURE_STAKE_OUT_ROAD", "10.5", "13", 2003, 2003, 10.34, 3, 3)]
        [InlineData("FEATURE_STAKE_OUT_ROAD_CATCH_POINT", "11.78", "0.5", 1990.5, 1991, 11.78, -9, -9.5)]
        [InlineData("FEATURE_COGO_STAKE_REFERENCE_STRING", "11.78", "0.5", 1990.5, 1991, 11.78, -9, -9.5)]
        public void EnterStoresTheShotWithItsDesignPointStationOffsetAndCutFill(string feature, string height, string distance,
            double easting, double designEasting, double designElevation, double designOffset, double offset)
        {
            OnRoadR1(stored =>
            {
                IGCPoint staked = stored.Single(p => p.Location.IsEqual(new NLLocation(easting, 1040, double.Parse(height))));
                var design = (JOB_DESIGN_POINT)staked[PointAttributes.DesignPoint];
                Assert.True(new NLLocation(design.dDesignE, design.dDesignN, design.dDesignElv).IsEqual(new NLLocation(designEasting, 1040, designElevation)));
                Assert.Equal(double.Parse(height) - designElevation, ((JOB_CUTFILL)staked[PointAttributes.CutFill]).dCutFill, 6);
                Assert.Equal(40.0, ((JOB_STATIONOFFSET)staked[PointAttributes.DesignStationOffset]).dStation, 6);
                Assert.Equal(designOffset, ((JOB_STATIONOFFSET)staked[PointAttributes.DesignStationOffset]).dOffset, 6);
                Assert.Equal(offset, ((JOB_STATIONOFFSET)staked[PointAttributes.MeasuredStationOffset]).dOffset, 6);
            }, feature, "Station=1040,1990," + height + ",0", "Shot=90,90," + distance, "Key=Enter");
        }

        /// <summary>
        /// A cut tie made before its cross-section was handed (rising 0.5 a metre from 5 m left at 9.9) is made on the cross-section the
        /// selection works on when the feature creates it: from 9 m left at 11.4 the tie meets 11.4 3 m out, 8 m left.
        /// </summary>
        [Fact]
        public void ATieMadeOnNoCrossSectionIsStakedOnTheSelectedOne()
        {
            var tie = new SingleNodeXSectionSlope(NLSmartString.Empty, new HingePoint(new NLLocation(-5, 9.9)), 0.5, SlopeType.Cut, SlopeDirectionType.SlopeDirectionLeft);
            OnRoadR1(new RoadStakeCatchPointCustomTieObjModel(tie, null), stored =>
            {
                IGCPoint staked = stored.Single(p => p.Location.IsEqual(new NLLocation(1991, 1040, 11.4)));
                var design = (JOB_DESIGN_POINT)staked[PointAttributes.DesignPoint];
                Assert.True(new NLLocation(design.dDesignE, design.dDesignN, design.dDesignElv).IsEqual(new NLLocation(1992, 1040, 11.4)));
            }, "FEATURE_STAKE_OUT_ROAD_CATCH_POINT", "Station=1040,1990,11.4,0", "Shot=90,90,1", "Key=Enter");
        }

        /// <summary>A shot 6 m right, beyond the template (4 m right), has no surface to stake: Enter stores nothing.</summary>
        [Fact]
        public void BeyondTheTemplateEnterStoresNothing()
        {
            OnRoadR1(Assert.Empty, "FEATURE_STAKE_OUT_ROAD", "Station=1040,1990,10.5,0", "Shot=90,90,16", "Key=Enter");
        }
    }
}
