/*
 * Lets the user choose a point on a map-based workflow task, either by tapping the plan, by
 * picking from a point-list workflow or by typing its name. It then checks the choice before the
 * task can finish. OnInit creates the two drawing operations, and OnInitMap must run afterwards to
 * add them to the map and subscribe to the instrument's position, prism-lock and auto-lock events.
 * OnAction and OnDestroy unsubscribe from those events. The shared field m_SelectedPoint drives
 * most of the behaviour: the plan drawing, the name box, the aim button, the direction text and
 * the arrow line that each position update rebuilds. Position updates also track the instrument
 * station icon and run a throttled avoidance-zone check that shows and hides a warning box and
 * writes log sections.
 */
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using System;
using System.Runtime.CompilerServices;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using System.Drawing;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Position;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet {
    // Workflow task for choosing a map point...two iterations of this are used--one for
    // instrument setup, another for points.
    public class SelectPointMapTask : MapBasedWorkflowTaskWithTopControls {
        /// <summary>
        /// Bitmask built by OR-ing SCS900PointType values in OnUpdateFirstTopControl.
        /// OnNewMapPosition passes it to SelectPoints as the filter, so a map tap only finds points
        /// of these types.
        /// </summary>
        protected uint m_SelectedPointTypes;

        /// <summary>
        /// Current choice, or null when nothing is chosen. A map tap may store an
        /// OfficeTempControlPoint wrapper here, so name lookups unwrap it first. OnValidateData
        /// replaces it with the database point found by the typed name.
        /// </summary>
        protected IGCPoint m_SelectedPoint;
        /// <summary>
        /// The name box, list button, aim button and go text are created the first time the top
        /// controls are built and reused after that. OnDestroy sets the name box, aim button and go
        /// text back to null.
        /// </summary>
        protected IGCEditableTextControl m_pointNameControl = null;
        protected IGCBitmapButtonControl m_pointListButton = null, m_aimButton = null;
        protected IGCStaticTextControl m_goTextCtrl = null;
        /// <summary>
        /// Draws the latest measured position. HandlePositionUpdate moves it, and it is added to
        /// the map in OnInitMap and removed in OnDestroy.
        /// </summary>
        LocationDrawOperations _drawOperation = null;
        /// <summary>
        /// Draws the instrument icon at the station location. It starts at an invalid location
        /// until OnInitMap or a position update sets one.
        /// </summary>
        Brimeto.SCS900.Framework.Map.TsIconDrawOperations _tsDrawOperation = null;
        /// <summary>
        /// Read from the workflow args in OnInit. When true, only control points can be picked, the
        /// label changes, and the aim button and go text are never created.
        /// </summary>
        protected bool m_bIsSelectStationPt = false;
        protected bool m_bIsResection = false;
        /// <summary>
        /// Computed in OnUpdateSecondTopControl from the number of shots used. When true, the go
        /// text is neither added nor refreshed, unless m_bRecheckSystem is set.
        /// </summary>
        protected bool m_bHideGoText = false;
        /// <summary>
        /// Arrow from the latest measured position to the selected point. HandlePositionUpdate
        /// rebuilds it, and OnUpdatePlanObjects draws it only while a selected point with a non-1D
        /// location exists.
        /// </summary>
        protected MapLine m_tempMapLine = null;
        protected bool m_bRecheckSystem = false;

        public SelectPointMapTask (IWorkflowArgs args)
            : base(args) {
        }

        // Number of top controls...
        protected override int NumberOfTopControls {
            get {
                // Two controls means the base class calls both OnUpdateFirstTopControl and
                // OnUpdateSecondTopControl.
                return 2;
            }
        }

        #region DataProtected
        protected LocationDrawOperations DrawOperation {
            get {
                return _drawOperation;
            }
        }
        protected Brimeto.SCS900.Framework.Map.TsIconDrawOperations TsDrawOperation {
            get {
                return _tsDrawOperation;
            }
        }

        #endregion

        /// <summary>
        /// Backing delegate for the event below. OnInit assigns HandleTsLockedChanged to it with a
        /// plain assignment, which drops any handler added through the event before OnInit ran.
        /// </summary>
        private Action<bool> _tsLockChangedAction;
        public event Action<bool> TsLockChangedAction {
            // Synchronized takes a lock on this instance, so concurrent add and remove calls do
            // not lose each other's changes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                _tsLockChangedAction += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                _tsLockChangedAction -= value;
            }
        }

        // Choice control has zoom to here button...
        protected override bool HasZoomToHereButton () {
            return true;
        }

        /// <summary>
        /// This task's map shows no cross-section button and no vertical-profile button.
        /// </summary>
        protected override bool HasXSectionButton() {
            return false;
        }

        protected override bool HasVProfileButton() {
            return false;
        }

        /// <summary>
        /// This task shows none of the panel's status items.
        /// </summary>
        public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility () {
            return WorkflowPanelTask.StatusItemVisible.None;
        }

        // Task name...
        public override Brimeto.Notelib.NLSmartString TaskName {
            get {
                return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_Point);
            }
        }

        /// <summary>
        /// Builds the list of points that the current instrument setup has measured. It walks every
        /// shot, keeps those flagged UseInCalc, and resolves each shot name in the point database.
        /// For example, with three shots where the second is not used in the calculation and the
        /// third's name is not found, the result holds one point. With no setup helper the list is
        /// empty.
        /// </summary>
        protected List<IGCPoint> GetMeasuredPtList() {
            List<IGCPoint> nlPts = new List<IGCPoint>();

            if (InstrumentsInterface.TheInstruments.GetTsSetupHelper() != null) {
                for (int i = 0; i < InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotCount(); i++) {
                    ResectionShot shot = InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotAt(i);

                    if (shot.UseInCalc) {
                        string shotName = InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotNameAt(i);
                        IGCPoint nlPt = SCS900ShapeObjectDB.Instance.GetPointByName(shotName);

                        if (nlPt != null)
                            nlPts.Add(nlPt);
                    }
                }
            }

            return nlPts;
        }

        /// <summary>
        /// Rebuilds the temporary plan graphics. Measured shot points are drawn green, the selected
        /// point blue, and the arrow line follows the selected point.
        /// </summary>
        protected override void OnUpdatePlanObjects (IMapTemporaryDB mapTempDB) {
            var pts = GetMeasuredPtList();
            for (int i = 0; i < pts.Count; i++) {
                // Reference comparison, so a measured point that is also the current selection is
                // drawn only once, in blue below, not also in green.
                if (pts[i] != m_SelectedPoint) {
                    var pt = new MapPoint();
                    pt.SelectFlag = true;
                    pt.PointWidth = 5;
                    pt.Location = pts[i].Location;
                    pt.Color = NLConstants.NL_GREENCOLOR;
                    pt.SelectedWidth = 5;
                    mapTempDB.AddTempObject(pt);
                }
            }

            // A selected point whose location reports Is1d gets no marker and no arrow line.
            if (m_SelectedPoint != null && m_SelectedPoint.Location.Is1d() == false) {
                var pt = new MapPoint {
                    SelectFlag = true,
                    PointWidth = 5,
                    Location = m_SelectedPoint.Location,
                    Color = System.Drawing.Color.Blue,
                    SelectedWidth = 5,
                };
                mapTempDB.AddTempObject(pt);

                if (m_tempMapLine != null) {
                    mapTempDB.AddTempObject(m_tempMapLine);
                }
            }
        }

        // After the task has initialized, do additional task-specific initialization...
        protected override void OnInit () {
            // Both drawing operations must exist before OnInitMap, which checks for them and adds
            // them to the map.
            _tsDrawOperation = new Brimeto.SCS900.Framework.Map.TsIconDrawOperations(NLLocation.GetInvalidLoc(), GetUIFactory());
            _drawOperation = new LocationDrawOperations(new NLLocation(), MEASUREMODE.POSITION, false);
            // The flag is optional in the args. When it is missing, the task stays out of
            // station-selection mode.
            object on = Args.GetData(TsSetupArgs.IsSelectingStaPt);
            if ( on!=null ) m_bIsSelectStationPt = (bool)Args.GetData(TsSetupArgs.IsSelectingStaPt);

            // Routes both lock events to HandleTsLockedChanged through the backing delegate.
            _tsLockChangedAction = HandleTsLockedChanged;
            
        }

        // Task cancelled by user action...
        protected override void OnCancel () {
        }

        /// <summary>
        /// Forwards the prism's On flag. HandleTsLockedChanged re-reads the autolock and lock state
        /// from the instrument rather than using this flag, so each event works as a request to
        /// re-check.
        /// </summary>
        private void HandleNewPrismLockState (object o, InstrumentConnection.OnOffEventsArg a) {
            if (_tsLockChangedAction != null)
                _tsLockChangedAction(a.On);
        }

        /// <summary>
        /// Always passes false. As above, the receiving handler decides from the instrument's own
        /// state.
        /// </summary>
        private void HandleNewAutoLockState (object o, InstrumentConnection.OnOffEventsArg a) {
            if (_tsLockChangedAction != null)
                _tsLockChangedAction(false);
        }

        /// <summary>
        /// Named values for the _msgBoxState levels 1 and 2 in HandleAutoAvoidance. The switch
        /// there compares level 3 as a literal.
        /// </summary>
        enum PointSelectionMode {
            Invalid=-1,
            Primary=1,
            Secondary=2,
            Tertiary=3,
        };
        /// <summary>
        /// Modal box shown while autolock is on but the target is not locked. A tap on it goes to
        /// TargetLostBoxClickedAction.
        /// </summary>
        private IFloatingMessageBox _targetLostMsgBox = null;
        /// <summary>
        /// Last zone state returned by the plan map's GPSPositionUpdated. HandleAutoAvoidance
        /// switches on it.
        /// </summary>
        private int _prismMonitorState;
        /// <summary>
        /// Last zone state the switch acted on. Comparing it with _prismMonitorState makes each
        /// transition run its side effects only once.
        /// </summary>
        private int _msgBoxState;
        /// <summary>
        /// Box shown on entry into the level-3 zone state and dismissed by hideTargetLost or
        /// hideTargetLostBeep.
        /// </summary>
        private IFloatingMessageBox _avoidanceMsgBox = null;
        /// <summary>
        /// With autolock on and no lock, it shows the target-lost box, or refreshes its text if it
        /// is still up so repeated events don't stack boxes. In every other case it dismisses the
        /// box.
        /// </summary>
        private void HandleTsLockedChanged (bool isLocked) {
            var useAutolock = InstrumentsInterface.TheInstruments.IsAutolockOn();
            if (useAutolock == true) {
                bool fg = InstrumentsInterface.TheInstruments.IsLockedOnTarget();
                if (fg == false) {
                    if (_targetLostMsgBox != null && _targetLostMsgBox.IsMessageBoxRemoved() == false) {
                        _targetLostMsgBox.UpdateText(SCS900Strings.Err_TargetLockLost);
                        return;
                    }
                    _targetLostMsgBox = CurrentUIFactory.ShowFloatingMessageBox(SCS900Strings.Err_TargetLockLost, isModal: true);
                    _targetLostMsgBox.messageBoxClickedAction += new Action(TargetLostBoxClickedAction);
                    return;
                }
            }

            // The reference is cleared even when the box was already removed elsewhere, so the
            // next loss creates a new one.
            if (_targetLostMsgBox != null) {
                if (_targetLostMsgBox.IsMessageBoxRemoved() == false) {
                    _targetLostMsgBox.EndAndDispose();
                }
                _targetLostMsgBox = null;
            }

        }
        /// <summary>
        /// With a valid station setup it runs the TS_SELECTPTS workflow. Otherwise it runs
        /// MODIFY_INSTRUM with SaveSettingsOnly set to false.
        /// </summary>
        protected void TargetLostBoxClickedAction () {
            if (InstrumentsInterface.TheInstruments.StationSetupValid) {
                var wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_SELECTPTS);
                ExecuteWorkflow(wf);
                return;
            }
            var modifyWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MODIFY_INSTRUM);
            modifyWorkflow.Args.SetData(SearchTargetArgs.SaveSettingsOnly, false);
            ExecuteWorkflow(modifyWorkflow);
        }

        // Handle new map...
        protected override void OnInitMap (IGCMap map) {
            // Do the standard...
            base.OnInitMap(map);


            // The checks keep a repeated OnInitMap from adding the same drawing operation twice.
            if (!CurrentMapControl.MapDB.HasGraphicDrawOperation(TsDrawOperation)) {
                CurrentMapControl.AddDrawingOperations(TsDrawOperation);
            }

            // To see the current location...
            if (!CurrentMapControl.MapDB.HasGraphicDrawOperation(DrawOperation)) {
                CurrentMapControl.AddDrawingOperations(DrawOperation);
            }

            // Zooms to full extent only the first time. After that the persisted LastZoomExtent
            // flag keeps the user's zoom.
            if (TsSetupArgs.LastZoomExtent.BoolValue == false) {
                map.ZoomFull();
                SetBoolParamValue(TsSetupArgs.LastZoomExtent, true);
            }

            // start with the selected point, if there is one.
            if ((m_bIsResection == true) || (m_bIsSelectStationPt == true)) {
                IGCPoint refPoint = null;
                string refName = TsSetupArgs.LastStationPt.StringValue;

                refPoint = SCS900ShapeObjectDB.Instance.GetPointByName(refName);

                if (refPoint != null) {
                    TsDrawOperation.CurrentTsLocation = refPoint.Location;
                    if (CurrentMapControl != null) {
                        IGCAlignmentBasedMap m = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
                        if (m != null) {
                            m.SetCurrentTSLocation(InstrumentsInterface.TheInstruments.CurrentStation.Location);
                        }
                    }
                }
            }

            // In recheck mode the icon follows the current station. Otherwise only an
            // alignment-based map is told where the station is.
            if (m_bRecheckSystem == true) {
                TsDrawOperation.CurrentTsLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
            } else {
                IGCAlignmentBasedMap m = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
                if (m != null) {
                    m.SetCurrentTSLocation(InstrumentsInterface.TheInstruments.CurrentStation.Location);

                }
            }

            // Hook up to position update messages
            InstrumentsInterface.TheInstruments.NewPositionData -= HandlePositionUpdate;
            InstrumentsInterface.TheInstruments.NewPrismLockedState -= HandleNewPrismLockState;
            InstrumentsInterface.TheInstruments.NewAutoLockState -= HandleNewAutoLockState;

            InstrumentsInterface.TheInstruments.NewPositionData += HandlePositionUpdate;

            InstrumentsInterface.TheInstruments.NewPrismLockedState += HandleNewPrismLockState;

            // and new auto lock state changes
            InstrumentsInterface.TheInstruments.NewAutoLockState += HandleNewAutoLockState;
        }

        /// <summary>
        /// Runs the chosen tap-and-hold command through TapHoldHelper and passes back callbacks for
        /// cancel, running a workflow and refresh. The refresh looks the selected point up again by
        /// name, because the command may have changed it. If the name no longer resolves, the
        /// selection becomes null. It then redraws the plan.
        /// </summary>
        protected bool TapHoldProcess (int id, object tappedObject, NLLocation locTap) {
            Action t_action=new Action(delegate{
                if (m_SelectedPoint != null)
                    m_SelectedPoint = SCS900ShapeObjectDB.Instance.GetPointByName(m_SelectedPoint.Name);
                UpdatePlanObjects();
            });
            return TapHoldHelper.WorkflowProcessTapAndHold(id, tappedObject, locTap, CurrentUIFactory, m_mapManager,
                new Action(SendCancelEvent),
                new Func<IWorkflow, bool>(ExecuteWorkflow),
                t_action);
        }

        /// <summary>
        /// Turns off the stake, check, continue-measuring and roadway tap-and-hold commands. Every
        /// other command id is enabled. Subclasses may override this.
        /// </summary>
        protected virtual bool EnableTapHoldOperation (int id, object tappedObject) {
            if (id == TapHoldHelper.constStakePoint)
                return false;
            else if (id == TapHoldHelper.constStakeLine)
                return false;
            else if (id == TapHoldHelper.constCheckPoint)
                return false;
            else if (id == TapHoldHelper.constCheckLine)
                return false;
            else if (id == TapHoldHelper.constContinueMeasuring)
                return false;
            else if (id == TapHoldHelper.constStakeoutRoadway)
                return false;
            else if (id == TapHoldHelper.constStakeRoadSurface)
                return false;
            else if (id == TapHoldHelper.constStakeNonRoadSurface)
                return false;
            return true;
        }

        protected override void OnTapAndHold (NLLocation tapLoc) {
            //Regular TapandHold
            TapHoldHelper.onTapAndHold(tapLoc, null, base.CurrentMapControl.MapFrame,
                this.CurrentUIFactory,
                new Func<int, object, NLLocation, bool>(this.TapHoldProcess),
                new Func<int, object, bool>(this.EnableTapHoldOperation));
        }

        /// <summary>
        /// While the target-lost box is up, a tap strictly inside its rectangle is left for the
        /// box, and a tap outside dismisses it and is marked handled. Example: with the box at
        /// (100,50) and size 200 by 80, a tap at (150,90) is ignored here, while a tap at (20,20)
        /// closes the box.
        /// </summary>
        protected override void OnNewMapPoint (System.Drawing.Point point, ref bool handled) {
            if (_targetLostMsgBox != null) {
                if (_targetLostMsgBox.IsMessageBoxRemoved() == false) {
                    var pt = _targetLostMsgBox.MessageBoxLocation();
                    double x, y;
                    _targetLostMsgBox.GetBoxSize(out x, out y);

                    if (point.X > pt.X && point.X < pt.X + x && point.Y > pt.Y && point.Y < pt.Y + y) {
                        return;
                    }

                    _targetLostMsgBox.EndAndDispose();
                    _targetLostMsgBox = null;
                    handled = true;
                }
            }
        }

        // Update selection when the pick tool changes...
        protected void UpdateAimButton () {
            if (m_SelectedPoint != null) {
                OfficeTempControlPoint temp = m_SelectedPoint as OfficeTempControlPoint;

                string officePtName = temp != null ? (string)((IGCShapeObject)temp.Point)[PointAttributes.Name]
                    : (string)((IGCShapeObject)m_SelectedPoint)[PointAttributes.Name];

                m_pointNameControl.ValueText = NLSmartString.FromFixedText(officePtName);
            } else {
                m_pointNameControl.ValueText = NLSmartString.Empty;
            }

            // The go text and aim button change only when the go text control exists, and it never
            // does in station-selection mode.
            if ((m_SelectedPoint == null) && (m_goTextCtrl != null)) {
                m_goTextCtrl.StaticText = SCS900Strings.Lbl_TapAPoint;

                if (m_aimButton != null) {
                    if (m_aimButton.Visible == true) {
                        m_aimButton.Visible = false;
                    }
                }
            } else if ((m_SelectedPoint != null) && (m_goTextCtrl != null)) {
                m_goTextCtrl.StaticText = SCS900Strings.Lbl_Go_NoTarget;
                if (m_aimButton != null) {
                    if (m_aimButton.Visible != true) {
                        m_aimButton.Visible = true;
                    }
                }
            }
        }

        // New map position from select object dialog...
        protected override void OnNewMapPosition (NLLocation loc, ref bool handled) {

            if (_targetLostMsgBox != null) {
                if (_targetLostMsgBox.IsMessageBoxRemoved() == false) {
                    return;
                }
            }
            // The hit radius is 30 pixels when the platform internal name is "UAP" and 24 pixels
            // otherwise. It is converted to a view distance around the tap.
            var isWindows8_6 = string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "UAP") == 0;
            var pixRad = isWindows8_6 ? 30 : 24;

            // Search for scs900 points, but not station...
            IEnumerator<IGCPoint> pts = SCS900ShapeObjectDB.Instance.SelectPoints(
                loc.x, loc.y, CurrentMapControl.DeviceDistanceToView(pixRad),
                m_SelectedPointTypes).GetEnumerator();


            List<IGCPoint> matchPts = new List<IGCPoint>(20);
            while (pts.MoveNext()) {
                // Convert to Office Temp Control Point if Needed
                matchPts.Add(Brimeto.SCS900.Framework.Data.OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded(pts.Current));
            }

            // No hit and no selection leaves handled false. No hit with a selection clears that
            // selection and refreshes the controls.
            if (matchPts.Count < 1) {
                if (m_SelectedPoint == null)
                    return;

                m_SelectedPoint = null;
            } else {
                // prompt for one...
                IGCPoint newSelectedPoint = matchPts[0];
                 // With several hits, a choice dialog lists each point's name and elevation. A
                 // wrapped choice is unwrapped to its inner point. A single hit keeps whatever
                 // form the conversion returned.
                 if (matchPts.Count > 1) {
                    IGCSimpleChoiceDialog dialog = CurrentUIFactory.CreateSimpleChoiceDialog();
                    int i = 0;
                    foreach (IGCPoint item in matchPts) {
                        dialog.AddChoiceWithLabel(item, SCS900Strings.Lbl_PointWithElevationFormat((NLSmartString)NLSmartString.FromFixedText(item.Name), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.OffsetMilliMeter).ToString(item.Location.z)));
                        i += 1;
                    }

                    dialog.ShowDialog(CurrentUIFactory.GetActiveForm().WinForm);

                    // If the dialog's Choice is not a point, the as-casts yield null and the
                    // selection is cleared.
                    if (dialog.Choice is OfficeTempControlPoint)
                        newSelectedPoint = (dialog.Choice as OfficeTempControlPoint).Point;
                    else
                        newSelectedPoint = dialog.Choice as IGCPoint;
                }

                // New selected point...
                m_SelectedPoint = newSelectedPoint;
            }

            // Update the picked text...
            UpdateAimButton();

            // Update the plan...
            this.UpdatePlanObjects();

            // handled...
            handled = true;
        }

        // Update first top control.............
        protected override void OnUpdateFirstTopControl (IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            // The name control is created once and reused when the top control is rebuilt.
            if (m_pointNameControl == null) {
                // create the Point Name editable task...
                m_pointNameControl = UIFactory.CreateEditableTextControl();
                m_pointNameControl.LabelText = SCS900Strings.Lbl_PointName;
                m_pointNameControl.ValueWidthType = UIControlWidthType.Nominal;
            }

            // Point-type filter by mode: control points when selecting a station, instrument plus
            // control plus resection-result points during resection, and control points otherwise.
            if (m_bIsSelectStationPt == true) {
                m_SelectedPointTypes = ((uint)SCS900PointType.PT_CONTROL);
                m_pointNameControl.LabelText = SCS900Strings.Lbl_InstrumentPt;
            } else if (m_bIsResection == true) {
                m_SelectedPointTypes = ((uint)SCS900PointType.PT_INSTRUMENT) | ((uint)SCS900PointType.PT_CONTROL) | ((uint)SCS900PointType.PT_RESECTION_RESULT);
            } else {
                m_SelectedPointTypes = ((uint)SCS900PointType.PT_CONTROL);
            }

            // Restores the displayed name of an existing selection after the controls are rebuilt.
            if (m_SelectedPoint != null) {
                string pointName = (m_SelectedPoint is OfficeTempControlPoint) ? (string)((IGCShapeObject)(m_SelectedPoint as OfficeTempControlPoint).Point)[PointAttributes.Name]
                                                                           : (string)((IGCShapeObject)m_SelectedPoint)[PointAttributes.Name];

                m_pointNameControl.ValueText = NLSmartString.FromFixedText(pointName);
            }

            m_pointListButton = UIFactory.CreatePointListButtonControl();
            m_pointListButton.Click += OnDisplayList;
            m_pointNameControl.AddBitmapButton(m_pointListButton);

            // The aim button exists only outside station selection. It is attached only when the
            // instrument has a servo and a valid station setup, and its visibility follows whether
            // a point is selected.
            if (m_bIsSelectStationPt == false) {
                // Aim at point bitmap button...
                if (m_aimButton == null) {
                    m_aimButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.AIM_STATION);
                    m_aimButton.Click += HandleAimStation;
                }

                if (InstrumentsInterface.TheInstruments.HasServo) {
                    if (InstrumentsInterface.TheInstruments.StationSetupValid) {
                        m_pointNameControl.AddBitmapButton(m_aimButton);
                    }

                    if (m_SelectedPoint == null) {
                        m_aimButton.Visible = false;
                    } else {
                        m_aimButton.Visible = true;
                    }
                }
            }

            topControl.AddLeftControl(m_pointNameControl);
        }

        // Update second top control.............
        protected override void OnUpdateSecondTopControl (IGCCompoundControl topControl, IGCUIFactory UIFactory) {
            // Decides whether to hide the go text. Resection needs at least two used shots and a
            // valid instrument location, while other modes need at least one used shot. For
            // example, a resection with one used shot hides it. With no setup helper, the previous
            // value is kept.
            var pTsHelper = InstrumentsInterface.TheInstruments.GetTsSetupHelper();

            if (pTsHelper != null) {
                if (m_bIsResection == true) {
                    m_bHideGoText = (InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotUsed() < 2);

                    if (InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetInstrumentLoc().IsValid() == false)
                        m_bHideGoText = true;
                } else {
                    m_bHideGoText = (InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotUsed() < 1);
                }
            }

            // The go text is created only once, and never in station-selection mode, so
            // m_bHideGoText only matters the first time.
            if ((m_bIsSelectStationPt == true) || (m_goTextCtrl != null)) {
                return;
            }

            m_goTextCtrl = UIFactory.CreateStaticTextControl();
            m_goTextCtrl.AutoWidth = 100;
            m_goTextCtrl.StaticText = SCS900Strings.Lbl_TapAPoint;

            if ((m_bHideGoText == false) || (m_bRecheckSystem == true)) {
                topControl.AddLeftControl(m_goTextCtrl);
            }
        }

        // Data validation...
        protected override bool OnValidateData (out NLSmartString errorMsg) {
            // Resolves the selection from the typed name, which replaces any tapped or wrapped
            // point. An unknown name gives null. It always returns true, so OnAction reports a
            // missing point. The result is also stored under SelectedPt in the args.
            errorMsg = null;

            m_SelectedPoint = SCS900ShapeObjectDB.Instance.GetPointByName(m_pointNameControl.ValueText.ToString());

            Args.SetData(TsSetupArgs.SelectedPt, m_SelectedPoint);
            UpdatePlanObjects();
            UpdateAimButton();
            return true;
        }

        // Selected using point list dialog...
        protected void OnDisplayList (object sender, EventArgs e) {
            // Opens the point-list workflow filtered to instrument, control and resection-result
            // points in every mode, with the current selection preselected. The returned value is
            // used only when the workflow succeeds and hands back an IGCPoint.
            IWorkflow selectPointsWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.EDIT_POINTS);
            selectPointsWorkflow.Args.SetData(SelectPointsArgs.PointTypeFilter, ((uint)SCS900PointType.PT_INSTRUMENT) | ((uint)SCS900PointType.PT_CONTROL) | ((uint)SCS900PointType.PT_RESECTION_RESULT));
            selectPointsWorkflow.Args.SetData(SelectPointsArgs.SelectedPoint, m_SelectedPoint);
            if (ExecuteWorkflow(selectPointsWorkflow)) {
                object selectedData = selectPointsWorkflow.Args.GetData(SelectPointsArgs.SelectedPoint);
                if (selectedData != null && selectedData is IGCPoint) {
                    m_SelectedPoint = (IGCPoint)selectedData;
                    
                    string officePtName = (m_SelectedPoint is OfficeTempControlPoint) ? (string)((IGCShapeObject)(m_SelectedPoint as OfficeTempControlPoint).Point)[PointAttributes.Name]
                                                                      : (string)((IGCShapeObject)m_SelectedPoint)[PointAttributes.Name];

                    m_pointNameControl.ValueText = NLSmartString.FromFixedText(officePtName);

                    UpdatePlanObjects();
                    // set focus to map
                    CurrentMapControl.Focus();
                    UpdateAimButton();
                }
            }
        }

        /// <summary>
        /// On each position update it moves the station icon and the position marker, redraws the
        /// map, refreshes the direction text and arrow toward the selected point, and then runs the
        /// avoidance check.
        /// </summary>
        void HandlePositionUpdate (object o, PositionUpdateEventArg args) {
            if (args == null || args.LastData == null)
                return;

            InstrumentsInterface.StationRecord stationRec = InstrumentsInterface.TheInstruments.CurrentStation;
            if (stationRec != null) {
                TsDrawOperation.CurrentTsLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
                IGCAlignmentBasedMap m = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
                if (m != null) {
                    m.SetCurrentTSLocation(InstrumentsInterface.TheInstruments.CurrentStation.Location);
                }
            }
            _drawOperation.CurrentLocation = args.LastData.Location;
            if (args.LastData != null) {
                if (args.LastData.GetDeviceData(DeviceDataType.GPS) != null) {
                    TsDeviceData dta = (TsDeviceData)args.LastData.GetDeviceData(DeviceDataType.GPS);
                }
            }
            if (base.CurrentMap != null) {
                base.CurrentMap.SetCurrentLocation(args.LastData.Location);
                base.CurrentMap.UpdateScreen();
            }
            if (m_goTextCtrl != null) {
                if (!m_bHideGoText || m_bRecheckSystem == true) {
                    if (m_SelectedPoint != null) {
                        // The instrument turns the current position and the target into direction
                        // text. The arrow is rebuilt and the plan redrawn on every update while a
                        // point is selected.
                        m_goTextCtrl.StaticText = InstrumentsInterface.TheInstruments.GetTSDirectionText(args.LastData.Location, ((INLPointLocation)m_SelectedPoint).Location);

                        m_tempMapLine = new MapLine();
                        m_tempMapLine.Color = NLConstants.NL_GREENCOLOR;
                        m_tempMapLine.Location1 = args.LastData.Location;
                        m_tempMapLine.Location2 = ((INLPointLocation)m_SelectedPoint).Location;
                        m_tempMapLine.DrawArrowsFlag = true;
                        UpdatePlanObjects();
                    } else {
                        m_goTextCtrl.StaticText = SCS900Strings.Lbl_TapAPoint;
                    }
                }
            }

            HandleAutoAvoidance(args.LastData.Location);
        }
        /// <summary>
        /// These are static, so the last location and tick are shared by every instance of this
        /// task, not reset per task.
        /// </summary>
        private static NLLocation _prevLoc = NLLocation.GetInvalidLoc();
        private static uint _tGotPrevLoc = NLHelpers.SafeGetTickCount();

        /// <summary>
        /// Throttles the zone check: it goes ahead only when more than 1000 ms have passed since
        /// the last check or the position moved more than 15 mm. Example: 400 ms and 10 mm returns
        /// early, 400 ms and 20 mm goes ahead. Unsigned tick subtraction stays correct across a
        /// counter wrap.
        /// </summary>
        private void HandleAutoAvoidance (NLLocation loc) {
            IGCMap planMap = MapManager.GetPlanMap();

            if (loc == null || !loc.IsValid())
                return;

            if (InstrumentsInterface.TheInstruments.IsInDRMode)
                return;

            uint t = NLHelpers.SafeGetTickCount();
            // The first valid location seeds the previous one, so the first distance is zero.
            if (_prevLoc == NLLocation.GetInvalidLoc())
                _prevLoc = loc;

            if ((t - _tGotPrevLoc) <= 1000 && !(loc.Inverse(_prevLoc) > 0.015 /* 15mm */))
                return;

            // The map is asked for a new zone state only on a real move, or when the state is -1.
            // A timed-out check with no movement reuses the last state.
            if (_prismMonitorState == -1 || loc.Inverse(_prevLoc) > 0.015 /* 15mm */)
                _prismMonitorState = planMap.GPSPositionUpdated(loc);
            _prevLoc = loc;

            // Example sequence 1, 3, 2, 1: state 3 turns on the flash zone, logs the breach with
            // NEZ and shows the warning. State 2 hides the warning, redraws and logs the exit. The
            // final state 1 turns the flash off and redraws without logging. Any other state value
            // does nothing.
            switch (_prismMonitorState) {
                case 3:
                    if (_msgBoxState == 3)
                        break;
                    if (_msgBoxState == 2)
                        planMap.Redraw();
                    planMap.EnableFlashZone = true;
                    planMap.EnableAvoidanceFlash = true;

                    var log1 = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneBreached, LoggerFlags.Task);
                    log1.AddNEZ(loc);
                    log1.Save();
                    // The warning box is queued with BeginInvoke on the active form's thread
                    // rather than shown directly from the position handler.
                    CurrentUIFactory.GetActiveForm().BeginInvoke(new Action(displayTargetLost));
                    planMap.DrawFlashZone(true);
                    _msgBoxState = 3;
                    break;
                case 2:
                    if (_msgBoxState == 2)
                        break;
                    if (_msgBoxState == 3) {
                        CurrentUIFactory.GetActiveForm().BeginInvoke(new Action(hideTargetLost));
                        planMap.Redraw();
                    }
                    planMap.EnableFlashZone = true;
                    planMap.EnableAvoidanceFlash = true;

                    if (_msgBoxState == 3) {
                        var log3 = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Task);
                        log3.AddNEZ(loc);
                        log3.Save();
                    }
                    _msgBoxState = (int)PointSelectionMode.Secondary;
                    planMap.DrawFlashZone(true);
                    break;
                case 1:
                    if (_msgBoxState == (int)PointSelectionMode.Primary)
                        break;
                    planMap.EnableAvoidanceFlash = false;
                    planMap.EnableFlashZone = false;

                    if (_msgBoxState == 3) {
                        CurrentUIFactory.GetActiveForm().BeginInvoke(new Action(hideTargetLostBeep));
                        var log = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Task);
                        log.AddNEZ(loc);
                        log.Save();
                    }
                    if (_msgBoxState == 3 || _msgBoxState == 2) {
                        planMap.DrawFlashZone(false);
                        planMap.Redraw();
                    }
                    _msgBoxState = (int)PointSelectionMode.Primary;
                    break;
            }

            // The tick is stored only after a check that ran, which restarts the 1000 ms window.
            _tGotPrevLoc = t;
        }

        /// <summary>
        /// Resets the alignment map's station location, unsubscribes from the instrument events,
        /// removes both drawing operations, clears the map's current location and closes any
        /// target-lost box.
        /// </summary>
        protected override void OnDestroy () {
            IGCAlignmentBasedMap m = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
            if (m != null)
                m.SetCurrentTSLocation(NLLocation.GetInvalidLoc());

            InstrumentsInterface.TheInstruments.NewPositionData -= HandlePositionUpdate;

            // Set control pointer to null...
            m_pointNameControl = null;
            m_aimButton = null;
            m_goTextCtrl = null;

            CurrentMapControl.RemoveDrawingOperations(TsDrawOperation);
            CurrentMapControl.RemoveDrawingOperations(DrawOperation);

            // unsubscribe in destructor incase the task breaks before finishing, so handler dosent break...
            InstrumentsInterface.TheInstruments.NewAutoLockState -= HandleNewAutoLockState;
            InstrumentsInterface.TheInstruments.NewPrismLockedState -= HandleNewPrismLockState;

            CurrentMap.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);

            if (_targetLostMsgBox != null) {
                _targetLostMsgBox.EndAndDispose();
                _targetLostMsgBox = null;
            }
        }

        /// <summary>
        /// Returns true when the name matches a shot flagged UseInCalc. Shots not used in the
        /// calculation do not count.
        /// </summary>
        private bool IsSelectedPointMeasured (string pointName) {
            int numShots = InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotCount();
            for (int i = 0; i < numShots; i++) {
                ResectionShot shot = InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotAt(i);
                if (shot.UseInCalc) {
                    string shotName = InstrumentsInterface.TheInstruments.GetTsSetupHelper().GetShotNameAt(i);
                    if (pointName == shotName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refuses to finish without a selection, with one message for an empty name and another
        /// for an unknown name. Outside recheck mode it also rejects the last station point as a
        /// reference, rejects 1D locations unless in resection, and asks before reusing an already
        /// measured point.
        /// </summary>
        protected override bool OnAction () {
            // Get the name, point...
            var point = m_SelectedPoint;
            if (point == null) {
                if (m_pointNameControl.ValueText.IsEmpty() == true) {
                    MessageBoxResultType result = ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
                } else {
                    ShowErrorMessage(SCS900Strings.Err_PointNotSelectableFormat(m_pointNameControl.ValueText));
                }

                return false;
            } else {
                if (m_bRecheckSystem == false) {
                    string officePtName = (string)((IGCShapeObject)m_SelectedPoint)[PointAttributes.Name];

                    if ((m_bIsSelectStationPt == false) && (m_bIsResection == false)) {
                        if (officePtName == TsSetupArgs.LastStationPt.StringValue) {
                            ShowErrorMessage(SCS900Strings.Err_InvalidRefPt);
                            return false;
                        }
                    }

                    // The condition is true in station selection and in every mode other than
                    // resection, so only resection accepts a 1D point.
                    if ((m_bIsSelectStationPt == true) || (m_bIsResection == false)) {
                        if (m_SelectedPoint.Location.Is1d() == true) {
                            ShowErrorMessage(SCS900Strings.Err_CannotUse1Dpoint);
                            return false;
                        }
                    }

                    if (IsSelectedPointMeasured(officePtName) == true) {
                        // Answering Yes returns false and keeps the task open. No and Cancel let
                        // the task finish.
                        if (ShowMessageBox(SCS900Strings.Msg_SelectedPtInList_QueryRemeasure, MessageBoxType.YesNoCancel) == MessageBoxResultType.Yes) {
                            return false;
                        }
                    }
                }

                // On success the task stops listening for position and lock events before it ends.
                InstrumentsInterface.TheInstruments.NewPositionData -= HandlePositionUpdate;
                // unsubscribe...
                InstrumentsInterface.TheInstruments.NewAutoLockState -= HandleNewAutoLockState;

                InstrumentsInterface.TheInstruments.NewPrismLockedState -= HandleNewPrismLockState;


                // Return success...
                return true;
            }
        }

        /// <summary>
        /// Turns the instrument toward the selected point through the TS_TURN_TO workflow, and
        /// refuses 1D locations. Outside recheck mode it first records TurnToSelectedPt in the
        /// args.
        /// </summary>
        private void HandleAimStation (object sender, EventArgs args) {
            var point = m_SelectedPoint;
            if (point != null) {
                if (m_SelectedPoint.Location.Is1d()) {
                    ShowErrorMessage(SCS900Strings.Err_CannotTurnTo1D);
                } else {
                    if (m_bRecheckSystem == false) {
                        Args.SetData(TsSetupArgs.TurnToSelectedPt, true);
                    }
                    // Execute a workflow to turn the instrument to the selected scs900point...
                    IWorkflow turnWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_TURN_TO);
                    turnWorkflow.Args.SetData(TsControlArgs.TargetLoc, m_SelectedPoint.Location);
                    ExecuteWorkflow(turnWorkflow);
                }
            }
        }

        /// <summary>
        /// Shows the modal warning for entering the level-3 zone state. HandleAutoAvoidance queues
        /// this on the UI thread.
        /// </summary>
        private void displayTargetLost () {
            _avoidanceMsgBox = CurrentUIFactory.ShowFloatingMessageBox(SCS900Strings.Warning_AvoidanceZoneEntered, isModal: true);
        }

        /// <summary>
        /// Closes the avoidance warning if it is still shown and always clears the reference.
        /// </summary>
        private void hideTargetLost () {
            if (_avoidanceMsgBox != null) {
                if (_avoidanceMsgBox.IsMessageBoxRemoved() == false) {
                    _avoidanceMsgBox.EndAndDispose();
                }
                _avoidanceMsgBox = null;
            }
        }

        /// <summary>
        /// Same closing steps as hideTargetLost. It is used when the zone state drops from 3
        /// straight to 1.
        /// </summary>
        private void hideTargetLostBeep () {
            if (_avoidanceMsgBox != null) {
                if (_avoidanceMsgBox.IsMessageBoxRemoved() == false) {
                    _avoidanceMsgBox.EndAndDispose();
                }
                _avoidanceMsgBox = null;
            }
        }

        /// <summary>
        /// Gives an IGCPoint a display name for enum formatting: the missing-value string for null,
        /// otherwise the Name attribute.
        /// </summary>
        internal class PointNameWrapper : NLEnumFormatWrapper<IGCPoint> {
            public PointNameWrapper (IGCPoint point) : base(point) {
            }

            protected override NLSmartString GetName (IGCPoint value) {
                if (value == null)
                    return NLConstants.NL_MISSING_SMARTSTRING;

                return NLSmartString.FromFixedText((string)((IGCShapeObject)Value)[PointAttributes.Name]);
            }
        }
    }
}
