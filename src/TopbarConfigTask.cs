/*
 * Edits which items one information bar shows and in what order. Creating the panel reads that
 * bar's stored string and fills a table with its enabled items first, checked, and then the
 * remaining items, unchecked. It binds that table to a check-box grid with up and down buttons.
 * The entries list mirrors the table row for row: moves reorder the list and rewrite the table
 * from it. Validation copies the check marks back and writes the checked items, in list order,
 * into the bar's parameter. Items that need a total station are left out when the application
 * doesn't support one.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;


internal class TopbarConfigTask : WorkflowPanelTask
{
    #region Fields
    /// <summary>
    /// Holds one entry per table row in the same order; the grid's current row indexes both, so
    /// they must stay the same length and order.
    /// </summary>
    List<TopbarEntry> entries = new List<TopbarEntry>(10);
    /// <summary>
    /// Selects the stored string: 1 picks the first bar's parameter, and any other value picks the
    /// second.
    /// </summary>
    int topbarIndex;
    IGCDataGrid dataGrid;
    DataTable dataTable = null;
    StringParam topbarParam = null;
    IGCBitmapButtonControl upButton, downButton;
    /// <summary>
    /// Kept from panel creation so populateData can ask the application whether a total station is
    /// supported.
    /// </summary>
    IGCUIFactory uiFactory;

    #endregion

    #region Constructor
    public TopbarConfigTask(IWorkflowArgs args, int topbarIndex)
        : base(args)
    {
        this.topbarIndex = topbarIndex;
        SetActionButtonText(SCS900Strings.Btn_OK);
    }
    #endregion

    public override NLSmartString TaskName
    {
        get
        {
            // Puts the bar index in the task name, so the two tabs are told apart by number.
            return SCS900Strings.Task_InformationBarFormat(NLSmartString.From(topbarIndex));
        }
    }

    protected override bool OnAction()
    {
        // ResetHAVA is called only while an instrument is connected; without one the OK action
        // just succeeds.
        if (Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.ConnectedToInstrument)
        {
            Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.ResetHAVA();
        }
        return true;
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        this.uiFactory = UIFactory;
        topbarParam = this.topbarIndex == 1 ? GetData(Topbar.TOPBAR_STR1ARG) as StringParam : GetData(Topbar.TOPBAR_STR2ARG) as StringParam;

        // Must follow the uiFactory assignment above, because populateData reads the application
        // from it.
        this.populateData();

        dataGrid = UIFactory.CreateDataGrid();
        dataGrid.HideColumnHeadings = true;
        dataGrid.AutoWidth = 85;
        dataGrid.SetSelectedRowOnGridMouseDown = true;
        dataGrid.AddCheckBoxColumn(NLSmartString.Empty, Topbar.KEY_ENABLED, Topbar.KEY_SHOW_IN_INFOBAR_LIST);
        dataGrid.AddTextColumn(NLSmartString.Empty, Topbar.KEY_VALUE);
        dataGrid.DataSource = this.dataTable;
        dataGrid.HeightType = UIControlHeightType.OneRemaining;

        // Highlights the first row on opening; with no entries there is no row to highlight.
        if (this.entries.Count > 0)
        {
            dataGrid.SetSelectedRowColor(0, Color.Black, Color.Gold, true);
        }
        panel.AddControl(this.dataGrid);

        this.upButton = UIFactory.CreateUpButton();
        this.upButton.AutoWidth = 10;
        this.upButton.Click += new System.EventHandler(this.onUpButtonClick);

        this.downButton = UIFactory.CreateDownButton();
        this.downButton.AutoWidth = 10;
        this.downButton.Click += new System.EventHandler(this.onDownButtonClick);

        panel.AddControl(this.upButton);
        panel.AddControl(this.downButton);

        return true;
    }

    private void onDownButtonClick(object sender, System.EventArgs e)
    {
        // The last row can't move down; with zero entries Count - 1 is -1, so an unselected grid
        // also returns here.
        if (this.dataGrid.CurrentRow == (this.entries.Count - 1))
        {
            return;
        }

        if (this.dataGrid.CurrentRow < 0)
        {
            return;
        }

        // Check marks the user toggled live only in the table, so they are copied into entries
        // before moveSelectedRow rewrites the table from the list.
        this.synchronizeEnabledStatus();

        TopbarEntry data = this.entries[this.dataGrid.CurrentRow];

        // Removing and then inserting one place lower swaps the entry with the one below: rows A,
        // B, C with row 0 selected become B, A, C.
        this.entries.Remove(data);
        this.entries.Insert(this.dataGrid.CurrentRow + 1, data);
        this.moveSelectedRow(this.dataGrid.CurrentRow + 1);
    }

    private void onUpButtonClick(object sender, System.EventArgs e)
    {
        // Row 0 and no selection (-1) both stop here.
        if (this.dataGrid.CurrentRow <= 0)
        {
            return;
        }

        this.synchronizeEnabledStatus();
        TopbarEntry data = this.entries[this.dataGrid.CurrentRow];

        this.entries.Remove(data);
        // Rows A, B, C with row 2 selected become A, C, B.
        this.entries.Insert(this.dataGrid.CurrentRow - 1, data);
        this.moveSelectedRow(this.dataGrid.CurrentRow - 1);
    }

    /// <summary>
    /// Takes in an enum <code>TopbarItems</code> and checks whether it is only available with a total station.
    /// </summary>
    /// <param name="currItem">The item to check.</param>
    /// <returns>True if the item needs a total station, false otherwise.</returns>
    private bool isTotalStationItem(TopbarConfigurationHelper.TopbarItems currItem)
    {
        switch (currItem)
        {
            // populateData hides these three items when the application doesn't support a total
            // station.
            case TopbarConfigurationHelper.TopbarItems.SlopeDistance:
            case TopbarConfigurationHelper.TopbarItems.VerticalOffset:
            case TopbarConfigurationHelper.TopbarItems.HorizontalOffset:
                return true;

            default:
                return false;
        }
    }

    private void populateData()
    {
        // A second call reuses the table and drops its columns and rows, so the adds below don't
        // duplicate them.
        if (this.dataTable == null)
        {
            this.dataTable = new DataTable();
        }
        else
        {
            this.dataTable.Columns.Clear();
            this.dataTable.Clear();
        }
        this.entries.Clear();

        // The column order matters, because moveSelectedRow and synchronizeEnabledStatus address
        // columns by position: 0 is the empty string, 1 the display name and 2 the check state.
        this.dataTable.Columns.Add(Topbar.KEY_SHOW_IN_INFOBAR_LIST, typeof(string));
        this.dataTable.Columns.Add(Topbar.KEY_VALUE, typeof(NLSmartString));
        this.dataTable.Columns.Add(Topbar.KEY_ENABLED, typeof(CheckBoxState));

        // Enabled items come first, in their stored order, so the bar's current layout is at the
        // top of the grid.
        List<TopbarConfigurationHelper.TopbarItems> enabledItems = TopbarConfigurationHelper.Instance.ReadTopbarSettings(this.topbarParam);
        foreach (TopbarConfigurationHelper.TopbarItems item in enabledItems)
        {
            // The filter applies to both lists, so a stored total-station item gets no entry and
            // isn't written back on validation.
            if (this.uiFactory.Application.SupportsTS || !this.isTotalStationItem(item))
            {
                this.dataTable.Rows.Add("", TopbarConfigurationHelper.Instance.TopbarToDisplayName(item), CheckBoxState.CheckBoxChecked);
                this.entries.Add(new TopbarEntry(item, true));
            }
        }

        // Items not in the enabled list follow, unchecked, in the order GetRemainingItems returns
        // them.
        List<TopbarConfigurationHelper.TopbarItems> remainingitems = TopbarConfigurationHelper.Instance.GetRemainingItems(enabledItems);
        foreach (TopbarConfigurationHelper.TopbarItems item in remainingitems)
        {
            if (this.uiFactory.Application.SupportsTS || !this.isTotalStationItem(item))
            {
                this.dataTable.Rows.Add("", TopbarConfigurationHelper.Instance.TopbarToDisplayName(item), CheckBoxState.CheckBoxUnchecked);
                this.entries.Add(new TopbarEntry(item, false));
            }
        }
    }

    /// <summary>
    /// This function refreshes the data grid rows from the item list and causes the selected row
    /// to be highlighted, called after rows have been moved
    /// </summary>
    /// <param name="newIndex">Index of the row to highlight.</param>
    private void moveSelectedRow(int newIndex)
    {
        // Rewrites every row from entries; the row count equals entries.Count because populateData
        // filled both together.
        for (int index = 0; index < this.entries.Count; index++)
        {
            this.dataTable.Rows[index][0] = "";
            this.dataTable.Rows[index][2] = (this.entries[index].IsChecked ? CheckBoxState.CheckBoxChecked : CheckBoxState.CheckBoxUnchecked);
            this.dataTable.Rows[index][1] = Brimeto.SCS900.FeatureSet.TopbarConfigurationHelper.Instance.TopbarToDisplayName(this.entries[index].Item);
        }

        if (this.entries.Count > 0)
        {
            // newIndex stays within 0..Count-1 because the button handlers refuse moves past
            // either end.
            this.dataGrid.SetSelectedRowColor(newIndex, Color.Black, Color.Gold, true);
        }
    }

    /// <summary>
    /// Iterates over all items in list to update the IsChecked field
    /// </summary>
    private void synchronizeEnabledStatus()
    {
        for (int index = 0; index < this.entries.Count; index++)
        {
            // Reads column 2 by position; the cast relies on the CheckBoxState values that
            // populateData stored.
            this.entries[index].IsChecked = (((CheckBoxState)this.dataTable.Rows[index][2]) == CheckBoxState.CheckBoxChecked ? true : false);
        }
    }


    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        List<TopbarConfigurationHelper.TopbarItems> enabledItems = new List<TopbarConfigurationHelper.TopbarItems>(10);

        // Syncs first so check marks changed since the last move are counted.
        this.synchronizeEnabledStatus();
        foreach (TopbarEntry data in this.entries)
        {
            if (data.IsChecked)
            {
                enabledItems.Add(data.Item);
            }
        }

        // Checked items are written in grid order, so moving rows sets the order stored for the
        // bar.
        NLSmartString ret = NLSmartString.FromFixedText(Brimeto.SCS900.FeatureSet.TopbarConfigurationHelper.Instance.WriteTopbarSettings(enabledItems));

        // Validation always returns true and is where the setting is saved; OnAction only resets
        // the instrument.
        this.SetParamValue(this.topbarParam, ret);

        return true;
    }

    #region Nested type: TopbarEntry
    /// <summary>
    /// Nested structure to store an item's data
    /// </summary>
    internal class TopbarEntry
    {
        /// <summary>
        /// Enum value representing the item, described in the <see cref="TopbarConfigurationHelper.TopbarItems "/> enum,
        /// in the class "TopbarConfigurationHelper".
        /// </summary>
        public TopbarConfigurationHelper.TopbarItems Item = TopbarConfigurationHelper.TopbarItems.invalid;
        /// <summary>
        /// Whether the item is marked selected in the topbar or not.
        /// </summary>
        public bool IsChecked;

        public TopbarEntry(TopbarConfigurationHelper.TopbarItems item, bool isEnabled)
        {
            Item = item;
            IsChecked = isEnabled;
        }
    }
    #endregion
}
