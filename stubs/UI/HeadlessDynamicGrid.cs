// Stand-in for the host application: the dynamic data grid (rows of typed cells over an element table), headless.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Resources;
using DataGridCell = System.Windows.Forms.DataGridCell;

namespace Brimeto.SCS900.UI
{
    /// <summary>Data handed to the handler of a table event; the handler may put its answer into it.</summary>
    public class DataEventArgs : EventArgs
    {
        public object Data { get; set; }
    }

    /// <summary>A table event (the table's data was checked); true when the handler is content.</summary>
    public delegate bool DataEventHandler(object sender, DataEventArgs e);

    /// <summary>The user picked another item in a combo box cell.</summary>
    public delegate void DataGridComboBoxSelectItemChangedEventHandler(DataGridComboBoxCell cell, int iRow, int iCol);

    /// <summary>The user changed the value of a number cell.</summary>
    public delegate void DataGridDoubleTextBoxValueChangedEventHandler(DataGridDoubleTextBoxCell cell, int iRow, int iCol);

    /// <summary>The items of a combo box cell that cannot be picked now.</summary>
    public delegate IEnumerable<EntryItem<int>> DataGridGetDisabledItemsHandler(DataGridComboBoxCell cell, int iRow, int iCol);

    /// <summary>A cell of a dynamic grid row.</summary>
    public interface IDataGridDynamicCell
    {
        /// <summary>The header of the column the cell stands in (null for a cell without one).</summary>
        NLSmartString ColumnHeaderText { get; }

        bool IsReadOnly { get; set; }

        /// <summary>Whether the cell holds a value it accepts.</summary>
        bool IsValueValid { get; }

        /// <summary>Why the value is not accepted (null when it is).</summary>
        NLSmartString ErrorMessage { get; }

        NLSmartString ToSmartString();

        /// <summary>The user types or picks <paramref name="text"/> in the cell at this place.</summary>
        void UserEnter(string text, int iRow, int iCol);
    }

    /// <summary>A row of a dynamic grid.</summary>
    public interface IDynamicGridRow
    {
        IDataGridDynamicCell[] Cells { get; }
    }

    /// <summary>A cell that shows a text and takes no input (or shows nothing).</summary>
    public class DataGridReadonlyCell : IDataGridDynamicCell
    {
        private readonly NLSmartString text;

        public DataGridReadonlyCell(NLSmartString text, NLSmartString header)
        {
            this.text = text ?? NLSmartString.Empty;
            ColumnHeaderText = header;
        }

        public NLSmartString ColumnHeaderText { get; }

        public bool IsReadOnly
        {
            get { return true; }
            set { }
        }

        public bool IsValueValid
        {
            get { return true; }
        }

        public NLSmartString ErrorMessage
        {
            get { return null; }
        }

        public NLSmartString ToSmartString()
        {
            return text;
        }

        public void UserEnter(string text, int iRow, int iCol)
        {
            throw new ArgumentException("The cell at row " + iRow + ", column " + iCol + " is read-only.");
        }
    }

    /// <summary>A combo box cell: its current item among a list, with the items that are disabled now.</summary>
    public class DataGridComboBoxCell : IDataGridDynamicCell
    {
        private readonly DataGridComboBoxSelectItemChangedEventHandler changed;
        private readonly DataGridGetDisabledItemsHandler disabled;
        private readonly NLSmartString shortText;

        public DataGridComboBoxCell(EntryItem<int> current, EntryItemList<int> items, DataGridComboBoxSelectItemChangedEventHandler changed,
            DataGridGetDisabledItemsHandler disabled, NLSmartString shortText, NLSmartString header)
        {
            CurrentValue = current;
            Items = items ?? new EntryItemList<int>();
            this.changed = changed;
            this.disabled = disabled;
            this.shortText = shortText;
            ColumnHeaderText = header;
        }

        public EntryItem<int> CurrentValue { get; set; }

        public EntryItemList<int> Items { get; }

        public NLSmartString ColumnHeaderText { get; }

        public bool IsReadOnly { get; set; }

        public bool IsValueValid
        {
            get { return CurrentValue != null; }
        }

        public NLSmartString ErrorMessage
        {
            get { return IsValueValid ? null : SCS900Strings.Err_NotAValidValue; }
        }

