/*
 * Builds one grid row for a horizontal alignment element and keeps that element's type. Each
 * helper adds, reads or writes a cell through the base-class methods, using a column constant from
 * KeyInRoadConstants as the key. A read or write on a field therefore addresses the same key that
 * field's Add helper used. Number formats come from the shared Formatters instance, and the radius
 * and length cells also carry a minimum validator at 0.0. The azimuth cell can show a tangent
 * marker through a value-to-string mapping that is added and removed in pairs.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class HalElementRow : BaseDynamicGridRow
    {
        /// <summary>
        /// Set once in the constructor and readonly afterwards, so a row keeps the element type it
        /// was created with.
        /// </summary>
        private readonly HalElementType _elementType;

        public HalElementType ElementType => _elementType;

        public HalElementRow(HalElementType elementType)
        {
            _elementType = elementType;
        }

        #region Station

        public void AddStationCell(double dStation)
        {
            AddDoubleCell(dStation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.StationFormat),
                KeyInRoadConstants.COL_HAL_STATION);
        }

        public double GetStationCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_STATION);
        }

        #endregion

        #region Northing, Easting

        public void AddNorthingEastingCells(double dNorthing, double dEasting)
        {
            // Defaults to editable cells.
            AddNorthingEastingCells(dNorthing, dEasting, false);            
        }

        public void AddNorthingEastingCells(double dNorthing, double dEasting, bool bIsReadonly)
        {
            // A CoordinateOrder of 1 adds the northing cell before the easting cell. Any other
            // value adds the easting cell first. The cell keys are the same either way, so the
            // getters and setters work for both orders.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                var northingCell = AddNorthingCell(dNorthing);
                var eastingCell = AddEastingCell(dEasting);

                // The flag is applied only when it is true. Editable cells keep whatever defaults
                // AddDoubleCell gives them. Read-only cells are also allowed an empty string
                // value.
                if (bIsReadonly)
                {
                    northingCell.IsReadOnly = bIsReadonly;
                    northingCell.IsEmptyStringValueAllowed = true;
                    eastingCell.IsReadOnly = bIsReadonly;
                    eastingCell.IsEmptyStringValueAllowed = true;
                }
            }
            else
            {
                var eastingCell = AddEastingCell(dEasting);
                var northingCell = AddNorthingCell(dNorthing);

                if (bIsReadonly)
                {
                    eastingCell.IsReadOnly = bIsReadonly;
                    eastingCell.IsEmptyStringValueAllowed = true;
                    northingCell.IsReadOnly = bIsReadonly;
                    northingCell.IsEmptyStringValueAllowed = true;
                }
            }
        }

        public DataGridDoubleTextBoxCell AddNorthingCell(double dNorthing)
        {
            return AddDoubleCell(dNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NorthingFormat),
                KeyInRoadConstants.COL_HAL_NORTHING);
        }

        public double GetNorthingCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_NORTHING);
        }

        public void SetNorthingCellValue(double dNorthing)
        {
            SetDoubleCellValue(KeyInRoadConstants.COL_HAL_NORTHING, dNorthing);
        }

        public DataGridDoubleTextBoxCell AddEastingCell(double dEasting)
        {
            return AddDoubleCell(dEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EastingFormat),
                KeyInRoadConstants.COL_HAL_EASTING);
        }

        public double GetEastingCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_EASTING);
        }

        public void SetEastingCellValue(double dEasting)
        {
            SetDoubleCellValue(KeyInRoadConstants.COL_HAL_EASTING, dEasting);
        }

        #endregion

        #region Azimuth

        public DataGridDoubleTextBoxCell AddAzimuthCell(double dAzimuth)
        {
            return AddDoubleCell(dAzimuth, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.AngularFormat),
                KeyInRoadConstants.COL_HAL_AZIMUTH);
        }

        public double GetAzimuthCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_AZIMUTH);
        }

        //Tangent
        public bool IsAzimuthCellTangentValue()
        {
            var cell = GetDoubleCell(KeyInRoadConstants.COL_HAL_AZIMUTH);

            // Compares the cell's string form with the localized tangent label rather than
            // checking a number. If no azimuth cell exists, the result is false.
            return cell != null && cell.ToSmartString().Equals(SCS900Strings.Lbl_Tangent);
        }

        /// <summary>
        /// With bSetCellValue false, the stored number is left alone and only the mapping from
        /// dTangentValue to the tangent marker is registered. The cell then reads as tangent only
        /// when its value already equals dTangentValue.
        /// </summary>
        public void SetAzimuthTangentValue(double dTangentValue,bool bSetCellValue)
        {
            if (bSetCellValue)
            {
                SetDoubleCellValue(KeyInRoadConstants.COL_HAL_AZIMUTH, dTangentValue);
            }

            AddDoubleStringMapping(KeyInRoadConstants.COL_HAL_AZIMUTH, dTangentValue, KeyInRoadConstants.TANGENT);
        }

        public void RemoveAzimuthTangentValue()
        {
            // The tangent check must run before the mapping is removed. Once the mapping is gone,
            // the cell's text no longer matches the tangent label, and the value would not be
            // reset to NLConstants.MissingValue.
            if (IsAzimuthCellTangentValue())
            {
                // Reset the value.
                SetDoubleCellValue(KeyInRoadConstants.COL_HAL_AZIMUTH, NLConstants.MissingValue);
            }

            RemoveDoubleStringMapping(KeyInRoadConstants.COL_HAL_AZIMUTH, KeyInRoadConstants.TANGENT);
        }

        #endregion

        #region Direction

        public void AddDirectionCell(CurveDirection eDirection)
        {
            // Adds the combo cell with no selection-changed handler.
            AddDirectionCell(eDirection, null);
        }

        public void AddDirectionCell(CurveDirection eDirection, DataGridComboBoxSelectItemChangedEventHandler handler)
        {
            // The enum's integer value is the key into CurveDirections. GetDirectionCellValue
            // reverses this by casting the selected item's Key back to CurveDirection.
            AddComboBoxCell(KeyInRoadConstants.CurveDirections.GetByKey((int) eDirection),
                KeyInRoadConstants.CurveDirections, handler, KeyInRoadConstants.COL_HAL_DIRECTION);
        }

        public void SetDirectionCellValue(CurveDirection eDirection)
        {
            SetComboBoxCellValue(KeyInRoadConstants.COL_HAL_DIRECTION,
                KeyInRoadConstants.CurveDirections.GetByKey((int) eDirection));
        }

        public CurveDirection GetDirectionCellValue()
        {
            // Assumes the combo cell holds a selected item. Its integer Key is cast straight back
            // to the enum.
            return (CurveDirection) GetComboCellValue(KeyInRoadConstants.COL_HAL_DIRECTION).Key;
        }

        #endregion

        #region Radius

        public void AddRadiusCell(double dRadius)
        {
            // Passes a null handler, so edits to the radius raise no callback from this row.
            AddRadiusCell(dRadius, null);
        }

        public void AddRadiusCell(double dRadius, DataGridDoubleTextBoxValueChangedEventHandler handler)
        {
	        // A handler can be supplied so the caller reacts when the radius is edited. The value
	        // is checked by a minimum validator built with 0.0 and false.
	        AddDoubleCell(dRadius,
		        Formatters.Instance.GetDoubleFormatter(
			        DoubleFormatTypes.DistanceFormat,
			        new MinValidator<double>(0.0, false)),
		        handler, KeyInRoadConstants.COL_HAL_RADIUS);
        }

        public double GetRadiusCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_RADIUS);
        }

        public void SetRadiusCellValue(double dRadius)
        {
            SetDoubleCellValue(KeyInRoadConstants.COL_HAL_RADIUS, dRadius);
        }

        #endregion

        #region Length

        public void AddLengthCell(double dLength)
        {
	        // Uses the same distance format and 0.0 minimum validator as the radius cell, but
	        // there is no overload that takes a change handler.
	        AddDoubleCell(dLength, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceFormat,
		        new MinValidator<double>(0.0, false)
	        ), KeyInRoadConstants.COL_HAL_LENGTH);
        }

        public double GetLengthCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_LENGTH);
        }

        #endregion

        #region Spiral

        public void AddSpiralInCell(double dSpiralIn)
        {
            // Spiral lengths use the distance format without the minimum validator that radius and
            // length get.
            AddDoubleCell(dSpiralIn, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceFormat),
                KeyInRoadConstants.COL_HAL_SPIRAL_IN);
        }

        public double GetSpiralInCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_SPIRAL_IN);
        }

        public void AddSpiralOutCell(double dSpiralOut)
        {
            // Mirrors the spiral-in cell under its own column key, so the two spiral values are
            // read independently.
            AddDoubleCell(dSpiralOut, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceFormat),
                KeyInRoadConstants.COL_HAL_SPIRAL_OUT);
        }

        public double GetSpiralOutCellValue()
        {
            return GetDoubleCellValue(KeyInRoadConstants.COL_HAL_SPIRAL_OUT);
        }

        #endregion
    }
}
