namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Brimeto.SCS900.Driver.Instrument;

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
    }
}
