// Stand-in for the host application: the receiver API's records (Brimeto.SCS900.Driver.GPS.GpsAPIWrapper).
namespace Brimeto.SCS900.Driver.GPS.GpsAPIWrapper
{
    /// <summary>The antenna of the receiver: where its height is measured to, and its radius (0 when unknown).</summary>
    public struct RTK_ANTENNAINFO
    {
        public int iMeasureTo;
        public double dRadius;
    }
}
