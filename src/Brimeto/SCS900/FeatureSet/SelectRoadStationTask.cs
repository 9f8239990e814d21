/*
 * Lets the user pick a station along a road alignment during road stakeout, by typing it in the
 * station box, stepping by the station interval with the plus and minus buttons, or tapping the
 * map. The pick is held twice, in m_stationPoint and in the RoadSelectedStation parameter, and
 * each input path updates both, the entry box and the plan drawing together. OnInit must run
 * before the others, because it loads m_alignment and the starting station point they all read. On
 * OnAction, or ValidateSelectionOnHideUI when the UI is hidden, a cross-section is built at the
 * station, offset by the subgrade when one is set. It is stored in the workflow data together with
 * the previous active cross-section and the alignment.
 */
using System;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task to select an alignment station from a road. 
    /// </summary>
    public class SelectRoadStationTask : BasicSelectRoadTask
    {
        #region Members

        /// <summary>
        /// Value used for a station that is not defined.
        /// </summary>
        private const double UndefinedStation = NLConstants.MissingValue;

        /// <summary>
        /// Stakeout station control
        /// </summary>
        protected IGCEnterStationControl m_stationCtrl = null;

        /// <summary>
        /// Setting control button.
        /// </summary>
        protected IGCBitmapButtonControl m_settingsCtrl = null;

        
        /// <summary>
        /// Alignment to be used.
        /// </summary>
        protected IGCAlignment m_alignment = null;

        /// <summary>
        /// The current alignment station point.
        /// </summary>
        protected StationPoint m_stationPoint = null;

        #endregion


        #region Properties

        /// <inheritdoc/>
        protected override int NumberOfTopControls
        {
            // A single top row is requested; OnUpdateFirstTopControl fills it with the station
            // entry on the left and the settings button on the right.
            get
            {
                return 1;
            }
        }

        /// <inheritdoc/>
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Lbl_SelectStation;
            }
        }

        /// <summary>
        /// The alignment being processed.
        /// </summary>
        public IGCAlignment Alignment
        {
            get
            {
                return m_alignment;
            }
        }

        /// <summary>
        /// Station value of the selected alignment station.
        /// </summary>
        public double Station
        {
            get
            {
                // Reads m_stationPoint, so it is only meaningful after OnInit has set it.
                return m_stationPoint.Station;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectRoadStationTask(IWorkflowArgs args)
            : base(args)
        {
        }

        #region Override Methods

        /// <summary>
        /// Adds the station control and the settings button to the top control.
        /// </summary>
        protected void AddStationControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // The station control is created and wired once; later calls reuse it until OnDestroy
            // clears it, so the plus and minus handlers are not attached twice.
            if (m_stationCtrl == null)
            {
                m_stationCtrl = UIFactory.CreateEnterStationControl();
                m_stationCtrl.OnPlusButton += OnPlusButton;
                m_stationCtrl.LabelText = SCS900Strings.Lbl_Station;
                m_stationCtrl.EditBoxWidthType = UIControlWidthType.Medium;
                m_stationCtrl.LeftAlignBox = true;
                m_stationCtrl.OnMinusButton += OnMinusButton;

            }

            // Runs on every call, so a rebuilt top row always shows the station stored in the
            // parameter rather than stale box text.
            m_stationCtrl.CurrentStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Value;

            // Station control setting button
            m_settingsCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ToolsSettings);

            // The station entry goes to the left side of the row and the settings button to the
            // right.
            topControl.AddLeftControl(m_stationCtrl);
            m_settingsCtrl.Click += HandleSettingsClick;
            topControl.AddRightControl(m_settingsCtrl);
        }

        /// <inheritdoc/>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            AddStationControl(topControl, UIFactory);
        }

        /// <inheritdoc/>
        protected override void OnInit()
        {
            // The alignment chosen for stakeout, which every station check and lookup in this task
            // uses.
            m_alignment = Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData) as IGCAlignment;

            // The alignment recorded by the last OnAction or ValidateSelectionOnHideUI, used here
            // only to detect a change of road.
            IGCAlignment alignment = Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SelectedRoadAlignmentData) as IGCAlignment;

            // If alignment changed from previous, the previous selection data should be cleared
            if (alignment != m_alignment)
            {
                // Clears the recorded alignment and the elevation cross-section, so data built for
                // another road is not carried over.
                Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SelectedRoadAlignmentData, null);
                Args.SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadElevationData, null);
            }

            // A stored station is reused only if it lies within the new alignment's range,
            // tolerance included; otherwise the start station is used.
            if (IsStationExists(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue))
            {
                NLLocation location = new NLLocation();
                double offset;

                // Resolves the location at the stored station with zero offset, so the marker is
                // drawn on the alignment itself.
                m_alignment.GetOffsetLoc(new StationPoint(location, StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue), 0, out location, out offset);
                m_stationPoint = new StationPoint(location, StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue);
            }
            else
            {
                // Example: alignment 200 to 800 with a stored station of 950; the check fails and
                // selection starts at station 200.
                m_stationPoint = m_alignment.StartStationPoint;
            }
        }

        /// <inheritdoc/>
        protected override void OnInitMap(IGCMap map)
        {
            // Without an alignment or its polyline, nothing road-specific is drawn and only the
            // base map setup runs.
            if (m_alignment != null && m_alignment.PolyLine != null)
            {
                // Passes the alignment line, its tangent stations and its cross-section lines as
                // one labelled map object.
                SetMapAlignment(SCS900Strings.Lbl_Alignment, 
                    m_alignment.PolyLine.ConvertToPolySeg(), 
                    m_alignment.GetTangentStations(), 
                    m_alignment.GetXSectionLines());                			
            }			

            base.OnInitMap(map);
        }

        /// <inheritdoc/>
        protected override void OnCancel()
        {

        }

        /// <inheritdoc/>
        protected override void OnDestroy()
        {
            // Only the station control is dropped, so the next AddStationControl creates and wires
            // a fresh one.
            m_stationCtrl = null;
        }

        #endregion

        #region Event Handlers

        void HandleSettingsClick(object sender, EventArgs e)
        {
            // The stored object type decides which settings workflow opens.
            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType objType =
                    (StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjSetting);

            switch (objType)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Avoidance:
                    IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_AVOIDANCEUSERCONTROLS);

                    // If the settings workflow does not complete, the handler returns before the
                    // map mirroring and elevation refresh.
                    if (!ExecuteWorkflow(workflow))
                    {
                        return;
                    }
                    break;

                default:
                    IWorkflow roadStakingWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_STAKEOUTROADUSERCONTROLS);

                    if (!ExecuteWorkflow(roadStakingWorkflow))
                    {
                        return;
                    }

                    break;
            }

            // An orientation value of 1 means reversed. The cross-section map is mirrored about
            // its Y axis to match, and refreshed elevation controls then show the new settings.
            bool reverseDirection = StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == 1;

            ((IGCMap)MapManager.GetXSectionMap()).SetMirror(reverseDirection, MapAxis.Y_AXIS);

            // Refresh the elevation to update the elevation settings
            RefreshElevationControls();
        }

        /// <summary>
        /// Override this method in the derived class to update Elevation controls for the refreshed settings
        /// </summary>
        protected virtual void RefreshElevationControls()
        {
        }

        #endregion

        #region Virtual Methods

        /// <inheritdoc/>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;            
            // Turns the box value into text and parses it with the station formatter. An entry it
            // resolves to UndefinedStation is reported as an invalid number.
            double currStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Formatter.FromString(m_stationCtrl.CurrentStation.ToString());
            
            if (currStation != UndefinedStation)
            {
                // An out-of-range entry is not rejected: the user is warned and the station is
                // reset to the alignment start. Example: range 100 to 900, entry 950 gives a
                // warning and station 100.
                if (!IsStationExists(currStation))
                {
                    ShowMessageBox(SCS900Strings.Err_EnteredRoadStationOutOfBound, Brimeto.SCS900.UI.MessageBoxType.Warning);
                    currStation = m_alignment.StartStationPoint.Station;
                }
                    
                // The parameter is written before the move, because MoveToNewStation reads its
                // value back, in its stored form.
                SetDoubleParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, currStation);
                MoveToNewStation(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue);
                // Redraws the plan after the move, so the marker and cross-section match the
                // validated station.
                UpdatePlanObjects();   
            }
            else
            {
                errorMsg = SCS900Strings.Err_InvalidNumber;
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        protected override void OnNewMapPosition(Brimeto.Notelib.NLLocation loc, ref bool handled)
        {
            StationPoint stationPoint;
            double offSet;
            
            // Get station and offset for the selected point
            if (!m_alignment.GetStationOffsetOfPoint(loc, out stationPoint, out offSet, false))
            {
                // A tap that cannot be projected onto the alignment leaves handled false and the
                // selection unchanged.
                return;
            }
            
            m_stationPoint = stationPoint;
            
            // Setting handled tells the caller this task consumed the map tap.
            SetDoubleParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, m_stationPoint.Station);
            handled = true;

            // The perpendicular offset of the tapped point is stored along with the station. No
            // other selection path writes it.
            SetDoubleParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset, offSet);
                
            // Update the station control with derived station value
            m_stationCtrl.CurrentStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Value;

            // Update road objects
            UpdatePlanObjects();
        }

        /// <inheritdoc/>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            if (m_stationPoint != null)
            {
                // The selected station point is drawn in light green, then the cross-section at
                // that station is drawn over it.
                AddSelectedPointToMap(m_stationPoint.Point, System.Drawing.Color.LightGreen, mapTempDB);

                // Handle the cross section plan display
                UpdateSelectedCrossSectionPlanObject(mapTempDB);
            }
        }        

        /// <summary>
        /// Updates selected cross section plan object in the map..
        /// </summary>
        protected void UpdateSelectedCrossSectionPlanObject(IMapTemporaryDB mapTempDB)
        {
            if (m_alignment != null &&
               m_alignment.IsXSectionDefined)
            {
                // Looks up the cross-section at the current station point; if none exists there,
                // nothing more is drawn.
                IGCXSection selectedXSection = m_alignment.GetXSection(m_stationPoint, false);
                if (selectedXSection == null)
                {
                    return;
                }

                // Each polyline is drawn as segments between consecutive points plus a dot at each
                // visible point.
                foreach (IGCPolyline polyline in selectedXSection.GetPolylines(uint.MaxValue))
                {
                    NLLocation location;
                    NLLocation location2;

                    // loop thru all the points in the polyline and draw the visible segments and points.
                    
                    for (int j = 1; j < polyline.PointCount; j++)
                    {
                        // A line is drawn only when both ends are visible, so hidden points break
                        // the polyline into gaps.
                        location = polyline.GetPoint(j - 1).Location;
                        location2 = polyline.GetPoint(j).Location;

                        if(polyline.GetPoint(j-1).IsVisible() && polyline.GetPoint(j).IsVisible())
                        {
                            MapLine nodeLine = new MapLine();
                            nodeLine.Location1 = location;
                            nodeLine.Location2 = location2;
                            nodeLine.AlwaysDrawFlag = true;
                            nodeLine.SelectFlag = true;
                            nodeLine.Color = System.Drawing.Color.DarkMagenta;

                            mapTempDB.AddTempObject(nodeLine);
                        }

                        // The first point is drawn only on the first pass and every later point as
                        // the segment end, so each visible point is drawn once. A polyline with
                        // fewer than two points draws nothing.
                        if (j == 1)
                        {
                            if (polyline.GetPoint(j - 1).IsVisible())
                            {
                                MapPoint nodePoint = new MapPoint();

                                nodePoint.Location = location;
                                nodePoint.AlwaysDrawFlag = true;
                                nodePoint.SelectFlag = false;
                                nodePoint.PointWidth = 2;
                                nodePoint.Color = System.Drawing.Color.DarkMagenta;

                                mapTempDB.AddTempObject(nodePoint);
                            }
                        }

                        // Example: points A visible, B hidden, C visible give dots at A and C and
                        // no lines.
                        if (polyline.GetPoint(j).IsVisible())
                        {
                            MapPoint nodePoint = new MapPoint();

                            nodePoint.Location = location2;
                            nodePoint.AlwaysDrawFlag = true;
                            nodePoint.SelectFlag = false;
                            nodePoint.PointWidth = 2;
                            nodePoint.Color = System.Drawing.Color.DarkMagenta;

                            mapTempDB.AddTempObject(nodePoint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the selected station value falls within the alignment range.
        /// </summary>
        /// <param name="station">Station value for validating against alignment range.</param>
        private bool IsStationExists(double station)
        {
            // A missing alignment counts as out of range, so callers never reach alignment lookups
            // without one.
            if (m_alignment != null)
            {
                // UndefinedStation marks an entry that could not be parsed and is never a real
                // station.
                if (UndefinedStation == station)
                {
                    return false;
                }

                // A station just below the start is accepted when NLMath.IsZeroStationDistance
                // treats the gap as zero, so rounding in entered values is tolerated.
                if (station < m_alignment.StartStationPoint.Station)
                {
                    if (!NLMath.IsZeroStationDistance(station - m_alignment.StartStationPoint.Station))
                    {
                        return false;
                    }
                }

                // The same tolerance applies past the end station.
                if (station > m_alignment.EndStationPoint.Station)
                {
                    if (!NLMath.IsZeroStationDistance(station - m_alignment.EndStationPoint.Station))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            // Reached for any station within the start-to-end range, either end inclusive within
            // the tolerance.
            return true;
        }

        /// <summary>
        /// Handles selected station changes.
        /// </summary>
        protected virtual void OnNewStationPoint(StationPoint point)
        {
            // The field is assigned even when point is null; then nothing else is updated.
            m_stationPoint = point;
                if (m_stationPoint != null)
                {
                    // The parameter is written first, because the entry box reads its display
                    // value from it below.
                    SetDoubleParamValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, m_stationPoint.Station);

                    //if the new station out of the screen then pan to the new station's location .
                    if (CurrentMap != null)
                    {
                        // The map only pans when the point is outside the visible extent, so a
                        // visible selection does not move the view.
                        ITransformer mapViewTrans = CurrentMap.GetTransformer();

                        if (!mapViewTrans.GetViewExtent().IsPointWithinExtents(m_stationPoint.Point))
                        {
                            CurrentMap.PanToLocation(m_stationPoint.Point.x, m_stationPoint.Point.y);
                        }
                    }

                    //Update the station control with derived station value
                    m_stationCtrl.CurrentStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Value;
                    // The entry box shows the parameter's stored value, then the plan objects are
                    // redrawn for the new point.
                    UpdatePlanObjects();
                }
        }

        /// <summary>
        /// Gets the cross-section at the station point. When a non-zero subgrade is set, returns a
        /// derived cross-section offset by it.
        /// </summary>
        internal protected virtual IGCXSection CreateXSection(IGCAlignment alignment, StationPoint staPoint)
        {

            // Get the interpolated X section with existing target points
            IGCXSection createdXSection = alignment.GetXSection(staPoint);
            // A subgrade of exactly zero keeps the plain cross-section. An offset type of 0
            // measures the offset horizontally and any other value along the slope.
            if (createdXSection != null && WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue != 0)
            {
                // Determine the subgrade offset value.
                double subgradeOffset = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;

                // Determine the subgrade offset type (horizontal or slope).
                ShapeOffsetType offsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == 0 ? ShapeOffsetType.OFFSETS_BY_HORIZONTAL : ShapeOffsetType.OFFSETS_BY_SLOPE;

                // Get the X section with the top and subgrade relationships.
                createdXSection = createdXSection.CreateGradeOffsetXSection(subgradeOffset, offsetType);
            }

            // Null when the alignment gives no cross-section at that station; callers treat that
            // as a failed selection.
            return createdXSection;
        }

        #endregion

        /// <summary>
        /// Adds or subtracts station interval value to the selected station.
        /// </summary>
        private void ProcessAddStation(bool add)
        {
            IGCAlignment alignment = m_alignment;

            // The stakeout station interval is copied onto the alignment before stepping, so the
            // next and previous lookups use the current setting.
            double value = StakeoutSettingArgs.StationInterval.DoubleValue;

            alignment.StationInterval = value;

            StationPoint stationPoint = null;

            // Without a current station point there is nothing to step from.
            if (m_stationPoint != null)
            {
                // The plus button asks for the next station and the minus button for the previous
                // one.
                stationPoint = add ? m_alignment.GetNextStation(m_stationPoint, false) : m_alignment.GetPreviousStation(m_stationPoint, false);
            }

            // Null means no station in that direction; the selection stays as it was.
            if (stationPoint == null)
            {
                return;
            }

            // A step that falls outside the range is ignored rather than clamped.
            if (IsStationExists(stationPoint.Station))
            {
                OnNewStationPoint(stationPoint);
            }
        }

        /// <summary>
        /// This method validates and moves to a new station value.
        /// </summary>
        /// <param name="newStation">Station value to move to.</param>
        private void MoveToNewStation(double newStation)
        {
            // Out-of-range values restore the current station point, which rewrites the parameter
            // and the box with the last good station.
            bool isStationExists = IsStationExists(newStation);

            if (!isStationExists)
            {
                OnNewStationPoint(m_stationPoint);
                return;
            }

            NLLocation location;
            double dOffset;

            // The station is resolved to a location with zero offset, then that location is
            // projected back onto the alignment. The point passed on therefore comes from the
            // alignment's own projection.
            StationPoint stationPoint = new StationPoint(null, newStation);

            // If either the location or the projection fails, the selection and the box are left
            // unchanged.
            if (m_alignment.GetOffsetLoc(stationPoint, 0, out location, out dOffset))
            {
                StationPoint newStationPoint;
                double offset;

                if (m_alignment.GetStationOffsetOfPoint(location, out newStationPoint, out offset, false))
                {
                    OnNewStationPoint(newStationPoint);
                }
            }
        }

        #endregion

        #region Overrides

        /// <inheritdoc/>
        protected override bool OnAction()
        {
            //When UI is hidden, only the current selection is to be validated.
            if (Args.HideUI)
            {
                // With the UI hidden, the stored station is used directly and no cross-section is
                // built from m_stationPoint here.
                if (!ValidateSelectionOnHideUI())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            // Create cross-section based on template and alignment station.
            IGCXSection newActiveXSection = CreateXSection(m_alignment, m_stationPoint);

            // With no cross-section at the station the action fails and the workflow data stays
            // untouched.
            if (null == newActiveXSection)
            {
                return false;
            }

            // The previously active cross-section is kept and stored below as the elevation data.
            IGCXSection previousActiveXSection = (IGCXSection)GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadActiveXSectionData);

            // The alignment is taken from the workflow data rather than m_alignment, and is
            // recorded as the selected alignment that OnInit later compares against.
            IGCAlignment alignment = (IGCAlignment)GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData);

            // The new cross-section becomes the active one.
            SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadActiveXSectionData, newActiveXSection);
            SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadElevationData, previousActiveXSection);
            SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SelectedRoadAlignmentData, alignment);

            // Only for staking on the two-step selection path, with a discover option other than
            // 3, are the find and tie settings reset.
            if (StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Staking == (StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeRoadObjSetting) &&
                StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.TwoStep == (StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath)Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SelectionTaskPath) &&
                StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption.IntValue != 3)
            {
                // Both tie flags are cleared along with the find reset, so tie choices made for an
                // earlier cross-section do not carry over.
                SetParamBoolValue(StakeoutRoadSettingWorkflowArgs.RoadResetFindOption, true);

                //Clear out the outer segment tie flag.
                SetParamBoolValue(StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie, false);

                //Clear out the defined custom tie.
                SetParamBoolValue(StakeoutRoadSettingWorkflowArgs.RoadDefinedCustomTie, false);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// The minus button steps back by one station interval.
        /// </summary>
        private void OnMinusButton(Object sender, EventArgs e)
        {
            ProcessAddStation(false);
        }

        /// <summary>
        /// The plus button steps forward by one station interval.
        /// </summary>
        private void OnPlusButton(Object sender, EventArgs e)
        {
            ProcessAddStation(true);
        }

        #region Overrides

        /// <summary>
        /// Method handles selection being completed when UI is hidden.
        /// </summary>
        /// <returns>Returns true if valid selection.</returns>
        protected override bool ValidateSelectionOnHideUI()
        {
            // Without a stakeout alignment in the workflow data no selection can be made.
            IGCAlignment prevSelRoadAlignment = Args.GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData) as IGCAlignment;

            if (prevSelRoadAlignment == null)
            {
                return false;
            }

            // Uses the stored parameter, because no entry box or map input exists while the UI is
            // hidden.
            double currentStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;

            // Stations below the start beyond the tolerance fail. One within the tolerance passes
            // unchanged and is not snapped to the start.
            if (currentStation < prevSelRoadAlignment.StartStationPoint.Station
                && !NLMath.IsZeroStationDistance(currentStation - prevSelRoadAlignment.StartStationPoint.Station))
            {
                return false;
            }

            if (currentStation > prevSelRoadAlignment.EndStationPoint.Station)
            {
                // Stations past the end beyond the tolerance fail; within the tolerance they are
                // snapped to the end station. Example: end 800 and a stored value just above it
                // within the tolerance gives station 800.
                if (!NLMath.IsZeroStationDistance(currentStation - prevSelRoadAlignment.EndStationPoint.Station))
                {
                    return false;
                }
                else
                {
                    currentStation = prevSelRoadAlignment.EndStationPoint.Station;
                }
            }

            NLLocation selectionLocation;
            double offset = 0.0;

            // Finds the zero-offset location at the station, which the cross-section lookup needs
            // as its station point.
            if (!prevSelRoadAlignment.GetOffsetLoc(new StationPoint(null, currentStation), 0, out selectionLocation, out offset))
            {
                return false;
            }

            // Uses the same cross-section rule, subgrade offset included, as the interactive path.
            IGCXSection createdXSection = CreateXSection(prevSelRoadAlignment, new StationPoint(selectionLocation, currentStation));

            if (createdXSection == null)
            {
                return false;
            }

            // The previous active cross-section is kept as the elevation data, as in OnAction.
            IGCXSection prevActiveXSection = (IGCXSection)GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadActiveXSectionData);

            IGCAlignment alignment = (IGCAlignment)GetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SakeoutRoadAlignmentData);

            SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadActiveXSectionData, createdXSection);
            SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.SelectedRoadAlignmentData, alignment);
            SetData(WorkflowArgs.StakeoutRoadSettingWorkflowArgs.StakeoutRoadElevationData, prevActiveXSection);

            // Unlike OnAction, this path leaves the find and tie settings untouched.
            return true;
        }

        #endregion
    }
}
