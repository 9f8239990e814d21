/*
 * Runs rover features through the headless host as scripted entry lists and reads the results back
 * from the printed output and the job. The walking test sets the walking and normal antenna
 * heights, turns walking measurement on and feeds positions. It then checks which positions were
 * stored and which antenna height the receiver kept, and puts back the static measure mode, the
 * new points and the settings it changed. The review test measures between two tapped points, one
 * of which has no elevation.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>Walking (continuous) measurement, and review's distance to a point with no elevation.</summary>
    public class WalkingAndReviewTests
    {
        [Fact]
        public void WalkingStoresAPointAtTheDensityWithTheWalkingAntennaHeight()
        {
            // Density 5 m, the rover walking east in 2 m steps from E 2000: stored at 2000, 2006, 2012 and 2018.
            HostRun.FreshDevicesAndJob();
            var settings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(object));
            settings.SetDoubleValue(ConnectGPSArgs.LastWalkingAntennaHeight, 2.1);
            settings.SetDoubleValue(ConnectGPSArgs.LastAntennaHeight, 1.8);
            // The features' measure mode is one for all of them (static): put back as found.
            var mode = typeof(BaseMeasureFeature).GetField("m_measureMode", BindingFlags.Static | BindingFlags.NonPublic);
            object modeBefore = mode.GetValue(null);
            // Points present before the run, so the cleanup deletes only those the run adds.
            var before = new HashSet<IGCPoint>(SCS900ShapeObjectDB.Instance.GetAllPoints(null));
            try
            {
                var entries = new List<string> { "FEATURE_NEW_FXL_MAP", "Site=40,-105,3000,2000", "Position=3000,2000,100,12", "Status=Mode", "Menu=Menu_Walking",
                    "Lbl_HorizontalInterval=5", "Lbl_VerticalInterval=1", "Accept", "Key=Enter" };
                // Nine more positions at E 2002 to 2018. A point is stored once it is at least 5 m
                // from the last stored one, so 2000, 2006 (6 m), 2012 and 2018 are stored.
                entries.AddRange(Enumerable.Range(1, 9).Select(i => "Position=3000," + (2000 + 2 * i) + ",100,12"));
                string output = HostRun.Run(entries.ToArray());

                Assert.Equal(new[] { "2000", "2006", "2012", "2018" }, Regex.Matches(output, @"stored: \S+ N 3000\.000 E (\d+)\.000").Cast<Match>().Select(m => m.Groups[1].Value));
                // The receiver ends with the walking height, 2.1, not the normal 1.8.
                Assert.Equal(2.1, GPSInterface.TheReceivers.RoverAntennaHeight, 6);
            }
            finally
            {
                mode.SetValue(null, modeBefore);
                // Resets the rover antenna height to zero with no measure mode.
                GPSInterface.TheReceivers.SetRoverAntennaHeight(0.0, MEASUREMODE.NONE);
                SCS900ShapeObjectDB.Instance.GetAllPoints(null).Where(p => !before.Contains(p)).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                settings.ResetParamValue(MovingMeasurementSettingArgs.Density);
                settings.ResetParamValue(MovingMeasurementSettingArgs.ElevationChange);
                settings.SetDoubleValue(ConnectGPSArgs.LastWalkingAntennaHeight, 0.0);
                settings.SetDoubleValue(ConnectGPSArgs.LastAntennaHeight, 0.0);
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void ReviewDistanceToAPointWithNoElevationHasNoSlopeDistance()
        {
            try
            {
                // WR1 has only two coordinates, so it has no elevation; WR2 lies 4 and 3 away from
                // it, and each tap lands near one of the points.
                string output = HostRun.Run("ReviewEditDataWorkflow", "Point=WR1,34000,34000", "Point=WR2,34004,34003,12",
                    "Button=ComputeDistance", "Tap=34000.3,34000.4", "Tap=34003.9,34003.2");

                // √(4² + 3²) = 5, and with no elevation at one end there is no slope distance.
                Assert.Contains("Horizontal distance: 5.000", output);
                Assert.Contains("Slope distance: ?", output);
            }
            finally
            {
                Site.RemovePoints("WR1", "WR2");
            }
        }
    }
}
