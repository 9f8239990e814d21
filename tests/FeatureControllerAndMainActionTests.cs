/*
 * Starts features by name through the host and sends keys to them, then checks the text output for
 * the active feature, the device status and the error resource keys that are shown. Each test
 * starts from fresh devices and a fresh job. Any connection or stake object a test sets up is
 * undone in finally, so the next test begins disconnected. A feature that refuses to activate
 * hands control back to the one before it, which the second test checks.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;

    using Xunit;

    /// <summary>The feature controller run from the start: it changes to a feature and the feature shows its screen.</summary>
    public class FeatureControllerTests
    {
        [Fact]
        public void ChangeToMeasureFeatureShowsItsScreen()
        {
            HostRun.FreshDevicesAndJob();
            // The expected NoConnection status shows that the feature starts with no device
            // connected.
            string output = HostRun.Run("FEATURE_NEW_FXL_MAP");

            Assert.Contains("feature: MeasureFXLMapFeature", output);
            Assert.Contains("status: NoConnection", output);
        }

        [Fact]
        public void FailedActivationBringsBackTheEarlierFeature()
        {
            HostRun.FreshDevicesAndJob();
            // Nothing to stake out is picked: the stake out feature refuses and the work order feature comes back.
            string output = HostRun.Run("FEATURE_STAKE_OUT_POINT");

            Assert.Contains("feature: OpenWorkOrderFeature", output);
        }
    }

    /// <summary>A measure feature's main action (the Enter key) on the receiver's position.</summary>
    public class MeasureFXLMapFeatureTests
    {
        [Fact]
        public void MeasureWithoutDeviceAsksForAConnection()
        {
            HostRun.FreshDevicesAndJob();
            // Both the receiver and the instrument are disconnected, so neither can provide a
            // position when Enter is pressed.
            GPSInterface.TheReceivers.DisconnectGps();
            InstrumentsInterface.TheInstruments.Disconnect();
            string output = HostRun.Run("FEATURE_NEW_FXL_MAP", "Key=Enter");

            Assert.Contains("Err_NeedDeviceConnection", output);
        }

        [Fact]
        public void MeasureOnAnUncalibratedSiteIsRefused()
        {
            HostRun.FreshDevicesAndJob();
            // Initialize puts the projection engine back to its starting state. The expected error
            // shows that the site then counts as uncalibrated.
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            GPSInterface.TheReceivers.Connect();
            // The position is marked valid with 8 satellites, so the refusal cannot come from
            // missing position data.
            GPSInterface.TheReceivers.HandPosition(new gpsRawData { m_bValidData = true, m_dHt = 105.0, m_iNumSatsUsedInPos = 8 }, new NLLocation(1000, 2000, 105));
            try
            {
                string output = HostRun.Run("FEATURE_NEW_FXL_MAP", "Key=Enter");

                // A receiver position on an uncalibrated site is refused.
                Assert.Contains("Err_CannotMeasure_SiteNotCalib", output);
            }
            finally
            {
                GPSInterface.TheReceivers.DisconnectGps();
            }
        }
    }

    /// <summary>A stake out feature shows the distance and direction to the design point.</summary>
    public class StakeoutPointFeatureTests
    {
        [Fact]
        public void StakeoutPointShowsTheDeltasAndRefusesToMeasureOnAnUncalibratedSite()
        {
            HostRun.FreshDevicesAndJob();
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            // The design point lies 10 m east, 20 m north and 5 m below the receiver's position.
            // The delta labels are shown even though Enter is then refused.
            GlobalData.NewStakeObject = new LocationPoint(new NLLocation(1010, 2020, 100), "P1");
            GPSInterface.TheReceivers.Connect();
            GPSInterface.TheReceivers.HandPosition(new gpsRawData { m_bValidData = true, m_dHt = 105.0, m_iNumSatsUsedInPos = 8 }, new NLLocation(1000, 2000, 105));
            try
            {
                string output = HostRun.Run("FEATURE_STAKE_OUT_POINT", "Key=Enter");

                Assert.Contains("feature: StakeoutPointFeature", output);
                Assert.Contains("Lbl_DeltaNorthing_Abbr", output);
                Assert.Contains("Lbl_DeltaEasting_Abbr", output);
                Assert.Contains("Err_CannotMeasure_SiteNotCalib", output);
            }
            finally
            {
                GlobalData.NewStakeObject = null;
                GPSInterface.TheReceivers.DisconnectGps();
            }
        }
    }

    /// <summary>Measuring a control point with the instrument.</summary>
    public class MeasureControlPointFeatureTests
    {
        [Fact]
        public void InstrumentWithoutStationSetupIsRefused()
        {
            HostRun.FreshDevicesAndJob();
            // The instrument is connected but no station is set, so Enter is refused because the
            // location is unknown.
            InstrumentsInterface.TheInstruments.Connect();
            try
            {
                string output = HostRun.Run("FEATURE_MEASURE_CP", "Key=Enter");

                Assert.Contains("feature: MeasureControlPointFeature", output);
                Assert.Contains("Err_CannotMeasure_LocUnknown", output);
            }
            finally
            {
                InstrumentsInterface.TheInstruments.Disconnect();
            }
        }
    }
}
