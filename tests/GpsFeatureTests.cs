/*
 * Tests run the stake-out and measure-control-point features with the receiver, feeding the site,
 * design points, positions and keys as HostRun inputs and reading the text output and the job's
 * points. Each test resets devices and job before and after, removes the points it may create so a
 * rerun starts without them, and restores the antenna height and the staking object it changed.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;
    using System.Text.RegularExpressions;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>The features with the receiver on a site given by Site= (its projection, calibrated).</summary>
    public class GpsFeatureTests
    {
        [Fact]
        public void PointStakeWithTheReceiverGoesToThePointShowsTheAntennaHeightAndEnterStores()
        {
            // D1 lies 5 m north and 12 m east of the receiver: 13 m at atan(12/5) = 67.3801°; the standing antenna height is 1.85 m.
            HostRun.FreshDevicesAndJob();
            Site.RemovePoints("D1");
            Gps.Set(ConnectGPSArgs.LastAntennaHeight, 1.85);
            // staked stays null when the test fails before the store line.
            string staked = null;
            try
            {
                string output = HostRun.Run("FEATURE_STAKE_OUT_POINT", "Site=40,-105,5000,3000", "Point=D1,5000,3000,50", "Stake=D1",
                    "Position=4995,2988,49,12", "Key=Enter", "Accept", "Position=4995,2988,49,12");

                Assert.Contains("status: GPS", output);
                Assert.Contains("topbar: 67.3801° 13.000 | ValueLabelWithValueFormat(Lbl_DeltaNorthing_Abbr, 5.000) | ValueLabelWithValueFormat(Lbl_DeltaEasting_Abbr, 12.000)", output);
                Assert.Contains("topbar: 1.850 |", output);
                Assert.DoesNotContain("Err_CannotMeasure_SiteNotCalib", output);
                // The stored point's name is not fixed, so it is taken from the single "stored:"
                // line by the regex; Assert.Single also proves the point was stored once, and the
                // name is removed in finally.
                staked = Assert.Single(Regex.Matches(output, @"stored: (\S+) N 4995\.000 E 2988\.000 Z 49\.000").Cast<Match>()).Groups[1].Value;
            }
            finally
            {
                Gps.Set(ConnectGPSArgs.LastAntennaHeight, 0.0);
                GlobalData.NewStakeObject = null;
                Site.RemovePoints("D1", staked);
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void MeasureControlPointWithTheReceiverStoresTheNamedControlPointAtThePosition()
        {
            HostRun.FreshDevicesAndJob();
            Site.RemovePoints("CPG1");
            try
            {
                string output = HostRun.Run("FEATURE_MEASURE_CP", "Site=40,-105,5000,3000", "Position=5012.5,2987.25,48.75,12",
                    "Key=Enter", "Lbl_PointName=CPG1", "Lbl_PointCode=CTRL");

                Assert.Contains("[Task_MeasureControlPt]", output);
                IGCPoint point = Assert.Single(SCS900ShapeObjectDB.Instance.GetAllPoints(null), p => p.Name == "CPG1");
                // Position is given as north, east, elevation, while NLLocation takes easting
                // first: Position 5012.5, 2987.25, 48.75 gives NLLocation(2987.25, 5012.5, 48.75).
                Assert.True(point.Location.IsEqual(new NLLocation(2987.25, 5012.5, 48.75)));
                // The point code CTRL is kept as the point's Description attribute.
                Assert.Equal("CTRL", SCS900ShapeObjectDB.Instance.CreateAttributeMap(point)[PointAttributes.Description]);
                Assert.Equal("CPG1", ControlPointArgs.LastCtrlPointName.StringValue);
            }
            finally
            {
                Site.RemovePoints("CPG1");
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