        /// <summary>The short text the cell shows for its item where it has one, else the item's text.</summary>
        public NLSmartString ToSmartString()
        {
            return shortText ?? CurrentValue?.ToSmartString() ?? NLSmartString.Empty;
        }

        /// <summary>Picks the item with this text (or index); a disabled item cannot be picked.</summary>
        public void UserEnter(string text, int iRow, int iCol)
        {
            if (IsReadOnly)
            {
                throw new ArgumentException("The cell at row " + iRow + ", column " + iCol + " is read-only.");
            }

            int index = HeadlessControl.FindIndex(Items.Select(i => NLSmartString.SafeToString(i.ToSmartString())).ToList(), text);
            EntryItem<int> item = Items[index];
            List<EntryItem<int>> off = disabled == null ? new List<EntryItem<int>>() : disabled(this, iRow, iCol).Where(i => i != null).ToList();
            if (off.Any(i => i.Key == item.Key))
            {
                throw new ArgumentException("'" + text + "' cannot be picked in row " + iRow + " now.");
            }

            CurrentValue = item;
            changed?.Invoke(this, iRow, iCol);
        }
    }

    /// <summary>The base of a grid row: the cells it was given, in order, found by their column header.</summary>
    public abstract class BaseDynamicGridRow : IDynamicGridRow
    {
        private readonly List<IDataGridDynamicCell> cells = new List<IDataGridDynamicCell>();

        public IDataGridDynamicCell[] Cells
        {
            get { return cells.ToArray(); }
        }

        private static bool SameHeader(NLSmartString a, NLSmartString b)
        {
            return a != null && b != null && NLSmartString.SafeToString(a) == NLSmartString.SafeToString(b);
        }

        public IDataGridDynamicCell GetCellByHeaderText(NLSmartString header)
        {
            return cells.FirstOrDefault(c => SameHeader(c.ColumnHeaderText, header));
        }

        public int GetColumnNumberByHeaderText(NLSmartString header)
        {
            return cells.FindIndex(c => SameHeader(c.ColumnHeaderText, header));
        }

        public DataGridDoubleTextBoxCell AddDoubleCell(double value, IDoubleFormatter formatter, NLSmartString header)
        {
            return AddDoubleCell(value, formatter, null, header);
        }

        public DataGridDoubleTextBoxCell AddDoubleCell(double value, IDoubleFormatter formatter,
            DataGridDoubleTextBoxValueChangedEventHandler handler, NLSmartString header)
        {
            var cell = new DataGridDoubleTextBoxCell(value, formatter, handler, header);
            cells.Add(cell);
            return cell;
        }

        public DataGridDoubleTextBoxCell GetDoubleCell(NLSmartString header)
        {
            return GetCellByHeaderText(header) as DataGridDoubleTextBoxCell;
        }

        /// <summary>The number in the column's cell (the missing value when there is no number cell).</summary>
        public double GetDoubleCellValue(NLSmartString header)
        {
            DataGridDoubleTextBoxCell cell = GetDoubleCell(header);
            return cell == null ? NLConstants.MissingValue : cell.Value;
        }

        public void SetDoubleCellValue(NLSmartString header, double value)
        {
            DataGridDoubleTextBoxCell cell = GetDoubleCell(header);
            if (cell != null)
            {
                cell.Value = value;
            }
        }

        public void AddDoubleStringMapping(NLSmartString header, double value, string text)
        {
            GetDoubleCell(header)?.AddStringMapping(text, value);
        }

        public void RemoveDoubleStringMapping(NLSmartString header, string text)
        {
            GetDoubleCell(header)?.RemoveStringMapping(text);
        }

        public DataGridComboBoxCell AddComboBoxCell(EntryItem<int> current, EntryItemList<int> items,
            DataGridComboBoxSelectItemChangedEventHandler handler, NLSmartString header)
        {
            return AddComboBoxCell(current, items, handler, null, null, header);
        }

        public DataGridComboBoxCell AddComboBoxCell(EntryItem<int> current, EntryItemList<int> items,
            DataGridComboBoxSelectItemChangedEventHandler handler, DataGridGetDisabledItemsHandler disabled, NLSmartString header)
        {
            return AddComboBoxCell(current, items, handler, disabled, null, header);
        }

