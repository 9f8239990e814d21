/*
 * Lets the user key in horizontal alignment elements in a grid backed by a HalElementTable taken
 * from the workflow arguments, and keeps the key-in road builder in step with it. At creation it
 * seeds the builder's entry methods from preferences, hooks table validation and shows the
 * alignment's end station. Each validation copies the table's elements to the builder, writes the
 * resulting list back, refreshes the end station and redraws the panel if the layout height
 * changed. OpenMap picks a POB on the map and then runs the same validation path.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Map;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.UnitsAndFormats;
using Brimeto.SCS900.Framework.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.PreferenceManager;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Router;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.KeyInRoad;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Data.Road;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.ScsGeometry;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.WorkflowArgs.RoadWizard;

internal class CreateHorizontalAlignmentPanel : DynamicGridPanelTask
{
    /// <summary>
    /// Coordinates count as unset only when exactly equal to this missing value.
    /// </summary>
    private const double UndefinedCoordinate = NLConstants.MissingValue;

    /// <summary>
    /// Assigned in OnCreatePanel; until then GridDataTable returns null and EditRow and DeleteRow
    /// return false.
    /// </summary>
    HalElementTable halTable;
    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_CreateHorizontalAlignment; }
    }

    override protected DynamicGridDataTable GridDataTable
    {
        get
        {
            if (null == halTable)
                return null;

            return halTable;
        }
    }

    public CreateHorizontalAlignmentPanel(IWorkflowArgs e) : base(e)
    { }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        halTable = GetData(SCS900ArgumentType.HalElements) as HalElementTable;

        IKeyInRoadBuilder builder = GetData(SCS900ArgumentType.KeyInRoadBuilder) as IKeyInRoadBuilder;

        // Preference-based entry methods are applied only when the builder's original HAL name is
        // empty, so an existing alignment keeps its own settings.
        if (builder != null && builder.GetOriginalHalName().Length == 0)
        {
            // set all the settings from preference
            builder.SetHalSegmentEntryMethod((HalSegmentEntryMethods)KeyInRoadArgs.HalSegmentEntryMethod.IntValue);
            builder.SetValSymParabolaMethod((ValSymParabolaMethods)KeyInRoadArgs.ValSymParabolaMethod.IntValue);
        }

        ((DynamicGridDataTable)halTable).TableDataValidatedEventHandler = new DataEventHandler(OnTableDataValidated);

        // The builder settings and the validation handler are in place before the base class
        // builds the grid.
        base.OnCreatePanel(panel, UIFactory);

        RoadErrorInfo<HalElementData> statusInformation = null;
        // The error info is discarded here; the end station text is set only if the builder
        // accepts the table's elements.
        if (builder != null && builder.SetHal(halTable.Elements, ref statusInformation))
            UpdateEndStation(builder);

        return true;
    }

    // show the end station of the alignment in the status text
    private void UpdateEndStation(IKeyInRoadBuilder builder)
    {
        NLSmartString endStationText;
        SCS900Polyline polyline = null;
        Dictionary<StationPoint, AlignmentPointType> alignmentPoints = null;

        // The end station is read only after a successful conversion to a polyline; otherwise the
        // missing-value placeholder is shown.
        if (builder.ConvertHalToPolyline(ref polyline, ref alignmentPoints))
        {
            double endStation = builder.GetHalEndStation();
            endStationText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.StationDisplay).ToString(endStation);
        }
        else
        {
            endStationText = NLConstants.NL_MISSING_SMARTSTRING;
        }

        StatusText.StaticText = (NLSmartString)SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_EndStation, endStationText);
    }

    // update the Hal elements and the end station when the table data is validated
    bool OnTableDataValidated(object sender, DataEventArgs e)
    {
        IKeyInRoadBuilder builder = GetData(SCS900ArgumentType.KeyInRoadBuilder) as IKeyInRoadBuilder;

        if (builder == null)
            return false;

        // A copy goes to the builder, and that copy is written back to the table even when SetHal
        // fails.
        List<IHalElement> halElements = new List<IHalElement>(halTable.Elements);
        RoadErrorInfo<HalElementData> statusInformation = null;

        // On failure the error info is returned to the caller through e.Data, yet the handler
        // still returns true.
        if (!builder.SetHal(halElements, ref statusInformation))
            e.Data = statusInformation;

        halTable.UpdateElements(halElements);

        UpdateEndStation(builder);

        // refresh the panel when the layout height changes
        int height = ((IGCUIControl)LayoutControl).Height;
        ((IGCUIControl)LayoutControl).RefreshDisplay();

        // RefreshDisplay can change the layout height, and a full panel refresh runs only when it
        // does.
        if (height != ((IGCUIControl)LayoutControl).Height)
            RefreshPanelDisplay();

        return true;
    }

    protected override void OpenMap()
    {
        IKeyInRoadBuilder builder = GetData(SCS900ArgumentType.KeyInRoadBuilder) as IKeyInRoadBuilder;

        if (builder == null)
            return;

        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TEST_SET_CONSTRAINT_POSITION);

        // hasPOB becomes true only when the alignment is empty and both POB coordinates are set.
        bool hasPOB = false;
        NLLocation currentPOBLocation = null;
        double pobLatitude;
        double pobLongitude;

        // if we have a POB
        if (halTable.IsEmptyAlignment() &&
            halTable.GetPOBLocation(out pobLatitude, out pobLongitude) &&
            pobLatitude != UndefinedCoordinate &&
            pobLongitude != UndefinedCoordinate)
        {
            // NLLocation takes longitude first (x) and latitude second (y), which matches how the
            // picked location is read back.
            currentPOBLocation = new NLLocation(pobLongitude, pobLatitude);
            hasPOB = true;
        }

        // When no POB is known, null is passed to the picking workflow.
        wf.Args.SetData(SCS900ArgumentType.POBInformation, currentPOBLocation);

        if (!ExecuteWorkflow(wf))
            return;

        // An existing POB is kept, and the workflow's location is used only when none was set.
        if (!hasPOB)
        {
            currentPOBLocation = wf.Args.GetData(SCS900ArgumentType.POBInformation) as NLLocation;

            halTable.SetPOBLocation(currentPOBLocation.y, currentPOBLocation.x);
        }

        // update EndStation control
        OnTableDataValidated(null, new DataEventArgs());
    }

    protected override bool ValidateInput()
    {
        // The base check runs with an empty POB allowed, and the flag is reset right after so
        // later checks apply the normal rule.
        halTable.IsEmptyPOBAllowed = true;

        bool bPOBAllowed = base.ValidateInput();

        halTable.IsEmptyPOBAllowed = false;

        if (!bPOBAllowed)
            return bPOBAllowed;

        double pobLatitude;
        double pobLongitude;

        if (halTable.GetPOBLocation(out pobLatitude, out pobLongitude))
        {
            // For example, latitude set and longitude missing gives true != false, so the base
            // check runs again with an empty POB not allowed.
            bool latitudeSet = pobLatitude != UndefinedCoordinate;
            bool longitudeSet = pobLongitude != UndefinedCoordinate;

            // a partially defined POB must pass the full validation
            if (latitudeSet != longitudeSet)
                bPOBAllowed = base.ValidateInput();
        }

        return bPOBAllowed;
    }
    #region OnValidateData


    /// <summary>
    /// Adds nothing beyond the base validation.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        if (!base.OnValidateData(out errorMsg))
            return false;

        return true;
    }

    #endregion

    #region OnAction

    /// <summary>
    /// Nothing extra runs on action; the builder is updated during validation.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }
    #endregion

    /// <summary>
    /// Editing a row inserts an empty element at that index rather than changing the row in place.
    /// </summary>
    protected override bool EditRow(int rowIndex)
    {
        if (halTable == null)
            return false;

        return halTable.InsertEmptyElementAt(rowIndex);
    }

    /// <summary>
    /// Removes the element at the selected index from the table.
    /// </summary>
    protected override bool DeleteRow(int selectedRow)
    {
        if (halTable == null)
            return false;

        return halTable.DeleteElementAt(selectedRow);
    }
}
