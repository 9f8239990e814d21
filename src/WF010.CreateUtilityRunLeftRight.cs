/*
 * Lets the user choose one utility node or utility line on the plan map, and the utility run it
 * belongs to, before inspection continues. An object can be chosen by tapping the map, by typing
 * its name, by picking it in a point-list sub-workflow, or by picking a run in the combo box. Two
 * shared fields hold the state: SelectedObject and RunPolyline. The constructor seeds them from
 * GlobalData.LastCheckObject and the inspection data manager's active run. Each selection path
 * then calls ChooseRunPolyline before RefreshAlignmentDisplay, because the refresh draws and syncs
 * the combo from RunPolyline. OnAction publishes the result to the data manager and GlobalData,
 * and OnCancel restores the map drawing flags saved in OnInitMap.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Alignment;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.UnitsOfMeasure;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.ProData;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

/// <summary>
/// This workflow task prompts user to select corresponding utility node/utility linestring 
/// to display run of a single object.
/// </summary>
internal class UtilityInspectionTask : MapBasedWorkflowTaskWithTopControls
{
    /// <summary>
    /// Run currently shown as the inspection alignment. Null means no run, and
    /// RefreshAlignmentDisplay then selects the blank combo entry at index 0.
    /// </summary>
    protected IGCUtilityRunPolyline RunPolyline = null; 
    /// <summary>
    /// Chosen utility node or utility line polyline. Null means nothing is chosen, which
    /// HasSelectedObject and ResetActionButton read.
    /// </summary>
    protected IGCUtilityObject SelectedObject = null;

    protected IGCStaticTextControl FirstStaticText;
    protected IGCStaticTextControl SecondStaticText;
    protected IGCEditableTextControl ValueTextControl;
    protected IGCComboBoxControl RunComboBox;
    /// <summary>
    /// Kept in the same order as the items added to RunComboBox, with the null entry at index 0, so
    /// an index found here is also the combo index.
    /// </summary>
    protected List<RunPolylineItem> RunItems;

    protected IGCBitmapButtonControl PointListButton;
    protected IGCBitmapButtonControl ReverseLineButton;
    
    /// <summary>
    /// Value of the plan map's EnableDrawCheckObjects before this task forced it to true; OnCancel
    /// writes it back.
    /// </summary>
    private bool mbShowInspectionAlignment;
    /// <summary>
    /// Ensures the flag above is captured only on the first OnInitMap; a later init would otherwise
    /// save the forced true value.
    /// </summary>
    private bool mbMapStateSaved;

	#region Persistent Properties

    protected bool HasSelectedObject
    {
        get { return SelectedObject != null; }
    }

    /// <summary>
    /// Owning workflow, kept so the action button text can also be set on it.
    /// </summary>
    private PanelBasedWorkflow PlugInWorkflowThisTaskBelongsTo { get; set; }

	#endregion

    #region Constructor

    /// <summary>
    /// Restores the previous selection from global state so that reopening the step shows the last
    /// checked object and the active run.
    /// </summary>
    public UtilityInspectionTask(IWorkflowArgs e, PanelBasedWorkflow g)
        : base(e)
    {
        PlugInWorkflowThisTaskBelongsTo = g;
        // The explicit cast lets null through but throws InvalidCastException for a non-null
        // object that is not an IGCUtilityObject.
        SelectedObject = (IGCUtilityObject) GlobalData.LastCheckObject;
        RunPolyline = (IGCUtilityRunPolyline) SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline;
    }
        
    #endregion

    #region Methods

    /// <summary>
    /// Sets the action button to Accept when an object is selected and to Select otherwise. It does
    /// this on both this task and the owning workflow, then redraws the panel.
    /// </summary>
    protected void ResetActionButton()
    {
        NLSmartString buttonText;
        if (HasSelectedObject)
        {
            // Update the Next button text
            buttonText = SCS900Strings.Btn_Accept;
        }
        else
        {
            // Show select text
            buttonText = SCS900Strings.Btn_Select;
        }

        SetActionButtonText(buttonText);

        PlugInWorkflowThisTaskBelongsTo.SetActionButtonText(buttonText);

        RefreshPanelDisplay();
    }
    #endregion

    #region IWorkflowTask Overrides

    /// <summary>
    /// The name of the step.
    /// </summary>
    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_MapObject); }
    }

    protected override bool DelayRefresh
    {
        get { return false; }
    }

    #endregion

    #region WorkflowTask Overrides

    public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
    {
        return WorkflowPanelTask.StatusItemVisible.Hide;
    }

    /// <summary>
    /// Two rows: the first holds the run label, the reverse button and the run combo; the second
    /// holds the object label, the point-list button and the name field.
    /// </summary>
    protected override int NumberOfTopControls
    {
        get { return 2; }
    }

    /// <summary>
    /// This method gets called whenever something happens which requires an update to the objects (in this task, only selected object ever
    /// gets updated) in temp DB in Plan.
    /// </summary>
    /// <param name="mapTempDB">Plan map temp DB</param>
    protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
    {
        // Only a selected node is highlighted as a point here. A selected line polyline is instead
        // shown through the alignment shape set in RefreshAlignmentDisplay.
        if (SelectedObject != null)
        {
            MapPoint planSelectedObject;
            
            var selectedNode = SelectedObject as IGCUtilityNodePoint;
            if (selectedNode != null)
            {
                // Marker is a selected dark cyan point with width 3, added to the plan map's
                // temporary DB.
                planSelectedObject = new MapPoint();
                planSelectedObject.Location = selectedNode.Location;
                planSelectedObject.SelectedWidth = 3;
                planSelectedObject.PointWidth = 3;
                planSelectedObject.Color = System.Drawing.Color.DarkCyan;
                planSelectedObject.SelectFlag = true;
                ((IGCMap) MapManager.GetPlanMap()).GetTemporaryDB().AddTempObject(planSelectedObject);
            }
        }
    }

    /// <summary>
    /// The top-control builders create a control only when its field is null. Clearing these four
    /// lets them be built and wired again on the next update.
    /// </summary>
    protected override void OnDestroy()
    {
        RunComboBox = null;
        PointListButton = null;
        ValueTextControl = null;
        ReverseLineButton = null;
    }

    /// <summary>
    /// Collects the check points within distance w of loc and keeps only the utility objects. It
    /// then appends the check lines into the same list. Points therefore come before lines, so a
    /// single hit on a node wins as found[0] in OnNewMapPosition.
    /// </summary>
    protected List<IGCShapeObject> FindCheckObjects(NLLocation loc, double w)
    {
        List<IGCShapeObject> utilityObjectsFound = new List<IGCShapeObject>(20);
        List<IGCShapeObject> objectsFound = new List<IGCShapeObject>();
        
        TapHoldHelper.FindCheckPoints(loc.x, loc.y, w, this.CurrentMapControl.MapFrame, objectsFound, null);

        if (objectsFound.Count > 0)
        {
            // Keep only the utility objects
            foreach (IGCShapeObject shapeObject in objectsFound)
            {
                if (shapeObject is IGCUtilityObject)
                    utilityObjectsFound.Add(shapeObject);
            }
        }

        // Search utility runs
        TapHoldHelper.FindCheckLines(loc.x, loc.y, w, this.CurrentMapControl.MapFrame, utilityObjectsFound, null);
        
        return utilityObjectsFound;            
    }
    
    /// <summary>
    /// This method gets called when the user taps or drags the stylus on the map.
    /// </summary>
    /// <param name="loc">The new location of the map tap.</param>
    /// <param name="handled">Whether this action has been handled by exists subclasses and ignored by base.</param>
    protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
    {
        // While the design map is hidden, taps are ignored entirely. The selection is not changed
        // and nothing is refreshed.
        if (!WorkflowArgs.MapOptionArgs.ShowDesignMap.BoolValue)
        {
            return;
        }
        
        int iPickWidth;
        // The pick radius is given in device pixels: 30 when the platform internal name matches
        // this literal exactly, 25 otherwise.
        if (String.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "MobileSCS") == 0)
        {
            iPickWidth = 30;
        }
        else
        {
            iPickWidth = 25;
        }

        // Converts the pixel radius to a map distance, so the tolerance in map units shrinks as
        // the user zooms in.
        double distance = CurrentMapControl.DeviceDistanceToView(iPickWidth);

        List<IGCShapeObject> found = FindCheckObjects(loc, distance);

        // No hit clears the selection. One hit is taken directly, and two or more hits open a
        // choice dialog.
        if (found.Count > 0)
        {
            // The as-cast yields null for a hit that is not a utility object. A single non-utility
            // line hit then leaves the previous selection in place.
            IGCUtilityObject foundObj = found[0] as IGCUtilityObject;
            if (found.Count >= 2)
            {
                IGCSimpleChoiceDialog dlg = GetUIFactory().CreateSimpleChoiceDialog();                
                // These indexes match the order of the three AddToImageList calls below: point,
                // then line, then road.
                int PointImgIndex = 0;
                int RunImgIndex = 1;
                int RoadImgIndex = 2;
                ImageList imageList = new System.Windows.Forms.ImageList();
                {
                    imageList.ImageSize = SCS900Bitmaps.PointObject.Size;
                    SCS900Bitmaps.PointObject.AddToImageList(imageList);
                    SCS900Bitmaps.LineObject.AddToImageList(imageList);
                    SCS900Bitmaps.RoadObject.AddToImageList(imageList);
                    dlg.ImageList = imageList;
                }

                // Points are labelled with their name and formatted elevation. Polylines of the
                // default type get the run icon, and other polyline types get the road icon.
                // Objects that are neither points nor polylines are not offered.
                foreach (IGCShapeObject shapeObject in found)
                {
                    if (shapeObject is IGCPoint)
                    {
                        dlg.AddChoiceWithImageAndLabel(shapeObject, PointImgIndex, SCS900Strings.Lbl_PointWithElevationFormat(NLSmartString.FromFixedText(((IGCPoint)shapeObject).Name), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(((IGCPoint)shapeObject).Location.z)));
                    }
                    else
                    {
                        if (shapeObject is IGCPolyline)
                        {
                            if (((IGCPolyline)shapeObject).Type == default(PolylineType))
                            {
                                dlg.AddChoiceWithImage(shapeObject, RunImgIndex);
                            }
                            else
                            {
                                // Load the roadway fence icon for the other polyline types.
                                dlg.AddChoiceWithImage(shapeObject, RoadImgIndex);
                            }
                        }
                    }
                }

                dlg.ShowDialog(GetUIFactory().GetActiveForm().WinForm);

                // If the dialog returns no choice, foundObj becomes null and the check below keeps
                // the previous selection.
                foundObj = (IGCUtilityObject)dlg.Choice;
            }

            if (foundObj != null)
            {
                SelectedObject = foundObj;
            }
        }
        else
        {
            // Clear the previous selection.
            SelectedObject = null;
            // Clear the UI.
            ValueTextControl.ValueText = SCS900Strings.Value_Pick;   
        }
        
        // Runs on both the hit and no-hit paths, so a cleared selection also clears the run and
        // the display.
        ChooseRunPolyline();              
        RefreshAlignmentDisplay();
    }

    /// <summary>
    /// Resolves RunPolyline from SelectedObject. No selection or no containing run gives null, and
    /// exactly one run is taken directly. With several runs, the current run is kept if it is among
    /// them; otherwise the user is asked. For example, with the object in runs A and B and A
    /// active, A stays without a dialog. If the dialog yields no choice, RunPolyline keeps its
    /// previous value.
    /// </summary>
    protected void ChooseRunPolyline()
    {
        if (SelectedObject == null)
        {
            RunPolyline = null;
            return;
        }

        IGCUtilityRunPolyline chosenRun = null;
        List<IGCUtilityRunPolyline> runs = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetRunsOfSelectedObject(SelectedObject);

        if (runs.Count <= 1)
        {
            if (runs.Count == 1)
            {
                chosenRun = runs[0];
            }
            else
            {                    
                RunPolyline = null;              
            }
        }
        else if ((RunPolyline == null) || (runs.IndexOf(RunPolyline) == -1))
        {
            IGCSimpleChoiceDialog dlg = GetUIFactory().CreateSimpleChoiceDialog();
            dlg.SetTitle(SCS900Strings.Lbl_SelectUtilityrun);
            for (int runIndex = 0; runIndex < runs.Count; runIndex++)
                dlg.AddChoice(runs[runIndex]);
            dlg.ShowDialog(GetUIFactory().GetActiveForm().WinForm);

            chosenRun = (IGCUtilityRunPolyline)dlg.Choice;
        }

        if (chosenRun != null)
        {
            RunPolyline = chosenRun;
        }
    }

    /// <summary>
    /// Draws the run as the alignment and syncs the combo with it, then adjusts the display for the
    /// selected object. A node or an empty selection sets the named shape to null. A line polyline
    /// sets it to the line's own geometry and shows the object's name in the value field.
    /// </summary>
    protected void RefreshAlignmentDisplay()
    {
        IGCAlignmentBasedMap map = MapManager.GetPlanMap();
        if (RunPolyline == null)
        {
            map.SetAlignmentShape(null, null);
            RunComboBox.SelectedIndex = 0;
        }
        else
        {
            map.SetAlignmentShape("Current Inspection Run Object", RunPolyline.ConvertToPolySeg());
            // The lambda compares by reference, because == on interface-typed operands uses no
            // overloaded operator.
            RunComboBox.SelectedIndex = RunItems.FindIndex(e => e.Value == RunPolyline);
        }

        if (SelectedObject == null)
        {
            MapManager.GetPlanMap().SetAlignmentShape("Current Inspection Run Object", null);
            ValueTextControl.ValueText = SCS900Strings.Value_Pick;
        }
        else if (SelectedObject is IGCUtilityNodePoint)
        {
            ValueTextControl.ValueText = NLSmartString.FromFixedText(SelectedObject.ToString());
            MapManager.GetPlanMap().SetAlignmentShape("Current Inspection Run Object", null);
        }
        else if (SelectedObject is IGCUtilityLinePolyline)
        {                    
            var utilityObject = SelectedObject as IGCUtilityLinePolyline;
            SCS900Polyline polyLine = utilityObject.ConvertToPolySeg();
            MapManager.GetPlanMap().SetAlignmentShape("Current Inspection Run Object", polyLine);                        
            ValueTextControl.ValueText = NLSmartString.FromFixedText(SelectedObject.ToString());                    
        }

        // Requests a plan-object update so the node highlight follows the new selection.
        UpdatePlanObjects();
    }

    protected override void OnInit()
    {
        ResetActionButton();            
    }

    protected override void OnInitMap(IGCMap map)
    {
        object designAlignmentOnlyCheckPoints = null;

        base.OnInitMap(map);
        
        // Captured once per task instance; later inits only force the drawing flags on again.
        if (!mbMapStateSaved)
        {
            mbShowInspectionAlignment = ((IGCMap)MapManager.GetPlanMap()).EnableDrawCheckObjects;
            mbMapStateSaved = true;
        }
        ((IGCMap)MapManager.GetPlanMap()).EnableDrawCheckObjects = true;
        ((IGCMap)MapManager.GetPlanMap()).EnableDrawInspectionAlignment = true;

        // Resolves and draws the run for the selection restored in the constructor.
        ChooseRunPolyline();
        RefreshAlignmentDisplay();

        // When the workflow data flag is set to true, the Cancel button is hidden.
        designAlignmentOnlyCheckPoints = GetData(IAConst.DesignAlignmentOnlyCheckPoints);

        // Checks for null first, because unboxing a null object to bool would throw.
        if (designAlignmentOnlyCheckPoints != null && ((bool)designAlignmentOnlyCheckPoints) == true)
        {
            ShowCancelButton(false);
        }
    }

    /// <summary>
    /// Builds each control of the first row only once, guarded by its null field, so repeated
    /// update calls do not add duplicates.
    /// </summary>
    protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
        if (FirstStaticText == null)
        {
            FirstStaticText = UIFactory.CreateStaticTextControl();
            FirstStaticText.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_SelectUtilityrun);
            topControl.AddLeftControl(FirstStaticText);
        }

        if (ReverseLineButton == null)
        {
            ReverseLineButton = UIFactory.CreateReverseLineButtonControl();
            ReverseLineButton.Click += new EventHandler(this.OnReverseLineClicked);
            topControl.AddRightControl(ReverseLineButton);
        }

        if (RunComboBox == null)
        {
            RunComboBox = UIFactory.CreateComboBoxControl();
            RunComboBox.OnSelectedItemChanged += this.OnRunSelectionChanged;

            topControl.AddRightControl(RunComboBox);
            // The null item appears as the missing-value string and lets the user clear the run.
            // The same null entry is added to RunItems to keep the two lists aligned.
            RunComboBox.AddItem(new RunPolylineItem(null));
            RunItems = new List<RunPolylineItem>();
            RunItems.Add(new RunPolylineItem(null));

            // Add all run polyline found in this inspection.
            foreach (IGCUtilityRunPolyline ulr in SCS900ShapeObjectDB.Instance.InspectionDataManager.RunPolylines)
            {
                RunComboBox.AddItem(new RunPolylineItem(ulr));
                RunItems.Add(new RunPolylineItem(ulr));
            }

            // The initial combo selection is set only when the inspection has at least one run.
            if (SCS900ShapeObjectDB.Instance.InspectionDataManager.RunPolylines.Count() != 0)
            {
                if (RunPolyline != null)
                {
                    RunComboBox.SelectedIndex = RunItems.FindIndex(e => e.Value == RunPolyline);
                }
                else
                {
                    RunComboBox.SelectedIndex = 0;
                }
            }
        }
    }


    /// <summary>
    /// Builds the second row once per control: the label, the point-list button and the editable
    /// name field. Editing the name field is checked by OnValueVerifying.
    /// </summary>
    protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
        if (SecondStaticText == null)
        {
            SecondStaticText = UIFactory.CreateStaticTextControl();
            SecondStaticText.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_MapObject);
            topControl.AddLeftControl(SecondStaticText);
        }

        if (PointListButton == null)
        {
            PointListButton = UIFactory.CreatePointListButtonControl();
            PointListButton.Click += new EventHandler(this.OnPointListClicked);
            topControl.AddRightControl(PointListButton);
        }

        if (ValueTextControl == null)
        {
            ValueTextControl = UIFactory.CreateEditableTextControl();
            ValueTextControl.ValueWidthType = UIControlWidthType.WidestPossible;
            ValueTextControl.OnVerifyData += new DataVerificationEventHandler(this.OnValueVerifying);
            topControl.AddRightControl(ValueTextControl);
        }
    }

    /// <summary>
    /// Rejects the pick placeholder, compared case-insensitively, with an error. Otherwise it
    /// resolves the typed name, returning focus to the field on failure. On success it re-resolves
    /// the run and the display.
    /// </summary>
    protected void OnValueVerifying(object sender, DataVerificationEventArgs e)
    {	        
        bool pickIsSelected = string.Compare(ValueTextControl.ValueText.ToString(), SCS900Strings.Value_Pick.ToString(), true) == 0;			

        if (pickIsSelected)
        {
	        ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
	        return;
        }

        if (!TryResolveObjectByName())
        {
	        ValueTextControl.Focus();
	        return;
        }

        ChooseRunPolyline();
        RefreshAlignmentDisplay();
    }

    /// <summary>
    /// Returns true without a lookup when the text already matches the current object's name,
    /// ignoring case. Otherwise nodes are searched before line polylines, so a name shared by both
    /// resolves to the node. On failure it shows an error, keeps SelectedObject unchanged and
    /// returns false.
    /// </summary>
    protected bool TryResolveObjectByName()
    {
        if (SelectedObject != null && string.Compare(SelectedObject.ToString(), ValueTextControl.ValueText.ToString(), true) == 0)
        {
            return true;
        }

        IGCUtilityNodePoint upt = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetUtilityNodeByName(ValueTextControl.ValueText.ToString());

        IGCUtilityObject namedObject = upt;
        if (namedObject == null)
        {
            namedObject = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetUtilityLinePolylineByName(ValueTextControl.ValueText.ToString());
        }

        if (namedObject == null)
        {
            ShowErrorMessage(SCS900Strings.Err_ObjectNameDoesntExistFormat(ValueTextControl.ValueText));
            return false;
        }

        SelectedObject = namedObject;
		return true;
    }


    /// <summary>
    /// Acts only when the chosen run differs from RunPolyline. A real run becomes current, and its
    /// next unchecked object becomes the selection. The blank entry clears both the run and the
    /// selection. The display is refreshed in every case.
    /// </summary>
    protected void OnRunSelectionChanged(object sender, EventArgs e)
    {
        RunPolylineItem rleBefore = (RunPolylineItem)RunComboBox.SelectedItem;

        IGCUtilityRunPolyline tempRLC = rleBefore.Value;

        if (tempRLC != RunPolyline)
        {
            if (tempRLC != null)
            {                
                RunPolyline = tempRLC;
                SelectedObject = (IGCUtilityObject)SCS900ShapeObjectDB.Instance.InspectionDataManager.GetNextUncheckedObject(tempRLC);
                ValueTextControl.ValueText = NLSmartString.FromFixedText(SelectedObject.ToString());
            }
            else
            {
                RunPolyline = null;
                SelectedObject = null;
                ValueTextControl.ValueText = SCS900Strings.Value_Pick;
            }
        }
        RefreshAlignmentDisplay();
    }

    /// <summary>
    /// Opens the layout-pattern workflow with the current selection and fixed configuration values.
    /// After a successful run, the same key is read back as the new selection. A null or
    /// non-utility result keeps the old selection.
    /// </summary>
    protected void OnPointListClicked(object sender, EventArgs e)
    {
        IWorkflow createUPT = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CreateLayoutPattern);

        createUPT.Args.SetData(IAConst.CreateObjBySelectUpt, SelectedObject);
        createUPT.Args.SetData(IAConst.WorkflowLayoutPattern, 32u);
        createUPT.Args.SetData(IAConst.GroupIndicator, SCS900Strings.Item_Pipe);
        createUPT.Args.SetData(IAConst.ObjectType, SCS900Strings.Item_PipeNode);
        createUPT.Args.SetData(IAConst.PointType, 8192u);

        bool status = ExecuteWorkflow(createUPT);

        if (status)
        {
            var createdObject = createUPT.Args.GetData(IAConst.CreateObjBySelectUpt) as IGCUtilityObject;

            if (createdObject != null)
            {
                SelectedObject = createdObject;
            }
        }

        // Afterwards the group indicator and object type are cleared and a different layout
        // pattern value is written to the args.
        createUPT.Args.SetData(IAConst.GroupIndicator, null);
        createUPT.Args.SetData(IAConst.ObjectType, null);
        createUPT.Args.SetData(IAConst.WorkflowLayoutPattern, 0xFFFFFFFF);
        
        ChooseRunPolyline();
        RefreshAlignmentDisplay();
    }

    /// <summary>
    /// Reverses the order of the run. It then walks the members from first to last and also
    /// reverses each utility line polyline in it. Nodes are left as they are. The walk ends when
    /// GetNextObject returns false.
    /// </summary>
    protected void OnReverseLineClicked(object sender, EventArgs e)
    {
        if (RunPolyline == null)
        {
            return;
        }

        RunPolyline.Reverse(); 
        IGCShapeObject first = RunPolyline.GetFirstObject();
        while (first != null)
        {
            IGCUtilityLinePolyline upl =  first as IGCUtilityLinePolyline;
            if (upl != null)
            {
                upl.Reverse();
            }

            IGCShapeObject next;
            if (RunPolyline.GetNextObject(first, out next))
            {
                first = next;
            }
            else
            {
                first = null;
            }
        }

        RefreshAlignmentDisplay();
    }

    #endregion

    #region Control Events

    /// <summary>
    /// Clears the temporary alignment shape and turns off inspection alignment drawing. It then
    /// restores the check-object drawing flag saved in OnInitMap.
    /// </summary>
    protected override void OnCancel()
    {
        MapManager.GetPlanMap().SetAlignmentShape(null, null);            
        ((IGCMap)MapManager.GetPlanMap()).EnableDrawInspectionAlignment = false;
        ((IGCMap)MapManager.GetPlanMap()).EnableDrawCheckObjects = mbShowInspectionAlignment;
    }

    /// <summary>
    /// Always passes; the real checks happen in OnAction.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {            
        errorMsg = null;
        return true; 
    }

    /// <summary>
    /// Re-resolves the typed name, because the user may press the action button without triggering
    /// field verification. It then picks the run and refreshes. An empty selection is refused with
    /// an error.
    /// </summary>
    protected override bool OnAction()
    {
        IGCAlignment alignment = null;
        
        if (TryResolveObjectByName() == false)
        {
            return false;
        }

        ChooseRunPolyline();
        RefreshAlignmentDisplay();
        
        if (!HasSelectedObject)
        {
            ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
            ResetActionButton();
            return false;
        }

        // Publishes the choice so later steps read it from the inspection data manager.
        SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline = RunPolyline;
        SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = SelectedObject;   

        MapManager.GetPlanMap().SetAlignmentShape("Current Inspection Run Object", null);

        // The working alignment is derived from the chosen run and stored with it as the global
        // reference line. The design point fields and the reinspection flag are then reset.
        alignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(RunPolyline);

        GlobalData.SetReferenceLine(RunPolyline, alignment);
        GlobalData.designPtOnLine = null;
        GlobalData.designPtNode = null;
        GlobalData.bIsReinspection = false;
        
        return true;            
    }
    #endregion

    #region	Overridable logic for handling Tap and hold

    /// <summary>
    /// Hands tap-and-hold menu actions to the shared helper. It passes SendCancelEvent and
    /// ExecuteWorkflow as callbacks and null for the last action.
    /// </summary>
    protected bool WorkflowTapAndHold(int intStepNum, object eventOrg, NLLocation tapLoc)
    {
        return (TapHoldHelper.WorkflowProcessTapAndHold(intStepNum, eventOrg, tapLoc, GetUIFactory(), this.m_mapManager, 
            new System.Action(SendCancelEvent), 
            (System.Func<IWorkflow, bool>)ExecuteWorkflow,
            (System.Action)null));
    }

    /// <summary>
    /// Hides the ten staking, measuring and reference-line menu entries listed below; every other
    /// entry is allowed. Being virtual, a subclass can change the set.
    /// </summary>
    protected virtual bool IsTapHoldSupported(int intMenuEnumToCheck, object input)
    {            
        // Disallow stake line
        if (intMenuEnumToCheck == TapHoldHelper.constStakeLine) return false;
        // Disallow stake point
        if (intMenuEnumToCheck == TapHoldHelper.constStakePoint) return false;
        // Disallow stake check point
        if (intMenuEnumToCheck == TapHoldHelper.constCheckPoint) return false;
        // Disallow stake check line
        if (intMenuEnumToCheck == TapHoldHelper.constCheckLine) return false;                    
        // Disallow Continue Measuring
        if (intMenuEnumToCheck == TapHoldHelper.constContinueMeasuring) return false;
        // Disallow Stakeout Roadway
        if (intMenuEnumToCheck == TapHoldHelper.constStakeoutRoadway) return false;
        // Diallow Stake Road Surface
        if (intMenuEnumToCheck == TapHoldHelper.constStakeRoadSurface) return false;
        // Diallow Stake Non Road Surface
        if (intMenuEnumToCheck == TapHoldHelper.constStakeNonRoadSurface) return false;
        // Diallow Select as reference line
        if (intMenuEnumToCheck == TapHoldHelper.constSelectAsReferenceLine) return false;
        // Diallow Unselect as reference line
        if (intMenuEnumToCheck == TapHoldHelper.constUnselectRefLine) return false;
        return true;
    }

    /// <summary>
    /// The helper receives callbacks for menu handling and support checks, plus the two filters
    /// below that can remove touched utility objects.
    /// </summary>
    protected override void OnTapAndHold(NLLocation tapLoc)
    {            
        TapHoldHelper.onTapAndHold(tapLoc, null, CurrentMapControl.MapFrame, GetUIFactory(), 
            (intStepNum, eventOrg, loc) => WorkflowTapAndHold(intStepNum, eventOrg, loc),
            (intMenuEnumToCheck, input) => IsTapHoldSupported(intMenuEnumToCheck, input), 
            (list) => FilterNodePoints(list),
            (list) => FilterLinePolylines(list) 
            );                        
    }

    /// <summary>
    /// Iterates backwards so RemoveAt does not shift entries not yet visited. With the design map
    /// hidden, [node, line, node] becomes [line]: index 2 is removed, then index 0. It always
    /// returns true.
    /// </summary>
    protected bool FilterNodePoints(List<IGCShapeObject> eventOrg)
    {
        // When the design map is not shown, utility nodes are handled
        // as if they don't exist, even when the user really has touched them.
        for (int ii = eventOrg.Count - 1; ii >= 0; ii--)
        {
            if (eventOrg[ii] as IGCUtilityNodePoint != null)
            {
                if (!WorkflowArgs.MapOptionArgs.ShowDesignMap.BoolValue)
                    eventOrg.RemoveAt(ii);
            }
        }
        return true;
    }

    /// <summary>
    /// Same backward removal as FilterNodePoints, applied to utility line polylines; it also always
    /// returns true.
    /// </summary>
    protected bool FilterLinePolylines(List<IGCShapeObject> eventOrg)
    {
        // When the design map is not shown, utility lines are handled
        // as if they don't exist, even when the user really has touched them.
        for (int ii = eventOrg.Count - 1; ii >= 0; ii--)
        {
            if (eventOrg[ii] as IGCUtilityLinePolyline != null)
            {
                if (!WorkflowArgs.MapOptionArgs.ShowDesignMap.BoolValue)
                    eventOrg.RemoveAt(ii);
            }
        }
        return true;
    }

    #endregion

    #region Inner Defined Class

    /// <summary>
    /// Combo entry for a run. Null shows the missing-value string, and any other run shows its
    /// Description.
    /// </summary>
    internal class RunPolylineItem : NLEnumFormatWrapper<IGCUtilityRunPolyline>
    {
        public RunPolylineItem(IGCUtilityRunPolyline value)
            : base(value)
        {
        }

        protected override NLSmartString GetName(IGCUtilityRunPolyline value)
        {
            if (value == null)
            {
                return NLConstants.NL_MISSING_SMARTSTRING;
            }
            else
            {
                return NLSmartString.FromFixedText(value.Description);
            }

        }
    }

    #endregion
}