        public DataGridComboBoxCell AddComboBoxCell(EntryItem<int> current, EntryItemList<int> items,
            DataGridComboBoxSelectItemChangedEventHandler handler, NLSmartString shortText, NLSmartString header)
        {
            return AddComboBoxCell(current, items, handler, null, shortText, header);
        }

        public DataGridComboBoxCell AddComboBoxCell(EntryItem<int> current, EntryItemList<int> items,
            DataGridComboBoxSelectItemChangedEventHandler handler, DataGridGetDisabledItemsHandler disabled, NLSmartString shortText,
            NLSmartString header)
        {
            var cell = new DataGridComboBoxCell(current, items, handler, disabled, shortText, header);
            cells.Add(cell);
            return cell;
        }

        public void SetComboBoxCellValue(NLSmartString header, EntryItem<int> value)
        {
            if (GetCellByHeaderText(header) is DataGridComboBoxCell cell)
            {
                cell.CurrentValue = value;
            }
        }

        public EntryItem<int> GetComboCellValue(NLSmartString header)
        {
            return (GetCellByHeaderText(header) as DataGridComboBoxCell)?.CurrentValue;
        }

        public void AddReadonlyCell(NLSmartString text)
        {
            AddReadonlyCell(text, null);
        }

        public void AddReadonlyCell(NLSmartString text, NLSmartString header)
        {
            cells.Add(new DataGridReadonlyCell(text, header));
        }

        public void AddEmptyCell()
        {
            cells.Add(new DataGridReadonlyCell(NLSmartString.Empty, null));
        }
    }

    /// <summary>
    /// The rows a dynamic grid shows (one row object a data row), with the check of their data and
    /// the handler told when the data was checked.
    /// </summary>
    public abstract class DynamicGridDataTable
    {
        private const string RowColumn = "Row";

        protected DynamicGridDataTable(int columnNum, NLSmartString selectColumnHeader)
        {
            ColumnCount = columnNum;
            SelectColumnHeader = selectColumnHeader;
            DataTable = new DataTable();
            DataTable.Columns.Add(RowColumn, typeof(object));
        }

        public DataTable DataTable { get; }

        public int ColumnCount { get; }

        /// <summary>The column whose cell is selected when a row is selected.</summary>
        public NLSmartString SelectColumnHeader { get; }

        /// <summary>The row selected now (-1 for none).</summary>
        public int CurrentRow { get; set; } = -1;

        /// <summary>Told when the table's own checks passed; it may put an error into the event's data.</summary>
        public DataEventHandler TableDataValidatedEventHandler { get; set; }

        public IDynamicGridRow GetRowAt(int iRow)
        {
            return iRow >= 0 && iRow < DataTable.Rows.Count ? (IDynamicGridRow)DataTable.Rows[iRow][RowColumn] : null;
        }

        protected void InsertRowAt(int iRow, IDynamicGridRow row)
        {
            DataRow data = DataTable.NewRow();
            data[RowColumn] = row;
            DataTable.Rows.InsertAt(data, iRow);
        }

        protected void ReplaceRowAt(int iRow, IDynamicGridRow row)
        {
            DataTable.Rows[iRow][RowColumn] = row;
        }

        protected void RemoveRowAt(int iRow)
        {
            DataTable.Rows.RemoveAt(iRow);
            if (CurrentRow >= DataTable.Rows.Count)
            {
                CurrentRow = DataTable.Rows.Count - 1;
            }
        }

        public void RemoveAll()
        {
            DataTable.Rows.Clear();
            CurrentRow = -1;
        }

        /// <summary>
        /// Tells the handler that the table's data was checked; true when there is no handler or it
        /// reported no error (left the event's data empty) and was content.
        /// </summary>
        protected bool NotifyTableDataValidated(DataEventArgs e)
        {
            DataEventHandler handler = TableDataValidatedEventHandler;
            if (handler == null)
            {
                return true;
            }

            bool content = handler(this, e);
            return content && e.Data == null;
        }

