// Stand-in for the host application: a road cross-section (its slopes, polylines and plane).
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Kinds of cross-section segment (bits of a mask).</summary>
    public static class XSegmentType
    {
        /// <summary>Side slope segments.</summary>
        public const uint Sloe = 1u;
    }

    /// <summary>Which polylines of a cross-section (bits of a mask).</summary>
    public static class XSectionPolylineType
    {
        public const uint RightTop = 2u;
    }

    /// <summary>Which side slopes of a cross-section (bits of a mask).</summary>
    public static class XSectionSlopeFormation
    {
        public const uint RightTop = 2u;
    }

    /// <summary>The point of a cross-section a side slope hinges on.</summary>
    public class HingePoint
    {
        public HingePoint(NLLocation hingeLocation)
        {
            xHingeLoc = hingeLocation;
        }

        /// <summary>The hinge location in cross-section coordinates (x offset, z elevation).</summary>
        public NLLocation xHingeLoc { get; }
    }

    /// <summary>A side slope of a cross-section.</summary>
    public interface IXSectionSlope
    {
        NLSmartString Name { get; }
        HingePoint HingePoint { get; }
        SlopeType SlopeType { get; }
        SlopeDirectionType SlopeDirection { get; }
    }

    /// <summary>The vertical plane a cross-section lies in.</summary>
    public interface IXSectionPlane
    {
        bool MapPointOntoXSection(NLLocation location, out NLLocation mappedLocation);
    }

    /// <summary>A road cross-section at a station.</summary>
    public interface IGCXSection
    {
        double Station { get; }
        NLLocation StationLoc { get; }
        IXSectionPlane XSectionPlane { get; }

        IEnumerable<IXSectionSlope> GetSlopes(uint typeMask);
        IEnumerable<IGCPolyline> GetPolylines(uint typeMask);
        IGCXSection CreateGradeOffsetXSection(double offset, ShapeOffsetType offsetType);
        NLExtents GetBaseXSectionExtent();
        NLExtents GetXSectionExtent();
        NLLocation GetOffsetLoc(double offset);
        bool GetXSectionSegmentLoc(double offset, out NLLocation segmentStart, out NLLocation segmentEnd);
        double GetSegmentSlope(IGCSegment segment, double offset, out double location);
        IGCPoint GetSimilarPoint(IGCPoint point, IGCXSection otherXSection);
    }
}
