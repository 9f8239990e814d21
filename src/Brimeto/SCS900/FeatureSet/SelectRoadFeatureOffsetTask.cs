/*
 * Lets the user define how a road feature's stakeout offset is derived, working on the feature's
 * working cross section. One of three offset objects (slope-based, adjacent-segment or
 * dual-segment) is active at a time, chosen by m_RoadStakeOffsetType. Each UI handler changes that
 * object's settings, then UpdateOffsetPreviewAndObjects pushes the picked stake point into it,
 * applies it to StakeModel and redraws the cross-section objects. Three rows of top controls are
 * rebuilt through UpdateTopControls: a title with an offset-marks toggle, the horizontal offset
 * type with its fixed value, and the offset-type menu with its type-specific buttons. Map taps
 * either move the stake target or pick segments for the active type. OnInit must run first because
 * it builds the offset objects and loads StakeModel; the offset found on entry is kept so OnCancel
 * can reapply it, while OnValidateData and OnAction check the entries before the workflow moves
 * on.
 */
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Workflow task shown on the cross-section map with three rows of top controls. StakeModel is
    /// read from the workflow arguments in OnInit, and every handler below assumes it is set.
    /// </summary>
    public class SelectRoadFeatureOffsetTask : MapBasedWorkflowTaskWithTopControls
    {

        #region Local Variables

        /// <summary>
        /// Top-row and toolbar controls are created lazily in the OnUpdate*TopControl overrides the
        /// first time they are needed and reused afterwards, so most of them can still be null
        /// before their row has been built.
        /// </summary>
        private IGCStaticTextControl m_TaskStaticText;
        private IGCBitmapButtonControl m_TaskShowOffsetButton;
        private IGCDropDownMenuControl m_TaskHorizontalOffsetTypeDDMenu;
        private IGCEditableTextControl m_TaskFixedHorizontalOffsetDValue;
        private IGCDropDownMenuControl m_TaskFeatureTypeSelectionDDMenu;
        private IGCEnterSlopeControl m_TaskEnterSlopeControl;
        /// <summary>
        /// The arrow buttons are added only for the adjacent-segment type under the
        /// adjacent-to-feature method. They step to the segment after or before the feature point.
        /// </summary>
        private IGCBitmapButtonControl m_JumPreviousButton;
        private IGCBitmapButtonControl m_JumNextButton;
        /// <summary>
        /// For the dual-segment type, the Click handlers show the roles of these two sticky
        /// buttons: m_VariantNextButton puts taps into adjacent-segment selection and
        /// m_VariantPreviousButton puts them into reference-segment selection.
        /// </summary>
        private IGCBitmapButtonControl m_VariantNextButton;
        private IGCBitmapButtonControl m_VariantPreviousButton;
        /// <summary>
        /// Runs the cross-section vertical offset workflow for the dual-segment type.
        /// </summary>
        private IGCBitmapButtonControl m_RefLineSelectButton;

        /// <summary>
        /// Horizontal offset settings handed to all three offset objects when OnInit constructs
        /// them. SetRoadOffsetObject copies the type and fixed value of the loaded offset into it.
        /// </summary>
        private HorizontalOffset m_HorzOffset;
        /// <summary>
        /// Decides which of the three offset objects UpdateOffsetPreviewAndObjects applies and
        /// which inputs the third row shows.
        /// </summary>
        private RoadStakeOffsetType m_RoadStakeOffsetType;
        /// <summary>
        /// Which segment the dual-segment buttons are set to pick. It drives their pressed state
        /// and the menu text in OnUpdateThirdTopControl, and it is reset to None while offset marks
        /// are shown.
        /// </summary>
        private SegmentSelectionMode m_SegmentSelectionMode;
        /// <summary>
        /// True while stake-location picking is on. Combined with a fixed horizontal offset, map
        /// taps then move m_NewStakeoutTarget instead of selecting segments.
        /// </summary>
        private bool m_ShowOffsetMarks;
        /// <summary>
        /// Stake point picked on the cross section. It starts from the loaded offset's
        /// StakeOffsetPoint and is passed into whichever offset object is applied.
        /// </summary>
        private IGCPoint m_NewStakeoutTarget;

        /// <summary>
        /// Only one of these objects is active at a time. The inactive ones keep their settings, so
        /// switching back in the menu restores them.
        /// </summary>
        private SlopeBasedRoadStakeOffsetObject m_SlopeBasedRoadStakeOffsetObj;
        private AdjacentSegmentBasedRoadFeatureOffsetObject m_AdjacentSegmentBasedRoadFeatureOffsetObj;
        private DualSegmentsBasedRoadFeatureOffsetObject m_DualSegmentsBasedRoadFeatureOffsetObj;

        /// <summary>
        /// Offset object the model held when the task opened, possibly null. OnCancel reapplies it
        /// to discard the preview changes.
        /// </summary>
        private RoadStakeOffsetObject m_StoredOffsetObj;

        private IGCXSection mXSection;
        public IGCXSection CrossSection
        {
            get { return mXSection; }
            private set { mXSection = value; }
        }

        private BaseRoadStakeFeatureObjModel staktMode;


        /// <summary>
        /// Feature model being edited, taken from the workflow arguments in OnInit. It supplies the
        /// working cross section, the feature point and its neighbouring segments, and it receives
        /// every applied offset.
        /// </summary>
        private BaseRoadStakeFeatureObjModel StakeModel
        {
            get { return staktMode; }
            set { staktMode = value; }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Only resets the cancel snapshot and the marks flag; the real setup happens in OnInit.
        /// </summary>
        public SelectRoadFeatureOffsetTask(IWorkflowArgs args)
            : base(args)
        {
            m_StoredOffsetObj = null;
            m_ShowOffsetMarks = false;
        }

        /// <summary>
        /// Opens on the cross-section view, since every pick in this task is made against the
        /// working cross section.
        /// </summary>
        protected override eMapViewMode InitMapMode
        {
            get { return eMapViewMode.XSection; }

        }


        /// <summary>
        /// Matches the three OnUpdate*TopControl overrides below; TopControlType.First, Second and
        /// Third refer to those rows.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 3; }
        }

        /// <summary>
        /// The zoom-to-here, cross-section and vertical-profile buttons are all left out of this
        /// task's map view.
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

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Lbl_DefineFeatureOffset;
            }
        }
        #endregion

        #region Private Functions

        
        /// <summary>
        /// Reads the sticky offset button directly, while m_ShowOffsetMarks is toggled separately
        /// in OnOffsetButtonClicked.
        /// </summary>
        private bool HasClickedOffsetButton
        {
            get { return m_TaskShowOffsetButton.Pressed; }
        }

        /// <summary>
        /// Sets the segment after the feature point as the adjacent segment and refreshes the
        /// preview. A vertical segment is ignored silently, while a null neighbour is still passed
        /// on; the false flag records the next side.
        /// </summary>
        private void NextSegmentClicked(object sender, EventArgs e)
        {
            IGCSegment nextSeg = StakeModel.GetNextSegment(StakeModel.FeaturePoint);

            //Vertical segment, skip
            if (nextSeg != null && !IsValidSegment(nextSeg))
                return;

            m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(nextSeg, false);
            UpdateOffsetPreviewAndObjects();
        }

        /// <summary>
        /// Mirror of NextSegmentClicked for the segment before the feature point, passing true so
        /// the offset object records the previous side.
        /// </summary>
        private void PrevSegmentClicked(object sender, EventArgs e)
        {
            IGCSegment nextSeg = StakeModel.GetPreviousSegment(StakeModel.FeaturePoint);

            //Vertical segment, skip
            if (nextSeg != null && !IsValidSegment(nextSeg))
                return;

            m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(nextSeg, true);
            UpdateOffsetPreviewAndObjects();
        }

        /// <summary>
        /// Same as NextSegmentClicked but shows an error for a vertical segment. It is wired to the
        /// forward arrow button, whereas the silent versions are posted from OnOffsetTypeChanged.
        /// </summary>
        private void NextVariantClicked(object sender, EventArgs e)
        {
            IGCSegment nextSeg = StakeModel.GetNextSegment(StakeModel.FeaturePoint);

            //Vertical segment, skip
            if (nextSeg != null && !IsValidSegment(nextSeg))
            {
                ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                return;
            }

            m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(nextSeg, false);
            UpdateOffsetPreviewAndObjects();
        }

        /// <summary>
        /// Back-arrow counterpart of NextVariantClicked.
        /// </summary>
        private void PrevVariantClicked(object sender, EventArgs e)
        {
            IGCSegment nextSeg = StakeModel.GetPreviousSegment(StakeModel.FeaturePoint);

            //Vertical segment, skip
            if (nextSeg != null && !IsValidSegment(nextSeg))
            {
                ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                return;
            }
            m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(nextSeg, true);
            UpdateOffsetPreviewAndObjects();
        }


        /// <summary>
        /// Switches dual-segment taps to adjacent-segment selection. If offset marks were on, they
        /// are turned off and the first row is rebuilt as well, so its title and toggle leave the
        /// stake-picking state; otherwise only the third row, which carries the pressed buttons, is
        /// rebuilt.
        /// </summary>
        private void OnVariantFocusIn(object sender, EventArgs e)
        {
            //Select the adjacent segment on the map
            m_SegmentSelectionMode = SegmentSelectionMode.AdjacentSegment;

            if (m_ShowOffsetMarks)
            {
                m_ShowOffsetMarks = false;
                UpdateTopControls(new TopControlType[] { TopControlType.First, TopControlType.Third });
                return;
            }
            UpdateTopControls(new TopControlType[] { TopControlType.Third });
        }

        /// <summary>
        /// Same as OnVariantFocusIn but for reference-segment selection. OnNewMapPosition and
        /// OnShowOffsetMissingError post it once an adjacent segment exists and no reference is
        /// set.
        /// </summary>
        private void OnRefLineFocusIn(object sender, EventArgs e)
        {
            //Select the reference segment on the map
            m_SegmentSelectionMode = SegmentSelectionMode.DualSegments;

            if (m_ShowOffsetMarks)
            {
                m_ShowOffsetMarks = false;
                UpdateTopControls(new TopControlType[] { TopControlType.First, TopControlType.Third });
                return;
            }
            UpdateTopControls(new TopControlType[] { TopControlType.Third });
        }

        /// <summary>
        /// Toggles stake-location picking. Turning it on while a segment selection is active clears
        /// that mode and rebuilds rows one and three, so one tap is not read both ways; otherwise
        /// only the first row's title and toggle change.
        /// </summary>
        private void OnOffsetButtonClicked(object sender, EventArgs e)
        {            
            //Show Offset Marks
            m_ShowOffsetMarks = !m_ShowOffsetMarks;

            //Stop the segment selection while the stake location is picked
            if (m_ShowOffsetMarks && m_SegmentSelectionMode != SegmentSelectionMode.None)
            {
                m_SegmentSelectionMode = SegmentSelectionMode.None;
                UpdateTopControls(new TopControlType[] { TopControlType.First, TopControlType.Third });
                return;
            }

            UpdateTopControls(new TopControlType[] { TopControlType.First });
        }

        /// <summary>
        /// Maps the menu's index 1 to Random and any other index to Fixed. It returns early when
        /// the type is unchanged, so the rows are not rebuilt for nothing.
        /// </summary>
        private void OnHorizontalOffsetTypeChanged(object sender, EventArgs e)
        {
            StakeHorizontalOffset newOffsetType = StakeHorizontalOffset.Fixed;

            if (m_TaskHorizontalOffsetTypeDDMenu.SelectedIndex == 1)
                newOffsetType = StakeHorizontalOffset.Random;

            if (m_HorzOffset.HorizontalOffsetType == newOffsetType)
                return;

            m_HorzOffset.HorizontalOffsetType = newOffsetType;

            // Row two is rebuilt because the fixed value box is added only for Fixed. Row one is
            // rebuilt because the toggle is added only when the type is not Random.
            UpdateTopControls(new TopControlType[] { TopControlType.First, TopControlType.Second });

            // A Random offset has no stake point to pick, so the offset-marks toggle is hidden.
            if (m_HorzOffset.HorizontalOffsetType == StakeHorizontalOffset.Random)
            {
                if (m_TaskShowOffsetButton.Visible)
                    m_TaskShowOffsetButton.Visible = false;
            }
            else
            {
                if (!m_TaskShowOffsetButton.Visible)
                    m_TaskShowOffsetButton.Visible = true;
            }

            // Reapplies the active offset so the preview follows the new horizontal type.
            UpdateOffsetPreviewAndObjects();
            RefreshPanelDisplay();
        }


        /// <summary>
        /// Menu index 1 selects the adjacent-segment type and index 2 the dual-segment type; index
        /// 0 and any other index fall back to the slope-based offset.
        /// </summary>
        private void OnOffsetTypeChanged(object sender, EventArgs e)
        {
            //Detect value
            switch (this.m_TaskFeatureTypeSelectionDDMenu.SelectedIndex)
            {
                case 1:
                    m_RoadStakeOffsetType = RoadStakeOffsetType.AdjacentSegment;

                    //Pick the adjacent segment on the side of the feature point
                    if (m_AdjacentSegmentBasedRoadFeatureOffsetObj.AdjacentSegment == null && StakeModel.StakeRoadFeatureMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature)
                    {
                        // With no adjacent segment yet under the adjacent-to-feature method, one
                        // is picked from the side of the cross section the feature point maps to.
                        // For example, a point at x = 3.2 (x >= 0) takes the previous segment, and
                        // a point at x = -1.5 takes the next one.
                        NLLocation xsLocation;
                        StakeModel.WorkingXSection.XSectionPlane.MapPointOntoXSection(StakeModel.FeaturePoint.Location, out xsLocation);

                        if (xsLocation.x >= 0.0)
                            CurrentMapControl.BeginInvoke(new EventHandler(PrevSegmentClicked));
                        else
                            CurrentMapControl.BeginInvoke(new EventHandler(NextSegmentClicked));
                    }
                    break;

                case 2:
                    m_RoadStakeOffsetType = RoadStakeOffsetType.DualSeperatedSegments;
                    // Entering the dual-segment type starts with adjacent-segment selection.
                    CurrentMapControl.BeginInvoke(new EventHandler(OnVariantFocusIn));
                    break;

                default:
                    m_RoadStakeOffsetType = RoadStakeOffsetType.FeatureSlope;
                    break;
            }

            // Row three is rebuilt so its buttons and inputs match the newly chosen type.
            UpdateTopControls(new TopControlType[] { TopControlType.Third });

            //Refresh XSection preview
            UpdateOffsetPreviewAndObjects();
        }

        //Update objects & offsets
        private void UpdateOffsetPreviewAndObjects()
        {
            // Pushes the current stake point into the active offset object, applies that object to
            // StakeModel and redraws the cross section. Setting changes are routed through here so
            // the preview stays in step.
            switch (m_RoadStakeOffsetType)
            {
                case RoadStakeOffsetType.AdjacentSegment:
                    m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetStakeOffsetPoint(m_NewStakeoutTarget);
                    StakeModel.ApplyOffset(m_AdjacentSegmentBasedRoadFeatureOffsetObj);
                    break;

                case RoadStakeOffsetType.DualSeperatedSegments:
                    m_DualSegmentsBasedRoadFeatureOffsetObj.SetStakeOffsetPoint(m_NewStakeoutTarget);
                    StakeModel.ApplyOffset(m_DualSegmentsBasedRoadFeatureOffsetObj);
                    break;

                case RoadStakeOffsetType.FeatureSlope:
                default:
                    m_SlopeBasedRoadStakeOffsetObj.SetStakeOffsetPoint(m_NewStakeoutTarget);
                    StakeModel.ApplyOffset(m_SlopeBasedRoadStakeOffsetObj);
                    break;
            }

            UpdateXSectionObjects();
        }

        //A vertical segment cannot be used to define the offset
        private bool IsValidSegment(IGCSegment seg)
        {
            // A segment counts as usable only when the model and its working cross section exist
            // and the segment's slope is known and not vertical.
            if (StakeModel == null)
                return false;

            IGCXSection xs = StakeModel.WorkingXSection;
            if (xs == null)
                return false;

            double loc;
            double slope = xs.GetSegmentSlope(seg, 0.0, out loc);

            // A missing slope value at location 0.0 means the direction cannot be measured, so the
            // segment is rejected.
            if (NLConstants.IsMissingValue(slope))
                return false;

            // Vertical means the angle, reduced modulo 2π, lands on π/2 or 3π/2 within
            // IsZeroDistance's tolerance. For example, 5π/2 reduces to π/2 and is rejected, while
            // 0.3 rad passes.
            return !NLMath.IsZeroDistance(NLMath.Mod2PI(slope) - Math.PI / 2) && !NLMath.IsZeroDistance(NLMath.Mod2PI(slope) - 3 * Math.PI / 2);
        }



        /// <summary>
        /// Runs the cross-section vertical offset workflow. Only when it succeeds are the resulting
        /// offset type and value copied from the workflow setting parameters into the dual-segment
        /// object, which is then reapplied and redrawn; otherwise nothing changes.
        /// </summary>
        private void OnAutoReloadCSButtonPressed(object sender, EventArgs e)
        {
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_CROSSSECTION_VOFFSET);

            if (ExecuteWorkflow(w)) 
            {
                m_DualSegmentsBasedRoadFeatureOffsetObj.SegmentOffsetType = (ShapeOffsetType)StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffsetType.IntValue;
                m_DualSegmentsBasedRoadFeatureOffsetObj.SegmentOffset = StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.DoubleValue;
                StakeModel.ApplyOffset(m_DualSegmentsBasedRoadFeatureOffsetObj);
                UpdateXSectionObjects();
            }
        }


        /// <summary>
        /// Loads an existing offset into this task's working objects. It records the incoming
        /// object for OnCancel and substitutes and applies a default when that object is null
        /// (slope-based under the adjacent-to-feature method, adjacent-segment otherwise). It then
        /// copies the type, horizontal offset and stake point, and each per-type branch copies
        /// segments into the matching working object.
        /// </summary>
        private void SetRoadOffsetObject(RoadStakeOffsetObject offsetObj)
        {
            SlopeBasedRoadStakeOffsetObject slopeObj = null;

            // Stored before the null substitution, so cancelling a task that opened without an
            // offset reapplies null.
            m_StoredOffsetObj = offsetObj;

            //No offset defined yet, apply the default one
            if (offsetObj == null)
            {
                if (StakeModel.StakeRoadFeatureMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature)
                    offsetObj = m_SlopeBasedRoadStakeOffsetObj;
                else
                    offsetObj = m_AdjacentSegmentBasedRoadFeatureOffsetObj;

                StakeModel.ApplyOffset(offsetObj);
            }

            //Update to new Offset
            m_RoadStakeOffsetType = offsetObj.OffsetType;
            m_HorzOffset.HorizontalOffsetType = offsetObj.HorizontalOffset.HorizontalOffsetType;
            m_HorzOffset.FixedHorizontalOffset = offsetObj.HorizontalOffset.FixedHorizontalOffset;
            m_NewStakeoutTarget = offsetObj.StakeOffsetPoint;

            switch (m_RoadStakeOffsetType)
            {
                case RoadStakeOffsetType.AdjacentSegment:
                    {
                        AdjacentSegmentBasedRoadFeatureOffsetObject adjacentSegmentOffset = offsetObj as AdjacentSegmentBasedRoadFeatureOffsetObject;

                        if (adjacentSegmentOffset != null)
                        {
                            // When no adjacent segment was saved, the neighbour on the side
                            // opposite the flagged one is taken and the flag is inverted to match.
                            // For example, AdjPreviousSegment = true picks the next segment and
                            // stores false; the result is applied at once.
                            if (adjacentSegmentOffset.AdjacentSegment == null)
                            {
                                IGCSegment nextSeg = null;

                                //Next Briding Segment
                                if (adjacentSegmentOffset.AdjPreviousSegment)
                                    nextSeg = StakeModel.GetNextSegment(StakeModel.FeaturePoint);
                                else
                                    nextSeg = StakeModel.GetPreviousSegment(StakeModel.FeaturePoint);

                                m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(nextSeg, !adjacentSegmentOffset.AdjPreviousSegment);
                                StakeModel.ApplyOffset(m_AdjacentSegmentBasedRoadFeatureOffsetObj);
                            }
                            else
                            {
                                m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(adjacentSegmentOffset.AdjacentSegment, adjacentSegmentOffset.AdjPreviousSegment);
                            }
                        }
                        else
                        {
                            // The loaded object is not of the adjacent-segment class, so the
                            // working object's segment is set to null.
                            m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(null, false);
                        }
                        // The adjacent and dual branches return here, so only the slope branch
                        // reaches the end of the method.
                        return;
                    }

                case RoadStakeOffsetType.DualSeperatedSegments:
                    {
                        DualSegmentsBasedRoadFeatureOffsetObject dualStyle = offsetObj as DualSegmentsBasedRoadFeatureOffsetObject;
                        if( dualStyle != null )
                        {
                            if (dualStyle.AdjacentSegment == null)
                            {
                                IGCSegment nextSeg = null;

                                //Next Briding Segment
                                if (dualStyle.AdjPreviousSegment)
                                    nextSeg = StakeModel.GetNextSegment(StakeModel.FeaturePoint);
                                else
                                    nextSeg = StakeModel.GetPreviousSegment(StakeModel.FeaturePoint);

                                m_DualSegmentsBasedRoadFeatureOffsetObj.SetAdjacentSegment(nextSeg, !dualStyle.AdjPreviousSegment);
                                StakeModel.ApplyOffset(m_DualSegmentsBasedRoadFeatureOffsetObj);
                            }
                            else
                                m_DualSegmentsBasedRoadFeatureOffsetObj.SetAdjacentSegment(dualStyle.AdjacentSegment, dualStyle.AdjPreviousSegment);
                        }
                        else
                        {
                            m_DualSegmentsBasedRoadFeatureOffsetObj.SetAdjacentSegment(null, false);
                        }

                        // The reference segment, vertical offset value and offset type come from
                        // the loaded object, or default to null, 0.0 and Horizontal when it is not
                        // of the dual-segment class.
                        m_DualSegmentsBasedRoadFeatureOffsetObj.ReferenceSegment = (dualStyle == null)? null : dualStyle.ReferenceSegment;
                        m_DualSegmentsBasedRoadFeatureOffsetObj.SegmentOffset = (dualStyle == null) ? 0.0 : dualStyle.SegmentOffset;
                        m_DualSegmentsBasedRoadFeatureOffsetObj.SegmentOffsetType = (dualStyle == null)? ShapeOffsetType.Horizontal : dualStyle.SegmentOffsetType;
                        return;
                    }

                //It's Slope-Based Offset
                case RoadStakeOffsetType.FeatureSlope:
                default:
                    slopeObj = offsetObj as SlopeBasedRoadStakeOffsetObject;
                    // The slope defaults to 0.0 when the loaded object is not slope-based.
                    m_SlopeBasedRoadStakeOffsetObj.Slope = (slopeObj == null) ? 0.0 : slopeObj.Slope;
                    break;

            }
        }


        #endregion

        #region Override Message Handlers

        /// <summary>
        /// Builds the working state in dependency order. The default fixed 0.0 horizontal offset
        /// comes first because all three offset objects are constructed from it; then StakeModel is
        /// read from the workflow arguments; then SetRoadOffsetObject loads the model's current
        /// offset. StakeModel must come out non-null and of the base model class, since it is
        /// dereferenced straight away.
        /// </summary>
        protected override void OnInit()
        {             
            m_SegmentSelectionMode = SegmentSelectionMode.None;

            //Default Horizontal Offset
            m_HorzOffset = new HorizontalOffset(StakeHorizontalOffset.Fixed, 0.0);

            //Generate value
            m_ShowOffsetMarks = false;
            m_NewStakeoutTarget = null;

            //Default Stakeout Offsets
            m_SlopeBasedRoadStakeOffsetObj = new SlopeBasedRoadStakeOffsetObject(m_HorzOffset);
            m_AdjacentSegmentBasedRoadFeatureOffsetObj = new AdjacentSegmentBasedRoadFeatureOffsetObject(m_HorzOffset);
            m_DualSegmentsBasedRoadFeatureOffsetObj = new DualSegmentsBasedRoadFeatureOffsetObject(m_HorzOffset);

            //Load work element for this task
            StakeModel = (BaseRoadStakeFeatureObjModel)(Args.GetData(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskDataModel) as IStakeoutRoadFeatureModel);

            StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath thisTask = (StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)Args.GetData(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskPath);
            // On the select-location-and-offset path, Cancel is hidden while the offset is flagged
            // missing.
            if (thisTask == StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectLocationAndOffsetTask)
            {
                if (StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue)
                    ShowCancelButton(false);    //Hide Cancel
            }

            //Update VIew based on Feature Type
            SetRoadOffsetObject(StakeModel.OffsetObj);
            // The first apply draws the preview for the loaded or default offset.
            UpdateOffsetPreviewAndObjects();
        }


        protected override void OnCancel()
        {
            // Reapplies the offset captured by SetRoadOffsetObject, discarding all preview changes
            // made in this task.
            StakeModel.ApplyOffset(m_StoredOffsetObj);
        }

        protected override void OnDestroy()
        {
            //Top Controls
            m_TaskStaticText = null;
            m_TaskHorizontalOffsetTypeDDMenu = null;
            m_TaskFixedHorizontalOffsetDValue = null;
            m_TaskFeatureTypeSelectionDDMenu = null;
            m_TaskEnterSlopeControl = null;

            //Map Toolbar
            m_TaskShowOffsetButton = null;
            m_JumPreviousButton = null;
            m_JumNextButton = null;
            m_RefLineSelectButton = null;
            m_VariantNextButton = null;
            m_VariantPreviousButton = null;
        }

        /// <summary>
        /// Reads the top-row inputs back into the offset objects before leaving. An unparsable
        /// slope fails with a not-a-valid-value message. Otherwise the slope and, for a fixed
        /// horizontal offset, the parsed distance are written, the active offset is reapplied and
        /// the cross section is redrawn.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            bool ApplyData_Needed = false;
            errorMsg = null;

            // The slope control is on row three only for the slope type, so it is read only in
            // that case.
            if (m_RoadStakeOffsetType == RoadStakeOffsetType.FeatureSlope)
            {
                if (m_TaskEnterSlopeControl.RecalculateSlope() == false)
                {
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return false;
                }
                else
                {                   
                    m_SlopeBasedRoadStakeOffsetObj.Slope = m_TaskEnterSlopeControl.Slope;
                    ApplyData_Needed = true;
                }
            }
            

            if (m_HorzOffset.HorizontalOffsetType == StakeHorizontalOffset.Fixed)
            {
                // The text is parsed with the same horizontal distance formatter
                // OnUpdateSecondTopControl used to display it, and the value is written through
                // the slope object's HorizontalOffset.
                m_SlopeBasedRoadStakeOffsetObj.HorizontalOffset.FixedHorizontalOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).FromString(this.m_TaskFixedHorizontalOffsetDValue.ValueText.ToString());
                ApplyData_Needed = true;
            }


            if (ApplyData_Needed)
            {
                UpdateOffsetPreviewAndObjects();
            }

            UpdateXSectionObjects();
            return true;

        }

        /// <summary>
        /// See base class for description.
        /// </summary>
        protected override  void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Row one holds a title and, unless the horizontal offset is Random, the sticky
            // offset-marks toggle. Controls are created once and re-added on each rebuild, and the
            // title switches to the stake-location prompt while marks are on.
            if (null == m_TaskStaticText)
            {
                m_TaskStaticText = UIFactory.CreateStaticTextControl();
                m_TaskStaticText.HasBorder = false;
            }

            topControl.AddLeftControl(m_TaskStaticText);

            //Insert a show/hide offset marks button
            if (m_HorzOffset.HorizontalOffsetType != StakeHorizontalOffset.Random)
            {
                if (null == m_TaskShowOffsetButton)
                {
                    m_TaskShowOffsetButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.StakeCross);
                    m_TaskShowOffsetButton.Click += OnOffsetButtonClicked;
                    m_TaskShowOffsetButton.IsStickyButton = true;
                }

                // The pressed state is taken from m_ShowOffsetMarks, so rebuilding the row keeps
                // the toggle in sync.
                m_TaskShowOffsetButton.Pressed = m_ShowOffsetMarks;
                topControl.AddRightControl(m_TaskShowOffsetButton);
            }

            if (m_ShowOffsetMarks)
                m_TaskStaticText.StaticText = SCS900Strings.Lbl_SelectFeatureStakeLocation;
            else
                m_TaskStaticText.StaticText = SCS900Strings.Lbl_DefineFeatureOffset;
        }

        /// <summary>
        /// See base class for description.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Row two holds the horizontal offset type menu and, for Fixed, the editable offset
            // value formatted as a horizontal distance. For Random the method returns after
            // selecting index 1, so no value box is added.
            if (null == m_TaskHorizontalOffsetTypeDDMenu)
            {
                m_TaskHorizontalOffsetTypeDDMenu = UIFactory.CreateDropDownMenuControl();
                this.m_TaskHorizontalOffsetTypeDDMenu.AddItem(SCS900Strings.Lbl_FixedHorzOffset);
                this.m_TaskHorizontalOffsetTypeDDMenu.AddItem(SCS900Strings.Lbl_RandomHorzOffset);
                this.m_TaskHorizontalOffsetTypeDDMenu.TextDisplayPositionType = TextDisplayPositionType.Highlighted;
                this.m_TaskHorizontalOffsetTypeDDMenu.OnSelectedItemChanged += OnHorizontalOffsetTypeChanged;                
            }
            topControl.AddLeftControl(m_TaskHorizontalOffsetTypeDDMenu);

            // Select Offset type settings
            StakeHorizontalOffset newOffsetType = m_HorzOffset.HorizontalOffsetType;
            if (newOffsetType == StakeHorizontalOffset.Random)
            {
                m_TaskHorizontalOffsetTypeDDMenu.SelectedIndex = 1;
                return;
            }

            m_TaskHorizontalOffsetTypeDDMenu.SelectedIndex = 0;

            if (null == m_TaskFixedHorizontalOffsetDValue)
            {
                //Offset
                m_TaskFixedHorizontalOffsetDValue = UIFactory.CreateEditableTextControl(true);
                m_TaskFixedHorizontalOffsetDValue.LeftAlignBox = true;
                m_TaskFixedHorizontalOffsetDValue.ValueWidthType = UIControlWidthType.QuarterHorzSpace_LeftThree;
            }
            m_TaskFixedHorizontalOffsetDValue.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(m_HorzOffset.FixedHorizontalOffset);
            topControl.AddRightControl(m_TaskFixedHorizontalOffsetDValue);
        }

        /// <summary>
        /// See base class for description.
        /// </summary>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            //Add a segment selection menu
            if (StakeModel.StakeRoadFeatureMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature)
            {

                // Row three holds the offset-type menu and the inputs for the current type. Under
                // the adjacent-to-feature method the menu lists grade, adjacent segment and dual
                // segments at indexes 0 to 2; otherwise it lists grade and project from slope. An
                // existing menu is emptied and refilled, so its items follow the method on every
                // rebuild.
                if (m_TaskFeatureTypeSelectionDDMenu == null)
                {
                    m_TaskFeatureTypeSelectionDDMenu = UIFactory.CreateDropDownMenuControl();
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_DefineGrade);
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_SelectAdjacentSegment);
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_SelectDualSegments);                    
                    this.m_TaskFeatureTypeSelectionDDMenu.OnSelectedItemChanged += OnOffsetTypeChanged;
                    this.m_TaskFeatureTypeSelectionDDMenu.TextDisplayPositionType = TextDisplayPositionType.Highlighted;

                }
                else
                {
                    m_TaskFeatureTypeSelectionDDMenu.RemoveAll();
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_DefineGrade);
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_SelectAdjacentSegment);
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_SelectDualSegments);                    
                }

                topControl.AddLeftControl(m_TaskFeatureTypeSelectionDDMenu);
            }
            else
            {
                if (null == m_TaskFeatureTypeSelectionDDMenu)
                {
                    m_TaskFeatureTypeSelectionDDMenu = UIFactory.CreateDropDownMenuControl();
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_DefineGrade);
                    this.m_TaskFeatureTypeSelectionDDMenu.OnSelectedItemChanged += OnOffsetTypeChanged;
                    this.m_TaskFeatureTypeSelectionDDMenu.TextDisplayPositionType = TextDisplayPositionType.Highlighted;
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Item_ProjectFromSlope);
                }
                else
                {
                    m_TaskFeatureTypeSelectionDDMenu.RemoveAll();
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Lbl_DefineGrade);
                    this.m_TaskFeatureTypeSelectionDDMenu.AddItem(SCS900Strings.Item_ProjectFromSlope);
                }

                topControl.AddLeftControl(m_TaskFeatureTypeSelectionDDMenu);
            }

            switch (m_RoadStakeOffsetType)
            {
                case RoadStakeOffsetType.AdjacentSegment:
                    m_TaskFeatureTypeSelectionDDMenu.SelectedIndex = 1;

                    // The arrow buttons are added only under the adjacent-to-feature method;
                    // otherwise the row shows just the menu.
                    if (StakeModel.StakeRoadFeatureMethod != StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature)
                        break;

                    if (m_JumNextButton == null)
                    {
                        m_JumNextButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ForwardArrow);
                        m_JumNextButton.Click += NextVariantClicked;
                    }
                    topControl.AddRightControl(m_JumNextButton);

                    if (m_JumPreviousButton == null)
                    {
                        m_JumPreviousButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.BackArrow);
                        m_JumPreviousButton.Click += PrevVariantClicked;
                    }
                    topControl.AddRightControl(m_JumPreviousButton);

                    break;


                case RoadStakeOffsetType.DualSeperatedSegments:
                    // Dual segments get the button that runs the vertical offset workflow, then
                    // the sticky reference-segment and adjacent-segment buttons.
                    m_TaskFeatureTypeSelectionDDMenu.SelectedIndex = 2;

                    //Add Re-load road X Section Button
                    if (m_RefLineSelectButton == null)
                    {
                        m_RefLineSelectButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Jump_LeftVertCurve);
                        m_RefLineSelectButton.Click += OnAutoReloadCSButtonPressed;
                    }
                    topControl.AddRightControl(m_RefLineSelectButton);

                    if (m_VariantPreviousButton == null)
                    {
                        m_VariantPreviousButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.RefLinePoint);
                        m_VariantPreviousButton.IsStickyButton = true;
                        m_VariantPreviousButton.Click += OnRefLineFocusIn;
                    }
                    topControl.AddRightControl(m_VariantPreviousButton);

                    if (m_VariantNextButton == null)
                    {
                        m_VariantNextButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Unselected);
                        m_VariantNextButton.IsStickyButton = true;
                        m_VariantNextButton.Click += OnVariantFocusIn;

                        //Start with the adjacent segment selection
                        if (!m_ShowOffsetMarks)
                            m_SegmentSelectionMode = SegmentSelectionMode.AdjacentSegment;
                    }
                    topControl.AddRightControl(m_VariantNextButton);

                    // The selection mode sets which sticky button looks pressed and the text the
                    // menu displays; None releases both. OnNewMapPosition reads these pressed
                    // states.
                    switch (this.m_SegmentSelectionMode)
                    {
                        case SegmentSelectionMode.None:
                            m_TaskFeatureTypeSelectionDDMenu.ValueText = SCS900Strings.Lbl_SelectDualSegments;
                            m_VariantNextButton.Pressed = false;
                            m_VariantPreviousButton.Pressed = false;
                            break;

                        case SegmentSelectionMode.AdjacentSegment:
                            m_TaskFeatureTypeSelectionDDMenu.ValueText = SCS900Strings.Lbl_SelectAdjacentSegment;
                            m_VariantNextButton.Pressed = true;
                            m_VariantPreviousButton.Pressed = false;
                            break;

                        case SegmentSelectionMode.DualSegments:
                            m_TaskFeatureTypeSelectionDDMenu.ValueText = SCS900Strings.Lbl_SelectDualSegments;
                            m_VariantPreviousButton.Pressed = true;
                            m_VariantNextButton.Pressed = false;
                            break;
                    }

                    break;

               
                case RoadStakeOffsetType.FeatureSlope:
                default:
                    // For the slope type, the slope entry control is filled from the slope object,
                    // and OnValidateData reads it back.
                    if (m_TaskFeatureTypeSelectionDDMenu != null)
                        m_TaskFeatureTypeSelectionDDMenu.SelectedIndex = 0;

                    //Create a slope input control
                    if (m_TaskEnterSlopeControl == null)
                    {
                        m_TaskEnterSlopeControl = UIFactory.CreateEnterSlopeControl(true);
                        m_TaskEnterSlopeControl.AutoWidth = 50;
                    }

                    m_TaskEnterSlopeControl.Slope = m_SlopeBasedRoadStakeOffsetObj.Slope;
                    topControl.AddRightControl(m_TaskEnterSlopeControl);
                    break;
            }
        }

        /// <summary>
        /// Handles a tap on the cross section. With offset marks on and a fixed horizontal offset,
        /// the closest model point within the pick radius becomes the new stake target. Otherwise
        /// the tap selects segments for the active type, and the slope type leaves the event
        /// unhandled.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {            
            // If show offset marks then update the stakeout target
            if (m_ShowOffsetMarks)
            {
                if (m_HorzOffset.HorizontalOffsetType == StakeHorizontalOffset.Fixed)
                {
                    // The pick radius is 25 device units when the platform internal name equals
                    // this string and 20 otherwise, converted to a view distance by the map
                    // control; every pick below uses the same rule.
                    if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "SPECTRACE_ACTIVE") == 0)
                        m_NewStakeoutTarget = StakeModel.GetClosestPoint(loc, CurrentMapControl.DeviceDistanceToView(25), false);
                    else
                        m_NewStakeoutTarget = StakeModel.GetClosestPoint(loc, CurrentMapControl.DeviceDistanceToView(20), false);

                    UpdateOffsetPreviewAndObjects();
                    handled = true;
                    return;
                }
            }

            //Seting the Feature Point Location.
            IGCSegment NextSeg;
            IGCSegment PrevSeg;
            IGCSegment nearestSeg;
            switch (m_RoadStakeOffsetType)
            {
                case RoadStakeOffsetType.AdjacentSegment:

                    // Adjacent segments are picked on the map only under the adjacent-to-feature
                    // method; otherwise the tap stays unhandled.
                    if (StakeModel.StakeRoadFeatureMethod != StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature)
                        return;

                    handled = true;

                    NextSeg = StakeModel.GetNextSegment(StakeModel.FeaturePoint);
                    PrevSeg = StakeModel.GetPreviousSegment(StakeModel.FeaturePoint);

                    if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "SPECTRACE_ACTIVE") == 0)
                        nearestSeg = StakeModel.GetClosestSegment(loc, CurrentMapControl.DeviceDistanceToView(25));
                    else
                        nearestSeg = StakeModel.GetClosestSegment(loc, CurrentMapControl.DeviceDistanceToView(20));

                    // A tap counts only when the nearest segment is one of the feature point's two
                    // neighbours, and any other segment leaves the selection as it was. If a
                    // neighbour is null and nothing is within range, that null matches and is set.
                    // A vertical neighbour is refused with an error before anything is applied.
                    if (NextSeg == nearestSeg)
                    {
                        if (NextSeg != null && !IsValidSegment(NextSeg))
                        {
                            ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                            return;
                        }
                        m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(NextSeg, false);
                    }
                    else if (PrevSeg == nearestSeg)
                    {
                        if (PrevSeg != null && !IsValidSegment(PrevSeg))
                        {
                            ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                            return;
                        }

                        m_AdjacentSegmentBasedRoadFeatureOffsetObj.SetAdjacentSegment(PrevSeg, true);
                    }

                    UpdateOffsetPreviewAndObjects(); 

                    break;

                case RoadStakeOffsetType.DualSeperatedSegments:
                    handled = true;

                    // The pressed sticky button decides what the tap picks: either the adjacent
                    // segment, matched against the neighbours as in the adjacent-segment case, or
                    // any non-vertical segment as the reference.
                    if (m_VariantNextButton.Pressed)
                    {
                        NextSeg = StakeModel.GetNextSegment(StakeModel.FeaturePoint);
                        PrevSeg = StakeModel.GetPreviousSegment(StakeModel.FeaturePoint);

                        if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "SPECTRACE_ACTIVE") == 0)
                            nearestSeg = StakeModel.GetClosestSegment(loc, CurrentMapControl.DeviceDistanceToView(25));
                        else
                            nearestSeg = StakeModel.GetClosestSegment(loc, CurrentMapControl.DeviceDistanceToView(20));

                        if (NextSeg == nearestSeg)
                        {
                            if (NextSeg != null && !IsValidSegment(NextSeg))
                            {
                                ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                                return;
                            }

                            m_DualSegmentsBasedRoadFeatureOffsetObj.SetAdjacentSegment(NextSeg, false);
                        }
                        else if (PrevSeg == nearestSeg)
                        {
                            if (PrevSeg != null && !IsValidSegment(PrevSeg))
                            {
                                ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                                return;
                            }

                            m_DualSegmentsBasedRoadFeatureOffsetObj.SetAdjacentSegment(PrevSeg, true);
                        }

                        //Continue with the reference segment selection
                        if (m_DualSegmentsBasedRoadFeatureOffsetObj.AdjacentSegment != null && m_DualSegmentsBasedRoadFeatureOffsetObj.ReferenceSegment == null)
                            CurrentMapControl.BeginInvoke(new EventHandler(OnRefLineFocusIn));
                    }
                    else if (m_VariantPreviousButton.Pressed)
                    {
                        if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "SPECTRACE_ACTIVE") == 0)
                            nearestSeg = StakeModel.GetClosestSegment(loc, CurrentMapControl.DeviceDistanceToView(25));
                        else
                            nearestSeg = StakeModel.GetClosestSegment(loc, CurrentMapControl.DeviceDistanceToView(20));

                        //Targeting valid segment
                        if (nearestSeg != null && !IsValidSegment(nearestSeg))
                        {
                            ShowErrorMessage(SCS900Strings.Err_RoadVerticalSegmentSelected);
                            return;
                        }
                        // Any segment near the tap can become the reference, including null when
                        // none is in range.
                        m_DualSegmentsBasedRoadFeatureOffsetObj.ReferenceSegment = nearestSeg;
                    }

                    // The preview is refreshed even when neither button is pressed.
                    UpdateOffsetPreviewAndObjects(); 
                    break;

                default:
                    break;
            }
            
        }

        /// <summary>
        /// Adds the model's cross-section display objects to the map's temporary database; nothing
        /// is added when StakeModel is null.
        /// </summary>
        protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
        {

            if (StakeModel != null)
            {
                foreach (IMapObject xsMapObject in StakeModel.GetXSectionMapObjects(null, CurrentUIFactory, true))
                    mapTempDB.AddTempObject(xsMapObject);
            }
        }

        /// <summary>
        /// Runs only for a cross-section map. It loads the working cross section, draws its objects
        /// after the section is set, clears the current location and zooms to the section extent
        /// adjusted by a 0.125 border.
        /// </summary>
        protected override void OnInitMap(IGCMap map)
        {
            IGCXSectionMap xsMap = map as IGCXSectionMap;

            if (xsMap == null)
                return;

            if (StakeModel != null)
            {
                IGCXSection xsection = StakeModel.WorkingXSection;
                if (xsection != null)
                {
                    xsMap.SetXSection(xsection);

                    // We need to do this after the XSection has been set.  Otherwise, we might have plan overlay objects and also XSection objects in our temporary database.
                    if (StakeModel != null)
                        UpdateXSectionObjects();

                    // Frame the cross section.
                    CurrentMapControl.Map.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
                    NLExtents extents = StakeModel.WorkingXSection.GetXSectionExtent();
                    extents.AdjustBorder(0.125);
                    CurrentMapControl.Map.ZoomRect(extents);
                }
            }

            // On the first map initialization only, a missing offset on the
            // select-location-and-offset path posts the error to the active form, so the message
            // appears once the map is displayed.
            if (IsMapInitialized == false)
            {
                if ((StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)this.Args.GetData(Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskPath) == StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectLocationAndOffsetTask)
                {
                    if( StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue )
                        //Show the message once the map is displayed
                        CurrentUIFactory.GetActiveForm().BeginInvoke(new EventHandler(OnShowOffsetMissingError));
                }
            }
        }


        /// <summary>
        /// Blocks navigation when the active type lacks its segments. The adjacent-segment type
        /// needs an adjacent segment under the adjacent-to-feature method, the dual-segment type
        /// needs both the adjacent and the reference segment, and the slope type passes this check.
        /// </summary>
        protected override bool OnAction()
        {
            //Return whether this workflow task completed successfully.
            switch (m_RoadStakeOffsetType)
            {
                case RoadStakeOffsetType.AdjacentSegment:

                    if (m_AdjacentSegmentBasedRoadFeatureOffsetObj.AdjacentSegment == null)
                    { 
                        if (StakeModel.StakeRoadFeatureMethod == StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature)
                        {
                            ShowErrorMessage(SCS900Strings.Err_UnableToApplyRoadFeatureOffset);
                            return false;
                        }
                    }
                    break;
            
                case RoadStakeOffsetType.DualSeperatedSegments:
                    if (m_DualSegmentsBasedRoadFeatureOffsetObj.AdjacentSegment == null || m_DualSegmentsBasedRoadFeatureOffsetObj.ReferenceSegment == null)
                    {
                        //Override with Error
                        ShowErrorMessage(SCS900Strings.Err_UnableToApplyRoadFeatureOffset);
                        return false;

                    }
                    break;

            }

            // After a successful check the missing-offset flag is cleared, so later entries no
            // longer hide Cancel or show the missing-offset error.
            if( StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue )
                SetBoolParamValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);

            // Keep on navigating
            return true;
        }

        /// <summary>
        /// Shows the missing-offset error and, for dual segments with only the adjacent segment
        /// chosen, moves straight on to reference-segment selection.
        /// </summary>
        private void OnShowOffsetMissingError(object sender, EventArgs e)
        {
            ShowErrorMessage(SCS900Strings.Err_UnableToApplyRoadFeatureOffset);

            //Continue with the reference segment selection
            if (m_RoadStakeOffsetType == RoadStakeOffsetType.DualSeperatedSegments
                && m_DualSegmentsBasedRoadFeatureOffsetObj.AdjacentSegment != null
                && m_DualSegmentsBasedRoadFeatureOffsetObj.ReferenceSegment == null)
                CurrentMapControl.BeginInvoke(new EventHandler(OnRefLineFocusIn));
        }

        #endregion        

        /// <summary>
        /// None means neither dual-segment button is pressed, as while stake-location picking is
        /// on.
        /// </summary>
        private enum SegmentSelectionMode
        {
            None = 0,
            AdjacentSegment = 1,
            DualSegments = 2,
        }
    }
}
