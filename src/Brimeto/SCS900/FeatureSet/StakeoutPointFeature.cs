/*
 * Runs the stake-out of a single point: the user navigates to a target point, and a measured shot
 * there is stored as a staked job point linked to its design point. Activate resolves two points,
 * either from the previous feature or from GlobalData.NewStakeObject. m_unadjustedStakeoutPoint is
 * the design point as found, and m_stakeoutPoint is the target actually navigated to, often a
 * fresh StakePoint copy whose elevation may be replaced or offset. Each position update draws the
 * guide arrow and temporary line, refreshes go and delta info against m_StakeTargetLocation, and
 * switches the detail-mode drawing on within DETAILMODE_DISTANCE of the target. MeasurePoint
 * builds a stakeout model and calls StakePoint, which asks for the top of stake, runs the record
 * prompt workflow, logs the report and writes the job point. Deactivate detaches the detail-mode
 * drawing, disposes the buttons and clears the global move-back flag; Reactivate refreshes the
 * target from the database and restores that flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// FeatureID and most members are virtual, and several methods branch on StakeoutCatch,
    /// StakeoutSlope, StakeoutRoad, StakeoutSurface and StakeoutLine, so derived features reuse
    /// this whole flow and change it through the hooks.
    /// </summary>
    public class StakeoutPointFeature : BaseMeasurePointFeature, IFeature, IStakeoutFeature, IStakeoutPointFeature
    {
        /// <summary>
        /// Compared with plan Inverse distances to the target using a strict less-than. A user 1.5
        /// from the target turns detail mode on; a user exactly 2.0 away does not.
        /// </summary>
        public const double DETAILMODE_DISTANCE = 2.0;

        /// <summary>
        /// The point as found in the source (design or database object). GetDesignElevationChange,
        /// onChangeStakePointElevation and the design link in StakePoint take their design
        /// elevation or design object from it.
        /// </summary>
        protected IGCPoint m_unadjustedStakeoutPoint;
        /// <summary>
        /// The target actually staked, which GetStakeoutObject, ResetStakePointOnReactivate and
        /// onChangeStakePointElevation often replace with a new StakePoint copy. Code that needs
        /// the database object must therefore match it by name, not by reference.
        /// </summary>
        protected IGCPoint m_stakeoutPoint;
        /// <summary>
        /// Created lazily in SetEnterKeyText only for a connected instrument without servo, and
        /// disposed and nulled in Deactivate, so the next activation creates new buttons.
        /// </summary>
        private IGCBitmapButtonControl m_targetButton;
        private IGCBitmapButtonControl m_measureButton;

        public override FEATURE_TYPE FeatureID => FEATURE_TYPE.StakeoutPoint;

        /// <summary>
        /// Holds the missing-value sentinel unless a top-of-stake value was entered; StakePoint
        /// resets it at the start of each call before prompting.
        /// </summary>
        protected double m_topOfStakeElevation = NLConstants.MissingValue;

        /// <summary>
        /// While true, ToggleDetailModeIfNeeded never enables detail mode and ShowGoNorthEast falls
        /// back to its plain distance test.
        /// </summary>
        protected bool m_noDetailMode;
        /// <summary>
        /// Target used by AfterPositionUpdated for go and delta NEZ info; in this class it is
        /// written only through SetTargetLocation.
        /// </summary>
        protected NLLocation m_StakeTargetLocation;
        /// <summary>
        /// Activate resets it to invalid. PositionUpdated replaces it only after the user moves
        /// more than 0.75 from it.
        /// </summary>
        protected NLLocation m_LastMeasuredLocation = NLLocation.GetInvalidLoc();

        /// <summary>
        /// When true, the target elevation is taken as the design elevation plus an offset instead
        /// of an absolute value. It is set from the previous stakeout feature in GetStakeoutObject
        /// or from the ChangeStakePointElevation workflow.
        /// </summary>
        private bool m_hasOffset;

        /// <summary>
        /// Created once on the first Activate and then kept. It is added to the plan map on
        /// Activate and Reactivate and removed on Deactivate, so the same instance is attached and
        /// detached repeatedly.
        /// </summary>
        private IGCDetailModeDrawOperation m_detailModeDrawOperation;
        protected IGCDetailModeDrawOperation DetailModeDrawOperation => m_detailModeDrawOperation;

        protected double m_dMoveAngle = NLConstants.MissingValue;

        /// <summary>
        /// Deactivate clears GlobalData.bMoveBackToLastMeasureFeature, so Activate saves the value
        /// here and Reactivate writes it back.
        /// </summary>
        private bool m_savedMoveBackToLastMeasureFeature;

        public StakeoutPointFeature()
        {
        }

        public override object GetSelectedObject()
        {
            // Returns the target copy, not necessarily the database object it came from.
            return m_stakeoutPoint;
        }

        public IGCPoint StakeoutPoint
        {
            get
            {
                return m_stakeoutPoint;
            }
            set
            {
                m_stakeoutPoint = value;
            }
        }

        public bool HasOffset => m_hasOffset;

        protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
        {
            selectedObj = m_stakeoutPoint;
            return CogoSettingsArgs.SelectedObjType.Point;
        }

        /// <summary>
        /// Opens the point manager listing all points, not just control points, and cancels any map
        /// drawing first. The current target goes in as IgnoreSortedIndex.
        /// </summary>
        protected override void pointManagerClicked(object sender, EventArgs e)
        {
            var piMan = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(PointManagerWorkflowArgs));
            piMan.SetBoolValue(PointManagerWorkflowArgs.ControlPointsOnly, false);

            var mMap = CurrentMapFrame().Map;
            mMap.CancelDrawing();

            var piFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PointManager);
            if (m_stakeoutPoint != null)
            {
                piFlow.Args.SetData(PointManagerWorkflowArgs.IgnoreSortedIndex, m_stakeoutPoint);
            }
            ExecuteWorkflow(piFlow);
            mMap.Redraw();
            // The null check comes before the unboxing cast, so a workflow that never set
            // SelectionChanged skips the coverage update instead of throwing.
            if (piFlow.Args.GetData(PointManagerWorkflowArgs.SelectionChanged) != null && (bool)piFlow.Args.GetData(PointManagerWorkflowArgs.SelectionChanged))
            {
                UpdateCoverageMap();
            }
        }

        /// <summary>
        /// Handles three tap-and-hold codes itself and returns true for them; every other code, and
        /// a delete that does not hit the target, goes to the base class.
        /// </summary>
        protected override bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
        {
            var tappedPoint = shObj as IGCPoint;
            if (iCode == TapHoldHelper.constDeletePoint)
            {
                // The tapped object is matched by reference or by name, because m_stakeoutPoint is
                // often a StakePoint copy while the map shows the database point.
                if (m_stakeoutPoint != null && (m_stakeoutPoint == shObj || tappedPoint != null && m_stakeoutPoint.Name.Equals(tappedPoint.Name)))
                {
                    UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeleteCurrentStakedPoint);
                    return true;
                }
            }
            else if (iCode == TapHoldHelper.constEditControlOrStakeData)
            {
                var ip = shObj as IGCPoint;
                if (m_stakeoutPoint != null && (m_stakeoutPoint == shObj || (ip != null && m_stakeoutPoint.Name.Equals(ip.Name))))
                {
                    // The edit is deferred with BeginInvoke until after the tap-and-hold handler
                    // returns. Afterwards the target is reloaded by name so the edited coordinates
                    // become the new target, and the temporary map objects are redrawn.
                    m_mainForm.BeginInvoke(new Action(() =>
                    {
                        TapHoldHelper.EditObjectData(shObj as IGCPoint, MapManager, ExecuteWorkflow);

                        var newPoint = SCS900ShapeObjectDB.Instance.GetPointByName(m_stakeoutPoint.Name);
                        m_stakeoutPoint = newPoint;
                        UpdateTempObjects(null);
                    }));
                    return true;
                }
            }
            else if (iCode == TapHoldHelper.constDeleteLine)
            {
                var pl = shObj as IGCPolyline;
                // Deferred with BeginInvoke. The user confirms twice, first for the line and then
                // for its points, and the current target is passed to DeleteLine in pointsToKeep.
                m_mainForm.BeginInvoke(new Action(() =>
                {
                    var pointsToKeep = new List<IGCPoint>();
                    if (m_stakeoutPoint != null)
                    {
                        pointsToKeep.Add(m_stakeoutPoint);
                    }
                    if (pl == null)
                    {
                        return;
                    }
                    var confirmLine = UIFactory.ShowMessageBox((NLSmartString)SCS900Strings.Warning_DeleteLineFormat((NLSmartString)NLSmartString.FromFixedText((string)pl[PolylineAttributes.Description])), MessageBoxType.YesNo);
                    if (confirmLine != MessageBoxResultType.Yes)
                    {
                        return;
                    }
                    var deletePoints = UIFactory.ShowMessageBox(SCS900Strings.Warning_DeleteAllPointsOnLine, MessageBoxType.YesNo) == MessageBoxResultType.Yes;
                    if (deletePoints)
                    {
                        // Shows a message for each vertex that is the current target; DeleteLine
                        // still runs afterwards with pointsToKeep.
                        for (var index = 0; index < pl.PointCount; index++)
                        {
                            if (pl.GetPoint(index) == m_stakeoutPoint)
                            {
                                UIFactory.ShowErrorMessage(SCS900Strings.Warning_CannotDeletePointOnLine);
                            }
                        }
                    }
                    TapHoldHelper.DeleteLine(pl, deletePoints, pointsToKeep, MapManager);
                }));
                return true;
            }

            return base.ProcessTapHold(iCode, shObj, locTap);
        }

        /// <summary>
        /// The unselect code clears the reference line. Any other code selects the tapped polyline
        /// through TapHoldHelper and returns false only when that selection fails. A null object
        /// returns true right after selection. When ShouldClearRefLineChangeWorkingAlignment is
        /// set, the polyline also becomes the working alignment and the coverage map is recomputed,
        /// which the override below limits to road, surface and line features.
        /// </summary>
        public override bool SelectReferenceAlignmentFromTapAndHold(int iCode, object shObj, NLLocation locTap, bool bPromptForSettings)
        {
            if (iCode == TapHoldHelper.constUnselectRefLine)
            {
                return HandleClearReferenceLine();
            }
            else
            {
                if (!TapHoldHelper.SelectReferenceLine(MapManager, shObj as IGCPolyline, true, ExecuteWorkflow, bPromptForSettings, UIFactory))
                    return false;

                if (shObj == null)
                {
                    return true;
                }

                var bShouldClearRefLine = ShouldClearRefLineChangeWorkingAlignment;
                if (bShouldClearRefLine)
                {
                    SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(shObj as IGCPolyline);
                    ReComputeCoverageMapOnActivate(null, false);
                }
                return true;
            }
        }

        /// <summary>
        /// Resolves both points from one of three sources in order: a point-or-line-start feature,
        /// a pending GlobalData.NewStakeObject point, or a previous stakeout feature. It falls back
        /// to NewStakeObject and returns false when no point results. On success the guide arrow is
        /// pointed at the new target.
        /// </summary>
        protected virtual bool GetStakeoutObject(IFeature pPreviousMode)
        {
            IGCPoint stakeoutPointHeight = null;

            // A new StakePoint copies the source location, name and description code. A 2D source
            // takes the feature's StakePointElevation unless it is missing. Example: source (100,
            // 200) with no height and elevation 12.5 becomes target (100, 200, 12.5).
            if (pPreviousMode is IStakeoutPointOrLineStartFeature)
            {
                var p1 = (IStakeoutPointOrLineStartFeature)pPreviousMode;
                var stakeoutObj = p1.StakingObject as IGCPoint;
                if (stakeoutObj == null)
                {
                    return false;
                }
                m_stakeoutPoint = new StakePoint();
                var skPoint = m_stakeoutPoint;

                var sourceLoc = stakeoutObj.Location;
                skPoint.Location = sourceLoc;
                if (!m_stakeoutPoint.Location.Is3d())
                {
                    if (!NLConstants.IsMissingValue(p1.StakePointElevation))
                    {
                        m_stakeoutPoint.Location = new NLLocation(sourceLoc.x, sourceLoc.y, p1.StakePointElevation);
                    }
                }
                m_stakeoutPoint.Name = stakeoutObj.Name;
                ((StakePoint)m_stakeoutPoint).Code = stakeoutObj[PointAttributes.Description] as string;
                m_unadjustedStakeoutPoint = stakeoutObj;
                if (stakeoutObj[PointAttributes.Name] != null)
                {
                    (m_stakeoutPoint as StakePoint).m_name = stakeoutObj[PointAttributes.Name] as string;
                }
            }
            else if (GlobalData.NewStakeObject is IGCPoint)
            {
                // Both fields refer to the same object here, so GetDesignElevationChange returns 0
                // for this case unless m_hasOffset was already set.
                m_unadjustedStakeoutPoint = m_stakeoutPoint = (IGCPoint)GlobalData.NewStakeObject;
            }
            else if (pPreviousMode is IStakeoutFeature)
            {
                // Coming from another stakeout feature, the target is rebuilt from its unadjusted
                // point. If that design point has no valid vertical, the previous target's height
                // and offset flag are carried over so an elevation already entered is not lost.
                m_unadjustedStakeoutPoint = ((IStakeoutFeature)pPreviousMode).UnadjustedStakeoutPoint;
                if (m_unadjustedStakeoutPoint != null)
                {
                    m_stakeoutPoint = new StakePoint();
                    m_stakeoutPoint.Name = m_unadjustedStakeoutPoint.Name;

                    m_stakeoutPoint.Location = m_unadjustedStakeoutPoint.Location;
                    if (!m_unadjustedStakeoutPoint.Location.IsVerticalValid() &&
                         pPreviousMode is IStakeoutPointFeature &&
                         ((IStakeoutPointFeature)pPreviousMode).StakeoutPoint != null)
                    {
                        stakeoutPointHeight = ((IStakeoutPointFeature)pPreviousMode).StakeoutPoint;
                        if (stakeoutPointHeight.Location.IsVerticalValid())
                        {
                            m_hasOffset = ((IStakeoutPointFeature)pPreviousMode).HasOffset;
                            m_stakeoutPoint.Location = new NLLocation(m_unadjustedStakeoutPoint.Location.x, m_unadjustedStakeoutPoint.Location.y, stakeoutPointHeight.Location.z);
                        }
                    }
                }
            }

            // Reached when no branch above produced a target, for example when the previous
            // feature's unadjusted point was null.
            if (m_stakeoutPoint == null)
            {
                m_unadjustedStakeoutPoint = m_stakeoutPoint = GlobalData.NewStakeObject as IGCPoint;
            }
            if (m_stakeoutPoint == null)
            {
                return false;
            }

            SetTargetLocation(GetGuideArrowLocation());

            return true;
        }

        public IGCPoint UnadjustedStakeoutPoint => m_unadjustedStakeoutPoint;

        /// <summary>
        /// Non-zero only when both points exist, m_hasOffset is set and the design height is valid.
        /// Example: design z 10.0 and target z 10.3 give 0.3; without an offset it returns 0.
        /// </summary>
        protected virtual double GetDesignElevationChange()
        {
            var pt = m_stakeoutPoint;
            if (pt == null || m_unadjustedStakeoutPoint == null) { return 0; }

            if (!m_hasOffset || !m_unadjustedStakeoutPoint.Location.IsVerticalValid())
            {
                return 0;
            }
            return pt.Location.z - m_unadjustedStakeoutPoint.Location.z;
        }

        /// <summary>
        /// Empty hook, called after Activate and after the stake elevation changes, for derived
        /// features to refresh elevation-dependent state.
        /// </summary>
        protected override void OnDesignElevationChange()
        {
        }

        /// <summary>
        /// The light bar is created only when the ShowLightBar option is on and none exists yet;
        /// otherwise the existing one is refreshed and added again.
        /// </summary>
        protected override void AddLeftBars()
        {
            if (MapOptionArgs.ShowLightBar.BoolValue)
            {
                var tempLightbar = m_lightBar;
                if (tempLightbar == null)
                {
                    m_lightBar = m_UIFactory.CreateLightbar();
                }
                m_lightBar.RefreshDisplay();
                m_mainForm.AddLightbar(m_lightBar);
            }
        }

        /// <summary>
        /// Disposes and nulls the light bar, so the next AddLeftBars builds a new one.
        /// </summary>
        protected override void RemoveLeftBars()
        {
            var tempLightbar = m_lightBar;
            if (tempLightbar != null)
            {
                tempLightbar.Dispose();
            }
            m_lightBar = null;
        }

        /// <summary>
        /// Returns true, meaning activation was handled here, only when the previous feature is a
        /// cancelled work order; the feature then switches to the main menu. bSuccess is true in
        /// every case.
        /// </summary>
        public override bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess)
        {
            var successFlag = true;
            bSuccess = successFlag;
            var workOrderFeature = pPreviousMode as OpenWorkOrderFeature;
            if (
                (null != workOrderFeature)
                && (workOrderFeature.WasCancelled()))
            {
                SwitchMode(FEATURE_TYPE.MainMenu);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the target's location, or an invalid location when there is no target; an
        /// invalid location clears the map arrow in SetMapGuideArrow.
        /// </summary>
        protected virtual NLLocation GetGuideArrowLocation()
        {
            if (m_stakeoutPoint != null)
            {
                var l1 = m_stakeoutPoint.Location;
                return l1;
            }
            else
            {
                return NLLocation.GetInvalidLoc();
            }
        }

        /// <summary>
        /// Order matters: the stake object is resolved before base.Activate, and the label, map
        /// highlight, guide arrow and temporary objects are set up only after base.Activate
        /// succeeds. A null previous feature fails at once.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (pPreviousMode == null)
            {
                return false;
            }

            var selectQm = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            // Records this feature as the last object method used in the select-objects workflow.
            selectQm.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, (int)FeatureID);

            // A pending NewStakeObject point is always resolved. Otherwise resolution is skipped
            // when returning from reference-line selection or from a cancelled feature, which
            // keeps the current target.
            if (GlobalData.NewStakeObject is IGCPoint)
            {
                if (!GetStakeoutObject(pPreviousMode))
                {
                    return false;
                }
            }
            else if (!(pPreviousMode is ISelectReferenceLine) && !pPreviousMode.IsCancelled)
            {
                if (!GetStakeoutObject(pPreviousMode))
                {
                    return false;
                }
            }

            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            if (m_stakeoutPoint != null)
            {
                // Catch and slope features show the missing-value text for the design elevation
                // label; all others show the target's z.
                if (FeatureID != FEATURE_TYPE.StakeoutCatch && FeatureID != FEATURE_TYPE.StakeoutSlope)
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(m_stakeoutPoint.Location.z, false, false));
                }
                else
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, (NLSmartString)NLConstants.NL_MISSING_SMARTSTRING);
                }
                AddSelectedPointToMap(m_stakeoutPoint, Color.LightGreen);
            }

            SetTargetLocation(GetGuideArrowLocation());
            // Cleared so the 0.75 movement tracking in PositionUpdated starts fresh with the first
            // position of this activation.
            m_LastMeasuredLocation = NLLocation.GetInvalidLoc();
            OnDesignElevationChange();
            UpdateTempObjects(null);
            MapManager.GetXSectionMap().SetXSection(null);
            var tempDet = m_detailModeDrawOperation;
            if (tempDet == null)
            {
                // Whether the instrument is connected and in remote mode is read only when the
                // draw operation is first created; later activations reuse that instance.
                var lb = InstrumentsInterface.TheInstruments.ConnectedToInstrument && InstrumentsInterface.TheInstruments.IsInRemoteMode();
                m_detailModeDrawOperation = UIFactory.CreateDetailModeDrawOperation(lb);
                m_detailModeDrawOperation.CurrentMapFrame = CurrentMapFrame();
            }
            MapManager.GetPlanMap().AddDrawingOperations(m_detailModeDrawOperation);
            m_detailModeDrawOperation.AddEnableDetailModeChangeListener((IDetailModeVisibilityChangeListner)MapManager.GetPlanMap());
            m_savedMoveBackToLastMeasureFeature = GlobalData.bMoveBackToLastMeasureFeature;

            return true;
        }

        /// <summary>
        /// Point, catch, slope and any other feature return early without recomputing; only road,
        /// surface and line features pass on to the base recompute.
        /// </summary>
        protected override void ReComputeCoverageMapOnActivate(IFeature pPreviousMode, bool bForceRecompute)
        {
            if (this.FeatureID != FEATURE_TYPE.StakeoutRoad && this.FeatureID != FEATURE_TYPE.StakeoutSurface && this.FeatureID != FEATURE_TYPE.StakeoutLine)
            {
                return;
            }

            base.ReComputeCoverageMapOnActivate(pPreviousMode, bForceRecompute);
        }

        public override void Init(IApplication application, IGCMapManager mapManager, IFeatureController featureController)
        {
            base.Init(application, mapManager, featureController);
        }

        /// <summary>
        /// Stores the target used for go and delta info and redraws the map guide arrow toward it.
        /// </summary>
        protected virtual void SetTargetLocation(NLLocation loc)
        {
            var temploc = loc;
            {
                m_StakeTargetLocation = temploc;
                SetMapGuideArrow(temploc);
            }
        }

        /// <summary>
        /// With a connected instrument that has no servo, each new horizontal and vertical angle
        /// changes the move angle shown with the arrow, so the arrow is recomputed every time.
        /// </summary>
        protected override void OnNewHAVA(double ha, double va)
        {
            {
                base.OnNewHAVA(ha, va);
            }
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument
             && !InstrumentsInterface.TheInstruments.HasServo)
            {
                SetMapGuideArrow(GetGuideArrowLocation());
            }
        }

        /// <summary>
        /// The angles stay missing, and the arrow gets only a location, except with a connected
        /// instrument without servo. There, the arrow is hidden by an invalid location while detail
        /// mode is enabled; otherwise the last horizontal angle and the angle to the design are
        /// passed.
        /// </summary>
        protected virtual void SetMapGuideArrow(NLLocation loc)
        {
            var hAngle = NLConstants.MissingValue;
            var dMoveAngle = NLConstants.MissingValue;
            // The flag is true when loc is null or invalid, so the instrument branch runs only for
            // a usable target.
            var validTargetLoc = NLLocation.IsNullOrInvalid(loc);
            if (!validTargetLoc)
            {
                if (InstrumentsInterface.TheInstruments.ConnectedToInstrument
                    && !InstrumentsInterface.TheInstruments.HasServo)
                {
                    if ((null != DetailModeDrawOperation) &&
                        (DetailModeDrawOperation.Enable))
                    {
                        loc = NLLocation.GetInvalidLoc();
                    }
                    else
                    {
                        hAngle = InstrumentsInterface.TheInstruments.LastTakenHAngle;
                        dMoveAngle = InstrumentsInterface.TheInstruments.ComputeHAToDesign(loc);
                    }
                }
            }
            MapManager.GetPlanMap().SetGuideArrow(loc, hAngle, dMoveAngle);
        }

        /// <summary>
        /// Removes the temporary objects and redraws them, detaches the detail-mode drawing but
        /// keeps it for reuse, and clears the target, all before base.Deactivate. After the base
        /// call the buttons are disposed and the move-back flag is cleared.
        /// </summary>
        public override bool Deactivate(bool bFromWorkflow)
        {
            {
                RemoveTempObjects();
            }
            var tempRef = _currentMapFrame;
            if (tempRef != null)
            {
                var map = _currentMapFrame.Map;
                map.RedrawTemporaryObjects(default(Rectangle), true);
            }
            var tempDet = m_detailModeDrawOperation;
            if (tempDet != null)
            {
                tempDet.RemoveEnableDetailModeChangeListener((IDetailModeVisibilityChangeListner)MapManager.GetPlanMap());
                MapManager.GetPlanMap().RemoveDrawingOperations(m_detailModeDrawOperation);
            }
            // An invalid location also clears the plan map's guide arrow through SetMapGuideArrow.
            SetTargetLocation(NLLocation.GetInvalidLoc());

            base.Deactivate(bFromWorkflow);
            if (m_targetButton != null)
            {
                m_targetButton.Dispose();
                m_targetButton = null;
            }

            if (m_measureButton != null)
            {
                m_measureButton.Dispose();
                m_measureButton = null;
            }
            GlobalData.bMoveBackToLastMeasureFeature = false;
            return true;
        }

        /// <summary>
        /// The target is refreshed from the database first, so the guide arrow, the label and the
        /// temporary objects all use the refreshed point.
        /// </summary>
        public override bool Reactivate()
        {
            ResetStakePointOnReactivate();

            SetTargetLocation(GetGuideArrowLocation());
            var bReactivate = base.Reactivate();
            var tempStakeout = m_stakeoutPoint;
            if (tempStakeout != null)
            {
                if (FeatureID == FEATURE_TYPE.StakeoutCatch || FeatureID == FEATURE_TYPE.StakeoutSlope)
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, (NLSmartString)NLConstants.NL_MISSING_SMARTSTRING);
                }
                else
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(m_stakeoutPoint.Location.z, false, false));
                }
            }
            if (m_detailModeDrawOperation != null)
            {
                // Refreshes the draw operation's user angle before it is attached again to the
                // plan map, because Deactivate detached it.
                m_detailModeDrawOperation.UpdateUserAngle();
                MapManager.GetPlanMap().AddDrawingOperations(m_detailModeDrawOperation);
                m_detailModeDrawOperation.AddEnableDetailModeChangeListener((IDetailModeVisibilityChangeListner)MapManager.GetPlanMap());
            }
            UpdateTempObjects(null);
            GlobalData.bMoveBackToLastMeasureFeature = m_savedMoveBackToLastMeasureFeature;
            return bReactivate;
        }

        /// <summary>
        /// Only control or stakeout points are reloaded by name. If the name is no longer found,
        /// both fields end up as the current target. Otherwise a new StakePoint takes the database
        /// x and y and keeps its own elevation and code. Example: target z missing and database
        /// point (5, 6, 7) in 3D give (5, 6, 7); target z 8.2 gives (5, 6, 8.2).
        /// </summary>
        protected virtual void ResetStakePointOnReactivate()
        {
            var pt = m_stakeoutPoint;
            if (pt != null)
            {
                if (pt.IsControlPoint() || pt.IsStakeoutPoint())
                {
                    var cPt = SCS900ShapeObjectDB.Instance.GetPointByName(pt.Name);
                    m_unadjustedStakeoutPoint = cPt;
                    if (m_unadjustedStakeoutPoint == null)
                    {
                        m_unadjustedStakeoutPoint = m_stakeoutPoint;
                        return;
                    }

                    var elev = m_stakeoutPoint.Location.z;
                    var name = m_stakeoutPoint.Name;
                    var code = m_stakeoutPoint[PointAttributes.Description] as string;

                    m_stakeoutPoint = new StakePoint();
                    m_stakeoutPoint.Name = name;
                    ((StakePoint)m_stakeoutPoint).Code = code;
                    m_stakeoutPoint.Location = new NLLocation(m_unadjustedStakeoutPoint.Location.x, m_unadjustedStakeoutPoint.Location.y, m_unadjustedStakeoutPoint.Location.Is3d() && NLConstants.IsMissingValue(elev) ? m_unadjustedStakeoutPoint.Location.z : elev);
                }
            }
        }

        /// <summary>
        /// The enter key shows only when the measure button does not exist or is hidden.
        /// </summary>
        protected override bool ShouldShowEnteryKey()
        {
            return (m_measureButton == null || !m_measureButton.Visible);
        }

        /// <summary>
        /// A connected instrument without servo gets two buttons in place of the enter key:
        /// measure, and target, which stakes like Enter. Any other setup shows the enter key
        /// labelled Stake. The buttons and their click handlers are created only once, while the
        /// fields are null.
        /// </summary>
        protected override void SetEnterKeyText()
        {
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                if (!InstrumentsInterface.TheInstruments.HasServo)
                {
                    HideEnterKey();

                    if (m_measureButton == null)
                    {
                        m_measureButton = UIFactory.CreateBitmapButtonControl((UIBitmapButton.RightDownArrow));
                        m_measureButton.HasBorder = false;
                        m_measureButton.Click += OnMeasureButtonClick;
                    }

                    if (m_targetButton == null)
                    {
                        m_targetButton = UIFactory.CreateBitmapButtonControl((UIBitmapButton.Target));
                        m_targetButton.HasBorder = false;
                        m_targetButton.Click += OnTargetButtonClick;
                    }
                    m_mainForm.AddDualRightButtons(m_measureButton, m_targetButton);
                    m_measureButton.Visible = true;
                    m_targetButton.Visible = true;

                    return;
                }
            }
            ShowEnterKey();

            if (m_enterKey != null)
            {
                m_enterKey.Text = SCS900Strings.Btn_Stake;
            }

        }

        private void OnMeasureButtonClick(object e, System.EventArgs g)
        {
            // Takes a measurement; the returned data is not used here.
            EnsureConnectionThenGetMeasurement(true, out var data, false);
        }

        private void OnTargetButtonClick(object e, System.EventArgs g)
        {
            OnEnter();
        }

        /// <summary>
        /// Auto-measure is disabled, so a point is stored only when the user acts.
        /// </summary>
        protected override bool ShouldDoAutoMeasure(IPosition data, NLLocation newLoc)
        {
            return false;
        }

        /// <summary>
        /// With the move-back flag set, the shot is stored without advancing to the next point and,
        /// on success, the feature returns to the last measure feature. Otherwise a successful shot
        /// advances through GetNextStakePoint.
        /// </summary>
        protected override void OnEnter()
        {
            var moveBackToLastMeasureFeature = GlobalData.bMoveBackToLastMeasureFeature;
            if (DoMeasure(true, !moveBackToLastMeasureFeature))
            {
                if (moveBackToLastMeasureFeature)
                {
                    SwitchMode((FEATURE_TYPE)GlobalData.lastMeasureFeatureType);
                }
            }
        }

        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            return null;
        }

        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return m_UIFactory.CreateStakeoutFeatureStatusItem(true);
        }

        /// <summary>
        /// Ignored while the stockpile scan timer is running.
        /// </summary>
        protected override void FeatureStatusItemClicked1(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            DisplayStakeoutMenuItems();
        }

        /// <summary>
        /// The three stake-method items are built through GetMenuItem, so derived overrides of
        /// GetStakeoutMenuItem apply here too.
        /// </summary>
        protected virtual void DisplayStakeoutMenuItems()
        {
            var items = new IGCMenuItem[3];
            items[0] = GetMenuItem(MenuItems.MI_SWITCH_TO_POINT);
            items[1] = GetMenuItem(MenuItems.MI_SWITCH_TO_SLOPE);
            items[2] = GetMenuItem(MenuItems.MI_SWITCH_TO_CATCH);
            m_mainForm.DisplayMenu(items, SCS900Strings.Change_Stake_Method, false);
        }
        /// <summary>
        /// Returns null for any other item, so GetMenuItem falls back to the base menu items.
        /// </summary>
        protected virtual IGCMenuItem GetStakeoutMenuItem(MenuItems item)
        {
            switch (item)
            {
                case MenuItems.MI_SWITCH_TO_POINT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Point, "Menu32h.gif", 9, onChangeToStakePoint);
                case MenuItems.MI_SWITCH_TO_SLOPE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_Slope, "Menu32i.gif", 9, onChangeToSlope);
                case MenuItems.MI_SWITCH_TO_CATCH:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_Catch, "Menu32j.gif", 9, onChangeToCatch);
                case MenuItems.MI_CHANGE_STAKE_ELEVATION:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StakePointElevetion, "Menu32n.gif", 9, onChangeStakePointElevation);
            }
            return null;
        }

        protected virtual void onChangeToStakePoint(object sender, EventArgs e)
        {
            SwitchMode(FEATURE_TYPE.StakeoutPoint);
        }

        protected virtual void onChangeToSlope(object sender, EventArgs e)
        {
            SwitchMode(FEATURE_TYPE.StakeoutSlope);
        }

        protected virtual void onChangeToCatch(object sender, EventArgs e)
        {
            SwitchMode(FEATURE_TYPE.StakeoutCatch);
        }

        /// <summary>
        /// The workflow receives the design height and a value that is an offset when m_hasOffset
        /// is set and an absolute height otherwise. After OK, the target is rebuilt from the design
        /// x and y with the returned value. Example: design z 10.0, offset on, entry 0.5 gives
        /// target z 10.5; offset off, entry 0.5 gives z 0.5. On cancel nothing changes.
        /// </summary>
        protected virtual void onChangeStakePointElevation(object sender, EventArgs e)
        {
            // The design point supplies the x, y and z used below, so without it there is nothing
            // to adjust.
            if (m_unadjustedStakeoutPoint == null)
            {
                return;
            }
            var wfPromtElevation = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ChangeStakePointElevation);
            var measuredElv = m_hasOffset ? m_stakeoutPoint.Location.z - m_unadjustedStakeoutPoint.Location.z : m_stakeoutPoint.Location.z;

            wfPromtElevation.Args.SetData(ChangeStakePointElevationArgs.DesignElev, m_unadjustedStakeoutPoint.Location.z);
            wfPromtElevation.Args.SetData(ChangeStakePointElevationArgs.MeasuredElev, measuredElv);
            wfPromtElevation.Args.SetData(ChangeStakePointElevationArgs.RelativeCheck, m_hasOffset);
            wfPromtElevation.Args.SetData(ChangeStakePointElevationArgs.NoDesignElev, !m_unadjustedStakeoutPoint.Location.IsVerticalValid());
            wfPromtElevation.Args.SetData(ChangeStakePointElevationArgs.IsLineStakeout, false);

            if (!ExecuteWorkflow(wfPromtElevation))
            {
                return;
            }
            m_hasOffset = (bool)wfPromtElevation.Args.GetData(ChangeStakePointElevationArgs.RelativeCheck);

            measuredElv = (double)wfPromtElevation.Args.GetData(ChangeStakePointElevationArgs.MeasuredElev);
            m_stakeoutPoint = new StakePoint();
            m_stakeoutPoint.Name = m_unadjustedStakeoutPoint.Name;
            m_stakeoutPoint.Location = new NLLocation(m_unadjustedStakeoutPoint.Location.x, m_unadjustedStakeoutPoint.Location.y,
                m_hasOffset ? m_unadjustedStakeoutPoint.Location.z + measuredElv : measuredElv);
            SetTargetLocation(GetGuideArrowLocation());
            OnDesignElevationChange();
        }

        protected override void UpdateGoInfo(NLLocation targetLoc, NLLocation sourceLoc)
        {
            base.UpdateGoInfo(targetLoc, sourceLoc);
        }

        protected override IGCMenuItem GetMenuItem(MenuItems item)
        {
            var mi = GetStakeoutMenuItem(item);
            return (mi != null) ? mi : base.GetMenuItem(item);
        }

        /// <summary>
        /// Detail mode turns on when not in cross-section view, not disabled, and within
        /// DETAILMODE_DISTANCE of a valid target. It then receives the target, user and, when
        /// needed, instrument locations. Otherwise it turns off and only the user location is
        /// updated. Example: 1.2 away enables it; 3.0 away disables it.
        /// </summary>
        protected virtual void ToggleDetailModeIfNeeded(NLLocation newLoc)
        {
            if (!newLoc.IsValid())
            {
                return;
            }
            var localDM = DetailModeDrawOperation;
            if (localDM != null)
            {
                if (!IsInXSView && !m_noDetailMode
                  && m_stakeoutPoint != null && m_stakeoutPoint.Location.IsValid()
                  && newLoc.Inverse(m_stakeoutPoint.Location) < DETAILMODE_DISTANCE)
                {
                    if (!DetailModeDrawOperation.Enable)
                    {
                        DetailModeDrawOperation.Enable = true;
                    }
                    DetailModeDrawOperation.TargetLocation = m_stakeoutPoint.Location;
                    DetailModeDrawOperation.UserLocation = newLoc;
                    // The instrument location is passed only when the station setup is valid and
                    // the draw operation's total station is not yet ready.
                    if (IsInstrumentConnected() && InstrumentsInterface.TheInstruments.StationSetupValid && !localDM.IsTotalStationReady)
                    {
                        DetailModeDrawOperation.InstLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
                    }
                    return;
                }
                else if (DetailModeDrawOperation.Enable)
                {
                    DetailModeDrawOperation.Enable = false;
                }
                DetailModeDrawOperation.UserLocation = newLoc;
            }
        }

        protected virtual void UpdateUserAngle()
        {
            if (DetailModeDrawOperation != null)
            {
                DetailModeDrawOperation.UpdateUserAngle();
            }
        }

        protected virtual void UpdateStakeoutPoint(NLLocation newLoc)
        {
        }

        /// <summary>
        /// In plan view with detail mode allowed, the result follows the detail-mode state. In
        /// cross-section view or with detail mode disabled it is a plain distance test: 1.9 between
        /// valid locations returns true and 2.5 returns false.
        /// </summary>
        protected override bool ShowGoNorthEast(NLLocation newLoc, NLLocation targetLoc)
        {
            if (!IsInXSView && !m_noDetailMode)
            {
                if (DetailModeDrawOperation != null)
                {
                    return DetailModeDrawOperation.Enable;
                }
                return false;
            }

            if (newLoc != null && newLoc.IsValid() && targetLoc != null && targetLoc.IsValid())
            {
                var d = newLoc.Inverse(targetLoc);
                return d < DETAILMODE_DISTANCE;
            }
            return false;
        }

        /// <summary>
        /// Go and delta NEZ info are measured against the stored target, not against any location
        /// passed by the caller.
        /// </summary>
        protected override void AfterPositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            UpdateGoInfo(m_StakeTargetLocation, newLoc);
            UpdateDeltaNEZInfo(m_StakeTargetLocation, newLoc);
        }

        /// <summary>
        /// Runs the per-position hook first, then the movement tracking, the base update and
        /// finally the detail-mode toggle. Example: with the last location at (0, 0), a new one at
        /// (0.5, 0.5) is about 0.71 away and is ignored, while (0.6, 0.6), about 0.85 away,
        /// replaces it.
        /// </summary>
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            {
                UpdateStakeoutPoint(newLoc);
            }

            var lasLocValid = m_LastMeasuredLocation.IsValid();
            if (lasLocValid)
            {
                if (m_LastMeasuredLocation.Inverse(newLoc) > 0.75)
                {
                    m_LastMeasuredLocation = newLoc;
                }
            }
            else
            {
                m_LastMeasuredLocation = newLoc;
            }

            base.PositionUpdated(data, lastData, newLoc);
            ToggleDetailModeIfNeeded(newLoc);
        }

        /// <summary>
        /// Always highlights the target. The green arrowed line from the current position to the
        /// target is drawn only for a valid position with a target.
        /// </summary>
        protected virtual void DrawGuideArrow(NLLocation loc)
        {
            AddSelectedPointToMap(m_stakeoutPoint, Color.LightGreen);
            if (!NLLocation.IsNullOrInvalid(loc))
            {
                if (m_stakeoutPoint != null)
                {
                    UpdateTempLine(loc, m_stakeoutPoint.Location, NLConstants.NL_GREENCOLOR, true);
                }
            }
        }

        protected override void AddTempObjects(NLLocation loc)
        {
            // The guide arrow is drawn before the base temporary objects.
            DrawGuideArrow(loc);
            base.AddTempObjects(loc);
        }

        /// <summary>
        /// The design elevation is the target's z wherever the user stands. It is missing for an
        /// invalid position or when there is no target.
        /// </summary>
        protected override double GetElevationAtDesign(NLLocation newLoc)
        {
            if (newLoc.IsValid())
            {
                if (m_stakeoutPoint != null)
                {
                    return m_stakeoutPoint.Location.z;
                }
            }
            return NLConstants.MissingValue;
        }

        protected override double GetDesignOffsetElevation(NLLocation newLoc)
        {
            return GetElevationAtDesign(newLoc);
        }

        /// <summary>
        /// In cross-section view both ends are converted to section coordinates before the arrowed
        /// line is added to the current map frame's temporary database. A null current location
        /// draws nothing.
        /// </summary>
        protected virtual void UpdateTempLine(NLLocation curLoc, NLLocation stakeLoc, Color color, bool drawArrow)
        {
            if (curLoc == null)
            {
                return;
            }

            if (IsInXSView)
            {
                var xsLoc = ConvertPlanCoordsToCurrentXS(stakeLoc);
                curLoc = ConvertPlanCoordsToCurrentXS(curLoc);
                stakeLoc = xsLoc;
            }
            var line = new MapPolyline();
            line.AddPoint(curLoc);
            line.AddPoint(stakeLoc);
            line.Color = color;
            line.SelectFlag = true;
            line.DrawArrowsFlag = drawArrow;
            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(line);
        }

        protected override void AddTopControls()
        {
            {
                // Set up before the top bars are filled, so the enter key or the dual buttons are
                // in place first.
                SetEnterKeyText();
            }
            PopulateTopBars(TopbarSettingsArg.StakeoutPointFirstTopbar, TopbarSettingsArg.StakeoutPointSecondTopbar);
        }

        protected override void ConfigureTopbars(object sender, System.EventArgs e)
        {
            // Uses the same pair of top bar settings as AddTopControls, so edits made here change
            // the bars this feature shows.
            var topBarsFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_CONFIGURE_TOPBARS);

            topBarsFlow.Args.SetData(ConfigureTopbarsWorkflowArgs.FirstTopbar, TopbarSettingsArg.StakeoutPointFirstTopbar);
            topBarsFlow.Args.SetData(ConfigureTopbarsWorkflowArgs.SecondTopbar, TopbarSettingsArg.StakeoutPointSecondTopbar);
            ExecuteWorkflow(topBarsFlow);
        }

        protected override void GetFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            GetStakeoutFeatureContextMenuItems(items, ref title);
        }

        /// <summary>
        /// Sets the menu title and adds the stake-elevation item, which GetStakeoutMenuItem maps to
        /// onChangeStakePointElevation.
        /// </summary>
        protected virtual void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            title = SCS900Strings.Title_StakeoutPoint;
            items.Add(MenuItems.MI_CHANGE_STAKE_ELEVATION);
        }

        protected override void GetBaseContextMenuItems(List<MenuItems> items)
        {
            base.GetBaseContextMenuItems(items);
            // Adds the change-stake-object item, which ChangeStakeObject handles by stacking the
            // select-stake-object feature.
            items.Add(MenuItems.MI_CHANGESTAKEOBJECT);
        }

        protected override void GetSettingsContextMenuItems(List<MenuItems> items)
        {
            base.GetSettingsContextMenuItems(items);
            items.Add(MenuItems.MI_STAKEOUTSETTINGS);
            items.Add(MenuItems.MI_MEASURESETTINGS);
        }

        protected override void ChangeStakeObject(object sender, System.EventArgs e)
        {
            StackMode(FEATURE_TYPE.SelectStakeObject);
        }

        protected virtual void GetNextStakePoint()
        {
            StackMode(FEATURE_TYPE.SelectStakeObject);
        }

        /// <summary>
        /// Returns null for a null shot, for GPS data that fails validation, or when StakePoint
        /// stores nothing. Only a stored point advances to the next one when bAdvanceToNext is set.
        /// </summary>
        protected override IGCPoint MeasurePoint(bool showUI, NLLocation shotLocation, IDeviceData rawPosData, IGCPoint refPoint, bool bAdvanceToNext)
        {
            if (shotLocation == null)
            {
                return null;
            }
            var dataType = rawPosData.GetDataType();


            if (dataType == DeviceDataType.DDT_GPS)
            {
                var gpsData = (GpsDeviceData)rawPosData;
                if (!EnsureGpsRawDataValid(gpsData))
                {
                    return null;
                }
            }

            var dataModel = BuildStakeoutModel(shotLocation);
            var stakedPt = StakePoint(rawPosData, shotLocation, dataModel);
            if (stakedPt != null && bAdvanceToNext)
            {
                GetNextStakePoint();
            }
            return stakedPt;
        }

        /// <summary>
        /// m_topOfStakeElevation uses the missing-value sentinel to mean no top-of-stake value was
        /// entered.
        /// </summary>
        private bool HasTopOfStakeElevation()
        {
            return !NLConstants.IsMissingValue(GetTopOfStakeElevation());
        }

        private double GetTopOfStakeElevation()
        {
            return m_topOfStakeElevation;
        }

        /// <summary>
        /// Uses the target's z as the design height and the entered top-of-stake value; the marking
        /// results come back through the ref parameters.
        /// </summary>
        protected virtual void ComputeStakeMarkingValues(
            double measuredElev,
            ref double stakeMark,
            ref double stakeMarkOff,
            ref bool cutMark,
            ref double stakeMarkElevation)
        {
            StakeReportCalculation.ComputeStakeMarkingValues(
                                measuredElev,
                                m_stakeoutPoint.Location.z,
                                GetTopOfStakeElevation(),
                                ref stakeMark,
                                ref stakeMarkOff,
                                ref cutMark,
                                ref stakeMarkElevation);
        }

        /// <summary>
        /// Passed as ReportItems to the stakeout record prompt.
        /// </summary>
        protected virtual uint GetReportItems => 584u;

        /// <summary>
        /// The target's name when it is non-empty; otherwise the next free name with the
        /// stake-point prefix, looked up again on each read.
        /// </summary>
        protected virtual string DesignPointName => (m_stakeoutPoint.Name.Length > 0) ? m_stakeoutPoint.Name : SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(IFBManager.STAKEPOINT_NAME_PREFIX);

        protected override bool IsStakeout()
        {
            return true;
        }

        protected override string GetDefautlStakeoutPointName()
        {
            // The default name of the staked shot is derived from the design point name.
            return CreateStakedPointName(DesignPointName).ToString();
        }

        protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
        {
            return base.DoMeasure(bManualClick, bAdvanceToNext);
        }

        protected virtual double StakeoutSlope => NLConstants.MissingValue;

        /// <summary>
        /// Creates the model and then lets InitDataModel fill it; InitDataModel is empty in this
        /// class.
        /// </summary>
        protected IStakeoutModel BuildStakeoutModel(NLLocation shotLocation)
        {
            var dataModel = CreateStakeoutModel();

            InitDataModel(dataModel, shotLocation);

            return dataModel;
        }

        protected virtual BaseStakeoutModel CreateStakeoutModel()
        {
            // The point model is built on the current target with no second object.
            return new StakeoutPointOrLineDataModel(m_stakeoutPoint, null, false);
        }

        protected virtual void InitDataModel(BaseStakeoutModel dataModel, NLLocation shotLocation)
        {
        }

        protected virtual NLSmartString GetStakeoutReportLogHeader()
        {
            return SCS900Strings.Log_StakePoint;
        }

        protected virtual jobDataGroup GetJobDataGroup()
        {
            return jobDataGroup.jobDataGroupStkPnt;
        }

        protected virtual jobDataGroup GetStakePointJobDataGroup()
        {
            return jobDataGroup.jobDataGroupNone;
        }

        /// <summary>
        /// Creates a job point at the given location marked as a stakeout record in the
        /// design-point data group, with the same subtype as staked shots. StakePoint uses it for
        /// features other than StakeoutPoint.
        /// </summary>
        protected virtual IGCPoint CreateStakeoutDesignPoint(string name, NLLocation loc)
        {
            var stakAttrs = default(IShapeAttributeMap);

            var newDbPt = SCS900ShapeObjectDB.Instance.CreateJobPoint(loc, name);

            stakAttrs = SCS900ShapeObjectDB.Instance.CreateAttributeMap(newDbPt);
            stakAttrs[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.PointRecStakeout, GetSubType(), jobPrecisionType.PrecisionBasic);

            stakAttrs[PointAttributes.DataGroup] = jobDataGroup.jobDataGroupDesignPnt;

            SCS900ShapeObjectDB.Instance.SetAttributeValues(newDbPt, stakAttrs);
            return newDbPt;
        }

        /// <summary>
        /// Returns null, storing nothing, if the model rejects the shot or the user cancels the
        /// top-of-stake prompt, the record prompt or the attribute edit. On success it logs the
        /// report, writes the shot as a job point with its design, cut/fill and top-of-stake
        /// attributes, links it to a design point and returns it.
        /// </summary>
        protected virtual IGCPoint StakePoint(IDeviceData rawPos, NLLocation shotLocation, IStakeoutModel dataModel)
        {
            m_topOfStakeElevation = NLConstants.MissingValue;
            if (!dataModel.IsPointStakeable(shotLocation))
            {
                return null;
            }
            IGCPoint newStakedPt = null;

            // The target reference is saved before the top-of-stake prompt and restored after it,
            // so the rest of the method stakes the same target the model checked, whatever the
            // prompt does to the field.
            var originalPrealStakeoutPoint = m_stakeoutPoint;

            var bGotTopOfStake = PromptForTopOfStakeMeasurement(shotLocation.z, out m_topOfStakeElevation);

            if (!bGotTopOfStake)
            {
                return null;
            }

            m_stakeoutPoint = originalPrealStakeoutPoint;

            dataModel.TopOfStake = m_topOfStakeElevation;

            var stakedPtNameW = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.StakeoutRecordPrompt);
            stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.ReportItems, GetReportItems);
            stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.DesignNameAndECut, NLSmartString.FromFixedText(DesignPointName));
            // The initial name text is read back right after it is set, so the model starts with
            // the design name.
            dataModel.StakePtName = stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.DesignNameAndECut) as NLSmartString;
            string staCode = string.Empty;

            // The code comes from the prompt when UseDesignName is 0 and the prompt holds a code;
            // otherwise from the target's description; otherwise it is empty.
            if (StakeMarkingWorkflowArgs.UseDesignName.IntValue == 0
                && stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakePtCode) != null)
            {
                staCode = (stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakePtCode) as NLSmartString).ToString();
            }
            else if (m_stakeoutPoint[PointAttributes.Description] != null)
            {
                staCode = m_stakeoutPoint[PointAttributes.Description].ToString();
            }

            dataModel.StakePtCode = (NLSmartString)NLSmartString.FromFixedText(staCode);

            // The chosen code is set as both the current code and the prompt default for the
            // record workflow.
            stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.StakePtCode, dataModel.StakePtCode);
            stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.StakePtCodePrompt, dataModel.StakePtCode);

            var report = dataModel.GenerateReport(shotLocation);
            try
            {
                stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.GroupItems, report);
                stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.StakeData, dataModel);
                stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.Location, shotLocation);

                var designPoint = new StakePoint();
                designPoint.Location = m_stakeoutPoint.Location;

                // A report with a diagram runs the diagram variant of the record prompt workflow
                // instead.
                if (report.HasDiagram)
                {
                    stakedPtNameW = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.StakeoutRecordPromptWithDiagram);
                }

                if (!ExecuteWorkflow(stakedPtNameW))
                {
                    report.Dispose();
                    return null;
                }

                // The final name and code are those returned by the workflow, which may differ
                // from the defaults.
                dataModel.StakePtName = stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakedPtNameOut) as NLSmartString;
                dataModel.StakePtCode = stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakePtCode) as NLSmartString;
                designPoint.Name = dataModel.StakePtName.ToString();

                stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.FxlCodeValues, null);
                // Attribute editing runs only when LastStkCodeEntered is off and the code is
                // non-empty and found in the FXL file. The edit dialog opens only if the code has
                // supported attributes, and cancelling it discards the whole shot. The attribute
                // data is kept in FxlCodeValues and written to the point record at the end.
                if (!StakeMarkingWorkflowArgs.LastStkCodeEntered.BoolValue && !string.IsNullOrEmpty(dataModel.StakePtCode.ToString()))
                {
                    if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(dataModel.StakePtCode.ToString(), out FxlCode fxlCode))
                    {
                        var qm = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                        qm.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
                        var pinfo = new FxlCodeAttribute(fxlCode);
    
                        if (pinfo.GetSupportedAttributeCount() > 0)
                        {
                            var flowAttrEdit = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FxlAttributeEditWorkflow);
                            flowAttrEdit.Args.SetData(FxlAttributeEditWorkflowArgs.FCodeInfoData, pinfo);
                            if (!ExecuteWorkflow(flowAttrEdit))
                            {
                                report.Dispose();
                                return null;
                            }
                        }
                        stakedPtNameW.Args.SetData(ReviewEditStakePointNameWorkflowArgs.FxlCodeValues, pinfo);
                    }
                }
                m_application.SoundManager.PlayAsyncSound(SoundType.MEASUREMENT);

                var stakedName = dataModel.StakePtName;
                if (stakedName != null)
                {
                    if (!stakedName.IsEmpty())
                    {
                        // A non-empty staked name replaces the report's name group item, so the
                        // log shows the final name and code.
                        report.Replace(BaseStakeoutModel.CreateStakedPointNameGroupItem(stakedName, dataModel.StakePtCode));
                    }
                }
                // Every report group item is copied into a timestamped task-log section, which is
                // then saved; when no section is returned, nothing is logged.
                var stakePoint = GCDocumentManager.Instance.TaskLogger.StartSection(GetStakeoutReportLogHeader(), LoggerFlags.LogTimestamp);
                if (stakePoint != null)
                {
                    foreach (var rgItem in report.GetReportGroupItems())
                    {
                        stakePoint.AddReportGroupItem(rgItem);
                    }
                    stakePoint.Save();
                }
                IGCPoint newStakeShot = null;
                // All database writes happen between StartUpdateDrawing and FinishUpdateDrawing,
                // and the using block disposes the updater.
                var pMap = MapManager.GetPlanMap().CreateJobUpdator();
                using (pMap)
                {
                    pMap.StartUpdateDrawing(null);

                    newStakeShot = SCS900ShapeObjectDB.Instance.CreateJobPoint(shotLocation, stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakedPtNameOut).ToString());

                    var attMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(newStakeShot);
                    attMap[PointAttributes.DataGroup] = GetJobDataGroup();

                    if (stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakePtCode) != null)
                    {
                        attMap[PointAttributes.Description] = stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.StakePtCode).ToString();
                    }
                    attMap[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(GetRecType(), GetSubType(), AddPointToDBWorkflow.GetPrecisionType(rawPos));

                    AddPointToDBWorkflow.SaveRawData(rawPos, attMap, GetCurrentPoleHeight());

                    // The design record stores the target's y as northing, x as easting and z as
                    // elevation, so an adjusted elevation is saved rather than the raw design
                    // height.
                    var stkDesign = new JOB_DESIGN_POINT();
                    stkDesign.dDesignN = designPoint.Location.y;
                    stkDesign.dDesignE = designPoint.Location.x;
                    stkDesign.dDesignElv = designPoint.Location.z;

                    AddPointToDBWorkflow.SaveWorkOrderAttributes(attMap);

                    stkDesign.wzDesignPointName = stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.DesignNameAndECut).ToString();

                    AddPointToDBWorkflow.SaveDeviceDetails(rawPos, attMap);

                    attMap[PointAttributes.DesignPoint] = stkDesign;

                    IGCPoint stakedDesignPoint;
                    // StakeoutPoint links the shot to the unadjusted design point, or to the
                    // target when none exists. Other features create a new design point at the
                    // target location, named after the workflow's design-name text, and link to
                    // that.
                    if (FeatureID == FEATURE_TYPE.StakeoutPoint)
                    {
                        SCS900ShapeObjectDB.Instance.LinkDesignAndStakeoutPoint(UnadjustedStakeoutPoint != null ? UnadjustedStakeoutPoint : m_stakeoutPoint, newStakeShot);
                    }
                    else
                    {
                        stakedDesignPoint = CreateStakeoutDesignPoint(stkDesign.wzDesignPointName, designPoint.Location);
                        SCS900ShapeObjectDB.Instance.AddStakeoutPoint(stakedDesignPoint);
                        SCS900ShapeObjectDB.Instance.LinkDesignAndStakeoutPoint(stakedDesignPoint, newStakeShot);
                    }

                    attMap[PointAttributes.CutFill] = (JOB_CUTFILL)dataModel.GetStakedPtAttribute(PointAttributes.CutFill);
                    attMap[PointAttributes.CutFillTolerances] = (JOB_CUTFILL_TOLERANCE)dataModel.GetStakedPtAttribute(PointAttributes.CutFillTolerances);

                    AddPointToDBWorkflow.SaveDesignInfo(attMap, FeatureID);

                    // The top-of-stake record is written only when a value was entered.
                    if (m_topOfStakeElevation != NLConstants.MissingValue)
                    {
                        var topOfStakeElv = new JOB_TOPOFSTAKE_ELV();
                        topOfStakeElv.dTopOfStkElv = m_topOfStakeElevation;
                        attMap[PointAttributes.TopOfStakeElv] = topOfStakeElv;

                    }
                    // All attributes are written in one call before the FXL code values are added
                    // to the point record.
                    SCS900ShapeObjectDB.Instance.SetAttributeValues(newStakeShot, attMap);

                    var selectedCode = (FxlCodeAttribute)stakedPtNameW.Args.GetData(ReviewEditStakePointNameWorkflowArgs.FxlCodeValues);
                    if (selectedCode != null && selectedCode.IsDataValid())
                    {
                        var jobFxlFile = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
                        if (jobFxlFile != null)
                        {
                            jobFxlFile.AddFxlCodeToPointRecord((GCJobPoint)newStakeShot, selectedCode);
                        }
                    }

                    pMap.FinishUpdateDrawing();
                }
                report.Dispose();
                newStakedPt = newStakeShot;
            }
            finally
            {
                if (report != null)
                {
                    report.Dispose();
                }
            }
            return newStakedPt;
        }

        /// <summary>
        /// Record type of the staked shot; CreateStakeoutDesignPoint uses the stakeout type for
        /// design points instead.
        /// </summary>
        protected virtual jobPointRecType GetRecType()
        {
            return jobPointRecType.PointRecTag;
        }

        /// <summary>
        /// Subtype shared by the staked shot and the design point created in
        /// CreateStakeoutDesignPoint.
        /// </summary>
        protected virtual jobPointSubType GetSubType()
        {
            return jobPointSubType.PointSubTypeUnused;
        }

        public override bool ShouldHandleRadioDetection => false;
    }
}