        /// <summary>
        /// Checks the data: false with a message when it is refused; a cell that holds no accepted
        /// value is given back in <paramref name="errorCell"/> (row -1 when none).
        /// </summary>
        public virtual bool ValidateData(out NLSmartString errorMsg, out DataGridCell errorCell)
        {
            errorMsg = null;
            errorCell = new DataGridCell(-1, -1);
            for (int i = 0; i < DataTable.Rows.Count; i++)
            {
                IDataGridDynamicCell[] cells = GetRowAt(i).Cells;
                for (int j = 0; j < cells.Length; j++)
                {
                    if (!cells[j].IsValueValid)
                    {
                        errorCell = new DataGridCell(i, j);
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>Called once the data passed its checks.</summary>
        public virtual void UpdateDataAfterValidated()
        {
        }
    }

    /// <summary>The tables of elements (horizontal or vertical alignment) a grid edits.</summary>
    public interface IElementTable<T>
    {
        IEnumerable<T> Elements { get; }

        bool AddElement(T element);

        bool InsertElementRowAt(int iRowNum, T element);

        bool ChangeElementRowAt(int iRowNum, T element);

        bool DeleteElementAt(int iRowNum);

        void RemoveAll();
    }

    /// <summary>A grid table with one row an element: the rows are made from the elements and read back as elements.</summary>
    public abstract class BaseElementTable<T> : DynamicGridDataTable, IElementTable<T>
        where T : class
    {
        protected BaseElementTable(int columnNum, NLSmartString selectColumnHeader)
            : base(columnNum, selectColumnHeader)
        {
        }

        /// <summary>The element each row holds, first row first.</summary>
        public IEnumerable<T> Elements
        {
            get
            {
                var elements = new List<T>();
                for (int i = 0; i < DataTable.Rows.Count; i++)
                {
                    elements.Add(GetElement(GetRowAt(i)));
                }

                return elements;
            }
        }

        protected abstract T GetElement(IDynamicGridRow gridRow);

        protected abstract IDynamicGridRow CreateElementRow(T element);

        public virtual bool AddElement(T element)
        {
            return InsertRow(DataTable.Rows.Count, element);
        }

        public virtual bool InsertElementRowAt(int iRowNum, T element)
        {
            return InsertRow(iRowNum, element);
        }

        /// <summary>Inserts the element's row; <paramref name="selectLastRow"/> selects the (empty) last row after it.</summary>
        public bool InsertElementRowAt(int iRowNum, T element, bool selectLastRow)
        {
            if (!InsertElementRowAt(iRowNum, element))
            {
                return false;
            }

            if (selectLastRow)
            {
                CurrentRow = DataTable.Rows.Count - 1;
            }

            return true;
        }

        public virtual bool ChangeElementRowAt(int iRowNum, T element)
        {
            IDynamicGridRow row = element == null ? null : CreateElementRow(element);
            if (row == null || iRowNum < 0 || iRowNum >= DataTable.Rows.Count)
            {
                return false;
            }

            ReplaceRowAt(iRowNum, row);
            return true;
        }

        public virtual bool DeleteElementAt(int iRowNum)
        {
            if (iRowNum < 0 || iRowNum >= DataTable.Rows.Count)
            {
                return false;
            }

            RemoveRowAt(iRowNum);
            return true;
        }

        private bool InsertRow(int iRowNum, T element)
        {
            IDynamicGridRow row = element == null ? null : CreateElementRow(element);
            if (row == null || iRowNum < 0 || iRowNum > DataTable.Rows.Count)
            {
                return false;
            }

            InsertRowAt(iRowNum, row);
            return true;
        }
    }

    /// <summary>The grid control that edits a dynamic grid table.</summary>
    public interface IGCDynamicDataGrid : IGCUIControl
    {
        int CurrentRow { get; }

        void SetDataTable(DynamicGridDataTable table);

        void ResetDataTable();

        /// <summary>Checks the table's data; strictly, a cell without an accepted value refuses too.</summary>
        bool ValidateData(out NLSmartString errorMsg, bool validateStrictly);
    }

    public partial interface IGCUIFactory
    {
        IGCDynamicDataGrid CreateDynamicDataGrid();
    }

    public partial class GCUIFactory
    {
        public IGCDynamicDataGrid CreateDynamicDataGrid()
        {
            return new GCDynamicDataGrid();
        }
    }

    /// <summary>
    /// Shows its table's rows, one a line: "[row] Header=text | ..." (the selected row marked *).
    /// Headless it is found by the label "Grid". The user keys cells in as "row,column=text"
    /// entries (column: its header text or number), several separated by ';': a number is read
    /// by the cell's formatter, a combo box cell picks the item with that text. A plain "row"
    /// selects the row. As the grid does when the user leaves a cell, the table's data is then
    /// checked quietly (no message), so that what it computes from the rows shows.
    /// </summary>
    public class GCDynamicDataGrid : HeadlessControl, IGCDynamicDataGrid
    {
        public DynamicGridDataTable Table { get; private set; }

        public int CurrentRow
        {
            get { return Table == null ? -1 : Table.CurrentRow; }
        }

        public override string Label
        {
            get { return "Grid"; }
        }

        public override string Display
        {
            get
            {
                if (Table == null)
                {
                    return string.Empty;
                }

                var rows = new List<string>();
                for (int i = 0; i < Table.DataTable.Rows.Count; i++)
                {
                    IEnumerable<string> cells = Table.GetRowAt(i).Cells
                        .Select(c => new { Header = NLSmartString.SafeToString(c.ColumnHeaderText), Text = NLSmartString.SafeToString(c.ToSmartString()) })
                        .Where(c => c.Header.Length > 0 || c.Text.Length > 0)
                        .Select(c => c.Header.Length == 0 ? c.Text : c.Header + "=" + c.Text);
                    rows.Add((i == Table.CurrentRow ? "*" : string.Empty) + "[" + i + "] " + string.Join(" | ", cells));
                }

                return string.Join("; ", rows);
            }
        }

        public void SetDataTable(DynamicGridDataTable table)
        {
            Table = table;
            if (Table != null && Table.CurrentRow < 0 && Table.DataTable.Rows.Count > 0)
            {
                Table.CurrentRow = 0;
            }
        }

        public void ResetDataTable()
        {
            Table = null;
        }

        public override void UserEnter(string value)
        {
            foreach (string entry in (value ?? string.Empty).Split(';').Select(e => e.Trim()).Where(e => e.Length > 0))
            {
                int equals = entry.IndexOf('=');
                string place = equals < 0 ? entry : entry.Substring(0, equals);
                string[] parts = place.Split(',');
                int row = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
                IDynamicGridRow gridRow = Table.GetRowAt(row);
                if (gridRow == null)
                {
                    throw new ArgumentException("No row " + row + " in the grid.");
                }

                Table.CurrentRow = row;
                if (equals < 0 || parts.Length < 2)
                {
                    continue;
                }

                IDataGridDynamicCell[] cells = gridRow.Cells;
                int column = FindIndex(cells.Select(c => NLSmartString.SafeToString(c.ColumnHeaderText)).ToList(), parts[1].Trim());
                cells[column].UserEnter(entry.Substring(equals + 1), row, column);
                CheckQuietly();
            }
        }

        private void CheckQuietly()
        {
            NLSmartString error;
            DataGridCell cell;
            int selected = Table.CurrentRow;
            if (Table.ValidateData(out error, out cell) && cell.RowNumber < 0)
            {
                Table.UpdateDataAfterValidated();
            }

            Table.CurrentRow = selected;
        }

        public bool ValidateData(out NLSmartString errorMsg, bool validateStrictly)
        {
            errorMsg = null;
            if (Table == null)
            {
                return true;
            }

            DataGridCell cell;
            if (!Table.ValidateData(out errorMsg, out cell))
            {
                if (cell.RowNumber >= 0)
                {
                    Table.CurrentRow = cell.RowNumber;
                }

                return false;
            }

            if (cell.RowNumber >= 0)
            {
                // A cell holds no accepted value: it is selected, and a strict check refuses.
                Table.CurrentRow = cell.RowNumber;
                if (validateStrictly)
                {
                    IDataGridDynamicCell bad = Table.GetRowAt(cell.RowNumber).Cells[cell.ColumnNumber];
                    errorMsg = bad.ErrorMessage ?? SCS900Strings.Err_NotAValidValue;
                    return false;
                }

                return true;
            }

            Table.UpdateDataAfterValidated();
            return true;
        }
    }
}

namespace Brimeto.SCS900.Framework.Data
{
    using Brimeto.SCS900.UI;

    /// <summary>
    /// A number cell: its value shown by its formatter, or the text mapped to it (a value the
    /// user can pick by that text); the missing value stands for an empty cell.
    /// </summary>
    public partial class DataGridDoubleTextBoxCell : IDataGridDynamicCell
    {
        private readonly List<KeyValuePair<string, double>> mappings = new List<KeyValuePair<string, double>>();
        private readonly IDoubleFormatter formatter;
        private readonly DataGridDoubleTextBoxValueChangedEventHandler changed;

        /// <summary>The text typed that the formatter refused (null when the value was accepted).</summary>
        private string refusedText;

        private NLSmartString refusal;

        public DataGridDoubleTextBoxCell(double value, IDoubleFormatter formatter, DataGridDoubleTextBoxValueChangedEventHandler changed,
            NLSmartString header)
        {
            Value = value;
            this.formatter = formatter;
            this.changed = changed;
            ColumnHeaderText = header;
        }

        private double value;

        public double Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
                refusedText = null;
                refusal = null;
            }
        }

        public NLSmartString ColumnHeaderText { get; }

        public bool IsValueValid
        {
            get { return ErrorMessage == null; }
        }

        /// <summary>
        /// Why the value is not accepted: the formatter's message for a refused text, or for an
        /// empty cell where empty is not allowed (and no text maps to the missing value).
        /// </summary>
        public NLSmartString ErrorMessage
        {
            get
            {
                if (refusedText != null)
                {
                    return refusal;
                }

                if (NLConstants.IsMissingValue(value))
                {
                    return IsReadOnly || IsEmptyStringValueAllowed || MappedText(value) != null ? null : SCS900Strings.Err_NotAValidValue;
                }

                try
                {
                    formatter?.FromString(NLSmartString.SafeToString(formatter.ToString(value, true)));
                    return null;
                }
                catch (NLSmartStringException e)
                {
                    return e.SmartMessage;
                }
            }
        }

        public void AddStringMapping(string text, double mappedValue)
        {
            RemoveStringMapping(text);
            mappings.Add(new KeyValuePair<string, double>(text ?? string.Empty, mappedValue));
        }

        public void RemoveStringMapping(string text)
        {
            mappings.RemoveAll(m => m.Key == (text ?? string.Empty));
        }

        public bool ContainsStringMapping(string text)
        {
            return mappings.Any(m => m.Key == (text ?? string.Empty));
        }

        private string MappedText(double mapped)
        {
            foreach (KeyValuePair<string, double> mapping in mappings)
            {
                if (mapping.Value == mapped || (NLConstants.IsMissingValue(mapping.Value) && NLConstants.IsMissingValue(mapped)))
                {
                    return mapping.Key;
                }
            }

            return null;
        }

        public NLSmartString ToSmartString()
        {
            if (refusedText != null)
            {
                return NLSmartString.FromFixedText(refusedText);
            }

            string mapped = MappedText(value);
            if (mapped != null)
            {
                return NLSmartString.FromFixedText(mapped);
            }

            if (NLConstants.IsMissingValue(value))
            {
                return NLSmartString.Empty;
            }

            return formatter == null ? NLSmartString.FromFixedText(value.ToString(CultureInfo.InvariantCulture)) : formatter.ToString(value);
        }

        /// <summary>
        /// The user types a number (read by the formatter) or a mapped text; a text the formatter
        /// refuses stays in the cell, which then holds no accepted value.
        /// </summary>
        public void UserEnter(string text, int iRow, int iCol)
        {
            if (IsReadOnly)
            {
                throw new ArgumentException("The cell at row " + iRow + ", column " + iCol + " is read-only.");
            }

            string typed = (text ?? string.Empty).Trim();
            KeyValuePair<string, double> mapping = mappings.FirstOrDefault(m => m.Key.Length > 0 && m.Key == typed);
            try
            {
                Value = mapping.Key != null ? mapping.Value : formatter == null ? double.Parse(typed, CultureInfo.InvariantCulture) : formatter.FromString(typed);
            }
            catch (NLSmartStringException e)
            {
                value = NLConstants.MissingValue;
                refusedText = typed;
                refusal = e.SmartMessage;
                return;
            }

            changed?.Invoke(this, iRow, iCol);
        }
    }
}
