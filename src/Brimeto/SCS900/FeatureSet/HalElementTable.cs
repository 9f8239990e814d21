/*
 * Maintains an editable grid of horizontal alignment elements in which row 0 holds the POB and the
 * last row is an Empty placeholder where new elements are chosen. Init builds that two-row shape,
 * and the delete, insert and type-change handlers keep it intact: new elements are always placed
 * before the trailing placeholder. GetElement turns a grid row back into an element object, and
 * the POB accessors read or write row 0 through it. ValidateData first checks the cells locally,
 * then raises NotifyTableDataValidated and maps any RoadErrorInfo it gets back onto a grid cell.
 * Subclasses supply the default combo-box type and the column that matches an error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract class HalElementTable : BaseElementTable<IHalElement>
    {
        /// <summary>
        /// Marks a northing or easting that has not been entered; a new POB row starts with both
        /// coordinates set to this value.
        /// </summary>
        private const double NULL_POB_LOCATION = NLConstants.MissingValue;

        private bool isEmptyPOBAllowed;

        protected abstract EntryItem<int> GetInitialType();

        protected abstract NLSmartString GetColumnHeaderText(HalElementData data);

        /// <summary>
        /// The setter does nothing, not even storing the flag, unless row 0 exists and is a POB
        /// row.
        /// </summary>
        public bool IsEmptyPOBAllowed
        {
            get
            {
                return isEmptyPOBAllowed;
            }
            set
            {
                HalElementRow initialRow = GetRowAt(0) as HalElementRow;
                if (initialRow == null) 
                {
                    return;
                }
                if (initialRow.ElementType != HalElementType.POB) 
                {
                    return;
                }

                isEmptyPOBAllowed = value;

                // Empty text is allowed in the northing and easting cells only when the flag is
                // set, the table holds just the POB and the placeholder, and both coordinates are
                // still the missing value; entering any coordinate or adding an element turns it
                // off on the next set.
                bool bIsEmptyStringValueAllowed = isEmptyPOBAllowed;

                if (bIsEmptyStringValueAllowed)
                {
                    if (!IsEmptyAlignment() ||
                        (initialRow.GetNorthingCellValue() != NULL_POB_LOCATION) ||
                        (initialRow.GetEastingCellValue() != NULL_POB_LOCATION))
                    {
                        bIsEmptyStringValueAllowed = false;
                    }
                }

                DataGridDoubleTextBoxCell northingCell = initialRow.GetCellByHeaderText(
                    KeyInRoadConstants.COL_HAL_NORTHING) as DataGridDoubleTextBoxCell;
                if (northingCell != null)
                {
                    northingCell.IsEmptyStringValueAllowed = bIsEmptyStringValueAllowed;
                }

                DataGridDoubleTextBoxCell eastingCell = initialRow.GetCellByHeaderText(
                    KeyInRoadConstants.COL_HAL_EASTING) as DataGridDoubleTextBoxCell;
                if (eastingCell != null)
                {
                    eastingCell.IsEmptyStringValueAllowed = bIsEmptyStringValueAllowed;
                }
            }
        }

        /// <summary>
        /// Init runs here, so every new table starts with exactly two rows.
        /// </summary>
        public HalElementTable(int columnNum) : base(columnNum, KeyInRoadConstants.COL_HAL_STATION)
        {
            Init();
        }

        /// <summary>
        /// Resets the table to a POB at row 0 followed by the Empty placeholder and clears the
        /// empty-POB flag; any existing rows are discarded.
        /// </summary>
        public void Init()
        {
            isEmptyPOBAllowed = false;
            RemoveAll();
            AddElement(CreateInitialElement(0, HalElementType.POB));
            AddElement(CreateInitialElement(1, HalElementType.Empty));
        }

        /// <summary>
        /// Refuses to delete the POB row and the trailing placeholder so the two-row frame always
        /// survives.
        /// </summary>
        public override bool DeleteElementAt(int iRowNum)
        {
            if (iRowNum == 0)
            {
                return false;
            }
            if (iRowNum == DataTable.Rows.Count - 1)
                return false;

            return base.DeleteElementAt(iRowNum);
        }

        /// <summary>
        /// Row 0 is refused so nothing can be placed ahead of the POB; inserting at the last index
        /// puts the new row before the placeholder.
        /// </summary>
        public bool InsertEmptyElementAt(int iRowNum)
        {
            if (iRowNum == 0)
            {
                return false;
            }
            return InsertElementRowAt(iRowNum, CreateInitialElement(iRowNum, HalElementType.Empty));
        }

        /// <summary>
        /// Returns null for any element type other than Empty and POB; subclasses override this to
        /// build their own segment types.
        /// </summary>
        protected virtual IHalElement CreateInitialElement(int iRowNum, HalElementType elementType)
        {
            IHalElement initialElement = null;
            switch (elementType)
            {
                case HalElementType.Empty:
                    initialElement = new HalEmptyElement();
                    break;
                case HalElementType.POB:
                    // Station 0 with both coordinates missing, so an unedited POB can be told
                    // apart from one with a location.
                    initialElement = new HalPOBElement(0, NULL_POB_LOCATION, NULL_POB_LOCATION);
                    break;
            }
            return initialElement;
        }


        /// <summary>
        /// Rebuilds an element from the current cell values; rows that are not HalElementRow, or
        /// whose type is neither Empty nor POB, give null unless a subclass overrides this.
        /// </summary>
        protected override IHalElement GetElement(IDynamicGridRow gridRow)
        {
            HalElementRow halRow = gridRow as HalElementRow;
            if (halRow == null)
            {
                return null;
            }
            
            IHalElement element = null;
            switch (halRow.ElementType)
            {
                case HalElementType.Empty:
                    element = new HalEmptyElement();
                    break;
                case HalElementType.POB:
                    element = new HalPOBElement(halRow.GetStationCellValue(), 
                        halRow.GetNorthingCellValue(), 
                        halRow.GetEastingCellValue());
                    break;

            }
            return element;
        }


        /// <summary>
        /// Validation runs only when focus moves to another row, so moving between columns within a
        /// row never triggers it.
        /// </summary>
        protected bool ShouldValidateCurrentCell(int iOldRow, int iOldCol, int iNewRow, int iNewCol)
        {
            return iOldRow != iNewRow;
        }

        /// <summary>
        /// Choosing Empty does nothing. Choosing a real type on the placeholder row resets that
        /// row's combo box to GetInitialType() and inserts the new element just above it, so a
        /// placeholder stays last. On any other row the element is replaced in place.
        /// </summary>
        protected void OnChangeHalSegmentType(DataGridComboBoxCell comboBoxCell, int iCurrentRow, int iCurrentCol)
        {
            int iType = comboBoxCell.CurrentValue.Key;
            HalElementType elementType = (HalElementType)iType;

            if (elementType == HalElementType.Empty)
            {
                return;
            }

            if (iCurrentRow == DataTable.Rows.Count - 1)
            {
                comboBoxCell.CurrentValue = GetInitialType();
                InsertElementRowAt(DataTable.Rows.Count - 1, CreateInitialElement(DataTable.Rows.Count - 1, elementType));
            }
            else
            {
                ChangeElementRowAt(iCurrentRow, CreateInitialElement(iCurrentRow, elementType));
            }            
        }
        
        protected virtual IEnumerable<EntryItem<int>> OnGetDisabledItems(DataGridComboBoxCell comboBoxCell, int iCurrentRow, int iCurrentCol)
        {
            yield return null;
        }

        /// <summary>
        /// Two rows means only the POB and the placeholder exist, so no segment has been defined
        /// yet.
        /// </summary>
        public bool IsEmptyAlignment()
        {
            return (DataTable.Rows.Count == 2); 
        }
 
        protected bool CheckEmptyAlignment(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            errorMsg = null;
            
            if (IsEmptyAlignment())
            {
                // Points at the placeholder row, column 0, where the user would start adding a
                // segment.
                errorCell = new DataGridCell(1, 0);
                errorMsg = SCS900Strings.Err_DefineHorizontalAlignment;
                return false;
            }
            
            errorCell = new DataGridCell(-1, -1);
            return true;
        }

        public override bool ValidateData(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            errorMsg = null;
            errorCell = new DataGridCell(-1, -1);
            bool bRetVal = true;

            // An alignment with only a POB passes the local check when its station cell is valid,
            // because empty northing and easting are allowed in that state.
            if (IsEmptyAlignment() && IsEmptyPOBAllowed)
            {
                HalElementRow initialRow = GetRowAt(0) as HalElementRow;
                int j = 0;
                for (int i = 0; i < initialRow.Cells.Length; i++) 
                {
                    IDataGridDynamicCell cell = initialRow.Cells[i];
                    if ((cell.ColumnHeaderText == KeyInRoadConstants.COL_HAL_STATION) &&
                        !cell.IsValueValid)
                    {
                        errorCell = new DataGridCell(0, j);
                        bRetVal = false;
                        break;
                    }
                    j++;
                }
            }
            else
            {
                // An Empty row anywhere other than the last position is reported before any cell
                // is checked, and that error comes with no cell position.
                if (HasEmptySegmentBetweenElements())
                {
                    errorMsg = SCS900Strings.Err_NoEmptyElementBetweenSegments;
                    return false;
                }

                for (int i = 0; i < DataTable.Rows.Count; i++) 
                {
                    HalElementRow row = GetRowAt(i) as HalElementRow;

                    IDataGridDynamicCell[] cells = row.Cells;
                    int j = 0;
                    for (int k = 0; k < cells.Length; k++) {
                        IDataGridDynamicCell cell = cells[k];
                        if (!cell.IsValueValid)
                        {
                            errorCell = new DataGridCell(i, j);
                            bRetVal = false;
                            break;
                        }
                        j++;
                    }
                }
            }

            if (!bRetVal)
            {
                return true;
            }

            // After the local checks, listeners get the last word: a true result from
            // NotifyTableDataValidated, or no RoadErrorInfo in the event data, counts as valid.
            DataEventArgs e = new DataEventArgs();
            if (NotifyTableDataValidated(e))
            {
                return true;
            }

            RoadErrorInfo<HalElementData> error = e.Data as RoadErrorInfo<HalElementData>;
            if (error == null)
            {
                return true;
            }

            // The error element number is used directly as the grid row index; if no row exists
            // there, only the message is returned.
            int iErrRow = error.ErrorElementNum;
            HalElementRow errorRow = GetRowAt(iErrRow) as HalElementRow;
            if (errorRow == null)
            {
                errorMsg = error.ErrorMsg;
                return false;
            }

            // The subclass maps the failing element data to a column header, and the cell is set
            // only when both row and column resolve to non-negative indexes; otherwise the error
            // cell stays at (-1, -1).
            NLSmartString headerText = GetColumnHeaderText(error.ErrorData);
            int iCol = errorRow.GetColumnNumberByHeaderText(headerText);
            if ((iErrRow >= 0) && (iCol >= 0)) 
            {
                errorCell = new DataGridCell(iErrRow, iCol);
            }
            errorMsg = error.ErrorMsg;

            return false;
        }

        /// <summary>
        /// The scan starts at row 1, skipping the POB, and accepts an Empty row only in the last
        /// position. For example, with rows POB, Line, Empty, Arc, Empty, row 2 is reported.
        /// </summary>
        private bool HasEmptySegmentBetweenElements()
        {
            for (int i = 1; i < DataTable.Rows.Count; i++) 
            {
                HalElementRow row = GetRowAt(i) as HalElementRow;
                if(row.ElementType == HalElementType.Empty)
                {
                    if (i != DataTable.Rows.Count - 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual bool UpdateElements(IEnumerable<IHalElement> elements)
        {
            return true;
        }

        /// <summary>
        /// Both outputs are the missing value when row 0 does not produce a POB element; on success
        /// they may still hold the missing value if no coordinates were entered.
        /// </summary>
        public bool GetPOBLocation(out double dNorthing, out double dEasting)
        {
            dNorthing = NULL_POB_LOCATION;
            dEasting = NULL_POB_LOCATION;

            HalPOBElement element = GetElement(GetRowAt(0)) as HalPOBElement;
            if (element == null)
            {
                return false;
            }

            dNorthing = element.Northing;
            dEasting = element.Easting;

            return true;
        }

        /// <summary>
        /// Writes straight into row 0's cells and is ignored if that row is absent or not a POB
        /// row.
        /// </summary>
        public void SetPOBLocation(double dNorthing, double dEasting)
        {
            HalElementRow row = GetRowAt(0) as HalElementRow;
            if (row == null)
            {
                return;
            }

            if (row.ElementType != HalElementType.POB)
            {
                return;
            }

            row.SetNorthingCellValue(dNorthing);

            row.SetEastingCellValue(dEasting);
        }

        /// <summary>
        /// A POB element replaces row 0; every other element is inserted just before the
        /// placeholder, so the given order is kept. The counter rises for POB elements too.
        /// Starting from two rows with POB, A, B, the counter equals the row count when A and again
        /// when B is inserted, so both get the last flag.
        /// </summary>
        public virtual bool InsertElements(IEnumerable<IHalElement> elements)
        {
            int i = 1;
            bool validValues;
            foreach (IHalElement element in elements) 
            {
                if (element.Type == HalElementType.POB)
                {
                    ChangeElementRowAt(0, element);
                }
                else
                {
                    bool bIsLast = false;
                    if (i == DataTable.Rows.Count)
                    {
                        bIsLast = true;
                    }

                    // Stops at the first insert that fails and returns false; elements inserted
                    // before it stay in the table.
                    if (!InsertElementRowAt(DataTable.Rows.Count - 1, element, bIsLast))
                    {
                        validValues = false;
                        return validValues;
                    }
                }
                i++;
            }

            return true;
        }
    }
}
