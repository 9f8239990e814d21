/*
 * Lets the user set a horizontal offset distance and a slope for a road catch point's custom tie
 * offset, previewed on a cross-section map. OnInit takes the catch point model from the workflow
 * args and seeds the task's fields from the model's defined offset. The three top controls display
 * those values for editing. OnValidateData parses the entered values into the computed slope-based
 * offset, applies it to the model at the stored stake point and redraws the section. OnCancel
 * reapplies the offset that was in place at start, and OnAction writes the model back to the args
 * and clears the missing-offset flag.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Configuration;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Document;
using Brimeto.SCS900.Framework.Language;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;
using StakeoutArgs = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutWorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectCustomTieOffsetTask : MapBasedWorkflowTaskWithTopControls
    {
        #region Inner Type
        private enum TieOffsetState
        {
            Initial = 0,
            Active = 1,
            Completed = 2
        }
        #endregion

        #region Field

        private IGCStaticTextControl m_selectOffsetLbl;

        //Controls and fields for distance.
        private IGCStaticTextControl m_distTextLbl;
        private IGCEditableTextControl m_distText;

        //Controls and fields for slope.
        private IGCStaticTextControl m_slopeTextLbl;
        private IGCEnterSlopeControl m_slopeControl;

        /// <summary>
        /// Offset type and fixed distance copied from the starting offset; its fixed distance is
        /// what the distance field displays.
        /// </summary>
        private HorizontalOffset m_horizontalOffset;

        private TieOffsetState m_tieOffsetState;

        /// <summary>
        /// Built in OnInit around m_horizontalOffset; OnValidateData writes the entered slope and
        /// distance into it before it is applied to the model.
        /// </summary>
        private SlopeBasedRoadStakeOffsetObject m_computedStakeOffset; //This is the OffsetObject used to compute the offsets.

        private bool m_computeFromMouseClick;

        /// <summary>
        /// Stake point of the starting offset, reused as the position of every computed offset.
        /// </summary>
        private IGCPoint m_mouseClickPoint = null;

        /// <summary>
        /// Stays null when the model had no defined offset at start, and OnCancel then passes that
        /// null to ApplyOffset.
        /// </summary>
        private RoadStakeOffsetObject m_selectedOffsetObject = null; //This is the OffsetObject selected when this task is launched and it is used for the cancellation of the task.
        /// <summary>
        /// Provides the working cross section and the map objects drawn on it; each validated
        /// offset is applied to it.
        /// </summary>
        private RoadStakeCatchPointCustomTieObjModel m_roadCatchPtModel;
        
        #endregion Fields

        #region Property

        /// <summary>
        ///  The cross section belongs to this workflow
        /// </summary>
        public IGCXSection CrossSection { private set; get; }

        /// <summary>
        /// Gets the initial map mode of this workflow.
        /// </summary>
        protected override eMapViewMode InitMapMode
        {
            // The task opens directly in the cross-section view so the offset can be checked
            // against the section.
            get
            {
                return eMapViewMode.eMapViewModeXSection;
            }
        }

        /// <summary>
        /// One row each for the title, the distance and the slope, built by
        /// OnUpdateFirst/Second/ThirdTopControl.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 3; }
        }

        public override NLSmartString TaskName
        {
            get { return global::Brimeto.SCS900.Resources.SCS900Strings.Lbl_DefineFeatureOffset; }
        }

        #endregion Task properties

        #region Constructor
        public SelectCustomTieOffsetTask(IWorkflowArgs args)
            : base(args)
        {
            m_selectedOffsetObject = null;
            m_computeFromMouseClick = false;
        }
        #endregion Constructor

        #region Virtual Override

        /// <summary>
        /// Zoom-to-here, cross-section and vertical-profile buttons are all hidden for this task.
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

        /// <summary>
        /// Uses m_mouseClickPoint as set in CopyOffsetDataToComputedOffsetObject, so the offset is
        /// always placed at the starting offset's stake point.
        /// </summary>
        private void ComputeFixedOffsetForMouseClickPoint()
        {
            m_computedStakeOffset.SetStakeOffsetPoint(m_mouseClickPoint);
            m_roadCatchPtModel.ApplyOffset(m_computedStakeOffset);
            base.UpdateXSectionObjects();
        }

        /// <summary>
        /// True only when the working cross section gives the segment a known slope that is not
        /// vertical; false when the model or its section is null.
        /// </summary>
        private bool IsValidSlope(IGCSegment segment)
        {
            if (m_roadCatchPtModel != null && m_roadCatchPtModel.WorkingXSection != null)
            {
                Double slope;
                Double direction;

                // The direction output is not used; only the slope angle is tested.
                slope = m_roadCatchPtModel.WorkingXSection.GetSegmentSlope(segment, 0, out direction);
                
                if (!NLConstants.IsMissingValue(slope))
                {
                    // Mod2PI folds the angle into one turn, so -π/2 becomes 3π/2 and is rejected
                    // just like π/2: both are vertical segments.
                    if (!NLMath.IsZeroDistance(NLMath.Mod2PI(slope) - Math.PI / 2) && !NLMath.IsZeroDistance(NLMath.Mod2PI(slope) - 3 * Math.PI / 2))
                        return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Records the starting offset for cancellation, then copies its type, distance, stake
        /// point and slope into this task's fields.
        /// </summary>
        private void CopyOffsetDataToComputedOffsetObject(RoadStakeOffsetObject defaultStakeOffsetObject)
        {
            m_selectedOffsetObject = defaultStakeOffsetObject;
            RoadStakeOffsetObject offsetObject = defaultStakeOffsetObject;

            if (offsetObject == null)
            {
                // With no defined offset, the fresh computed offset becomes the source and is
                // applied to the model first, so the model holds an offset while the task runs.
                offsetObject = m_computedStakeOffset;
                m_roadCatchPtModel.ApplyOffset(offsetObject);
            }

            m_horizontalOffset.HorizontalOffsetType = offsetObject.HorizontalOffset.HorizontalOffsetType;

            m_horizontalOffset.FixedHorizontalOffset = offsetObject.HorizontalOffset.FixedHorizontalOffset;
            m_mouseClickPoint = offsetObject.StakeOffsetPoint;
            SlopeBasedRoadStakeOffsetObject peStakeOffset = offsetObject as SlopeBasedRoadStakeOffsetObject;

            // An offset that is not slope-based carries no slope, so the field starts at 0.
            m_computedStakeOffset.Slope = (peStakeOffset == null) ? 0 : peStakeOffset.Slope;
        }

        protected override void OnInit()
        {
            // Every field is reset here, so a re-initialised task carries no values from a
            // previous run.
            m_tieOffsetState = TieOffsetState.Initial;
            m_horizontalOffset = new HorizontalOffset(0, 0.0);
            m_computeFromMouseClick = false;
            m_mouseClickPoint = null;
            m_computedStakeOffset = new SlopeBasedRoadStakeOffsetObject(m_horizontalOffset);
            // A null result from the as-cast stays null and fails at the next line; an object
            // implementing the interface but of another type throws InvalidCastException.
            m_roadCatchPtModel = (RoadStakeCatchPointCustomTieObjModel)(this.Args.GetData(StakeoutArgs.USER_SELECTED_ROAD_CATCH_POINT) as IStakeoutRoadCatchPointModel);

            // When the feature offset is flagged missing, Cancel is hidden so the user has to
            // define an offset.
            if (StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue)
                ShowCancelButton(false);

            CopyOffsetDataToComputedOffsetObject(m_roadCatchPtModel.DefinedOffset);
        }

        /// <summary>
        /// Undoes any offsets applied during validation.
        /// </summary>
        protected override void OnCancel()
        {
            //Reapply the original offset..
            m_roadCatchPtModel.ApplyOffset(m_selectedOffsetObject);
        }

        /// <summary>
        /// Dropping the control references makes the OnUpdate methods create new controls the next
        /// time the top rows are built.
        /// </summary>
        protected override void OnDestroy()
        {
            m_selectOffsetLbl = null;

            m_distTextLbl = null;
            m_distText = null;

            m_slopeTextLbl = null;
            m_slopeControl = null;
        }

        /// <summary>
        /// An invalid slope returns an error and leaves the offset and the model untouched;
        /// otherwise the method returns true.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            bool okToCompute = false;

            if (!m_slopeControl.RecalculateSlope())
            {
                errorMsg = global::Brimeto.SCS900.Resources.SCS900Strings.Err_NotAValidValue;
                return false;
            }

            m_computedStakeOffset.Slope = m_slopeControl.Slope;
            // The text is parsed with the same civil-dimension unit format used to display it, so
            // units round-trip.
            m_computedStakeOffset.HorizontalOffset.FixedHorizontalOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CIV_DIM_DEC_FORMAT_UNIT).FromString(m_distText.ValueText.ToString());
            okToCompute = true;

            if (okToCompute)
                ComputeFixedOffsetForMouseClickPoint();

            //UpdateXSectionObjects() should always be called to restore the cross section objects to what they are before the task is being interrupted.
            base.UpdateXSectionObjects();

            return true;
        }

        /// <summary>
        /// The title label is created once and reused on later rebuilds.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_selectOffsetLbl == null)
            {
                m_selectOffsetLbl = UIFactory.CreateStaticTextControl();
                m_selectOffsetLbl.StaticText = global::Brimeto.SCS900.Resources.SCS900Strings.Lbl_DefineFeatureOffset;
                m_selectOffsetLbl.HasBorder = false;
            }

            topControl.AddLeftControl(m_selectOffsetLbl);
        }

        /// <summary>
        /// The controls are created only once, but their text is refreshed from m_horizontalOffset
        /// on every rebuild.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_distTextLbl == null)
            {
                m_distTextLbl = UIFactory.CreateStaticTextControl();
                m_distTextLbl.AutoWidth = 50;
            }
            m_distTextLbl.StaticText = global::Brimeto.SCS900.Resources.SCS900Strings.Lbl_HorizontalOffset;
            topControl.AddLeftControl(m_distTextLbl);
            if (m_distText == null)
            {
                m_distText = UIFactory.CreateEditableTextControl(true);
                m_distText.ValueWidthType = UIControlWidthType.eFillWidth;
                m_distText.LeftAlignBox = true;
            }
            // Reads m_horizontalOffset, not m_computedStakeOffset, so the field shows the distance
            // copied from the starting offset.
            m_distText.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CIV_DIM_DEC_FORMAT_UNIT).ToString(m_horizontalOffset.FixedHorizontalOffset);
            topControl.AddRightControl(m_distText);
        }

        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_slopeTextLbl == null)
            {
                m_slopeTextLbl = UIFactory.CreateStaticTextControl();
                m_slopeTextLbl.AutoWidth = 50;
            }
            m_slopeTextLbl.StaticText = global::Brimeto.SCS900.Resources.SCS900Strings.Lbl_DefineGrade;
            topControl.AddLeftControl(m_slopeTextLbl);

            if (m_slopeControl == null)
            {
                m_slopeControl = UIFactory.CreateEnterSlopeControl(true);
                m_slopeControl.AutoWidth = 50;
            }
            // Shows the slope held by the computed offset, which is 0 when the starting offset was
            // not slope-based.
            m_slopeControl.Slope = m_computedStakeOffset.Slope;
            topControl.AddRightControl(m_slopeControl);
        }

        /// <summary>
        /// Nothing is drawn when there is no model.
        /// </summary>
        protected override void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
        {
            if (m_roadCatchPtModel != null)
            {
                foreach (IMapObject mapObj in m_roadCatchPtModel.GetXSectionMapObjects(null, base.CurrentUIFactory, true))
                {
                    mapTempDB.AddTempObject(mapObj);
                }
            }
        }

        /// <summary>
        /// Only a cross-section map is set up; any other map type returns at once.
        /// </summary>
        protected override void OnInitMap(IGCMap map)
        {
            IGCXSectionMap xCSectionMap = map as IGCXSectionMap;
            if (xCSectionMap == null) 
                return;

            if (m_roadCatchPtModel != null)
            {
                IGCXSection xSection = m_roadCatchPtModel.WorkingXSection;
                if (xSection != null)
                {
                    xCSectionMap.SetXSection(m_roadCatchPtModel.WorkingXSection);

                    if(m_roadCatchPtModel != null)
                        base.UpdateXSectionObjects();
                
                    // Clears the current location, then zooms to the section extent after
                    // AdjustBorder with a factor of 0.125.
                    base.CurrentMapControl.Map.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
                    NLExtents xserctExtent = m_roadCatchPtModel.WorkingXSection.GetXSectionExtent();
                    xserctExtent.AdjustBorder(1 / 8f);
                    base.CurrentMapControl.Map.ZoomRect(xserctExtent);
                }
            }

            // Runs on the first map initialisation only, and only when the task was reached
            // through the custom tie offset path with the offset flagged missing.
            if (!IsMapInitialized)
            {
                if ((StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)this.Args.GetData(StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH) == StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectCustomTieOffset)
                {
                    if(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue)
                        base.CurrentUIFactory.GetActiveForm().BeginInvoke(new EventHandler(ComputeOffsets));
                }
            }
            
        }

        /// <summary>
        /// Clearing the missing flag means Cancel is shown again the next time the task
        /// initialises.
        /// </summary>
        protected override bool OnAction()
        {
            this.Args.SetData(StakeoutArgs.USER_SELECTED_ROAD_CATCH_POINT, m_roadCatchPtModel);

            if (StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing.BoolValue)
                SetBoolParamValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);

            return true;
        }

        /// <summary>
        /// Only shows the failure message; no offset is computed here.
        /// </summary>
        private void ComputeOffsets(object sender, EventArgs e)
        {
            ShowErrorMessage(global::Brimeto.SCS900.Resources.SCS900Strings.Err_UnableToApplyRoadFeatureOffset);
        }

        #endregion Workflow virtual overrides
    }
}
