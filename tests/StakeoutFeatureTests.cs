namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>
    /// The stand-in job and instrument of the stake out features: what to stake is picked
    /// (GlobalData.NewStakeObject, as a tap and hold on the map does) and a connected instrument
    /// without servo (no capability), set up at 990 E 2000 N 100 Z with no instrument or target height, holds a shot 7 m due east: the feature
    /// replays that shot when it activates, so it works on the position 997 E 2000 N 100 Z.
    /// </summary>
    internal static class StakeStandIn
    {
        public static string Run(IGCShapeObject stakeObject, params string[] args)
        {
            return Run(new NLLocation(990, 2000, 100), stakeObject, args);
        }

        /// <summary>
        /// As <see cref="Run(IGCShapeObject, string[])"/>, with the instrument set up at <paramref name="station"/> (the shot
        /// lands 7 m east of it), no receiver connected, and the side slope and catch point settings as a new job has them (other jobs change them).
        /// </summary>
        public static string Run(NLLocation station, IGCShapeObject stakeObject, params string[] args)
        {
            NewJobSettings();
            GPSInterface.TheReceivers.DisconnectGps();
            GlobalData.NewStakeObject = stakeObject;
            GlobalData.NewCheckObject = null;
            InstrumentsInterface instrument = Instrument(station);
            try
            {
                return HostRun.Run(args);
            }
            finally
            {
                instrument.Disconnect();
                GlobalData.NewStakeObject = null;
            }
        }

        /// <summary>The side slope and catch point settings as a new job has them (other jobs, in any order, change them).</summary>
        public static void NewJobSettings()
        {
            foreach (Param setting in new Param[] { LineSideSlopeArgs.IsLeft, LineSideSlopeArgs.UseCutSlope, LineSideSlopeArgs.CutSlope, LineSideSlopeArgs.UseFillSlope, LineSideSlopeArgs.FillSlope,
                PointSideSlopeArgs.Azimuth, PointSideSlopeArgs.UseCutSlope, PointSideSlopeArgs.CutSlope, PointSideSlopeArgs.UseFillSlope, PointSideSlopeArgs.FillSlope,
                StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod, StakeoutCatchPointSettingWorkflowArgs.SelectedCPMethod,
                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail, StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail })
            {
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)).ResetParamValue(setting);
            }
        }

        /// <summary>The instrument connected and set up as described above (at 990 E 2000 N 100 Z unless given), holding its shot.</summary>
        public static InstrumentsInterface Instrument(NLLocation station = null)
        {
            InstrumentsInterface instrument = InstrumentsInterface.TheInstruments;
            instrument.Connect();
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                instrument.SetCapability(capability, false);
            }

            instrument.SetStation(station ?? new NLLocation(990, 2000, 100));
            instrument.HI = 0.0;
            instrument.HR = 0.0;
            instrument.HandShot(new TSShotData { m_dAngleRight = Math.PI / 2, m_dZenithAngle = Math.PI / 2, m_dSlopeDistance = 7.0 });
            return instrument;
        }

        /// <summary>The design point 1000 E 2000 N 100 Z.</summary>
        public static IGCPoint Point()
        {
            return new LocationPoint(new NLLocation(1000, 2000, 100), "P1");
        }

        /// <summary>The design line from 1000 E 2000 N 100 Z due north to 1000 E 2100 N 110 Z.</summary>
        public static IGCPolyline Line()
        {
            var line = new JobPolyline { Name = "L1" };
            line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(1000, 2000, 100), "A"), new LocationPoint(new NLLocation(1000, 2100, 110), "B")));
            return line;
        }
    }

    /// <summary>Stake out of a point: the go direction and distance and the deltas to the design point.</summary>
    public class StakePointTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_POINT", "StakeoutPointFeature")]
        [InlineData("FEATURE_STAKE_OUT_POINT_MENU", "StakeoutPointMenuFeature")]
        [InlineData("FEATURE_STAKE_OUT_LINE_CATCH_POINT", "CatchPointStakeoutFeature")]
        public void ShowsTheWayToThePointFromTheInstrumentPosition(string feature, string shown)
        {
            string output = StakeStandIn.Run(StakeStandIn.Point(), feature);

            // From 997 E 2000 N the point 1000 E 2000 N lies 3 m due east.
            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: 90.0000° 3.000", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000)", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 3.000)", output);
            Assert.Contains("status: TS", output);
        }
    }

    /// <summary>Stake out along a line: the go direction and distance, station and offset to the line.</summary>
    public class StakeLineTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_LINE", "AlignmentStakeoutFeature")]
        [InlineData("FEATURE_STAKE_OUT_POINT_ON_LINE", "StakeoutPointOnLineFeature")]
        public void ShowsStationOffsetAndTheWayToTheLine(string feature, string shown)
        {
            string output = StakeStandIn.Run(StakeStandIn.Line(), feature);

            // 997 E 2000 N is 3 m left of the line's start (station 0), which lies 3 m due east.
            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: 90.0000° 3.000", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Station_Abbr, 0.000 m)", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Offset_Abbr, -3.000 m)", output);
        }
    }

    /// <summary>Stake out of a surface or a plane: the instrument's position is shown.</summary>
    public class StakeSurfaceTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_SURFACE", "StakeoutSurfaceFeature")]
        [InlineData("FEATURE_STAKE_OUT_PLANE", "StakeoutPlaneFeature")]
        public void ShowsTheInstrumentPosition(string feature, string shown)
        {
            string output = StakeStandIn.Run(null, feature);

            Assert.Contains("feature: " + shown, output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_X, 997.000) | ValueLabelWithValueFormat(Lbl_Y, 2000.000) | ValueLabelWithValueFormat(Lbl_Elevation_Abbr, 100.000)", output);
        }
    }

    /// <summary>Road stake out without a road in the job: the screen shows no target.</summary>
    public class StakeRoadTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_ROAD_XSECTION", "StakeoutRoadXSectionFeature", "StakeoutRoadFeature")]
        [InlineData("FEATURE_STAKE_OUT_ROAD", "StakeoutRoadFeature2", "StakeoutRoadLocation")]
        [InlineData("FEATURE_STAKE_OUT_ROAD_CATCH_POINT", "StakeoutRoadCatchPointFeature", "StakeoutRoadCatchPoint")]
        public void ActivatesWithNoTarget(string feature, string shown, string status)
        {
            HostRun.FreshDevicesAndJob();
            string output = HostRun.Run(feature);

            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: Lbl_Go_NoTarget", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Station_Abbr, ?)", output);
            Assert.Contains("status: " + status, output);
        }
    }

    /// <summary>The features that pick what to stake or check, and those that start only from another feature.</summary>
    public class StakeSelectionTests
    {
        [Fact]
        public void SlopeStakeSelectionOffersToPickTheObject()
        {
            string output = HostRun.Run("FEATURE_COGO_STAKE_SLOPE_STAKE");

            Assert.Contains("feature: StakeoutSelectionTask", output);
            Assert.Contains("topbar: Lbl_MapObject: Value_Pick | List_List: [button] | SelectLine: [button]", output);
        }

        [Theory]
        [InlineData("FEATURE_STAKE_SELECT_DESIGN_ELEMENT", "FeatureVariantFortyThree")]
        [InlineData("FEATURE_COGO_STAKE_REFERENCE_STRING", "StakeoutRoadFeature")]
        [InlineData("FEATURE_CHECK_LINE", "CheckLineFeature")]
        [InlineData("FEATURE_OPEN_WORK_ORDER", "OpenWorkOrderFeature")]
        public void Activates(string feature, string shown)
        {
            string output = StakeStandIn.Run(StakeStandIn.Point(), feature);

            Assert.Contains("feature: " + shown, output);
        }

        [Theory]
        [InlineData("FEATURE_CHECK_POINT")]
        [InlineData("FEATURE_STAKE_OUT_SIDE_SLOPE_STAKE")]
        public void WithoutTheFeatureItStartsFromTheWorkOrderComesBack(string feature)
        {
            // The check point needs a check start feature before it, the side slope stake a
            // point to stake: from the start they refuse and the work order feature comes back.
            string output = StakeStandIn.Run(StakeStandIn.Line(), feature);

            Assert.Contains("feature: OpenWorkOrderFeature", output);
        }
    }
}
