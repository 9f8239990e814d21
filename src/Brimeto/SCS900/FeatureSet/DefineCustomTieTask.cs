/*
 * Lets the user define custom cut and fill tie slopes at a hinge point on the current road
 * cross-section during road stakeout. On init it reads the alignment and cross-section from the
 * workflow arguments, builds or clones a RoadStakeCatchPointCustomTieObjModel, and seeds three
 * slope sources: a combined original cut/fill slope and separate key-in cut and fill slopes. Two
 * drop-down rows choose, for each side, between the original slope, a keyed-in value or no tie.
 * Menu changes, map taps and validation recompute those sources, and UpdateObjectModel merges them
 * into the model and redraws the cross-section map. OnAction commits the working slope and
 * publishes the model under STAKEOUT_ROAD_OBJECT, while ValidateSelectionOnHideUI rebuilds the
 * stored model for the current cross-section.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.SystemConstants;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Data.DataManagement;
    using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

    public class DefineCustomTieTask : BasicSelectRoadTask
    {
        /// <summary>
        /// UI controls are created lazily in the OnUpdate*TopControl methods and cleared in
        /// OnDestroy, so a null field means "create on next update".
        /// </summary>
        private IGCStaticTextControl _caption = null;
        private IGCBitmapButtonControl _seletionHelpButton = null;
        private IGCBitmapButtonControl _selectSlopeTypeButton = null;
        private IGCDropDownMenuControl _cutSlopeTypeMenu = null;
        private IGCDropDownMenuControl _fillSlopeTypeMenu = null;
        private IGCEnterSlopeControl _cutSlopeControl = null;
        private IGCEnterSlopeControl _fillSlopeControl = null;
        /// <summary>
        /// Set in OnInit before anything else, because CreateDefaultPointModel reads
        /// IsElevationDefined from it.
        /// </summary>
        private IGCAlignment _alignment = null;
        /// <summary>
        /// The cross-section being edited; GetBackPoints sets it, and every mapping of a hinge
        /// location onto the section plane goes through its XSectionPlane.
        /// </summary>
        private IGCXSection _xsection = null;
        private bool _bShowPlanAndProfile = false;
        /// <summary>
        /// Key-in cut slope built from _cutSlopeControl, or the model's own single cut slope; null
        /// when the cut side is set to original or none.
        /// </summary>
        private SingleNodeXSectionSlope _originalCutSlope = null;
        /// <summary>
        /// Key-in fill slope, stored with the sign flipped relative to what _fillSlopeControl
        /// shows.
        /// </summary>
        private SingleNodeXSectionSlope _originalFillSlope = null;
        /// <summary>
        /// Slope found in the design at the hinge; the cut and fill menus both read and overwrite
        /// this one shared field.
        /// </summary>
        private CutFillXSectionSlope _originalCutFillSlope = null;
        /// <summary>
        /// Mirrors the cut menu's SelectedIndex cast to the enum, so the menu item order (original,
        /// key-in, none) must match the enum's numeric values.
        /// </summary>
        private TieSelectionType _cutSlopeType = TieSelectionType.OriginalSlope;
        private TieSelectionType _fillSlopeType = TieSelectionType.OriginalSlope;
        private RoadStakeCatchPointCustomTieObjModel _pointModel = null;

        /// <summary>
        /// Opens the map in the multi cross-section view, because all editing here happens on the
        /// cross-section.
        /// </summary>
        protected override eMapViewMode InitMapMode
        {
            get
            {
                return eMapViewMode.CrossSectionMultiXSection;
            }
        }

        /// <summary>
        /// Must match the three OnUpdateFirstTopControl, OnUpdateSecondTopControl and
        /// OnUpdateThirdTopControl overrides below.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get
            {
                return 3;
            }
        }
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_DefineSideSlopes; }
        }

        /// <summary>
        /// The zoom, cross-section and vertical-profile buttons are turned off because this task
        /// already shows only the cross-section.
        /// </summary>
        protected override bool HasZoomToHereButton()
        {
            return false;
        }

        protected override bool HasXSectionButton()
        {
            return false;
        }

        protected override bool HasVProfileButton()
        {
            return false;
        }

        RoadStakeCatchPointCustomTieObjModel PointModel
        {
            get { return _pointModel; }
            set { _pointModel = value; }
        }

        /// <summary>
        /// No set-up happens here; fields are filled in OnInit once the workflow arguments can be
        /// read.
        /// </summary>
        public DefineCustomTieTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Caches the current cross-section from the workflow data. Returning false makes OnInit
        /// skip model creation, which leaves PointModel null so every handler below does nothing.
        /// </summary>
        private bool GetBackPoints()
        {
            IGCXSection xsection = GetData(WFArgConstant.CURRENT_XSECTION) as IGCXSection;

            if (xsection == null)
                return false;

            _xsection = xsection;
            return true;
        }

        private bool CreateObjectsOnStartAlign()
        {
            return this.InitPointModel();
        }

        /// <summary>
        /// Builds PointModel and seeds the slope sources from it. An incoming model from
        /// STAKEOUT_ROAD_OBJECT is re-created for _xsection; if there is none, or the re-creation
        /// does not yield a custom-tie model, a default zero-offset model is used. Needs _xsection
        /// and _alignment to be set first.
        /// </summary>
        private bool InitPointModel()
        {
            // Cleared first so a failed build leaves no stale model behind.
            this.PointModel = null;

            RoadStakeCatchPointCustomTieObjModel stakeModel = Args.GetData(WFArgConstant.STAKEOUT_ROAD_OBJECT) as RoadStakeCatchPointCustomTieObjModel;

            if (stakeModel == null)
                this.PointModel = this.CreateDefaultPointModel();
            else
            {
                RoadStakeCatchPointCustomTieObjModel newModel = stakeModel.CreateNewStakeoutRoadModel(_xsection) as RoadStakeCatchPointCustomTieObjModel;

                if (newModel == null)
                    this.PointModel = this.CreateDefaultPointModel();
                else
                    this.PointModel = newModel;
            }

            if (this.PointModel == null)
                return false;

            // The measured offset replaces the model's offset only when the task was reached on
            // the custom-tie path from home and the road is not staked at fixed intervals.
            if ((StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)Args.GetData(WFArgConstant.ROAD_SELECTION_TASK_PATH) == StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.CustomTie)
            {
                if (StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome.BoolValue && !StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
                    this.ApplyMeasuredOffset();
            }

            // Splits an existing working slope into the fields: a combined slope fills
            // _originalCutFillSlope and whichever sides are single-node, while a lone single-node
            // slope goes to the cut or fill field according to its SlopeType.
            if (this.PointModel.WorkingSlope != null)
            {
                if (this.PointModel.WorkingSlope is CutFillXSectionSlope)
                {
                    _originalCutFillSlope = this.PointModel.WorkingSlope as CutFillXSectionSlope;

                    if (_originalCutFillSlope.CutSlope is SingleNodeXSectionSlope)
                        _originalCutSlope = _originalCutFillSlope.CutSlope as SingleNodeXSectionSlope;

                    if (_originalCutFillSlope.FillSlope is SingleNodeXSectionSlope)
                        _originalFillSlope = _originalCutFillSlope.FillSlope as SingleNodeXSectionSlope;
                }
                else if (this.PointModel.WorkingSlope is SingleNodeXSectionSlope)
                {
                    if (this.PointModel.WorkingSlope.SlopeType == SlopeType.Cut)
                        _originalCutSlope = this.PointModel.WorkingSlope as SingleNodeXSectionSlope;
                    else
                        _originalFillSlope = this.PointModel.WorkingSlope as SingleNodeXSectionSlope;
                }
            }
            else
            {
                // No working slope yet, so key-in slopes are made at the hinge. If the slope
                // controls do not exist yet, CreateNewCutSlope falls back to 1.0 for cut and -1.0
                // for fill.
                _originalCutSlope = this.CreateNewCutSlope(SlopeType.Cut, GetOriginalHingeDirection(), 0);
                _originalFillSlope = this.CreateNewCutSlope(SlopeType.Fill, GetOriginalHingeDirection(), 0);
                this.UpdateObjectModel(0);
            }

            // The true argument is passed only when the RoadOuterSegmentAsTie setting is on and
            // GetSlopes(1u) on the cross-section returns no slopes.
            if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue && (_xsection.GetSlopes(1u).Count() == 0))
                this.PointModel.CreateUserDefinedTieSlopes(true);
            else
                this.PointModel.CreateUserDefinedTieSlopes(false);

            return true;
        }

        /// <summary>
        /// Builds a zero-offset model for _xsection. With no elevation on the alignment a plain
        /// horizontal offset is used; otherwise a slope-based offset carries the slope from the
        /// RoadSelectedSlope setting.
        /// </summary>
        private RoadStakeCatchPointCustomTieObjModel CreateDefaultPointModel()
        {
            double offset = 0.0;
            RoadStakeOffsetObject offsetObject = null;

            if (!_alignment.IsElevationDefined)
                offsetObject = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Horizontal, offset));
            else
            {
                offsetObject = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Horizontal, offset));
                ((SlopeBasedRoadStakeOffsetObject)offsetObject).Slope = StakeoutRoadSettingWorkflowArgs.RoadSelectedSlope.DoubleValue;
            }

            RoadStakeCatchPointCustomTieObjModel model = new RoadStakeCatchPointCustomTieObjModel(_xsection);
            model.ApplyOffset(offsetObject);

            return model;
        }

        /// <summary>
        /// Replaces the model's offset with the distance from RoadMeasuredOffset while keeping the
        /// kind of offset already defined: a slope-based offset keeps its existing slope, so only
        /// the distance changes.
        /// </summary>
        private void ApplyMeasuredOffset()
        {
            if (this.PointModel == null)
                return;

            double offset = StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset.DoubleValue;
            RoadStakeOffsetObject offsetObject = null;

            if (this.PointModel.DefinedOffset is SlopeBasedRoadStakeOffsetObject)
            {
                offsetObject = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Horizontal, offset));
                ((SlopeBasedRoadStakeOffsetObject)offsetObject).Slope = ((SlopeBasedRoadStakeOffsetObject)this.PointModel.DefinedOffset).Slope;
            }
            else
                offsetObject = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Horizontal, offset));

            this.PointModel.ApplyOffset(offsetObject);
        }

        /// <summary>
        /// Order matters: the alignment must be read before GetBackPoints and model creation,
        /// because CreateDefaultPointModel dereferences _alignment.
        /// </summary>
        protected override void OnInit()
        {
            _alignment = Args.GetData(WFArgConstant.CURRENT_ALIGNMENT) as IGCAlignment;
            // True when the alignment lacks either elevation or cross-section definitions.
            _bShowPlanAndProfile = ((!_alignment.IsElevationDefined) || (!_alignment.IsXSectionDefined));

            if (this.GetBackPoints())
            {
                if (this.CreateObjectsOnStartAlign())
                    this.UpdateXSectionObjects();
            }
        }

        /// <summary>
        /// Controls are created and their Click handlers attached only once, then re-added on every
        /// refresh, so repeated updates never subscribe a handler twice.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (_caption == null)
            {
                _caption = UIFactory.CreateStaticTextControl();
                _caption.StaticText = SCS900Strings.Item_DefineCustomTie;
            }

            topControl.AddLeftControl(_caption);

            if (_seletionHelpButton == null)
            {
                _seletionHelpButton = UIFactory.CreatePointListButtonControl();
                // This button opens the feature-point list through SelectButtonClicked.
                _seletionHelpButton.Click += new EventHandler(SelectButtonClicked);
                _seletionHelpButton.HasBorder = false;
            }

            topControl.AddRightControl(_seletionHelpButton);
            
            if (_selectSlopeTypeButton == null)
            {
                _selectSlopeTypeButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.TabEditorButton); 
                // This button runs SeletionHelpButtonClicked, which opens the hinge-point
                // workflow.
                _selectSlopeTypeButton.Click += new EventHandler(SeletionHelpButtonClicked);
            }

            topControl.AddRightControl(_selectSlopeTypeButton);
        }

        /// <summary>
        /// Builds the cut row: the menu picks original, key-in or no cut tie, and the slope entry
        /// beside it is shown only for key-in (index 1).
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (_cutSlopeTypeMenu == null)
            {
                _cutSlopeTypeMenu = UIFactory.CreateDropDownMenuControl();
                _cutSlopeTypeMenu.AddItem(SCS900Strings.Item_OriginalCutTie);
                _cutSlopeTypeMenu.AddItem(SCS900Strings.Item_KeyInRoadCutTIe);
                _cutSlopeTypeMenu.AddItem(SCS900Strings.Item_NoRoadCutTie);
                _cutSlopeTypeMenu.TextDisplayPositionType = TextDisplayPositionType.Above;
                _cutSlopeTypeMenu.OnSelectedItemChanged += new EventHandler(CutSlopeMenuChangedHandler);

                // The first pick comes from the model's stored cut type; the later fallbacks
                // choose original, key-in or none by which slope source exists.
                if (this.PointModel != null)
                    _cutSlopeTypeMenu.SelectedIndex = (int)(this.PointModel.CutSlopeType);
                else if (_originalCutFillSlope != null)
                    _cutSlopeTypeMenu.SelectedIndex = 0;
                else if (_originalCutSlope != null)
                    _cutSlopeTypeMenu.SelectedIndex = 1;
                else
                    _cutSlopeTypeMenu.SelectedIndex = 2;
            }

            // Re-read on every refresh so _cutSlopeType always follows the menu.
            _cutSlopeType = (TieSelectionType)_cutSlopeTypeMenu.SelectedIndex;

            topControl.AddLeftControl(_cutSlopeTypeMenu);

            if (_cutSlopeControl == null)
            {
                _cutSlopeControl = UIFactory.CreateEnterSlopeControl(false);
                _cutSlopeControl.AutoWidth = 50;
            }

            // The entry is reseeded from the current key-in cut slope each time the row is
            // refreshed, or 1.0 when there is none.
            if (_cutSlopeTypeMenu.SelectedIndex == 1)
                _cutSlopeControl.Slope = (_originalCutSlope != null) ? _originalCutSlope.Slope : 1.0;

            _cutSlopeControl.Visible = (_cutSlopeTypeMenu.SelectedIndex == 1);
            
            topControl.AddRightControl(_cutSlopeControl);            
        }

        /// <summary>
        /// Builds the fill row the same way as the cut row, except that fill slopes are stored
        /// negated.
        /// </summary>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (_fillSlopeTypeMenu == null)
            {
                _fillSlopeTypeMenu = UIFactory.CreateDropDownMenuControl();
                _fillSlopeTypeMenu.AddItem(SCS900Strings.Item_OriginalFillTie);
                _fillSlopeTypeMenu.AddItem(SCS900Strings.Item_KeyInRoadFillTie);
                _fillSlopeTypeMenu.AddItem(SCS900Strings.Item_NoRoadFillTie);
                _fillSlopeTypeMenu.TextDisplayPositionType = TextDisplayPositionType.Above;
                _fillSlopeTypeMenu.OnSelectedItemChanged += new EventHandler(FillSlopeMenuChangedHandler);

                if (this.PointModel != null)
                    _fillSlopeTypeMenu.SelectedIndex = (int)(this.PointModel.FillSlopeType);
                else if (_originalCutFillSlope != null)
                    _fillSlopeTypeMenu.SelectedIndex = 0;
                else if (_originalFillSlope != null)
                    _fillSlopeTypeMenu.SelectedIndex = 1;
                else
                    _fillSlopeTypeMenu.SelectedIndex = 2;

                // Unlike the cut row, the fill type is taken from the menu only when the menu is
                // first created; later changes reach _fillSlopeType through AutoFillSlopeControl.
                _fillSlopeType = (TieSelectionType)_fillSlopeTypeMenu.SelectedIndex;
            }

            topControl.AddLeftControl(_fillSlopeTypeMenu);

            if (_fillSlopeControl == null)
            {
                _fillSlopeControl = UIFactory.CreateEnterSlopeControl(false);
                _fillSlopeControl.AutoWidth = 50;
            }
                        
            // Shows the stored fill slope with its sign flipped: a stored -2.0 appears as 2.0, and
            // CreateNewCutSlope negates it again on the way back.
            if (_fillSlopeTypeMenu.SelectedIndex == 1)
                _fillSlopeControl.Slope = (_originalFillSlope != null) ? -1.0 * _originalFillSlope.Slope : 1.0;

            _fillSlopeControl.Visible = (_fillSlopeTypeMenu.SelectedIndex == 1);

            topControl.AddRightControl(_fillSlopeControl);
        }

        /// <summary>
        /// Binds the map to _xsection, clears the current location and zooms to the section's base
        /// extent widened by AdjustBorder(0.125) before drawing the model's objects.
        /// </summary>
        protected override void OnInitMap(IGCMap map)
        {
            IGCXSectionMap xsMap = map as IGCXSectionMap;

            if (xsMap == null)
                return;

            xsMap.SetXSection(_xsection);

            CurrentMapControl.Map.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);

            NLExtents ext = _xsection.GetBaseXSectionExtent();
            ext.AdjustBorder(0.125);

            CurrentMapControl.Map.ZoomRect(ext);

            UpdateXSectionObjects();

            // Each slope entry is linked to the other in both directions; the link is made only
            // once both controls exist.
            if ((_cutSlopeControl != null) && (_fillSlopeControl != null))
            {
                _cutSlopeControl.LinkSlopeMethod(_fillSlopeControl);
                _fillSlopeControl.LinkSlopeMethod(_cutSlopeControl);
            }
        }
        
        /// <summary>
        /// A tap on the map selects the nearest model point within a pick radius of 25 device units
        /// on the desktop platform and 20 elsewhere, converted to view distance. Both sides' slope
        /// sources are then recomputed for the new hinge. The tap is marked handled only when a
        /// model exists.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {                        
            if (PointModel != null)
            {
                if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, PlatformConstant.DESKTOP_PLATFORM_NAME) == 0)
                    PointModel.SelectObjectOnNewMousePosition(loc, SelectionRoadObjType.Point, CurrentMapControl.DeviceDistanceToView(25));
                else
                    PointModel.SelectObjectOnNewMousePosition(loc, SelectionRoadObjType.Point, CurrentMapControl.DeviceDistanceToView(20));

                // Fill is refreshed before cut; both calls end in UpdateObjectModel, so the model
                // is rebuilt twice.
                AutoFillSlopeControl();
                AutoCutSlopeControl();

                handled = true;
            }
        }

        /// <summary>
        /// Opens the CHOOSE_HINGE_POINT workflow on the current model. It requires a feature point
        /// and shows an error otherwise.
        /// </summary>
        private void SeletionHelpButtonClicked(object sender, EventArgs e)
        {
            if (PointModel == null)
                return;

            if (PointModel.FeaturePoint == null)
            {
                ShowErrorMessage(SCS900Strings.Err_SelectHingeNode);
                return;
            }

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(SCS900WFType.CHOOSE_HINGE_POINT);
            workflow.Args.SetData(WFArgConstant.STAKEOUT_ROAD_OBJECT, PointModel);

            // On success the model is replaced by the one the child workflow returns; if that is
            // not a custom-tie model, PointModel becomes null and the redraw below is skipped.
            if (ExecuteWorkflow(workflow))
                this.PointModel = workflow.Args.GetData(WFArgConstant.STAKEOUT_ROAD_OBJECT) as RoadStakeCatchPointCustomTieObjModel;

            IGCXSectionMap xsMap = CurrentMapControl.Map as IGCXSectionMap;

            if (xsMap == null)
                return;

            // Re-binds the map to _xsection after the child workflow before the objects are
            // redrawn.
            xsMap.SetXSection(_xsection);

            if (PointModel != null)
                UpdateXSectionObjects();
        }

        /// <summary>
        /// Lets the user pick the hinge from a list of selectable cross-section points, with the
        /// current hinge preselected when GetSelectablePointList leaves one in hingePoint.
        /// </summary>
        private void SelectButtonClicked(object sender, EventArgs e)
        {
            if (PointModel == null)
                return;

            IGCPoint hingePoint = PointModel.FeaturePoint;

            List<IGCPoint> pointList = PointModel.GetSelectablePointList(SelectionRoadObjType.Point, ref hingePoint, true);

            if (!pointList.Any())
                return;         // no points list showed in the plan view

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(SCS900WFType.SELECT_FEATURE_POINT);
            workflow.Args.SetData(WFArgConstant.CHOOSE_POINT_WORKING_PLANE, _xsection.XSectionPlane);
            workflow.Args.SetData(WorkflowArgs.WorkflowArgs.ListOfPoints, pointList);

            if (hingePoint != null)
                workflow.Args.SetData(WorkflowArgs.WorkflowArgs.SelectedPoint, hingePoint);

            // The hinge changes only when the workflow succeeds and returns a point; the map is
            // redrawn in every case once the list was shown.
            if (ExecuteWorkflow(workflow))
            {
                IGCPoint selectedPont = workflow.Args.GetData(WorkflowArgs.WorkflowArgs.SelectedPoint) as IGCPoint;

                if (selectedPont != null)
                {
                    PointModel.SetSelectedPointFromList(selectedPont, SelectionRoadObjType.Point);
                    PointModel.FeaturePoint = selectedPont;
                }
            }

            UpdateXSectionObjects();
        }

        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Dropping the control references makes the lazy null checks in the OnUpdate*TopControl
        /// methods build fresh controls if the task is shown again.
        /// </summary>
        protected override void OnDestroy()
        {
            _cutSlopeTypeMenu = null;
            _fillSlopeTypeMenu = null;
            _cutSlopeControl = null;
            _fillSlopeControl = null;
            _selectSlopeTypeButton = null;
            _seletionHelpButton = null;
            _caption = null;
        }

        /// <summary>
        /// Completes with no changes when there is no model. Otherwise a hinge and at least one
        /// slope source are required before the working slope is committed as the custom tie and
        /// the model is written back to the workflow arguments.
        /// </summary>
        protected override bool OnAction()
        {
            if (PointModel == null)
                return true;

            if (PointModel.FeaturePoint == null)
            {
                ShowErrorMessage(SCS900Strings.Err_SelectHingeNode);
                return false;
            }

            if ((_originalCutSlope == null) && (_originalFillSlope == null) && (_originalCutFillSlope == null))
            {
                // Error because a point was selected, but no slopes were found!
                ShowErrorMessage(SCS900Strings.Err_NeedCutAndOrFillSlope);
                return false;
            }

            PointModel.SetCustomTieSlope(PointModel.WorkingSlope);

            Args.SetData(WFArgConstant.STAKEOUT_ROAD_OBJECT, PointModel);

            return true;
        }

        /// <summary>
        /// Plus and minus keys behave like the right and left buttons.
        /// </summary>
        protected override void OnKeyPlus(System.Windows.Forms.KeyEventArgs e)
        {
            this.OnRightButton(e);
        }

        protected override void OnKeyMinus(System.Windows.Forms.KeyEventArgs e)
        {
            this.OnLeftButton(e);
        }


        /// <summary>
        /// Steps the hinge selection to the neighbouring point. When stations run forward in the
        /// chainage direction, left means the previous point; otherwise the direction is reversed
        /// so the key still moves the same way on screen. The key is marked handled even when there
        /// is no model.
        /// </summary>
        protected override void OnLeftButton(System.Windows.Forms.KeyEventArgs e)
        {
            if (this.PointModel != null)
            {
                if ((StakeStationOrientation)StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == StakeStationOrientation.ForwardInDirectionOfChainage)
                    this.PointModel.SelectPreviousObject(SelectionRoadObjType.Point);
                else
                    this.PointModel.SelectNextObject(SelectionRoadObjType.Point);

                this.UpdateXSectionObjects();
            }

            e.Handled = true;
        }



        /// <summary>
        /// Mirror of OnLeftButton: right selects the next point when stations run forward along the
        /// chainage, and the previous one otherwise.
        /// </summary>
        protected override void OnRightButton(System.Windows.Forms.KeyEventArgs e)
        {
            if (this.PointModel != null)
            {
                if ((StakeStationOrientation)StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == StakeStationOrientation.ForwardInDirectionOfChainage)
                    this.PointModel.SelectNextObject(SelectionRoadObjType.Point);
                else
                    this.PointModel.SelectPreviousObject(SelectionRoadObjType.Point);

                this.UpdateXSectionObjects();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Fills the map's temporary layer with the model's cross-section objects; with no model
        /// the layer gets nothing from this task.
        /// </summary>
        protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
        {
            if (PointModel != null)
            {
                foreach (IMapObject mapObj in PointModel.GetXSectionMapObjects(null, this.CurrentUIFactory, true))
                {                    
                    mapTempDB.AddTempObject(mapObj);                    
                }
            }
        }

        /// <summary>
        /// Looks up the design slope whose hinge lies on the hinge location (the feature point, or
        /// the station location when there is none), mapped onto the section plane. The first
        /// matching slope wins and is returned as a new combined slope: a lone cut slope becomes
        /// (fill null, cut), a lone fill slope becomes (fill, cut null), and a combined slope is
        /// copied. Returns null when the location cannot be mapped or no hinge matches.
        /// </summary>
        protected CutFillXSectionSlope GetOriginalSlope()
        {
            NLLocation stationLoc = _xsection.StationLoc;            
            NLLocation hingeLocation = PointModel.FeaturePoint != null ? PointModel.FeaturePoint.Location : stationLoc;
            NLLocation xsPt;
            
            if (!_xsection.XSectionPlane.MapPointOntoXSection(hingeLocation, out xsPt))
                return null;

            CutFillXSectionSlope cutFillSlope;

            foreach (IXSectionSlope xslope in PointModel.GetSlopes())
            {
                SingleNodeXSectionSlope sns = xslope as SingleNodeXSectionSlope;

                if (sns != null)
                {
                    if (xslope.SlopeType == SlopeType.Cut)
                    {
                        if (sns.HingePoint.xHingeLoc.IsEqual(xsPt))
                        {
                            cutFillSlope = new CutFillXSectionSlope(null, xslope, xslope.Name, xslope.HingePoint, xslope.SlopeDirection);
                            return cutFillSlope;
                        }
                    }
                    else if (xslope.SlopeType == SlopeType.Fill)
                    {
                        if (sns.HingePoint.xHingeLoc.IsEqual(xsPt))
                        {
                            cutFillSlope = new CutFillXSectionSlope(xslope, null, xslope.Name, xslope.HingePoint, xslope.SlopeDirection);
                            return cutFillSlope;
                        }
                    }
                }
                else
                {
                    cutFillSlope = xslope as CutFillXSectionSlope;

                    if (cutFillSlope == null)
                        continue;

                    if (cutFillSlope.HingePoint.xHingeLoc.IsEqual(xsPt))
                    {
                        cutFillSlope = new CutFillXSectionSlope(cutFillSlope.FillSlope, cutFillSlope.CutSlope, cutFillSlope.Name, cutFillSlope.HingePoint, cutFillSlope.SlopeDirection);
                        return cutFillSlope;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the cut menu choice. Original re-reads the design slope at the hinge and drops
        /// the key-in cut; key-in shows the entry and rebuilds the cut slope unless the entry holds
        /// MissingValue, in which case the previous slope is kept; none clears the key-in cut. The
        /// model is then rebuilt.
        /// </summary>
        private void AutoCutSlopeControl()
        {
            int index = _cutSlopeTypeMenu.SelectedIndex;
            
            if (index == 0)
            {
                _cutSlopeControl.Visible = false;
                _originalCutFillSlope = this.GetOriginalSlope();
                _originalCutSlope = null;
            }
            else if (index == 1)
            {
                _cutSlopeControl.Visible = true;

                if (_cutSlopeControl.Slope != NLConstants.MissingValue)
                    _originalCutSlope = this.CreateNewCutSlope(SlopeType.Cut, GetOriginalHingeDirection(), 0);
            }
            else
            {
                _originalCutSlope = null;
                _cutSlopeControl.Visible = false;
            }

            _cutSlopeType = (TieSelectionType)_cutSlopeTypeMenu.SelectedIndex;
            this.UpdateObjectModel(0);
        }

        /// <summary>
        /// Refreshes the second row after applying the choice, so the slope entry's visibility and
        /// value follow the new selection.
        /// </summary>
        private void CutSlopeMenuChangedHandler(object a, EventArgs e)
        {
            this.AutoCutSlopeControl();
            this.UpdateTopControls(TopControlType.Second);
        }

        /// <summary>
        /// Fill counterpart of AutoCutSlopeControl. Choosing original here also overwrites the
        /// shared _originalCutFillSlope used by the cut side.
        /// </summary>
        private void AutoFillSlopeControl()
        {
            int index = _fillSlopeTypeMenu.SelectedIndex;
            
            if (index == 0)
            {
                _fillSlopeControl.Visible = false;
                _originalCutFillSlope = this.GetOriginalSlope();
                _originalFillSlope = null;
            }
            else if (index == 1)
            {
                _fillSlopeControl.Visible = true;

                if (_fillSlopeControl.Slope != NLConstants.MissingValue)
                    _originalFillSlope = this.CreateNewCutSlope(SlopeType.Fill, GetOriginalHingeDirection(), 0);
            }
            else
            {
                _originalFillSlope = null;
                _fillSlopeControl.Visible = false;
            }
            _fillSlopeType = (TieSelectionType)_fillSlopeTypeMenu.SelectedIndex;
            this.UpdateObjectModel(0);
        }

        private void FillSlopeMenuChangedHandler(object a, EventArgs e)
        {
            this.AutoFillSlopeControl();
            this.UpdateTopControls(TopControlType.Third);
        }

        /// <summary>
        /// Returns Down when the hinge maps to the negative-x side of the section (for example x =
        /// -3.5) and Up otherwise, including when the mapping fails.
        /// </summary>
        private SlopeDirectionType GetOriginalHingeDirection()
        {
            SlopeDirectionType slopeDirection = SlopeDirectionType.Up;
            NLLocation xsPt;
            bool bDone = _xsection.XSectionPlane.MapPointOntoXSection(PointModel.HingeLocation, out xsPt);

            if (!bDone)
                return slopeDirection;

            if (xsPt.x < 0.0)
                slopeDirection = SlopeDirectionType.Down;

            return slopeDirection;
        }

        /// <summary>
        /// Makes a single-node key-in slope at the hinge mapped onto the section. Cut takes the
        /// entry value as it is; fill takes it negated, so an entry of 2.0 becomes -2.0, and the
        /// defaults without controls are 1.0 and -1.0. Returns null when the hinge cannot be
        /// mapped. The slopeIndex argument is not read.
        /// </summary>
        private SingleNodeXSectionSlope CreateNewCutSlope(SlopeType slopeType, SlopeDirectionType slopeDirection, int slopeIndex)
        {
            NLLocation stationLoc = _xsection.StationLoc;
            NLLocation hingeLocation = PointModel.FeaturePoint != null ? PointModel.FeaturePoint.Location : stationLoc;
            NLLocation xsPt;
            if (! _xsection.XSectionPlane.MapPointOntoXSection(hingeLocation, out xsPt))
                return null;

            SingleNodeXSectionSlope sSlope = null;

            if (slopeType == SlopeType.Cut)
                sSlope = new SingleNodeXSectionSlope(SCS900Strings.Txt_UserDefinedTie, new HingePoint(xsPt), 
                    _cutSlopeControl != null ? _cutSlopeControl.Slope : 1.0, 
                    slopeType, slopeDirection);
            else
                sSlope = new SingleNodeXSectionSlope(SCS900Strings.Txt_UserDefinedTie, new HingePoint(xsPt),
                    _fillSlopeControl != null ? -1.0 * _fillSlopeControl.Slope : -1.0,
                    slopeType, slopeDirection);

            return sSlope;
        }        

        /// <summary>
        /// Merges the slope sources into one combined slope for the model according to the two side
        /// choices. The model is changed only when its runtime type is exactly
        /// RoadStakeCatchPointCustomTieObjModel, but the map is redrawn either way. slopeData can
        /// still be null here, and it is passed to ModifySlope as is.
        /// </summary>
        private void UpdateObjectModel(int test)
        {
            if ((this.PointModel != null) && (this.PointModel.GetType() == typeof(RoadStakeCatchPointCustomTieObjModel)))
            {
                NLSmartString name = SCS900Strings.Txt_UserDefinedTie;
                CutFillXSectionSlope slopeData = null;

                // Both sides original: the design slope is used unchanged.
                if ((_cutSlopeType == TieSelectionType.OriginalSlope) && (_fillSlopeType == TieSelectionType.OriginalSlope))
                {
                    if (_originalCutFillSlope != null)
                        slopeData = _originalCutFillSlope;
                }
                else if ((_cutSlopeType == TieSelectionType.KeyInTie) && (_fillSlopeType == TieSelectionType.KeyInTie))
                {
                    if (_originalCutSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalFillSlope, _originalCutSlope, name, _originalCutSlope.HingePoint, _originalCutSlope.SlopeDirection);
                }
                else if (_cutSlopeType == TieSelectionType.OriginalSlope)
                {
                    if (_originalCutFillSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalFillSlope, _originalCutFillSlope.CutSlope, name, _originalCutFillSlope.HingePoint, _originalCutFillSlope.SlopeDirection);
                    else if (_originalFillSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalFillSlope, _originalCutSlope, name, _originalFillSlope.HingePoint, _originalFillSlope.SlopeDirection);
                }
                else if (_fillSlopeType == TieSelectionType.OriginalSlope)
                {
                    if (_originalCutFillSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalCutFillSlope.FillSlope, _originalCutSlope, name, _originalCutFillSlope.HingePoint, _originalCutFillSlope.SlopeDirection);
                    else if (_originalCutSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalFillSlope, _originalCutSlope, name, _originalCutSlope.HingePoint, _originalCutSlope.SlopeDirection);
                }
                else
                {
                    if (_originalCutSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalFillSlope, _originalCutSlope, name, _originalCutSlope.HingePoint, _originalCutSlope.SlopeDirection);
                    else if (_originalFillSlope != null)
                        slopeData = new CutFillXSectionSlope(_originalFillSlope, _originalCutSlope, name, _originalFillSlope.HingePoint, _originalFillSlope.SlopeDirection);
                }

                PointModel.ModifySlope(slopeData, _cutSlopeType, _fillSlopeType);
            }

            this.UpdateXSectionObjects();
        }

        /// <summary>
        /// After the base checks, rebuilds both sides from their menus as the handlers do, but a
        /// key-in entry must also pass RecalculateSlopeForTies, otherwise Err_NotAValidValue is
        /// returned. The model is rebuilt only when at least one slope source exists.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            if (base.OnValidateData(out errorMsg) == false)
                return false;

            int index = _cutSlopeTypeMenu.SelectedIndex;

            switch (index)
            {
                case 0: _originalCutFillSlope = this.GetOriginalSlope();
                        _originalCutSlope = null;
                        break;

                case 1: if (!_cutSlopeControl.RecalculateSlopeForTies())
                        {
                            errorMsg = SCS900Strings.Err_NotAValidValue;
                            return false;
                        }

                        _originalCutSlope = this.CreateNewCutSlope(SlopeType.Cut, GetOriginalHingeDirection(), 0);
                        break;

                default: _originalCutSlope = null;
                         break;
            }
            
            index = _fillSlopeTypeMenu.SelectedIndex;

            switch (index)
            {
                case 0:  _originalCutFillSlope = this.GetOriginalSlope();
                         _originalFillSlope = null;
                         break;

                case 1:  if (!_fillSlopeControl.RecalculateSlopeForTies())
                         {
                             errorMsg = SCS900Strings.Err_NotAValidValue;
                             return false;
                         }

                         _originalFillSlope = this.CreateNewCutSlope(SlopeType.Fill, GetOriginalHingeDirection(), 0);
                         break;

                default: _originalFillSlope = null;
                         break;
            }

            if ((_originalCutSlope != null) ||
                (_originalFillSlope != null) ||
                (_originalCutFillSlope != null))
            {
                this.UpdateObjectModel(0);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the model stored in the workflow arguments, not PointModel, for the current
        /// cross-section. With no cross-section or no stored model it fails. When the rebuild
        /// yields nothing, it passes only in auto-discover mode.
        /// </summary>
        protected override Boolean ValidateSelectionOnHideUI()
        {
            IGCXSection xsection = GetData(WFArgConstant.CURRENT_XSECTION) as IGCXSection;

            if (xsection == null)
                return false;

            IStakeoutRoadCatchPointModel pointWorkingModel = Args.GetData(WFArgConstant.STAKEOUT_ROAD_OBJECT) as IStakeoutRoadCatchPointModel;

            if (pointWorkingModel == null)
                return false;

            IStakeoutRoadCatchPointModel resultModel = pointWorkingModel.CreateNewStakeoutRoadModel(xsection) as IStakeoutRoadCatchPointModel;

            StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp discoverMethod = (StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp)StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;
            
            if (resultModel == null)
            {
                if (discoverMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.AutoDiscover)
                    return true;
                else
                    return false;
            }

            // The stored model must be a RoadStakeCatchPointCustomTieObjModel, because the direct
            // cast throws on any other type. A defined offset that the rebuilt model did not
            // create raises the RoadFeatureOffsetMissing flag.
            if (((RoadStakeCatchPointCustomTieObjModel)pointWorkingModel).DefinedOffset != null)
            {
                if (!((RoadStakeCatchPointCustomTieObjModel)pointWorkingModel).WasOffsetCreated(resultModel))
                    base.SetBoolParamValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, true);
            }
                       
            // After a successful rebuild, auto-discovery is switched to manual, so later steps
            // keep this rebuilt model.
            if (discoverMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.AutoDiscover)
                SetIntParamValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, (int)StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp.Manual);
            
            Args.SetData(WFArgConstant.STAKEOUT_ROAD_OBJECT, resultModel);
            
            return true;
        }
    }
}
