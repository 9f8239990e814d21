// Stand-in for the host application: a line of the job staked as an alignment, with its offsets and start station.
namespace Brimeto.SCS900.Framework.Data
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;

    /// <summary>
    /// A vertex of an alignment where a side slope turns: the square directions (towards the slope's
    /// side) of the segments before and after it.
    /// </summary>
    public class SlopeCorner
    {
        public SlopeCorner(double azimuth1, double azimuth2, bool isSlopeOutsideCorner)
        {
            Azimuth1 = azimuth1;
            Azimuth2 = azimuth2;
            IsSlopeOutsideCorner = isSlopeOutsideCorner;
        }

        public double Azimuth1 { get; }

        public double Azimuth2 { get; }

        public bool IsSlopeOutsideCorner { get; }

        /// <summary>The vertex of the line at the corner.</summary>
        public StationPoint CornerPt { get; set; }

        public double SmallAzimuth
        {
            get { return Math.Min(Azimuth1, Azimuth2); }
        }

        public double LargeAzimuth
        {
            get { return Math.Max(Azimuth1, Azimuth2); }
        }

        /// <summary>The direction half way between the two square directions.</summary>
        public double BisectorAzimuth
        {
            get { return NLMath.Mod2PI(Azimuth1 + NLMath.Mod2PI(Azimuth2 - Azimuth1 + Math.PI) / 2.0 - Math.PI / 2.0); }
        }
    }

    /// <summary>
    /// The alignment of a line: a horizontal offset (right positive), a vertical offset and a start
    /// station set by SetParameters; "ToOriginal" members work on the line itself.
    /// </summary>
    public partial class SCS900PolyAlignment
    {
        private double horizontalOffset;
        private double verticalOffset;
        private double startStation;
        private bool generateTangents = true;
        private bool parametersSet;
        private bool reversed;

        public bool Is2D
        {
            get { return AlignmentHas2DPoint(); }
        }

        public bool IsHClosed
        {
            get { return !IsOpened(); }
        }

        public new IGCAlignment OffsetPolyline
        {
            get { return horizontalOffset == 0.0 ? null : this; }
        }

        protected override double StartStation
        {
            get { return parametersSet ? startStation : base.StartStation; }
        }

        public bool SetParameters(double hOffset, double vOffset, double station, bool tangents)
        {
            if (NLConstants.IsMissingValue(hOffset) || NLConstants.IsMissingValue(vOffset) || NLConstants.IsMissingValue(station))
            {
                return false;
            }

            horizontalOffset = hOffset;
            verticalOffset = vOffset;
            startStation = station;
            generateTangents = tangents;
            parametersSet = true;
            return true;
        }

        public void GetParameters(out double hOffset, out double vOffset, out double station, out bool tangents)
        {
            hOffset = horizontalOffset;
            vOffset = verticalOffset;
            station = StartStation;
            tangents = generateTangents;
        }

        /// <summary>The location at the station, the alignment's offsets plus <paramref name="offset"/> from the line.</summary>
        public new bool GetOffsetLoc(StationPoint stationPoint, double offset, out NLLocation location, out double azimuth)
        {
            if (!base.GetOffsetLoc(stationPoint, horizontalOffset + offset, out location, out azimuth))
            {
                return false;
            }

            if (location.IsVerticalValid())
            {
                location.z += verticalOffset;
            }

            return true;
        }

        /// <summary>Station of the location and its offset from the offset line (right positive).</summary>
        public new bool GetStationOffsetOfPoint(NLLocation location, out StationPoint stationPoint, out double offset, bool allowBeyondEnds)
        {
            if (!base.GetStationOffsetOfPoint(location, out stationPoint, out offset, allowBeyondEnds))
            {
                return false;
            }

            offset -= horizontalOffset;
            return true;
        }

        /// <summary>Station of the location and its offset from the line itself.</summary>
        public bool GetGetStationOffsetToOriginal(NLLocation location, out StationPoint stationPoint, out double offset, bool allowBeyondEnds)
        {
            return base.GetStationOffsetOfPoint(location, out stationPoint, out offset, allowBeyondEnds);
        }

        public void GetStationAzimuth(double station, out double azimuth)
        {
            base.GetStationAzimuth(station, out azimuth);
        }

        public bool WhichSideOfAlignment(NLLocation location, out NLMath.SideType side)
        {
            side = NLMath.SideType.SideOfLine_Unknown;
            if (!GetStationOffsetOfPoint(location, out StationPoint stationPoint, out double offset, true))
            {
                return false;
            }

            side = offset < 0 ? NLMath.SideType.SideOfLine_Left : NLMath.SideType.SideOfLine_Right;
            return true;
        }

        /// <summary>Runs the line the other way: its end becomes station zero of the start station.</summary>
        public void ReversePolyline()
        {
            reversed = !reversed;
        }

        protected override List<NLLocation> Vertices()
        {
            List<NLLocation> vertices = base.Vertices();
            if (reversed)
            {
                vertices.Reverse();
            }

            return vertices;
        }

        /// <summary>True when the station is at an inner vertex where the line turns; the corner seen from the slope's side.</summary>
        public bool IsSlopeCorner(StationPoint stationPoint, SlopeDirectionType direction, out SlopeCorner corner)
        {
            corner = null;
            List<NLLocation> vertices = Vertices();
            if (stationPoint == null || vertices.Count < 3)
            {
                return false;
            }

            double station = StartStation;
            for (int i = 1; i < vertices.Count - 1; i++)
            {
                station += vertices[i - 1].Inverse(vertices[i]);
                if (Math.Abs(station - stationPoint.Station) >= 0.0005)
                {
                    continue;
                }

                double azimuthIn = vertices[i - 1].Azimuth(vertices[i]);
                double azimuthOut = vertices[i].Azimuth(vertices[i + 1]);
                double turn = NLMath.Mod2PI(azimuthOut - azimuthIn + Math.PI) - Math.PI;
                if (Math.Abs(turn) < 1e-9)
                {
                    return false;
                }

                bool left = direction == SlopeDirectionType.Left || direction == SlopeDirectionType.SlopeDirectionLeft
                    || direction == SlopeDirectionType.SLOPE_DIRECTION_LEFT || direction == SlopeDirectionType.daACC_SLOPETYPE_LEFT;
                double square = left ? -Math.PI / 2.0 : Math.PI / 2.0;

                // A line turning right has its outside corner on the left, and the other way round.
                corner = new SlopeCorner(NLMath.Mod2PI(azimuthIn + square), NLMath.Mod2PI(azimuthOut + square), left == turn > 0) { CornerPt = new StationPoint(vertices[i], station) };
                return true;
            }

            return false;
        }
    }
}
