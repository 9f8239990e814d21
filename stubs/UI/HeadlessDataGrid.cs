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
        }

        public event EventHandler OnCheckBoxClicked;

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
            columns.Add(new Column { Name = dataName, IsCheckBox = true });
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
            List<DataRow> rows = DataSource == null ? new List<DataRow>() : DataSource.Rows.Cast<DataRow>().ToList();
            int index = FindIndex(rows.Select(r => text == null ? string.Empty : Cell(r, text)).ToList(), value);
            CurrentRow = index;
            Column check = columns.FirstOrDefault(c => c.IsCheckBox);
            if (check != null)
            {
                DataRow row = rows[index];
                row[check.Name] = Convert.ToInt32(row[check.Name]) == (int)CheckBoxState.CheckBoxChecked
                    ? CheckBoxState.CheckBoxUnchecked
                    : CheckBoxState.CheckBoxChecked;
                OnCheckBoxClicked?.Invoke(this, EventArgs.Empty);
            }
        }

        private static string Cell(DataRow row, Column column)
        {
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
