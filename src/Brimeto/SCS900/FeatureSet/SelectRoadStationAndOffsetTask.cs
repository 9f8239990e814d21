/*
 * Lets the user pick a station and horizontal offset on a road alignment and choose how the target
 * elevation is found, then turns those choices into a stakeout surface model or catch-point model
 * stored in the workflow args. The second and third top bar rows take one of three layouts, chosen
 * by whether the alignment has cross-sections, has only elevation, or has neither. Two mode
 * fields, m_RoadElevSelectType and m_roadOffsetOptCtrl, are seeded in OnInit from the params and
 * changed by the drop-downs. Layout visibility, validation and model building all read them.
 * OnValidateData copies the control text into the params, and OnAction then converts the params
 * into elevation and offset objects and builds the model. When the UI is hidden, OnAction instead
 * rebuilds the saved model against the stored cross-section.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;
using StakeRoadObjType = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjType;
using StakeRoadDiscoverOp = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadDiscoverOp;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Adds offset entry and an elevation or vertical-offset choice to the base station selection
    /// task, drawing both in the plan view.
    /// </summary>
    public class SelectRoadStationAndOffsetTask : SelectRoadStationTask
    {
        //=====================================================================
        private IGCEditableTextControl m_offsetCtrl;            //Editable offset text box
        private IGCEditableTextControl m_elevCtrl;              //Editable elevation text box
        private IGCEditableTextControl m_vOffsetCtrl;           //Editable vertical offset text box
        private IGCDropDownMenuControl m_elevOptCtrl;           //DropDownMenu of elevation options
        private IGCDropDownMenuControl m_offsetTypeCtrl;        //DropDownMenu of offset types
        private IGCEnterSlopeControl m_slopeCtrl;               //Select a slope 
        private IGCStaticTextControl m_staticElevLabel;         //Static elevation text
        /// <summary>
        /// For each offset mode only one of the three offset fields below is meant to be used.
        /// RecalculateRoadObjects fills the one that matches roadOffsetOptCtrl, and the model
        /// builders pick by the same mode.
        /// </summary>
        private RoadElevationObject m_roadSelectedElevation;            //Selected elevation
        private RoadStakeOffsetObject m_roadSelectedOffset;             //Selected offset 
        private SlopeBasedRoadStakeOffsetObject m_roadSelectedSlopeBasedOffset;  //Selected offset of slope type
        private VOffsetBasedRoadStakeOffsetObject m_roadSelectedVOffsetBasedOffset;  //Selected offset of vertical offset type
        /// <summary>
        /// Its integer value doubles as the index into m_elevOptCtrl. RefreshElevationControls
        /// casts SelectedIndex to it and UpdateCutFillControls casts it back, so the item order
        /// (road elevation, then custom) has to match the enum values.
        /// </summary>
        private OutcomeDefinitions.Outcome m_RoadElevSelectType;   //Currently selected road elevation computation option
        /// <summary>
        /// In the elevation-defined layout this is cast straight to and from the drop-down index.
        /// The items Elevation, VOffset, DefineGrade and Ignore must therefore sit at the values of
        /// ELEV, OFFSET_V, SLOPE and IGNORE. The no-elevation layout maps only index 0 to ELEV and
        /// every other index to IGNORE.
        /// </summary>
        private ModeDefinitions.Mode2 m_roadOffsetOptCtrl;        //Currently selected road offset computation option

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectRoadStationAndOffsetTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// The first row holds the station, plus the offset in landscape. The second and third rows
        /// hold the offset and the elevation controls, stacked differently by orientation.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 3; }
        }

        #region Workflow params.

        /// <summary>
        /// The currently selected road elevation option which is used to recompute the elevation based on different options.
        /// </summary>
        private OutcomeDefinitions.Outcome roadElevSelectType
        {
            get { return m_RoadElevSelectType; }
            set
            {
                // RefreshElevationControls assigns this on every call, so the early return keeps
                // an unchanged choice from recomputing the elevation and refreshing the bar.
                if (m_RoadElevSelectType == value)
                    return;
                m_RoadElevSelectType = value;

                // Switching back to calculated elevation discards any typed value. The elevation
                // is recomputed from the cross-section at the current station and offset, and the
                // entered flag is cleared.
                if (m_RoadElevSelectType == OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION)
                {
                    double elevation;
                    // The field was already updated above, so GetRoadElevation sees the calculated
                    // mode and does not return the missing value.
                    GetRoadElevation(m_stationPoint, WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue, out elevation);
                    SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, elevation);
                    SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, false);
                }

                // Only the second row's visibility depends on the mode, and the controls are
                // toggled rather than rebuilt.
                RefreshTopBarControls(TopControlType.Second);
            }
        }


        /// <summary>
        /// The currently selected road offset option which is used to recompute the offset based on different offset options.
        /// </summary>
        private ModeDefinitions.Mode2 roadOffsetOptCtrl
        {
            get { return m_roadOffsetOptCtrl; }
            set
            {
                // Equal values return early, so re-selecting the same drop-down item causes no
                // refresh.
                if (m_roadOffsetOptCtrl == value)
                    return;

                m_roadOffsetOptCtrl = value;

                RefreshTopBarControls(TopControlType.Second);
            }
        }

        #endregion

        #region Auto update top bar controls

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateFirstTopControl(topControl, UIFactory);
            // Portrait uses the full station label and moves the offset box to the second row.
            if (UIFactory.IsPortrait)
            {
                m_stationCtrl.LabelText = SCS900Strings.Lbl_Station;
                return;
            }
            m_stationCtrl.LabelText = SCS900Strings.Lbl_Station_Abbr;
            // Created once and reused across refreshes. OnValidateData and OnNewMapPosition read
            // this same instance.
            if (m_offsetCtrl == null)
            {
                m_offsetCtrl = UIFactory.CreateEditableTextControl(true);
                m_offsetCtrl.LabelText = SCS900Strings.Lbl_Offset_Abbr;
                m_offsetCtrl.LeftAlignBox = true;
            }
            // The text is re-read from the offset param on each rebuild, so a map tap or a
            // validated entry shows up here.
            m_offsetCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.ValueWithUnit;
            topControl.AddRightControl(m_offsetCtrl);
        }

        /// <summary>
        /// The third row adds content only in portrait, where the cut/fill controls move down to
        /// make room for the offset box in the second row.
        /// </summary>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateThirdTopControl(topControl, UIFactory);
            if (UIFactory.IsPortrait)
            {
                //We do these stacked in the third control if the screen is narrow.
                UpdateCutFillControls(topControl, UIFactory);
            }
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // In portrait the offset box is created here when the first row did not create it,
            // with the full rather than abbreviated label.
            if (UIFactory.IsPortrait)
            {
                //We do these stacked in the second control if the screen is narrow.
                if (m_offsetCtrl == null)
                {
                    m_offsetCtrl = UIFactory.CreateEditableTextControl(true);
                    m_offsetCtrl.LabelText = SCS900Strings.Lbl_Offset;
                }
                m_offsetCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.ValueWithUnit;
                topControl.AddRightControl(m_offsetCtrl);
            }
            else 
            {
                UpdateCutFillControls(topControl, UIFactory);
            }

            // Runs after the row is built so the calculated elevation label matches the current
            // station and offset. It returns at once when there is no cross-section drop-down.
            RefreshElevationControls();
        }

        /// <summary>
        /// Syncs the elevation mode from the cross-section drop-down and, in calculated mode,
        /// recomputes and displays the elevation. It also handles that drop-down's change event.
        /// </summary>
        protected override void RefreshElevationControls()
        {
            if (m_elevOptCtrl == null)
                return;

            // Assigning through the property recomputes the elevation and refreshes visibility
            // only when the choice actually changed.
            roadElevSelectType = (OutcomeDefinitions.Outcome)m_elevOptCtrl.SelectedIndex;
            // In custom mode the typed value is kept, and OnValidateData stores it.
            if (roadElevSelectType != OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION)
                return;

            double elevation;
            GetRoadElevation(m_stationPoint, WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue, out elevation);
            SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, elevation);
            SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, false);
            // m_staticElevLabel is created in the same branch as m_elevOptCtrl, so it exists
            // whenever this line is reached. The label is written through the formatter here but
            // with ValueWithUnit when the row is built.
            m_staticElevLabel.StaticText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.ToString(elevation);
        }
        
        /// <summary>
        /// Builds the elevation part of a top bar row in one of three layouts, keyed on whether the
        /// alignment has cross-sections, elevation only, or neither. Every control is created
        /// lazily and only its value and visibility are refreshed afterwards.
        /// </summary>
        private void UpdateCutFillControls(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Cross-section layout: a choice between road elevation and custom elevation, with a
            // read-only label for the first and an edit box for the second.
            if (m_alignment.IsXSectionDefined)
            {
                //Either use the road elevation or a custom elevation.
                if (m_elevOptCtrl == null)
                {
                    m_elevOptCtrl = UIFactory.CreateDropDownMenuControl();
                    m_elevOptCtrl.AddItem(SCS900Strings.Lbl_RoadElev);
                    m_elevOptCtrl.AddItem(SCS900Strings.Lbl_CustomElev);
                    m_elevOptCtrl.TextDisplayPositionType = TextDisplayPositionType.RIGHT;
                    m_elevOptCtrl.OnSelectedItemChanged += OnSelectedItemChanged_RoadElevOption;
                }
                // Restores the index from the mode field so a rebuilt drop-down shows the current
                // choice.
                m_elevOptCtrl.SelectedIndex = (int)m_RoadElevSelectType;
                topControl.AddLeftControl(m_elevOptCtrl);

                if (m_staticElevLabel == null)
                {
                    m_staticElevLabel = UIFactory.CreateStaticTextControl();
                    m_staticElevLabel.HasBorder = false;
                }
                m_staticElevLabel.StaticText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.ValueWithUnit;
                topControl.AddRightControl(m_staticElevLabel);

                if (m_elevCtrl == null)
                {
                    m_elevCtrl = UIFactory.CreateEditableTextControl(true);
                    m_elevCtrl.LeftAlignBox = true;
                }
                m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.ValueWithUnit;
                topControl.AddRightControl(m_elevCtrl);

                // Both controls are added to the row, and only the one matching the mode is shown.
                // RefreshTopBarControls repeats this rule.
                m_staticElevLabel.Visible = m_RoadElevSelectType == OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION;
                m_elevCtrl.Visible = m_RoadElevSelectType == OutcomeDefinitions.Outcome.USE_CUSTOM_ELEVATION;
                return;
            }

            // Neither cross-sections nor elevation on the alignment: the elevation can only be
            // typed, or ignored for a surface target.
            if (!m_alignment.IsElevationDefined)
            {
                if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
                {
                    if (m_offsetTypeCtrl == null)
                    {
                        m_offsetTypeCtrl = UIFactory.CreateDropDownMenuControl();
                        m_offsetTypeCtrl.AddItem(SCS900Strings.Lbl_Elevation);
                        m_offsetTypeCtrl.AddItem(SCS900Strings.Item_Ignore);
                        m_offsetTypeCtrl.TextDisplayPositionType = TextDisplayPositionType.RIGHT;
                        m_offsetTypeCtrl.OnSelectedItemChanged += OnSelectedItemChanged_RoadOffsetType;
                    }
                    // The drop-down has just two items, so IGNORE maps to index 1 and any other
                    // mode to index 0.
                    m_offsetTypeCtrl.SelectedIndex = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.IGNORE ? 1 : 0;
                    topControl.AddLeftControl(m_offsetTypeCtrl);

                    if (m_elevCtrl == null)
                    {
                        m_elevCtrl = UIFactory.CreateEditableTextControl(true);
                        m_elevCtrl.LeftAlignBox = true;
                    }

                    // With no elevation value the box shows zero through the param's formatter
                    // instead of an empty or missing entry.
                    if (!WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Value.IsEmpty())
                        m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.ValueWithUnit;
                    else
                        m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.ToString(0);
                    topControl.AddRightControl(m_elevCtrl);

                    if (m_staticElevLabel == null)
                    {
                        m_staticElevLabel = UIFactory.CreateStaticTextControl();
                        m_staticElevLabel.HasBorder = false;
                        // The missing-value text is set only on creation. It stands in for the
                        // elevation while Ignore is selected.
                        m_staticElevLabel.StaticText = NLConstants.NL_MISSING_SMARTSTRING;
                    }
                    topControl.AddRightControl(m_staticElevLabel);

                    m_elevCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.ELEV;
                    // The label shows whenever the mode is not ELEV, which in this two-item layout
                    // means IGNORE.
                    m_staticElevLabel.Visible = m_roadOffsetOptCtrl != ModeDefinitions.Mode2.ELEV;
                    return;
                }

                // Non-surface target without elevation: a fixed Elevation label and an edit box,
                // with no choice to make.
                if (m_staticElevLabel == null)
                {
                    m_staticElevLabel = UIFactory.CreateStaticTextControl();
                    m_staticElevLabel.HasBorder = false;
                    m_staticElevLabel.StaticText = SCS900Strings.Lbl_Elevation;
                }
                topControl.AddLeftControl(m_staticElevLabel);

                if (m_elevCtrl == null)
                {
                    m_elevCtrl = UIFactory.CreateEditableTextControl(true);
                    m_elevCtrl.LeftAlignBox = true;
                }
                if (!WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Value.IsEmpty())
                    m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.ValueWithUnit;
                else
                    m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.ToString(0);
                topControl.AddRightControl(m_elevCtrl);
                return;
            }

            // Elevation-defined layout: the elevation can be typed, derived from a vertical
            // offset, or derived from a grade, with Ignore added for surface targets.
            if (m_offsetTypeCtrl == null)
            {
                m_offsetTypeCtrl = UIFactory.CreateDropDownMenuControl();
                m_offsetTypeCtrl.AddItem(SCS900Strings.Lbl_Elevation);
                m_offsetTypeCtrl.AddItem(SCS900Strings.Lbl_VOffset);
                m_offsetTypeCtrl.AddItem(SCS900Strings.Lbl_DefineGrade);
                // The fourth item exists only for surface targets, so IGNORE can be selected only
                // for surfaces.
                if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
                    m_offsetTypeCtrl.AddItem(SCS900Strings.Item_Ignore);
                m_offsetTypeCtrl.TextDisplayPositionType = TextDisplayPositionType.RIGHT;
                m_offsetTypeCtrl.OnSelectedItemChanged += OnSelectedItemChanged_RoadOffsetType;
            }

            // A direct cast, relying on the item order matching the Mode2 values.
            m_offsetTypeCtrl.SelectedIndex = (int)m_roadOffsetOptCtrl;
            topControl.AddLeftControl(m_offsetTypeCtrl);

            if (m_elevCtrl == null)
            {
                m_elevCtrl = UIFactory.CreateEditableTextControl(true);
                m_elevCtrl.LeftAlignBox = true;
            }
            m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.ValueWithUnit;
            topControl.AddRightControl(m_elevCtrl);

            if (m_vOffsetCtrl == null)
            {
                m_vOffsetCtrl = UIFactory.CreateEditableTextControl(true);
                m_vOffsetCtrl.LeftAlignBox = true;
            }
            m_vOffsetCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.ValueWithUnit;
            topControl.AddRightControl(m_vOffsetCtrl);

            if (m_slopeCtrl == null)
            {
                m_slopeCtrl = UIFactory.CreateEnterSlopeControl(true);
                m_slopeCtrl.AutoWidth = 50;
            }
            // The slope is shown only when OnInit shared a slope-based offset. Otherwise the
            // control keeps whatever slope it already holds.
            if (m_roadSelectedSlopeBasedOffset != null)
                m_slopeCtrl.Slope = m_roadSelectedSlopeBasedOffset.Slope;
            topControl.AddRightControl(m_slopeCtrl);

            if (m_staticElevLabel == null)
            {
                m_staticElevLabel = UIFactory.CreateStaticTextControl();
                m_staticElevLabel.HasBorder = false;
                m_staticElevLabel.StaticText = NLConstants.NL_MISSING_SMARTSTRING;
            }
            topControl.AddRightControl(m_staticElevLabel);

            m_elevCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.ELEV;
            m_vOffsetCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.OFFSET_V;
            m_slopeCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.SLOPE;
            // The missing-elevation label is shown only for Ignore on a surface target.
            m_staticElevLabel.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.IGNORE &&
                (StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE;
        }

        /// <summary>
        /// Re-applies the second row's visibility rules without rebuilding it, then hands all
        /// requested rows to the base refresh. These rules must stay in step with
        /// UpdateCutFillControls. The controls are used without null checks, and within this class
        /// it is reached only through the mode setters, after the drop-downs and their sibling
        /// controls exist.
        /// </summary>
        protected void RefreshTopBarControls(params TopControlType[] topControlTypes)
        {
            foreach (TopControlType controlType in topControlTypes)
            {
                // Only the second row carries mode-dependent controls. Other row types get only
                // the base refresh.
                if (controlType != TopControlType.Second)
                    continue;

                if (m_alignment.IsXSectionDefined)
                {
                    m_staticElevLabel.Visible = m_RoadElevSelectType == OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION;
                    m_elevCtrl.Visible = m_RoadElevSelectType == OutcomeDefinitions.Outcome.USE_CUSTOM_ELEVATION;
                }
                else if (m_alignment.IsElevationDefined)
                {
                    m_elevCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.ELEV;
                    m_vOffsetCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.OFFSET_V;
                    m_slopeCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.SLOPE;
                    m_staticElevLabel.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.IGNORE &&
                        (StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE;
                }
                else if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
                {
                    m_elevCtrl.Visible = m_roadOffsetOptCtrl == ModeDefinitions.Mode2.ELEV;
                    m_staticElevLabel.Visible = m_roadOffsetOptCtrl != ModeDefinitions.Mode2.ELEV;
                }
            }
            base.RefreshTopControls(topControlTypes);
        }
        #endregion

        #region Overrides

        protected internal override IGCXSection CreateXSection(IGCAlignment alignment, StationPoint staPoint)
        {
            IGCXSection xSect;
            // With alignment elevation, the section is cut at the station point as-is.
            if (alignment.IsElevationDefined)
            {
                xSect = alignment.GetXSection(staPoint);
            }
            else
            {
                // Without alignment elevation, the point's height comes from the selected
                // elevation param, so the section follows the user's elevation.
                NLLocation loc = new NLLocation(staPoint.Point.x, staPoint.Point.y, WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue);
                xSect = alignment.GetXSection(new StationPoint(loc, staPoint.Station));
            }

            // A nonzero subgrade replaces the section with a grade-offset copy. Offset type 0
            // gives EXTERNAL and any other value INTERNAL, so a subgrade of 0.3 with type 0
            // creates an EXTERNAL offset of 0.3.
            if (xSect != null && WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue != 0.0)
            {
                double offset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                ShapeOffsetType offsetDir = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == 0 ? ShapeOffsetType.EXTERNAL : ShapeOffsetType.INTERNAL;
                xSect = xSect.CreateGradeOffsetXSection(offset, offsetDir);
            }
            return xSect;
        }

        protected override void OnInit()
        {
            base.OnInit();

            RoadStakeOffsetObject offset;
            RoadElevationObject elev;
            // A false result means a NONE target or catch points on a cross-section alignment.
            // Both mode fields then keep their default values.
            var b = ShareRoadObject(out offset, out elev);
            if(!b) return;
            if (offset != null)
            {
                // The offset type decides which offset field is filled and which mode the
                // drop-down starts in. The surface case at the end of this method can still switch
                // the mode to IGNORE.
                switch (offset.OffsetType)
                {
                    case RoadStakeOffsetType.HOR:
                        m_roadSelectedOffset = offset;
                        m_roadOffsetOptCtrl = ModeDefinitions.Mode2.ELEV; //Default offset computation option.
                        break;
                    case RoadStakeOffsetType.SLOPE:
                        m_roadSelectedSlopeBasedOffset = offset as SlopeBasedRoadStakeOffsetObject;
                        m_roadOffsetOptCtrl = ModeDefinitions.Mode2.SLOPE;
                        break;
                    case RoadStakeOffsetType.OFFSETV:
                        m_roadSelectedVOffsetBasedOffset = offset as VOffsetBasedRoadStakeOffsetObject;
                        m_roadOffsetOptCtrl = ModeDefinitions.Mode2.OFFSET_V;
                        break;
                }
            }
            // No elevation object was shared, for example ELEV without an entered elevation,
            // SLOPE, or OFFSET_V. The elevation is seeded from the station point's z if it is 3D,
            // otherwise set to the missing value, and the elevation mode is left as it was.
            if (elev == null)
            {
                SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation,
                    m_stationPoint.Point.Is3d() ? m_stationPoint.Point.z : NLConstants.MissingValue);
                return;
            }

            m_roadSelectedElevation = elev;

            // An elevation that was not entered is treated as calculated.
            if (!m_roadSelectedElevation.Entered)
            {
                IGCXSection xSect = CreateXSection(m_alignment, m_stationPoint);
                if (xSect != null)
                {
                    // When the section has no 3D point at the selected offset, the elevation is
                    // cleared to missing and the object rebuilt from that value.
                    if (!xSect.GetOffsetLoc(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue).Is3d())
                    {
                        SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, NLConstants.MissingValue);
                        m_roadSelectedElevation = new RoadElevationObject(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue, false);
                    }
                }
                m_RoadElevSelectType = OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION;
                return;
            }

            // An entered elevation means custom mode.
            m_RoadElevSelectType = OutcomeDefinitions.Outcome.USE_CUSTOM_ELEVATION;
            // Recognises the object NetCreateElevestructRoadObject builds for IGNORE on a surface,
            // an entered missing elevation, and restores the IGNORE mode from it.
            if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE
                && m_roadSelectedElevation.Elevation == NLConstants.MissingValue)
            {
                m_roadOffsetOptCtrl = ModeDefinitions.Mode2.IGNORE;
            }
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
        }

        /// <summary>
        /// Projects a map tap onto the alignment to get the station and offset. If projection fails
        /// it returns and leaves handled unchanged.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            StationPoint stationPoint;
            double offset;
            if (!m_alignment.GetStationOffsetOfPoint(loc, out stationPoint, out offset, false))
                return;

            m_stationPoint = stationPoint;
            SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, m_stationPoint.Station);
            SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset, offset);
            // m_offsetCtrl is used without a check, so the top bar must already have been built.
            m_stationCtrl.CurrentStation = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Value;
            m_offsetCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.ValueWithUnit;

            // In calculated mode on a cross-section alignment, the elevation follows the tapped
            // position. The outer check also guards the label update, which GetRoadElevation alone
            // would not.
            if (m_alignment.IsXSectionDefined && roadElevSelectType == OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION)
            {
                double elevation;
                GetRoadElevation(stationPoint, offset, out elevation);
                SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, elevation);
                SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, false);
                m_staticElevLabel.StaticText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.ToString(elevation);
            }
            UpdatePlanObjects();
            // Marks the tap as consumed by this task.
            handled = true;
        }

        /// <summary>
        /// A station change keeps the current offset param and recomputes the calculated elevation
        /// with it.
        /// </summary>
        protected override void OnNewStationPoint(StationPoint point)
        {
            m_stationPoint = point;
            SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, m_stationPoint.Station);
            m_stationCtrl.CurrentStation = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Value;

            if (m_alignment.IsXSectionDefined && roadElevSelectType == OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION)
            {
                double elevation;
                GetRoadElevation(point, WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue, out elevation);
                SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, elevation);
                SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, false);
                m_staticElevLabel.StaticText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.ToString(elevation);
            }
            UpdatePlanObjects();
        }

        /// <summary>
        /// Draws the selected cross-section and a marker for the selected point. It returns without
        /// drawing when no station point exists yet.
        /// </summary>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            if (m_stationPoint == null)
                return;

            UpdateSelectedCrossSectionPlanObject(mapTempDB);

            NLLocation offsetLoc;
            double direction;
            // The call at offset 0.0 serves only to get the direction at the station. The marker
            // is then moved in 2D by the offset along that direction, so an offset of 5.0 places
            // it 5.0 units from the alignment point, joined to it by a line.
            if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue != 0.0
                && m_alignment.GetOffsetLoc(m_stationPoint, 0.0, out offsetLoc, out direction))
            {
                offsetLoc = m_stationPoint.Point.Traverse2D(direction, WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue);
                AddSelectedPointToMap(offsetLoc, Color.LightGreen, mapTempDB);
                SCS900Polyline offsetLine = new SCS900Polyline();
                offsetLine.AddSegment(new NLLineSegment(m_stationPoint.Point, offsetLoc, false, 0.0, 0.0));
                AddSelectedLineToMap(offsetLine, Color.LightGreen, mapTempDB);
                return;
            }
            // A zero offset, or no direction from the alignment, puts the marker on the alignment
            // point itself.
            AddSelectedPointToMap(m_stationPoint.Point, Color.LightGreen, mapTempDB);
        }

        #endregion

        #region Helper functions

        /// <summary>Construct the offset and elevation objects of the road object to be discovered using the param data.</summary>
        private bool ShareRoadObject(out RoadStakeOffsetObject offset, out RoadElevationObject elev)
        {
            offset = null;
            elev = null;

            StakeRoadObjType targetObjType = (StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName));
            if (targetObjType == StakeRoadObjType.NONE)
                return false;

            if (targetObjType == StakeRoadObjType.CATCH_POINTS && this.m_alignment.IsXSectionDefined)
                return false;

            // Catch points get no elevation object in IGNORE mode. See below.
            NetCreateElevestructRoadObject(out offset, out elev, targetObjType == StakeRoadObjType.CATCH_POINTS);
            return true;
        }

        /// <summary>
        /// Rebuilds the offset and elevation objects from the params OnValidateData stored, keyed
        /// by the saved elevation option. SLOPE and OFFSET_V carry their value on the offset object
        /// and get no elevation object. A mode outside the four cases leaves both outputs null.
        /// </summary>
        private void NetCreateElevestructRoadObject(out RoadStakeOffsetObject offset, out RoadElevationObject elevObj, bool isCatchPoint)
        {
            offset = null;
            elevObj = null;

            double userOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue;
            ModeDefinitions.Mode2 offsetOption = (ModeDefinitions.Mode2)WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption.IntValue;

            switch (offsetOption)
            {
                case ModeDefinitions.Mode2.ELEV:
                    offset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, userOffset));
                    // ELEV yields an elevation object only if the elevation was marked entered.
                    // Otherwise OnInit seeds the elevation from the station point.
                    if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered.BoolValue)
                        elevObj = new RoadElevationObject(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue, true);
                    break;
                case ModeDefinitions.Mode2.SLOPE:
                    offset = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, userOffset));
                    ((SlopeBasedRoadStakeOffsetObject)offset).Slope = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedSlope.DoubleValue;
                    break;
                case ModeDefinitions.Mode2.OFFSET_V:
                    offset = new VOffsetBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, userOffset));
                    ((VOffsetBasedRoadStakeOffsetObject)offset).VOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.DoubleValue;
                    break;
                // IGNORE yields an entered missing elevation for surfaces, the marker OnInit looks
                // for. For catch points it yields no elevation object.
                case ModeDefinitions.Mode2.IGNORE:
                    offset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, userOffset));
                    if (!isCatchPoint)
                        elevObj = new RoadElevationObject(NLConstants.MissingValue, true);
                    break;
            }
        }//End Method NetCreateElevestructRoadObject

        /// <summary>
        /// Converts the current params and modes into the elevation and offset objects the model
        /// builders consume. OnAction calls it after storing the cross-section.
        /// </summary>
        private void RecalculateRoadObjects()
        {
            double offset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.DoubleValue;
            double elevation = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue;

            if (this.m_alignment.IsXSectionDefined)
            {
                // On cross-section alignments the entered flag follows the custom or calculated
                // choice.
                m_roadSelectedElevation = roadElevSelectType == OutcomeDefinitions.Outcome.USE_CUSTOM_ELEVATION
                    ? new RoadElevationObject(elevation, true)
                    : new RoadElevationObject(elevation, false);
                m_roadSelectedOffset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, offset));
                return;
            }

            // Without alignment elevation the elevation is always user-supplied, so it is marked
            // entered.
            if (!this.m_alignment.IsElevationDefined)
            {
                m_roadSelectedElevation = new RoadElevationObject(elevation, true);
                m_roadSelectedOffset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, offset));
                return;
            }

            switch (roadOffsetOptCtrl)
            {
                case ModeDefinitions.Mode2.ELEV:
                    m_roadSelectedElevation = new RoadElevationObject(elevation, true);
                    m_roadSelectedOffset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, offset));
                    break;
                // Keeps a previous elevation value but marks it not entered. With none, it uses an
                // entered missing value.
                case ModeDefinitions.Mode2.OFFSET_V:
                    if (m_roadSelectedElevation != null)
                        m_roadSelectedElevation = new RoadElevationObject(m_roadSelectedElevation.Elevation, false);
                    else
                        m_roadSelectedElevation = new RoadElevationObject(NLConstants.MissingValue, true);
                    m_roadSelectedVOffsetBasedOffset = new VOffsetBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, offset));
                    m_roadSelectedVOffsetBasedOffset.VOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.DoubleValue;
                    break;
                case ModeDefinitions.Mode2.SLOPE:
                    if (m_roadSelectedElevation != null)
                        m_roadSelectedElevation = new RoadElevationObject(m_roadSelectedElevation.Elevation, false);
                    else
                        m_roadSelectedElevation = new RoadElevationObject(NLConstants.MissingValue, true);
                    m_roadSelectedSlopeBasedOffset = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, offset));
                    // The slope comes from the control rather than the param. This switch is
                    // reached only for the elevation-defined layout, which is where m_slopeCtrl is
                    // built.
                    m_roadSelectedSlopeBasedOffset.Slope = m_slopeCtrl.Slope;
                    break;
                // For non-surface targets IGNORE changes nothing, and earlier objects are kept.
                case ModeDefinitions.Mode2.IGNORE:
                    if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
                    {
                        m_roadSelectedElevation = new RoadElevationObject(NLConstants.MissingValue, true);
                        m_roadSelectedOffset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.HORIZONTAL, offset));
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the missing value unless the alignment has cross-sections, the mode is
        /// calculated, and a section can be built. Otherwise it returns the z of the section's
        /// location at the given offset.
        /// </summary>
        private void GetRoadElevation(StationPoint stationPoint, double offset, out double elevation)
        {
            elevation = NLConstants.MissingValue;
            if (!this.m_alignment.IsXSectionDefined || roadElevSelectType != OutcomeDefinitions.Outcome.USE_CALCULATED_ELEVATION)
                return;

            // Goes through CreateXSection, so any subgrade offset applies to the computed
            // elevation as well.
            IGCXSection xSect = this.CreateXSection(m_alignment, stationPoint);
            if (xSect != null)
            {
                NLLocation loc = xSect.GetOffsetLoc(offset);
                elevation = loc.z;
            }
        }

        private void OnSelectedItemChanged_RoadOffsetType(object sender, EventArgs e)
        {
            // The no-elevation drop-down has only Elevation and Ignore, so index 0 is ELEV and
            // every other index is IGNORE.
            if (!m_alignment.IsElevationDefined)
            {
                this.roadOffsetOptCtrl = this.m_offsetTypeCtrl.SelectedIndex == 0 ? ModeDefinitions.Mode2.ELEV : ModeDefinitions.Mode2.IGNORE;
                return;
            }
            // Assigning through the property refreshes the second row's visibility.
            this.roadOffsetOptCtrl = (ModeDefinitions.Mode2)this.m_offsetTypeCtrl.SelectedIndex;
        }

        /// <summary>
        /// Re-syncs the elevation mode from the drop-down and recomputes the calculated elevation.
        /// </summary>
        private void OnSelectedItemChanged_RoadElevOption(object sender, EventArgs e) { this.RefreshElevationControls(); }

        #endregion

        #region Mandatory framework methods

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // The offset is parsed and stored before the base check, so base validation and
            // everything after it see the typed offset.
            double entryOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset.Formatter.FromString(m_offsetCtrl.ValueText.ToString());
            SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset, entryOffset);

            if (!base.OnValidateData(out errorMsg))
            {
                return false;
            }

            // Cross-section alignments only take an elevation when custom mode is selected, and an
            // empty box is rejected with focus returned to it.
            if (m_alignment.IsXSectionDefined)
            {
                if (roadElevSelectType == OutcomeDefinitions.Outcome.USE_CUSTOM_ELEVATION)
                {
                    if (!(m_elevCtrl.ValueText.IsEmpty()))
                    {
                        double entryElev = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.FromString(m_elevCtrl.ValueText.ToString());
                        SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, entryElev);
                    }
                    else
                    {
                        errorMsg = SCS900Strings.Err_NotAValidValue;
                        m_elevCtrl.Focus();
                        return false;
                    }
                }
                // The entered flag mirrors the custom choice, and the elevation option is stored
                // as 0 for this layout.
                SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, roadElevSelectType == OutcomeDefinitions.Outcome.USE_CUSTOM_ELEVATION);
                SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption, 0);
                UpdatePlanObjects();
                return true;
            }

            // Every other layout stores the value belonging to the selected offset mode.
            switch (roadOffsetOptCtrl)
            {
                case ModeDefinitions.Mode2.SLOPE:
                    if (m_slopeCtrl != null)
                    {
                        // A slope that fails to recalculate is rejected. A valid one is stored on
                        // the shared object and in the param that NetCreateElevestructRoadObject
                        // reads on the next init.
                        if (!m_slopeCtrl.RecalculateSlope())
                        {
                            errorMsg = SCS900Strings.Err_NotAValidValue;
                            return false;
                        }
                        if (m_roadSelectedSlopeBasedOffset != null)
                            m_roadSelectedSlopeBasedOffset.Slope = m_slopeCtrl.Slope;
                        SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedSlope, m_slopeCtrl.Slope);
                    }
                    break;
                case ModeDefinitions.Mode2.ELEV:
                    if (m_elevCtrl != null)
                    {
                        // The typed elevation is stored as entered, and the box is rewritten from
                        // the param so it shows the formatted value with its unit.
                        double entryElev = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.Formatter.FromString(m_elevCtrl.ValueText.ToString());
                        SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, entryElev);
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, true);
                        m_elevCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.ValueWithUnit;
                    }
                    break;
                case ModeDefinitions.Mode2.OFFSET_V:
                    if (m_vOffsetCtrl != null)
                    {
                        double entryvOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.Formatter.FromString(m_vOffsetCtrl.ValueText.ToString());
                        SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset, entryvOffset);
                        m_vOffsetCtrl.ValueText = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedVOffset.ValueWithUnit;
                    }
                    break;
                case ModeDefinitions.Mode2.IGNORE:
                    if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
                    {
                        // An entered missing elevation is how OnInit later recognises Ignore for a
                        // surface.
                        SetDoubleParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, NLConstants.MissingValue);
                        SetBoolParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, true);
                    }
                    break;
            }
            // The mode is saved as its integer value for NetCreateElevestructRoadObject to
            // restore.
            SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption, (int)roadOffsetOptCtrl);
            UpdatePlanObjects();
            return true;
        }

        protected override bool OnAction()
        {
            // With the UI hidden, the saved model is rebuilt against the stored section instead of
            // using the controls.
            if (this.Args.HideUI)
            {
                if (!ValidateSelectionOnHideUI())
                {
                    return false;
                }
            }
            else
            {
                // The discover option is set to 3 when the elevation is missing. It is changed to
                // 1 only if the elevation is present, and since nothing between changes that
                // param, the two checks agree.
                if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue == NLConstants.MissingValue)
                    this.SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 3);

                // The section is stored first because both model builders read it back through
                // GetData. The road objects are then recalculated before the builders use them.
                this.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection, this.CreateXSection(this.m_alignment, this.m_stationPoint));
                RecalculateRoadObjects();
                // Only surface and catch-point targets produce a model here.
                switch ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)))
                {
                    case StakeRoadObjType.SURFACE:
                        CreateRoadModel_ForMapRawData();
                        break;
                    case StakeRoadObjType.CATCH_POINTS:
                        CreateCatchPointModel_ForMapRawData();
                        break;
                }
                if (WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation.DoubleValue != NLConstants.MissingValue)
                    SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 1);
            }
            return true;
        }

        protected override void OnCancel() { base.OnCancel(); }

        /// <summary>
        /// Drops the references to controls and road objects before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            this.m_offsetCtrl = null;
            this.m_elevCtrl = null;
            this.m_vOffsetCtrl = null;
            this.m_elevOptCtrl = null;
            this.m_offsetTypeCtrl = null;
            this.m_slopeCtrl = null;
            this.m_staticElevLabel = null;
            this.m_roadSelectedElevation = null;
            this.m_roadSelectedOffset = null;
            this.m_roadSelectedSlopeBasedOffset = null;
            this.m_roadSelectedVOffsetBasedOffset = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Builds the surface model for the selected point and stores it in the args. Cross-section
        /// alignments use the plain surface model, and other alignments use the HalVal model with
        /// the offset object matching the mode.
        /// </summary>
        private void CreateRoadModel_ForMapRawData()
        {
            var xSect = base.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection) as IGCXSection;

            RoadStakeSurfaceObjModel model = null;
            if (m_alignment.IsXSectionDefined)
            {
                model = new RoadStakeSurfaceObjModel(this.m_roadSelectedElevation, this.m_roadSelectedOffset, xSect);
            }
            else
            {
                if (!m_alignment.IsElevationDefined)
                {
                    model = new RoadStakeHalValSurfaceObjModel(this.m_roadSelectedElevation, this.m_roadSelectedOffset, xSect);
                }
                else
                {
                    // ELEV and IGNORE share the plain offset object. A mode outside these four
                    // leaves the model null, and null is stored.
                    switch (roadOffsetOptCtrl)
                    {
                        case ModeDefinitions.Mode2.ELEV:
                        case ModeDefinitions.Mode2.IGNORE:
                            model = new RoadStakeHalValSurfaceObjModel(this.m_roadSelectedElevation, this.m_roadSelectedOffset, xSect);
                            break;
                        case ModeDefinitions.Mode2.OFFSET_V:
                            model = new RoadStakeHalValSurfaceObjModel(this.m_roadSelectedElevation, m_roadSelectedVOffsetBasedOffset, xSect);
                            break;
                        case ModeDefinitions.Mode2.SLOPE:
                            model = new RoadStakeHalValSurfaceObjModel(this.m_roadSelectedElevation, m_roadSelectedSlopeBasedOffset, xSect);
                            break;
                    }
                }
            }
            base.Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel, model);
        }

        private void CreateCatchPointModel_ForMapRawData()
        {
            var modelSaved = base.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadCatchPointsModel) as IStakeoutRoadCatchPointModel;

            var xSect = base.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection) as IGCXSection;
            // A saved model is reused only when its exact type is
            // RoadStakeHalValCatchPointObjModel. Otherwise a new one is built on the current
            // section.
            RoadStakeHalValCatchPointObjModel model = (modelSaved == null || modelSaved.GetType() != typeof(RoadStakeHalValCatchPointObjModel))
                ? new RoadStakeHalValCatchPointObjModel(null, xSect)
                : (RoadStakeHalValCatchPointObjModel)modelSaved;

            if (m_alignment.IsXSectionDefined)
                model.ApplyOffsetAndElevation(this.m_roadSelectedOffset, this.m_roadSelectedElevation);
            else if (m_alignment.IsElevationDefined && roadOffsetOptCtrl != ModeDefinitions.Mode2.ELEV)
            {
                switch (roadOffsetOptCtrl)
                {
                    case ModeDefinitions.Mode2.OFFSET_V:
                        model.ApplyOffsetAndElevation(this.m_roadSelectedVOffsetBasedOffset, this.m_roadSelectedElevation);
                        break;
                    default:
                        model.ApplyOffsetAndElevation(this.m_roadSelectedSlopeBasedOffset, this.m_roadSelectedElevation);
                        break;
                }
            }
            else
                model.ApplyOffsetAndElevation(this.m_roadSelectedOffset, this.m_roadSelectedElevation);
            base.Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadCatchPointsModel, model);
        }

        /// <summary>
        /// Runs the base check first, then the check for the target type. Any target other than
        /// surface or catch points fails.
        /// </summary>
        protected override bool ValidateSelectionOnHideUI()
        {
            if (!base.ValidateSelectionOnHideUI())
                return false;

            if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
                return ValidateSurfaceObjectOnHideUI();
            if ((StakeRoadObjType)(base.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.CATCH_POINTS)
                return ValidateCatchPointObjectOnHideUI();
            return false;
        }

        /// <summary>
        /// Rebuilds the stored surface model against the stored cross-section when no UI is shown.
        /// It can also replace the model and change the discover option.
        /// </summary>
        protected bool ValidateSurfaceObjectOnHideUI()
        {
            IGCAlignment alignment = base.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.WorkingAlignment) as IGCAlignment;
            IStakeoutRoadSurfaceModel surfaceModel = base.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel) as IStakeoutRoadSurfaceModel;
            IGCXSection xSect = base.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection) as IGCXSection;
            StakeRoadDiscoverOp userChoice = (StakeRoadDiscoverOp)WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;

            // Without a saved model, only non-fixed-interval cross-section alignments succeed.
            // They get a fresh model with a missing, non-entered elevation and a zero NONE offset.
            if (surfaceModel == null)
            {
                if (!WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue && alignment.IsXSectionDefined)
                {
                    m_roadSelectedElevation = new RoadElevationObject(NLConstants.MissingValue, false);
                    m_roadSelectedOffset = new RoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.NONE, 0));
                    RoadStakeSurfaceObjModel newModel = new RoadStakeSurfaceObjModel(m_roadSelectedElevation, m_roadSelectedOffset, xSect);
                    // An OVERRIDE choice becomes option 4 whenever a new model is stored.
                    if (userChoice == StakeRoadDiscoverOp.OVERRIDE)
                    {
                        base.SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 4);
                    }
                    base.Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel, newModel);
                    return true;
                }
                return false;
            }

            if (xSect == null)
            {
                return false;
            }

            // The general model rebuild is tried first. On success the new model is stored.
            IStakeoutRoadSurfaceModel newSurfaceModel = ((IStakeoutRoadModel)surfaceModel).CreateNewStakeoutRoadModel(xSect) as IStakeoutRoadSurfaceModel;
            if (newSurfaceModel != null)
            {
                if (userChoice == StakeRoadDiscoverOp.OVERRIDE)
                {
                    base.SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 4);
                }
                base.Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel, newSurfaceModel);
                return true;
            }

            // When that rebuild fails, a fixed interval without OVERRIDE fails validation.
            if (userChoice != StakeRoadDiscoverOp.OVERRIDE && WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
                return false;

            // Otherwise the surface-specific rebuild is tried. A null result leaves the saved
            // model in place, but the method still returns true.
            newSurfaceModel = surfaceModel.CreateNewStakeoutSurfaceRoadModel(xSect) as IStakeoutRoadSurfaceModel;
            if (newSurfaceModel != null)
                base.Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverStakeoutRoadModel, newSurfaceModel);
            return true;
        }

        protected bool ValidateCatchPointObjectOnHideUI()
        {
            var alignment = base.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.WorkingAlignment) as IGCAlignment;

            // Cross-section alignments are rejected for catch points, as in ShareRoadObject.
            if (alignment.IsXSectionDefined)
                return false;

            var catchPointModel = base.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadCatchPointsModel) as IStakeoutRoadCatchPointModel;
            // Only a saved model of exactly the HalVal catch-point type can be rebuilt.
            if (catchPointModel == null || catchPointModel.GetType() != typeof(RoadStakeHalValCatchPointObjModel))
                return false;

            var xSect = base.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverXSection) as IGCXSection;

            if (xSect != null)
            {
                var newCatchPointModel = ((IStakeoutRoadModel)catchPointModel).CreateNewStakeoutRoadModel(xSect) as IStakeoutRoadCatchPointModel;
                StakeRoadDiscoverOp userChoice = (StakeRoadDiscoverOp)WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue;

                if (newCatchPointModel != null)
                {
                    // A successful rebuild turns an OVERRIDE choice into option 1.
                    if (userChoice == StakeRoadDiscoverOp.OVERRIDE)
                    {
                        this.SetIntParamValue(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 1);
                    }
                }
                else
                {
                    // When the rebuild fails, OVERRIDE or a non-fixed interval still passes with
                    // the saved model unchanged. A fixed interval without OVERRIDE fails.
                    if (userChoice == StakeRoadDiscoverOp.OVERRIDE || !WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                base.Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadCatchPointsModel, newCatchPointModel);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Public check that runs the hidden-UI validation for surface targets only. Every other
        /// target returns false. It can replace the stored model and change the discover option as
        /// a side effect.
        /// </summary>
        public bool ValidStationOffsetSelection()
        {
            if ((StakeRoadObjType)(this.Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.DiscoverObjectName)) == StakeRoadObjType.SURFACE)
            {
                return this.ValidateSelectionOnHideUI();
            }
            return false;
        }
        #endregion
    }//End Class ---
}//End Namespace ---
