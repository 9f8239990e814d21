// Stand-in for the host application: the data grid's check box click event.
using System;

namespace Brimeto.SCS900.UI
{
    /// <summary>Handles a click on a check box cell of a data grid.</summary>
    public delegate void DataGridCheckBoxEventHandler(object sender, DataGridCheckBoxEventArgs e);

    /// <summary>The cell whose check box was clicked: its row and its grid column.</summary>
    public class DataGridCheckBoxEventArgs : EventArgs
    {
        public DataGridCheckBoxEventArgs(int rowNum, int colNum)
        {
            RowNum = rowNum;
            ColNum = colNum;
        }

        public int RowNum { get; private set; }

        public int ColNum { get; private set; }
    }
}
