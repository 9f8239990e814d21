/*
 * Edits a horizontal alignment as a grid of segment rows. Each row after the first is a line, arc,
 * spiral in, spiral out or combining spiral, described by azimuth, length, radius and direction.
 * CreateElementRow turns elements into grid rows, and GetElement reads rows back into elements.
 * Edit handlers on those rows push an arc's direction along arcs joined by combining spirals, and
 * push a spiral in's direction and radius into the spiral out after it. OnGetDisabledItems and
 * CheckCurveRow apply matching neighbour rules, one on type choice and one at validation. After
 * each add, change, insert or delete, UpdateTangentValue re-links spirals to neighbouring curves,
 * and UpdateElements writes computed coordinates and tangent azimuths back into the rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

using DataGridCell = System.Windows.Forms.DataGridCell;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Maps grid rows of HAL segments to IHalElement objects and back, and keeps neighbouring curve
    /// rows consistent while the user edits them.
    /// </summary>
    public class SegmentBasedHalElementTable : HalElementTable
    {
        /// <summary>
        /// Missing-value marker used for every unset azimuth, length, radius, northing and easting.
        /// Radius copies below compare against it exactly, so a blank source radius never
        /// overwrites the target.
        /// </summary>
        private const double NULL_VALUE = NLConstants.MissingValue;

        public SegmentBasedHalElementTable() : base(7) { }

        /// <summary>
        /// Returns the segment-type entry stored under key 255 as the initial type for a row.
        /// </summary>
        protected override EntryItem<int> GetInitialType() => KeyInRoadConstants.HalSegmentTypes.GetByKey(255);

        /// <summary>
        /// Builds a blank segment of the chosen type for a new row at iRowNum. Only row 1 gets a
        /// fixed azimuth of pi/2 radians; every other row starts with a missing azimuth, and
        /// lengths and radii always start missing. Types not handled here, POB and Undefined among
        /// them, go to the base class.
        /// </summary>
        protected override IHalElement CreateInitialElement(int iRowNum, HalElementType elementType)
        {
            double dNorthAzimuth = iRowNum == 1 ? Math.PI / 2 : NULL_VALUE;
            switch (elementType)
            {
                // A new arc takes its direction from an arc joined to it through a combining
                // spiral. The arc two rows above is tried first; the arc two rows below is tried
                // only if the pair above does not match. Example: rows 3 Arc(Right), 4
                // CombiningSpiral, new arc at 5 gives Right and skips the look-ahead. With no such
                // neighbour the direction stays default(CurveDirection).
                case HalElementType.Arc:
                    CurveDirection dir = default(CurveDirection);
                    bool bCheckNext = true;
                    if (iRowNum - 2 >= 0)
                    {
                        HalElementRow preElementRow = GetRowAt(iRowNum - 1) as HalElementRow;
                        HalElementRow prepreElementRow = GetRowAt(iRowNum - 2) as HalElementRow;
                        if (preElementRow.ElementType == HalElementType.CombiningSpiral && prepreElementRow.ElementType == HalElementType.Arc)
                        {
                            bCheckNext = false;
                            dir = prepreElementRow.GetDirectionCellValue();
                        }
                    }
                    // The look-ahead needs rows iRowNum + 1 and iRowNum + 2 to exist. With four
                    // rows, a new arc at row 1 may look ahead (3 < 4), but one at row 2 may not (4
                    // < 4 fails).
                    if (bCheckNext && iRowNum + 2 < DataTable.Rows.Count)
                    {
                        HalElementRow nextElementRow = GetRowAt(iRowNum + 1) as HalElementRow;
                        HalElementRow nextnextElementRow = GetRowAt(iRowNum + 2) as HalElementRow;
                        if (nextElementRow.ElementType == HalElementType.CombiningSpiral && nextnextElementRow.ElementType == HalElementType.Arc)
                            dir = nextnextElementRow.GetDirectionCellValue();
                    }
                    return new HalSegmentArc(dNorthAzimuth, NULL_VALUE, NULL_VALUE, dir);
                case HalElementType.Line:
                    return new HalSegmentLine(dNorthAzimuth, NULL_VALUE);
                case HalElementType.SpiralIn:
                    return new HalSegmentSpiralIn(dNorthAzimuth, NULL_VALUE, NULL_VALUE, default(CurveDirection));
                case HalElementType.SpiralOut:
                    return new HalSegmentSpiralOut(dNorthAzimuth, NULL_VALUE, NULL_VALUE, default(CurveDirection));
                case HalElementType.CombiningSpiral:
                    return new HalSegmentCombiningSpiral(dNorthAzimuth, NULL_VALUE);
                default:
                    return base.CreateInitialElement(iRowNum, elementType);
            }

        }

        /// <summary>
        /// Reads a grid row back into a segment. When the azimuth cell holds the tangent value, the
        /// segment gets NULL_VALUE instead of the cell's number. Returns null when the row is not a
        /// HalElementRow, and passes POB and other types to the base class.
        /// </summary>
        protected override IHalElement GetElement(IDynamicGridRow gridRow)
        {
            HalElementRow row = gridRow as HalElementRow;
            if (row == null)
                return null;

            IHalElement returnValue = null;
            switch (row.ElementType)
            {
                case HalElementType.Arc:
                    returnValue = new HalSegmentArc(
                        row.IsAzimuthCellTangentValue() ? NULL_VALUE : row.GetAzimuthCellValue(),
                            row.GetLengthCellValue(), row.GetRadiusCellValue(), row.GetDirectionCellValue());
                    break;

                case HalElementType.Line:
                    returnValue = new HalSegmentLine(
                        row.IsAzimuthCellTangentValue() ? NULL_VALUE : row.GetAzimuthCellValue(), row.GetLengthCellValue());
                    break;

                // Spiral rows always pass their radius and direction cells, including when
                // ValidateSpiralInRow has copied those values from a neighbour and locked them.
                case HalElementType.SpiralIn:
                    returnValue = new HalSegmentSpiralIn(
                        row.IsAzimuthCellTangentValue() ? NULL_VALUE : row.GetAzimuthCellValue(), row.GetLengthCellValue(), row.GetRadiusCellValue(), row.GetDirectionCellValue());
                    break;

                case HalElementType.SpiralOut:
                    returnValue = new HalSegmentSpiralOut(
                        row.IsAzimuthCellTangentValue() ? NULL_VALUE : row.GetAzimuthCellValue(), row.GetLengthCellValue(), row.GetRadiusCellValue(), row.GetDirectionCellValue());
                    break;

                // A combining spiral row has no radius or direction cell, so only azimuth and
                // length are read.
                case HalElementType.CombiningSpiral:
                    returnValue = new HalSegmentCombiningSpiral(
                        row.IsAzimuthCellTangentValue() ? NULL_VALUE : row.GetAzimuthCellValue(), row.GetLengthCellValue());
                    break;

                default:
                    returnValue = base.GetElement(row);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Builds the grid row for an element, one case per type. Cells are added in the order
        /// azimuth, direction, radius, length, northing/easting where the type has them, and the
        /// rest is padded with empty or read-only cells. Segment rows get a type combo box wired to
        /// OnChangeHalSegmentType and OnGetDisabledItems. A type with no case leaves row null, and
        /// null is returned.
        /// </summary>
        protected override IDynamicGridRow CreateElementRow(IHalElement element)
        {
            HalElementRow row = null;

            // type holds the display text of the element's type and is used only by the POB and
            // Undefined rows.
            NLSmartString type = KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type).ToSmartString();
            switch (element.Type)
            {
                // The start row shows its type as read-only text rather than a combo box. It is
                // followed by station, northing and easting, then three empty cells.
                case HalElementType.POB:
                    row = new HalElementRow(element.Type);
                    HalPOBElement pob = (HalPOBElement)element;
                    row.AddReadonlyCell(type, KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddStationCell(pob.Station);
                    row.AddNorthingEastingCells(pob.Northing, pob.Easting);
                    row.AddEmptyCell();
                    row.AddEmptyCell();
                    row.AddEmptyCell();
                    break;
                case HalElementType.Arc:

                    row = new HalElementRow(element.Type);
                    HalSegmentArc arc = (HalSegmentArc)element;

                    row.AddComboBoxCell(KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type),
                        KeyInRoadConstants.HalSegmentSelectableTypes, OnChangeHalSegmentType,
                        OnGetDisabledItems, KeyInRoadConstants.COL_HAL_TYPE);

                    row.AddAzimuthCell(arc.NorthAzimuth);
                    // Editing an arc's direction pushes the new value to the chain of arcs joined
                    // to it through combining spirals, both above and below.
                    row.AddDirectionCell(arc.Direction,
                        delegate(DataGridComboBoxCell e, int iCurrentRow, int iCurrentCol)
                        {
                            HalElementRow currentRow = GetRowAt(iCurrentRow) as HalElementRow;
                            // The handler acts only if the row at iCurrentRow is an arc at the
                            // moment of the edit.
                            if (currentRow.ElementType == HalElementType.Arc)
                            {
                                CurveDirection direction = currentRow.GetDirectionCellValue();

                                // Walks back from the edited arc and gives the edited arc's
                                // direction to each arc reached through a combining spiral. The
                                // walk ends at the first pair that is not a combining spiral
                                // followed by an arc. The loop stops at i - 1 >= 0, so row 0 is
                                // never read as element1.
                                for (int i = iCurrentRow - 1; i - 1 >= 0; i -= 2)
                                {
                                    HalElementRow element1 = GetRowAt(i) as HalElementRow;
                                    HalElementRow element2 = GetRowAt(i - 1) as HalElementRow;
                                    if (element1.ElementType == HalElementType.CombiningSpiral
                                        && element2.ElementType == HalElementType.Arc)
                                        element2.SetDirectionCellValue(direction);
                                    else
                                        break;
                                }

                                // The forward walk mirrors the backward one, checking rows j and j
                                // + 1 each step. Example: rows 0 POB, 1 Arc, 2 CombiningSpiral, 3
                                // Arc, 4 Line, editing row 1 sets row 3. Then j = 4 fails 5 < 5
                                // and the walk ends.
                                for (int j = iCurrentRow + 1; j + 1 < DataTable.Rows.Count; j += 2)
                                {
                                    HalElementRow element1 = GetRowAt(j) as HalElementRow;
                                    HalElementRow element2 = GetRowAt(j + 1) as HalElementRow;
                                    if (element1.ElementType == HalElementType.CombiningSpiral
                                        && element2.ElementType == HalElementType.Arc)
                                        element2.SetDirectionCellValue(direction);
                                    else
                                        break;
                                }
                            }
                        });
                    row.AddRadiusCell(arc.Radius);
                    row.AddLengthCell(arc.Length);
                    // Northing and easting start missing; UpdateElements fills them with computed
                    // coordinates.
                    row.AddNorthingEastingCells(NULL_VALUE, NULL_VALUE, true);
                    break;
                case HalElementType.Line:

                    row = new HalElementRow(element.Type);
                    HalSegmentLine line = (HalSegmentLine)element;

                    row.AddComboBoxCell(KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type),
                        KeyInRoadConstants.HalSegmentSelectableTypes, OnChangeHalSegmentType,
                        OnGetDisabledItems, KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddAzimuthCell(line.NorthAzimuth);
                    row.AddLengthCell(line.Length);
                    row.AddNorthingEastingCells(NULL_VALUE, NULL_VALUE, true);
                    // A line has no direction or radius, so two empty cells pad the row after
                    // northing and easting.
                    row.AddEmptyCell();
                    row.AddEmptyCell();
                    break;

                case HalElementType.SpiralIn:
                    row = new HalElementRow(element.Type);
                    HalSegmentSpiralIn spiralIn = (HalSegmentSpiralIn)element;

                    row.AddComboBoxCell(KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type),
                        KeyInRoadConstants.HalSegmentSelectableTypes, OnChangeHalSegmentType,
                        OnGetDisabledItems, KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddAzimuthCell(spiralIn.NorthAzimuth);
                    // Changing a spiral in's direction copies it at once into the next row, but
                    // only when that row is a spiral out. Rows further down are not touched.
                    row.AddDirectionCell(spiralIn.Direction,
                        delegate(DataGridComboBoxCell e, int iCurrentRow, int iCurrentCol)
                        {
                            HalElementRow row1 = GetRowAt(iCurrentRow) as HalElementRow;
                            if (row1.ElementType == HalElementType.SpiralIn)
                            {
                                CurveDirection currentDir = row1.GetDirectionCellValue();

                                if (iCurrentRow + 1 < DataTable.Rows.Count)
                                {
                                    HalElementRow element1 = GetRowAt(iCurrentRow + 1) as HalElementRow;
                                    if (element1.ElementType == HalElementType.SpiralOut)
                                        element1.SetDirectionCellValue(currentDir);
                                }
                            }
                        });
                    // The radius handler follows the same rule: only the directly following spiral
                    // out receives the radius, and only while this row is still a spiral in.
                    row.AddRadiusCell(spiralIn.Radius,
                        delegate(DataGridDoubleTextBoxCell e, int iCurrentRow, int iCurrentCol)
                        {
                            HalElementRow currentRow = GetRowAt(iCurrentRow) as HalElementRow;
                            if (currentRow.ElementType == HalElementType.SpiralIn)
                            {
                                double dRadius = currentRow.GetRadiusCellValue();

                                if (iCurrentRow + 1 < DataTable.Rows.Count)
                                {
                                    HalElementRow element1 = GetRowAt(iCurrentRow + 1) as HalElementRow;
                                    if (element1.ElementType == HalElementType.SpiralOut)
                                        element1.SetRadiusCellValue(dRadius);
                                }
                            }

                        });
                    row.AddLengthCell(spiralIn.Length);
                    row.AddNorthingEastingCells(NULL_VALUE, NULL_VALUE, true);
                    break;
                case HalElementType.SpiralOut:

                    row = new HalElementRow(element.Type);
                    HalSegmentSpiralOut spiralOut = (HalSegmentSpiralOut)element;

                    row.AddComboBoxCell(KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type),
                        KeyInRoadConstants.HalSegmentSelectableTypes, OnChangeHalSegmentType,
                        OnGetDisabledItems, KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddAzimuthCell(spiralOut.NorthAzimuth);
                    // The spiral out's direction and radius cells have no change handler.
                    // ValidateSpiralInRow fills and locks them when the row follows a spiral in or
                    // an arc.
                    row.AddDirectionCell(spiralOut.Direction);
                    row.AddRadiusCell(spiralOut.Radius);
                    row.AddLengthCell(spiralOut.Length);
                    row.AddNorthingEastingCells(NULL_VALUE, NULL_VALUE, true);
                    break;
                case HalElementType.CombiningSpiral:
                    row = new HalElementRow(element.Type);
                    HalSegmentCombiningSpiral combiningSpiral = (HalSegmentCombiningSpiral)element;

                    // Unlike the other segment rows, this combo box call also receives
                    // Lbl_CombiningSpiralAbbr.
                    row.AddComboBoxCell(KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type),
                        KeyInRoadConstants.HalSegmentSelectableTypes,
                        OnChangeHalSegmentType, OnGetDisabledItems,
                        SCS900Strings.Lbl_CombiningSpiralAbbr, KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddAzimuthCell(combiningSpiral.NorthAzimuth);
                    row.AddLengthCell(combiningSpiral.Length);
                    row.AddNorthingEastingCells(NULL_VALUE, NULL_VALUE, true);
                    row.AddEmptyCell();
                    row.AddEmptyCell();
                    break;
                case HalElementType.Undefined:
                    row = new HalElementRow(element.Type);

                    // An undefined row has the type combo box followed by six read-only cells that
                    // repeat the type text.
                    row.AddComboBoxCell(KeyInRoadConstants.HalSegmentTypes.GetByKey((int)element.Type),
                        KeyInRoadConstants.HalSegmentSelectableTypes, OnChangeHalSegmentType,
                        OnGetDisabledItems, KeyInRoadConstants.COL_HAL_TYPE);
                    row.AddReadonlyCell(type);
                    row.AddReadonlyCell(type);
                    row.AddReadonlyCell(type);
                    row.AddReadonlyCell(type);
                    row.AddReadonlyCell(type);
                    row.AddReadonlyCell(type);
                    break;
            }
            return row;
        }

        /// <summary>
        /// Lists the types that may not be chosen for the row at iCurrentRow. The list depends only
        /// on the type of the row directly above.
        /// </summary>
        protected override IEnumerable<EntryItem<int>> OnGetDisabledItems(DataGridComboBoxCell comboBoxCell, int iCurrentRow, int iCurrentCol)
        {
            if (iCurrentRow <= 0 || iCurrentRow >= DataTable.Rows.Count)
                yield return null;

            HalElementRow previousRow = GetRowAt(iCurrentRow - 1) as HalElementRow;
            // After an arc the list holds a single null entry and nothing else.
            if (previousRow.ElementType == HalElementType.Arc)
            {
                yield return null;
                yield break;
            }

            // After a spiral in, another spiral in and a combining spiral are blocked, matching
            // the CheckCurveRow errors for those pairs.
            if (previousRow.ElementType == HalElementType.SpiralIn)
            {
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.SpiralIn);
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.CombiningSpiral);
                yield break;
            }

            if (previousRow.ElementType == HalElementType.SpiralOut)
            {
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.SpiralOut);
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.CombiningSpiral);
                yield break;
            }

            // After a combining spiral, line, both spirals and combining spiral are blocked, so
            // arc stays selectable. This matches CheckCurveRow, which reports any of those four
            // after a combining spiral.
            if (previousRow.ElementType == HalElementType.CombiningSpiral)
            {
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.Line);
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.SpiralIn);
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.SpiralOut);
                yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.CombiningSpiral);
                yield break;
            }

            // After a line, POB or any other type, only the combining spiral is blocked. As a
            // result, a combining spiral can be chosen only directly after an arc.
            yield return KeyInRoadConstants.HalSegmentTypes.GetByKey((int)HalElementType.CombiningSpiral);
        }

        /// <summary>
        /// Scans each row from 1 against the row above and stops at the first broken rule. On
        /// failure it returns false with errorMsg set and errorCell at column 0 of the row blamed.
        /// With no error it returns true and errorCell stays (-1, -1). Arc rows themselves are
        /// never checked.
        /// </summary>
        private bool CheckCurveRow(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            errorMsg = null;
            errorCell = new DataGridCell(-1, -1);

            for (int iCurrentRow = 1; iCurrentRow < DataTable.Rows.Count; iCurrentRow++)
            {
                HalElementRow curRow = GetRowAt(iCurrentRow) as HalElementRow;
                HalElementRow preRow = GetRowAt(iCurrentRow - 1) as HalElementRow;
                int iErrorRow = iCurrentRow;
                switch (curRow.ElementType)
                {
                    // A line, spiral in or spiral out directly after a combining spiral means that
                    // combining spiral is not followed by an arc. The error is reported on the
                    // current row.
                    case HalElementType.Line:
                        if (preRow.ElementType == HalElementType.CombiningSpiral)
                            errorMsg = SCS900Strings.Err_CombiningSpiralBetweenArcs;
                        break;
                    case HalElementType.SpiralIn:
                        if (preRow.ElementType == HalElementType.SpiralIn)
                            errorMsg = SCS900Strings.Err_NoSpiralInAfterSpiralIn;
                        else if (preRow.ElementType == HalElementType.CombiningSpiral)
                            errorMsg = SCS900Strings.Err_CombiningSpiralBetweenArcs;
                        break;
                    case HalElementType.SpiralOut:
                        if (preRow.ElementType == HalElementType.SpiralOut)
                            errorMsg = SCS900Strings.Err_NoSpiralOutAfterSpiralOut;
                        else if (preRow.ElementType == HalElementType.CombiningSpiral)
                            errorMsg = SCS900Strings.Err_CombiningSpiralBetweenArcs;
                        break;
                    // A combining spiral with no arc before it is reported on the row above.
                    // Example: POB, Line, CombiningSpiral fails at row 2, and errorCell points to
                    // row 1.
                    case HalElementType.CombiningSpiral:
                        if (preRow.ElementType != HalElementType.Arc)
                        {
                            errorMsg = SCS900Strings.Err_CombiningSpiralBetweenArcs2;
                            iErrorRow = iCurrentRow - 1;
                        }
                        break;
                }

                // errorMsg starts null and is set in at most one case per row, so the first hit
                // ends the scan.
                if (errorMsg != null)
                {
                    errorCell = new DataGridCell(iErrorRow, 0);
                    break;
                }
            }

            return errorMsg == null;
        }

        /// <summary>
        /// Refreshes the spiral links on every row from 1 down, giving each row its neighbours
        /// above and below.
        /// </summary>
        public override void UpdateDataAfterValidated()
        {
            for (int i = 1; i < DataTable.Rows.Count; i++)
            {
                HalElementRow curRow = GetRowAt(i) as HalElementRow;
                HalElementRow preRow = GetRowAt(i - 1) as HalElementRow;
                HalElementRow nextRow = GetRowAt(i + 1) as HalElementRow;
                ValidateSpiralInRow(curRow, preRow, nextRow);
            }
        }

        /// <summary>
        /// The empty-alignment and curve-order checks run only when the table holds an alignment or
        /// an empty start is not allowed. An empty table that may stay empty goes straight to the
        /// base checks. CheckEmptyAlignment runs first, so curve order is judged only once it
        /// passes, and each passing check's out values are replaced by the next.
        /// </summary>
        public override bool ValidateData(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            if (!IsEmptyAlignment() || !IsEmptyPOBAllowed)
            {
                if (!CheckEmptyAlignment(out errorMsg, out errorCell))
                    return false;
                if (!CheckCurveRow(out errorMsg, out errorCell))
                    return false;
            }

            return base.ValidateData(out errorMsg, out errorCell);
        }

        /// <summary>
        /// Links a spiral row to the curve it meets. A spiral out after a spiral in or an arc takes
        /// that row's direction, and its radius when not missing, and both cells are locked. A
        /// spiral in directly before an arc does the same from the arc. Otherwise both cells are
        /// unlocked, and rows of other types are left alone.
        /// </summary>
        private void ValidateSpiralInRow(HalElementRow curRow, HalElementRow preRow, HalElementRow nextRow)
        {
            if (curRow.ElementType == HalElementType.SpiralOut)
            {
                if (preRow.ElementType == HalElementType.SpiralIn || preRow.ElementType == HalElementType.Arc)
                {
                    //take over direction and radius of the preceding curve
                    curRow.SetDirectionCellValue(preRow.GetDirectionCellValue());
                    // Example: an arc with radius 250 and direction Right above a spiral out sets
                    // both values on the spiral out. If the arc's radius is still missing, the
                    // spiral out keeps its own radius but still takes the direction.
                    if (preRow.GetRadiusCellValue() != NULL_VALUE)
                        curRow.SetRadiusCellValue(preRow.GetRadiusCellValue());
                    curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_DIRECTION).IsReadOnly = true;
                    curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_RADIUS).IsReadOnly = true;
                    return;
                }
                curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_DIRECTION).IsReadOnly = false;
                curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_RADIUS).IsReadOnly = false;
                return;
            }

            if (curRow.ElementType == HalElementType.SpiralIn)
            {
                // A null nextRow is treated like a non-arc neighbour, so the cells are unlocked.
                if (nextRow != null && nextRow.ElementType == HalElementType.Arc)
                {
                    //take over direction and radius of the following arc
                    curRow.SetDirectionCellValue(nextRow.GetDirectionCellValue());
                    if (nextRow.GetRadiusCellValue() != NULL_VALUE)
                        curRow.SetRadiusCellValue(nextRow.GetRadiusCellValue());
                    curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_DIRECTION).IsReadOnly = true;
                    curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_RADIUS).IsReadOnly = true;
                    return;
                }
                curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_DIRECTION).IsReadOnly = false;
                curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_RADIUS).IsReadOnly = false;
            }
        }

        /// <summary>
        /// Writes computed results back into the grid, pairing the i-th element with row i. Only
        /// rows 1 through Count - 2 are touched, so with five rows only rows 1 to 3 change, and
        /// elements that are not segments are skipped. Each touched row is re-linked to its spiral
        /// neighbours and gets the segment's North and East. The method always returns true.
        /// </summary>
        public override bool UpdateElements(IEnumerable<IHalElement> elements)
        {
            int i = 0;
            foreach (IHalElement element in elements)
            {
                if (i >= 1 && i < DataTable.Rows.Count - 1)
                {
                    if (element is HalSegmentBasedElement segment)
                    {
                        HalElementRow curRow = GetRowAt(i) as HalElementRow;
                        HalElementRow preRow = GetRowAt(i - 1) as HalElementRow;
                        HalElementRow nextRow = GetRowAt(i + 1) as HalElementRow;
                        ValidateSpiralInRow(curRow, preRow, nextRow);

                        curRow.SetNorthingCellValue(segment.North);
                        curRow.SetEastingCellValue(segment.East);
                        // Only from row 2 on does a segment flagged IsUsingCalculatedAzimuth show
                        // its NorthAzimuth as the tangent value. This matches UpdateTangentValue,
                        // which adds the tangent mapping only from row 2.
                        if (i > 1 && segment.IsUsingCalculatedAzimuth)
                            curRow.SetAzimuthTangentValue(segment.NorthAzimuth, true);
                    }
                }
                i++;
            }

            return true;
        }

        /// <summary>
        /// Runs after each add, change, delete and insert. It re-links every spiral row from 1 on.
        /// For rows from 2 on, it adds the tangent keyword, mapped to NULL_VALUE, to the azimuth
        /// cell, so typing the keyword stores a missing azimuth. Rows 0 and 1 never get the
        /// mapping.
        /// </summary>
        private void UpdateTangentValue()
        {
            for (int i = 1; i < DataTable.Rows.Count; i++)
            {
                HalElementRow curRow = GetRowAt(i) as HalElementRow;
                HalElementRow previousRow = GetRowAt(i - 1) as HalElementRow;
                HalElementRow nextRow = GetRowAt(i + 1) as HalElementRow;
                ValidateSpiralInRow(curRow, previousRow, nextRow);

                if (i < 2)
                    continue;

                DataGridDoubleTextBoxCell azimuthCell = curRow.GetCellByHeaderText(KeyInRoadConstants.COL_HAL_AZIMUTH) as DataGridDoubleTextBoxCell;
                // The ContainsStringMapping check keeps the same mapping from being added twice,
                // since this runs after every edit.
                if (azimuthCell != null && !azimuthCell.ContainsStringMapping(KeyInRoadConstants.TANGENT))
                    azimuthCell.AddStringMapping(KeyInRoadConstants.TANGENT, NULL_VALUE);
            }
        }

        /// <summary>
        /// If the base class refuses the element, false is returned and the rows are not refreshed.
        /// </summary>
        public override bool AddElement(IHalElement element)
        {
            if (!base.AddElement(element))
                return false;

            UpdateTangentValue();
            return true;
        }

        /// <summary>
        /// As with AddElement, the refresh runs only after the base change succeeds.
        /// </summary>
        public override bool ChangeElementRowAt(int iRowNum, IHalElement element)
        {
            if (!base.ChangeElementRowAt(iRowNum, element))
                return false;

            UpdateTangentValue();
            return true;
        }

        /// <summary>
        /// After row 1 is deleted, the row now at index 1 has its azimuth tangent value removed
        /// unless it is undefined. This step is needed because UpdateTangentValue only adds tangent
        /// mappings and never removes one from row 1.
        /// </summary>
        public override bool DeleteElementAt(int iRowNum)
        {
            if (!base.DeleteElementAt(iRowNum))
                return false;

            if (iRowNum == 1)
            {
                HalElementRow curRow = GetRowAt(iRowNum) as HalElementRow;
                if (curRow.ElementType != HalElementType.Undefined)
                    curRow.RemoveAzimuthTangentValue();
            }

            UpdateTangentValue();

            return true;
        }

        /// <summary>
        /// Inserting at row 1 moves the previous first segment to row 2. Unless that row is
        /// undefined, it has its azimuth set to the tangent value with NULL_VALUE, and
        /// UpdateTangentValue then gives it the keyword mapping.
        /// </summary>
        public override bool InsertElementRowAt(int iRowNum, IHalElement element)
        {
            if (!base.InsertElementRowAt(iRowNum, element))
                return false;

            if (iRowNum == 1)
            {
                HalElementRow nextRow = GetRowAt(iRowNum + 1) as HalElementRow;
                if (nextRow.ElementType != HalElementType.Undefined)
                    nextRow.SetAzimuthTangentValue(NULL_VALUE, false);
            }

            UpdateTangentValue();

            return true;
        }

        /// <summary>
        /// Maps each HalElementData field to its column header, the same header texts that
        /// GetCellByHeaderText looks up elsewhere in this class. Any other value gives null.
        /// </summary>
        protected override NLSmartString GetColumnHeaderText(HalElementData data)
        {
            NLSmartString columnText = null;
            switch (data)
            {
                case HalElementData.N:
                    columnText = KeyInRoadConstants.COL_HAL_NORTHING;
                    break;
                case HalElementData.E:
                    columnText = KeyInRoadConstants.COL_HAL_EASTING;
                    break;
                case HalElementData.STN:
                    columnText = KeyInRoadConstants.COL_HAL_STATION;
                    break;
                case HalElementData.AZ:
                    columnText = KeyInRoadConstants.COL_HAL_AZIMUTH;
                    break;
                case HalElementData.L:
                    columnText = KeyInRoadConstants.COL_HAL_LENGTH;
                    break;
                case HalElementData.D:
                    columnText = KeyInRoadConstants.COL_HAL_DIRECTION;
                    break;
                case HalElementData.R:
                    columnText = KeyInRoadConstants.COL_HAL_RADIUS;
                    break;
            }
            return columnText;
        }
    }
}
