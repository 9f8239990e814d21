// Stand-in for the host application: the vertical plane of a road cross-section.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The vertical plane square to an alignment at a station: a location maps onto it as
    /// x = offset from the station location (right of the alignment positive), y = elevation.
    /// </summary>
    public class XSectionPlane : IXSectionPlane
    {
        /// <param name="stationLocation">The alignment's location at the station.</param>
        /// <param name="azimuth">The alignment's azimuth there (radians clockwise from north).</param>
        public XSectionPlane(NLLocation stationLocation, double azimuth)
        {
            StationLocation = stationLocation;
            Azimuth = azimuth;
        }

        public NLLocation StationLocation { get; }

        public double Azimuth { get; }

        /// <summary>False when the location has no plan position or no elevation.</summary>
        public bool MapPointOntoXSection(NLLocation location, out NLLocation mappedLocation)
        {
            mappedLocation = NLLocation.GetInvalidLoc();
            if (location == null || StationLocation == null || !location.IsValid() || !StationLocation.IsValid()
                || NLConstants.IsMissingValue(location.z))
            {
                return false;
            }

            // The right-hand direction of the alignment: azimuth + 90 degrees, (east, north) = (cos a, -sin a).
            double offset = (location.x - StationLocation.x) * System.Math.Cos(Azimuth) - (location.y - StationLocation.y) * System.Math.Sin(Azimuth);
            mappedLocation = new NLLocation(offset, location.z);
            return true;
        }
    }
}
