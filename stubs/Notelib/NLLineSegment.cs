// Stand-in for the host application: a straight segment between two locations.
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.Notelib
{
    public class NLLineSegment : IGCLineSegment
    {
        public NLLineSegment(NLLocation start, NLLocation end, bool straight, double startStation, double endStation)
        {
            Point1 = new LocationPoint(start);
            Point2 = new LocationPoint(end);
            Straight = straight;
            StartStation = startStation;
            EndStation = endStation;
        }

        public IGCPoint Point1 { get; private set; }
        public IGCPoint Point2 { get; private set; }
        public bool Straight { get; private set; }
        public double StartStation { get; private set; }
        public double EndStation { get; private set; }

        public SegmentType Type
        {
            get { return SegmentType.Line; }
        }
    }
}
