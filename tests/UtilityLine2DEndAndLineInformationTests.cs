namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;

    using Xunit;

    /// <summary>The utility line check with a line end that has no elevation, and the line information of a line from Utility=.</summary>
    public class UtilityLine2DEndAndLineInformationTests : IDisposable
    {
        /// <summary>The tap and hold tests' fresh job, and their clean-up of the points, inspection and settings the check flows leave.</summary>
        private readonly TapHoldTests job = new TapHoldTests();

        public void Dispose()
        {
            job.Dispose();
        }

        [Fact]
        public void ALineWithA2DEndHasNoDesignElevationInTheTopBar()
        {
            // WA runs 40 m east from 9100 N 7100 E, its start without elevation; the instrument at 9105 N 7115 E shoots 5 m due north.
            string output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Utility=WA,9100,7100,-9.99e27,9100,7140,25", "Station=9105,7115,26,0", "Shot=0,90,5", "Key=Enter");

            Assert.Contains("ValueLabelWithValueFormat(Lbl_Fill_ParamFormat(1), ?) | ValueLabelWithValueFormat(Lbl_DesignElevation1_Abbr, ?)", output);
            Assert.DoesNotContain("Lbl_Cut_ParamFormat", output);
        }

        [Fact]
        public void LineInformationNamesAUtilityLine()
        {
            string output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Utility=WB,9200,7100,20,9200,7140,25", "Node=VB,9200,7140,25", "Hold=9200,7120", "Menu=LineInformation");

            Assert.Contains("Lbl_LineInformation | Lbl_LineName: WB;", output);
        }
    }
}
