/*
 * Maps horizontal alignment elements defined by PI northing and easting to rows of a six-column
 * grid, and maps edited rows back to elements. CreateElementRow builds a row for a POB, Line, Arc,
 * Spiral or Unknown element, and GetElement reads a Line, Arc or Spiral row's cells into a new
 * element. CreateInitialElement supplies placeholder elements whose values all equal the
 * missing-value constant, and GetInitialType sets new rows to Unknown. Any type not handled here
 * goes to the base table. ValidateData adds one rule before the base checks: the alignment must
 * end with a Line, unless it is empty and an empty POB is allowed.
 */
using System.Windows.Forms;

using Brimeto.Notelib;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// 'Abstract' table class for PI based hal elements which have PI northing/easting
    /// </summary>
    public class PIBasedHalElementTable : HalElementTable
    {
        /// <summary>
        /// Marks a value that has not been entered yet; new Line, Arc and Spiral elements start
        /// with every field set to it.
        /// </summary>
        private const double UNDEFINED_VALUE = NLConstants.MissingValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public PIBasedHalElementTable()
            : base(6) { }


        /// <summary>
        /// New rows start as Unknown, whose value cells are all read-only, so a segment type must
        /// be chosen in the type combo box before values can be typed in.
        /// </summary>
        protected override EntryItem<int> GetInitialType()
        {
            return KeyInRoadConstants.HalPITypes.GetByKey(
                (int)HalElementType.Unknown);
        }


        /// <summary>
        /// Builds a placeholder of the requested type: a Line needs two values, an Arc three and a
        /// Spiral five, and all are set to UNDEFINED_VALUE. POB, Unknown and any other type are
        /// created by the base table.
        /// </summary>
        protected override IHalElement CreateInitialElement(
            int iRowNum, HalElementType elementType)
        {
            IHalElement hal = null;

            switch (elementType)
            {
                case HalElementType.Line:
                    hal = new HalPILine(
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE);
                    break;
                case HalElementType.Arc:
                    hal = new HalPIArc(
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE);
                    break;
                case HalElementType.Spiral:
                    hal = new HalPISpiral(
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE,
                        UNDEFINED_VALUE);
                    break;

                default:
                    hal = base.CreateInitialElement(iRowNum, elementType);
                    break;
            }

            return hal;
        }


        /// <summary>
        /// Builds a new element from the row's current cell values on each call, and returns null
        /// if the row is not a HalElementRow. The arguments follow the cell order that
        /// CreateElementRow writes: northing, easting, radius, spiral in, spiral out. POB and
        /// Unknown rows are read by the base table.
        /// </summary>
        protected override IHalElement GetElement(IDynamicGridRow gridRow)
        {
            HalElementRow row = gridRow as HalElementRow;
            if (row == null) return null;

            IHalElement hal = null;
            HalElementType type = row.ElementType;

            switch (type)
            {
                case HalElementType.Line:
                    hal = new HalPILine(
                        row.GetNorthingCellValue(),
                        row.GetEastingCellValue());
                    break;
                case HalElementType.Arc:
                    hal = new HalPIArc(
                        row.GetNorthingCellValue(),
                        row.GetEastingCellValue(),
                        row.GetRadiusCellValue());
                    break;
                case HalElementType.Spiral:
                    hal = new HalPISpiral(
                        row.GetNorthingCellValue(),
                        row.GetEastingCellValue(),
                        row.GetRadiusCellValue(),
                        row.GetSpiralInCellValue(),
                        row.GetSpiralOutCellValue());
                    break;

                default:
                    hal = base.GetElement(row);
                    break;
            }

            return hal;
        }


        protected override IDynamicGridRow CreateElementRow(
            IHalElement element)
        {
            HalElementRow row = null;

            // The display text of the element's type. It is used as the POB row's read-only type
            // label and as the filler text of every value cell in an Unknown row.
            NLSmartString nsType
                = KeyInRoadConstants.HalPITypes.GetByKey((int)element.Type).ToSmartString();
            HalElementType type = element.Type;

            switch (type)
            {
                // The POB type cell is read-only, so the start point's type cannot be changed in
                // the grid. Its fourth column holds the start station, and the two trailing cells
                // are empty because a start point has no radius or spirals.
                case HalElementType.POB:
                    {
                        row = new HalElementRow(element.Type);
                        HalPOBElement hal = (HalPOBElement)element;
                        row.AddReadonlyCell(nsType
                           , KeyInRoadConstants.COL_HAL_TYPE);
                        row.AddNorthingEastingCells(hal.Northing, hal.Easting);
                        row.AddStationCell(hal.Station);
                        row.AddEmptyCell();
                        row.AddEmptyCell();
                    }
                    break;

                case HalElementType.Line:
                    {
                        row = new HalElementRow(element.Type);
                        // The type cell offers the selectable PI segment types.
                        // OnChangeHalSegmentType is called when the choice changes, and
                        // OnGetDisabledItems tells the combo box which entries to disable.
                        row.AddComboBoxCell(KeyInRoadConstants.HalPITypes.GetByKey(
                                        (int)element.Type)
                                      , KeyInRoadConstants.HalPISegmentSelectableTypes
                                      , new DataGridComboBoxSelectItemChangedEventHandler(
                                                    this.OnChangeHalSegmentType)
                                      , new DataGridGetDisabledItemsHandler(
                                                    this.OnGetDisabledItems)
                                      , KeyInRoadConstants.COL_HAL_TYPE);

                        HalPILine pi = (HalPILine)element;
                        row.AddNorthingEastingCells(pi.Northing, pi.Easting);
                        // A Line has no station, radius or spirals. These empty cells keep its
                        // later columns in line with the radius and spiral columns of Arc and
                        // Spiral rows.
                        row.AddEmptyCell();
                        row.AddEmptyCell();
                        row.AddEmptyCell();
                    }
                    break;

                case HalElementType.Arc:
                    {
                        row = new HalElementRow(element.Type);
                        row.AddComboBoxCell(KeyInRoadConstants.HalPITypes.GetByKey(
                                        (int)element.Type)
                                      , KeyInRoadConstants.HalPISegmentSelectableTypes
                                      , new DataGridComboBoxSelectItemChangedEventHandler(
                                                    this.OnChangeHalSegmentType)
                                      , new DataGridGetDisabledItemsHandler(
                                                    this.OnGetDisabledItems)
                                      , KeyInRoadConstants.COL_HAL_TYPE);

                        HalPIArc pi = (HalPIArc)element;
                        row.AddNorthingEastingCells(pi.Northing, pi.Easting);
                        // An Arc fills the radius column and leaves the two spiral columns empty.
                        row.AddRadiusCell(pi.Radius);
                        row.AddEmptyCell();
                        row.AddEmptyCell();
                    }
                    break;
                case HalElementType.Spiral:
                    {
                        row = new HalElementRow(element.Type);
                        row.AddComboBoxCell(KeyInRoadConstants.HalPITypes.GetByKey(
                                        (int)element.Type)
                                      , KeyInRoadConstants.HalPISegmentSelectableTypes
                                      , new DataGridComboBoxSelectItemChangedEventHandler(
                                                    this.OnChangeHalSegmentType)
                                      , new DataGridGetDisabledItemsHandler(
                                                    this.OnGetDisabledItems)
                                      , KeyInRoadConstants.COL_HAL_TYPE);
                        HalPISpiral pi = (HalPISpiral)element;

                        // A Spiral is the only type that fills every column after the type cell:
                        // northing, easting, radius, spiral in and spiral out.
                        row.AddNorthingEastingCells(pi.Northing, pi.Easting);

                        row.AddRadiusCell(pi.Radius);
                        row.AddSpiralInCell(pi.SpiralIn);
                        row.AddSpiralOutCell(pi.SpiralOut);
                    }
                    break;

                case HalElementType.Unknown:
                    {
                        row = new HalElementRow(element.Type);
                        row.AddComboBoxCell(KeyInRoadConstants.HalPITypes.GetByKey(
                                        (int)element.Type)
                                      , KeyInRoadConstants.HalPISegmentSelectableTypes
                                      , new DataGridComboBoxSelectItemChangedEventHandler(
                                                    this.OnChangeHalSegmentType)
                                      , new DataGridGetDisabledItemsHandler(
                                                    this.OnGetDisabledItems)
                                      , KeyInRoadConstants.COL_HAL_TYPE);
                        // Shows the six-cell layout directly: one type cell and five read-only
                        // cells. Because all five show the type text, nothing can be entered until
                        // the type is changed.
                        row.AddReadonlyCell(nsType);
                        row.AddReadonlyCell(nsType);
                        row.AddReadonlyCell(nsType);
                        row.AddReadonlyCell(nsType);
                        row.AddReadonlyCell(nsType);
                    }
                    break;

                // Any other element type gets no row, and the method returns null.
                default:
                    break;
            }

            return row;
        }


        /// <summary>
        /// Checks the second-to-last row, not the last one. With rows POB, Line, Arc, the count is
        /// 3, so index 1 (the Line) is checked and the result is true. With fewer than three rows
        /// the result is always false.
        /// </summary>
        public bool ContainsLineAtTheEnd()
        {
            if (this.DataTable.Rows.Count >= 3)
            {
                HalElementRow hair = this.GetRowAt(
                        DataTable.Rows.Count - 2) as HalElementRow;
                return hair.ElementType == HalElementType.Line;
            }
            return false;
        }


        public override bool ValidateData(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            // The end-with-Line rules are skipped only when the alignment is empty and an empty
            // POB is allowed. In that case validation goes straight to the base checks.
            bool isAlignmentEmpty = this.IsEmptyAlignment();

            if (!(isAlignmentEmpty && this.IsEmptyPOBAllowed)) 
            {
                // The empty-alignment check runs first. When it passes it has already set
                // errorCell, and the end-with-Line failure below relies on that value.
                if (!this.CheckEmptyAlignment(out errorMsg, out errorCell))
                {
                    return false;
                }

                // Requires the second-to-last row to be a Line. Otherwise validation fails with a
                // formatted "unable to create alignment" message.
                if (!this.ContainsLineAtTheEnd())
                {
                    errorMsg = SCS900Strings.Err_UnableToCreateAlignmentFormat(
                                SCS900Strings.Lbl_AlignmentMustEndWithLine);
                    return false;
                }
            }

            // Base validation runs only after the PI-specific checks pass or are skipped.
            return base.ValidateData(out errorMsg, out errorCell);
        }


        /// <summary>
        /// Returns the column title for each kind of element data, and null for any kind not
        /// listed.
        /// </summary>
        protected override NLSmartString GetColumnHeaderText(HalElementData data)
        {
            NLSmartString nsColumnTitle = null;
            switch (data)
            {
                case HalElementData.Northing:
                    nsColumnTitle = KeyInRoadConstants.COL_HAL_NORTHING;
                    break;

                case HalElementData.Easting:
                    nsColumnTitle = KeyInRoadConstants.COL_HAL_EASTING;
                    break;

                case HalElementData.Station:
                    nsColumnTitle = KeyInRoadConstants.COL_HAL_STATION;
                    break;

                case HalElementData.Radius:
                    nsColumnTitle = KeyInRoadConstants.COL_HAL_RADIUS;
                    break;

                case HalElementData.SpiralIn:
                    nsColumnTitle = KeyInRoadConstants.COL_HAL_SPIRAL_IN;
                    break;

                case HalElementData.SpiralOut:
                    nsColumnTitle = KeyInRoadConstants.COL_HAL_SPIRAL_OUT;
                    break;
                    
                default:
                    break;
            }

            return nsColumnTitle;
        }

    }
}
