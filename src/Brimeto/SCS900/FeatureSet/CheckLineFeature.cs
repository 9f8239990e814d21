/*
 * Drives the check-line start step: on activation it takes the newly chosen check object from
 * GlobalData, or reuses the current one, and routes by shape. A point sends control to point-check
 * or object selection, depending on the last selection method. A polyline becomes an alignment; if
 * needed, the stakeout-line starting-point workflow is seeded with a start station, check settings
 * are reset, and control passes to the start-point-and-check mode. A false result from the
 * handlers marks the feature cancelled and returns to the check-line options.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Localization.Map;

namespace Brimeto.SCS900.FeatureSet
{
    class CheckLineFeature : BaseFeature, ICheckPointOrLineStartFeature
    {
        /// <summary>
        /// Elevation choice read from the check settings just before they are reset.
        /// </summary>
        private CheckSettingArgs.CheckLineElevations mCheckLineElevation;
        private IGCShapeObject mSelectedObject;
        /// <summary>
        /// These fields keep the previous offset and elevation values, because
        /// OfferElevationChoiceWorkflow overwrites the shared settings with zeros right after
        /// reading them.
        /// </summary>
        private double mCurrentHOffset = NLConstants.MissingValue; //user picked horizontal offset
        private double mCurrentVOffset = NLConstants.MissingValue; //user picked vertical offset
        private double mCurrentEl = NLConstants.MissingValue;

        #region IStakeoutCheckLineStart Members
        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.STAKEOUT_CHECK_LINE_START; }
        }

        public IGCShapeObject CheckObject
        {
            get { return mSelectedObject; } 
        }

        private IGCShapeObject mPrevSelectedCheckObject = null;
        public IGCShapeObject PrevCheckObject
        {
            get { return mPrevSelectedCheckObject; }
        }


        public double CheckPointElevation
        {
            get { return mCurrentEl; }
        }
        #endregion

        #region IStakeoutOperation Members
        /// <summary>
        /// Returns true whenever the base activation succeeds, even if the user cancelled, because
        /// cancellation is handled by switching mode rather than by failing activation.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            // With no new object, the previously selected object is handled again, and the
            // previous-object field is left unchanged.
            if (GlobalData.NewCheckObject == null)
            {
                if (!HandleSelectedObject())
                {
                    //user cancelled, take user back checkopton workflow.
                    IsCancelled = true;
                    this.SwitchMode(FEATURE_TYPE.STAKEOUT_CHECK_LINE_START_OPTIONS);
                }
                return (true);
            }

            mSelectedObject = GlobalData.NewCheckObject;
            // Clearing the previous object makes the new selection count as different, so a line
            // gets a fresh start station and the elevation settings are offered again.
            mPrevSelectedCheckObject = null;
            if (!HandleSelectedObject())
            {
                IsCancelled = true;
                this.SwitchMode(FEATURE_TYPE.STAKEOUT_CHECK_LINE_START_OPTIONS);
            }
            return (true);
        }

        private bool HandleSelectedObject()
        {
            if (mSelectedObject is IGCPoint)
            {
                return HandlePointSelected();
            }
            return HandleLineSelected();
        }

        private bool HandlePointSelected()
        {
            // The last selection method is read as an integer setting and cast to a feature type
            // to pick the next mode.
            FEATURE_TYPE methodUsed = (FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue;
            //if stake point asked for turned value to stake out or check line by a given starting station pt
            if (methodUsed == FEATURE_TYPE.STAKEOUT_CHECK_POINT)
            {
                this.SwitchMode(FEATURE_TYPE.STAKEOUT_CHECK_POINT);
            }
            else
            {
                this.SwitchMode(FEATURE_TYPE.SELECT_OBJECT);
            }
            return (true);
        }

        private bool HandleLineSelected()
        {
            double startStation = 0.0;
            FEATURE_TYPE methodUsed = (FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue;

            // If the start point is to be chosen through the options mode, control goes there
            // before any alignment is built.
            if (methodUsed == FEATURE_TYPE.STAKEOUT_LINE_START_PT_OPTIONS)
            {
                this.SwitchMode(FEATURE_TYPE.STAKEOUT_LINE_START_PT_OPTIONS);
                return (true);
            }

            IGCPolyline polyline = mSelectedObject as IGCPolyline;
            if (polyline == null)
            {
                return false;
            }

            SCS900PolyAlignment alignment = new SCS900PolyAlignment(polyline);
            // Only when tangent generation is zero does the alignment get explicit parameters,
            // namely zero values with the polyline's own station origin.
            if (CheckSettingArgs.LineGenerateTangents.IntValue == 0)
            {
                alignment.SetParameters(0.0, 0.0, polyline.StationOrigin, true);
            }

            // A fixed interval on a newly chosen object forces a new start, for example interval
            // on with an object different from the previous one. Otherwise a new start is needed
            // only when the starting-point workflow holds no selected start point.
            bool startLine = CheckSettingArgs.CheckLineIsFixedInterval.BoolValue &&
                (mSelectedObject != mPrevSelectedCheckObject);
            if (!startLine)
            {
                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(
                    WORKFLOW_TYPE.GET_STAKEOUT_LINE_STARTING_POINT);
                if (wf.Args.GetData(
                    DAT.DAT_STAKEOUT_LINE_SELECTED_START_POINT.ToString()) == null)
                {
                    startLine = true;
                }
            }

            if (startLine)
            {
                // The same object can reach this branch only through the empty start point case
                // above, and then the stored start station is reused.
                if (mSelectedObject == mPrevSelectedCheckObject)
                {
                    //user is in "quick-check" mode, take existing start station value.
                    startStation = CheckSettingArgs.LineStartStation.DoubleValue;
                }
                else
                {
                    startStation = alignment.StartStationPoint.Station;
                }
                if (!CreateAndStartStakeoutLine(alignment, startStation, polyline))
                    return false;
            }

            // Elevation settings are re-offered only for a new or first selection. Stakeout mode
            // counts as on unless the last method was select-start-point-and-check.
            if ((mSelectedObject != mPrevSelectedCheckObject) || (mPrevSelectedCheckObject == null))
            {
                OfferElevationChoiceWorkflow(alignment.Is2D, !(methodUsed == FEATURE_TYPE.STAKEOUT_LINE_SELECT_START_PT_AND_CHECK));
            }
            this.SwitchMode(FEATURE_TYPE.STAKEOUT_LINE_SELECT_START_PT_AND_CHECK);
            return (true);
        }

        /// <summary>
        /// Writes the start station into the stakeout-line settings with the stakeout flag off. It
        /// then stores the polyline, the alignment and a start point at zero offset from that
        /// station in the starting-point workflow's arguments. It returns true on every path.
        /// </summary>
        private bool CreateAndStartStakeoutLine(IGCAlignment alignment, double startStation, IGCPolyline polyline)
        {
            WorkflowArgsQuickModifier wfArgsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
            wfArgsModifier.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, (double)startStation);
            wfArgsModifier.SetBoolValue(StakeoutLineSettingWorkflowArgs.StakeoutFeature, false);

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GET_STAKEOUT_LINE_STARTING_POINT);
            wf.Args.SetData(
                DAT.DAT_POLYLINE.ToString(), polyline);
            wf.Args.SetData(
                DAT.DAT_ALIGNMENT.ToString(), alignment);
            wf.Args.SetData(DAT.DAT_STAKEOUT_LINE_SELECTED_START_POINT.ToString(),
                new StationPoint(alignment.GetOffsetLocToOriginal(startStation, 0.0), startStation));
            wf.Args.SetData("UNREADABLE_DATA_KEY", false);

            return (true);
        }

        private void OfferElevationChoiceWorkflow(bool isUsing2D, bool isStakeout)
        {
            // The current settings are captured into fields before the resets at the end of this
            // method replace them.
            mCheckLineElevation = (CheckSettingArgs.CheckLineElevations)CheckSettingArgs.CheckLineElevation.IntValue;
            mCurrentHOffset = CheckSettingArgs.LineHOffset.DoubleValue;
            mCurrentVOffset = CheckSettingArgs.LineVOffset.DoubleValue;

            //Veriy validity of previous elevation setting.
            CheckSettingArgs.CheckLineElevationMethod firstValidMethod = GetCheckLineParamsWorkflow.GetFirstValidMethod(
                isStakeout, isUsing2D, SCS900ShapeObjectDB.Instance.GetDesignSurface() != null
                    && SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface());
            CheckSettingArgs.CheckLineElevations mRightMethod = firstValidMethod.Value;

            // A 2D alignment has no elevations of its own, so the design surface method is forced
            // whatever method was found first.
            if (isUsing2D)
                mRightMethod = CheckSettingArgs.CheckLineElevations.FROM_DESIGN_SURFACE;

            WorkflowArgsQuickModifier wfArgsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckSettingArgs));
            // Resetting start station, offsets and fixed interval means the next line check starts
            // from zero unless these are set again.
            wfArgsModifier.SetDoubleValue(CheckSettingArgs.LineStartStation, 0.0);
            wfArgsModifier.SetDoubleValue(CheckSettingArgs.LineHOffset, 0.0);
            wfArgsModifier.SetDoubleValue(CheckSettingArgs.LineVOffset, 0.0);
            wfArgsModifier.SetIntValue(CheckSettingArgs.CheckLineElevation, (int)mRightMethod);
            wfArgsModifier.SetBoolValue(CheckSettingArgs.CheckLineIsFixedInterval, false);
        }
        #endregion
    }
}
