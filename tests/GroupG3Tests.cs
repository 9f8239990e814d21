namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;

    using Xunit;

    /// <summary>
    /// The multi stake catch point features (dual stake, batter rail) stack on top of the catch point
    /// stake out feature, as the host stacks them, and take on its catch point model.
    /// </summary>
    public class MultiStakeCatchPointTests
    {
        [Theory]
        [InlineData("FEATURE_STAKE_OUT_DUAL_CATCH_POINT", "DualStakeCatchPointFeature")]
        [InlineData("FEATURE_STAKE_OUT_BATTER_RAIL", "BatterRailStakeoutFeature")]
        public void StackedOnTheCatchPointFeatureItActivates(string feature, string shown)
        {
            HostRun.FreshDevicesAndJob();
            GlobalData.NewStakeObject = StakeStandIn.Line();
            var host = new HostController();
            try
            {
                Assert.Equal("StakeoutCatchPointFeature", host.Change("ChangeFeature", "FEATURE_STAKE_OUT_CATCH_POINT").GetType().Name);
                host.Change("StackFeature", feature);

                Assert.Equal(shown, host.Top);
            }
            finally
            {
                host.Close();
                GlobalData.NewStakeObject = null;
            }
        }
    }

    /// <summary>Side slope and catch point stake out: the slope runs from its hinge (on the line, or the point) at the set grade.</summary>
    public class SideSlopeStakeTests
    {
        /// <summary>As StakeStandIn.Run, with the instrument set up at <paramref name="easting"/> E 2000 N 100 Z (the shot lands 7 m east).</summary>
        private static string RunFrom(double easting, IGCShapeObject stakeObject, params string[] args)
        {
            GlobalData.NewStakeObject = stakeObject;
            GlobalData.NewCheckObject = null;
            InstrumentsInterface instrument = InstrumentsInterface.TheInstruments;
            instrument.Connect();
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                instrument.SetCapability(capability, false);
            }

            instrument.SetStation(new NLLocation(easting, 2000, 100));
            instrument.HI = 0.0;
            instrument.HR = 0.0;
            instrument.HandShot(new TSShotData { m_dAngleRight = Math.PI / 2, m_dZenithAngle = Math.PI / 2, m_dSlopeDistance = 7.0 });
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

        [Theory]
        [InlineData("FEATURE_STAKE_OUT_LINE_SIDE_SLOPE", "SideSlopeStakeoutFeature")]
        [InlineData("FEATURE_STAKE_OUT_CATCH_POINT", "StakeoutCatchPointFeature")]
        public void OffTheSlopeLineShowsTheWayBackToTheHinge(string feature, string shown)
        {
            HostRun.FreshDevicesAndJob();

            string output = RunFrom(980, StakeStandIn.Line(), feature);

            // The shot 987 E 2000 N is 13 m left of the line's start, the hinge, which lies 13 m due east.
            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: 90.0000° 13.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 13.000)", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Offset_Abbr, -13.000 m)", output);
        }

        [Fact]
        public void PointSideSlopeStakesOnTheSlopeBelowTheShot()
        {
            HostRun.FreshDevicesAndJob();

            string output = RunFrom(980, new LocationPoint(new NLLocation(987, 1990, 100), "P1"), "FEATURE_STAKE_OUT_SIDE_SLOPE_STAKE");

            // The slope runs north from the point 987 E 1990 N (azimuth 0): the shot 987 E 2000 N is
            // 10 m along it, so the stake position on the fill slope (1:1 down) lies right below the shot.
            Assert.Contains("feature: StakeoutPointSideSlopeFeature", output);
            Assert.Contains("topbar: 0.0000° 0.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 0.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 0.000)", output);
        }
    }
}
