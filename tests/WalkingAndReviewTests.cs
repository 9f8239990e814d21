namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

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
            settings.SetDoubleValue(MovingMeasurementSettingArgs.Density, 5.0);
            settings.SetDoubleValue(MovingMeasurementSettingArgs.ElevationChange, 1.0);
            settings.SetDoubleValue(ConnectGPSArgs.LastWalkingAntennaHeight, 2.1);
            settings.SetDoubleValue(ConnectGPSArgs.LastAntennaHeight, 1.8);
            var before = new HashSet<IGCPoint>(SCS900ShapeObjectDB.Instance.GetAllPoints(null));
            var engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            engine.LocalizationInitialization(NLMath.DEG2RAD(40.0), NLMath.DEG2RAD(-105.0), 0.0, 3000.0, 2000.0, true, false, false, string.Empty, 0, string.Empty, string.Empty);
            engine.LocalizationApplyAdjustmentToCoordinateSystem(string.Empty, string.Empty, 0);
            GPSInterface.TheReceivers.Connect();
            // The features' measure mode is one for all of them (static): put back as found.
            var mode = typeof(BaseMeasureFeature).GetField("m_measureMode", BindingFlags.Static | BindingFlags.NonPublic);
            object modeBefore = mode.GetValue(null);
            var host = new HostController();
            try
            {
                Walk(2000);
                host.Change("ChangeFeature", "FEATURE_NEW_FXL_MAP");
                WorkflowManager.Instance.Invoke(() => host.MainForm.StatusBarItems.OfType<GCStatusBarItem>().First(i => i.Kind == "Mode").UserClick());
                WorkflowManager.Instance.Invoke(() => host.MainForm.MenuItems.OfType<GCMenuItem>().First(m => m.Text.ToString() == "Menu_Walking").UserChoose());
                WorkflowManager.Instance.Invoke(() => host.MainForm.UserKeyDown(Keys.Enter));
                for (double east = 2000; east <= 2018; east += 2)
                {
                    Walk(east);
                }

                var stored = SCS900ShapeObjectDB.Instance.GetAllPoints(null).Where(p => !before.Contains(p)).Select(p => p.Location.x).ToList();
                Assert.Equal(new[] { 2000.0, 2006.0, 2012.0, 2018.0 }, stored);
                Assert.Equal(2.1, GPSInterface.TheReceivers.RoverAntennaHeight, 6);
            }
            finally
            {
                host.Close();
                mode.SetValue(null, modeBefore);
                GPSInterface.TheReceivers.SetRoverAntennaHeight(0.0, MEASUREMODE.NONE);
                foreach (IGCPoint point in SCS900ShapeObjectDB.Instance.GetAllPoints(null).Where(p => !before.Contains(p)).ToList())
                {
                    SCS900ShapeObjectDB.Instance.DeletePoint(point);
                }

                settings.SetDoubleValue(MovingMeasurementSettingArgs.Density, 0.0);
                settings.SetDoubleValue(MovingMeasurementSettingArgs.ElevationChange, 0.0);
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
                string output = HostRun.Run("ReviewEditDataWorkflow", "Point=WR1,34000,34000", "Point=WR2,34004,34003,12",
                    "Button=ComputeDistance", "Tap=34000.3,34000.4", "Tap=34003.9,34003.2");

                Assert.Contains("Horizontal distance: 5.000", output);
                Assert.Contains("Slope distance: ?", output);
            }
            finally
            {
                Site.RemovePoints("WR1", "WR2");
            }
        }

        private static void Walk(double east)
        {
            double lat, lng, height;
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().PlaneToGeodeticCoordinate(3000, east, 100, out lat, out lng, out height);
            var solution = new gpsRawData(lat, lng, height) { m_bValidData = true, m_iNumSatsUsedInPos = 12 };
            WorkflowManager.Instance.Invoke(() => GPSInterface.TheReceivers.HandPosition(solution, new NLLocation(east, 3000, 100)));
        }
    }
}
