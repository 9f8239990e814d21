/*
 * Each test runs AtmosphericCorrectionsWorkflow through HostRun.Run with label=value entries, then
 * checks the printed output and the values the workflow leaves in the static
 * AtmosphericCorrectionsArgs parameters, which stay set after the run.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    public class AtmosphericCorrectionsTests
    {
        [Fact]
        public void EnteredConditionsShowThePpmAndAcceptStoresThem()
        {
            string output = HostRun.Run("AtmosphericCorrectionsWorkflow", "Lbl_Temperature=20", "Lbl_Pressure=29.92");

            // 29.92 inHg = 1013.2 hPa at 20 C: 286.34 - 0.29525 * 1013.2 / (1 + 20 / 273.15) = 7.6 ppm.
            Assert.Contains("Lbl_PPMComputed: 8", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal(20.0, AtmosphericCorrectionsArgs.LastTemperature.DoubleValue, 6);
            // The pressure is kept as typed, 29.92, not converted.
            Assert.Equal(29.92, AtmosphericCorrectionsArgs.LastPressure.DoubleValue, 6);
            // The computed 7.6 is stored, and shown, as the whole number 8.
            Assert.Equal(8, AtmosphericCorrectionsArgs.LastCalculatedPPM.IntValue);
            Assert.False(AtmosphericCorrectionsArgs.LastIsCustomPPM.BoolValue);
        }

        [Fact]
        public void TypedPpmIsKeptAsEntered()
        {
            string output = HostRun.Run("AtmosphericCorrectionsWorkflow", "Lbl_PPMComputed=-25");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(-25, AtmosphericCorrectionsArgs.LastCustomPPM.IntValue);
            // A typed ppm sets the custom flag, unlike the computed case above.
            Assert.True(AtmosphericCorrectionsArgs.LastIsCustomPPM.BoolValue);
        }

        [Fact]
        public void PpmOutsideTheRangeIsRefused()
        {
            string output = HostRun.Run("AtmosphericCorrectionsWorkflow", "Lbl_PPMComputed=5000");

            Assert.Contains("Err_InvalidNumber", output);
            // The refused entry leaves the workflow open instead of accepted.
            Assert.Contains("still open", output);
        }
    }
}
