using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Vertical alignment table that maintains all the vertical alignment data.
    /// </summary>
    public class ValElementTable : BaseElementTable<IValElement>
    {
        #region Private class members

        private ValSymParabolaMethods m_curveMethod;
        private EventHandler m_event;
        private bool m_bShouldProcessEmptyTableDataEvent = false;

        #endregion

        #region Public interfaces

        /// <summary>
        /// A build-in event handler that notifies user when they change data in an empty table (table only contains start point)
        /// </summary>
        public event EventHandler EmptyTableDataEdited
        {
            add
            {
                lock (this)
                {
                    m_event += value;
                }
            }
            remove
            {
                lock (this)
                {
                    m_event -= value;
                }
            }
        }

        /// <summary>
        /// Returns true if we should process the event when user edits an empty table. Note the flag is set to false after an event is triggered
        /// </summary>
        public bool ShouldProcessEmptyTableDataEvent
        {
            get { return m_bShouldProcessEmptyTableDataEvent; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="eSymParabolaMethod">The symmetrical vertical curve method.</param>
        public ValElementTable(ValSymParabolaMethods eSymParabolaMethod)
            : base(5, KeyInRoadConstants.TBL_SELECT_CELL)
        {
            m_curveMethod = eSymParabolaMethod;
            Init();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the table.
        /// </summary>
        public void Init()
        {
            RemoveAll();
            m_bShouldProcessEmptyTableDataEvent = true;
            AddElement(GetDefaultElementRow(ValElementType.GradeBreak));
            AddElement(GetDefaultElementRow(ValElementType.Empty));
        }

        /// <summary>
        /// Deletes an element at a certain row. We re-write this function to not allow users to delete the start point or the end station.
        /// </summary>
        /// <param name="iRowNum">The row index.</param>
        /// <returns>True if succeed. False otherwise.</returns>
        public override bool DeleteElementAt(int iRowNum)
        {
            if (iRowNum == 0 || iRowNum == DataTable.Rows.Count - 1)
            {
                return false;
            }

            return base.DeleteElementAt(iRowNum);
        }

        /// <summary>
        /// Handles the empty table data changed event - remove the flag
        /// </summary>
        /// <param name="element">The element to add.</param>
        /// <returns>True if succeed. False otherwise.</returns>
        public override bool AddElement(IValElement element)
        {
            if (!base.AddElement(element))
            {
                return false;
            }

            // end station added, luck edit anymore
            if (DataTable.Rows.Count == 3)
            {
                m_bShouldProcessEmptyTableDataEvent = false;
            }

            return true;
        }

        /// <summary>
        /// Inserts an empty element at the specified row
        /// </summary>
        /// <param name="iRowNum">The row index.</param>
        /// <returns>True if succeed. False otherwise.</returns>
        public bool InsertEmptyElementAt(int iRowNum)
        {
            if (iRowNum == 0)
            {
                return false;
            }
            return InsertElementRowAt(iRowNum, GetDefaultElementRow(ValElementType.Empty));
        }

        /// <summary>
        /// Sets the start station to a new value and update other element station according to the offset. Used when user changes the start station manually.
        /// </summary>
        /// <param name="dStation">The new start station.</param>
        public void SetStartStation(double dStation)
        {
            ValElementRow rowStartPoint = GetRowAt(0) as ValElementRow;
            if (rowStartPoint == null || rowStartPoint.ElementType != ValElementType.GradeBreak)
            {
                return;
            }

            double dOffset = dStation - rowStartPoint.GetStationCellValue();
            rowStartPoint.SetStationCellValue(dStation);

            for (int iRow = 1; iRow < DataTable.Rows.Count; ++iRow)
            {
                ValElementRow curRow = GetRowAt(iRow) as ValElementRow;
                if (curRow.ElementType == ValElementType.Empty)
                    continue;

                curRow.SetStationCellValue(curRow.GetStationCellValue() + dOffset);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates a new element with a default value according to the type.
        /// </summary>
        /// <param name="e">The element type.</param>
        /// <returns>A element with a default value according to <paramref name="e"/>.</returns>
        private IValElement GetDefaultElementRow(ValElementType e)
        {
            IValElement element = null;
            switch (e)
            {
                case ValElementType.GradeBreak:
                    element = new ValPOBElement(0, 0);
                    break;
                case ValElementType.Empty:
                    element = new ValEmptyElement();
                    break;
                case ValElementType.Arc:
                    element = new ValPIArc(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue);
                    break;
                case ValElementType.GradeBreakPoint:
                    element = new ValPIGradeBreak(NLConstants.MissingValue, NLConstants.MissingValue);
                    break;
                case ValElementType.SymParabolaWithLength:
                    element = new ValPISymParabolaWithLength(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue);
                    break;
                case ValElementType.SymParabolaWithRadius:
                    element = new ValPISymParabolaWithRadius(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue);
                    break;
                case ValElementType.AsymParabola:
                    element = new ValPIAsymParabola(NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue, NLConstants.MissingValue);
                    break;
            };

            return element;
        }

        /// <summary>
        /// Given a row, returns the element data associated with it.
        /// </summary>
        /// <param name="gridRow">The row.</param>
        /// <returns>The element data in this row.</returns>
        protected override IValElement GetElement(IDynamicGridRow gridRow)
        {
            ValElementRow row = gridRow as ValElementRow;
            if (row == null)
            {
                return null;
            }

            ValElementType e = row.ElementType;
            if (e == ValElementType.Empty)
            {
                return new ValEmptyElement();
            }

            IValElement element = null;
            switch (e)
            {
                case ValElementType.GradeBreak:
                    element = new ValPOBElement(row.GetStationCellValue(), row.GetElevationCellValue());
                    break;
                case ValElementType.Arc:
                    element = new ValPIArc(row.GetStationCellValue(), row.GetElevationCellValue(),
                        row.GetRadiusCellValue());
                    break;
                case ValElementType.GradeBreakPoint:
                    element = new ValPIGradeBreak(row.GetStationCellValue(), row.GetElevationCellValue());
                    break;
                case ValElementType.SymParabolaWithLength:
                    element = new ValPISymParabolaWithLength(row.GetStationCellValue(), row.GetElevationCellValue(),
                        row.GetLengthCellValue());
                    break;
                case ValElementType.SymParabolaWithRadius:
                    element = new ValPISymParabolaWithRadius(row.GetStationCellValue(), row.GetElevationCellValue(),
                        row.GetRadiusCellValue());
                    break;
                case ValElementType.AsymParabola:
                    element = new ValPIAsymParabola(row.GetStationCellValue(), row.GetElevationCellValue(),
                        row.GetApproachCurveLengthCellValue(), row.GetDepartureCurveLengthCellValue());
                    break;
            }

            return element;
        }

        /// <summary>
        /// Determines if we need to do data validation on the current cell.
        /// </summary>
        /// <param name="iOldRow">Old row index.</param>
        /// <param name="iOldCol">Old column index.</param>
        /// <param name="iNewRow">New row index.</param>
        /// <param name="iNewCol">New column index.</param>
        /// <returns>True if we need to do validation. False otherwise</returns>
        protected bool ShouldValidateCurrentCell(int iOldRow, int iOldCol, int iNewRow, int iNewCol)
        {
            return (iOldRow != iNewRow);
        }

        /// <summary>
        /// Creates a row from element data.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The grid row created.</returns>
        protected override IDynamicGridRow CreateElementRow(IValElement element)
        {
            ValElementRow row = null;

            NLSmartString strType = KeyInRoadConstants.ValSegmentTypes.GetByKey((int)element.Type).ToSmartString();
            ValSymParabolaMethods symParabolaMethod = m_curveMethod;
            EntryItemList<int> selectableListForGrid = null;
            if (symParabolaMethod == ValSymParabolaMethods.Length)
            {
                selectableListForGrid = KeyInRoadConstants.ValSegmentSelectableTypesWithParabolaLength;
            }
            else
            {
                selectableListForGrid = KeyInRoadConstants.ValSegmentSelectableTypesWithParabolaRadius;
            }

            switch (element.Type)
            {
                case ValElementType.GradeBreak:
                    row = new ValElementRow(element.Type);
                    ValPOBElement gradeBreakElement = (ValPOBElement)element;
                    row.AddReadonlyCell(strType, KeyInRoadConstants.COL_VAL_TYPE);
                    row.AddStationCell(gradeBreakElement.Station, new DataGridDoubleTextBoxValueChangedEventHandler(OnStationValueChanged));
                    row.AddElevationCell(gradeBreakElement.Elevation, new DataGridDoubleTextBoxValueChangedEventHandler(OnElevationValueChanged));
                    row.AddEmptyCell();     // for L case
                    row.AddEmptyCell();     // for K value
                    break;

                case ValElementType.Empty:
                    row = new ValElementRow(element.Type);
                    row.AddComboBoxCell(KeyInRoadConstants.ValSegmentTypes.GetByKey(((int)element.Type)), selectableListForGrid, new DataGridComboBoxSelectItemChangedEventHandler(OnComboBoxTypeChanged), KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddReadonlyCell(strType);
                    row.AddReadonlyCell(strType);
                    row.AddReadonlyCell(strType);
                    row.AddReadonlyCell(strType);
                    break;

                case ValElementType.Arc:
                    row = new ValElementRow(element.Type);
                    ValPIArc arcElement = (ValPIArc)element;
                    row.AddComboBoxCell(KeyInRoadConstants.ValSegmentTypes.GetByKey(((int)element.Type)), selectableListForGrid, new DataGridComboBoxSelectItemChangedEventHandler(OnComboBoxTypeChanged), SCS900Strings.Lbl_Arc, KeyInRoadConstants.COL_VAL_TYPE);
                    row.AddStationCell(arcElement.Station);
                    row.AddElevationCell(arcElement.Elevation);
                    row.AddRadiusCell(arcElement.Radius);
                    row.AddEmptyCell();     // for `K' value, arc has no `K' value. so just left empty here.
                    break;

                case ValElementType.GradeBreakPoint:
                    row = new ValElementRow(element.Type);
                    ValPIGradeBreak gradeBreakPointElement = (ValPIGradeBreak)element;
                    row.AddComboBoxCell(KeyInRoadConstants.ValSegmentTypes.GetByKey(((int)element.Type)), selectableListForGrid, new DataGridComboBoxSelectItemChangedEventHandler(OnComboBoxTypeChanged), KeyInRoadConstants.COL_VAL_TYPE);
                    row.AddStationCell(gradeBreakPointElement.Station);
                    row.AddElevationCell(gradeBreakPointElement.Elevation);
                    row.AddEmptyCell();     // for `L' case, grade break point has no `L' value.
                    row.AddEmptyCell();     // for `K' value, grade break point has no `K' value.
                    break;

                case ValElementType.SymParabolaWithLength:
                    row = new ValElementRow(element.Type);
                    ValPISymParabolaWithLength lengthElement = (ValPISymParabolaWithLength)element;
                    row.AddComboBoxCell(KeyInRoadConstants.ValSegmentTypes.GetByKey(((int)element.Type)), selectableListForGrid, new DataGridComboBoxSelectItemChangedEventHandler(OnComboBoxTypeChanged), SCS900Strings.Lbl_SymmetricalVerticalCurveAbbr, KeyInRoadConstants.COL_VAL_TYPE);
                    row.AddStationCell(lengthElement.Station);
                    row.AddElevationCell(lengthElement.Elevation);
                    row.AddLengthCell(lengthElement.Length);
                    row.AddEmptyCell();     // leave  `K' value empty, will calculate `K' value later.
                    break;

                case ValElementType.SymParabolaWithRadius:
                    row = new ValElementRow(element.Type);
                    ValPISymParabolaWithRadius radiusElement = (ValPISymParabolaWithRadius)element;
                    row.AddComboBoxCell(KeyInRoadConstants.ValSegmentTypes.GetByKey(((int)element.Type)), selectableListForGrid, new DataGridComboBoxSelectItemChangedEventHandler(OnComboBoxTypeChanged), SCS900Strings.Lbl_SymmetricalVerticalCurveAbbr, KeyInRoadConstants.COL_VAL_TYPE);
                    row.AddStationCell(radiusElement.Station);
                    row.AddElevationCell(radiusElement.Elevation);
                    row.AddRadiusCell(radiusElement.Radius);
                    row.AddEmptyCell();     // leave `K' empty, will calculate `K' value later.
                    break;

                case ValElementType.AsymParabola:
                    row = new ValElementRow(element.Type);
                    ValPIAsymParabola asymmParaElement = (ValPIAsymParabola)element;
                    row.AddComboBoxCell(KeyInRoadConstants.ValSegmentTypes.GetByKey(((int)element.Type)), selectableListForGrid, new DataGridComboBoxSelectItemChangedEventHandler(OnComboBoxTypeChanged), SCS900Strings.Lbl_AsymmetricalVerticalCurveAbbr, KeyInRoadConstants.COL_VAL_TYPE);
                    row.AddStationCell(asymmParaElement.Station);
                    row.AddElevationCell(asymmParaElement.Elevation);
                    row.AddApproachCurveLengthCell(asymmParaElement.ApproachCurveLength);
                    row.AddDepartureCurveLengthCell(asymmParaElement.DepartureCurveLength);
                    break;
            }
            return row;
        }

        /// <summary>
        /// Callback when we changed the current element type.
        /// </summary>
        /// <param name="e">The cell changed.</param>
        /// <param name="iRowIndex">The row index.</param>
        /// <param name="iColumnIndex">The column index.</param>
        private void OnComboBoxTypeChanged(DataGridComboBoxCell e, int iRowIndex, int iColumnIndex)
        {
            ValElementType elementType = (ValElementType)e.CurrentValue.Key;

            if (elementType == ValElementType.Empty)
            {
                return;
            }

            if (iRowIndex == DataTable.Rows.Count - 1)
            {
                // the last row stays empty, the new element goes in front of it
                e.CurrentValue = KeyInRoadConstants.ValSegmentTypes.GetByKey((int)ValElementType.Empty);
                InsertElementRowAt(DataTable.Rows.Count - 1, GetDefaultElementRow(elementType));
                return;
            }

            ChangeElementRowAt(iRowIndex, GetDefaultElementRow(elementType));
        }

        /// <summary>
        /// Returns true if there's no element.
        /// </summary>
        /// <returns>True if the whole alignment is empty. False otherwise.</returns>
        public bool IsEmptyAlignment()
        {
            return DataTable.Rows.Count == 2;
        }

        /// <summary>
        /// Returns true if the table contains grade break at the end (used when new alignment is defined)
        /// </summary>
        /// <returns>True if the table contais grade break point at the end.</returns>
        public bool ContainsGradeBreakAtTheEnd()
        {
            if (DataTable.Rows.Count >= 3)
            {
                // the last second item is the last control point
                ValElementRow lastControlRow = GetRowAt(DataTable.Rows.Count - 2) as ValElementRow;

                return (lastControlRow.ElementType == ValElementType.GradeBreakPoint);
            }

            return false;
        }

        /// <summary>
        /// Fire the event when station/elevation value changed
        /// </summary>
        private void FireEmptyTableDataChangedEvent()
        {
            EventHandler tmp = m_event;
            if (tmp != null)
            {
                tmp(null, null);
            }

            // user may have modified the table multiple times but we want the event to be triggered at most once
            m_bShouldProcessEmptyTableDataEvent = false;
        }

        /// <summary>
        /// Called on the changing event of station - It only fires the event when empty table data is changed first time
        /// </summary>
        /// <param name="e">Event object</param>
        /// <param name="iRowIndex">Row index</param>
        /// <param name="iColIndex">Col index</param>
        private void OnStationValueChanged(DataGridDoubleTextBoxCell e, int iRowIndex, int iColIndex)
        {
            ValElementRow currentControlPointRow = GetRowAt(iRowIndex) as ValElementRow;
            if (currentControlPointRow.ElementType != ValElementType.GradeBreak)
            {
                return;
            }

            if (m_bShouldProcessEmptyTableDataEvent)
            {
                FireEmptyTableDataChangedEvent();
            }
        }

        /// <summary>
        /// Called on the changing event of elevation - It only fires the event when empty table data is changed first time
        /// </summary>
        /// <param name="e">Event object</param>
        /// <param name="iRowIndex">Row index</param>
        /// <param name="iColIndex">Col index</param>
        private void OnElevationValueChanged(DataGridDoubleTextBoxCell e, int iRowIndex, int iColIndex)
        {
            ValElementRow currentControlPointRow = GetRowAt(iRowIndex) as ValElementRow;
            if (currentControlPointRow.ElementType != ValElementType.GradeBreak)
            {
                return;
            }

            if (m_bShouldProcessEmptyTableDataEvent)
            {
                FireEmptyTableDataChangedEvent();
            }
        }

        /// <summary>
        /// We need to override this function. Because element tables are more complex. And we need to check the empty element at top.
        /// </summary>
        /// <param name="errorMsg">Error message the data contains</param>
        /// <param name="errorCell">Error cell index</param>
        /// <returns>True if the data is valid</returns>
        public override bool ValidateData(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            errorMsg = null;
            errorCell = new DataGridCell(-1, -1);
            bool bEmptyAlignment = IsEmptyAlignment();

            if (m_bShouldProcessEmptyTableDataEvent)
            {
                bool bShouldPop = !bEmptyAlignment;

                // check the element at the very first control point
                if (bEmptyAlignment == false)
                {
                    ValElementRow firstControlRow = GetRowAt(0) as ValElementRow;

                    // check if we need to ask the user if they want to save null station to alignment.
                    if (firstControlRow != null)
                    {
                        if (firstControlRow.GetStationCellValue() != 0 || firstControlRow.GetElevationCellValue() != 0)
                        {
                            bShouldPop = true;
                        }
                    }
                }

                if (bShouldPop)
                {
                    FireEmptyTableDataChangedEvent();
                }
            }

            if (bEmptyAlignment)
            {
                errorMsg = SCS900Strings.Err_DefineVerticalAlignment;
                errorCell = new DataGridCell(1, 0);
                return false;
            }

            if (ContainsEmptyElementInTheMiddle())
            {
                errorMsg = SCS900Strings.Err_NoEmptyElementBetweenSegments;
                return false;
            }

            if (!ContainsGradeBreakAtTheEnd())
            {
                errorMsg = SCS900Strings.Err_UnableToCreateAlignmentFormat(SCS900Strings.Lbl_AlignmentMustEndWithGradeBreak);
                return false;
            }

            if (!IsStationIncreasing(out errorMsg, out errorCell))
            {
                return false;
            }

            DataEventArgs args = new DataEventArgs();

            // in some cases, we need the driver logic to check whether some elements should be forbidden. 
            // for example, we don't want an arc right after another arc.
            if (NotifyTableDataValidated(args))
            {
                return true;
            }

            RoadErrorInfo<ValElementData> error = args.Data as RoadErrorInfo<ValElementData>;

            if (error == null)
            {
                return true;
            }

            int errorRow = error.ErrorElementNum;

            ValElementRow row = GetRowAt(errorRow) as ValElementRow;

            if (row != null)
            {
                NLSmartString strErrorCol = GetColumnHeaderText(error.ErrorData);

                int iColIndex = row.GetColumnNumberByHeaderText(strErrorCol);

                if (errorRow >= 0 && iColIndex >= 0)
                {
                    errorCell = new DataGridCell(errorRow, iColIndex);
                }
            }
            errorMsg = error.ErrorMsg;     // the driver function gives us a chance to work on UI

            return false;
        }

        /// <summary>
        /// Inserts the given elements into the table
        /// </summary>
        /// <param name="elements">Inserted elements</param>
        /// <returns>True if all elements are inserted successfully</returns>
        public bool InsertElements(IEnumerable<IValElement> elements)
        {
            int iTableRow = 1;
            foreach (IValElement ele in elements)
            {
                if (ele.Type == ValElementType.GradeBreak)
                {
                    // if the station element is GradeBreak type, we'll just overwrite the first element
                    ChangeElementRowAt(0, ele);
                }
                else
                {
                    bool bSetDefaultToEmptyElementControlPoint = false;

                    // if it's the last element, that means this is an empty element
                    if (iTableRow == DataTable.Rows.Count)
                    {
                        bSetDefaultToEmptyElementControlPoint = true;
                    }

                    if (!InsertElementRowAt(DataTable.Rows.Count - 1, ele, bSetDefaultToEmptyElementControlPoint))
                    {
                        return false;
                    }
                }

                ++iTableRow;
            }

            return true;
        }

        /// <summary>
        /// Gets the column header text of the element data.
        /// </summary>
        /// <param name="data">Element data</param>
        /// <returns>Column header text</returns>
        protected NLSmartString GetColumnHeaderText(ValElementData data)
        {
            NLSmartString ret = null;

            switch (data)
            {
                case ValElementData.Station:
                    ret = KeyInRoadConstants.COL_VAL_STATION;
                    break;
                case ValElementData.Elevation:
                    ret = KeyInRoadConstants.COL_VAL_ELEVATION;
                    break;
                case ValElementData.Radius:
                    ret = KeyInRoadConstants.COL_VAL_RADIUS;
                    break;
                case ValElementData.Length:
                    ret = KeyInRoadConstants.COL_VAL_LENGTH;
                    break;
                case ValElementData.ApproachCurveLength:
                    ret = KeyInRoadConstants.COL_VAL_APPROACH_CURVE_LENGTH;
                    break;
                case ValElementData.DepartureCurveLength:
                    ret = KeyInRoadConstants.COL_VAL_DEPARTURE_CURVE_LENGTH;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Detect if all stations defined in KFB increase as the row get larger. It verifies the data in the fields only (station and elevation)
        /// </summary>
        /// <param name="strErrMsg">Error Message</param>
        /// <param name="dataGridCell">Error cell row/col index</param>
        /// <returns></returns>
        private bool IsStationIncreasing(out NLSmartString strErrMsg, out DataGridCell dataGridCell)
        {
            strErrMsg = null;
            dataGridCell = new DataGridCell(-1, -1);

            double dLargestStation = NLConstants.MissingValue;
            for (int iRow = 0; iRow < DataTable.Rows.Count - 1; iRow++)
            {
                ValElementRow row = GetRowAt(iRow) as ValElementRow;
                double dCurrentStation = 0;

                if (iRow == 0)
                {
                    dCurrentStation = row.GetStationCellValue();
                }
                else
                {
                    dCurrentStation = row.GetStationCellValue();

                    if (dLargestStation > dCurrentStation)
                    {
                        strErrMsg = SCS900Strings.Err_StationNotValid;
                        dataGridCell = new DataGridCell(iRow - 1, 1);
                        return false;
                    }
                }
                dLargestStation = dCurrentStation;
            }

            return (strErrMsg == null);
        }

        /// <summary>
        /// Cannot have empty elements in the middle of the surface. They should always be added at the end of the surface
        /// </summary>
        /// <returns>Returns true if the alignment contains an empty element before the last row</returns>
        private bool ContainsEmptyElementInTheMiddle()
        {
            for (int iRow = 1; iRow < DataTable.Rows.Count; ++iRow)
            {
                ValElementRow curRow = GetRowAt(iRow) as ValElementRow;

                // empty elements should always be in the end
                if (curRow.ElementType == ValElementType.Empty && iRow != DataTable.Rows.Count - 1)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
