using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Row for ValElement feature
    /// </summary>
    public class ValElementRow : Brimeto.SCS900.UI.BaseDynamicGridRow
    {
        /// <summary>
        /// Gets Element Type
        /// </summary>
        public ValElementType ElementType
        {
            get
            {
                return _elementType;
            }
        }
        private readonly ValElementType _elementType;

        /// <summary>
        /// Initializes a new instance of the ValElementRow class
        /// </summary>
        /// <param name="elementType">element Type</param>
        public ValElementRow(ValElementType elementType)
        {
            // The element type is fixed when the row is built and cannot change afterwards,
            // because the field is readonly.
            _elementType = elementType;
        }

        /// <summary>
        /// Add station to row
        /// </summary>
        /// <param name="dStation">station</param>
        public void AddStationCell(double dStation)
        {
            // Each cell is registered under a column constant, and the matching Get and Set
            // methods look it up by that same constant, so the key here and in GetStationCellValue
            // and SetStationCellValue must stay identical.
            base.AddDoubleCell(dStation,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ZERO_FORMAT), KeyInRoadConstants.COL_VAL_STATION);
        }

        /// <summary>
        /// Add station to row
        /// </summary>
        /// <param name="dStation">station</param>
        /// <param name="handler">event handler </param>
        public void AddStationCell(double dStation, Brimeto.SCS900.UI.DataGridDoubleTextBoxValueChangedEventHandler handler)
        {
            // This overload must use the same ZERO_FORMAT formatter as the one without a handler,
            // so the station shows the same way whether or not a change handler is attached.
            base.AddDoubleCell(dStation,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ZERO_FORMAT), handler, KeyInRoadConstants.COL_VAL_STATION);
        }

        /// <summary>
        /// Gets station cell value from row
        /// </summary>
        /// <returns>station value</returns>
        public double GetStationCellValue()
        {
            return base.GetDoubleCellValue(KeyInRoadConstants.COL_VAL_STATION);
        }

        /// <summary>
        /// Set station cell value
        /// </summary>
        /// <param name="dStation">station</param>
        public void SetStationCellValue(double dStation)
        {
            // Station is the only column with a setter, so it is the only value that can be
            // changed from code after the cell is added.
            base.SetDoubleCellValue(KeyInRoadConstants.COL_VAL_STATION, dStation);
        }

        /// <summary>
        /// Add elevation to row
        /// </summary>
        /// <param name="dElevation">elevation</param>
        public void AddElevationCell(double dElevation)
        {
            base.AddDoubleCell(dElevation,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TWO_DIGIT_FORMAT), KeyInRoadConstants.COL_VAL_ELEVATION);
        }

        /// <summary>
        /// Add elevation to row
        /// </summary>
        /// <param name="dElevation">elevation</param>
        /// <param name="handler">event handler</param>
        public void AddElevationCell(double dElevation, Brimeto.SCS900.UI.DataGridDoubleTextBoxValueChangedEventHandler handler)
        {
            // As with station, both elevation overloads must share the TWO_DIGIT_FORMAT formatter
            // so the displayed precision does not depend on whether a handler is given.
            base.AddDoubleCell(dElevation,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TWO_DIGIT_FORMAT), handler, KeyInRoadConstants.COL_VAL_ELEVATION);
        }

        /// <summary>
        /// Gets elevation cell value
        /// </summary>
        /// <returns>elevation value</returns>
        public double GetElevationCellValue()
        {
            return base.GetDoubleCellValue(KeyInRoadConstants.COL_VAL_ELEVATION);
        }

        /// <summary>
        /// Add radius cell
        /// </summary>
        /// <param name="dRadius">radius</param>
        public void AddRadiusCell(double dRadius)
        {
            // Radius, length and both curve-length cells are the only ones given a MinValidator
            // with a lower bound of 0; station and elevation carry no such check, so negative
            // values can still be keyed in there. The effect of the false flag is decided inside
            // MinValidator.
            base.AddDoubleCell(dRadius,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_WITH_UNIT_FORMAT,
                    new MinValidator<double>(0, false)), KeyInRoadConstants.COL_VAL_RADIUS);
        }

        /// <summary>
        /// gets Radius cell value
        /// </summary>
        /// <returns>radius value</returns>
        public double GetRadiusCellValue()
        {
            return base.GetDoubleCellValue(KeyInRoadConstants.COL_VAL_RADIUS);
        }

        /// <summary>
        /// Add length cell
        /// </summary>
        /// <param name="dLength">length</param>
        public void AddLengthCell(double dLength)
        {
            // Length uses the same unit formatter and minimum of 0 as radius. Keep the four
            // validated columns in step if the lower bound changes.
            base.AddDoubleCell(dLength,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_WITH_UNIT_FORMAT,
                    new MinValidator<double>(0, false)), KeyInRoadConstants.COL_VAL_LENGTH);
        }

        /// <summary>
        /// Gets Length cell value
        /// </summary>
        /// <returns>length value</returns>
        public double GetLengthCellValue()
        {
            return base.GetDoubleCellValue(KeyInRoadConstants.COL_VAL_LENGTH);
        }

        /// <summary>
        /// Add approach curve length cell
        /// </summary>
        /// <param name="dLength">curve length</param>
        public void AddApproachCurveLengthCell(double dLength)
        {
            // The approach curve length is validated the same way as the element length.
            base.AddDoubleCell(dLength,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_WITH_UNIT_FORMAT,
                    new MinValidator<double>(0, false)), KeyInRoadConstants.COL_VAL_APPROACH_CURVE_LENGTH);
        }

        /// <summary>
        /// Gets approach length cell value
        /// </summary>
        /// <returns>approach length</returns>
        public double GetApproachCurveLengthCellValue()
        {
            return base.GetDoubleCellValue(KeyInRoadConstants.COL_VAL_APPROACH_CURVE_LENGTH);
        }

        /// <summary>
        /// Add departure curve length cell
        /// </summary>
        /// <param name="dLength">curve length</param>
        public void AddDepartureCurveLengthCell(double dLength)
        {
            // The departure curve length mirrors the approach curve length cell and differs only
            // in its column key.
            base.AddDoubleCell(dLength,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_WITH_UNIT_FORMAT,
                    new MinValidator<double>(0, false)), KeyInRoadConstants.COL_VAL_DEPARTURE_CURVE_LENGTH);
        }

        /// <summary>
        /// Gets departure length cell value
        /// </summary>
        /// <returns>departure length</returns>
        public double GetDepartureCurveLengthCellValue()
        {
            return base.GetDoubleCellValue(KeyInRoadConstants.COL_VAL_DEPARTURE_CURVE_LENGTH);
        }
    }
}
