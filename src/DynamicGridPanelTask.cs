/*
 * Provides an abstract panel task that shows a subclass-supplied table in a dynamic grid, with
 * Insert, Delete and Map buttons and a status text beside them. All validation goes through the
 * grid. It is strict while data is being accepted or while the Map button is validating. Insert
 * validates and then calls EditRow on the current row, Delete calls DeleteRow without validating,
 * and Map validates strictly before calling OpenMap.
 */
using System;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

abstract class DynamicGridPanelTask : Brimeto.SCS900.Framework.Workflow.WorkflowPanelTask
{
    #region Fields
    private IGCDynamicDataGrid m_dataGrid;
    private IGCButtonGroupControl m_btnPanel;

    protected IGCCompoundControl LayoutControl;

    protected IGCStaticTextControl StatusText;

    /// <summary>
    /// This flag is true only during the ValidateInput call inside m_mapBtn_Click.
    /// </summary>
    private bool m_validatingForMap;

    #endregion

    #region Properties
    private bool ValidateStrictly
    {
        // The grid validates strictly when the task is accepting data or the Map button is
        // validating. In every other case it validates leniently.
        get { return IsAcceptingData || m_validatingForMap; }
    }
    #endregion

    public DynamicGridPanelTask(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args)
        : base(args)
    {
        m_validatingForMap = false;
    }

    #region Protected methods

    #region WorkflowPanelTask overrides
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_dataGrid = UIFactory.CreateDynamicDataGrid();

        m_dataGrid.SetDataTable(this.GridDataTable);

        panel.AddControl(m_dataGrid);

        LayoutControl = UIFactory.CreateCompoundControl();

        m_btnPanel = UIFactory.CreateButtonGroupControl();
        m_btnPanel.AddButton(
            SCS900Strings.Btn_Insert,
            new EventHandler(m_addBtn_Click));

        m_btnPanel.AddButton(
            SCS900Strings.Btn_Delete,
            new EventHandler(m_delBtn_Click));

        m_btnPanel.AddButton(
            SCS900Strings.Btn_Map,
            new EventHandler(m_mapBtn_Click));

        LayoutControl.AddLeftControl(m_btnPanel);

        StatusText = UIFactory.CreateStaticTextControl();
        StatusText.StaticText = NLSmartString.Empty;
        LayoutControl.AddRightControl(StatusText);

        panel.AddControl(LayoutControl);

        // The grid is made the panel's main control, while the button row and status text sit
        // below it inside LayoutControl.
        panel.SetMainControl(m_dataGrid, false);
        return true;
    }

    protected override void OnDestroyPanel()
    {
        m_dataGrid.ResetDataTable();
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        return m_dataGrid.ValidateData(out errorMsg, ValidateStrictly);
    }
    #endregion

    #region Data and Presentation

    virtual protected bool ValidateInput()
    {
        NLSmartString error;
        bool valid = OnValidateData(out error);
        // An invalid result with a null error message fails silently, with no message shown.
        if (!valid && error != null)
        {
            ShowErrorMessage(error);
        }

        return valid;
    }
    #endregion


    #region Event Handling
    private void m_mapBtn_Click(Object source, EventArgs args)
    {
        // The flag is raised only around this call and cleared right after, so later validations
        // are not strict because of it.
        m_validatingForMap = true;
        bool valid = ValidateInput();
        m_validatingForMap = false;

        if (valid)
        {
            OpenMap();
        }
    }

    private void m_addBtn_Click(Object source, EventArgs args)
    {
        NLSmartString error;
        // This follows the same steps as ValidateInput. Because m_validatingForMap is false here,
        // it is strict only while data is being accepted.
        bool valid = OnValidateData(out error);
        if (!valid && error != null)
        {
            ShowErrorMessage(error);
        }

        if (valid)
        {
            int index = m_dataGrid.CurrentRow;
            // The grid's current row index goes to EditRow unchanged. What that index means for an
            // insert is up to the subclass.
            EditRow(index);
        }
    }

    private void m_delBtn_Click(Object source, EventArgs args)
    {
        // Delete skips validation entirely, so rows can be removed even when the grid holds
        // invalid data.
        int index = m_dataGrid.CurrentRow;
        DeleteRow(index);
    }

    #endregion

    #endregion

    #region Abstract Members
    protected abstract DynamicGridDataTable GridDataTable { get; }
    protected abstract bool EditRow(int index);
    protected abstract bool DeleteRow(int index);
    protected abstract void OpenMap();
    #endregion
}
