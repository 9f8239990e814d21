/*
 * Lets the user pick a station along a polyline alignment by typing it, stepping with the plus and
 * minus buttons, or tapping the map, and passes the chosen StationPoint back through the workflow
 * data. OnInit reads the alignment from the args and builds the map shape and tangent stations.
 * OnInitMap pushes these to the alignment map, so it relies on OnInit having run first. Every
 * change of selection goes through OnNewStationPoint, which stores the point, writes it to the
 * SelectedStation setting, updates the entry control, pans the map if needed and redraws the
 * highlight. The measure button runs a line-settings workflow, reapplies the offsets and rebuilds
 * the shape and tangents.
 */
using System;
using System.Collections.Generic;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;

using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.UI;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.WorkflowArgs;

using SNUSettings = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutSettingArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Turns off the zoom-to-here, cross-section and vertical-profile buttons of the base task and
    /// supplies a single top control row.
    /// </summary>
    class SelectStationTask : BasicSelectRoadTask
    {
        /// <summary>
        /// Created in OnUpdateFirstTopControl; OnNewStationPoint and OnValidateData read and write
        /// it, so they assume the top row has been built.
        /// </summary>
        protected IGCEnterStationControl StationEntryControl = null;

        protected IGCBitmapButtonControl ActionButton = null;

        /// <summary>
        /// Set in OnInit with an as-cast to SCS900PolyAlignment, so it is null if the args hold
        /// another type; UpdateShapeAndTangentBasedOnStakeLine dereferences it without a check.
        /// </summary>
        private IGCAlignment m_PolyAlignment;

        /// <summary>
        /// Taken from the kCrossSection data; TapHoldProcess uses it to refuse deleting this line
        /// or any of its points.
        /// </summary>
        protected IGCPolyline stakeLine = null;

        protected StationPoint currentStationPoint;

        private SCS900Polyline m_AlignmentShape;
        /// <summary>
        /// Tangent stations shown on the map's tangent layer, rebuilt whenever the alignment
        /// parameters change.
        /// </summary>
        private Dictionary<StationPoint, AlignmentPointType> m_TangentPointStations;
        private IGCAlignmentBasedMap m_AlignmentBasedMap;
        /// <summary>
        /// Read from the StakeoutFeature setting; decides whether the station entry box is placed
        /// in the top row.
        /// </summary>
        private bool m_IsStakeoutFeature = false;

        protected override int NumberOfTopControls
        {
            get { return 1; }
        }

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Lbl_SelectStation;
            }
        }

        public IGCAlignment Alignment
        {
            get { return m_PolyAlignment; }
        }

        /// <summary>
        /// Valid only once a station point has been set.
        /// </summary>
        public double SelectedStationValue
        {
            get { return currentStationPoint.Station; }
        }
        
        public SelectStationTask(IWorkflowArgs args)
            : base(args)
        {  }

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
        /// Builds the single top row: the station entry with plus and minus stepping, the measure
        /// button and, when an instrument is connected, the vertical map button.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            StationEntryControl = UIFactory.CreateEnterStationControl();
            StationEntryControl.OnMinusButton += new EventHandler(m_ButtonMinusStation_OnClick);
            StationEntryControl.LabelText = SCS900Strings.Lbl_Station;
            StationEntryControl.LeftAlignBox = true;
            StationEntryControl.OnPlusButton += new EventHandler(m_ButtonPlusStation_OnClick);

            StationEntryControl.CurrentStation = StakeoutLineSettingWorkflowArgs.SelectedStation.Value;
            // The entry control is always created and wired, but it is only placed on screen for
            // stakeout features; OnNewStationPoint still updates it either way.
            if (m_IsStakeoutFeature)
            {
                topControl.AddLeftControl(StationEntryControl);
            }

            ActionButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.kMeasureData);
            ActionButton.Click += new EventHandler(m_ButtonUpdatePolyline_OnClick);
            topControl.AddRightControl(ActionButton);

            IGCBitmapButtonControl buttonStationMap;
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                buttonStationMap = UIFactory.CreateBitmapButtonControl(UIBitmapButton.kStationVMap);
                buttonStationMap.Click += new EventHandler(OnStationVMap);
                topControl.AddRightControl(buttonStationMap);
            }

            // Re-applies the point chosen in OnInit so that the setting, the entry control, the
            // map view and the highlight all agree.
            OnNewStationPoint(currentStationPoint);
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
            // The cast result is used without a check, so the map passed in must be an
            // IGCAlignmentBasedMap.
            IGCAlignmentBasedMap map2 = map as IGCAlignmentBasedMap;

            map2.SetAlignmentShape(UIResources.CommonInfoMapTangetPointLayerName, m_AlignmentShape);

            map2.SetAlignmentTangentPoints(UIResources.CommonInfoMapTangetPointLayerName, m_TangentPointStations);

            // Kept so the measure button handler can refresh the shape and tangent layers after
            // the parameters change.
            m_AlignmentBasedMap = map2;
        }

        protected override void OnInit()
        {
            m_PolyAlignment = this.Args.GetData(WorkflowDataString.kPolyAlignment) as SCS900PolyAlignment;
            UpdateShapeAndTangentBasedOnStakeLine();
        } 

        /// <summary>
        /// Updates the shape to match the stake line shape
        /// </summary>
        protected void UpdateShapeAndTangentBasedOnStakeLine()
        {
            // When the alignment has an offset polyline, the drawn shape follows that offset line
            // rather than the base polyline; tangent stations come from the alignment in both
            // cases.
            if (m_PolyAlignment.OffsetPolyline == null)
            {
                m_AlignmentShape = m_PolyAlignment.PolyLine.ConvertToPolySeg();
                m_TangentPointStations = m_PolyAlignment.GetTangentStations();
            }
            else
            {
                m_AlignmentShape = m_PolyAlignment.OffsetPolyline.PolyLine.ConvertToPolySeg();
                m_TangentPointStations = m_PolyAlignment.GetTangentStations();
            }
            // Falls back to the alignment's start station when the stored station is the
            // missing-value sentinel or there is no alignment.
            double station = StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue;
            stakeLine = Args.GetData(WorkflowDataString.kCrossSection) as IGCPolyline;
            m_IsStakeoutFeature = StakeoutLineSettingWorkflowArgs.StakeoutFeature.BoolValue;
            if (ValidateStation(station))
            {
                // Builds the point from the location at that station with zero offset.
                currentStationPoint = new StationPoint(m_PolyAlignment.GetOffsetLocToOriginal(station, 0), station);
            }
            else
            {
                currentStationPoint = m_PolyAlignment.StartStationPoint;
            }
        }

        #region OK Cancel Destroy

        /// <summary>
        /// Runs the vertical stakeout line setting workflow with the alignment and its 2D flag. On
        /// success it marks the line settings as set, snapshots the current parameters and applies
        /// the new offsets, start station and tangent flag from the settings. If applying fails it
        /// shows an error, restores the snapshot and stops before the station interval or the map
        /// are touched.
        /// </summary>
        private void m_ButtonUpdatePolyline_OnClick(object sender, EventArgs e)
        {
            SCS900PolyAlignment polyalignment = m_PolyAlignment as SCS900PolyAlignment;
            if (polyalignment == null)
            {
                return;
            }
            else
            {
                bool is2D = polyalignment.Is2D;
                Brimeto.SCS900.Framework.Workflow.IWorkflow workflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow((Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE)WORKFLOW_TYPE.kVerticalStakeoutLineSettingTask);
                workflow.Args.SetData(WorkflowDataString.kPolyAlignment, m_PolyAlignment);
                workflow.Args.SetData(WorkflowDataString.kIs2D, is2D);
                // A false result from the workflow leaves the alignment and the map unchanged.
                if (!ExecuteWorkflow(workflow))
                    return;

                SetParamBoolValue(StakeoutLineSettingWorkflowArgs.LineSettinsSet, true);

                double aOffsetH, aOffsetV, aStartStation;
                bool aGenerateTangents;

                // Snapshot used to roll back if the new parameters cannot be applied.
                polyalignment.GetParameters(out aOffsetH, out aOffsetV, out aStartStation, out aGenerateTangents);

                // The tangent flag is stored as an integer; any nonzero value means true.
                if (
                    !polyalignment.SetParameters(SNUSettings.LineHOffset.DoubleValue,
                    SNUSettings.LineVOffset.DoubleValue,
                    SNUSettings.LineStartStation.DoubleValue,
                    SNUSettings.LineGenerateTangents.IntValue != 0))
                {
                    ShowErrorMessage(SCS900Strings.Msg_UnableToOffsetSegments);
                    polyalignment.SetParameters(aOffsetH, aOffsetV, aStartStation, aGenerateTangents);
                    return;
                }

                m_PolyAlignment.StationInterval = SNUSettings.StationInterval.DoubleValue;
            }

            // update alignment and tangents after change
            UpdateShapeAndTangentBasedOnStakeLine();
            // Needs the map cached in OnInitMap.
            m_AlignmentBasedMap.SetAlignmentShape(UIResources.CommonInfoMapTangetPointLayerName, m_AlignmentShape);
            m_AlignmentBasedMap.SetAlignmentTangentPoints(UIResources.CommonInfoMapTangetPointLayerName, m_TangentPointStations);
            // regenerate my shape after change
            UpdatePlanObjects();
        }

        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Releases the control and map geometry references; the alignment and the current point
        /// are kept.
        /// </summary>
        protected override void OnDestroy()
        {
            StationEntryControl = null;
            m_TangentPointStations = null;
            m_AlignmentShape = null;
        }

        /// <summary>
        /// Copies the typed station into the setting and resolves it only when it differs from the
        /// current point beyond the station tolerance. For example, current 100.0 and typed 125.0
        /// give a difference of 25, so StationChanged(125.0) builds the point and redraws. It
        /// always returns true; an invalid entry makes StationChanged fall back to the current
        /// point.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            SetParamValue(StakeoutLineSettingWorkflowArgs.SelectedStation, StationEntryControl.CurrentStation);

            if (!NLMath.IsZeroStationDistance(StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue - currentStationPoint.Station))
            {
                StationChanged(StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue);
                UpdatePlanObjects();
            }
            return true;
        }

        /// <summary>
        /// Projects the tapped location onto the alignment; the tap is marked handled only when
        /// that succeeds, otherwise handled is left as it was.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            double offset;
            StationPoint station;
            if (m_PolyAlignment.GetStationOffsetOfPoint(loc, out station, out offset, true))
            {
                OnNewStationPoint(station);
                handled = true;
            }
        }

        #endregion

        #region Update & Select for Tangent

        /// <summary>
        /// Highlights the current point, labelled as start, end or tangent when it matches one,
        /// otherwise without a label. A match with start or end needs both the same 2D location and
        /// a station within the tolerance.
        /// </summary>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            if (currentStationPoint != null)
            {
                if (m_PolyAlignment.StartStationPoint.Point.IsEqual2d(currentStationPoint.Point) && NLMath.IsZeroStationDistance(m_PolyAlignment.StartStationPoint.Station - currentStationPoint.Station))
                    AddSelectedPointToMap(currentStationPoint.Point, System.Drawing.Color.LightGreen, SCS900Strings.Lbl_StartStation.ToString(), mapTempDB);
                else if (m_PolyAlignment.EndStationPoint.Point.IsEqual2d(currentStationPoint.Point) && NLMath.IsZeroStationDistance(m_PolyAlignment.EndStationPoint.Station - currentStationPoint.Station))
                    AddSelectedPointToMap(currentStationPoint.Point, System.Drawing.Color.LightGreen, SCS900Strings.Lbl_EndStation.ToString(), mapTempDB); 
                else if (m_PolyAlignment.IsTangentPointStation(currentStationPoint))
                    AddSelectedPointToMap(currentStationPoint.Point, System.Drawing.Color.LightGreen, SCS900Strings.Lbl_Tangent_abbr.ToString(), mapTempDB);
                else
                    AddSelectedPointToMap(currentStationPoint.Point, System.Drawing.Color.LightGreen, mapTempDB);

                // A typed station can lie outside the alignment, so a connector line is drawn to
                // the nearest end. For example, start station 0 and current station -20 give -20 <
                // 0, so the segment runs from the selected point to the start point.
                if (currentStationPoint.Station < m_PolyAlignment.StartStationPoint.Station)
                {
                    SCS900Polyline polyline = new SCS900Polyline();
                    polyline.AddSegment(new NLLineSegment(currentStationPoint.Point, m_PolyAlignment.StartStationPoint.Point, false, 0, 0));
                    AddSelectedLineToMap(polyline, System.Drawing.Color.LightGreen, mapTempDB);
                } 
                else if (currentStationPoint.Station > m_PolyAlignment.EndStationPoint.Station)
                {
                    SCS900Polyline polyline = new SCS900Polyline();
                    polyline.AddSegment(new NLLineSegment(currentStationPoint.Point, m_PolyAlignment.EndStationPoint.Point, false, 0, 0));
                    AddSelectedLineToMap(polyline, System.Drawing.Color.LightGreen, mapTempDB);
                }
            }
        }

        /// <summary>
        /// Only checks for an alignment and for the missing-value sentinel; there is no range check
        /// here, and the range is checked only in ValidateSelectionOnHideUI.
        /// </summary>
        private bool ValidateStation(double station)
        {
            IGCAlignment alignment = m_PolyAlignment;
            if (alignment == null)
                return false;

            if (station == NLConstants.MissingValue)
                return false;
            return true;
        }

        /// <summary>
        /// Virtual so derived tasks can react to the new selection; every path that changes the
        /// selection calls it.
        /// </summary>
        protected virtual void OnNewStationPoint(StationPoint point)
        {
            currentStationPoint = point;
            SetDoubleParamValue(StakeoutLineSettingWorkflowArgs.SelectedStation, currentStationPoint.Station);
            // The control is set from the setting's value, so it shows what was just stored.
            StationEntryControl.CurrentStation = StakeoutLineSettingWorkflowArgs.SelectedStation.Value;
            if (currentStationPoint != null)
            {
                if (CurrentMap != null)
                {
                    // Pans only when the point lies outside the current view, so a visible
                    // selection does not move the map.
                    if (!CurrentMap.GetTransformer().GetViewExtent().IsPointWithinExtents(currentStationPoint.Point))
                    {
                        CurrentMap.PanToLocation(currentStationPoint.Point.x, currentStationPoint.Point.y);
                    }
                }
            }
            UpdatePlanObjects();
        }

        /// <summary>
        /// Applies the interval setting to the alignment before stepping, so GetNextStation and
        /// GetPreviousStation use the current value. The 2D flag is unboxed from kIs2D, so that
        /// data must hold a bool.
        /// </summary>
        private void JumpStation(bool add)
        {
            bool haveItem = false;
            IGCAlignment alignment = m_PolyAlignment;
            double interval = SNUSettings.StationInterval.DoubleValue;
            // change station step value to setting value
            alignment.StationInterval = interval;
            if (currentStationPoint == null)
                return;

            bool is2D = (bool)GetData(WorkflowDataString.kIs2D);
            StationPoint station = currentStationPoint;
            if (add)
            {
                station = m_PolyAlignment.GetNextStation(currentStationPoint, is2D);
            }
            else
            {
                station = m_PolyAlignment.GetPreviousStation(currentStationPoint, is2D);
            }

            if (station != null)
            {
                haveItem = true;
            }
            // A null result from the alignment leaves the selection unchanged.
            if (!haveItem)  return;

            if (ValidateStation(station.Station))
            {
                OnNewStationPoint(station);
            }
        }

        private void StationChanged(double station)
        {
            // An invalid station re-applies the current point, which puts the setting and the
            // entry control back to it.
            if (!ValidateStation(station))
            {
                OnNewStationPoint(currentStationPoint);
                return;
            }

            StationPoint point = new StationPoint(m_PolyAlignment.GetOffsetLocToOriginal(station, 0), station);
            OnNewStationPoint(point);

        }

        #endregion

        #region MinusPlus Station

        private void m_ButtonMinusStation_OnClick(object sender, EventArgs e)
        {
            JumpStation(false);
        }

        private void m_ButtonPlusStation_OnClick(object sender, EventArgs e)
        {
            JumpStation(true);
        }

        #endregion MinusPlus Station

        #region TapHold

        /// <summary>
        /// Blocks deleting the current stake line or any of its points: it shows a warning and
        /// returns true, so the base handler never runs. Points are matched by reference. Any other
        /// request goes on to the base.
        /// </summary>
        protected override bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            if (id == SCS900.Data.DataManagement.TapHoldHelper.constDeleteLine)
            {
                if (stakeLine == tappedObject)
                {
                    base.CurrentUIFactory.ShowErrorMessage(SCS900Strings.Warning_DeleteCurrentStakeLine);
                    return true;
                }
            }

            if (id == SCS900.Data.DataManagement.TapHoldHelper.constDeletePoint)
            {
                if (stakeLine != null)
                {
                    int i = 0;
                    while (i < stakeLine.PointCount)
                    {
                        if (stakeLine.GetPoint(i) == tappedObject)
                        {
                            base.CurrentUIFactory.ShowErrorMessage(SCS900Strings.Warning_DeletePntOnCurrentStakeLine);
                            return true;
                        }
                        i++;
                    }
                }
            }

            return base.TapHoldProcess(id, tappedObject, locTap);
        }

        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            base.OnTapAndHold(tapLoc);
        }

        #endregion TapHold

        /// <summary>
        /// With the UI hidden no selection is made; it only checks that the stored station is in
        /// range and does not publish kSelectedStationPoint. Otherwise it publishes the current
        /// point under that key.
        /// </summary>
        protected override bool OnAction()
        {
            if (Args.HideUI)
            {
                if (!ValidateSelectionOnHideUI())
                    return false;
                return true;
            }

            SetData(WorkflowDataString.kSelectedStationPoint, currentStationPoint);

            return true;
        }

        /// <summary>
        /// Reads the alignment fresh from the args. The range check is inclusive: with start 0 and
        /// end 500, a station of 500 passes and 500.01 fails.
        /// </summary>
        protected override bool ValidateSelectionOnHideUI()
        {
            IGCAlignment alignment = this.Args.GetData(WorkflowDataString.kPolyAlignment) as IGCAlignment;
            if (alignment == null)
                return false;
            if (StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue < alignment.StartStationPoint.Station)
                return false;
            if (StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue > alignment.EndStationPoint.Station)
                return false;
            return true;
        }

        #region Station

        /// <summary>
        /// Opens the vertical map workflow centred on the current point; the result of the workflow
        /// is not used.
        /// </summary>
        protected void OnStationVMap(object sender, EventArgs e)
        {
            if (currentStationPoint == null)
                return;

            NLLocation location = currentStationPoint.Point;

            IWorkflow aWorkflow = WorkflowManager.Instance.CreateWorkflow((WORKFLOW_TYPE)WORKFLOW_TYPE.kVMap);
            aWorkflow.Args.SetData(WorkflowDataString.kMeasureCenter, location);
            ExecuteWorkflow(aWorkflow);
        }

        #endregion

    }
}
