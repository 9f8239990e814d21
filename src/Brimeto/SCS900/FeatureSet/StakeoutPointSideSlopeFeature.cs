/*
 * Runs a side-slope stakeout from a hinge point. The mode keeps a hinge location and an azimuth,
 * and hands slope choice, catch points and cross-section coordinate conversion to a StakeHelper
 * that it builds with itself as the client. Activate sets the hinge from the previous mode or from
 * the unadjusted stakeout point, may ask for a missing elevation, and then runs the point-offset
 * workflow, which supplies Azimuth and re-initialises the slopes. As the position changes,
 * UpdateStakeoutPoint replaces the stake point with its projection on the cross section. The
 * drawing methods add the slope line in plan view or the cut/fill lines in section view. Each
 * stored shot gets hinge, station-offset and reference-point attributes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;

using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;

#endregion

namespace Brimeto.SCS900.FeatureSet
{
    public class StakeoutPointSideSlopeFeature : StakeoutPointFeature,
                                                 IStakeHelperFeatureClient, IStakeoutSlope, IStakeoutPointSlope
    {
        #region Class Fields And Properties

        /// <summary>
        /// Set by ChangeStakeObject and cleared at the end of a completed Activate. While it is
        /// true, RestorePreviousState claims the back action without calling the base, and a failed
        /// slope workflow after a tap sends the user to 2D point entry.
        /// </summary>
        private bool _recalledFromDifferentMode;

        /// <summary>
        /// Holds only the first mode passed to Activate; later activations do not overwrite it.
        /// </summary>
        private IFeature _previousMode;

        /// <summary>
        /// Built in the constructor with this feature as its client, so the slope, azimuth and
        /// conversion results depend on this feature's state.
        /// </summary>
        protected IStakeHelper m_stakeHelper = null;

        /// <summary>
        /// May be null, or lack an elevation. Activate clears it unless the previous mode was a
        /// point-assign mode. Most drawing and update methods return early when it is null or its z
        /// is missing.
        /// </summary>
        private NLLocation _hingeLocation;

        /// <summary>
        /// Copied from PointSideSlopeArgs.Azimuth after a successful offset workflow and on every
        /// Activate.
        /// </summary>
        private double _azimuth;

        public override FEATURE_TYPE FeatureID
        {
            get
            {
                return FEATURE_TYPE.FT_STAKEOUT_SIDE_SLOPE_POINTS;
            }
        }

        protected override Brimeto.SCS900.Framework.Data.jobPointSubType GetSubType()
        {
            return jobPointSubType.JOB_SUBTYPE_STAKE_SLOPE_OFFSET;
        }

        public IXSectionSlope Slope
        {
            // The helper picks the slope for the current stake point location; this needs
            // m_stakeoutPoint to implement INLPointLocation.
            get { return m_stakeHelper.GetSlope(((INLPointLocation)m_stakeoutPoint).Location); }
        }

        public double HingeAzimuth
        {
            // Read from the helper, not from the _azimuth field. This value is what the stored
            // hinge and reference attributes record.
            get { return m_stakeHelper.Azimuth; }
        }

        /// <summary>
        /// including the vertical
        /// </summary>
        public NLLocation DesignStationLocation
        {
            get
            {
                // Returns an invalid location instead of null, so callers can test IsValid without
                // a null check.
                if (_hingeLocation != null && _hingeLocation.IsValid())
                    return _hingeLocation;

                return NLLocation.GetInvalidLoc();
            }
        }

        public NLLocation PlanLocToXS(NLLocation gpsLoc)
        {
            return ConvertPlanCoordsToCurrentXS(gpsLoc);
        }

        public NLLocation XSLocToPlan(NLLocation xsLoc)
        {
            return ConvertXSCoordsToPlan(xsLoc);
        }

        /// <summary>
        /// called when back button is clicked
        /// </summary>
        /// <returns>true if recall previous mode is handled by this function
        /// false otherwise</returns>
        public override bool RestorePreviousState()
        {
            // While the mode is being re-entered from a stake-object change, the back action is
            // consumed here and the base restore is not run.
            if (_recalledFromDifferentMode)
                return true;

            return base.RestorePreviousState();
        }

        public NLLocation CalcCatchPoint(NLLocation newLoc, double dAngle)
        {
            NLLocation catchPoint;
            // The helper fills the catch point through the out parameter for the given location
            // and angle.
            m_stakeHelper.GetCatchPoint(newLoc, dAngle, out catchPoint);
            return catchPoint;
        }

        protected override NLSmartString GetStakeoutReportLogHeader()
        {
            return SCS900Strings.Log_StakePointSlope;
        }
        #endregion // Class Fields And Properties

        #region Class Constructors/destructors

        public StakeoutPointSideSlopeFeature()
        {
            // The helper must exist before any slope, azimuth or conversion member is read,
            // because each of them dereferences it.
            m_stakeHelper = new StakeHelper(this);
            m_noDetailMode = true;
        }
        #endregion // Constructors/destructors

        public NLLocation HingeLocation
        {
            get { return _hingeLocation; }
            set { _hingeLocation = value; }
        }

        public double Azimuth
        {
            get { return _azimuth; }
            set { _azimuth = value; }
        }

        public SlopeDirectionType Direction
        {
            // Always right. In SetCutFillItems, DrawGuideArrow and DrawPlanSelectedSlopeObject, a
            // location on the left of the hinge line is therefore treated as off the slope.
            get { return SlopeDirectionType.SLOPE_DIRECTION_RIGHT; }
        }

        protected override uint GetReportItems
        {
            get
            {
                // Adds the side-slope item to whatever the base report already includes.
                return base.GetReportItems | (uint)StakeoutReportItems.sideSlope;
            }
        }

        protected override string DesignPointName
        {
            get
            {
                // Asks the shape database for the next free name with the slope prefix on every
                // read.
                return SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SCS900Strings.SlopePrefix);
            }
        }

        protected override double StakeoutSlope
        {
            get
            {
                // The slope value for the current stake point, taken from the same helper lookup
                // as the Slope property.
                return m_stakeHelper.GetSlope(((INLPointLocation)m_stakeoutPoint).Location).Slope;
            }
        }

        protected override void GetNextStakePoint()
        {
            // This function is intentionally left empty, to prevent from geting
            // the next stake point
        }

        protected override void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            title = SCS900Strings.Title_StakeoutPoint;
            items.Add(MenuItems.MI_CHANGESLOPES);
        }

        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return m_UIFactory.CreateStakeoutSideSlopeStatusItem(true);
        }

        protected override IGCMenuItem GetMenuItem(MenuItems item)
        {
            switch (item)
            {
                case MenuItems.MI_CHANGESLOPES:
                    // The handler discards the boolean result of ChangeSideSlopes, so a cancelled
                    // workflow leaves the azimuth and slopes unchanged.
                    return m_UIFactory.CreateMenuItem(SCS900Strings.ChangeSlopes,
                        SCS900Constants.SCS900Images20.ChangeSlopes, (int)MenuItems.MI_CHANGESLOPES,
                        new EventHandler(delegate(object sender, EventArgs e)
                        {
                            ChangeSideSlopes(sender, e);
                        }));
            }

            return base.GetMenuItem(item);
        }

        /// <summary>
        /// Runs the point-offset workflow with the current stake point, looked up by name, as the
        /// origin. Only when the workflow succeeds does it copy the azimuth from the workflow args
        /// and re-initialise the helper's slopes. It returns false otherwise, which Activate relies
        /// on.
        /// </summary>
        protected virtual bool ChangeSideSlopes(object sender, EventArgs e)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ENTER_POINT_OFFSET);
            workflow.Args.SetData(PointSideSlopeArgs.ORIGIN_POINT, SCS900ShapeObjectDB.Instance.GetPointByName(m_stakeoutPoint.Name));
            if (!ExecuteWorkflow(workflow))
                return false;

            Azimuth = PointSideSlopeArgs.Azimuth.DoubleValue;
            
            m_stakeHelper.ReInitSlopes();

            return true;
        }

        /// <summary>
        /// Returns true when either location is null or invalid. Because Direction is right, such
        /// input therefore counts as off-slope wherever this test is used.
        /// </summary>
        public bool LocationIsOnLeft(NLLocation loc)
        {
            if (loc == null || !loc.IsValid() || _hingeLocation == null
                || !_hingeLocation.IsValid())
                return true;

            // A second point 100 units from the hinge at Azimuth plus a quarter turn defines a
            // line through the hinge at right angles to the slope azimuth. The side of that line
            // decides the answer.
            NLLocation pt2 = _hingeLocation.Traverse2D(Azimuth + NLConstants.NL_HALFPI, 100);
            return (NLMath.GetSideOfLine(loc, _hingeLocation, pt2) == NLMath.SideType.LEFT_SIDE);
        }

        public bool ForPoint
        {
            get
            {
                return true;
            }
        }

        protected override bool SupportsSwitchView
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the 3D-point error before anything else, then runs the point-select workflow
        /// asking for an elevation. It returns false if the workflow fails or gives back the
        /// missing-value marker.
        /// </summary>
        private bool UpdatePointIfNeeded(bool required)
        {
            m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_PointMustBe3D);
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_STAKEOUT_POINT_SELECT_POINT_FILE_MANAGER);
            workflow.Args.SetData(ID_STRINGS.SelectedPoint, false);
            workflow.Args.SetData(ID_STRINGS.IncludeElevation, true);
            workflow.Args.SetData(ID_STRINGS.SurfaceLowest, NLConstants.NL_MISSING_DOUBLE);
            workflow.Args.SetData(ID_STRINGS.Elevation, NLConstants.NL_MISSING_DOUBLE);
            workflow.Args.SetData(XorStringDecoder.Decode("", 58150), required);
            if (!ExecuteWorkflow(workflow))
                return false;
            double elev = (double)workflow.Args.GetData(ID_STRINGS.Elevation);
            if (elev == NLConstants.NL_MISSING_DOUBLE)
                return false;

            // The stake point is replaced with a new StakePoint that keeps the old name and plan
            // coordinates and takes the entered elevation as z.
            string name = m_stakeoutPoint.Name;
            NLLocation oldLoc = ((IStakeoutPoint)m_stakeoutPoint).Location;
            m_stakeoutPoint = new StakePoint();
            m_stakeoutPoint.Name = name;
            ((INLPointLocation)m_stakeoutPoint).Location = new NLLocation(oldLoc.x, oldLoc.y, elev);

            return true;
        }

        /// <summary>
        /// Creates the points based on the user input that is aquired
        /// during the workflow.  Derived classes that override
        /// this function must still call this base
        /// function to ensure that all of the common attributes
        /// are properly set.
        /// </summary>
        /// <param name="rawPos">position of rover during shot</param>
        /// <param name="shotLocation">location where point was shot</param>
        /// <returns>point created representing the stakeout measurement</returns>
        protected override IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
        {
            // The base creates the point first. When the base returns null, no slope attributes
            // are written.
            IGCPoint point = base.StakePoint(rawPos, shotLocation, dataModel);

            if (point == null)
                return null;

            IShapeAttributeMap map = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);

            // The offset is the horizontal distance from the hinge to the shot, and the station is
            // marked missing. The same record is stored as both the measured and the design
            // station offset.
            JOB_STATIONOFFSET stationOffset = new JOB_STATIONOFFSET();
            stationOffset.dOffset = _hingeLocation.Inverse(shotLocation);
            stationOffset.dStation = NLConstants.NL_MISSING_COORD;
            map[PointAttributes.MeasuredStationOffset] = stationOffset;
            map[PointAttributes.DesignStationOffset] = stationOffset;

            JOB_STAKEOUT_HINGEPT hingePt;

            if (_hingeLocation != null)
            {
                hingePt = new JOB_STAKEOUT_HINGEPT();
                hingePt.dHingePtElv = _hingeLocation.z;
                hingePt.dHingePtN = _hingeLocation.y;
                // Because Direction is always right, this flag is always false.
                hingePt.bLeft = Direction == SlopeDirectionType.SLOPE_DIRECTION_LEFT;
                hingePt.dHingePtE = _hingeLocation.x;
                hingePt.dAzimuth = HingeAzimuth;
                hingePt.dSlope = StakeoutSlope;

                map[PointAttributes.HingePoint] = hingePt;
            }

            JOB_STAKEOUT_REFPT pivotReference;

            if (m_stakeoutPoint != null)
            {
                // The reference point names the stake point, with zero horizontal and vertical
                // offsets, along the helper's azimuth.
                pivotReference = new JOB_STAKEOUT_REFPT();
                pivotReference.dAzimuth = HingeAzimuth;
                pivotReference.dVOffset = 0.0;
                pivotReference.wzPointName = m_stakeoutPoint.Name;
                pivotReference.dHOffset = 0.0;

                map[PointAttributes.StakeRefPoint] = pivotReference;
            }

            // Writes the filled attribute map back onto the new point.
            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, map);

            return point;
        }

        protected override void ChangeStakeObject(object sender, EventArgs e)
        {
            // The flag is set before the base runs so that the next Activate, and
            // RestorePreviousState, see that this is a re-entry.
            _recalledFromDifferentMode = true;
            base.ChangeStakeObject(sender, e);
        }

        /// <summary>
        /// The order of steps matters. The hinge is settled first, then the base is activated, then
        /// the elevation and slope workflows may run, and finally the azimuth and the fallback
        /// hinge are applied.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (_previousMode == null)
                _previousMode = pPreviousMode;

            // Returning from rod, vehicle or jalon assignment keeps the current hinge; any other
            // previous mode clears it.
            switch (pPreviousMode.FeatureID)
            {
                case FEATURE_TYPE.FT_POINTASSIGNROD:
                case FEATURE_TYPE.FT_POINTASSIGNVEHICLE:
                case FEATURE_TYPE.FT_POINTASSIGNJALON:
                    break;
                default:
                    _hingeLocation = null;
                    break;
            }

            // A previous mode that also keeps a hinge hands its hinge over, which overrides the
            // clearing above.
            if (pPreviousMode is IStakeHelperFeatureClient)
                _hingeLocation = (pPreviousMode as IStakeHelperFeatureClient).HingeLocation;

            if (!base.Activate(pPreviousMode))
                return false;

            // The elevation check and the slope workflow are skipped when the previous mode is a
            // point-slope mode, was cancelled, is the target-machine select mode, or is a
            // point-assign mode.
            if (!(pPreviousMode is IStakeoutPointSlope)
                && !pPreviousMode.IsCancelled
                && pPreviousMode.FeatureID != FEATURE_TYPE.FT_STAKEOUT_TARGET_MACHINE_SELECT //Should not call if the previous is the target select mode and return from RTS point list
                && pPreviousMode.FeatureID != FEATURE_TYPE.FT_POINTASSIGNVEHICLE
                && pPreviousMode.FeatureID != FEATURE_TYPE.FT_POINTASSIGNJALON
                && pPreviousMode.FeatureID != FEATURE_TYPE.FT_POINTASSIGNROD)
            {
                // A stake point without elevation first needs one. If that fails, the mode marks
                // itself cancelled and does not activate.
                if (((INLPointLocation)m_stakeoutPoint).Location.z == NLConstants.NL_MISSING_COORD
                    && !UpdatePointIfNeeded(false))
                {
                    IsCancelled = true;
                    return false;
                }

                if (ChangeSideSlopes(this, new EventArgs()) == false)
                {
                    // After a tap-driven stake-object change, a cancelled slope workflow stacks
                    // the 2D point-entry mode and still reports success. In every other case
                    // activation fails.
                    if (pPreviousMode is StakeTapHandler && _recalledFromDifferentMode)
                    {
                        // Return back to 2D mode until complete workflow is completed.
                        StackMode(FEATURE_TYPE.FT_ENTER_POINT_2D);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Reloaded on every activation, so the azimuth follows the workflow args even when the
            // workflow was skipped.
            Azimuth = PointSideSlopeArgs.Azimuth.DoubleValue;
            if (_hingeLocation == null)
            {
                // When no hinge came from a previous mode, the unadjusted stakeout point becomes
                // the hinge. It borrows the stake point's z if it has no elevation of its own and
                // the stake point is 3D.
                _hingeLocation = ((INLPointLocation)UnadjustedStakeoutPoint).Location;

                if (!_hingeLocation.Is3d() &&
                    ((INLPointLocation)m_stakeoutPoint).Location.Is3d())
                {
                    _hingeLocation = new NLLocation(_hingeLocation.x, 
                        _hingeLocation.y, 
                        ((INLPointLocation)m_stakeoutPoint).Location.z);
                }
            }

            // Cleared only on the success path, so a failed Activate leaves re-entry handling in
            // place.
            _recalledFromDifferentMode = false;
            UpdateTempObjects(null);

            return true;
        }

        protected override void onChangeToStakePoint(object sender, EventArgs e)
        {
            ((INLPointLocation)m_stakeoutPoint).Location = _hingeLocation;
            SwitchMode(FEATURE_TYPE.FT_STAKEOUT_POINT);
        }
        protected override void UpdateStakeoutPoint(NLLocation newLoc)
        {
            // Without a hinge, a valid position or a hinge elevation there is nothing to project,
            // and the stake point is left as it is.
            if (_hingeLocation == null || !newLoc.IsValid() || _hingeLocation.z == NLConstants.NL_MISSING_COORD)
                return;

            NLLocation unadjustedPt;
            // The helper returns the target position on the cross section for the current
            // position.
            m_stakeHelper.GetStakePosOnXS(newLoc, out unadjustedPt);

            string savePointName = m_stakeoutPoint.Name;
            // The stake point is replaced rather than moved, keeping its name, and the target
            // follows it.
            m_stakeoutPoint = new StakePoint();
            ((INLPointLocation)m_stakeoutPoint).Location = unadjustedPt;
            m_stakeoutPoint.Name = savePointName;

            SetTargetLocation(unadjustedPt);

            // Point can't be locked out to a point
            if (((INLPointLocation)m_stakeoutPoint).Location.IsEqual(_hingeLocation))
            {
                HideEnterKey();
                return;
            }

            ShowEnterKey();
        }

        protected override void UpdateSwitchViewButton(NLLocation newLoc)
        {
            // The switch-view button is always made visible. The selected cross-section label
            // appears only in section view with a valid position, and it is cleared otherwise.
            if (!m_mainForm.ShowSwitchViewButton)
                m_mainForm.ShowSwitchViewButton = true;

            if (IsInXSView &&
                    (newLoc != null && newLoc.IsValid() == true))
            {
                m_mainForm.SetViewText(SCS900Strings.Lbl_Selected_X_Section);
                return;
            }
            m_mainForm.SetViewText(NLSmartString.Empty);
        }

        protected override void SetCutFillItems(NLLocation newLoc)
        {
            // An invalid position, or one on the left of the hinge line, is off the slope. For
            // those, only second-surface values are shown, and the first cut/fill and design
            // elevation stay missing.
            if (newLoc == null || !newLoc.IsValid()
                    || (LocationIsOnLeft(newLoc)
                        ? Direction != SlopeDirectionType.SLOPE_DIRECTION_LEFT
                        : Direction != SlopeDirectionType.SLOPE_DIRECTION_RIGHT))
            {
                double designElevation2 = NLConstants.NL_MISSING_COORD;
                double cutFill1 = NLConstants.NL_MISSING_COORD;
                double cutFill2 = NLConstants.NL_MISSING_COORD;
                double thickness = NLConstants.NL_MISSING_COORD;

                SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc,
                    (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
                    MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref designElevation2);

                cutFill2 = NLMath.ComputeCutFill(designElevation2, newLoc.z);

                // Thickness comes from the second surface when it is loaded. Otherwise it comes
                // from the main design surface, but only if that surface is loaded and is a TTM;
                // in all other cases it stays missing.
                if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded())
                {
                    SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(newLoc,
                        (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue, ref thickness);
                }
                else
                {
                    if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() &&
                                SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
                    {
                        SCS900ShapeObjectDB.Instance.GetDesignSurface().
                            GetThicknessToSurface(newLoc,
                            (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue,
                            ref thickness);
                    }
                }

                m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr,
                    FormatHorizontalDistance(designElevation2, false, false));
                m_cutFill1Ctrl.CutFillValueWithParam(cutFill1, 1);
                // The design delta is shown from the same missing first cut/fill value.
                m_designDeltaCtrl.CutFillValueWithParam(cutFill1, 3);
                m_cutFill2Ctrl.CutFillValueWithParam(cutFill2, 2);
                m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(thickness, false, false));
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                    SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);

                return;
            }

            base.SetCutFillItems(newLoc);
        }

        /// <summary>
        /// After the base reset, the hinge is rebuilt when it is missing, has no elevation, or no
        /// longer matches the unadjusted stakeout point.
        /// </summary>
        protected override void ResetStakePointOnReactivate()
        {
            base.ResetStakePointOnReactivate();

            if (m_stakeoutPoint != null)
            {
                if (_hingeLocation == null || !_hingeLocation.Is3d() ||
                    !((INLPointLocation)UnadjustedStakeoutPoint).Location.IsEqual(_hingeLocation))
                {
                    // Get the elevation from the previous point, 
                    NLLocation designLoc = _hingeLocation;
                    // The elevation comes from the old hinge if it is 3D, else from the stake
                    // point if that is 3D. For example, an old hinge at z 5 and a 2D unadjusted
                    // point at (100, 200) give a new hinge of (100, 200, 5).
                    double z;
                    if (designLoc != null && designLoc.Is3d())
                        z = designLoc.z;
                    else
                        z = NLConstants.NL_MISSING_COORD;

                    if (z == NLConstants.NL_MISSING_COORD && ((INLPointLocation)m_stakeoutPoint).Location.Is3d())
                        z = ((INLPointLocation)m_stakeoutPoint).Location.z;

                    _hingeLocation = ((INLPointLocation)UnadjustedStakeoutPoint).Location;

                    if (!_hingeLocation.Is3d() && z != NLConstants.NL_MISSING_COORD)
                        _hingeLocation = new NLLocation(_hingeLocation.x,
                            _hingeLocation.y, z);

                    // Slopes are re-initialised only when the rebuilt hinge has an elevation.
                    if (_hingeLocation.Is3d())
                    {
                        m_stakeHelper.ReInitSlopes();
                    }
                }
            }
        }

        protected override void OnEditControlPoints(object sender, EventArgs e)
        {
            IWorkflow workflow;
            // With no open site document, the user is told a site is required and no workflow
            // runs.
            if (SCS900ShapeObjectDB.Instance.CountOfDocuments() == 0)
            {
                m_UIFactory.ShowInfoMessage(SCS900Strings.Msg_OpenSiteRequired);
                return;
            }
            
            WorkflowArgsQuickModifier args
                = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(PointManagerWorkflowArgs));
            // The control-points-only setting is on for the duration of the manager workflow and
            // is reset afterwards.
            args.SetBoolValue(PointManagerWorkflowArgs.ControlPointsOnly, true);

            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_CONTROL_POINTS_MANAGER);
            CurrentMapFrame().Map.CancelDrawing();
            ExecuteWorkflow(workflow);

            // If the unadjusted point is still 2D after the edit, an elevation is required. On
            // success the hinge keeps its plan position and takes the new z, and the slopes are
            // re-initialised.
            if (!((INLPointLocation)UnadjustedStakeoutPoint).Location.Is3d())
            {
                if (UpdatePointIfNeeded(true))
                {
                    _hingeLocation = new NLLocation(_hingeLocation.x, _hingeLocation.y, ((INLPointLocation)m_stakeoutPoint).Location.z);

                    m_stakeHelper.ReInitSlopes();
                }
            }

            args.ResetParamValue(PointManagerWorkflowArgs.ControlPointsOnly);
            CurrentMapFrame().Map.Redraw();
        }

        protected override void pointManagerClicked(object sender, EventArgs e)
        {
            IWorkflow workflow;
            if (SCS900ShapeObjectDB.Instance.CountOfDocuments() == 0)
            {
                m_UIFactory.ShowInfoMessage(SCS900Strings.Msg_OpenSiteRequired);
                return;
            }

            WorkflowArgsQuickModifier args
                = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(PointManagerWorkflowArgs));
            // Unlike OnEditControlPoints, this turns the control-points-only filter off and does
            // not reset it afterwards.
            args.SetBoolValue(PointManagerWorkflowArgs.ControlPointsOnly, false);

            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_CONTROL_POINTS_MANAGER);
            CurrentMapFrame().Map.CancelDrawing();

            ExecuteWorkflow(workflow);

            if (!((INLPointLocation)UnadjustedStakeoutPoint).Location.Is3d())
            {
                if (UpdatePointIfNeeded(true))
                {
                    _hingeLocation = new NLLocation(_hingeLocation.x,
                        _hingeLocation.y, ((INLPointLocation)m_stakeoutPoint).Location.z);

                    m_stakeHelper.ReInitSlopes();
                }
            }

            CurrentMapFrame().Map.Redraw();

            // The coverage map is refreshed only when the workflow reports that it copied data. A
            // missing flag counts as no copy.
            if (workflow.Args.GetData(ID_STRINGS.DidCopy) != null && (bool)workflow.Args.GetData(ID_STRINGS.DidCopy))
            {
                UpdateCoverageMap();
            }
        }
        protected override NLLocation ConvertPlanCoordsToCurrentXS(NLLocation planLoc)
        {
            return m_stakeHelper.ConvertPlanCoordsToXS(planLoc);
        }

        protected override NLLocation ConvertMouseXSCoordsToPlan(NLLocation planLoc)
        {
            // Mouse and ordinary cross-section coordinates convert to plan through the same helper
            // call.
            return m_stakeHelper.ConvertXSCoordsToPlan(planLoc);
        }

        protected override NLLocation ConvertXSCoordsToPlan(NLLocation planLoc)
        {
            return m_stakeHelper.ConvertXSCoordsToPlan(planLoc);
        }

        /// <summary>
        /// adds the slope line and the selected slope object to the map in plan view.
        /// </summary>
        private void AddTempObjectsPlanView(NLLocation loc)
        {
            if (HingeLocation == null)
                return;

            MapInfiniteLine cutLine = new MapInfiniteLine();
            cutLine.Azimuth = Azimuth;
            cutLine.StartLocation = m_stakeoutPoint != null && ((INLPointLocation)m_stakeoutPoint).Location.IsValid() ?
                ((INLPointLocation)m_stakeoutPoint).Location : HingeLocation;
            cutLine.SelectFlag = true;
            cutLine.Color = System.Drawing.Color.LightGray;

            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(cutLine);

            // The highlighted slope line is drawn only when there is a valid stake point. The plan
            // map's temporary objects are redrawn afterwards.
            if (m_stakeoutPoint != null && ((INLPointLocation)m_stakeoutPoint).Location.IsValid())
                DrawPlanSelectedSlopeObject(loc);

            MapManager.GetPlanMap().RedrawTemporaryObjects(new System.Drawing.Rectangle(), true);
        }

        /// <summary>
        /// Nothing is drawn without a valid target and a valid position.
        /// </summary>
        protected override void DrawGuideArrow(NLLocation loc)
        {
            if (m_StakeTargetLocation == null || !m_StakeTargetLocation.IsValid() ||
                loc == null || !loc.IsValid())
                return;

            if (IsInXSView)
            {
                // In section view the guide needs a 3D position on the slope side. Plan view draws
                // the guide on either side.
                if (!loc.Is3d())
                    return;

                if (LocationIsOnLeft(loc)
                    ? Direction != SlopeDirectionType.SLOPE_DIRECTION_LEFT
                    : Direction != SlopeDirectionType.SLOPE_DIRECTION_RIGHT)
                    return;
            }

            AddSelectedPointToMap(m_StakeTargetLocation, System.Drawing.Color.LightGreen);

            if (!NLLocation.IsNullOrInvalid(loc))
                UpdateTempLine(loc, m_StakeTargetLocation,
                    NLConstants.NL_GREENCOLOR, true);
        }

        /// <summary>
        /// The line is light gray by default and is coloured only when the position lies on the
        /// slope side.
        /// </summary>
        protected virtual void DrawPlanSelectedSlopeObject(NLLocation loc)
        {
            MapInfiniteLine cutLine = new MapInfiniteLine();
            cutLine.Azimuth = Azimuth;
            cutLine.StartLocation = HingeLocation;
            cutLine.SelectFlag = true;
            cutLine.Color = System.Drawing.Color.LightGray;

            if (loc != null
                    && (LocationIsOnLeft(loc)
                        ? Direction == SlopeDirectionType.SLOPE_DIRECTION_LEFT
                        : Direction == SlopeDirectionType.SLOPE_DIRECTION_RIGHT))
            {
                // With both slopes enabled, the colour follows the elevation: for example, a hinge
                // at z 100 and a position at z 101 give red for cut, and z 99 gives blue for fill.
                // With only one slope enabled, that slope's colour is used.
                if (PointSideSlopeArgs.UseCutSlope.BoolValue
                 && PointSideSlopeArgs.UseFillSlope.BoolValue)
                {
                    cutLine.Color = loc.z > HingeLocation.z ? System.Drawing.Color.Red : System.Drawing.Color.Blue;
                }
                else if (PointSideSlopeArgs.UseCutSlope.BoolValue
                 || PointSideSlopeArgs.UseFillSlope.BoolValue)
                {
                    cutLine.Color = PointSideSlopeArgs.UseCutSlope.BoolValue ? System.Drawing.Color.Red : System.Drawing.Color.Blue;
                }
            }

            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(cutLine);
        }

        /// <summary>
        /// In section coordinates the hinge sits at offset 0 at its own elevation. Each enabled
        /// slope becomes a line at the helper's cut or fill azimuth, and the hinge is marked with a
        /// black point.
        /// </summary>
        private void AddCutFillLinesToSection(NLLocation e)
        {
            if (PointSideSlopeArgs.UseCutSlope.BoolValue)
            {
                MapInfiniteLine line = new MapInfiniteLine();
                line.StartLocation = new NLLocation(0, _hingeLocation.z);
                line.SelectFlag = true;
                line.Azimuth = m_stakeHelper.CutSlopeAzimuth;
                line.Color = System.Drawing.Color.Red;
                MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
            }

            if (PointSideSlopeArgs.UseFillSlope.BoolValue)
            {
                MapInfiniteLine line = new MapInfiniteLine();
                line.StartLocation = new NLLocation(0, _hingeLocation.z);
                line.Azimuth = m_stakeHelper.FillSlopeAzimuth;
                line.SelectFlag = true;
                line.Color = System.Drawing.Color.Blue;
                MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
            }

            MapPoint point = new MapPoint();
            point.Color = System.Drawing.Color.Black;
            point.SelectFlag = true;
            point.AlwaysDrawFlag = true;
            point.PointWidth = 2;
            point.Location = new NLLocation(0, _hingeLocation.z);
            MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(point);
        }

        protected override void AddTempObjects(NLLocation loc)
        {
            double myDefAzimuth = Azimuth;

            // Slope graphics are skipped while the azimuth is the missing-value marker. The base
            // temporary objects are always added afterwards.
            if (myDefAzimuth != NLConstants.NL_MISSING_DOUBLE)
            {
                if (IsInXSView) 
                    AddCutFillLinesToSection(loc);
                else
                    AddTempObjectsPlanView(loc);    
            }

            base.AddTempObjects(loc);
        }
        
        protected override BaseStakeoutModel CreateStakeoutModel()
        {
            // The data model is built for this feature around the current stake point.
            return new StakeoutSideSlopeDataModel(this, m_stakeoutPoint, false);
        }

        protected override void InitDataModel(BaseStakeoutModel dataModel, NLLocation shotLocation)
        {
            base.InitDataModel(dataModel, shotLocation);
        }
    }
}
