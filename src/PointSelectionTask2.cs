/*
 * Lets the user pick one point, by tapping the map or choosing it by name from a list, or measure
 * a new one, and writes the result back into the workflow args. OnInit reads the default point,
 * the class mask and the measuring flag from the args. The two top controls then build a prompt,
 * an optional button that starts another workflow, and the point combo box. Map taps, combo
 * changes and measuring all set SelectedPoint, and then UpdatePlanObjects redraws the highlights
 * and UpdateActionButton relabels the action button. m_pointListNeedsUpdate marks the combo list
 * as stale, and PopulatePointChoices rebuilds it only when it is next needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Diagnostics;
using Brimeto.SCS900.Driver;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.DataManagement;
using Brimeto.SCS900.Framework.Events;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Setting.GlobalSetting;
using Brimeto.SCS900.Framework.Setting.Services;
using Brimeto.SCS900.Framework.Setting.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class PointSelectionTask2 : MapBasedWorkflowTaskWithMeasureCapability
{
    #region ==============Attributes===
    /// <summary>
    /// The class filter of the points that can be selected.
    /// </summary>
    protected uint ObjectTypeMask;
    /// <summary>
    /// The point we selected in the form.
    /// </summary>
    protected IGCPoint SelectedPoint;
    /// <summary>
    /// it is the resouce we use to display something on the form.
    /// </summary>
    protected IGCStaticTextControl PromptLabel;
    /// <summary>
    /// it is used to list the points the user can select.
    /// </summary>
    protected IGCComboBoxControl PointComboBox;
    /// <summary>
    /// it is a button with icon all along.
    /// </summary>
    protected IGCBitmapButtonControl ShowWorkflowButton;
    /// <summary>
    /// it is true if the point list must be rebuilt before it is shown again.
    /// </summary>
    private bool m_pointListNeedsUpdate = false;
    /// <summary>
    /// The workflow which hosts this task.
    /// </summary>
    private PanelBasedWorkflow m_father;
    #endregion

    #region ==============Property===

    /// <summary>
    /// TRUE if a point has been selected.
    /// </summary>
    protected bool HasSelectedPoint
    {
        get { return SelectedPoint != null; }
    }

    private PanelBasedWorkflow ParentWorkflow
    {
        get { return m_father; }
        set { m_father = value; }
    }

    /// <inheritdoc/>
    public override NLSmartString TaskName
    {
        get
        {
            // The prompt depends on whether point measuring is allowed. OnUpdateFirstTopControl
            // uses the same text for the prompt label. Args must be a SelectObjectsWorkflowArgs,
            // or d is null.
            var d = (Args as SelectObjectsWorkflowArgs);
            if (d.AllowPointMeasuring)
            {
                return SCS900Strings.Txt_PickOrMeasure1Point;
            }
            else
            {
                return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_Point);
            }
        }
    }

    /// <summary>
    /// Returns true if refreshes are to be delayed until user stops choosing a point by clicked selection, tap and hold, or editing the point's ID.
    /// </summary>
    protected override bool DelayRefresh { get { return false; } }

    #endregion

    #region ==============Constructor===
    /// <summary>
    /// Standard Constructor
    /// </summary>
    /// <param name="args"></param>
    /// <param name="father"></param>
    public PointSelectionTask2(IWorkflowArgs args, PanelBasedWorkflow father)
        : base(args)
    {
        ParentWorkflow = father;
    }
    #endregion

    #region ==============Methods===

    #region   ==============Common Methods===

    /// <summary>
    /// The label follows state: Accept once a point is chosen, otherwise Measure when measuring is
    /// allowed, or Select when it is not. The text is set both on this task and on the hosting
    /// workflow so their buttons match, and then the panel is redrawn.
    /// </summary>
    protected void UpdateActionButton()
    {
        NLSmartString buttonText;
        if (HasSelectedPoint)
        {
            buttonText = SCS900Strings.Btn_Accept;
        }
        else
        {
            if (m_bAllowMeasuring == false)
            {
                buttonText = SCS900Strings.Btn_Select;
            }
            else
            {
                buttonText = SCS900Strings.Btn_Measure;
            }
        }
        SetActionButtonText(buttonText);
        ParentWorkflow.SetActionButtonText(buttonText);
        RefreshPanelDisplay();
    }

    /// <summary>
    /// The status item behaves differently depending on whether a measure button can appear for
    /// this task.
    /// </summary>
    public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
    {
        if (m_bAllowMeasuring == false)
        {
            return WorkflowPanelTask.StatusItemVisible.InvisibleWhenMeasureButtonAppears;
        }
        else
        {
            return WorkflowPanelTask.StatusItemVisible.VisibleUntilMeasureButtonAppears;
        }
    }

    /// <summary>
    /// Two top rows: the prompt row built in OnUpdateFirstTopControl and the combo row built in
    /// OnUpdateSecondTopControl.
    /// </summary>
    protected override int NumberOfTopControls { get { return 2; } }

    /// <summary>
    /// Adds temporary map highlights: each preselected facility location in green, and the current
    /// selection in blue.
    /// </summary>
    protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
    {
        var facilityList = GetData(CommonConstants.constPreselectedFacilitys) as List<object>;
        if (facilityList != null)
        {
            foreach (var item in facilityList)
            {
                // Items in the preselected list that are not NLLocation are skipped silently.
                var j = item as NLLocation;
                if (j != null)
                {
                    var mp = new MapPoint();
                    mp.SelectedWidth = 5;
                    mp.SelectFlag = true;
                    mp.Location = j;
                    mp.PointWidth = 5;
                    mp.Color = NLConstants.NL_GREENCOLOR;
                    mapTempDB.AddTempObject(mp);
                }
            }
        }
        // A selected point whose location is 1-D gets no highlight.
        if ((SelectedPoint != null) && (!SelectedPoint.Location.Is1d()))
        {
            MapPoint mp = new MapPoint();
            mp.PointWidth = 5;
            mp.SelectFlag = true;
            mp.SelectedWidth = 5;
            mp.Location = SelectedPoint.Location;
            mp.Color = System.Drawing.Color.Blue;
            mapTempDB.AddTempObject(mp);
        }
    }

    /// <inheritdoc/>
    protected override void OnNewMapPosition(NLLocation loc,
        ref bool handled)
    {
        // The finally block forwards the clicked location to instruments and GPS receivers
        // whenever measuring is allowed, including after each early return below.
        try
        {
            // Refreshes a stale combo list first, so the FirstOrDefault lookups below search
            // current items.
            PopulatePointChoices();
            //search for the target object in a radius around the tap, using the target object class filter
            int selectObjWidthInAPixel = 24;
            // The hit radius is given in device pixels and converted to a map distance: 24 pixels
            // by default, 30 when the platform internal name is "T45".
            if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "T45") == 0)
            {
                selectObjWidthInAPixel = 30;
            }
            List<IGCPoint> foundPoints = new List<IGCPoint>(20);
            // Optional external filter: points for which it returns false are ignored. A null
            // filter lets every point inside the mask through.
            Func<object, bool> theTask = Args.GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.PROTRACT_VARIANT);
            foreach (IGCPoint aPoint in SCS900ShapeObjectDB.Instance.SelectPoints(loc.x, loc.y, CurrentMapControl.DeviceDistanceToView(selectObjWidthInAPixel), ObjectTypeMask))
            {
                if (theTask != null && theTask(aPoint) == false)
                {
                    continue;
                }
                // Hits may be wrapped as office temp points here and are unwrapped again before
                // they are stored in SelectedPoint.
                foundPoints.Add(OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded(aPoint));
            }
            // A tap that hits nothing returns with handled still false if nothing was selected.
            // Otherwise it clears the selection, and the lookup then matches the blank first combo
            // entry, whose Value is null.
            if (foundPoints.Count < 1)
            {
                if (SelectedPoint == null)
                {
                    return;
                }
                SelectedPoint = null;
                PointComboBox.SelectedItem = PointComboBox.Items.FirstOrDefault(e => ((PointChoiceItem)e).Value == SelectedPoint);
            }
            else
            {
                IGCPoint itemToSelect = foundPoints[0];
                // With several hits the user chooses from a dialog. Each choice is labelled with
                // the point name and its elevation to three decimals.
                if (foundPoints.Count > 1)
                {
                    IGCSimpleChoiceDialog theSimpleChoiceDialog = GetUIFactory().CreateSimpleChoiceDialog();
                    int index = 1;
                    foreach (IGCPoint aPoint in foundPoints)
                    {
                        theSimpleChoiceDialog.AddChoiceWithLabel(aPoint,
                            SCS900Strings.Lbl_PointWithElevationFormat(
                            NLSmartString.FromFixedText(aPoint.Name),
                            Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.THREEDECIMALPLACEN).ToString(aPoint.Location.z)));
                        index++;
                    }
                    theSimpleChoiceDialog.ShowDialog(GetUIFactory().GetActiveForm().WinForm);
                    // A null choice means the dialog was cancelled. The method returns with the
                    // selection unchanged and handled still false.
                    itemToSelect = (IGCPoint)theSimpleChoiceDialog.Choice;
                    if (itemToSelect == null)
                    {
                        // user cancelled out of picking an object from a list of 2 or 3
                        return;
                    }
                }
                // We've picked the point closest to our tap or click but the point
                // may not be the expected elev type 2D or 3D so here we need to check 
                // what did the user expect.
                handled = true;
                // handled is already true here, so a point rejected by this check still counts as
                // a handled tap. When the args demand 3D points and the picked point is not 3D, an
                // error is shown and the selection is kept.
                if (itemToSelect != null
                    && !itemToSelect.Location.Is3d()
                    && ((SelectObjectsWorkflowArgs)this.Args).NeedToCheckFor3DPoints)
                {
                    this.ShowErrorMessage(SCS900Strings.Err_InvalidPointType);
                    return;
                }
                // An office temp point is unwrapped, so SelectedPoint holds the underlying point,
                // the kind of object the combo items wrap.
                if (itemToSelect is OfficeTempControlPoint)
                {
                    SelectedPoint = ((OfficeTempControlPoint)(itemToSelect)).Point;
                }
                else
                {
                    SelectedPoint = itemToSelect;
                }
                // Syncs the combo box with the map pick by reference equality. If the point is not
                // in the list, SelectedItem becomes null.
                PointComboBox.SelectedItem = PointComboBox.Items.FirstOrDefault(e => ((PointChoiceItem)e).Value == SelectedPoint);

            }
            UpdatePlanObjects();
            UpdateActionButton();
        }
        finally
        {
            if (m_bAllowMeasuring)
            {
                InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(loc);
                GPSInterface.TheReceivers.UpdateMouseClickedPosition(loc);
            }
        }
    }

    /// <summary>
    /// Tilt e-bubble drawing is set up only when measuring is possible in this task.
    /// </summary>
    protected override void OnInitMap(IGCMap map)
    {
        IGCMap m = map;
        base.OnInitMap(m);
        if (m_bAllowMeasuring)
        {
            SetupTiltEbubbleDrawOperation();
        }
    }

    #endregion

    #region   ==============Event Handler===

    /// <summary>
    /// Handle user's selection from combo box.
    /// </summary>
    protected void HandleComboSelectionChanged()
    {
        // A null item clears the selection without a redraw. Choosing the point that is already
        // selected returns early, so no redraw or relabel happens.
        var selectedItem = PointComboBox.SelectedItem as PointChoiceItem;
        if (selectedItem == null)
        {
            SelectedPoint = null;
            return;
        }
        if (selectedItem.Value == this.SelectedPoint)
        {
            return;
        }
        SelectedPoint = selectedItem.Value;
        UpdatePlanObjects();
        UpdateActionButton();
    }


    #endregion

    #region   ==============OverRides===

    /// <inheritdoc />
    protected override void OnInit()
    {
        // The default object may be absent or not a point, and then the task starts with no
        // selection. The class filter must be stored as a uint, because unboxing any other type
        // throws.
        SelectedPoint = this.Args.GetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject) as IGCPoint;
        ObjectTypeMask = (uint)this.Args.GetData(CommonConstants.constSelectObjectWorkflowArgClassFilter);
        var t = this.Args as SelectObjectsWorkflowArgs;
        // m_bAllowMeasuring must be set before UpdateActionButton runs, because it decides between
        // Select and Measure.
        m_bAllowMeasuring = t.AllowPointMeasuring;
        base.OnInit();
        UpdateActionButton();
    }

    protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
        // Controls are created once and reused on later rebuilds; each call only adds them to the
        // given compound control again.
        SelectObjectsWorkflowArgs selArgs = this.Args as SelectObjectsWorkflowArgs;
        //here we setup the contents of the first control which appears on the top controls.
        if (PromptLabel == null)
        {
            PromptLabel = UIFactory.CreateStaticTextControl();
            PromptLabel.StaticText = TaskName;
            PromptLabel.IsMultiLine = true;
        }
        topControl.AddLeftControl(PromptLabel);
        // Without ShowNewButton the row holds only the prompt label.
        if (selArgs.ShowNewButton == false)
        {
            return;
        }
        if (ShowWorkflowButton == null)
        {
            // Because the button is created once, its Click handler is attached only once, even
            // when the row is rebuilt.
            ShowWorkflowButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.eMeasure);
            ShowWorkflowButton.Click += new EventHandler(OnShowWorkflowButtonClick);

        }
        //if we have the new button enable, we need to make the button appear in the control.
        topControl.AddRightControl(ShowWorkflowButton);
    }

    /// <inheritdoc />
    protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
        //here we setup the contents of the second control which appears on the top controls.
        if (PointComboBox == null)
        {
            // The combo is built only when it does not exist yet. Its first entry wraps null and
            // stands for "no point". The remaining entries use the same class mask and external
            // filter as map taps.
            PointComboBox = UIFactory.CreateComboBoxControl();
            PointComboBox.LabelText = SCS900Strings.Lbl_PointName;
            PointComboBox.WidthType = UIControlWidthType.EXTRAWIDE;
            topControl.AddLeftControl(PointComboBox);
            PointComboBox.AddItem(new PointChoiceItem(null));
            Func<object, bool> pointFilter = Args.GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.PROTRACT_VARIANT);
            foreach (IGCPoint point in (SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), ObjectTypeMask)))
            {
                if (pointFilter != null && !pointFilter(point))
                {
                    continue;
                }
                PointComboBox.AddItem(new PointChoiceItem(point));
            }
            if (SelectedPoint != null)
            {
                PointComboBox.SelectedItem = new PointChoiceItem(SelectedPoint);
            }
            // Before the list drops down it is rebuilt if it is marked stale.
            PointComboBox.OnBeforeShowDropDown += (sender, args) => PopulatePointChoices();
            PointComboBox.OnSelectedItemChanged += (sender, args) => HandleComboSelectionChanged();
        }
    }


    /// <inheritdoc />
    protected override void OnDestroy()
    {
        // Clearing these makes the next OnUpdate calls create new label and combo controls.
        PromptLabel = null;
        PointComboBox = null;
        base.OnDestroy();
    }

    /// <inheritdoc />
    protected override void OnCancel()
    {
    }

    /// <summary>
    /// Always succeeds with a null message. It writes SelectedPoint, which may be null, back under
    /// the default object key that OnInit reads.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        NLSmartString err = null;
        errorMsg = err;
        Args.SetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject, SelectedPoint);
        return true;
    }

    #endregion

    #region ===========Button Methods===

    protected void OnShowWorkflowButtonClick(object sender, EventArgs args)
    {
        // Runs the classification workflow, then redraws and marks the combo list stale so it is
        // rebuilt on next use.
        IWorkflow newWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.REAL_TIME_CLASSIFICATION_WORKFLOW);
        ExecuteWorkflow(newWorkflow);
        UpdatePlanObjects();
        m_pointListNeedsUpdate = true;
    }



    #endregion

    #region ===========CheckStuff===

    /// <summary>
    /// Returns true only when a point is already selected, which lets the workflow continue.
    /// Otherwise it measures or shows an error and returns false. Example: the first press
    /// measures, SelectedPoint is set and the button becomes Accept. The second press then returns
    /// true.
    /// </summary>
    protected override bool OnAction()
    {
        if (HasSelectedPoint)
        {
            // if it has point selected,we just need return true;
            return true;
        }
        else
        {
            SelectObjectsWorkflowArgs selArgs = this.Args as SelectObjectsWorkflowArgs;

            // if it has no point,but allow measruing,we need PerformMeasruring..
            if (selArgs.AllowPointMeasuring)
            {
                // The measured point is stored in the args right away, not only at validation.
                if (PerformMeasuringAction())
                {
                    Args.SetData(CommonConstants.constSelectObjectWorkflowArgsDefaultObject, SelectedPoint);
                    // refresh the map
                    UpdatePlanObjects();
                }
            }
            else
            {
                ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
            }
        }
        //after we either selected a point or measured one , we need update the action button.
        UpdateActionButton();
        return false;
    }

    /// <summary>
    /// After a successful base measurement the combo is refilled with every 3D point. The mask
    /// UInt32.MaxValue replaces ObjectTypeMask here, and the external filter is not applied.
    /// </summary>
    protected override bool PerformMeasuringAction()
    {
        if (base.PerformMeasuringAction() == false)
        {
            return false;
        }
        PointComboBox.RemoveAll();
        PointComboBox.AddItem(new PointChoiceItem(null));
        foreach (IGCPoint point in (SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), UInt32.MaxValue)))
        {
            if (point.Location.Is3d())
            {
                PointComboBox.AddItem(new PointChoiceItem(point));
            }
        }

        // the measured job point should be the lastest job point(not include the office temp)
        IGCPoint aPoint = SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint();
        // The last stored job point is taken as the measured point and selected in both the combo
        // box and SelectedPoint.
        PointComboBox.SelectedItem = PointComboBox.Items.FirstOrDefault(e => ((PointChoiceItem)e).Value == aPoint);
        SelectedPoint = aPoint;
        UpdatePlanObjects();
        UpdateActionButton();
        return true;

    }
    #endregion

    #region ===========MapObserver-Ralated===

    /// <inheritdoc />
    protected
    bool ProcessTapAndHold(int comamndID, object tappedObject, NLLocation location)
    {
        // Hands the chosen tap-and-hold command to the shared helper, passing a cancel callback
        // for this task and the base ExecuteWorkflow for commands that launch workflows.
        return TapHoldHelper.WorkflowProcessTapAndHold(
                        comamndID, tappedObject, location
                        , GetUIFactory(), m_mapManager
                        , () => SendCancelEvent()
                        , base.ExecuteWorkflow, null
                        );
    }

    /// <inheritdoc />
    /// <returns>
    /// returns false if the tap and hold operation should not be enabled
    /// 
    /// </returns>
    protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
    {
        // Eight commands are disabled from tap-and-hold in this task: the stake, check,
        // continue-measuring and roadway ones. Any other id stays enabled.
        int constStakeLine = TapHoldHelper.constStakeLine;
        if (id == constStakeLine)
        {
            return false;
        }            
        int constStakePoint = TapHoldHelper.constStakePoint;
        if (id == constStakePoint)
        {
            return false;
        }            
        int constCheckPoint = TapHoldHelper.constCheckPoint;
        if (id == constCheckPoint)
        {
            return false;
        }
        int constCheckLine = TapHoldHelper.constCheckLine;
        if (id == constCheckLine)
        {
            return false;
        }            
        int constContinueMeasuring = TapHoldHelper.constContinueMeasuring;
        if (id == constContinueMeasuring)
        {
            return false;
        }            
        int constStakeoutRoadway = TapHoldHelper.constStakeoutRoadway;
        if (id == constStakeoutRoadway)
        {
            return false;
        }            
        int constStakeRoadSurface = TapHoldHelper.constStakeRoadSurface;
        if (id == constStakeRoadSurface)
        {
            return false;
        }            
        int constStakeNonRoadSurface = TapHoldHelper.constStakeNonRoadSurface;
        if (id == constStakeNonRoadSurface)
        {
            return false;
        }
        return true;
    }
    /// <inheritdoc />
    protected override void OnTapAndHold(NLLocation tapLoc)
    {
        // the point list is rebuilt the next time it is needed
        m_pointListNeedsUpdate = true;
        // Passes both callbacks above, so the helper can filter the menu and run the chosen
        // command.
        TapHoldHelper.onTapAndHold(tapLoc, null, this.CurrentMapControl.MapFrame,
            this.GetUIFactory(), ProcessTapAndHold, EnableTapHoldOperation);
    }

    #endregion

    /// <summary>
    /// Does nothing unless the list is stale. The rebuild uses the same blank first entry, mask and
    /// filter as the first build, and the flag is cleared only after the rebuild.
    /// </summary>
    protected void PopulatePointChoices()
    {
        if (!m_pointListNeedsUpdate)
        {
            return;
        }
        PointComboBox.RemoveAll();
        PointComboBox.AddItem(new PointChoiceItem(null));
        Func<object, bool> pointFilter = Args.GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.PROTRACT_VARIANT);
        foreach (IGCPoint point in (SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), ObjectTypeMask)))
        {
            if (pointFilter != null && !pointFilter(point))
            {
                continue;
            }
            PointComboBox.AddItem(new PointChoiceItem(point));
        }
        if (SelectedPoint != null)
        {
            PointComboBox.SelectedItem = new PointChoiceItem(SelectedPoint);
        }

        m_pointListNeedsUpdate = false;
    }

    #endregion

    /// <summary>
    /// Item of the point list which shows the name of the point.
    /// </summary>
    internal class PointChoiceItem : NLEnumFormatWrapper<IGCPoint>
    {
        /// <summary>
        /// Wraps one point, or null for the blank entry.
        /// </summary>
        public PointChoiceItem(IGCPoint point)
            : base(point)
        {
        }

        /// <summary>
        /// Null shows the missing-value text. Otherwise the Name attribute is read through
        /// IGCShapeObject and shown as fixed text.
        /// </summary>
        protected override NLSmartString GetName(IGCPoint value)
        {
            if (value == null)
            {
                return NLConstants.NL_MISSING_SMARTSTRING;
            }
            return NLSmartString.FromFixedText((string)((IGCShapeObject)Value)[PointAttributes.Name]);
        }
    }
}
