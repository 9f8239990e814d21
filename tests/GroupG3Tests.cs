namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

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
            return StakeStandIn.Run(new NLLocation(easting, 2000, 100), stakeObject, args);
        }

        [Theory]
        [InlineData("FEATURE_STAKE_OUT_LINE_SIDE_SLOPE", "SideSlopeStakeoutFeature")]
        [InlineData("FEATURE_STAKE_OUT_CATCH_POINT", "StakeoutCatchPointFeature")]
        public void OffTheSlopeLineShowsTheWayBackToTheHinge(string feature, string shown)
        {
            HostRun.FreshDevicesAndJob();

            string output = RunFrom(1000, StakeStandIn.Line(), feature);

            // The slope runs left of the line; the shot 1007 E 2000 N is 7 m right of the line's start,
            // the hinge, which lies 7 m due west (inward) on the same cross section.
            Assert.Contains("feature: " + shown, output);
            Assert.Contains("topbar: 270.0000° 7.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Inward_Abrv, 7.000)", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Offset_Abbr, 7.000 m)", output);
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
