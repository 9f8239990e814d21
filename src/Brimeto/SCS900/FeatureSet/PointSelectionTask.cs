/*
 * Runs a map-based task in which the user picks one point: by tapping the map, typing a name, or
 * choosing from a point list workflow. The chosen point is kept in selectedPoint2, which is shared
 * by tap handling, the list buttons, validation and the final action that writes the selection
 * into the workflow arguments. Once OnInit has subscribed to receiver position updates, each
 * update refreshes the go-direction text, the current-location drawing and the GPS tolerance blink
 * state. Each update also runs a throttled avoidance-zone check that flashes the map, logs zone
 * entry and exit, and shows or hides a floating warning. OnDestroy undoes the subscription and the
 * drawing operations added in OnInit and OnInitMap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Implementation of select point task. Allow user to manually input or select a point
    /// </summary>
    class PointSelectionTask : MapBasedWorkflowTaskWithTopControls
    {
        ///<summary>
        /// Used to expose a point's name for Format
        ///</summary>
        internal class PointNameFormatter : NLEnumFormatWrapper<IGCPoint>
        {
            ///<summary>
            /// Constructor
            ///</summary>
            public PointNameFormatter(IGCPoint loc) : base(loc) { }

            ///<summary>
            /// Overloaded EnumFormat.GetName to create the name of the enumerated
            ///value, which is used in the display
            ///</summary>
            protected override NLSmartString GetName(IGCPoint value)
            {
                // A null point yields the shared missing-value text instead of throwing. Otherwise
                // the name is read from the wrapped Value, not from the value parameter.
                if (null == value)
                    return NLConstants.NL_MISSING_SMARTSTRING;
                return NLSmartString.FromFixedText((string)Value[PointAttributes.Name]);
            }
        }

        #region Private Members
        /// <summary>
        /// Captured in OnUpdateFirstTopControl, so the handlers that use it (dialogs, blink state)
        /// depend on the top controls having been built first.
        /// </summary>
        protected IGCUIFactory uiFactory;
        /// <summary>
        /// Passed as the filter to SelectPoints on every map tap. It is assigned a fixed value each
        /// time the first top control is built.
        /// </summary>
        protected uint pointFilter;
        /// <summary>
        /// The one current selection. Map taps, the point list, OnValidateData and
        /// ResendTaskMessage all overwrite it, and OnAction reads it. Null means nothing is
        /// selected.
        /// </summary>
        protected IGCPoint selectedPoint2;
        protected IGCEditableTextControl pointNameText;
        protected IGCBitmapButtonControl pointListButton;
        protected IGCBitmapButtonControl selectButton;
        protected IGCStaticTextControl statusText = null;
        /// <summary>
        /// Created in OnInit and added to the map in OnInitMap. NewPositionData updates its current
        /// location.
        /// </summary>
        LocationDrawOperations m_DrawOps = null;
        /// <summary>
        /// When true, OnValidateData skips storing the point and the dimension check, and OnAction
        /// skips the already-in-list query.
        /// </summary>
        protected bool isRemeasure = false;
        /// <summary>
        /// Static, so the last location tested for the avoidance zone is shared by every instance
        /// of this task, not reset per instance.
        /// </summary>
        private static NLLocation m_lastLocation = NLLocation.GetInvalidLoc();
        /// <summary>
        /// Static tick count of the last avoidance check that was not throttled. The throttle
        /// compares the current tick count against it.
        /// </summary>
        private static uint m_nTimeStamp = NLHelpers.SafeGetTickCount();
        /// <summary>
        /// Last avoidance state acted on: -1 before any result, then 1, 2 or 3 as returned by the
        /// map test. Actions run only when this changes.
        /// </summary>
        private int m_nAboveOrBelow = -1;
        /// <summary>
        /// Cached result of the last map.GPSPositionUpdated call. -1 forces the first test to run.
        /// </summary>
        private int m_lastTestedSomething = -1;
        private IGCTiltBubbleDrawOperation m_tiltBubbleDrawOperation;
        private GnssTiltUIPassthrough m_tiltReceiverPassthrough;
        private IFloatingMessageBox m_ActiveWarning;
        #endregion

        #region Public Members

        /// <summary>
        /// Two top controls, matching the pair of OnUpdateFirstTopControl and
        /// OnUpdateSecondTopControl overrides.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 2; }
        }

        protected LocationDrawOperations LocationDrawOperations
        {
            get { return m_DrawOps; }
        }

        private IGCTiltBubbleDrawOperation ITiltBubbleDrawOperation
        {
            get
            {
                return m_tiltBubbleDrawOperation;
            }
            set
            {
                m_tiltBubbleDrawOperation = value;
            }
        }

        private GnssTiltUIPassthrough TiltReceiverPassthrough
        {
            get
            {
                return m_tiltReceiverPassthrough;
            }
            set
            {
                m_tiltReceiverPassthrough = value;
            }
        }


        #endregion

        #region Constructors
        /// <summary>
        /// The action button is relabelled at construction so it reads as a select action before
        /// any control is built.
        /// </summary>
        public PointSelectionTask(IWorkflowArgs e)
            : base(e)
        {
            SetActionButtonText(SCS900Strings.Btn_Select);
        }

        #endregion
        #region Overrides
        /// <summary>
        /// Whether zoom to Point button should be enabled
        /// </summary>
        protected override bool HasZoomToHereButton()
        {
            return true;
        }

        /// <summary>
        /// No Cross Section button
        /// </summary>
        protected override bool HasXSectionButton()
        {
            return false;
        }

        /// <summary>
        /// No Vertical Profile button
        /// </summary>
        protected override bool HasVProfileButton()
        {
            return false;
        }

        public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
        {
            return WorkflowPanelTask.StatusItemVisible.None;
        }

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_Point);
            }
        }

        /// <summary>
        /// Adds the selected point to the map so that it will be highlighted
        /// </summary>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            // without this, "selected" styles are not used.
            List<IGCPoint> points = GetControlPoints();
            // Each localization control point except the selected one is drawn green with
            // SelectFlag set. The selected point is drawn separately below so it is not drawn
            // twice.
            foreach (IGCPoint pt in points)
            {
                if (pt != selectedPoint2)
                {
                    MapPoint mpt = new MapPoint();
                    mpt.SelectedWidth = 5;
                    mpt.Color = NLConstants.NL_GREENCOLOR;
                    mpt.Location = pt.Location;
                    mpt.PointWidth = 5;
                    mpt.SelectFlag = true;
                    mapTempDB.AddTempObject(mpt);
                }
            }
            // The selected point is drawn blue, but only if its location is not 1D. A selected 1D
            // point gets no marker of its own.
            if (selectedPoint2 != null && !selectedPoint2.Location.Is1d())
            {
                MapPoint pt = new MapPoint();
                pt.SelectedWidth = 5;
                pt.Color = Color.Blue;
                pt.Location = selectedPoint2.Location;
                pt.PointWidth = 5;
                pt.SelectFlag = true;
                mapTempDB.AddTempObject(pt);
            }
        }

        protected virtual NLSmartString GetTapPointPrompt()
        {
            return SCS900Strings.Lbl_TapAPoint;
        }

        protected virtual NLSmartString GetGoDirectionText(NLLocation current, NLLocation target)
        {
            // Either location missing gives the no-target text. NewPositionData and
            // ShowHelpMessage compare the status text against that text to decide whether to
            // refresh the panel.
            if (current == null || target == null)
                return SCS900Strings.Lbl_Go_NoTarget;
            else
                return GPSInterface.TheReceivers.GetGpsDirectionText(current, target, true);
        }
        protected bool ProcessTapAndHold(int nAboveOrBelow, object oStakingParamsPage, NLLocation stakeLocation)
        {
            // Passed as the callback after a tap-and-hold workflow, so the selection is reloaded
            // by name and the map redrawn.
            Action act = new Action(ResendTaskMessage);

            return TapHoldHelper.WorkflowProcessTapAndHold(nAboveOrBelow, oStakingParamsPage, stakeLocation, CurrentUIFactory, m_mapManager, new Action(SendCancelEvent), new Func<IWorkflow,bool>(ExecuteWorkflow), act);
        }

        protected virtual bool CanTapAndHold(int nAboveOrBelow, object oWorkFlowPointer)
        {
            // Tap-and-hold is refused for eight stake, check and continue-measuring options and
            // allowed for every other value.
            if (nAboveOrBelow == TapHoldHelper.constStakeLine)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constStakePoint)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constCheckLine)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constCheckPoint)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constContinueMeasuring)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constStakeoutRoadway)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constStakeRoadSurface)
                return false;
            if (nAboveOrBelow == TapHoldHelper.constStakeNonRoadSurface)
                return false;
            return true;
        }

        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            // No workflow pointer is passed. TapHoldHelper decides which options to offer through
            // CanTapAndHold and runs the chosen one through ProcessTapAndHold.
            TapHoldHelper.onTapAndHold(tapLoc, null, CurrentMapControl.MapFrame, uiFactory, new Func<int,object,NLLocation,bool>(ProcessTapAndHold), new Func<int,object,bool>(CanTapAndHold));
        }

        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            // Tap with stylus.
            Int32 radView = 0;
            // The pick radius is in device units and depends on the platform. It is converted to a
            // map distance before searching.
            if (System.String.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, CompatibleFunctionLib.PlatformName.CE) == 0)
                radView = CSConstants.SEL_RADIUS;
            else
                radView = CSConstants.SEL_RADIUS_INTERNAL;

            // Every hit is passed through the office-temp converter, so the list can hold
            // OfficeTempControlPoint wrappers as well as plain points.
            IEnumerable<IGCPoint> pts = SCS900ShapeObjectDB.Instance.SelectPoints(loc.x, loc.y, CurrentMapControl.DeviceDistanceToView(radView), pointFilter);
            List<IGCPoint> allpoints = new List<IGCPoint>(20);
            foreach (IGCPoint _pt in pts)
                allpoints.Add(OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded(_pt));

            // no points found
            if (allpoints.Count < 1)
            {
                // Set point control to empty (No Point Selected). Don't just return without setting it
                // to empty or the last check point will remain and Continue will be enabled
                if (selectedPoint2 == null)
                    return;
                // A tap on empty map clears an existing selection, the name box and the status
                // text, then redraws. When nothing was selected it returns early without marking
                // the tap handled.
                selectedPoint2 = null;
                pointNameText.ValueText = NLSmartString.Empty;
                if (selectedPoint2 == null && statusText != null)
                    ShowHelpMessage(GetTapPointPrompt(), true);
                UpdatePlanObjects();
                handled = true;
                return;
            }
            // At least one point was found.
            // Always choose the first point
            IGCPoint point = allpoints[0];
            // With two or more hits the user chooses from a dialog. Each entry shows the point
            // name and its elevation formatted with the elevation formatter.
            if (allpoints.Count > 1)
            {
                // Give user a point choice, first prepare a selection dialog
                IGCSimpleChoiceDialog choiceDlg = uiFactory.CreateSimpleChoiceDialog();

                // add point selections
                int nLabelNumber = 1;
                foreach (IGCPoint point1 in allpoints)
                {
                    choiceDlg.AddChoiceWithLabel(point1, SCS900Strings.Lbl_PointWithElevationFormat(NLSmartString.FromFixedText(point1.Name), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION).ToString(point1.Location.z)));
                    ++nLabelNumber;
                }

                // show dialog and get user's selection
                choiceDlg.ShowDialog(uiFactory.GetActiveForm().WinForm);

                // if the user selected a point
                if (choiceDlg.Choice is OfficeTempControlPoint)
                    point = ((OfficeTempControlPoint)choiceDlg.Choice).Point;
                else
                    point = choiceDlg.Choice as IGCPoint;
            }

            // The dialog may return a choice that is not a point. Then point is null and the name
            // box is cleared, as on an empty tap.
            selectedPoint2 = point;
            // For an OfficeTempControlPoint the name comes from the wrapped point, not the
            // wrapper, which keeps the box consistent with the point list path.
            if (point != null)
                pointNameText.ValueText = NLSmartString.FromFixedText(selectedPoint2 is OfficeTempControlPoint ? (string)((OfficeTempControlPoint)selectedPoint2).Point[PointAttributes.Name] : (string)selectedPoint2[PointAttributes.Name]);
            else
                pointNameText.ValueText = NLSmartString.Empty;

            // With a point selected the status text becomes the no-target direction text. The next
            // position update then sees that text and refreshes the panel with real directions.
            if ((selectedPoint2 != null) && statusText != null)
                ShowHelpMessage(GetGoDirectionText(null, null), true);

            // update map
            UpdatePlanObjects();
            // Indicate message was handled.
            handled = true;
        }

        void EnableGPSTilting()
        {
            // When ShowEbubble is false, a tilt bubble is created if the receiver supports one.
            // When it is true, any existing bubble is detached from the map and disposed.
            bool gpsElectronicBubble = WorkflowArgs.MapOptionArgs.ShowEbubble.BoolValue;
            if (!gpsElectronicBubble)
            {
                if (ITiltBubbleDrawOperation == null)
                {
                    bool supportsTilt = GPSInterface.TheReceivers.DoesReceiverSupportElectronicBubble();
                    if (supportsTilt)
                    {
                        ITiltBubbleDrawOperation = CurrentUIFactory.CreateTiltBubbleDrawOperation();
                    }
                }
            }
            else
            {
                if (ITiltBubbleDrawOperation != null)
                {
                    ITiltBubbleDrawOperation.CurrentMapFrame = null;
                    ((IGCMap)MapManager.GetPlanMap()).RemoveDrawingOperations(ITiltBubbleDrawOperation);
                    ITiltBubbleDrawOperation.Dispose();
                    ITiltBubbleDrawOperation = null;
                }
            }

            // The passthrough check makes the attach run once. A second call, for example from a
            // repeated OnInitMap, does not add the bubble to the map twice.
            if (ITiltBubbleDrawOperation != null && TiltReceiverPassthrough == null)
            {
                ITiltBubbleDrawOperation.CurrentMapFrame = CurrentMapControl.MapFrame;
                ((IGCMap)MapManager.GetPlanMap()).AddDrawingOperations(ITiltBubbleDrawOperation);
                // The passthrough links the receiver tilt state to the bubble drawing. Its
                // mouse-up callback opens the tilt workflow.
                TiltReceiverPassthrough = new GnssTiltUIPassthrough(GPSInterface.TheReceivers.TiltState, ITiltBubbleDrawOperation);
                TiltReceiverPassthrough.OnMouseUpCallBack += OpenTiltWorkflow;
            }
        }

        public void OpenTiltWorkflow()
        {
            IWorkflow tiltWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_GPS_TILT);
            ExecuteWorkflow(tiltWorkflow);
        }
        protected override void OnInit()
        {
            //Grab most recently known location so LocationDrawOperations will eliminate its blank initializer frame
            NLLocation lastLoc = new NLLocation();
            // The last known map location seeds LocationDrawOperations, so it draws something
            // before the first position update arrives.
            GPSInterface.TheReceivers.GetLastMapLocation(ref lastLoc);
            m_DrawOps = new LocationDrawOperations(lastLoc, MEASUREMODE.DISTANCE_ELEVATION, true);

            // This subscription must be matched by the removal in OnDestroy, or the receivers keep
            // calling NewPositionData on a destroyed task.
            GPSInterface.TheReceivers.NewPositionData += new GPSInterface.NewPositionDataDelegate(NewPositionData);
        }

        protected override void OnCancel()
        {
        }

        protected override void OnInitMap(IGCMap map)
        {
            // The base map setup runs first, so CurrentMapControl exists before the location
            // drawing and tilt bubble are added.
            base.OnInitMap(map);
            // Turn on Location draw operations
            CurrentMapControl.AddDrawingOperations(m_DrawOps);
            EnableGPSTilting(); 
        }
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            pointFilter = 385;
            uiFactory = UIFactory;

            // The name box is created once and reused across rebuilds, so its text persists. The
            // two bitmap buttons are created and attached on each call.
            if (pointNameText == null)
            {
                pointNameText = UIFactory.CreateEditableTextControl();
                pointNameText.LabelText = SCS900Strings.Lbl_PointName;
                pointNameText.ValueWidthType = SCS900.UI.UIControlWidthType.ExtraWide;
            }

            pointListButton = UIFactory.CreatePointListButtonControl();
            pointListButton.Click += new EventHandler(OnPointListClicked);
            pointNameText.AddBitmapButton(pointListButton);
            selectButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ADDEDIT_POINTS, false);
            selectButton.Click += new EventHandler(OnAllPointsClicked);
            pointNameText.AddBitmapButton(selectButton);
            topControl.AddLeftControl(pointNameText);
        }

        /// <summary>
        /// The status text starts as the no-target direction text and is later rewritten by
        /// ShowHelpMessage.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Go Distance/Go Direction edit box
            if (statusText == null)
            {
                statusText = UIFactory.CreateStaticTextControl();
                statusText.StaticText = GetGoDirectionText(null, null);
                statusText.IsMultiLine = true;
            }
            topControl.AddLeftControl(statusText);
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // The selection is re-resolved from the typed name. A name typed by hand overrides an
            // earlier tap, and an unknown name makes the selection null.
            IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(pointNameText.ValueText.ToString());
            selectedPoint2 = point;

            if (!isRemeasure)
            {
                Args.SetData(SCS900Constants.ARGUMENT_NAMES.POINT, selectedPoint2);
                if (selectedPoint2 != null)
                {
                    uint controlPointCount;
                    SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out controlPointCount);
                    // Without localization control points, a 1D point is rejected. For example, a
                    // count of 0 with a 1D point fails, while the same point passes once one
                    // control point exists.
                    if (controlPointCount == 0 && selectedPoint2.Location.Is1d())
                    {
                        errorMsg = SCS900Strings.Err_Select2dOr3dPointFirst;
                        return false;
                    }
                }
            }
            UpdatePlanObjects();
            return true;
        }

        /// <summary>
        /// Displays the point list and takes over the point the user selected there.
        /// </summary>
        protected void OnPointListClicked(object sender, EventArgs args)
        {
            // Runs the select-point workflow with a fixed capacity argument and the current point
            // preselected. Only a successful run with an IGCPoint result changes the selection.
            IWorkflow selectPointWF = WorkflowManager.Instance.CreateWorkflow(Framework.Workflow.WORKFLOW_TYPE.WF_SELECT_POINT);

            bool isSelected = selectPointWF.Args.SetData(SCS900Constants.ARGUMENT_NAMES.CURRENT_CPT_CAPACITY, 385u);
            isSelected = selectPointWF.Args.SetData(SCS900Constants.ARGUMENT_NAMES.POINT, selectedPoint2);
            isSelected = ExecuteWorkflow(selectPointWF);

            if (!isSelected) return;
            // read the result
            object selectedPoint = selectPointWF.Args.GetData(SCS900Constants.ARGUMENT_NAMES.POINT);
            if ((selectedPoint == null) || (!(selectedPoint is IGCPoint))) return;
            selectedPoint2 = (IGCPoint)selectedPoint;
            // Wrapped office-temp points are named from their inner point, as in the tap path.
            string ScsName = (selectedPoint2 is OfficeTempControlPoint ? (string)((OfficeTempControlPoint)selectedPoint2).Point[PointAttributes.Name] : (string)selectedPoint2[PointAttributes.Name]);

            pointNameText.ValueText = NLSmartString.FromFixedText(ScsName);

            UpdatePlanObjects();
            // Focus returns to the map, so stylus taps and map keys work again after the list
            // closes.
            CurrentMapControl.Focus();
        }

        /// <summary>
        /// display the point add / edit screen
        /// </summary>		
        protected void OnAllPointsClicked(object sender, EventArgs args)
        {
            // Builds a list of every point in the database from a default NLExtents and hands it
            // to the add/edit workflow. The map is redrawn afterwards because points may have
            // changed.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(Framework.Workflow.WORKFLOW_TYPE.WF_POINT_LIST);

            List<IGCPoint> allPoints = new List<IGCPoint>();
            foreach (IGCPoint pt in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()))
            {
                allPoints.Add(pt);
            }
            wf.Args.SetData(AddEditPointsWorkflowArgs.ALL_POINTS, allPoints);
            ExecuteWorkflow(wf);
            UpdatePlanObjects();
        }
        private void NewPositionData(object sender, PositionUpdateEventArg e)
        {
            // Updates arrive while the task exists but is inactive. Ignoring them keeps a
            // background task from changing shared map and UI state.
            if (!IsActive)
                return;

            PositionUpdateEventArg arg = e;
            IPositionUpdateArgs updateArgs = arg;
            if (updateArgs == null)
                return;

            IPosition pos = updateArgs.LastData;
            if (null == pos)
                return;

            m_DrawOps.CurrentLocation = updateArgs.LastData.Location;

            GpsDeviceData deviceData = null;

            if (null != updateArgs.LastData && null != updateArgs.LastData.GetDeviceData(DeviceDataType.GPS))
            {
                deviceData = (GpsDeviceData)updateArgs.LastData.GetDeviceData(DeviceDataType.GPS);

                bool outOfTolerance = false;
                // The tolerance check applies only when the last setup mode is 1 and the GPS data
                // is valid. In every other case outOfTolerance stays false and any blinking stops.
                if (1 == WorkflowArgs.ConnectGPSArgs.LastSetupMode.IntValue
                    && deviceData.GPSData.m_bValidData
                    && WorkflowArgs.ConnectGPSArgs.IsGpsPositionOutOfAccuracy(
                        GPSInterface.TheReceivers.IsUsingNmea(),
                        deviceData.GPSData.m_dHRms,
                        deviceData.GPSData.m_dVRms))
                    outOfTolerance = true;

                if (outOfTolerance != uiFactory.BlinkGpsOutOfToleranceOn)
                    uiFactory.BlinkGpsOutOfToleranceOn = outOfTolerance;
                // While out of tolerance, the blink phase flips on each position update, so the
                // blink rate follows the update rate.
                if (uiFactory.BlinkGpsOutOfToleranceOn)
                    uiFactory.BlinkGpsOutOfToleranceNow = !uiFactory.BlinkGpsOutOfToleranceNow;
            }

            NLSmartString text;
            bool refreshPanel;
            // With a point selected, the panel layout is refreshed only when the status still
            // shows the tap prompt or the no-target text, that is, when switching into live
            // directions. Later direction changes only update the text.
            if (selectedPoint2 != null)
            {
                text = GetGoDirectionText(updateArgs.LastData.Location, selectedPoint2.Location);
                refreshPanel = statusText.StaticText.Equals(GetTapPointPrompt()) || statusText.StaticText.Equals(SCS900Strings.Lbl_Go_NoTarget);
            }
            else
            {
                text = GetTapPointPrompt();
                refreshPanel = true;
            }
            ShowHelpMessage(text, refreshPanel);

            // Speed is passed as a hint only when GPS device data exists. Otherwise the missing
            // value is used.
            double hintSpeed = NLConstants.MissingValue;
            if (null != deviceData)
                hintSpeed = deviceData.GPSData.m_dSpeed;

            //The current position and direction of the last position update
            CurrentMap.SetCurrentLocation(updateArgs.LastData.Location, hintSpeed);

            // An empty rectangle is passed to UpdateScreen.
            CurrentMap.UpdateScreen(new Rectangle(0, 0, 0, 0), false);
            CheckAvoidanceZone(updateArgs.LastData.Location, deviceData);
        }

        void ShowHelpMessage(NLSmartString msg, bool makeChange)
        {
            // Unchanged text returns early, so repeated updates with the same message cause no
            // redraw or panel refresh.
            bool gotoistext = statusText.StaticText.Equals(msg);
            if (gotoistext)
                return;
            statusText.StaticText = msg;
            if (makeChange)
                RefreshPanelDisplay();
        }

        private void CheckAvoidanceZone(NLLocation location, GpsDeviceData deviceData)
        {
            IGCMap map = MapManager.GetPlanMap();
            bool isValidLoction = location.IsValid();
            // Invalid locations are skipped entirely. They do not touch the throttle timestamp or
            // the zone state.
            if (!isValidLoction)
                return;

            uint nTimeStamp;
            nTimeStamp = NLHelpers.SafeGetTickCount();

            if (m_lastLocation == NLLocation.GetInvalidLoc())
                m_lastLocation = location;

            // The check runs when more than 1000 ticks have passed or the position moved more than
            // 0.015 from the last tested location. Because both values are uint, the subtraction
            // wraps rather than going negative in the default unchecked context.
            if (nTimeStamp - m_nTimeStamp > 1000 || ((location.Inverse(m_lastLocation)) > 0.015))
            {
                // Elapsed time alone does not repeat the map test. Only movement past 0.015, or
                // the first call, asks the map again. A time-only pass reuses the cached result.
                if (m_lastTestedSomething == -1 || ((location.Inverse(m_lastLocation)) > 0.015))
                    m_lastTestedSomething = map.GPSPositionUpdated(location);

                m_lastLocation = location;
            }
            else
                return;

            switch (m_lastTestedSomething)
            {
                // Entering state 3 logs a breach with NEZ and, for valid GPS data, the solution
                // type. The floating warning is posted to the form's thread with BeginInvoke.
                // Coming from state 2, the map is redrawn first.
                case 3:
                    // inside the zone
                    if (m_nAboveOrBelow != 3)
                    {
                        if (m_nAboveOrBelow == 2)
                            map.Redraw();
                        map.EnableFlashZone = true;
                        map.EnableAvoidanceFlash = true;

                        IGCTaskSection logger = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneBreached, LoggerFlags.IncludeEasting | LoggerFlags.IncludeLocal);
                        logger.AddNEZ(location);
                        if (null != deviceData && deviceData.GPSData.m_bValidData)
                            logger.AddText(SCS900Strings.Lbl_PrecisionType, gpsRawData.GetSolutionType(deviceData.GPSData.SolutionType));
                        logger.Save();

                        IGCForm form = CurrentUIFactory.GetActiveForm();
                        form.BeginInvoke(new Action(ShowAvoidFloatMessageBox));

                        m_nAboveOrBelow = 3;
                        map.DrawFlashZone(true);
                    }
                    break;
                // Moving from 3 to 2 hides the warning and logs an exit, but flashing stays
                // enabled. Moving from -1 or 1 to 2 only enables flashing.
                case 2:
                    // close to the zone
                    if (m_nAboveOrBelow != 2)
                    {
                        if (m_nAboveOrBelow == 3)
                        {
                            IGCForm form = CurrentUIFactory.GetActiveForm();
                            form.BeginInvoke(new Action(HideAvoidFloatMessageBox));
                            map.Redraw();
                        }
                        map.EnableFlashZone = true;
                        map.EnableAvoidanceFlash = true;

                        if (m_nAboveOrBelow == 3)
                        {
                            IGCTaskSection logger = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.IncludeEasting | LoggerFlags.IncludeLocal);
                            logger.AddNEZ(location);
                            logger.Save();
                        }

                        m_nAboveOrBelow = 2;
                        map.DrawFlashZone(true);
                    }
                    break;
                // Reaching state 1 turns off flashing. An exit is logged and the warning hidden
                // only when coming from state 3, and a redraw happens only when coming from 2 or
                // 3.
                case 1:
                    // away from the zone
                    if (m_nAboveOrBelow != 1)
                    {
                        map.EnableAvoidanceFlash = false;
                        map.EnableFlashZone = false;

                        if (m_nAboveOrBelow == 3)
                        {
                            IGCForm form = CurrentUIFactory.GetActiveForm();
                            form.BeginInvoke(new Action(HideAvoidFloatMessageBox));

                            IGCTaskSection logger = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.IncludeEasting | LoggerFlags.IncludeLocal);
                            logger.AddNEZ(location);
                            logger.Save();
                        }

                        if (m_nAboveOrBelow == 3 || m_nAboveOrBelow == 2)
                        {
                            map.DrawFlashZone(false);
                            map.Redraw();
                        }
                        m_nAboveOrBelow = 1;
                    }
                    break;
                // Any other map result leaves the state and display unchanged.
                default:
                    break;
            }
            m_nTimeStamp = nTimeStamp;
        }

        protected override void OnDestroy()
        {
            // Unsubscribing first stops further position updates from using the drawing operations
            // disposed below. Removal with a new delegate works because delegates compare equal by
            // target and method.
            GPSInterface.TheReceivers.NewPositionData -= new GPSInterface.NewPositionDataDelegate(NewPositionData);
            //turn off location draw operations. don't need location any more.
            CurrentMapControl.RemoveDrawingOperations(m_DrawOps);
            // Turn off distance/elevation tick mark drawing 
            NLLocation invalidLoc = NLLocation.GetInvalidLoc();
            double invalidValue = NLConstants.MissingValue;
            CurrentMap.SetCurrentLocation(invalidLoc, invalidValue);

            // The callback is removed before disposing, so the passthrough holds no reference back
            // to this task.
            if (TiltReceiverPassthrough != null)
            {
                TiltReceiverPassthrough.OnMouseUpCallBack -= OpenTiltWorkflow;
                TiltReceiverPassthrough.Dispose();
                TiltReceiverPassthrough = null;
            }

            // Teardown matches the detach in EnableGPSTilting: clear the frame, remove from the
            // plan map, then dispose.
            if (ITiltBubbleDrawOperation != null)
            {
                ITiltBubbleDrawOperation.CurrentMapFrame = null;
                ((IGCMap)MapManager.GetPlanMap()).RemoveDrawingOperations(ITiltBubbleDrawOperation);
                ITiltBubbleDrawOperation.Dispose();
                ITiltBubbleDrawOperation = null;
            }
        }

        /// <summary>
        /// Scans the localization control point list by index and compares names with ordinal,
        /// case-sensitive string equality. An empty list returns false.
        /// </summary>
        private bool NameExistsInPois(String PointName)
        {
            uint nPois;
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out nPois);
            for (uint i = 0; i < nPois; i++)
            {
                StringBuilder bldrExistingPointName = new StringBuilder();
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName((uint)i, bldrExistingPointName);
                if (PointName == bldrExistingPointName.ToString())
                    return true;
            }

            return false;
        }

        protected override bool OnAction()
        {
            IGCPoint point = selectedPoint2;
            if (point == null)
            {
                // The error depends on whether the user typed a name that resolved to nothing or
                // left the box empty.
                if (!pointNameText.ValueText.IsEmpty())
                    ShowErrorMessage(SCS900Strings.Err_PointNotSelectableFormat(pointNameText.ValueText));
                else
                    // there is no point name specified in the editbox.
                    ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
                return false;
            }

            if (!isRemeasure)
            {
                string strPointToQuery = (string)selectedPoint2[PointAttributes.Name];
                // A point already in the control point list needs a Yes to continue. No cancels
                // the action and keeps the task open.
                if (NameExistsInPois(strPointToQuery))
                {
                    if (ShowMessageBox(SCS900Strings.Msg_SelectedPtInList_QueryRemeasure, MessageBoxType.YesNo) == MessageBoxResultType.No)
                        return false;
                }
            }
            // Both results are written only after every check has passed.
            Args.SetData(SCS900Constants.ARGUMENT_NAMES.STAKED_POINT_BY_USER, true);
            Args.SetData(SCS900Constants.ARGUMENT_NAMES.SELECTED_POINT_NAME, selectedPoint2.Name);
            return true;
        }

        protected override void OnCtrlLPressed(KeyEventArgs e)
        {
            IWorkflow gpsLogFileWorkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CM_GPS_LOG_FILE);
            if (ExecuteWorkflow(gpsLogFileWorkFlow))
            {
                // The log file name is read from the shared GPS log file arguments after the
                // workflow succeeds, then handed to the receivers.
                string fileName = (string) ((Param<string>)WorkflowArgs.GPSLogFileArgs.LogFileName).Value;

                GPSInterface.TheReceivers.SetGpsLogFile(fileName);
            }
        }

        /// <summary>
        /// Returns the database points named in the localization control point list, skipping
        /// entries whose residual dimension is Invalid and names with no matching point. Without a
        /// projection engine the list is empty.
        /// </summary>
        protected List<IGCPoint> GetControlPoints()
        {
            List<IGCPoint> pointsInCurrentPointList = new List<IGCPoint>();
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            if (engine != null)
            {
                uint nCapacity;
                bool success = SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out nCapacity);
                {
                    for (uint i = 0; i < nCapacity; i++)
                    {

                        double horizontalRMS;
                        double verticalRMS;
                        double residual3d;
                        ProjectionLocalizationDimension dimension;
                        StringBuilder bldrPoint = new StringBuilder();
                        SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName(i, bldrPoint);
                        SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointResiduals(i, out horizontalRMS, out verticalRMS, out residual3d, out dimension);
                        if (dimension != ProjectionLocalizationDimension.Invalid)
                        {
                            IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(bldrPoint.ToString());
                            if (point != null)
                            {
                                pointsInCurrentPointList.Add(point);
                            }
                        }
                    }
                }
            }
            return pointsInCurrentPointList;
        }

        public bool HasSelectedPoint()
        {
            if (this.selectedPoint2 != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// After a tap-and-hold workflow the selected point may have been edited or deleted.
        /// Reloading by name picks up changes and yields null if the name no longer exists.
        /// </summary>
        private void ResendTaskMessage()
        {
            if (selectedPoint2 != null)
            {
                selectedPoint2 = SCS900ShapeObjectDB.Instance.GetPointByName(selectedPoint2.Name);
            }

            UpdatePlanObjects();
        }

        /// <summary>
        /// Called through BeginInvoke. The handle is kept so HideAvoidFloatMessageBox can close
        /// this warning later.
        /// </summary>
        private void ShowAvoidFloatMessageBox()
        {
            m_ActiveWarning  = CurrentUIFactory.ShowFloatingMessageBox(SCS900Strings.Warning_AvoidanceZoneEntered, true);
        }

        private void HideAvoidFloatMessageBox()
        {
            if (m_ActiveWarning != null)
            {
                // The box may already have been closed by the user, so it is disposed only if
                // still present. The handle is cleared in both cases.
                if (!m_ActiveWarning.IsMessageBoxRemoved())
                {
                    m_ActiveWarning.EndAndDispose();
                }

                m_ActiveWarning = null;
            }
        }
        #endregion
    }
}
