using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>The GPS precision tolerances: the part that hands them to the receiver.</summary>
    public class GpsPrecisonToleranceTask
    {
        /// <summary>
        /// Sends the horizontal and vertical tolerances in ConnectGPSArgs to the connected receiver,
        /// where it takes settings (a receiver that only gives NMEA positions does not).
        /// </summary>
        public static void SendPrecisionsToSupportedReceivers()
        {
            if (!GPSInterface.TheReceivers.IsReceiverConnected() || GPSInterface.TheReceivers.IsUsingNmea())
            {
                return;
            }

            GPSInterface.TheReceivers.SetPrecisionTolerances(ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue, ConnectGPSArgs.LastGpsVertPrecision.DoubleValue);
        }
    }
}
