/*
 * Runs the step of a road catch-point stakeout workflow where the user sets a cut tie slope, a
 * fill tie slope and, in some cases, a left/right direction over a cross-section map. OnInit reads
 * the alignment and cross-section from the workflow arguments and builds or reuses the catch-point
 * model, taking any existing cut and fill slopes from it. The three top controls are built lazily
 * from the cut slope, fill slope and direction fields. Every menu change or validation rebuilds
 * those slope fields and pushes them into the model through UpdateTieSlopes, which also redraws
 * the map. OnAction writes the model back to the arguments.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A workflow task for tieing the slope
    /// </summary>
    public class DefineRoadTieSlopeTask : MapBasedWorkflowTaskWithTopControls
    {
        #region Data members

        /// <summary>
        /// Sentinel compared against the slope controls' values to detect a slope the user has not
        /// entered, and used as the elevation of models whose elevation comes from a vertical
        /// offset or slope.
        /// </summary>
        private const Double UndefinedValue = NLConstants.MissingValue;

        /// <summary>
        /// Both tie menus use index 0 for entering a slope and index 1 for no tie; the handlers and
        /// OnValidateData rely on that order.
        /// </summary>
        private IGCDropDownMenuControl cutTieMenu = null;
        private IGCDropDownMenuControl fillTieMenu = null;
        /// <summary>
        /// The slope controls show both slopes as positive numbers; the fill value is negated when
        /// read or written.
        /// </summary>
        private IGCEnterSlopeControl cutSlopeControl = null;
        private IGCEnterSlopeControl fillSlopeControl = null;
        private IGCStaticTextControl directionLabel = null;
        private IGCDropDownMenuControl directionMenu = null;
        /// <summary>
        /// Read from the workflow arguments in OnInit; CreateNewRoadObject uses it to decide
        /// whether and how a new model can be built.
        /// </summary>
        private IGCAlignment alignment = null;
        /// <summary>
        /// Cross-section the slopes are hinged on; it must be loaded before any slope is created or
        /// the model is rebuilt.
        /// </summary>
        private IGCXSection xSection = null;
        /// <summary>
        /// Set in OnInit to true when the alignment lacks either elevations or cross-sections.
        /// </summary>
        private Boolean isHalVal = false;
        /// <summary>
        /// The current cut and fill tie slopes; null means no tie of that kind. OnAction refuses to
        /// advance when both are null.
        /// </summary>
        private SingleNodeXSectionSlope cutSlope = null;
        private SingleNodeXSectionSlope fillSlope = null;
        /// <summary>
        /// Model edited by this task and written back to the arguments in OnAction; it is null when
        /// loading failed.
        /// </summary>
        private RoadStakeCatchPointObjModel catchPointModel = null;
        #endregion

        #region Protected properties

        /// <summary>
        /// the initial map mode
        /// </summary>
        protected override eMapViewMode InitMapMode
        {
            // Opens the map in cross-section view so the tie slopes can be seen against the
            // section.
            get { return eMapViewMode.XSection; }
        }

        /// <summary>
        /// Override to define the number of top controls - 3
        /// </summary>
        protected override int NumberOfTopControls
        {
            get
            {
                // Cut tie, fill tie and direction, matching the three OnUpdate…TopControl
                // overrides.
                return (3);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Name of task main form
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_DefineSideSlopes; }
        }

        #endregion

        /// <summary>
        /// Do not show the zoom-to-here button on the main form.
        /// </summary>
        /// <returns>False</returns>
        protected override Boolean HasZoomToHereButton()
        {
            // The map is fixed to the cross-section, so the navigation buttons are turned off.
            return (false);
        }

        /// <summary>
        /// Do not show the x-section view buttons on the main form.
        /// </summary>
        /// <returns>False</returns>
        protected override Boolean HasXSectionButton()
        {
            return (false);
        }

        /// <summary>
        /// Do not show the vertical profile view button on the main form.
        /// </summary>
        /// <returns>False</returns>
        protected override Boolean HasVProfileButton()
        {
            return (false);
        }

        /// <summary>
        /// The stakeout road catch point
        /// </summary>
        private RoadStakeCatchPointObjModel CatchPointModel
        {
            // The private setter is used only while loading, where the field is cleared first and
            // then replaced.
            get { return this.catchPointModel; }
            set { this.catchPointModel = value; }
        }

        /// <summary>
        /// Tests if the stakeout road object is HAL or VAL
        /// </summary>
        public Boolean IsHalVal
        {
            // Computed once in OnInit; false until OnInit has run.
            get { return this.isHalVal; }
        }

        /// <summary>
        /// Tests if the stakeout object is a rod/line/arc CL Stakeout object
        /// </summary>
        public Boolean IsRoadCatchPoint
        {
            get
            {
                // Reads the stakeout object type from the workflow arguments; the cast assumes the
                // argument always holds a StakeRoadObjType value.
                return ((StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)this.Args.GetData(StakeoutRoadSettingWorkflowArgs.kcf[(Int32)StakeoutRoadSettingWorkflowArgs.StakeRoadKeyNames.STAKE_ROAD_OBJ_TYPE])) == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.RoadCP;
            }
        }

        /// <summary>
        /// Tests if the stakeout object is a road HAL or VAL catch point
        /// </summary>
        public Boolean IsRoadHalValCatchPoint
        {
            get
            {
                // Compares the exact runtime type, so subclasses of the HAL/VAL model do not
                // count; the direction control and the fixed-offset direction depend on this test.
                return (this.IsRoadCatchPoint && this.CatchPointModel != null && (this.CatchPointModel.GetType() == typeof(RoadStakeHalValCatchPointObjModel)));
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">The workflow arguments</param>
        public DefineRoadTieSlopeTask(IWorkflowArgs args) : base(args) { }

        /// <summary>
        /// Sets the current X-Section object
        /// </summary>
        /// <returns></returns>
        private Boolean LoadXSection()
        {
            // Reads through the task's own GetData rather than Args.GetData, using the setting
            // arguments' cross-section key.
            IGCXSection currentXSection = this.GetData(StakeoutRoadSettingWorkflowArgs.kcf[(Int32)StakeoutRoadSettingWorkflowArgs.StakeRoadKeyNames.ROAD_XSECTION]) as IGCXSection;
            // A missing cross-section stops OnInit before any road object is loaded, since slope
            // creation needs it.
            if (currentXSection == null)
            {
                return (false);
            }

            this.xSection = currentXSection;
            return (true);
        }

        /// <summary>
        /// Sets the road object
        /// </summary>
        /// <returns></returns>
        private Boolean LoadRoadObject()
        {
            // Only catch-point stakeouts are supported; any other object type reaches a loader
            // that always fails.
            if (this.IsRoadCatchPoint)
            {
                return this.LoadRoadCatchPointObject();
            }
            else
            {
                return this.LoadNonCatchPointRoadObject();
            }
        }

        /// <summary>
        /// Sets the road object for a road catch point
        /// </summary>
        /// <returns></returns>
        private Boolean LoadRoadCatchPointObject()
        {
            // Cleared first so a failed load leaves no model from an earlier run.
            this.CatchPointModel = null;
            // A model already stored under the MODEL key, for example by this task's OnAction
            // before a back step, is reused as the source of a fresh model.
            RoadStakeCatchPointObjModel existingModel = (RoadStakeCatchPointObjModel)(this.Args.GetData(RoadStakeLocationWorkflowArgs.kcf[(Int32)RoadStakeLocationWorkflowArgs.StakeRoadKeyNames.MODEL]) as IStakeoutRoadCatchPointModel);
            // With no stored model a new one is built from the road selection settings.
            if (existingModel == null)
            {
                this.CatchPointModel = this.CreateNewRoadObject();
            }
            else
            {
                // The stored model is rebuilt for the current cross-section; if the rebuilt object
                // is not a catch-point model, a new one is built instead.
                RoadStakeCatchPointObjModel newModel = existingModel.CreateNewStakeoutRoadModel(this.xSection) as RoadStakeCatchPointObjModel;
                if (newModel == null)
                {
                    this.CatchPointModel = this.CreateNewRoadObject();
                }
                else
                {
                    this.CatchPointModel = newModel;
                }
            }
            // CreateNewRoadObject returns null when the alignment has cross-sections or the
            // elevation option is unknown, which makes the load fail here.
            if (this.CatchPointModel == null)
            {
                return (false);
            }

            //one time only!
            if (((StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)this.Args.GetData(StakeoutRoadSettingWorkflowArgs.kcf[(Int32)StakeoutRoadSettingWorkflowArgs.StakeRoadKeyNames.ROAD_SELECTION_TASK_PATH]) == StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.KeyInSlope)
                && StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome.BoolValue 
                && !StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                // Runs only when the user came from home through the key-in-slope path and
                // fixed-interval staking is off, so the measured offset replaces the defined one.
                this.ApplyPreviousOffset();
            }

            //if attributes are not edited, set the attributes using default values.
            if (this.CatchPointModel.WorkingSlope != null)
            {
                // A combined cut/fill slope fills both fields; its parts are cast to single-node
                // slopes, as created by UpdateTieSlopes.
                if (this.CatchPointModel.WorkingSlope is CutFillXSectionSlope)
                {
                    this.cutSlope = (SingleNodeXSectionSlope)((CutFillXSectionSlope)this.CatchPointModel.WorkingSlope).CutSlope;
                    this.fillSlope = (SingleNodeXSectionSlope)((CutFillXSectionSlope)this.CatchPointModel.WorkingSlope).FillSlope;
                }
                else if (this.CatchPointModel.WorkingSlope is SingleNodeXSectionSlope
                         && this.CatchPointModel.WorkingSlope.SlopeType == SlopeType.Cut)
                {
                    // A single cut slope leaves the fill field null, so the fill menu later opens
                    // on its "no tie" item.
                    this.cutSlope = this.CatchPointModel.WorkingSlope as SingleNodeXSectionSlope;
                }
                else if (this.CatchPointModel.WorkingSlope is SingleNodeXSectionSlope)
                {
                    // Any other single-node slope type is treated as a fill slope.
                    this.fillSlope = this.CatchPointModel.WorkingSlope as SingleNodeXSectionSlope;
                }
            }
            else
            {
                // new cut/fill slope for new road only.
                this.cutSlope = this.CreateSlope(SlopeType.Cut, this.GetSlopeDirection(), 0);
                // The slope controls do not exist yet, so CreateSlope falls back to a cut slope of
                // 1.0 and a fill slope of -1.0, and the direction comes from the fixed offset or
                // defaults to right.
                this.fillSlope = this.CreateSlope(SlopeType.Fill, this.GetSlopeDirection(), 0);
                // Stores the new pair in the model as one combined cut/fill slope.
                this.UpdateTieSlopes(0);
            }

            return (true);
        }

        /// <summary>
        /// Sets the road object for non road catch point
        /// </summary>
        /// <returns></returns>
        private Boolean LoadNonCatchPointRoadObject()
        {
            // Non-catch-point stakeouts are not handled, so OnInit stops without a model.
            return (false);
        }

        /// <summary>
        /// Creates the new road object
        /// </summary>
        /// <returns></returns>
        private RoadStakeCatchPointObjModel CreateNewRoadObject()
        {
            // Both objects are built to match the elevation option and are applied to the model
            // together.
            RoadStakeOffsetObject offsetObject = null;
            RoadElevationObject elevationObject = null;

            // A new model is only built for alignments without cross-sections; with cross-sections
            // defined the load fails unless a stored model exists.
            if (this.alignment.IsXSectionDefined)
            {
                return null;
            }

            // Elevation option, offset, elevation and the vertical offset or slope read below all
            // come from the road selection settings.
            Int32 elevOption = StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption.IntValue;
            Double offset = StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue;
            Double elev = StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue;

            // Without alignment elevations, only a keyed-in elevation is possible, so the
            // elevation option is ignored.
            if (!this.alignment.IsElevationDefined)
            {
                elevationObject = new RoadElevationObject(elev, true);
                offsetObject = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, offset));
            }
            else
            {
                // Elevation mode uses the keyed elevation; VOffset and Slope modes leave the
                // elevation undefined and carry the value on the offset object.
                switch ((ModeDefinitions.Mode2)elevOption)
                {
                    case ModeDefinitions.Mode2.Elevation:
                        {
                            elevationObject = new RoadElevationObject(elev, true);
                            offsetObject = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, offset));
                        }
                        break;
                    case ModeDefinitions.Mode2.VOffset:
                        {
                            // The false flag and the sentinel mark the elevation as not defined,
                            // because it is derived from the vertical offset.
                            elevationObject = new RoadElevationObject(UndefinedValue, false);
                            offsetObject = new VOffsetBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, offset));
                            ((VOffsetBasedRoadStakeOffsetObject)offsetObject).VOffset = StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.DoubleValue;
                        }
                        break;
                    case ModeDefinitions.Mode2.Slope:
                        {
                            // As in the VOffset case, the elevation is left undefined and is
                            // derived from the slope.
                            elevationObject = new RoadElevationObject(UndefinedValue, false);
                            offsetObject = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, offset));
                            ((SlopeBasedRoadStakeOffsetObject)offsetObject).Slope = StakeoutRoadSettingWorkflowArgs.RoadSelectedSlope.DoubleValue;
                        }
                        break;
                    // An unrecognised option yields no model, which makes LoadRoadCatchPointObject
                    // fail.
                    default:
                        return null;
                }
            }

            // The model starts with no working slope, so the loader later creates default cut and
            // fill slopes for it.
            RoadStakeHalValCatchPointObjModel newModel = new RoadStakeHalValCatchPointObjModel((IXSectionSlope)null, this.xSection);
            // The offset is always created as a left offset whose value comes from the selected
            // offset setting.
            newModel.ApplyOffsetAndElevation(offsetObject, elevationObject);

            return (newModel);
        }

        /// <summary>
        /// Sets the road object after a back step, so the previous defined offset is used.
        /// </summary>
        private void ApplyPreviousOffset()
        {
            // Only the null case is checked; the casts below assume a HAL/VAL model.
            if (this.CatchPointModel == null)
            {
                return;
            }

            RoadStakeOffsetObject offsetObject = null;
            // A model with no defined offset is treated as a basic offset; the offset type decides
            // which offset object is rebuilt.
            switch (((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset == null ? RoadStakeOffsetType.Basic : ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset.OffsetType)
            {
                case RoadStakeOffsetType.Basic:
                    // Every case takes the horizontal value from the measured-offset setting,
                    // while the slope or vertical offset is copied from the model's defined
                    // offset.
                    offsetObject = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset.DoubleValue));
                    break;
                case RoadStakeOffsetType.Slope:
                    offsetObject = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset.DoubleValue));
                    ((SlopeBasedRoadStakeOffsetObject)offsetObject).Slope = ((SlopeBasedRoadStakeOffsetObject)((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset).Slope;
                    break;
                case RoadStakeOffsetType.VOffset:
                    offsetObject = new VOffsetBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Left, StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset.DoubleValue));
                    ((VOffsetBasedRoadStakeOffsetObject)offsetObject).VOffset = ((VOffsetBasedRoadStakeOffsetObject)((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset).VOffset;
                    break;
                // For any other offset type the offset object stays null when it is applied below,
                // while the defined elevation is always kept.
                default:
                    break;
            }
            ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).ApplyOffsetAndElevation(offsetObject, ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedElevation);
        }

        /// <summary>
        /// Task specific custom initialization code
        /// </summary>
        protected override void OnInit()
        {
            // The road is read from the location arguments' ROAD key; the next line dereferences
            // it, so a road must be present.
            this.alignment = this.Args.GetData(RoadStakeLocationWorkflowArgs.kcf[(Int32)RoadStakeLocationWorkflowArgs.StakeRoadKeyNames.ROAD]) as IGCAlignment;
            // Example: an alignment with elevations but no cross-sections gives true; only one
            // with both gives false.
            this.isHalVal = !this.alignment.IsElevationDefined || !this.alignment.IsXSectionDefined;

            // The cross-section is loaded first because LoadRoadObject uses it; if either step
            // fails the task continues with null slopes and possibly no model.
            if (this.LoadXSection() == false || this.LoadRoadObject() == false)
            {
                return;
            }
        }

        /// <summary>
        /// Update the first top controls - this is the road tie type
        /// </summary>
        /// <param name="topControl">The compound control</param>
        /// <param name="UIFactory">The UI factory</param>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Controls are created once and re-added to the compound control on every refresh.
            if (this.cutTieMenu == null)
            {
                this.cutTieMenu = UIFactory.CreateDropDownMenuControl();
                this.cutTieMenu.AddItem(SCS900Strings.Item_KeyInRoadCutTIe);
                this.cutTieMenu.AddItem(SCS900Strings.Item_NoRoadCutTie);
                this.cutTieMenu.TextDisplayPositionType = TextDisplayPositionType.Left;
                this.cutTieMenu.OnSelectedItemChanged += this.OnCutTieTypeChanged;
                // The menu starts on "key in" when a cut slope exists and on "no cut tie"
                // otherwise.
                this.cutTieMenu.SelectedIndex = this.cutSlope != null ? 0 : 1;
            }
            topControl.AddLeftControl(this.cutTieMenu);

            if (this.cutSlopeControl == null)
            {
                // Width and starting value are set only when the control is first created, so
                // later refreshes keep what the user typed.
                this.cutSlopeControl = UIFactory.CreateEnterSlopeControl(false);
                this.cutSlopeControl.AutoWidth = 50;
                // Shows the stored cut slope as is, or 0 when there is none.
                this.cutSlopeControl.Slope = this.cutSlope != null ? this.cutSlope.Slope : 0.0;
            }
            // Visibility follows the menu on every refresh, so the entry appears only for the "key
            // in" item.
            this.cutSlopeControl.Visible = this.cutTieMenu.SelectedIndex == 0 ? true : false;
            topControl.AddRightControl(this.cutSlopeControl);
        }

        /// <summary>
        /// Update the second top control - this is the road fill type
        /// </summary>
        /// <param name="topControl">The compound control</param>
        /// <param name="UIFactory">The UI factory</param>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (this.fillTieMenu == null)
            {
                this.fillTieMenu = UIFactory.CreateDropDownMenuControl();
                this.fillTieMenu.AddItem(SCS900Strings.Item_KeyInRoadFillTie);
                this.fillTieMenu.AddItem(SCS900Strings.Item_NoRoadFillTie);
                this.fillTieMenu.TextDisplayPositionType = TextDisplayPositionType.Left;
                this.fillTieMenu.OnSelectedItemChanged += this.OnFillTieTypeChanged;
                this.fillTieMenu.SelectedIndex = this.fillSlope != null ? 0 : 1;
            }
            topControl.AddLeftControl(this.fillTieMenu);

            if (this.fillSlopeControl == null)
            {
                this.fillSlopeControl = UIFactory.CreateEnterSlopeControl(false);
                this.fillSlopeControl.AutoWidth = 50;
                // Fill slopes are stored as negative values and shown as positive, e.g. a stored
                // -2.0 shows as 2.0; CreateSlope negates it back.
                this.fillSlopeControl.Slope = this.fillSlope != null ? this.fillSlope.Slope * -1.0 : 0.0;
            }
            this.fillSlopeControl.Visible = this.fillTieMenu.SelectedIndex == 0 ? true : false;
            topControl.AddRightControl(this.fillSlopeControl);
        }

        /// <summary>
        /// Update the third top control - this is the direction, shown when no HAL offset is defined
        /// </summary>
        /// <param name="topControl">The compound control</param>
        /// <param name="UIFactory">The UI factory</param>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // The direction control applies only to HAL/VAL catch-point models; in every other
            // case the whole third control is hidden.
            if (this.IsRoadHalValCatchPoint)
            {
                RoadStakeOffsetObject definedOffset = ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset;
                // A non-zero fixed horizontal offset already fixes the side by its sign in
                // GetSlopeDirection, so the direction choice is hidden.
                if (definedOffset != null && (((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset.FixedHorizontalOffset != 0))
                {
                    topControl.Visible = false;
                    return;
                }
                // Label and menu are created once and kept across refreshes.
                if (this.directionLabel == null)
                {
                    this.directionLabel = UIFactory.CreateStaticTextControl();
                    this.directionLabel.HasBorder = false;
                    this.directionLabel.StaticText = SCS900Strings.Lbl_DirectionLeftRight;
                }
                topControl.AddLeftControl(this.directionLabel);

                if (this.directionMenu == null)
                {
                    this.directionMenu = UIFactory.CreateDropDownMenuControl();
                    this.directionMenu.AddItem(SCS900Strings.Left);
                    this.directionMenu.AddItem(SCS900Strings.Right);
                    this.directionMenu.TextDisplayPositionType = TextDisplayPositionType.Top;
                    // Defaults to left; an existing cut slope sets the side first, otherwise the
                    // fill slope does.
                    this.directionMenu.SelectedIndex = 0;
                    this.directionMenu.OnSelectedItemChanged += this.OnDirectionChanged;
                    // Both slopes always share one direction, because every rebuild uses the same
                    // GetSlopeDirection result.
                    if (this.cutSlope != null)
                    {
                        this.directionMenu.SelectedIndex = this.cutSlope.IsLeftDirection() ? 0 : 1;
                    }
                    else if (this.fillSlope != null)
                    {
                        this.directionMenu.SelectedIndex = this.fillSlope.IsLeftDirection() ? 0 : 1;
                    }
                }
                topControl.AddRightControl(this.directionMenu);
            }
            else
            {
                topControl.Visible = false;
                return;
            }
        }

        /// <summary>
        /// Prepares the map prior to the first update
        /// </summary>
        /// <param name="map">The current map</param>
        protected override void OnInitMap(IGCMap map)
        {
            // Only a cross-section map can show the slopes; any other map is left alone.
            IGCXSectionMap xSectionMap = map as IGCXSectionMap;
            if (xSectionMap == null)
            {
                return;
            }

            // The section is set before the objects are added and before the zoom, so the zoom
            // covers the slope graphics.
            xSectionMap.SetXSection(this.xSection);
            this.UpdateXSectionObjects();
            this.CurrentMapControl.Map.ZoomFull();
            // The slope controls exist only after the first two top controls were built, and the
            // link is made only when both are present.
            if (this.cutSlopeControl != null && this.fillSlopeControl != null)
            {
                this.cutSlopeControl.LinkSlopeMethod(this.fillSlopeControl);
                this.fillSlopeControl.LinkSlopeMethod(this.cutSlopeControl);
            }
        }

        /// <summary>
        /// Task specific custom cancel code
        /// </summary>
        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Task specific custom cleanup code
        /// </summary>
        protected override void OnDestroy()
        {
            // Only control references are dropped; the slopes and the model stay on the task.
            this.cutTieMenu = null;
            this.fillTieMenu = null;
            this.cutSlopeControl = null;
            this.fillSlopeControl = null;
            this.directionLabel = null;
            this.directionMenu = null;
        }

        /// <summary>
        /// Task specific action code, allows action if all info is valid
        /// </summary>
        /// <returns>True if allowed to advance</returns>
        protected override Boolean OnAction()
        {

            // With no model there is nothing to store and the task advances anyway.
            if (this.CatchPointModel != null)
            {
                // Both fields are set by OnValidateData and the menu handlers; a model needs at
                // least one tie slope.
                if (this.cutSlope == null && this.fillSlope == null)
                {
                    this.ShowErrorMessage(SCS900Strings.Err_NeedCutAndOrFillSlope);
                    return (false);
                }
                // Stores the model under the same MODEL key LoadRoadCatchPointObject reads, so
                // returning to this task rebuilds from the edited model.
                this.Args.SetData(RoadStakeLocationWorkflowArgs.kcf[(Int32)RoadStakeLocationWorkflowArgs.StakeRoadKeyNames.MODEL], this.CatchPointModel);
            }
            // Also reached when no model was loaded, letting the workflow move on.
            return (true);
        }

        /// <summary>
        /// Sets the location
        /// </summary>
        /// <param name="loc">New location</param>
        /// <param name="handled">Was the location handled</param>
        protected override void OnNewMapPosition(NLLocation loc, ref Boolean handled)
        {
        }

        /// <summary>
        /// Task specific custom arrow key processing -> plus key
        /// </summary>
        /// <param name="e">The key event arguments</param>
        protected override void OnKeyPlus(System.Windows.Forms.KeyEventArgs e)
        {
            // Plus and minus are routed to the right and left buttons, which do nothing but
            // consume the key.
            OnRightButton(e);
        }

        /// <summary>
        /// Task specific custom arrow key processing -> minus key
        /// </summary>
        /// <param name="e">The key event arguments</param>
        protected override void OnKeyMinus(System.Windows.Forms.KeyEventArgs e)
        {
            this.OnLeftButton(e);
        }

        /// <summary>
        /// Task specific - keypad page-left processing
        /// </summary>
        /// <param name="e">The arrow key pressed</param>
        protected override void OnLeftButton(System.Windows.Forms.KeyEventArgs e)
        {
            // Marks the key handled so no default page navigation takes place in this task.
            e.Handled = true;
        }

        /// <summary>
        /// Task specific - keypad page-right processing
        /// </summary>
        /// <param name="e">The arrow key pressed</param>
        protected override void OnRightButton(System.Windows.Forms.KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The Road instance will add its mapobject into this particular mapTempDB.
        /// </summary>
        /// <param name="mapTempDB"></param>
        protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
        {
            // Map objects are added only for catch-point stakeouts that have a model; otherwise
            // the map shows just the section.
            if (this.IsRoadCatchPoint && (this.CatchPointModel != null))
            {
                // Passes no extra argument and false to the model's map-object builder, using the
                // task's current UI factory.
                foreach (IMapObject mapObject in ((BaseRoadStakeObjModel)CatchPointModel).GetXSectionMapObjects(null, this.CurrentUIFactory, false))
                {
                    mapTempDB.AddTempObject(mapObject);
                }
            }
        }

        /// <summary>
        /// Processes the first top control read event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event object</param>
        private void OnCutTieTypeChanged(Object sender, EventArgs e)
        {
            // Index 0 is "key in cut tie"; the slope is rebuilt from the control's current value
            // and the current direction.
            if (this.cutTieMenu.SelectedIndex == 0)
            {
                this.cutSlopeControl.Visible = true;
                this.cutSlope = this.CreateSlope(SlopeType.Cut, this.GetSlopeDirection(), 0);
                // A control still holding the missing-value sentinel means nothing usable was
                // entered, so the cut tie is dropped again and its entry hidden.
                if (this.cutSlopeControl.Slope == UndefinedValue)
                {
                    this.cutSlope = null;
                    this.cutSlopeControl.Visible = false;
                }
            }
            else
            {
                // Choosing "no cut tie" removes the cut slope, so the model keeps only the fill
                // slope, if any.
                this.cutSlope = null;
                this.cutSlopeControl.Visible = false;
            }
            // Pushes the new slope set into the model and redraws the map.
            this.UpdateTieSlopes(0);

            // The refresh is given an array with one top control type, so the menu and entry are
            // redrawn with their new visibility.
            TopControlType[] controlTypes = new TopControlType[1];
            this.RefreshTopControls(controlTypes);
        }

        /// <summary>
        /// Processes the second top control read event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event object</param>
        private void OnFillTieTypeChanged(Object sender, EventArgs e)
        {
            if (this.fillTieMenu.SelectedIndex == 0)
            {
                this.fillSlopeControl.Visible = true;
                // Same flow as the cut handler, rebuilding the fill slope from the negated control
                // value.
                this.fillSlope = this.CreateSlope(SlopeType.Fill, this.GetSlopeDirection(), 0);
                // The sentinel check reads the raw control value before any negation.
                if (this.fillSlopeControl.Slope == UndefinedValue)
                {
                    this.fillSlope = null;
                    this.fillSlopeControl.Visible = false;
                }
            }
            else
            {
                this.fillSlope = null;
                this.fillSlopeControl.Visible = false;
            }
            this.UpdateTieSlopes(0);

            TopControlType[] controlTypes = new TopControlType[1];
            controlTypes[0] = TopControlType.SecondTopControl;
            this.RefreshTopControls(controlTypes);
        }

        /// <summary>
        /// Processes the direction selection change event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event object</param>
        private void OnDirectionChanged(Object sender, EventArgs e)
        {
            // Only slopes that exist are rebuilt, so a missing tie stays missing when the side
            // changes.
            if (this.cutSlope != null)
            {
                this.cutSlope = this.CreateSlope(SlopeType.Cut, this.GetSlopeDirection(), 0);
            }

            if (this.fillSlope != null)
            {
                this.fillSlope = this.CreateSlope(SlopeType.Fill, this.GetSlopeDirection(), 0);
            }

            // Rebuilding the combined slope also renames it after the new side of the cut slope.
            this.UpdateTieSlopes(0);

            TopControlType[] controlTypes = new TopControlType[1];
            controlTypes[0] = TopControlType.ThirdTopControl;
            this.RefreshTopControls(controlTypes);
        }

        /// <summary>
        /// Gets the slope direction from the current form data
        /// </summary>
        private SlopeDirectionType GetSlopeDirection()
        {
            // Precedence: a non-zero fixed offset decides the side first, then the direction menu,
            // then right by default.
            if (this.IsRoadHalValCatchPoint)
            {
                RoadStakeOffsetObject definedOffset = ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset;
                // A zero or missing fixed offset gives no side, so the user's menu choice is used.
                if (definedOffset != null && (((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset.FixedHorizontalOffset != 0))
                {
                    // Example: a fixed offset of 3.5 gives Right and -2.0 gives Left.
                    return (((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).DefinedOffset.FixedHorizontalOffset > 0 ? SlopeDirectionType.Right : SlopeDirectionType.Left);
                }
            }

            // The menu exists only after the third top control was built for a HAL/VAL model.
            if (this.directionMenu != null)
            {
                if (this.directionMenu.SelectedIndex == 0)
                {
                    return (SlopeDirectionType.Left);
                }
                else
                {
                    return (SlopeDirectionType.Right);
                }
            }
            // Reached before the controls are built or when the third control is hidden without a
            // fixed offset, such as during the initial load.
            return (SlopeDirectionType.Right);
        }

        /// <summary>
        /// Creates a cut or fill single node slope with the passed stake number
        /// </summary>
        /// <param name="slopeType">The slope type</param>
        /// <param name="dir">The slope direction</param>
        /// <param name="stakeNumber">The stake number</param>
        /// <returns></returns>
        private SingleNodeXSectionSlope CreateSlope(SlopeType slopeType, SlopeDirectionType dir, Int32 stakeNumber)
        {
            NLLocation stationPoint;
            // The hinge is the station location projected onto the section plane; if it cannot be
            // projected no slope is made, and callers then treat that tie as absent.
            if (!this.xSection.XSectionPlane.MapPointOntoXSection(this.xSection.StationLoc, out stationPoint))
            {
                return null;
            }

            NLSmartString directionText;
            if (dir == SlopeDirectionType.Right)
            {
                directionText = SCS900Strings.Right;
            }
            else
            {
                directionText = SCS900Strings.Left;
            }

            NLSmartString slopeName;
            NLSmartString typeText;
            if (slopeType == SlopeType.Fill)
            {
                typeText = SCS900Strings.Lbl_Fill;
            }
            else
            {
                typeText = SCS900Strings.Lbl_Cut;
            }

            // Combines the direction and cut/fill texts with the template, then wraps them with
            // the stake number; every caller here passes stake number 0.
            slopeName = NLSmartString.FromFixedText(Constants.C_StakeNumberSpaceTemplate, directionText, typeText);
            // The name is only a label; the slope values come from the controls below.
            slopeName = SCS900Strings.Lbl_RoadwayTieFormat(NLSmartString.From(stakeNumber), slopeName);

            SingleNodeXSectionSlope slope;
            if (slopeType == SlopeType.Cut)
            {
                // Uses the cut control value as entered, or 1.0 before the control exists.
                slope = new SingleNodeXSectionSlope(slopeName, new HingePoint(stationPoint), this.cutSlopeControl != null ? this.cutSlopeControl.Slope : 1.0, slopeType, dir);
            }
            else
            {
                // Negates the positive fill value from the control, e.g. 2.0 becomes -2.0, or uses
                // -1.0 before the control exists.
                slope = new SingleNodeXSectionSlope(slopeName, new HingePoint(stationPoint), this.fillSlopeControl != null ? this.fillSlopeControl.Slope * -1 : -1.0, slopeType, dir);
            }
            return (slope);
        }

        /// <summary>
        /// Creates a cut fill slope for existing tie slopes. Updates the road object with this info.
        /// </summary>
        /// <param name="stakeNumber">The stake number</param>
        private void UpdateTieSlopes(Int32 stakeNumber)
        {
            CutFillXSectionSlope cutFillSlope = default(CutFillXSectionSlope);

            // Only an exact HAL/VAL model accepts slope changes; for any other model the map is
            // still refreshed below.
            if (this.CatchPointModel != null
                && this.CatchPointModel.GetType() == typeof(RoadStakeHalValCatchPointObjModel))
            {
                // With both ties set they are merged into one combined slope that takes its hinge,
                // direction and name side from the cut slope.
                if (this.cutSlope != null && this.fillSlope != null)
                {
                    NLSmartString slopeName = SCS900Strings.Lbl_RoadwayTiesFormat(NLSmartString.From(stakeNumber),
                                                                                  (this.cutSlope.IsLeftDirection()
                                                                                   ? SCS900Strings.Left
                                                                                   : SCS900Strings.Right));

                    // The constructor takes the fill slope first and the cut slope second.
                    cutFillSlope = new CutFillXSectionSlope(this.fillSlope, this.cutSlope, slopeName, this.cutSlope.HingePoint, this.cutSlope.SlopeDirection);
                    ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).ModifySlope(cutFillSlope);
                }
                else if (this.cutSlope != null)
                {
                    ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).ModifySlope(this.cutSlope);
                }
                else if (this.fillSlope != null)
                {
                    ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).ModifySlope(this.fillSlope);
                }
                else
                {
                    ((RoadStakeHalValCatchPointObjModel)this.CatchPointModel).ModifySlope(null);
                }
            }
            // Runs on every path so the map always shows the current slopes.
            this.UpdateXSectionObjects();
        }

        /// <summary>
        /// Task specific data validation code
        /// </summary>
        /// <param name="errorMsg">The error message</param>
        /// <returns>True if validation passed</returns>
        protected override Boolean OnValidateData(out NLSmartString errorMsg)
        {
            // Base validation runs first and its message is returned unchanged on failure.
            if (!base.OnValidateData(out errorMsg))
            {
                return (false);
            }

            // Each tie set to "key in" must pass the control's recalculation before its slope is
            // rebuilt; a failure stops validation with a generic invalid-value message.
            int cutSelection = this.cutTieMenu.SelectedIndex;
            if (cutSelection == 0)
            {
                // Validation rebuilds the cut slope from the control's final value instead of
                // relying on the change handler.
                if (!this.cutSlopeControl.RecalculateSlopeForTies())
                {
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return (false);
                }
                // If the station point cannot be projected the slope is null here even though
                // validation passes, which OnAction then sees as a missing tie.
                this.cutSlope = this.CreateSlope(SlopeType.Cut, this.GetSlopeDirection(), 0);
            }
            else
            {
                this.cutSlope = null;
            }

            // The fill tie follows the same rules as the cut tie.
            if (this.fillTieMenu.SelectedIndex == 0)
            {
                if (!this.fillSlopeControl.RecalculateSlopeForTies())
                {
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return (false);
                }
                this.fillSlope = this.CreateSlope(SlopeType.Fill, this.GetSlopeDirection(), 0);
            }
            else
            {
                this.fillSlope = null;
            }

            // he may be changing the direction without keying one in
            this.UpdateTieSlopes(0);

            // Slope fields and the model are now up to date for OnAction's check that at least one
            // tie exists.
            return (true);
        }
    }
}
