/*
 * Lets the user choose one point, line, road or design surface to stake out, then hands that
 * choice to the next mode. The choice can come from a tap on the map, a typed name, the object
 * list workflow or the pick-line workflow. Every choice goes through the SelectedObject or
 * SelectedDesignSurface setter, which rebuilds the top bar, refills the stake element combo and
 * redraws the map. The two selections exclude each other: setting either one clears the other. On
 * Enter, the combo index and the object type are turned into a FEATURE_TYPE, stored in
 * SelectObjectsWorkflowArgs.LastObjectMethod, and used to stack or switch modes. AddTopControls
 * and AddMapFrames must run before the setters and the map handlers, because those use TopBar,
 * EditableText and MapFrame2 without null checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

/// <summary>
/// Derived classes supply the storage behind CurrentObject and can override the alignment name, the
/// map hit search, the object list handler, the line reversal and the licensing prompt.
/// </summary>
internal abstract class StakeoutFeatureBase : BaseMapFeature
{
    /// <summary>
    /// UI control. Map frame
    /// </summary>
    protected IGCMapFrame MapFrame2;

    /// <summary>
    /// UI control. Text displaying selected object
    /// </summary>
    protected IGCEditableTextControl EditableText;

    /// <summary>
    /// UI control. Combo box for Stake Element
    /// </summary>
    protected IGCComboBoxControl MethodCombo;

    /// <summary>
    /// Specifies the selected IDesignSurface
    /// </summary>
    private IDesignSurface m_DesignSurface;

    /// <summary>
    /// UI control. Toolbar holding the stake element combo box
    /// </summary>
    protected IGCToolbar ComboToolbar;

    /// <summary>
    /// Top bar control
    /// </summary>
    protected IFixedTopbarControl TopBar;

    /// <summary>
    /// Feature type of the mode that this feature was activated from
    /// </summary>
    private FEATURE_TYPE m_NextOperation;

    /// <summary>
    /// Specifies whether an item has already been selected
    /// </summary>
    protected bool HasItemSelected;

    /// <summary>
    /// Specifies whether user has selected an object and moved on to the next mode
    /// </summary>
    private bool m_UserSelectedObject;

    /// <summary>
    /// UI control. Measure button, only present with a servo instrument
    /// </summary>
    private IGCBitmapButtonControl m_MeasureButton;

    /// <summary>
    /// UI control. Pick line button
    /// </summary>
    private IGCBitmapButtonControl m_pickObjectButton;

    /// <summary>
    /// UI control. Settings button
    /// </summary>
    private IGCBitmapButtonControl m_SettingsButton;

    /// <summary>
    /// UI control. Reverse line button
    /// </summary>
    protected IGCBitmapButtonControl ReverseLineButton;

    /// <summary>
    /// UI control. Object list button
    /// </summary>
    protected IGCBitmapButtonControl PointListButton;

    /// <summary>
    /// Object that was selected when the feature was entered from another mode
    /// </summary>
    protected IGCShapeObject StartObject;

    /// <summary>
    /// Specifies the filters for valid object selection. The filters can be combinational.
    /// </summary>
    protected SelectObjectsWorkflowArgs.SelectionFilters SelectionFilter;

    /// <summary>
    /// Specifies the reference polyline
    /// </summary>
    private IGCPolyline m_Alignment;

    /// <summary>
    /// The object the derived feature works on
    /// </summary>
    protected abstract IGCShapeObject CurrentObject
    {
        // Both setters in this class write CurrentObject directly, so the derived class's storage
        // is the single source for SelectedObject's getter.
        get;
        set;
    }

    /// <summary>
    /// Reference polyline taken over from the global data on activation
    /// </summary>
    protected IGCPolyline ReferencePolyline
    {
        get
        {
            return m_Alignment;
        }
        // Only Activate assigns this, copying GlobalData.ReferencePolyLine when that is non-null;
        // OnCancel later uses it to put the reference line and its alignment back.
        private set
        {
            m_Alignment = value;
        }
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    public StakeoutFeatureBase()
    {
        // The filter starts as All and is narrowed only when Stakeout is unlicensed and Roading is
        // licensed; derived classes can still replace it through SetSelectionFilter.
        bool roadingOnly = false;

        m_addFeatureButton = false;
        SelectionFilter = SelectObjectsWorkflowArgs.SelectionFilters.All;

        // The same roading-only test recurs in the setter, OnEnter and AddTopControls, each
        // reading the license at call time. For example, Stakeout false and Roading true gives
        // roading-only, while both true or both false does not.
        if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) && GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
        {
            roadingOnly = true;
        }

        //If only roading is licensed, limit the search filter to points, lines and roads
        if (roadingOnly)
        {
            SelectionFilter = SelectObjectsWorkflowArgs.SelectionFilters.CheckPoints | SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems | SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems;
        }
    }

    #region IFeature members

    //
    // Function to get the name of the alignment drawn on the map
    //
    public virtual string GetAlignmentName()
    {
        // Derived classes return the name under which their alignment is drawn. The setters and
        // Deactivate pass it to SetMapAlignment and RemoveMapAlignment, and the point branch
        // compares it with the stake-to-surface label to choose the marker colour.
        return "";
    }

    //
    // Get the Context Menu the map
    //
    protected override void GetFeatureContextMenuItems(List<BaseFeature.MenuItems> items, ref NLSmartString title)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Selected object. Setting it updates the top bar, the method list and the map.
    /// </summary>
    protected virtual IGCShapeObject SelectedObject
    {
        get
        {
            return CurrentObject;
        }
        set
        {
            // The Stakeout license is read once per assignment and decides whether the settings
            // button is put back on the rebuilt top bar.
            bool stakeoutLicensed = true;
            if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
            {
                stakeoutLicensed = false;
            }

            // The old overlay is removed before CurrentObject changes, so each branch below draws
            // onto a map with no temporary objects or alignment left from the previous selection.
            RemoveTempObjects();
            RemoveMapAlignment(GetAlignmentName());

            // The top bar is rebuilt from scratch on every assignment, leaving only EditableText
            // before the branch for the new object adds its right-hand buttons.
            TopBar.RemoveAllControls();
            TopBar.AddControl(EditableText);

            CurrentObject = value;
            // Assigning an object always drops the design surface, so the empty-selection test
            // that follows depends only on CurrentObject.
            m_DesignSurface = null;

            ((IGCLabeledControl)EditableText).LabelText = SCS900Strings.Lbl_MapObject;

            //show the right buttons
            if (CurrentObject == null && m_DesignSurface == null)
            {
                TopBar.AddRightControl(PointListButton);

                if (stakeoutLicensed)
                {
                    if (m_SettingsButton != null) TopBar.AddRightControl(m_SettingsButton);
                }

                if (m_pickObjectButton != null) TopBar.AddRightControl(m_pickObjectButton);

                if (MethodCombo != null)
                {
                    MethodCombo.SelectedIndex = 0;
                    MethodCombo.Enabled = false;
                }

                return;
            }

            if (CurrentObject != null)
            {
                // The combo is emptied here and refilled below with items that depend on the
                // object type, so the index set afterwards always refers to the new item list.
                if (MethodCombo != null)
                {
                    MethodCombo.Enabled = true;
                    MethodCombo.RemoveAll();
                }

                EditableText.ValueText = NLSmartString.FromFixedText(CurrentObject.ToString());

                if (CurrentObject is IGCPoint) //Stake Points
                {
                    TopBar.AddRightControl(PointListButton);

                    if (stakeoutLicensed)
                    {
                        if (m_SettingsButton != null) TopBar.AddRightControl(m_SettingsButton);
                    }

                    if (m_pickObjectButton != null) TopBar.AddRightControl(m_pickObjectButton);

                    // In roading-only mode a point offers only Navigate. Otherwise it offers
                    // Point, Slope and Catch at indexes 0, 1 and 2, the order that OnEnter and
                    // OnMethodChanged map back to feature types.
                    if (MethodCombo != null)
                    {
                        bool license = false;
                        if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) && GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
                            license = true;

                        if (license)
                        {
                            MethodCombo.AddItem(SCS900Strings.Menu_Navigate);
                            MethodCombo.SelectedIndex = 0;
                        }
                        else
                        {
                            MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Point);
                            MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Slope);
                            MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Catch);

                            // The last stored method preselects the matching item. A stored
                            // STAKEOUT_POINT_SLOPE gives index 1 and STAKEOUT_POINT_CATCH gives
                            // index 2. Any other stored value, including a line or road method,
                            // falls to index 0.
                            switch ((FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue)
                            {
                                case FEATURE_TYPE.STAKEOUT_POINT_SLOPE:
                                    MethodCombo.SelectedIndex = 1;
                                    break;
                                case FEATURE_TYPE.STAKEOUT_POINT_CATCH:
                                    MethodCombo.SelectedIndex = 2;
                                    break;
                                default:
                                    MethodCombo.SelectedIndex = 0;
                                    break;
                            }
                        }
                    }

                    //Draw selected point, in another colour when staking out to a surface
                    String s = GetAlignmentName();
                    // The comparison uses the string text of the stake-to-surface label. A
                    // matching alignment name draws the point in dark cyan, and every other name
                    // draws it in red.
                    if (s != SCS900Strings.Menu_StkOutToSurface.ToString())
                    {
                        AddSelectedPointToMap(CurrentObject as IGCPoint, Color.Red);
                    }
                    else
                    {
                        AddSelectedPointToMap(CurrentObject as IGCPoint, Color.DarkCyan);
                    }

                    //Update final selection to map and buttons
                    ((IGCLabeledControl)EditableText).LabelText = SCS900Strings.Lbl_PointName; //Point Name
                    // The plan map's temporary objects are redrawn right away so the new point
                    // marker shows before the top bar is finished.
                    MapManager.GetPlanMap().RedrawTemporaryObjects();

                    // m_MeasureButton is non-null only when AddTopControls found a connected servo
                    // instrument, and only points get it, because OnMeasureClick turns the
                    // instrument towards a point location.
                    if (m_MeasureButton != null)
                    {
                        TopBar.AddRightControl(m_MeasureButton);
                    }
                }
                else if (CurrentObject is IGCPolyline) //Stake Lines or Roads
                {
                    TopBar.AddRightControl(PointListButton);

                    if (stakeoutLicensed)
                    {
                        if (m_SettingsButton != null) TopBar.AddRightControl(m_SettingsButton);
                    }

                    IGCPolyline line = CurrentObject as IGCPolyline;

                    Dictionary<StationPoint, AlignmentPointType> dict = null;
                    // When the database has an alignment for the line, its tangent stations are
                    // used, with an empty dictionary if it returns null. Without an alignment,
                    // every vertex is added as a tangent point at station 0.0. For example, a
                    // three-vertex line with no alignment gives three Tangent entries, each at
                    // station 0.0.
                    IGCAlignment al = SCS900ShapeObjectDB.Instance.GetAlignment(line);
                    if (al != null)
                    {
                        dict = al.GetTangentStations();
                        if (dict == null)
                            dict = new Dictionary<StationPoint, AlignmentPointType>();
                    }
                    else
                    {
                        dict = new Dictionary<StationPoint, AlignmentPointType>();
                        //All points are tangent points.
                        for (int i = 0; i < line.PointCount; i++)
                        {
                            dict.Add(new StationPoint(line.GetPoint(i).Location, 0.0), AlignmentPointType.Tangent);
                        }
                    }

                    // The line is drawn as a poly-segment under the derived feature's alignment
                    // name, and Deactivate or the next assignment removes it under that same name.
                    SetMapAlignment(GetAlignmentName(), line.ConvertToPolySeg(), dict, null);

                    ((IGCLabeledControl)EditableText).LabelText = (line.Type == PolylineType.Chord ? SCS900Strings.Lbl_LineName : SCS900Strings.Lbl_RoadName);

                    if (MethodCombo != null) MethodCombo.RemoveAll();

                    // Any polyline type other than Chord is treated as a road. It gets the pick
                    // button and the Feature, Location and Catch point items, and a stored
                    // STAKEOUT_ROAD_POINT preselects index 1 while ROAD_POINT_CATCH_STAKEOUT
                    // preselects index 2.
                    if (((IGCPolyline)CurrentObject).Type != PolylineType.Chord)
                    {
                        if (m_pickObjectButton != null)
                        {
                            TopBar.AddRightControl(m_pickObjectButton);
                        }

                        if (MethodCombo != null)
                        {
                            MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_RoadFeature);
                            MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_RoadLocation);
                            MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_RoadCatchpoint);

                            switch ((FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue)
                            {
                                case FEATURE_TYPE.STAKEOUT_ROAD_POINT:
                                    MethodCombo.SelectedIndex = 1;
                                    break;
                                case FEATURE_TYPE.ROAD_POINT_CATCH_STAKEOUT:
                                    MethodCombo.SelectedIndex = 2;
                                    break;
                                default:
                                    MethodCombo.SelectedIndex = 0;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Chord lines follow the same pattern as points: Navigate only when
                        // roading-only, otherwise Line, Slope and Catch, with a stored
                        // STAKEOUT_LINE_SLOPE or STAKEOUT_LINE_CATCH preselecting index 1 or 2.
                        if (MethodCombo != null)
                        {
                            bool license = false;
                            if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) && GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
                                license = true;

                            if (license)
                            {
                                MethodCombo.AddItem(SCS900Strings.Menu_Navigate);
                                MethodCombo.SelectedIndex = 0;
                            }
                            else
                            {
                                MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Line);
                                MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Slope);
                                MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Catch);

                                switch ((FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue)
                                {
                                    case FEATURE_TYPE.STAKEOUT_LINE_SLOPE:
                                        MethodCombo.SelectedIndex = 1;
                                        break;
                                    case FEATURE_TYPE.STAKEOUT_LINE_CATCH:
                                        MethodCombo.SelectedIndex = 2;
                                        break;
                                    default:
                                        MethodCombo.SelectedIndex = 0;
                                        break;
                                }
                            }
                        }

                        if (m_pickObjectButton != null)
                        {
                            TopBar.AddRightControl(m_pickObjectButton);
                        }

                        // The reverse button is left out only when the filter is exactly
                        // UtilityLines. Otherwise a new button with its own Click handler is
                        // created each time a chord line is assigned, because the top bar was
                        // cleared at the start.
                        if (SelectionFilter != SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines)
                        {
                            ReverseLineButton = m_UIFactory.CreateReverseLineButtonControl();
                            ReverseLineButton.Click += new EventHandler(OnReverseLineClick);
                            TopBar.AddRightControl(ReverseLineButton);
                        }
                    }
                }
            }
            else
            {
                TopBar.AddRightControl(PointListButton);

                if (stakeoutLicensed)
                {
                    if (m_SettingsButton != null) TopBar.AddRightControl(m_SettingsButton);
                }

                if (m_pickObjectButton != null) TopBar.AddRightControl(m_pickObjectButton);

                if (MethodCombo != null) MethodCombo.Enabled = false;
            }

            // The display is refreshed once at the end, after all buttons and map drawings for a
            // non-empty selection are in place.
            m_mainForm.RefreshDisplay();
        }
    }

    /// <summary>
    /// selected designSurface
    /// </summary>
    protected IDesignSurface SelectedDesignSurface
    {
        get
        {
            return m_DesignSurface;
        }
        set
        {
            // The overlay is cleared and CurrentObject is written directly, not through
            // SelectedObject, so the top bar buttons stay as the last object assignment left them.
            RemoveTempObjects();
            RemoveMapAlignment(GetAlignmentName());

            m_DesignSurface = value;
            CurrentObject = null;

            // A design surface has no stake element to choose, so the combo is reset to its first
            // item and disabled for every surface assignment, including null.
            if (MethodCombo != null)
            {
                MethodCombo.SelectedIndex = 0;
                MethodCombo.Enabled = false;
            }

            // Clearing the surface while no object is selected restores the map-object label and
            // pick prompt, then returns without redrawing the map or refreshing the top bars.
            if (m_DesignSurface == null && CurrentObject == null)
            {
                ((IGCLabeledControl)EditableText).LabelText = SCS900Strings.Lbl_MapObject;
                EditableText.ValueText = SCS900Strings.Value_Pick;
                return;
            }

            if (m_DesignSurface != null)
            {
                EditableText.ValueText = NLSmartString.FromFixedText(m_DesignSurface.GetDesignName());
                ((IGCLabeledControl)EditableText).LabelText = SCS900Strings.Lbl_DesignName;
            }

            // The map redraw and top bar refresh run only when a surface has been assigned.
            MapFrame2.Map.RedrawTemporaryObjects();
            m_mainForm.RefreshTopBars(false);
        }
    }

    #endregion

    #region GCWorkflow members
    //
    // Function to get the map frame of the feature
    //
    protected override IGCMapFrame CurrentMapFrame()
    {
        // This returns null before AddMapFrames has run and after RemoveMapFrames.
        return MapFrame2;
    }

    /// <summary>
    /// Adds map frames to the popup form
    /// </summary>
    protected override void AddMapFrames()
    {
        // A frame is created on the shared plan map and added to the form. The position handler
        // and tap-and-hold handler are wired here, and RemoveMapFrames undoes exactly this wiring.
        MapFrame2 = CreateMapFrame(MapManager.GetPlanMap());
        m_mainForm.AddMapFrame(MapFrame2);
        MapFrame2.SetConverter(Converters.Instance);

        MapFrame2.mousePositionUpdateHandler += new MousePositionUpdateEventHandler(OnNewMapPosition);
        MapFrame2.tapAndHoldActionHandler = OnTapAndHold;
        if (MapFrame2 != null)
        {
            MapFrame2.EnableBorderlessBackgroundBitmap(false);
        }
    }

    /// <summary>
    /// Will be used to alter the object search filter for different objects
    /// </summary>
    /// <param name="eSearchFilter"> The SelectionFilter specified</param>
    protected void SetSelectionFilter(SelectObjectsWorkflowArgs.SelectionFilters eSearchFilter)
    {
        // The whole filter is replaced, not combined with the old one. The new filter affects map
        // hits, name lookups, the design surface fallback and whether chord lines get a reverse
        // button.
        SelectionFilter = eSearchFilter;
    }

    /// <summary>
    /// Find out which objects are under the specified map position.
    /// </summary>
    /// <param name="e">The map position.</param>
    /// <param name="g">The search distance, in map units.</param>
    /// <returns>list of IGCShapeObject objects that are under the position.</returns>
    protected virtual List<IGCShapeObject> GetMapLocations(MousePositionUpdateEventArgs e, double g)
    {
        // allocate 20 spaces
        List<IGCShapeObject> lstPointInProximity = new List<IGCShapeObject>(20);
        // Points are collected in a separate list, filtered and converted before being copied into
        // the result, and lines and roads are appended after them, so every point hit comes before
        // every line or road hit.
        List<IGCShapeObject> mapSelectionGroup = new List<IGCShapeObject>();

        //DB SELECTIONS
        if (SelectionFilter == SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines)
        {
            TapHoldHelper.FindCheckPoints(e.MouseLocation.x, e.MouseLocation.y, g, MapFrame2, mapSelectionGroup, GlobalData.ReferencePolyLine as IGCUtilityRunPolyline);
        }
        else if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.CheckPoints) == SelectObjectsWorkflowArgs.SelectionFilters.CheckPoints)
        {
            TapHoldHelper.FindPoints(e.MouseLocation.x, e.MouseLocation.y, g, MapFrame2, mapSelectionGroup);

            //Remove utility nodes and Office_Temp points if it's not an Office document
            int i = mapSelectionGroup.Count - 1;
            while (i >= 0)
            {
                // Only objects whose owner document is not an Office document are filtered. Office
                // documents keep their utility nodes and OFFICE_TEMP_GROUP points.
                if (mapSelectionGroup[i].OwnerDocument.DocumentType != GCDocumentType.Office)
                {
                    IGCUtilityNodePoint node = mapSelectionGroup[i] as IGCUtilityNodePoint;
                    if (node != null)
                    {
                        mapSelectionGroup.RemoveAt(i);
                    }
                    else
                    {
                        // The data group attribute is checked for null before the cast, because
                        // unboxing a null into the enum would throw.
                        if (mapSelectionGroup[i][PointAttributes.DataGroup] != null)
                        {
                            if ((jobDataGroup)mapSelectionGroup[i][PointAttributes.DataGroup] == jobDataGroup.OFFICE_TEMP_GROUP)
                            {
                                mapSelectionGroup.RemoveAt(i);
                            }
                        }
                    }
                }
                i--;
            }
        }

        if (mapSelectionGroup.Count > 0)
        {
            foreach (IGCShapeObject shapeObject in mapSelectionGroup)
            {
                if (shapeObject is IGCPoint)
                {
                    // Points pass through the office temp conversion. OnNewMapPosition unwraps any
                    // OfficeTempControlPoint back to its Point before selecting it.
                    lstPointInProximity.Add(OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded((IGCPoint)shapeObject));
                }
                else
                {
                    lstPointInProximity.Add(shapeObject);
                }
            }
        }

        //Get chord and road selections
        bool bAddChords = false;
        // Chords are searched only when both the LineWorkItems and RoadWorkItems bits are set,
        // while roads need only RoadWorkItems. Both All and the roading-only filter set both
        // flags, but a filter with LineWorkItems alone sets neither.
        if (((int)SelectionFilter & ((int)SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems | (int)SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems)) == ((int)SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems | (int)SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems))
        {
            bAddChords = true;
        }

        bool bAddRoads = false;
        if (((int)SelectionFilter & ((int)SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems)) == ((int)SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems))
        {
            bAddRoads = true;
        }

        // With the UtilityLines filter, only lines of the reference run are added. Otherwise lines
        // and roads are searched, and any utility line or utility run polyline is removed from the
        // result, again walking backwards.
        if (SelectionFilter == SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines)
        {
            TapHoldHelper.FindCheckLines(e.MouseLocation.x, e.MouseLocation.y, g, MapFrame2, lstPointInProximity, GlobalData.ReferencePolyLine as IGCUtilityRunPolyline);
        }
        else
        {
            TapHoldHelper.FindLinesAndRoads(e.MouseLocation.x, e.MouseLocation.y, g, MapFrame2, lstPointInProximity, bAddChords, bAddRoads);
            for (int i = lstPointInProximity.Count - 1; i >= 0; i--)
            {
                IGCUtilityLinePolyline lineObj = lstPointInProximity[i] as IGCUtilityLinePolyline;
                if (lineObj != null)
                {
                    lstPointInProximity.RemoveAt(i);
                }
                else
                {
                    IGCUtilityRunPolyline runLine = lstPointInProximity[i] as IGCUtilityRunPolyline;

                    if (runLine != null)
                    {
                        lstPointInProximity.RemoveAt(i);
                    }
                }
            }
        }

        return lstPointInProximity;
    }

    /// <summary>
    /// Notification of a new position tapped on the map
    /// </summary>
    /// <param name="sender">Sender of event.</param>
    /// <param name="e">Position update event arguments.</param>
    protected override void OnNewMapPosition(object sender, MousePositionUpdateEventArgs e)
    {
        // The tap is processed only when HandleTargetLostMessageBox returns true; otherwise it is
        // ignored and the selection is left untouched.
        bool handled = HandleTargetLostMessageBox(e);

        if (!handled)
        {
            return;
        }
        else
        {
            // The search radius is 30 pixels when the platform's internal name matches the
            // compared value and 25 otherwise. DeviceDistanceToView turns it into a map distance
            // for GetMapLocations.
            int pixels;
            if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "SCS900Lite") == 0)
            {
                pixels = 30;
            }
            else
            {
                pixels = 25;
            }

            double g = MapFrame2.DeviceDistanceToView(pixels);
            List<IGCShapeObject> lstPointInProximity = GetMapLocations(e, g);

            // With no hits and design surfaces allowed, the object selection is cleared first. The
            // database's design surface is then selected only if it is not a road and reports a
            // grade at the tapped position. The grade value z is not used further.
            if (lstPointInProximity.Count < 1 && (SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.DesignSurfaces) == SelectObjectsWorkflowArgs.SelectionFilters.DesignSurfaces)
            {
                SelectedObject = null;
                EditableText.ValueText = SCS900Strings.Value_Pick;

                IDesignSurface ds = SCS900ShapeObjectDB.Instance.GetDesignSurface();

                if (ds != null && !ds.IsRoad())
                {
                    double z = 0.0;
                    if (ds.GetGradeFromSurface(new NLLocation(e.MouseLocation.x, e.MouseLocation.y), ref z))
                    {
                        SelectedDesignSurface = ds;
                        return;
                    }
                }

                m_mainForm.RefreshTopBars(false);
                return;
            }

            if (((SelectionFilter & (SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems | SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems)) == (SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems | SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems)) && lstPointInProximity.Count <= 0)
            {
                SelectedObject = null;
                EditableText.ValueText = SCS900Strings.Value_Pick;
                return;
            }

            // Any other empty result clears the selection. The pick prompt must be set afterwards
            // because the null branch of the setter leaves ValueText unchanged.
            if (lstPointInProximity.Count <= 0)
            {
                SelectedObject = null;
                EditableText.ValueText = SCS900Strings.Value_Pick;
                return;
            }

            // The first hit is used directly when it is the only one; because of GetMapLocations'
            // order, a point is preferred over a line when the list is built.
            IGCShapeObject ptSelect = lstPointInProximity[0];

            // Several hits open a choice dialog whose image indexes follow the order the bitmaps
            // are added: 0 for a point, 1 for a chord line and 2 for a road. Points are labelled
            // with their name and formatted height, and hits that are neither point nor polyline
            // are not offered.
            if (lstPointInProximity.Count > 1)
            {
                IGCSimpleChoiceDialog dlg = m_UIFactory.CreateSimpleChoiceDialog();

                ImageList il = new ImageList();
                il.ImageSize = SCS900Bitmaps.PointObject.Size;
                SCS900Bitmaps.PointObject.AddToImageList(il);
                SCS900Bitmaps.LineObject.AddToImageList(il);
                SCS900Bitmaps.RoadObject.AddToImageList(il);

                dlg.ImageList = il;

                foreach (IGCShapeObject shapeObject in lstPointInProximity)
                {
                    int imgType = 0;
                    if (shapeObject is IGCPoint)
                    {
                        imgType = 0;
                        dlg.AddChoiceWithImageAndLabel(shapeObject, imgType, SCS900Strings.Lbl_PointWithElevationFormat((NLSmartString)NLSmartString.FromFixedText(((IGCPoint)shapeObject).Name), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Height).ToString(((IGCPoint)shapeObject).Location.z)));
                    }
                    else
                    {
                        if (shapeObject is IGCPolyline)
                        {
                            imgType = ((IGCPolyline)shapeObject).Type == PolylineType.Chord ? 1 : 2;
                            dlg.AddChoiceWithImage(shapeObject, imgType);
                        }
                    }
                }

                dlg.ShowDialog(m_UIFactory.GetActiveForm().WinForm);
                ptSelect = (IGCShapeObject)dlg.Choice;
            }

            // Map hits may carry points wrapped as OfficeTempControlPoint, and the wrapped Point
            // is what gets selected.
            if (ptSelect is OfficeTempControlPoint)
            {
                SelectedObject = ((OfficeTempControlPoint)ptSelect).Point;
            }
            else
            {
                SelectedObject = ptSelect;
            }
        }
    }

    /// <summary>
    /// The feature has no status item
    /// </summary>
    protected override IGCStatusBarItem GetFeatureStatusItem()
    {
        return null;
    }

    /// <summary>
    /// Removes the map frame and its handlers
    /// </summary>
    protected override void RemoveMapFrames()
    {
        // The null guard makes a second call return at once, since MapFrame2 is cleared at the
        // end.
        if (MapFrame2 == null)
        {
            return;
        }

        // Removing with a new delegate works because delegate equality compares the target and the
        // method, so this removes the handler added in AddMapFrames.
        MapFrame2.mousePositionUpdateHandler -= new MousePositionUpdateEventHandler(OnNewMapPosition);
        MapFrame2.tapAndHoldActionHandler = null;
        MapFrame2 = null;
    }

    /// <summary>
    /// Looks up the object named in the text control and selects it
    /// </summary>
    /// <returns>false if the name could not be resolved to a valid object</returns>
    protected bool TrySelectByName()
    {
        // When the typed text already matches the selected object's name, ignoring case, nothing
        // is looked up and the method returns true. Otherwise each category allowed by the filter
        // is tried in a fixed order: point, line, road, utility run, utility node or line, then
        // design surface, and the first match is selected.
        IGCShapeObject tempMainObj = null;

        if (SelectedObject == null || String.Compare(SelectedObject.ToString(), EditableText.ValueText.ToString(), true) != 0)
        {
            if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.CheckPoints) == SelectObjectsWorkflowArgs.SelectionFilters.CheckPoints)
            {
                tempMainObj = SCS900ShapeObjectDB.Instance.GetPointByName(EditableText.ValueText.ToString());

                if (tempMainObj != null)
                {
                    SelectedObject = tempMainObj;
                    return (true);
                }
            }

            if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems) == SelectObjectsWorkflowArgs.SelectionFilters.LineWorkItems)
            {
                tempMainObj = SCS900ShapeObjectDB.Instance.GetLineByName(EditableText.ValueText.ToString());

                if (tempMainObj != null)
                {
                    SelectedObject = tempMainObj;
                    return true;
                }
            }

            if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems) == SelectObjectsWorkflowArgs.SelectionFilters.RoadWorkItems)
            {
                tempMainObj = SCS900ShapeObjectDB.Instance.GetRoadByName(EditableText.ValueText.ToString());
                if (tempMainObj != null)
                {
                    SelectedObject = tempMainObj;
                    return true;
                }
            }

            if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.UtilityObjects) == SelectObjectsWorkflowArgs.SelectionFilters.UtilityObjects)
            {
                tempMainObj = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetUtilityRunPolylineByName(EditableText.ValueText.ToString());
                if (tempMainObj != null)
                {
                    SelectedObject = tempMainObj;
                    return true;
                }
            }

            // A utility node is tried before a utility line polyline. The match is kept in
            // tempMainObj and selected only after the run-membership check near the end.
            if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines) == SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines)
            {
                tempMainObj = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetUtilityNodeByName(EditableText.ValueText.ToString());
                if (tempMainObj == null)
                    tempMainObj = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetUtilityLinePolylineByName(EditableText.ValueText.ToString());
            }

            // The design surface matches by design name, ignoring case, and only when it is not a
            // road. The object is cleared before the surface is set, so both selections end up
            // consistent.
            if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.DesignSurfaces) == SelectObjectsWorkflowArgs.SelectionFilters.DesignSurfaces)
            {
                IDesignSurface ds = SCS900ShapeObjectDB.Instance.GetDesignSurface();
                if (ds != null)
                {
                    if (!ds.IsRoad())
                    {
                        if (String.Compare(ds.GetDesignName(), EditableText.ValueText.ToString(), true) == 0)
                        {
                            SelectedObject = null;
                            SelectedDesignSurface = ds;
                            return true;
                        }
                    }
                }
            }

            //if no objects are found, then report the unknown name
            if (tempMainObj == null)
            {
                // An error is shown and false returned unless nothing was selected before and the
                // text still equals the pick prompt. For example, with HasItemSelected false and
                // the prompt still shown, check is false, the selection is cleared and the method
                // ends by returning true.
                bool check = HasItemSelected == false || SCS900Strings.Value_Pick.Equals(EditableText.ValueText) == false;

                if (check)
                {
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_ObjectNameDoesntExistFormat(EditableText.ValueText));
                }

                // The selection is cleared whether or not the error was shown, so an unknown name
                // never leaves the previous object selected.
                SelectedObject = tempMainObj;

                if (check)
                {
                    return false;
                }
            }
            else if ((SelectionFilter & SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines) == SelectObjectsWorkflowArgs.SelectionFilters.UtilityLines)
            {
                // A utility node or line found by name is accepted only if the reference utility
                // run contains it; otherwise an error is shown, the selection is cleared and false
                // is returned.
                IGCUtilityRunPolyline referenceLine = GlobalData.ReferencePolyLine as IGCUtilityRunPolyline;
                if (tempMainObj != null && referenceLine != null)
                {
                    if (referenceLine.ContainsObject(tempMainObj) == true)
                    {
                        SelectedObject = tempMainObj;
                        return true;
                    }
                    else
                    {
                        m_UIFactory.ShowErrorMessage(SCS900Strings.Err_ObjNotInRunFormat(EditableText.ValueText));
                        tempMainObj = null;
                        SelectedObject = tempMainObj;
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Handler for the enter key: starts the mode matching the selected object and stake element
    /// </summary>
    protected override void OnEnter()
    {
        // The flag is reset on every Enter and set to true only on the paths that go on to a new
        // mode.
        m_UserSelectedObject = false;

        // A selected design surface skips name resolution. Otherwise an unresolved name stops
        // Enter here, after TrySelectByName has already shown any error.
        if (SelectedDesignSurface == null)
        {
            if (!TrySelectByName())
            {
                return;
            }
        }

        bool roadingOnly = false;
        if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) && GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
        {
            roadingOnly = true;
        }

        // The licensing workflow may be shown unless the mode is roading-only and the object is
        // not a road. A cancelled workflow aborts Enter.
        if (!roadingOnly || (CurrentObject is IGCPolyline && ((IGCPolyline)CurrentObject).Type == PolylineType.RoadFeature))
        {
            if (!ShouldShowAutomaticallySettingWorkflow())
            {
                return;
            }
        }

        // A design surface switches modes rather than stacking, and it does not update
        // LastObjectMethod.
        if (SelectedDesignSurface != null)
        {
            m_UserSelectedObject = true;
            SwitchMode(FEATURE_TYPE.STAKEOUT_DESIGN_SURFACE);
            return;
        }

        // STAKEOUT_POINT is the result when there is no combo, which happens only when neither the
        // Stakeout license nor roading-only applies.
        FEATURE_TYPE nextFeature = FEATURE_TYPE.STAKEOUT_POINT;

        if (MethodCombo != null)
        {
            // Combo indexes map to feature types the same way as in OnMethodChanged, except that
            // roading-only turns index 0 into navigation. For example, a chord line at index 2
            // gives STAKEOUT_LINE_CATCH, and a roading-only point at index 0 gives
            // NAVIGATION_POINT.
            switch (MethodCombo.SelectedIndex)
            {
                case 1:
                    if (CurrentObject is IGCPolyline)
                    {
                        if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                            nextFeature = FEATURE_TYPE.STAKEOUT_LINE_SLOPE;
                        else
                            nextFeature = FEATURE_TYPE.STAKEOUT_ROAD_POINT;
                    }
                    else
                    {
                        nextFeature = FEATURE_TYPE.STAKEOUT_POINT_SLOPE;
                    }
                    break;
                case 2:
                    if (CurrentObject is IGCPolyline)
                    {
                        if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                            nextFeature = FEATURE_TYPE.STAKEOUT_LINE_CATCH;
                        else
                            nextFeature = FEATURE_TYPE.ROAD_POINT_CATCH_STAKEOUT;
                    }
                    else
                    {
                        nextFeature = FEATURE_TYPE.STAKEOUT_POINT_CATCH;
                    }
                    break;
                default:
                    if (CurrentObject is IGCPolyline)
                    {
                        if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                            nextFeature = roadingOnly ? FEATURE_TYPE.NAVIGATION_LINE : FEATURE_TYPE.STAKEOUT_LINE;
                        else
                            nextFeature = FEATURE_TYPE.STAKEOUT_ROAD_FEATURE;
                    }
                    else
                    {
                        nextFeature = roadingOnly ? FEATURE_TYPE.NAVIGATION_POINT : FEATURE_TYPE.STAKEOUT_POINT;
                    }
                    break;
            }
        }

        // All three road methods go through the road setting workflow's arguments and the working
        // alignment that the database selects for the road.
        if (nextFeature == FEATURE_TYPE.STAKEOUT_ROAD_FEATURE || nextFeature == FEATURE_TYPE.ROAD_POINT_CATCH_STAKEOUT || nextFeature == FEATURE_TYPE.STAKEOUT_ROAD_POINT)
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_ROAD_SETTING);
            IGCPolyline road = CurrentObject as IGCPolyline;
            IGCAlignment alignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(road);

            // Road feature stakeout needs a cross section. Without one, an error is shown and
            // Enter stops, after storing the last used alignment in the road setting arguments
            // when it names a different road that still exists.
            if (nextFeature == FEATURE_TYPE.STAKEOUT_ROAD_FEATURE && !alignment.IsXSectionDefined)
            {
                UIFactory.ShowErrorMessage(SCS900Strings.Err_RoadXSectionNotDefined);

                string lastAlignmentName = StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName.StringValue;
                if (!string.IsNullOrEmpty(lastAlignmentName) && !lastAlignmentName.Equals(alignment.Name))
                {
                    IGCPolyline lastRoad = SCS900ShapeObjectDB.Instance.GetRoadByName(lastAlignmentName);
                    if (lastRoad != null)
                    {
                        IGCAlignment lastAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(lastRoad);
                        wf.Args.SetData(XorStringDecoder.Decode("", 61651), lastAlignment);
                        ((StakeoutRoadSettingWorkflowArgs)wf.Args).CreateNewSelectedStationParam((ICustomDoubleFormatter)lastAlignment);
                    }
                }

                return;
            }

            // A road reference line is set again together with its current alignment before the
            // road mode starts.
            if (GlobalData.ReferencePolyLine != null && GlobalData.ReferencePolyLine.Type == PolylineType.RoadFeature)
            {
                IGCAlignment referenceAlignment = SCS900ShapeObjectDB.Instance.GetAlignment(GlobalData.ReferencePolyLine);
                GlobalData.SetReferenceLine(GlobalData.ReferencePolyLine, referenceAlignment);
            }

            // The chosen method is persisted and the working alignment is stored in the road
            // setting arguments before STAKEOUT_ROAD is stacked.
            WorkflowArgsQuickModifier roadModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            roadModifier.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)nextFeature);
            wf.Args.SetData(XorStringDecoder.Decode("", 61651), alignment);

            m_UserSelectedObject = true;
            StackMode(FEATURE_TYPE.STAKEOUT_ROAD);
            return;
        }

        if (nextFeature == FEATURE_TYPE.NAVIGATION_LINE || nextFeature == FEATURE_TYPE.NAVIGATION_POINT)
        {
            // GlobalData.NewStakeObject is set only for the StackMode call and cleared right after
            // it returns.
            GlobalData.NewStakeObject = CurrentObject;

            WorkflowArgsQuickModifier navigationModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            navigationModifier.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)nextFeature);

            StackMode(nextFeature);
            GlobalData.NewStakeObject = null;
            return;
        }

        // For utility inspection, a chord line becomes a circuit and a non-polyline becomes a
        // node, while any other polyline keeps the type chosen by the combo switch.
        if (FeatureID == FEATURE_TYPE.UTILITY_INSPECT_ALONG_LINE)
        {
            if (CurrentObject is IGCPolyline)
            {
                if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                {
                    nextFeature = FEATURE_TYPE.UTILITY_INSPECT_CIRCUIT;
                }
            }
            else
            {
                nextFeature = FEATURE_TYPE.UTILITY_INSPECT_NODE;
            }

            // The object is published to GlobalData and made the inspection manager's active
            // object, and GlobalData.NewCheckObject is cleared again once StackMode returns.
            GlobalData.NewCheckObject = CurrentObject;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = CurrentObject as IGCUtilityObject;

            WorkflowArgsQuickModifier inspectionModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            inspectionModifier.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)nextFeature);

            m_UserSelectedObject = true;
            StackMode(FEATURE_TYPE.UTILITY_INSPECTION);
            GlobalData.NewCheckObject = null;
            return;
        }

        // Every remaining case persists the chosen method and stacks the generic stake-object
        // mode, which can read the method back from LastObjectMethod.
        WorkflowArgsQuickModifier modifyOperation = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
        modifyOperation.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)nextFeature);

        m_UserSelectedObject = true;
        StackMode(FEATURE_TYPE.STAKEOUT_OBJECT);
    }

    /// <summary>
    /// No left bars for this feature
    /// </summary>
    protected override void AddLeftBars()
    {
    }

    /// <summary>
    /// Adds the top bar with the object name, the buttons and the stake element combo box
    /// </summary>
    protected override void AddTopControls()
    {
        // EditableText starts with the pick prompt and verifies input through OnValueVerify, so
        // both typing and Enter go through TrySelectByName.
        m_enterKey.Text = SCS900Strings.Btn_OK;

        TopBar = m_UIFactory.CreateFixedTopbarControl();
        EditableText = m_UIFactory.CreateEditableTextControl();
        ((IGCLabeledControl)EditableText).LabelText = SCS900Strings.Lbl_MapObject;
        EditableText.ValueText = SCS900Strings.Value_Pick;
        ((IGCLabeledControl)EditableText).ValueWidthType = UIControlWidthType.Wide;
        EditableText.OnVerifyData += new DataVerificationEventHandler(OnValueVerify);
        TopBar.AddControl(EditableText);

        // The measure button is created only when a servo instrument is connected; otherwise the
        // field stays null, and the SelectedObject setter checks for that.
        if (InstrumentsInterface.TheInstruments.ConnectedToInstrument && InstrumentsInterface.TheInstruments.HasServo)
        {
            m_MeasureButton = m_UIFactory.CreateBitmapButtonControl(UIBitmapButton.Measure);
            m_MeasureButton.Click += new EventHandler(OnMeasureClick);
        }
        else
        {
            m_MeasureButton = null;
        }

        PointListButton = m_UIFactory.CreatePointListButtonControl(true);
        PointListButton.Click += new EventHandler(OnPointListClick);
        TopBar.AddRightControl(PointListButton);

        // The settings button is always created and wired but added only under the Stakeout
        // license, matching the license test the SelectedObject setter makes.
        m_SettingsButton = m_UIFactory.CreateBitmapButtonControl(UIBitmapButton.Settings);
        m_SettingsButton.Click += new EventHandler(commandButtonMenu_Button_Click);

        if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
        {
            TopBar.AddRightControl(m_SettingsButton);
        }

        m_pickObjectButton = m_UIFactory.CreateBitmapButtonControl(UIBitmapButton.SelectLine);
        m_pickObjectButton.Click += new EventHandler(pickObject_Button_Click);
        TopBar.AddRightControl(m_pickObjectButton);
        TopBar.RefreshDisplay();
        m_mainForm.AddTopbarControl(TopBar);

        bool roadingOnly = false;
        if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) && GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
        {
            roadingOnly = true;
        }

        // The combo exists only with the Stakeout license or in roading-only mode; otherwise
        // MethodCombo is null, and every use of it in this class checks for that first.
        if (UIFactory.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) || roadingOnly)
        {
            ComboToolbar = m_UIFactory.CreateFixedTopbarControl();
            MethodCombo = m_UIFactory.CreateComboBoxControl();

            // These are the initial items; the combo stays disabled until an object is selected,
            // and the SelectedObject setter then replaces them with items for the object type.
            if (roadingOnly)
            {
                MethodCombo.AddItem(SCS900Strings.Menu_Navigate);
            }
            else
            {
                MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Object);
                MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Slope);
                MethodCombo.AddItem(SCS900Strings.Item_StkOutMethod_Catch);
            }

            MethodCombo.LabelText = SCS900Strings.Stake_Element;
            MethodCombo.Enabled = false;
            MethodCombo.OnSelectedItemChanged += new EventHandler(OnMethodChanged);
            ComboToolbar.AddControl(MethodCombo);
            m_mainForm.AddTopbarControl(ComboToolbar);
        }
        else
        {
            MethodCombo = null;
        }
    }

    /// <summary>
    /// Handler for the settings button click.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    private void commandButtonMenu_Button_Click(object sender, EventArgs e)
    {
        // The settings workflow opens with its pre-load dialog. Only after it succeeds is the
        // licensing prompt checked, and only if that also succeeds does the feature switch to the
        // command menu.
        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_SETTING);
        wf.ShouldShowPreLoadDialog = true;

        if (ExecuteWorkflow(wf) == false)
        {
            return;
        }

        if (ShouldShowAutomaticallySettingWorkflow() == false)
        {
            return;
        }
        else
        {
            SwitchMode(FEATURE_TYPE.COMMAND_MENU);
        }
    }

    /// <summary>
    /// Handler for the pick line button click
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    private void pickObject_Button_Click(object sender, EventArgs e)
    {
        PickLine();
    }

    /// <summary>
    /// Lets the user pick a line and selects it
    /// </summary>
    /// <returns>true if a line was picked</returns>
    private bool PickLine()
    {
        // The picked line is read back from the workflow arguments and that entry is then set to
        // null, so a later pick does not find an old line. The click handler ignores the returned
        // value.
        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SELECT_LINE);

        if (!ExecuteWorkflow(wf))
        {
            return false;
        }

        IGCPolyline line = wf.Args.GetData(XorStringDecoder.Decode("", 57669)) as IGCPolyline;

        if (line == null)
        {
            return false;
        }

        SelectedObject = line;
        wf.Args.SetData(XorStringDecoder.Decode("", 57669), null);

        return true;
    }

    /// <summary>
    /// Stores the stake element chosen in the combo box as the last object method
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    private void OnMethodChanged(object sender, EventArgs e)
    {
        // Each change persists the feature type for the current index and object, so the next
        // selection of the same kind preselects it. For example, index 1 on a road stores
        // STAKEOUT_ROAD_POINT, which the setter maps back to index 1.
        FEATURE_TYPE nextFeature = FEATURE_TYPE.STAKEOUT_POINT;

        if (MethodCombo == null)
        {
            return;
        }

        switch (MethodCombo.SelectedIndex)
        {
            case 1:
                if (CurrentObject is IGCPolyline)
                {
                    if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                        nextFeature = FEATURE_TYPE.STAKEOUT_LINE_SLOPE;
                    else
                        nextFeature = FEATURE_TYPE.STAKEOUT_ROAD_POINT;
                }
                else
                {
                    nextFeature = FEATURE_TYPE.STAKEOUT_POINT_SLOPE;
                }
                break;
            case 2:
                if (CurrentObject is IGCPolyline)
                {
                    if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                        nextFeature = FEATURE_TYPE.STAKEOUT_LINE_CATCH;
                    else
                        nextFeature = FEATURE_TYPE.ROAD_POINT_CATCH_STAKEOUT;
                }
                else
                {
                    nextFeature = FEATURE_TYPE.STAKEOUT_POINT_CATCH;
                }
                break;
            default:
                if (CurrentObject is IGCPolyline)
                {
                    if (((IGCPolyline)CurrentObject).Type == PolylineType.Chord)
                        nextFeature = FEATURE_TYPE.STAKEOUT_LINE;
                    else
                        nextFeature = FEATURE_TYPE.STAKEOUT_ROAD_FEATURE;
                }
                else
                {
                    nextFeature = FEATURE_TYPE.STAKEOUT_POINT;
                }
                break;
        }

        WorkflowArgsQuickModifier modifyOperation = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
        modifyOperation.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)nextFeature);
    }

    /// <summary>
    /// Handler for the data verification event.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    protected void OnValueVerify(object sender, DataVerificationEventArgs e)
    {
        // Text other than the pick prompt, compared without case, is resolved by name; focus moves
        // to the OK key on success and back to the text on failure.
        if (String.Compare(EditableText.ValueText.ToString(), SCS900Strings.Value_Pick.ToString(), true) != 0)
        {
            if (TrySelectByName())
            {
                m_enterKey.Focus();
            }
            else
            {
                EditableText.Focus();
            }
        }
        else
        {
            // With the pick prompt still shown, the feature leaves stakeout if an item was already
            // selected, and shows an error otherwise.
            if (HasItemSelected == true)
            {
                SwitchMode(FEATURE_TYPE.STAKEOUT_LEAVE);
            }
            else
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
            }
        }
    }

    /// <summary>
    /// Handler for the object list button click
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    protected virtual void OnPointListClick(object sender, EventArgs e)
    {
        // The combo index is saved before the workflow because the SelectedObject setter refills
        // the combo and picks an index from LastObjectMethod; the saved index is put back
        // afterwards.
        int selectedIdx = 0;

        if (MethodCombo != null)
        {
            selectedIdx = MethodCombo.SelectedIndex;
        }

        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SELECT_OBJECTS);

        object selection;
        if (SelectedDesignSurface == null)
        {
            selection = SelectedObject;
        }
        else
        {
            selection = SelectedDesignSurface;
        }

        // The current selection, either object or surface, is passed in so the list can start from
        // it; the coordinate action entry is set back to uint.MaxValue whether the workflow
        // succeeds or fails.
        wf.Args.SetData(XorStringDecoder.Decode("", 57424), selection);
        wf.Args.SetData(XorStringDecoder.Decode("", 58526), 95u);
        wf.Args.SetData(WorkflowArgsKeys.CommonWorkflowArgsCoordinateAction.ID, 4294967199U);

        if (!ExecuteWorkflow(wf))
        {
            wf.Args.SetData(WorkflowArgsKeys.CommonWorkflowArgsCoordinateAction.ID, uint.MaxValue);
            return;
        }

        wf.Args.SetData(WorkflowArgsKeys.CommonWorkflowArgsCoordinateAction.ID, uint.MaxValue);
        selection = wf.Args.GetData(XorStringDecoder.Decode("", 57424));

        if (selection == null)
        {
            return;
        }

        // A result that is not a shape object is treated as a design surface.
        if (selection is IGCShapeObject)
        {
            if (MethodCombo != null)
            {
                MethodCombo.SelectedIndex = selectedIdx;
            }

            SelectedObject = (IGCShapeObject)selection;
        }
        else
        {
            SelectedDesignSurface = (IDesignSurface)selection;
        }
    }

    /// <summary>
    /// Reverses the selected line polyline and selects the reversed line.
    /// </summary>
    protected virtual SCS900PolyAlignment BuildPolyAlignment()
    {
        // The selected polyline is wrapped in a new alignment, reversed and given the original
        // name, so the top bar text stays the same.
        SCS900PolyAlignment polyAl = new SCS900PolyAlignment((IGCPolyline)SelectedObject);
        polyAl.ReversePolyline();
        ((SCS900Polyline)polyAl.PolyLine).SetName(SelectedObject.ToString());

        // The combo index is kept across the setter, which would otherwise reset it from
        // LastObjectMethod; for example, Catch at index 2 stays selected after reversing.
        int selectedIdx = -1;

        if (MethodCombo != null)
        {
            selectedIdx = MethodCombo.SelectedIndex;
        }

        SelectedObject = polyAl.PolyLine;

        if (MethodCombo != null)
        {
            MethodCombo.SelectedIndex = selectedIdx;
        }

        return polyAl;
    }

    /// <summary>
    /// Handler for the reverse line button click
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    protected void OnReverseLineClick(object sender, EventArgs e)
    {
        IGCPolyline line = SelectedObject as IGCPolyline;

        // Only chord lines are reversed, because the SelectedObject setter creates the reverse
        // button only for chords.
        if (line != null && ((IGCPolyline)SelectedObject).Type == PolylineType.Chord)
        {
            BuildPolyAlignment();
        }
    }

    /// <summary>
    /// Handler for the measure button click
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Event args.</param>
    protected void OnMeasureClick(object sender, EventArgs e)
    {
        // Measuring needs a valid station setup and a selected point. The point's location goes to
        // the turn-to-point workflow, and that workflow's result is ignored.
        if (!InstrumentsInterface.TheInstruments.StationSetupValid)
        {
            m_UIFactory.ShowErrorMessage(SCS900Strings.Err_CannotMeasure_LocUnknown);
            return;
        }

        if (SelectedObject == null)
        {
            return;
        }

        IGCPoint point = SelectedObject as IGCPoint;
        if (point == null)
        {
            return;
        }

        NLLocation location = ((IGCPoint)SelectedObject).Location;

        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.INSTRUMENT_TURN_TO_POINT);
        wf.Args.SetData(XorStringDecoder.Decode("", 61717), location);
        ExecuteWorkflow(wf);
    }
    #endregion

    #region GCFeature members
    //
    // Activate the Base class
    //
    public override bool Activate(IFeature pPreviousMode)
    {
        // Nothing else runs if base activation fails. Otherwise the plan map is activated and
        // location drawing starts from the last active location.
        bool bActivated = base.Activate(pPreviousMode);
        if (!bActivated)
        {
            return (false);
        }

        MapManager.GetPlanMap().Active = true;
        AddLocationDrawOperations(MapFrame2);
        PositionUpdated(null, null, BaseMeasureFeature.m_LastActiveLocation);

        // A selected point is looked up again by name so the selection refers to the database's
        // current object; the lookup may return null, which clears the selection.
        if (SelectedObject != null)
        {
            IGCShapeObject target = SelectedObject;
            if (target is IGCPoint)
                target = SCS900ShapeObjectDB.Instance.GetPointByName(((IGCPoint)target).Name);

            // StartObject is captured once, only when the previous mode was not cancelled, and
            // OnCancel puts it back.
            if (pPreviousMode != null && (pPreviousMode.IsCancelled == false) && (StartObject == null))
            {
                StartObject = target;
            }

            // Assigning through the setter rebuilds the top bar, combo and map drawing for the
            // activated feature.
            SelectedObject = target;
        }

        if (GlobalData.ReferencePolyLine != null)
        {
            ReferencePolyline = GlobalData.ReferencePolyLine;
        }

        // For a stacked feature, a cancelled previous mode leaves m_NextOperation as UNKNOWN, and
        // a missing previous mode makes the feature unstacked.
        if (IsStacked)
        {
            if (pPreviousMode != null)
            {
                if (pPreviousMode.IsCancelled == false)
                {
                    m_NextOperation = pPreviousMode.FeatureID;
                }
                else
                {
                    m_NextOperation = FEATURE_TYPE.UNKNOWN;
                }
            }
            else
            {
                IsStacked = false;
            }

            AddCancelButton();
        }
        else
        {
            m_NextOperation = FEATURE_TYPE.UNKNOWN;
        }

        return true;
    }

    //
    // Function to handle being cancelled
    //
    protected override void OnCancel()
    {
        // The object selected when the feature was entered is restored, and a road reference line
        // is set again with its current alignment before leaving.
        if (StartObject != null)
        {
            SelectedObject = StartObject;
        }

        if (ReferencePolyline != null && ReferencePolyline.Type == PolylineType.RoadFeature)
        {
            IGCAlignment al = SCS900ShapeObjectDB.Instance.GetAlignment(ReferencePolyline);
            GlobalData.SetReferenceLine(ReferencePolyline, al);
        }

        // IsCancelled is set before switching, so an Activate that receives this feature as its
        // previous mode, like the one in this class, sees the cancellation.
        IsCancelled = true;
        SwitchMode(FEATURE_TYPE.STAKEOUT_LEAVE);
    }

    //
    // Function to handle being reactivated
    //
    public override bool Reactivate()
    {
        bool bActivated = base.Reactivate();
        if (!bActivated)
        {
            // The base will return false if not stacked
            return (false);
        }

        IGCAlignmentBasedMap map = MapManager.GetPlanMap();
        map.Active = true;

        if (SelectedObject != null)
        {
            // Assigning the value to itself reruns the setter, which rebuilds the top bar and
            // redraws the selection after the stacked mode returns.
            SelectedObject = SelectedObject;
        }

        if (IsStacked)
            AddCancelButton();

        PositionUpdated(null, null, BaseMeasureFeature.m_LastActiveLocation);

        return true;
    }

    /// <summary>
    /// Deactivates the feature and clears its map drawings
    /// </summary>
    public override bool Deactivate(bool bFromWorkflow)
    {
        // Temporary drawings, location drawing and the alignment are removed before base
        // deactivation. If the base refuses, the drawings are already gone while the plan map
        // stays active.
        RemoveTempObjects();

        MapFrame2.Map.RedrawTemporaryObjects();
        RemoveLocationDrawOperations(MapFrame2);
        RemoveMapAlignment(GetAlignmentName());

        if (base.Deactivate(bFromWorkflow) == false)
        {
            return false;
        }

        MapManager.GetPlanMap().Active = false;

        return true;
    }

    /// <summary>
    /// Shows the stakeout licensing workflow if it has not been shown yet
    /// </summary>
    /// <returns>false if the user cancelled the workflow</returns>
    protected virtual bool ShouldShowAutomaticallySettingWorkflow()
    {
        IWorkflow wf;

        // The licensing workflow runs only while HasBeenShown is 0, and any other value skips it.
        // False is returned only when the workflow ran and did not succeed.
        int shouldShowArgsAtBegin = StakeoutSettingArgs.HasBeenShown.IntValue;

        if (shouldShowArgsAtBegin == 0)
        {
            wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_DESIGN_LICENSING);

            if (ExecuteWorkflow(wf) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Base method to find the index of the next object is a function of line segment derived classes
    /// </summary>
    /// <param name="bManualClick">Specifies a manual selection has been made on map</param>
    /// <param name="bAdvanceToNext">Specifies to advance object index</param>
    /// <returns>True if object is advanced, false otherwise</returns>
    protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
    {
        // do nothing in base class
        return (false);
    }

    /// <summary>
    /// Function to handle clicking on the reading status item (overridable)
    /// </summary>
    protected override void FeatureStatusItemClicked(Object sender, MouseEventArgs e)
    {
    }

    //
    // for handling radio location detection
    //
    public override bool ShouldHandleRadioDetection
    {
        // This feature declines radio location detection.
        get { return false; }
    }
    #endregion
}
