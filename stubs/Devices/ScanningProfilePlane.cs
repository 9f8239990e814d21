// Stand-in for the host application: the vertical plane a total station scans a profile in.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Driver.Instrument.GenericTotalStation
{
    /// <summary>The vertical plane through a start and an end location (grid coordinates).</summary>
    public class ScanningProfilePlane
    {
        private NLLocation m_start;
        private NLLocation m_end;

        protected ScanningProfilePlane()
        {
        }

        public ScanningProfilePlane(NLLocation start, NLLocation end)
        {
            SetEnds(start, end);
        }

        protected void SetEnds(NLLocation start, NLLocation end)
        {
            m_start = start;
            m_end = end;
        }

        public NLLocation GetStartLoc()
        {
            return m_start ?? NLLocation.GetInvalidLoc();
        }

        public NLLocation GetEndLoc()
        {
            return m_end ?? NLLocation.GetInvalidLoc();
        }

        /// <summary>
        /// The foot of the perpendicular from a location onto the plane: its plan position on the
        /// line start-end, its own elevation. False when the plane has no two distinct ends.
        /// </summary>
        public bool MapPointOntoProfile(NLLocation location, out NLLocation profileLocation)
        {
            profileLocation = NLLocation.GetInvalidLoc();
            if (location == null || m_start == null || m_end == null)
            {
                return false;
            }
            double dx = m_end.x - m_start.x;
            double dy = m_end.y - m_start.y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared <= 0.0)
            {
                return false;
            }
            double t = ((location.x - m_start.x) * dx + (location.y - m_start.y) * dy) / lengthSquared;
            profileLocation = new NLLocation(m_start.x + t * dx, m_start.y + t * dy, location.z);
            return true;
        }
    }
}
