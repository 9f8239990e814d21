// Stand-in for the host application: a circular arc segment between two locations about a centre.
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.Notelib
{
    public class NLArcSegment : IGCArcSegment
    {
        public NLArcSegment(NLLocation start, NLLocation radiusPoint, NLLocation end, bool left, bool straight, double startStation, double endStation)
        {
            Point1 = new LocationPoint(start);
            Point2 = new LocationPoint(end);
            RadiusPoint = radiusPoint;
            Left = left;
            Straight = straight;
            StartStation = startStation;
            EndStation = endStation;
        }

        public IGCPoint Point1 { get; private set; }
        public IGCPoint Point2 { get; private set; }
        public NLLocation RadiusPoint { get; private set; }
        public bool Left { get; private set; }
        public bool Straight { get; private set; }
        public double StartStation { get; private set; }
        public double EndStation { get; private set; }

        public SegmentType Type
        {
            get { return SegmentType.Arc; }
        }
    }
}
