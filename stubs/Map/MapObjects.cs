// Stand-in for the host application: the objects a map draws (points, lines, polylines, arcs).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>Common part of the objects a map draws.</summary>
    public abstract class MapObject : IMapObject
    {
        public Color Color { get; set; } = Color.Black;
        public bool SelectFlag { get; set; }
        public bool AlwaysDrawFlag { get; set; }
    }

    /// <summary>A point drawn on a map.</summary>
    public class MapPoint : MapObject
    {
        public NLLocation Location { get; set; }
        public string Name { get; set; }
        public int PointWidth { get; set; }
        public int SelectedWidth { get; set; }
    }

    /// <summary>The point picked on the cross-section map.</summary>
    public class MapXSectionSelectionPoint : MapPoint
    {
    }

    /// <summary>A line between two locations.</summary>
    public class MapLine : MapObject, IMapSegment
    {
        public NLLocation Location1 { get; set; }
        public NLLocation Location2 { get; set; }
        public int LineWidth { get; set; } = 1;
        public DashStyle DashStyle { get; set; } = DashStyle.Solid;
        public bool DrawArrowsFlag { get; set; }
    }

    /// <summary>A line through a location in a direction, without ends.</summary>
    public class MapInfiniteLine : MapObject
    {
        public NLLocation StartLocation { get; set; }
        /// <summary>Direction of the line (radians, from north, clockwise).</summary>
        public double Azimuth { get; set; }
    }

    /// <summary>A polyline drawn on a map, made of the locations added to it.</summary>
    public class MapPolyline : MapObject
    {
        private readonly List<NLLocation> m_points = new List<NLLocation>();

        public bool DrawArrowsFlag { get; set; }

        public void AddPoint(NLLocation location)
        {
            m_points.Add(location);
        }

        /// <summary>The straight pieces between consecutive locations.</summary>
        public IEnumerable<IMapSegment> GetSegments()
        {
            for (int i = 1; i < m_points.Count; i++)
            {
                yield return new MapLine { Location1 = m_points[i - 1], Location2 = m_points[i], Color = Color };
            }
        }
    }

    /// <summary>A circular arc from Location1 to Location2 about RadiusLocation.</summary>
    public class MapArc : MapObject
    {
        public NLLocation Location1 { get; set; }
        public NLLocation Location2 { get; set; }
        public NLLocation RadiusLocation { get; set; }
        /// <summary>True when the arc turns left (counter-clockwise).</summary>
        public bool Left { get; set; }
        public int LineWidth { get; set; } = 1;
    }
}
