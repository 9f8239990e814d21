// Stand-in for the host application: a headless data grid over a DataTable (no window).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// Shows the rows of its data source, one column after another: a check box column as
    /// [x] or [ ], a text column as its text. The selected row is marked with *.
    /// </summary>
    public class GCDataGrid : HeadlessControl, IGCDataGrid
    {
        private readonly List<Column> columns = new List<Column>();

        private sealed class Column
        {
            public string Name;
            public bool IsCheckBox;

            /// <summary>The text column shown beside the check box (none if empty).</summary>
            public string TextName;
        }

        public event DataGridCheckBoxEventHandler OnCheckBoxClicked;

        public DataTable DataSource { get; set; }

        public int CurrentRow { get; private set; } = -1;

        public object HeightType { get; set; }

        public bool HideColumnHeadings { get; set; }

        public bool SetSelectedRowOnGridMouseDown { get; set; }

        public override string Display
        {
            get
            {
                if (DataSource == null)
                {
                    return string.Empty;
                }

                return string.Join("; ", DataSource.Rows.Cast<DataRow>().Select((row, i) =>
                    (i == CurrentRow ? "*" : string.Empty) + string.Join(" ", columns.Select(c => Cell(row, c)))));
            }
        }

        public void AddCheckBoxColumn(NLSmartString heading, string dataName, string controlName)
        {
            columns.Add(new Column { Name = dataName, IsCheckBox = true, TextName = controlName });
        }

        public void AddTextColumn(NLSmartString heading, object dataName)
        {
            columns.Add(new Column { Name = Convert.ToString(dataName) });
        }

        public void RedrawGrids()
        {
        }

        /// <summary>Selects the row (the grid highlights it in the given colours).</summary>
        public void SetSelectedRowColor(int row, Color foreColor, Color backColor, bool selected)
        {
            if (selected)
            {
                CurrentRow = row;
            }
        }

        /// <summary>
        /// The user taps the row with this text (or index): it becomes the selected row, and its
        /// check box, if the grid has one, changes state.
        /// </summary>
        public override void UserEnter(string value)
        {
            Column text = columns.FirstOrDefault(c => !c.IsCheckBox);
            Column check = columns.FirstOrDefault(c => c.IsCheckBox);
            List<DataRow> rows = DataSource == null ? new List<DataRow>() : DataSource.Rows.Cast<DataRow>().ToList();
            int index = FindIndex(rows.Select(r => text != null ? Cell(r, text) : check != null ? Text(r, check) : string.Empty).ToList(), value);
            CurrentRow = index;
            if (check != null)
            {
                DataRow row = rows[index];
                DataColumn data = DataColumnOf(check);
                row[data] = Convert.ToInt32(row[data]) == (int)CheckBoxState.CheckBoxChecked
                    ? CheckBoxState.CheckBoxUnchecked
                    : CheckBoxState.CheckBoxChecked;
                OnCheckBoxClicked?.Invoke(this, new DataGridCheckBoxEventArgs(index, columns.IndexOf(check)));
            }
        }

        /// <summary>
        /// The table column of a check box column: by its data name, or where the name is empty
        /// (a hidden name), the table's check box column at the same place among check box columns.
        /// </summary>
        private DataColumn DataColumnOf(Column column)
        {
            if (DataSource.Columns.Contains(column.Name))
            {
                return DataSource.Columns[column.Name];
            }

            int place = columns.Where(c => c.IsCheckBox).ToList().IndexOf(column);
            return DataSource.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(CheckBoxState)).ElementAt(place);
        }

        /// <summary>
        /// The text beside a check box: by its name, or where the name is empty, the table's other
        /// (not check box) column at the same place among check box columns.
        /// </summary>
        private string Text(DataRow row, Column column)
        {
            if (string.IsNullOrEmpty(column.TextName) && DataSource.Columns.Contains(column.Name))
            {
                return string.Empty;
            }

            int place = columns.Where(c => c.IsCheckBox).ToList().IndexOf(column);
            object value = DataSource.Columns.Contains(column.TextName ?? string.Empty) ? row[column.TextName]
                : row[DataSource.Columns.Cast<DataColumn>().Where(c => c.DataType != typeof(CheckBoxState)).ElementAt(place)];
            return value is INLFormattableSmartString text ? Text(text) : Convert.ToString(value);
        }

        private string Cell(DataRow row, Column column)
        {
            if (column.IsCheckBox && !DataSource.Columns.Contains(column.Name))
            {
                object state = row[DataColumnOf(column)];
                return (Convert.ToInt32(state) == (int)CheckBoxState.CheckBoxChecked ? "[x] " : "[ ] ") + Text(row, column);
            }

            object value = row[column.Name];
            if (column.IsCheckBox)
            {
                // A DataTable keeps an enum column's values as numbers.
                return value != null && value != DBNull.Value && Convert.ToInt32(value) == (int)CheckBoxState.CheckBoxChecked ? "[x]" : "[ ]";
            }

            return value is INLFormattableSmartString text ? Text(text) : Convert.ToString(value);
        }
    }
}
