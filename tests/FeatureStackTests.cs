namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The feature stack, driven as the host drives the feature controller.</summary>
    public class FeatureStackTests
    {
        private readonly HostController host;

        public FeatureStackTests()
        {
            HostRun.FreshDevicesAndJob();
            host = new HostController();
        }

        [Fact]
        public void StackedFeatureGoesOnTopAndPopBringsBackTheOneBelow()
        {
            InstrumentsInterface.TheInstruments.Connect();
            try
            {
                Assert.Equal("MeasureControlPointFeature", host.Change("StackFeature", "FEATURE_MEASURE_CP").GetType().Name);
                Assert.Equal("MeasureControlPointFeature", host.Top);

                // Changing to FEATURE_POP pops the stacked feature.
                Assert.Equal("OpenWorkOrderFeature", host.Change("ChangeFeature", "FEATURE_POP").GetType().Name);
                Assert.Equal("OpenWorkOrderFeature", host.Top);

                // The last feature is never popped: there is no going back to the main screen.
                Assert.Null(host.Change("PopFeature", "FEATURE_POP"));
                Assert.Equal("OpenWorkOrderFeature", host.Top);
            }
            finally
            {
                InstrumentsInterface.TheInstruments.Disconnect();
            }
        }

        [Fact]
        public void AFeatureTypeWithNoFeatureIsNotStacked()
        {
            Assert.Null(host.Change("StackFeature", "ftStakeoutGenerator"));
            Assert.Equal("OpenWorkOrderFeature", host.Top);
        }

        /// <summary>
        /// Over the measure control point feature, a stake out point is stacked with no point to stake: it can't start,
        /// so it leaves the stack and the measure control point feature is back on top, its top bar (X, Y, elevation) shown again.
        /// </summary>
        [Fact]
        public void AStakeOutPointWithNoPointLeavesTheStackAndTheFeatureBelowShowsAgain()
        {
            InstrumentsInterface.TheInstruments.Connect();
            try
            {
                host.Change("StackFeature", "FEATURE_MEASURE_CP");

                Assert.Null(host.Change("StackFeature", "FEATURE_STAKE_OUT_POINT"));
                Assert.Equal("MeasureControlPointFeature", host.Top);
                Assert.Contains("ValueLabelWithValueFormat(Lbl_X, ?) | ValueLabelWithValueFormat(Lbl_Y, ?) | ValueLabelWithValueFormat(Lbl_Elevation_Abbr, ?)",
                    host.MainForm.Topbars.OfType<GCScrollingTopbarControl>().Select(t => string.Join(" | ", t.Items.Select(i => i.Text))));
            }
            finally
            {
                InstrumentsInterface.TheInstruments.Disconnect();
            }
        }
    }
}
