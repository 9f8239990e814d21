/*
 * Shows the point manager's point list in a sortable grid with a search box, an optional new-point
 * button and edit, add and delete buttons, and keeps the grid's selected row and the manager's
 * current point in step. OnCreatePanel builds the controls, binds the grid to SortedPointList and
 * arms a one-shot timer whose tick re-sorts and rebinds the list. Grid row changes set the
 * manager's current point, which edit and delete then act on. After each workflow or change, the
 * grid is rebound and the current point is selected again. A column header click saves the
 * selected point so that the sort that follows can select it again. OnDestroyPanel clears the task
 * data entries that OnDelete checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointManagerTask : WorkflowPanelTask
    {
        /// <summary>
        /// The DataSource swaps between the manager's SortedPointList and the collection returned
        /// by a search.
        /// </summary>
        private IGCSortableDataGrid _pointGrid;

        private IGCCompoundControl _searchControl;

        private IGCBitmapButtonControl _searchButton;

        private IGCBitmapButtonControl _newPointButton;

        private IGCEditableTextControl _searchText;

        private PointTypeIconColumnDrawer _iconDrawer;

        private IGCButtonGroupControl _buttonGroup;

        /// <summary>
        /// One-shot refresh timer. It is set to null on its first tick, so any later tick returns
        /// at once.
        /// </summary>
        private System.Windows.Forms.Timer _refreshTimer;

        private IPointManager _pointManager;

        /// <summary>
        /// Copy of the point that was selected when a column header was clicked, kept so the same
        /// point can be selected after the rows are reordered.
        /// </summary>
        private PointItem _pointBeforeSort;

        /// <summary>
        /// Set only by a header click while a row is selected. It tells the sort and row-change
        /// handlers to restore _pointBeforeSort.
        /// </summary>
        private bool _restoreSelection;

        public override NLSmartString TaskName => SCS900Strings.Workflow_PointManager;

        public PointManagerTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Stores false under a keyed task data entry, which OnDelete sets to true after deleting a
        /// measured point. The point manager must be read from task data before the grid is bound
        /// to its SortedPointList below.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            base.SetData(XorStringDecoder.Decode("", 59215), false);
            _pointManager = base.GetData(XorStringDecoder.Decode("", 58337)) as IPointManager;
            _searchControl = UIFactory.CreateCompoundControl();
            _searchText = UIFactory.CreateEditableTextControl();
            _searchText.ValueWidthType = UIControlWidthType.EqualParent;
            _searchControl.AddLeftControl(_searchText);
            _searchButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.SearchMagnifier);
            _searchButton.Click += OnSearchClicked;
            _searchControl.AddLeftControl(_searchButton);
            // The new-point button exists only when the task is not limited to control points, so
            // _newPointButton stays null otherwise.
            if (!PointManagerWorkflowArgs.ControlPointsOnly.BoolValue)
            {
                _newPointButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NewObject);
                _newPointButton.Click += OnNewPointClicked;
                _searchControl.AddRightControl(_newPointButton);
            }
            panel.AddControl(_searchControl);
            _pointGrid = UIFactory.CreateSortableDataGrid();
            _pointGrid.SetSelectedRowOnGridMouseDown = true;
            _pointGrid.ActionRunner = this;
            AddColumns();
            _pointGrid.DataSource = _pointManager.SortedPointList;
            _pointGrid.CurrentRowChanged += DataGridControl_CurrentRowChanged;
            _pointGrid.SortingChanged += OnColumnSortingChanged;
            _pointGrid.ColumnHeaderClicked += OnColumnHeaderClicked;
            panel.AddControl(_pointGrid);
            _buttonGroup = UIFactory.CreateButtonGroupControl();
            // In WVGA mode the button group gets a different grid layout and extra vertical
            // margin.
            if (base.GetUIFactory().Application.IsWVGAUIMode)
            {
                _buttonGroup.SetButtonGrid(2);
                _buttonGroup.SetExtraYMargin(5);
            }
            _buttonGroup.AddButton(SCS900Strings.Btn_EditPoint, OnEditClicked);
            _buttonGroup.AddButton(SCS900Strings.Btn_Add, OnAddClicked);
            _buttonGroup.AddButton(SCS900Strings.Btn_DeletePoint, OnDeleteClicked);
            panel.AddControl(_buttonGroup);
            panel.SetMainControl(_pointGrid, true);
            // The first re-sort and rebind is deferred to a timer that fires once after 100 ms, so
            // it runs only after this method has returned and the panel is built.
            _refreshTimer = TimerManager.CreateTimer(TimerType.OneTime);
            _refreshTimer.Tick += OnRefreshTimerTick;
            _refreshTimer.Interval = 100;
            _refreshTimer.Enabled = true;
            return true;
        }

        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            bool mode;
            if (_refreshTimer == null)
            {
                return;
            }
            _refreshTimer.Enabled = false;
            _refreshTimer = null;
            // Picks the flag passed to PerformAction from the list size. For example, 3000 points
            // gives true, while exactly 2500 gives false.
            if (_pointManager.SortedPointList.Count > 2500)
            {
                mode = true;
            }
            else
            {
                mode = false;
            }
            PerformAction(RefreshPointList, mode);
        }

        private void OnNewPointClicked(object sender, EventArgs e)
        {
            // The filter is reapplied and the grid rebound only if the stakeout workflow succeeds.
            // The current point is then selected if the manager has one.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT);
            if (ExecuteWorkflow(workflow))
            {
                _pointManager.UpdateCurrentFilter();
                _pointGrid.DataSource = _pointManager.SortedPointList;
                if (_pointManager.GetCurrentPoint() != null)
                {
                    _pointGrid.SetCurrentRow(_pointManager.GetCurrentPoint());
                }
            }
        }

        private void OnSearchClicked(object sender, EventArgs e)
        {
            SearchPoints();
        }

        /// <summary>
        /// Runs FindPoints on the typed text and always shows its result, even an empty one.
        /// Non-empty text with no matches, such as "abc" with 0 hits, shows an error and skips
        /// reselection. Empty text with no results shows no error.
        /// </summary>
        private void SearchPoints()
        {
            string text = _searchText.ValueText.ToString();
            PointItemCollection pointItemCollection = _pointManager.FindPoints(text, true);
            _pointGrid.DataSource = pointItemCollection;
            if (text.Length > 0 && pointItemCollection.Count == 0)
            {
                ShowErrorMessage(SCS900Strings.Err_NoMatchingPoints);
                return;
            }
            if (_pointManager.GetCurrentPoint() != null)
            {
                _pointGrid.SetCurrentRow(_pointManager.GetCurrentPoint());
            }
        }

        /// <summary>
        /// The icon drawer is created once and reused if the columns are added again.
        /// </summary>
        private void AddColumns()
        {
            if (_iconDrawer == null)
            {
                _iconDrawer = new PointTypeIconColumnDrawer();
            }
            _pointGrid.AddCustomDrawnColumn(NLSmartString.Empty, PointManagerColumnMappings.PointType.ToString(), encodeColumnName: true, _iconDrawer);
            _pointGrid.AddTextColumn(SCS900Strings.Col_PointName, PointManagerColumnMappings.Name.ToString(), encodeColumnName: true);
            _pointGrid.AddTextColumn(SCS900Strings.Col_PointCode, PointManagerColumnMappings.Code.ToString(), encodeColumnName: true);
            // A CoordinateOrder of 1 puts Northing before Easting. Any other value puts Easting
            // first.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                _pointGrid.AddDistanceColumn(SCS900Strings.Column_Northing, PointManagerColumnMappings.Northing.ToString(), encodeColumnName: true);
                _pointGrid.AddDistanceColumn(SCS900Strings.Column_Easting, PointManagerColumnMappings.Easting.ToString(), encodeColumnName: true);
            }
            else
            {
                _pointGrid.AddDistanceColumn(SCS900Strings.Column_Easting, PointManagerColumnMappings.Easting.ToString(), encodeColumnName: true);
                _pointGrid.AddDistanceColumn(SCS900Strings.Column_Northing, PointManagerColumnMappings.Northing.ToString(), encodeColumnName: true);
            }
            _pointGrid.AddElevationColumn(SCS900Strings.Column_Elevation, PointManagerColumnMappings.Elevation.ToString(), encodeColumnName: true);
            _pointGrid.AddElevationColumn(SCS900Strings.Lbl_Height, PointManagerColumnMappings.Height.ToString(), encodeColumnName: true);
        }

        protected virtual void OnColumnSortingChanged(IGCSortableDataGridColumn column)
        {
            RestoreSelectionAfterSort();
        }

        /// <summary>
        /// The header click arrives before the sort, so a copy of the selected record is taken here
        /// because its row index will change after sorting.
        /// </summary>
        protected virtual void OnColumnHeaderClicked(ColumnHeaderClickedEventArgs eventArgs)
        {
            if (SelectedRowInList != null)
            {
                _pointBeforeSort = new PointItem(SelectedRowInList.pointRecord);
                _restoreSelection = true;
            }
        }

        /// <summary>
        /// When a restore is pending, selects the saved point at its new index from GetIndexOf.
        /// Both branches clear the saved point and the flag, so a later sort with no header click
        /// restores nothing.
        /// </summary>
        private void RestoreSelectionAfterSort()
        {
            if (_restoreSelection)
            {
                _pointGrid.SetCurrentRow(_pointManager.GetIndexOf(_pointBeforeSort));
                _pointBeforeSort = null;
            }
            else
            {
                _pointBeforeSort = null;
            }
            _restoreSelection = false;
        }

        /// <summary>
        /// Every row change copies the selection into the manager's current point, which is null
        /// when no row is selected. If a header-click restore is still pending, the saved point is
        /// selected again.
        /// </summary>
        protected void DataGridControl_CurrentRowChanged(int currentRow)
        {
            _pointManager.SetCurrentPoint(SelectedRowInList);
            if (_pointBeforeSort != null)
            {
                if (_restoreSelection)
                {
                    OnSelectedRowChanged(_pointBeforeSort);
                }
            }
        }

        /// <summary>
        /// Selects the row of the point saved before sorting and clears the pending restore state.
        /// </summary>
        protected virtual void OnSelectedRowChanged(PointItem point)
        {
            _pointGrid.SetCurrentRow(_pointManager.GetIndexOf(_pointBeforeSort));
            _pointBeforeSort = null;
            _restoreSelection = false;
        }

        /// <summary>
        /// Maps the grid's CurrentRow to the manager's row through GetRow, or returns null when no
        /// row is selected.
        /// </summary>
        protected IPointItem SelectedRowInList
        {
            get
            {
                if (!_pointGrid.IsRowSelected)
                {
                    return null;
                }
                return _pointManager.GetRow(_pointGrid.CurrentRow);
            }
        }

        /// <summary>
        /// Does nothing without a current point. A successful edit workflow posts the OK event and
        /// ends the task.
        /// </summary>
        protected void OnEdit()
        {
            IPointItem currentPoint = _pointManager.GetCurrentPoint();
            if (currentPoint == null)
            {
                return;
            }
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FIELD_COMPUTE_POINTS_EDIT_POINT);
            if (ExecuteWorkflow(workflow))
            {
                PostOKEvent();
                return;
            }
            // When the edit workflow does not succeed, the grid is rebound and the current point
            // reselected. If that point's index is below 0, meaning it is not in the sorted list,
            // the first row becomes current.
            currentPoint = _pointManager.GetCurrentPoint();
            if (currentPoint == null)
            {
                return;
            }
            _pointGrid.DataSource = _pointManager.SortedPointList;
            _pointGrid.SetCurrentRow(_pointManager.GetCurrentPoint());
            int index = _pointManager.GetIndexOf(_pointManager.GetCurrentPoint());
            if (index < 0)
            {
                _pointManager.SetCurrentPoint(_pointManager.GetRow(0));
            }
        }

        /// <summary>
        /// Gives the add workflow every point the shape database returns for an empty extents
        /// object, copied into a list.
        /// </summary>
        protected void OnAdd()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FIELD_COMPUTE_POINTS_ADD_POINT);
            List<IGCPoint> list = new List<IGCPoint>();
            foreach (IGCPoint allPoint in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()))
            {
                list.Add(allPoint);
            }
            workflow.Args.SetData(AddEditPointsWorkflowArgs.ALL_POINTS, list);
            if (!ExecuteWorkflow(workflow))
            {
                return;
            }
            // The new point is added as CONTROL or DESIGN according to IsControlPoint. Nothing is
            // added when its Description attribute is null.
            IGCPoint iGCPoint2 = workflow.Args.GetData(AddEditPointsWorkflowArgs.SELECTED_POINT) as IGCPoint;
            object description = iGCPoint2[PointAttributes.Description];
            if (AddEditPointsWorkflowArgs.IsControlPoint.BoolValue)
            {
                if (description != null)
                {
                    _pointManager.AddPoint(PointTypeFilter.CONTROL, iGCPoint2.Name, description.ToString(), iGCPoint2.Location);
                }
            }
            else if (description != null)
            {
                _pointManager.AddPoint(PointTypeFilter.DESIGN, iGCPoint2.Name, description.ToString(), iGCPoint2.Location);
            }
            // The grid is rebound only when the manager has a current point.
            if (_pointManager.GetCurrentPoint() != null)
            {
                _pointGrid.DataSource = _pointManager.SortedPointList;
                _pointGrid.SetCurrentRow(_pointManager.GetCurrentPoint());
            }
        }

        protected void OnMap()
        {
            _pointManager.GetCurrentPoint();
        }

        /// <summary>
        /// Before deleting, runs a chain of checks, each of which shows a message and returns. It
        /// refuses when the point matches a stored point by name, is in a stored list, lies on a
        /// stored polyline, is a vertex of another stored polyline, has stakeout measurements, or
        /// is a control point in a read-only document.
        /// </summary>
        protected void OnDelete()
        {
            IPointItem currentPoint = _pointManager.GetCurrentPoint();
            if (currentPoint == null)
            {
                return;
            }
            // Captured before deletion, because the flag is acted on at the end after the current
            // point may have changed.
            bool isMeasuredPoint = _pointManager.GetCurrentPoint().PointType == PointTypeFilter.MEASURED;
            IGCPoint selectedPoint = _pointManager.GetCurrentPoint().pointRecord;
            if (selectedPoint != null)
            {
                IGCPoint iGCPoint = GetData(XorStringDecoder.Decode("", 61814)) as IGCPoint;
                // Matches the stored point by Name, not by reference.
                if (iGCPoint != null && iGCPoint.Name.Equals(selectedPoint.Name))
                {
                    ShowErrorMessage(SCS900Strings.Warning_DeleteCurrentStakedPoint);
                    return;
                }
                List<IGCPoint> list = GetData("22ADDF6C4B3DFD7353F0817EA4BCEBE1") as List<IGCPoint>;
                if (list != null && list.Count > 0 && list.Contains(selectedPoint))
                {
                    ShowErrorMessage(SCS900Strings.Warning_DeletePointOnMeasuredLine);
                    return;
                }
                IGCPolyline iGCPolyline = GetData(XorStringDecoder.Decode("", 57712)) as IGCPolyline;
                if (iGCPolyline != null && SCS900ShapeObjectDB.Instance.IsPointOnLine(selectedPoint, iGCPolyline))
                {
                    ShowErrorMessage(SCS900Strings.Warning_DeletePointOnMeasuredLine);
                    return;
                }
                if (GetData(XorStringDecoder.Decode("", 58647)) is IGCPolyline iGCPolyline2)
                {
                    for (int i = 0; i < iGCPolyline2.PointCount; i++)
                    {
                        // Compares each vertex with the selected record by reference.
                        if (iGCPolyline2.GetPoint(i) != selectedPoint)
                        {
                            continue;
                        }
                        ShowErrorMessage(SCS900Strings.Warning_DeletePntOnCurrentStakeLine);
                        return;
                    }
                }
                if (SCS900ShapeObjectDB.Instance.GetStakeoutPointCountForDesignPoint(selectedPoint) > 0)
                {
                    ShowErrorMessage(SCS900Strings.Err_CannotDeletePointForStakeoutMea);
                    return;
                }
                if (selectedPoint.IsControlPoint())
                {
                    if (selectedPoint.OwnerDocument.IsReadOnly())
                    {
                        ShowErrorMessage(SCS900Strings.Err_CannotDeleteControlPoint);
                        return;
                    }
                }
                // A second confirmation is asked only when the shape database reports the point
                // lies on a line. Cancelling either prompt leaves the point in place.
                if (ShowMessageBox(SCS900Strings.Warning_DeletePointFormat(NLSmartString.FromFixedText(selectedPoint.Name)), MessageBoxType.OKCancel) == MessageBoxResultType.OK)
                {
                    IGCPolyline line = null;
                    if (SCS900ShapeObjectDB.Instance.IsPointOnLine(selectedPoint, ref line))
                    {
                        if (ShowMessageBox(SCS900Strings.Warning_DeletePointOnLineFormat(NLSmartString.FromFixedText(selectedPoint.Name)), MessageBoxType.OKCancel) != MessageBoxResultType.OK)
                        {
                            return;
                        }
                        _pointManager.DeletePointItem(_pointManager.GetCurrentPoint());
                    }
                    else
                    {
                        _pointManager.DeletePointItem(_pointManager.GetCurrentPoint());
                    }
                }
            }
            // Also reached when the first confirmation is cancelled or the point record is null,
            // so the keyed flag is set for any measured current point that passes the checks.
            if (isMeasuredPoint)
            {
                base.SetData(XorStringDecoder.Decode("", 59215), true);
            }
        }

        protected override bool OnAction()
        {
            return true;
        }

        /// <summary>
        /// Detaches the grid and search handlers, then clears the four task data entries that
        /// OnDelete reads. Because _pointGrid is nulled, a later RefreshPointList only re-sorts.
        /// </summary>
        protected override void OnDestroyPanel()
        {
            _pointGrid.ColumnHeaderClicked -= OnColumnHeaderClicked;
            _pointGrid.SortingChanged -= OnColumnSortingChanged;
            _pointGrid.CurrentRowChanged -= DataGridControl_CurrentRowChanged;
            _searchButton.Click -= OnSearchClicked;
            _pointGrid = null;
            base.SetData(XorStringDecoder.Decode("", 61814), null);
            base.SetData("22ADDF6C4B3DFD7353F0817EA4BCEBE1", null);
            base.SetData(XorStringDecoder.Decode("", 57712), null);
            base.SetData(XorStringDecoder.Decode("", 58647), null);
            base.OnDestroyPanel();
        }

        private void OnEditClicked(object sender, EventArgs e)
        {
            OnEdit();
        }

        private void OnAddClicked(object sender, EventArgs e)
        {
            OnAdd();
        }

        private void OnDeleteClicked(object sender, EventArgs e)
        {
            OnDelete();
        }

        /// <summary>
        /// Re-sorts the manager's list first, then rebinds the grid and reselects the current point
        /// only if the grid has not been destroyed.
        /// </summary>
        private void RefreshPointList()
        {
            _pointManager.SortByDefaultPostInit();
            IGCSortableDataGrid iGCSortableDataGrid = _pointGrid;
            if (iGCSortableDataGrid != null)
            {
                _pointGrid.DataSource = _pointManager.SortedPointList;
                if (_pointManager.GetCurrentPoint() != null)
                {
                    _pointGrid.SetCurrentRow(_pointManager.GetCurrentPoint());
                }
            }
        }
    }
}
