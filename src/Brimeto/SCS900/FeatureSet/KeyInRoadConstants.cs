namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.Notelib.PlatformSpecific;
    using Brimeto.Notelib.Units;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.Resources.Strings;
    using Brimeto.Notelib;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// Constants used by key in road feature
    /// </summary>
    public static class KeyInRoadConstants
    {
        /// <summary>
        /// The default name for horizontal alignment.
        /// </summary>
        public static readonly string DEFAULT_HAL_NAME = "";
        /// <summary>
        /// The default name for vertical alignment.
        /// </summary>
        public static readonly string DEFAULT_VAL_NAME = "";
        /// <summary>
        /// Tangent
        /// </summary>
        public static readonly string TANGENT = "";
        /// <summary>
        /// The segment types available for horizontal alignment
        /// </summary>
        public static readonly EntryItemList<int> HalSegmentTypes = new EntryItemList<int>();
        /// <summary>
        /// The segment type available for horizontal PI
        /// </summary>
        public static readonly EntryItemList<int> HalPITypes = new EntryItemList<int>();
        /// <summary>
        /// The direction types for curve.
        /// </summary>
        public static readonly EntryItemList<int> CurveDirections = new EntryItemList<int>();
        /// <summary>
        /// The segment types for vertical alignment
        /// </summary>
        public static readonly EntryItemList<int> ValSegmentTypes = new EntryItemList<int>();
        /// <summary>
        /// The selectable segment types for hal
        /// </summary>
        public static readonly EntryItemList<int> HalSegmentSelectableTypes = new EntryItemList<int>();
        /// <summary>
        /// The selectable segment types for hal pi
        /// </summary>
        public static readonly EntryItemList<int> HalPISegmentSelectableTypes = new EntryItemList<int>();
        /// <summary>
        /// The selectable segment types for val with parabola length.
        /// </summary>
        public static readonly EntryItemList<int> ValSegmentSelectableTypesWithParabolaLength = new EntryItemList<int>();
        /// <summary>
        /// The selectable segment type for val with parabola radius.
        /// </summary>
        public static readonly EntryItemList<int> ValSegmentSelectableTypesWithParabolaRadius = new EntryItemList<int>();

        /// <summary>
        /// The column header for type
        /// </summary>
        public static readonly NLSmartString COL_HAL_TYPE = SCS900Strings.Col_Type;
        /// <summary>
        /// The column header for azimuth
        /// </summary>
        public static NLSmartString COL_HAL_AZIMUTH = SCS900Strings.Col_AzimuthN;
        /// <summary>
        /// The column header for length
        /// </summary>
        public static readonly NLSmartString COL_HAL_LENGTH = SCS900Strings.Col_Length;
        /// <summary>
        /// The column header for station
        /// </summary>
        public static readonly NLSmartString COL_HAL_STATION = SCS900Strings.Col_Station;
        /// <summary>
        /// The column header for northing
        /// </summary>
        public static readonly NLSmartString COL_HAL_NORTHING = SCS900Strings.Column_Northing;
        /// <summary>
        /// The column header for easthing
        /// </summary>
        public static readonly NLSmartString COL_HAL_EASTING = SCS900Strings.Col_Easting;
        /// <summary>
        /// The column header for direction
        /// </summary>
        public static readonly NLSmartString COL_HAL_DIRECTION = SCS900Strings.Col_Direction;
        /// <summary>
        /// The column header for radius
        /// </summary>
        public static readonly NLSmartString COL_HAL_RADIUS = SCS900Strings.Col_Radius;
        /// <summary>
        /// The column header for spiral in
        /// </summary>
        public static readonly NLSmartString COL_HAL_SPIRAL_IN = SCS900Strings.Col_SpiralIn;
        /// <summary>
        /// The column header for spiral out
        /// </summary>
        public static readonly NLSmartString COL_HAL_SPIRAL_OUT = SCS900Strings.Col_SpiralOut;
        /// <summary>
        /// The column header for val type
        /// </summary>
        public static readonly NLSmartString COL_VAL_TYPE = SCS900Strings.Col_Type;
        /// <summary>
        /// The column header for val station
        /// </summary>
        public static readonly NLSmartString COL_VAL_STATION = SCS900Strings.Col_StationVPI;
        /// <summary>
        /// The column header for val elevation
        /// </summary>
        public static readonly NLSmartString COL_VAL_ELEVATION = SCS900Strings.Column_Elevation;
        /// <summary>
        /// The column header for val radius
        /// </summary>
        public static readonly NLSmartString COL_VAL_RADIUS = SCS900Strings.Col_Radius;
        /// <summary>
        /// The column header for val length
        /// </summary>
        public static readonly NLSmartString COL_VAL_LENGTH = SCS900Strings.Col_Length;
        /// <summary>
        /// The column header for Approach Curve Length
        /// </summary>
        public static readonly NLSmartString COL_VAL_APPROACH_CURVE_LENGTH = SCS900Strings.Col_ApproachCurveLength;
        /// <summary>
        /// The column header for Departure Curve Length
        /// </summary>
        public static readonly NLSmartString COL_VAL_DEPARTURE_CURVE_LENGTH = SCS900Strings.Col_DepartureCurveLength;
        /// <summary>
        /// The column selected in the vertical alignment table
        /// </summary>
        public static readonly NLSmartString TBL_SELECT_CELL = SCS900Strings.Col_StationVPI;
        /// <summary>
        /// Initialize static memmber
        /// </summary>
        static KeyInRoadConstants()
        {
            // HAL segment types
            HalSegmentTypes.Add(0, SCS900Strings.Lbl_POB);
            HalSegmentTypes.Add(1, SCS900Strings.Lbl_Arc);
            HalSegmentTypes.Add(2, SCS900Strings.Lbl_Line);
            HalSegmentTypes.Add(3, SCS900Strings.Lbl_SpiralIn);
            HalSegmentTypes.Add(4, SCS900Strings.Lbl_SpiralOut);
            HalSegmentTypes.Add(5, SCS900Strings.Lbl_CombiningSpiral);
            HalSegmentTypes.Add(255, SCS900Strings.Lbl_Empty);

            // HAL PI types
            HalPITypes.Add(0, SCS900Strings.Lbl_POB);
            HalPITypes.Add(1, SCS900Strings.Lbl_Arc);
            HalPITypes.Add(2, SCS900Strings.Lbl_Line);
            HalPITypes.Add(8, SCS900Strings.Lbl_Spiral);
            HalPITypes.Add(255, SCS900Strings.Lbl_Empty);

            // Direction types
            CurveDirections.Add(0, SCS900Strings.Value_LeftOfLine);
            CurveDirections.Add(1, SCS900Strings.Value_RightOfLine);

            // HAL selectable segment types
            HalSegmentSelectableTypes.Add(HalSegmentTypes.GetByKey(1));
            HalSegmentSelectableTypes.Add(HalSegmentTypes.GetByKey(2));
            HalSegmentSelectableTypes.Add(HalSegmentTypes.GetByKey(3));
            HalSegmentSelectableTypes.Add(HalSegmentTypes.GetByKey(4));
            HalSegmentSelectableTypes.Add(HalSegmentTypes.GetByKey(5));

            // HAL PI selectable segment types
            HalPISegmentSelectableTypes.Add(HalPITypes.GetByKey(1));
            HalPISegmentSelectableTypes.Add(HalPITypes.GetByKey(2));
            HalPISegmentSelectableTypes.Add(HalPITypes.GetByKey(8));

            // VAL segment types
            ValSegmentTypes.Add(0, SCS900Strings.Lbl_POB);
            ValSegmentTypes.Add(1, SCS900Strings.Lbl_VerticalArc);
            ValSegmentTypes.Add(2, SCS900Strings.Lbl_GradeBreak);
            ValSegmentTypes.Add(3, SCS900Strings.Lbl_SymmetricalVerticalCurve);
            ValSegmentTypes.Add(4, SCS900Strings.Lbl_SymmetricalVerticalCurve);
            ValSegmentTypes.Add(5, SCS900Strings.Lbl_AsymmetricalVerticalCurve);
            ValSegmentTypes.Add(255, SCS900Strings.Lbl_Empty);

            // VAL selectable segment types with parabola length
            ValSegmentSelectableTypesWithParabolaLength.Add(ValSegmentTypes.GetByKey(1));
            ValSegmentSelectableTypesWithParabolaLength.Add(ValSegmentTypes.GetByKey(2));
            ValSegmentSelectableTypesWithParabolaLength.Add(ValSegmentTypes.GetByKey(3));
            ValSegmentSelectableTypesWithParabolaLength.Add(ValSegmentTypes.GetByKey(5));

            // VAL selectable segement types with parabola radius
            ValSegmentSelectableTypesWithParabolaRadius.Add(ValSegmentTypes.GetByKey(1));
            ValSegmentSelectableTypesWithParabolaRadius.Add(ValSegmentTypes.GetByKey(2));
            ValSegmentSelectableTypesWithParabolaRadius.Add(ValSegmentTypes.GetByKey(4));
            ValSegmentSelectableTypesWithParabolaRadius.Add(ValSegmentTypes.GetByKey(5));
        }

        public static void SetAzimuthHeader(AzimuthFormats eAzimuthFormat)
        {
            if (eAzimuthFormat == AzimuthFormats.North)
                COL_HAL_AZIMUTH = SCS900Strings.Col_AzimuthN;
            else
                COL_HAL_AZIMUTH = SCS900Strings.Col_AzimuthS;
        }
    }
}
