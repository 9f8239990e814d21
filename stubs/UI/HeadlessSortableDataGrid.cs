// Stand-in for the host application: the sortable data grid (a list of row objects shown by columns).
namespace Brimeto.SCS900.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>A column of a sortable grid.</summary>
    public interface IGCSortableDataGridColumn
    {
        NLSmartString Heading { get; }

        string DataName { get; }
    }

    public class ColumnHeaderClickedEventArgs : EventArgs
    {
        public ColumnHeaderClickedEventArgs(IGCSortableDataGridColumn column)
        {
            Column = column;
        }

        public IGCSortableDataGridColumn Column { get; }
    }

    /// <summary>A grid whose rows are objects; a column shows the row's property of the column's data name.</summary>
    public interface IGCSortableDataGrid : IGCUIControl
    {
        event Action<int> CurrentRowChanged;

        event Action<IGCSortableDataGridColumn> SortingChanged;

        event Action<ColumnHeaderClickedEventArgs> ColumnHeaderClicked;

        bool SetSelectedRowOnGridMouseDown { get; set; }

        IActionRunner ActionRunner { get; set; }

        IList DataSource { get; set; }

        int CurrentRow { get; }

        bool IsRowSelected { get; }

        void AddCustomDrawnColumn(NLSmartString heading, string dataName, bool encodeColumnName, IGCDataGridColumnDrawer drawer);

        void AddTextColumn(NLSmartString heading, string dataName, bool encodeColumnName);

        void AddDistanceColumn(NLSmartString heading, string dataName, bool encodeColumnName);

        void AddElevationColumn(NLSmartString heading, string dataName, bool encodeColumnName);

        void SetCurrentRow(int row);

        void SetCurrentRow(object row);
    }

    public class GCSortableDataGrid : HeadlessControl, IGCSortableDataGrid
    {
        private readonly List<Column> columns = new List<Column>();

        private sealed class Column : IGCSortableDataGridColumn
        {
            public NLSmartString Heading { get; set; }

            public string DataName { get; set; }

            public bool IsText { get; set; }
        }

        public event Action<int> CurrentRowChanged;

        public event Action<IGCSortableDataGridColumn> SortingChanged;

        public event Action<ColumnHeaderClickedEventArgs> ColumnHeaderClicked;

        public bool SetSelectedRowOnGridMouseDown { get; set; }

        public IActionRunner ActionRunner { get; set; }

        public IList DataSource { get; set; }

        public int CurrentRow { get; private set; } = -1;

        public bool IsRowSelected
        {
            get { return DataSource != null && CurrentRow >= 0 && CurrentRow < DataSource.Count; }
        }

        /// <summary>The heading of the first text column (the grid is found by it).</summary>
        public override string Label
        {
            get
            {
                Column text = columns.FirstOrDefault(c => c.IsText);
                return text == null ? string.Empty : NLSmartString.SafeToString(text.Heading);
            }
        }

        public override string Display
        {
            get
            {
                if (DataSource == null)
                {
                    return string.Empty;
                }

                return string.Join("; ", DataSource.Cast<object>().Select((row, i) =>
                    (i == CurrentRow ? "*" : string.Empty) + string.Join(" ", columns.Where(c => c.IsText).Select(c => Cell(row, c)))));
            }
        }

        public void AddCustomDrawnColumn(NLSmartString heading, string dataName, bool encodeColumnName, IGCDataGridColumnDrawer drawer)
        {
            columns.Add(new Column { Heading = heading, DataName = dataName });
        }

        public void AddTextColumn(NLSmartString heading, string dataName, bool encodeColumnName)
        {
            columns.Add(new Column { Heading = heading, DataName = dataName, IsText = true });
        }

        public void AddDistanceColumn(NLSmartString heading, string dataName, bool encodeColumnName)
        {
            AddTextColumn(heading, dataName, encodeColumnName);
        }

        public void AddElevationColumn(NLSmartString heading, string dataName, bool encodeColumnName)
        {
            AddTextColumn(heading, dataName, encodeColumnName);
        }

        public void SetCurrentRow(int row)
        {
            CurrentRow = row;
        }

        public void SetCurrentRow(object row)
        {
            CurrentRow = DataSource == null ? -1 : DataSource.IndexOf(row);
        }

        /// <summary>The user taps the row whose first text cell is this text (or the row of this index).</summary>
        public override void UserEnter(string value)
        {
            Column text = columns.FirstOrDefault(c => c.IsText);
            List<object> rows = DataSource == null ? new List<object>() : DataSource.Cast<object>().ToList();
            CurrentRow = FindIndex(rows.Select(r => text == null ? string.Empty : Cell(r, text)).ToList(), value);
            CurrentRowChanged?.Invoke(CurrentRow);
        }

        /// <summary>The row's property named as the column's data, or with the row type's prefix (PointName for Name).</summary>
        private static string Cell(object row, Column column)
        {
            PropertyInfo property = row.GetType().GetProperties()
                .FirstOrDefault(p => p.Name == column.DataName || p.Name.EndsWith(column.DataName, StringComparison.Ordinal));
            object value = property?.GetValue(row);
            return value is IFormattable number && !(value is Enum)
                ? number.ToString("0.###", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
