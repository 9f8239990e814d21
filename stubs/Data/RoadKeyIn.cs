// Stand-in for the host application: the key-in road model (alignment elements, the key-in road builder that
// computes the alignment from them, the road context) and the road file that keyed-in roads are saved into.
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.Notelib.Units;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;

    /// <summary>The way a curve turns, keyed as the key-in road direction list keys it.</summary>
    public enum CurveDirection
    {
        Left = 0,
        Right = 1,
    }

    /// <summary>How the horizontal alignment is keyed in (the key-in road settings store 1 or 2).</summary>
    public enum HalSegmentEntryMethods
    {
        BasedOnSegment = 1,
        BasedOnPI = 2,
    }

    /// <summary>
    /// How vertical curves are keyed in: the settings store Length (4) or Radius (8); a loaded
    /// road tells whether its curves came from a PI table or simple curves.
    /// </summary>
    public enum ValSymParabolaMethods
    {
        BasedOnPITable = 1,
        BasedOnSimple = 2,
        Length = 4,
        Radius = 8,
    }

    /// <summary>The values of a horizontal element (the short names are those of the segment table).</summary>
    public enum HalElementData
    {
        Station,
        Northing,
        Easting,
        Radius,
        SpiralIn,
        SpiralOut,
        Azimuth,
        Length,
        Direction,
        STN = Station,
        N = Northing,
        E = Easting,
        R = Radius,
        AZ = Azimuth,
        L = Length,
        D = Direction,
    }

    /// <summary>The values of a vertical element.</summary>
    public enum ValElementData
    {
        Station,
        Elevation,
        Radius,
        Length,
        ApproachCurveLength,
        DepartureCurveLength,
    }

    /// <summary>Why the builder refused the elements: the element (its row), the value and the message.</summary>
    public class RoadErrorInfo<T>
    {
        public RoadErrorInfo(int errorElementNum, T errorData, NLSmartString errorMsg)
        {
            ErrorElementNum = errorElementNum;
            ErrorData = errorData;
            ErrorMsg = errorMsg;
        }

        public int ErrorElementNum { get; }

        public T ErrorData { get; }

        public NLSmartString ErrorMsg { get; }
    }

    #region Horizontal elements

    public interface IHalElement
    {
        HalElementType Type { get; }
    }

    /// <summary>The point of beginning: its station and location.</summary>
    public class HalPOBElement : IHalElement
    {
        public HalPOBElement(double station, double northing, double easting)
        {
            Station = station;
            Northing = northing;
            Easting = easting;
        }

        public HalElementType Type
        {
            get { return HalElementType.POB; }
        }

        public double Station { get; set; }

        public double Northing { get; set; }

        public double Easting { get; set; }
    }

    /// <summary>The empty row at the end of a table.</summary>
    public class HalEmptyElement : IHalElement
    {
        public HalElementType Type
        {
            get { return HalElementType.Empty; }
        }
    }

    /// <summary>A point of intersection of the tangents.</summary>
    public abstract class HalPIElement : IHalElement
    {
        protected HalPIElement(double northing, double easting)
        {
            Northing = northing;
            Easting = easting;
        }

        public abstract HalElementType Type { get; }

        public double Northing { get; set; }

        public double Easting { get; set; }
    }

    /// <summary>A PI without a curve (the last one ends the alignment).</summary>
    public class HalPILine : HalPIElement
    {
        public HalPILine(double northing, double easting)
            : base(northing, easting)
        {
        }

        public override HalElementType Type
        {
            get { return HalElementType.Line; }
        }
    }

    /// <summary>A PI with a circular curve of this radius.</summary>
    public class HalPIArc : HalPIElement
    {
        public HalPIArc(double northing, double easting, double radius)
            : base(northing, easting)
        {
            Radius = radius;
        }

        public override HalElementType Type
        {
            get { return HalElementType.Arc; }
        }

        public double Radius { get; set; }
    }

    /// <summary>A PI with a curve and spirals in and out.</summary>
    public class HalPISpiral : HalPIArc
    {
        public HalPISpiral(double northing, double easting, double radius, double spiralIn, double spiralOut)
            : base(northing, easting, radius)
        {
            SpiralIn = spiralIn;
            SpiralOut = spiralOut;
        }

        public override HalElementType Type
        {
            get { return HalElementType.Spiral; }
        }

        public double SpiralIn { get; set; }

        public double SpiralOut { get; set; }
    }

    /// <summary>
    /// A segment keyed in by its start azimuth (the missing value: tangent to the segment before)
    /// and length; the builder fills in the end point and, for a tangent segment, the azimuth.
    /// </summary>
    public abstract class HalSegmentBasedElement : IHalElement
    {
        protected HalSegmentBasedElement(double northAzimuth, double length)
        {
            NorthAzimuth = northAzimuth;
            Length = length;
            North = NLConstants.MissingValue;
            East = NLConstants.MissingValue;
        }

        public abstract HalElementType Type { get; }

        /// <summary>The azimuth at the start, from north, in radians.</summary>
        public double NorthAzimuth { get; set; }

        public double Length { get; set; }

        /// <summary>The end point's northing, as the builder computed it.</summary>
        public double North { get; set; }

        /// <summary>The end point's easting, as the builder computed it.</summary>
        public double East { get; set; }

        /// <summary>True when the start azimuth was taken from the segment before.</summary>
        public bool IsUsingCalculatedAzimuth { get; set; }
    }

    public class HalSegmentLine : HalSegmentBasedElement
    {
        public HalSegmentLine(double northAzimuth, double length)
            : base(northAzimuth, length)
        {
        }

        public override HalElementType Type
        {
            get { return HalElementType.Line; }
        }
    }

    /// <summary>A curve segment: radius and turning direction.</summary>
    public abstract class HalSegmentCurve : HalSegmentBasedElement
    {
        protected HalSegmentCurve(double northAzimuth, double length, double radius, CurveDirection direction)
            : base(northAzimuth, length)
        {
            Radius = radius;
            Direction = direction;
        }

        public double Radius { get; set; }

        public CurveDirection Direction { get; set; }
    }

    public class HalSegmentArc : HalSegmentCurve
    {
        public HalSegmentArc(double northAzimuth, double length, double radius, CurveDirection direction)
            : base(northAzimuth, length, radius, direction)
        {
        }

        public override HalElementType Type
        {
            get { return HalElementType.Arc; }
        }
    }

    public class HalSegmentSpiralIn : HalSegmentCurve
    {
        public HalSegmentSpiralIn(double northAzimuth, double length, double radius, CurveDirection direction)
            : base(northAzimuth, length, radius, direction)
        {
        }

        public override HalElementType Type
        {
            get { return HalElementType.SpiralIn; }
        }
    }

    public class HalSegmentSpiralOut : HalSegmentCurve
    {
        public HalSegmentSpiralOut(double northAzimuth, double length, double radius, CurveDirection direction)
            : base(northAzimuth, length, radius, direction)
        {
        }

        public override HalElementType Type
        {
            get { return HalElementType.SpiralOut; }
        }
    }

    public class HalSegmentCombiningSpiral : HalSegmentBasedElement
    {
        public HalSegmentCombiningSpiral(double northAzimuth, double length)
            : base(northAzimuth, length)
        {
        }

        public override HalElementType Type
        {
            get { return HalElementType.CombiningSpiral; }
        }
    }

    #endregion

    #region Vertical elements

    public interface IValElement
    {
        ValElementType Type { get; }
    }

    /// <summary>A vertical point: its station and elevation.</summary>
    public abstract class ValPIElement : IValElement
    {
        protected ValPIElement(double station, double elevation)
        {
            Station = station;
            Elevation = elevation;
        }

        public abstract ValElementType Type { get; }

        public double Station { get; set; }

        public double Elevation { get; set; }
    }

    /// <summary>The start of the vertical alignment.</summary>
    public class ValPOBElement : ValPIElement
    {
        public ValPOBElement(double station, double elevation)
            : base(station, elevation)
        {
        }

        public override ValElementType Type
        {
            get { return ValElementType.GradeBreak; }
        }
    }

    public class ValEmptyElement : IValElement
    {
        public ValElementType Type
        {
            get { return ValElementType.Empty; }
        }
    }

    /// <summary>A grade break without a curve.</summary>
    public class ValPIGradeBreak : ValPIElement
    {
        public ValPIGradeBreak(double station, double elevation)
            : base(station, elevation)
        {
        }

        public override ValElementType Type
        {
            get { return ValElementType.GradeBreakPoint; }
        }
    }

    /// <summary>A vertical arc of this radius (computed as the parabola of the same length).</summary>
    public class ValPIArc : ValPIElement
    {
        public ValPIArc(double station, double elevation, double radius)
            : base(station, elevation)
        {
            Radius = radius;
        }

        public override ValElementType Type
        {
            get { return ValElementType.Arc; }
        }

        public double Radius { get; set; }
    }

    public class ValPISymParabolaWithLength : ValPIElement
    {
        public ValPISymParabolaWithLength(double station, double elevation, double length)
            : base(station, elevation)
        {
            Length = length;
        }

        public override ValElementType Type
        {
            get { return ValElementType.SymParabolaWithLength; }
        }

        public double Length { get; set; }
    }

    public class ValPISymParabolaWithRadius : ValPIElement
    {
        public ValPISymParabolaWithRadius(double station, double elevation, double radius)
            : base(station, elevation)
        {
            Radius = radius;
        }

        public override ValElementType Type
        {
            get { return ValElementType.SymParabolaWithRadius; }
        }

        public double Radius { get; set; }
    }

    public class ValPIAsymParabola : ValPIElement
    {
        public ValPIAsymParabola(double station, double elevation, double approachCurveLength, double departureCurveLength)
            : base(station, elevation)
        {
            ApproachCurveLength = approachCurveLength;
            DepartureCurveLength = departureCurveLength;
        }

        public override ValElementType Type
        {
            get { return ValElementType.AsymParabola; }
        }

        public double ApproachCurveLength { get; set; }

        public double DepartureCurveLength { get; set; }
    }

    #endregion

    #region Road context

    /// <summary>The road engine's context: units and azimuth format of the roads it computes.</summary>
    public interface IRoadContext : IDisposable
    {
        bool IsInitialized();
    }

    /// <summary>A road context: initialized once made, until disposed.</summary>
    public class TpContext : IRoadContext
    {
        private bool initialized;

        public TpContext(int timeout, IApplication application)
        {
            Timeout = timeout;
            Application = application;
            initialized = true;
        }

        public int Timeout { get; }

        public IApplication Application { get; }

        public SurveyUnits Units { get; private set; }

        public AzimuthFormats AzimuthFormat { get; private set; }

        public void UseUserUnit(SurveyUnits units)
        {
            Units = units;
        }

        public void SetAzimuthFormat(AzimuthFormats format)
        {
            AzimuthFormat = format;
        }

        public bool IsInitialized()
        {
            return initialized;
        }

        public void Dispose()
        {
            initialized = false;
        }
    }

    #endregion

    #region Builder

    /// <summary>Takes the keyed-in elements, computes the alignment from them, and saves it as a road.</summary>
    public interface IKeyInRoadBuilder
    {
        void Start();

        void CleanUp();

        bool LoadRoad(string roadName, bool isXSection, IElementTable<IHalElement> segmentTable, IElementTable<IHalElement> piTable,
            IElementTable<IValElement> valTable, IElementTable<IValElement> simpleValTable);

        HalSegmentEntryMethods GetHalSegmentEntryMethod();

        void SetHalSegmentEntryMethod(HalSegmentEntryMethods method);

        ValSymParabolaMethods GetValSymParabolaMethod();

        void SetValSymParabolaMethod(ValSymParabolaMethods method);

        bool SetHal(IEnumerable<IHalElement> elements, ref RoadErrorInfo<HalElementData> error);

        bool SetVal(IEnumerable<IValElement> elements, ref RoadErrorInfo<ValElementData> error);

        bool ConvertHalToPolyline(ref SCS900Polyline polyline, ref Dictionary<StationPoint, AlignmentPointType> alignmentPoints);

        double GetHalStartStation();

        double GetHalEndStation();

        bool HasTemplate();

        string GetOriginalHalName();

        string GetOriginalValName();

        string GetLoadedRoadName();

        string GetNextHalNameAvailable(string baseName);

        string GetNextValNameAvailable(string baseName);

        void SaveRoad(string halName, string valName, string roadName);

        void SaveRoad(string halName, string valName, string roadName, bool overwrite);
    }

    /// <summary>
    /// The key-in road builder. The horizontal alignment is computed for real from segments (start
    /// azimuth or tangent, length, radius and direction) or from PIs (tangents through the PIs,
    /// circular curves of the PI's radius fitted between them); the vertical alignment from its
    /// points (grades between them, symmetric and asymmetric parabolas at them). Spirals are not
    /// computed: an element with a spiral is refused. Saving puts the road into the job's road file
    /// and its line into the job.
    /// </summary>
    public class KeyInProRoadBuilder : IKeyInRoadBuilder
    {
        private List<IHalElement> hal = new List<IHalElement>();
        private List<IValElement> val = new List<IValElement>();
        private List<AlignmentPiece> pieces = new List<AlignmentPiece>();
        private List<VerticalPoint> verticalPoints = new List<VerticalPoint>();
        private double startStation;
        private HalSegmentEntryMethods halMethod = HalSegmentEntryMethods.BasedOnSegment;
        private ValSymParabolaMethods valMethod = ValSymParabolaMethods.Length;
        private string originalHalName = string.Empty;
        private string originalValName = string.Empty;
        private string loadedRoadName = string.Empty;

        /// <summary>A line or arc of the computed alignment.</summary>
        public sealed class AlignmentPiece
        {
            public NLLocation Start;
            public NLLocation End;
            public NLLocation Center;
            public bool Left;
            public bool IsArc;
            public double StartStation;
            public double Length;
        }

        /// <summary>A vertical point with the curve lengths before and after it.</summary>
        public sealed class VerticalPoint
        {
            public double Station;
            public double Elevation;
            public double Approach;
            public double Departure;
        }

        /// <summary>The pieces of the horizontal alignment computed last (empty until it is valid).</summary>
        public IList<AlignmentPiece> Pieces
        {
            get { return pieces; }
        }

        public IList<IHalElement> HalElements
        {
            get { return hal; }
        }

        public IList<IValElement> ValElements
        {
            get { return val; }
        }

        public void Start()
        {
            CleanUp();
        }

        public void CleanUp()
        {
            hal = new List<IHalElement>();
            val = new List<IValElement>();
            pieces = new List<AlignmentPiece>();
            verticalPoints = new List<VerticalPoint>();
            startStation = 0.0;
            originalHalName = string.Empty;
            originalValName = string.Empty;
            loadedRoadName = string.Empty;
        }

        public HalSegmentEntryMethods GetHalSegmentEntryMethod()
        {
            return halMethod;
        }

        public void SetHalSegmentEntryMethod(HalSegmentEntryMethods method)
        {
            halMethod = method;
        }

        public ValSymParabolaMethods GetValSymParabolaMethod()
        {
            return valMethod;
        }

        public void SetValSymParabolaMethod(ValSymParabolaMethods method)
        {
            valMethod = method;
        }

        public bool HasTemplate()
        {
            return false;
        }

        public string GetOriginalHalName()
        {
            return originalHalName;
        }

        public string GetOriginalValName()
        {
            return originalValName;
        }

        public string GetLoadedRoadName()
        {
            return loadedRoadName;
        }

        public double GetHalStartStation()
        {
            return startStation;
        }

        public double GetHalEndStation()
        {
            return pieces.Count == 0 ? startStation : pieces[pieces.Count - 1].StartStation + pieces[pieces.Count - 1].Length;
        }

        private static bool Missing(double value)
        {
            return NLConstants.IsMissingValue(value);
        }

        private static RoadErrorInfo<HalElementData> HalError(int element, HalElementData data)
        {
            return new RoadErrorInfo<HalElementData>(element, data, SCS900Strings.Err_NotAValidValue);
        }

        /// <summary>The location at a distance along an azimuth (from north, clockwise).</summary>
        private static NLLocation Along(NLLocation from, double azimuth, double distance)
        {
            return new NLLocation(from.x + distance * Math.Sin(azimuth), from.y + distance * Math.Cos(azimuth));
        }

        private static double Azimuth(NLLocation from, NLLocation to)
        {
            return NLMath.Mod2PI(Math.Atan2(to.x - from.x, to.y - from.y));
        }

        public bool SetHal(IEnumerable<IHalElement> elements, ref RoadErrorInfo<HalElementData> error)
        {
            hal = elements == null ? new List<IHalElement>() : elements.ToList();
            pieces = new List<AlignmentPiece>();
            HalPOBElement pob = hal.FirstOrDefault() as HalPOBElement;
            if (pob == null)
            {
                error = HalError(0, HalElementData.Station);
                return false;
            }

            startStation = Missing(pob.Station) ? 0.0 : pob.Station;
            if (Missing(pob.Station))
            {
                error = HalError(0, HalElementData.Station);
                return false;
            }

            if (Missing(pob.Northing) || Missing(pob.Easting))
            {
                error = HalError(0, Missing(pob.Northing) ? HalElementData.Northing : HalElementData.Easting);
                return false;
            }

            List<AlignmentPiece> computed = new List<AlignmentPiece>();
            RoadErrorInfo<HalElementData> refusal = hal.Skip(1).Any(e => e is HalPIElement)
                ? ComputeFromPIs(pob, computed)
                : ComputeFromSegments(pob, computed);
            if (refusal != null)
            {
                error = refusal;
                return false;
            }

            pieces = computed;
            return true;
        }

        private RoadErrorInfo<HalElementData> ComputeFromSegments(HalPOBElement pob, List<AlignmentPiece> computed)
        {
            NLLocation at = new NLLocation(pob.Easting, pob.Northing);
            double azimuth = NLConstants.MissingValue;
            double station = pob.Station;
            for (int i = 1; i < hal.Count; i++)
            {
                HalSegmentBasedElement segment = hal[i] as HalSegmentBasedElement;
                if (segment == null)
                {
                    continue;
                }

                segment.IsUsingCalculatedAzimuth = Missing(segment.NorthAzimuth);
                double start = segment.IsUsingCalculatedAzimuth ? azimuth : segment.NorthAzimuth;
                if (Missing(start))
                {
                    return HalError(i, HalElementData.Azimuth);
                }

                if (Missing(segment.Length) || segment.Length <= 0)
                {
                    return HalError(i, HalElementData.Length);
                }

                segment.NorthAzimuth = start;
                var piece = new AlignmentPiece { Start = at, StartStation = station, Length = segment.Length };
                switch (segment.Type)
                {
                    case HalElementType.Line:
                        piece.End = Along(at, start, segment.Length);
                        azimuth = start;
                        break;
                    case HalElementType.Arc:
                        HalSegmentArc arc = (HalSegmentArc)segment;
                        if (Missing(arc.Radius) || arc.Radius <= 0)
                        {
                            return HalError(i, HalElementData.Radius);
                        }

                        double turn = arc.Direction == CurveDirection.Right ? 1.0 : -1.0;
                        double delta = segment.Length / arc.Radius;
                        if (delta >= 2 * Math.PI)
                        {
                            return HalError(i, HalElementData.Length);
                        }

                        piece.IsArc = true;
                        piece.Left = arc.Direction == CurveDirection.Left;
                        piece.Center = Along(at, start + turn * Math.PI / 2, arc.Radius);
                        piece.End = Along(at, start + turn * delta / 2, 2 * arc.Radius * Math.Sin(delta / 2));
                        azimuth = NLMath.Mod2PI(start + turn * delta);
                        break;
                    default:
                        // Spirals are not computed by the stand-in.
                        return HalError(i, HalElementData.Length);
                }

                segment.North = piece.End.y;
                segment.East = piece.End.x;
                computed.Add(piece);
                at = piece.End;
                station += segment.Length;
            }

            return null;
        }

        private RoadErrorInfo<HalElementData> ComputeFromPIs(HalPOBElement pob, List<AlignmentPiece> computed)
        {
            var points = new List<NLLocation> { new NLLocation(pob.Easting, pob.Northing) };
            var rows = new List<int> { 0 };
            for (int i = 1; i < hal.Count; i++)
            {
                HalPIElement pi = hal[i] as HalPIElement;
                if (pi == null)
                {
                    continue;
                }

                if (Missing(pi.Northing) || Missing(pi.Easting))
                {
                    return HalError(i, Missing(pi.Northing) ? HalElementData.Northing : HalElementData.Easting);
                }

                if (pi is HalPISpiral spiral && ((!Missing(spiral.SpiralIn) && spiral.SpiralIn != 0) || (!Missing(spiral.SpiralOut) && spiral.SpiralOut != 0)))
                {
                    // Spirals are not computed by the stand-in.
                    return HalError(i, spiral.SpiralIn != 0 ? HalElementData.SpiralIn : HalElementData.SpiralOut);
                }

                points.Add(new NLLocation(pi.Easting, pi.Northing));
                rows.Add(i);
            }

            NLLocation at = points[0];
            double station = pob.Station;
            double previousTangent = 0.0;
            for (int k = 1; k < points.Count; k++)
            {
                if (points[k - 1].Inverse(points[k]) < 1e-9)
                {
                    return HalError(rows[k], HalElementData.Northing);
                }

                HalPIArc arc = k < points.Count - 1 ? hal[rows[k]] as HalPIArc : null;
                NLLocation tangentEnd = points[k];
                NLLocation next = null;
                double radius = 0;
                double tangent = 0;
                double inAzimuth = Azimuth(points[k - 1], points[k]);
                double delta = 0;
                if (arc != null)
                {
                    if (Missing(arc.Radius) || arc.Radius <= 0)
                    {
                        return HalError(rows[k], HalElementData.Radius);
                    }

                    double outAzimuth = Azimuth(points[k], points[k + 1]);
                    delta = Math.IEEERemainder(outAzimuth - inAzimuth, 2 * Math.PI);
                    radius = arc.Radius;
                    tangent = radius * Math.Tan(Math.Abs(delta) / 2);
                    tangentEnd = Along(points[k], inAzimuth + Math.PI, tangent);
                    next = Along(points[k], outAzimuth, tangent);
                }

                // The curve must fit on the tangent before it (after the curve at the PI before).
                double lineLength = points[k - 1].Inverse(points[k]) - previousTangent - tangent;
                if (lineLength < -1e-6)
                {
                    return HalError(rows[k], HalElementData.Radius);
                }

                lineLength = Math.Max(0.0, lineLength);
                previousTangent = tangent;

                if (lineLength > 1e-9)
                {
                    computed.Add(new AlignmentPiece { Start = at, End = tangentEnd, StartStation = station, Length = lineLength });
                    station += lineLength;
                }

                if (arc != null && Math.Abs(delta) > 1e-12)
                {
                    bool right = delta > 0;
                    double length = radius * Math.Abs(delta);
                    computed.Add(new AlignmentPiece
                    {
                        Start = tangentEnd,
                        End = next,
                        Center = Along(tangentEnd, inAzimuth + (right ? 1 : -1) * Math.PI / 2, radius),
                        Left = !right,
                        IsArc = true,
                        StartStation = station,
                        Length = length,
                    });
                    station += length;
                    at = next;
                }
                else
                {
                    at = tangentEnd;
                }
            }

            return null;
        }

        public bool ConvertHalToPolyline(ref SCS900Polyline polyline, ref Dictionary<StationPoint, AlignmentPointType> alignmentPoints)
        {
            if (pieces.Count == 0)
            {
                return false;
            }

            polyline = new SCS900Polyline();
            alignmentPoints = new Dictionary<StationPoint, AlignmentPointType>();
            foreach (AlignmentPiece piece in pieces)
            {
                polyline.AddSegment(Segment(piece));
                alignmentPoints.Add(new StationPoint(piece.Start, piece.StartStation), AlignmentPointType.Tangent);
            }

            AlignmentPiece last = pieces[pieces.Count - 1];
            alignmentPoints.Add(new StationPoint(last.End, last.StartStation + last.Length), AlignmentPointType.Tangent);
            return true;
        }

        private static IGCSegment Segment(AlignmentPiece piece)
        {
            if (piece.IsArc)
            {
                return new NLArcSegment(piece.Start, piece.Center, piece.End, piece.Left, false, piece.StartStation, piece.StartStation + piece.Length);
            }

            return new JobSegment(new LocationPoint(piece.Start), new LocationPoint(piece.End)) { StartStation = piece.StartStation };
        }

        /// <summary>The plan location at a station of the computed alignment (null off its ends).</summary>
        public NLLocation LocationAt(double station)
        {
            foreach (AlignmentPiece piece in pieces)
            {
                double along = station - piece.StartStation;
                if (along < -1e-9 || along > piece.Length + 1e-9)
                {
                    continue;
                }

                if (!piece.IsArc)
                {
                    return Along(piece.Start, Azimuth(piece.Start, piece.End), along);
                }

                double radius = piece.Center.Inverse(piece.Start);
                double turn = piece.Left ? -1.0 : 1.0;
                double radial = Azimuth(piece.Center, piece.Start) + turn * along / radius;
                return Along(piece.Center, radial, radius);
            }

            return null;
        }

        public bool SetVal(IEnumerable<IValElement> elements, ref RoadErrorInfo<ValElementData> error)
        {
            val = elements == null ? new List<IValElement>() : elements.ToList();
            verticalPoints = new List<VerticalPoint>();
            var rows = new List<int>();
            var points = new List<VerticalPoint>();
            for (int i = 0; i < val.Count; i++)
            {
                ValPIElement pi = val[i] as ValPIElement;
                if (pi == null)
                {
                    continue;
                }

                if (Missing(pi.Station) || (points.Count > 0 && pi.Station <= points[points.Count - 1].Station))
                {
                    error = new RoadErrorInfo<ValElementData>(i, ValElementData.Station, SCS900Strings.Err_StationNotValid);
                    return false;
                }

                if (Missing(pi.Elevation))
                {
                    error = new RoadErrorInfo<ValElementData>(i, ValElementData.Elevation, SCS900Strings.Err_NotAValidValue);
                    return false;
                }

                points.Add(new VerticalPoint { Station = pi.Station, Elevation = pi.Elevation });
                rows.Add(i);
            }

            for (int k = 1; k < points.Count; k++)
            {
                IValElement element = val[rows[k]];
                if (element.Type == ValElementType.GradeBreakPoint)
                {
                    continue;
                }

                if (k == points.Count - 1)
                {
                    // A curve needs a grade after it.
                    error = new RoadErrorInfo<ValElementData>(rows[k], ValElementData.Station, SCS900Strings.Err_NotAValidValue);
                    return false;
                }

                double gradeIn = (points[k].Elevation - points[k - 1].Elevation) / (points[k].Station - points[k - 1].Station);
                double gradeOut = (points[k + 1].Elevation - points[k].Elevation) / (points[k + 1].Station - points[k].Station);
                double change = Math.Abs(gradeOut - gradeIn);
                ValElementData data;
                double length;
                switch (element.Type)
                {
                    case ValElementType.SymParabolaWithLength:
                        data = ValElementData.Length;
                        length = ((ValPISymParabolaWithLength)element).Length;
                        break;
                    case ValElementType.SymParabolaWithRadius:
                        data = ValElementData.Radius;
                        length = RadiusLength(((ValPISymParabolaWithRadius)element).Radius, change);
                        break;
                    case ValElementType.Arc:
                        data = ValElementData.Radius;
                        length = RadiusLength(((ValPIArc)element).Radius, change);
                        break;
                    default:
                        ValPIAsymParabola asym = (ValPIAsymParabola)element;
                        if (Missing(asym.ApproachCurveLength) || asym.ApproachCurveLength <= 0)
                        {
                            error = new RoadErrorInfo<ValElementData>(rows[k], ValElementData.ApproachCurveLength, SCS900Strings.Err_NotAValidValue);
                            return false;
                        }

                        if (Missing(asym.DepartureCurveLength) || asym.DepartureCurveLength <= 0)
                        {
                            error = new RoadErrorInfo<ValElementData>(rows[k], ValElementData.DepartureCurveLength, SCS900Strings.Err_NotAValidValue);
                            return false;
                        }

                        points[k].Approach = asym.ApproachCurveLength;
                        points[k].Departure = asym.DepartureCurveLength;
                        continue;
                }

                if (Missing(length) || length <= 0)
                {
                    error = new RoadErrorInfo<ValElementData>(rows[k], data, SCS900Strings.Err_NotAValidValue);
                    return false;
                }

                points[k].Approach = length / 2;
                points[k].Departure = length / 2;
            }

            // Each curve must fit between the curves at the points before and after it.
            for (int k = 1; k < points.Count; k++)
            {
                if (points[k].Station - points[k].Approach < points[k - 1].Station + points[k - 1].Departure - 1e-9)
                {
                    IValElement element = val[rows[k]];
                    ValElementData data = element.Type == ValElementType.AsymParabola ? ValElementData.ApproachCurveLength
                        : element.Type == ValElementType.SymParabolaWithLength ? ValElementData.Length : ValElementData.Radius;
                    error = new RoadErrorInfo<ValElementData>(element.Type == ValElementType.GradeBreakPoint ? rows[k - 1] : rows[k], data,
                        SCS900Strings.Err_NotAValidValue);
                    return false;
                }
            }

            verticalPoints = points;
            return true;
        }

        private static double RadiusLength(double radius, double gradeChange)
        {
            return Missing(radius) || radius <= 0 ? NLConstants.MissingValue : radius * gradeChange;
        }

        /// <summary>The vertical points computed last (with their curve lengths).</summary>
        public IList<VerticalPoint> VerticalPoints
        {
            get { return verticalPoints; }
        }

        /// <summary>
        /// The elevation and grade at a station: on the grade lines, or on the parabola of the
        /// point whose curve holds the station (missing off the vertical alignment).
        /// </summary>
        public bool ElevationAt(double station, out double elevation, out double grade)
        {
            elevation = NLConstants.MissingValue;
            grade = NLConstants.MissingValue;
            List<VerticalPoint> p = verticalPoints;
            if (p.Count < 2 || station < p[0].Station - 1e-9 || station > p[p.Count - 1].Station + 1e-9)
            {
                return false;
            }

            for (int k = 1; k < p.Count - 1; k++)
            {
                double begin = p[k].Station - p[k].Approach;
                double end = p[k].Station + p[k].Departure;
                if (station >= begin && station <= end && p[k].Approach + p[k].Departure > 0)
                {
                    double g1 = (p[k].Elevation - p[k - 1].Elevation) / (p[k].Station - p[k - 1].Station);
                    double g2 = (p[k + 1].Elevation - p[k].Elevation) / (p[k + 1].Station - p[k].Station);
                    double l1 = p[k].Approach;
                    double l2 = p[k].Departure;
                    double startElevation = p[k].Elevation - g1 * l1;

                    // The parabola (or the two parabolas of an unsymmetric curve) joins the
                    // grades with a common grade at the point of vertical intersection.
                    double gMid = (l1 * g1 + l2 * g2) / (l1 + l2);
                    double x = station - begin;
                    if (x <= l1)
                    {
                        double a = (gMid - g1) / (2 * l1);
                        elevation = startElevation + g1 * x + a * x * x;
                        grade = g1 + 2 * a * x;
                    }
                    else
                    {
                        double midElevation = startElevation + (g1 + gMid) / 2 * l1;
                        double y = x - l1;
                        double b = (g2 - gMid) / (2 * l2);
                        elevation = midElevation + gMid * y + b * y * y;
                        grade = gMid + 2 * b * y;
                    }

                    return true;
                }
            }

            for (int k = 1; k < p.Count; k++)
            {
                if (station <= p[k].Station + 1e-9)
                {
                    grade = (p[k].Elevation - p[k - 1].Elevation) / (p[k].Station - p[k - 1].Station);
                    elevation = p[k - 1].Elevation + grade * (station - p[k - 1].Station);
                    return true;
                }
            }

            return false;
        }

        private static RoadDocument Document
        {
            get { return SCS900ShapeObjectDB.Instance.GetRoadDoc() as RoadDocument; }
        }

        private static string NextName(string baseName, Func<KeyedInRoad, string> nameOf)
        {
            List<KeyedInRoad> roads = Document == null ? new List<KeyedInRoad>() : Document.Roads;
            for (int n = 1; ; n++)
            {
                string name = (baseName ?? string.Empty) + n;
                if (!roads.Any(r => nameOf(r) == name))
                {
                    return name;
                }
            }
        }

        public string GetNextHalNameAvailable(string baseName)
        {
            return NextName(baseName, r => r.HalName);
        }

        public string GetNextValNameAvailable(string baseName)
        {
            return NextName(baseName, r => r.ValName);
        }

        public void SaveRoad(string halName, string valName, string roadName)
        {
            SaveRoad(halName, valName, roadName, false);
        }

        /// <summary>
        /// Saves the elements held now as a road in the job's road file (replacing the road of
        /// that name when overwriting) and puts its line into the job as a road line.
        /// </summary>
        public void SaveRoad(string halName, string valName, string roadName, bool overwrite)
        {
            RoadDocument document = Document;
            if (document == null)
            {
                return;
            }

            if (overwrite)
            {
                document.Roads.RemoveAll(r => r.Name == roadName);
                IGCPolyline old = SCS900ShapeObjectDB.Instance.GetRoadByName(roadName);
                if (old != null)
                {
                    SCS900ShapeObjectDB.Instance.DeleteJobPolyline(old);
                }
            }

            var line = new JobPolyline { Name = roadName, Type = PolylineType.Road, StationOrigin = startStation };
            foreach (AlignmentPiece piece in pieces)
            {
                line.AddSegment(Segment(piece));
            }

            document.Roads.Add(new KeyedInRoad(roadName, halName, valName, halMethod, valMethod, hal, val, line));
            SCS900ShapeObjectDB.Instance.AddJobPolyline(line);
        }

        public bool LoadRoad(string roadName, bool isXSection, IElementTable<IHalElement> segmentTable, IElementTable<IHalElement> piTable,
            IElementTable<IValElement> valTable, IElementTable<IValElement> simpleValTable)
        {
            KeyedInRoad road = Document?.Roads.FirstOrDefault(r => r.Name == roadName);
            if (road == null)
            {
                return false;
            }

            halMethod = road.HalMethod;
            valMethod = ValSymParabolaMethods.BasedOnPITable;
            Fill(halMethod == HalSegmentEntryMethods.BasedOnSegment ? segmentTable : piTable, road.Hal);
            Fill(valTable, road.Val);
            RoadErrorInfo<HalElementData> halError = null;
            RoadErrorInfo<ValElementData> valError = null;
            SetHal(road.Hal, ref halError);
            SetVal(road.Val, ref valError);
            originalHalName = road.HalName;
            originalValName = road.ValName;
            loadedRoadName = road.Name;
            return true;
        }

        private static void Fill<T>(IElementTable<T> table, IEnumerable<T> elements)
        {
            if (table == null || !elements.Any())
            {
                return;
            }

            table.RemoveAll();
            foreach (T element in elements)
            {
                table.AddElement(element);
            }
        }
    }

    #endregion
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using System.Collections.Generic;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>A road keyed in and saved: its names, how it was keyed in, its elements and its line.</summary>
    public class KeyedInRoad
    {
        public KeyedInRoad(string name, string halName, string valName, HalSegmentEntryMethods halMethod, ValSymParabolaMethods valMethod,
            List<IHalElement> hal, List<IValElement> val, IGCPolyline line)
        {
            Name = name;
            HalName = halName;
            ValName = valName;
            HalMethod = halMethod;
            ValMethod = valMethod;
            Hal = hal;
            Val = val;
            Line = line;
        }

        public string Name { get; }

        public string HalName { get; }

        public string ValName { get; }

        public HalSegmentEntryMethods HalMethod { get; }

        public ValSymParabolaMethods ValMethod { get; }

        public List<IHalElement> Hal { get; }

        public List<IValElement> Val { get; }

        public IGCPolyline Line { get; }
    }

    /// <summary>
    /// The road file open with the job: the roads saved into it, and how often (and where) it was
    /// written. A test or the start opens one by setting SCS900ShapeObjectDB.Instance.RoadDocument.
    /// </summary>
    public class RoadDocument : IGCShapeRoadDocument
    {
        public int ContextId { get; set; }

        /// <summary>Whether this application made the file (only those are edited).</summary>
        public bool MadeByThisApplication { get; set; } = true;

        public List<KeyedInRoad> Roads { get; } = new List<KeyedInRoad>();

        /// <summary>How often the file was written.</summary>
        public int SaveCount { get; private set; }

        /// <summary>The path it was last written to (empty: its own).</summary>
        public string SavedPath { get; private set; } = string.Empty;

        public bool IsSCS900Road()
        {
            return MadeByThisApplication;
        }

        public void SaveRoadFile()
        {
            SaveRoadFile(string.Empty);
        }

        public void SaveRoadFile(string path)
        {
            SaveCount++;
            SavedPath = path ?? string.Empty;
        }
    }
}

namespace Brimeto.SCS900.Data.ProData
{
    using Brimeto.SCS900.Data.DataManagement;

    /// <summary>The road engine's document: writes the job's road file.</summary>
    public static class ProDocument
    {
        public static void SaveRoadFile(string path)
        {
            (SCS900ShapeObjectDB.Instance.GetRoadDoc() as RoadDocument)?.SaveRoadFile(path);
        }
    }
}
