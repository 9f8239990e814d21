// Stand-in for the host application: what can be picked on the cross-section map, and a cut/fill tie slope pair.
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>Kind of road object picked on the map.</summary>
    public enum SelectionRoadObjType
    {
        SRSPOINT_NONE,
        SRSPOINT_START_POINT,
        SRSPOINT_END_POINT,
        SRSPOINT_SEGMENT,
        Point,
        Slope,
    }

    /// <summary>Where a tie slope comes from.</summary>
    public enum TieSelectionType
    {
        OriginalSlope,
        KeyInTie,
    }

    /// <summary>A tie made of a cut slope and a fill slope from one hinge point.</summary>
    public class CutFillXSectionSlope : IXSectionSlope
    {
        public CutFillXSectionSlope(IXSectionSlope fillSlope, IXSectionSlope cutSlope, NLSmartString name, HingePoint hingePoint, SlopeDirectionType slopeDirection)
        {
            FillSlope = fillSlope;
            CutSlope = cutSlope;
            Name = name;
            HingePoint = hingePoint;
            SlopeDirection = slopeDirection;
        }

        public IXSectionSlope FillSlope { get; }
        public IXSectionSlope CutSlope { get; }
        public NLSmartString Name { get; }
        public HingePoint HingePoint { get; }
        public SlopeDirectionType SlopeDirection { get; }

        /// <summary>Cut when the pair has a cut slope, else fill.</summary>
        public SlopeType SlopeType
        {
            get { return CutSlope != null ? SlopeType.Cut : SlopeType.Fill; }
        }
    }
}
