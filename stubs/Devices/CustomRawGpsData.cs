// Stand-in for the host application: raw GNSS data stored with a point whose position was moved from the one measured.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Position
{
    /// <summary>The receiver's raw data, with the geodetic position the point is stored at in place of the measured one.</summary>
    public class CustomRawGpsData
    {
        public CustomRawGpsData(NLGeodeticLocation location, GpsDeviceData rawData)
        {
            Location = location;
            RawData = rawData;
        }

        public NLGeodeticLocation Location { get; }

        public GpsDeviceData RawData { get; }
    }
}
