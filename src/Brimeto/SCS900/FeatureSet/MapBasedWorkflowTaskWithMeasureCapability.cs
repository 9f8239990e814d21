/*
 * Base for map workflow tasks that follow live positions from a GNSS receiver or a total-station
 * instrument, draw them on the map and can measure and store a point. OnInit subscribes the
 * position and lock handlers when m_bAllowMeasuring is set, OnInitMap registers the drawing
 * operations, and OnDestroy unsubscribes them and clears the map location. Each position update
 * moves the map marker, then runs a throttled avoidance-zone check. That check compares the plan
 * map's result code with the last remembered state, logs transitions, toggles zone flashing and
 * queues a floating warning on the active form. PerformMeasuringAction chains workflows: take a
 * GNSS or instrument measurement, optionally edit feature-code attributes, then save the point.
 * The throttle location and time are static, so every instance of this class and its subclasses
 * shares them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Base.Utility;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataModel;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract class MapBasedWorkflowTaskWithMeasureCapability : MapBasedWorkflowTaskWithTopControls
	{
		/// <summary>
		/// Read by OnInit and OnInitMap, so a subclass must change it before OnInit runs; when
		/// false, no position handlers are subscribed and m_drawOperation stays null.
		/// </summary>
		protected bool m_bAllowMeasuring = true;

		/// <summary>
		/// Created by OnInit whether or not measuring is allowed; it is added to the map only when
		/// OnInitMap finds a station location.
		/// </summary>
		private TsIconDrawOperations m_tsDrawOperation;
		private LocationDrawOperations m_drawOperation;
		/// <summary>
		/// OnInit sets this to OnTsLockChanged, and the prism and autolock handlers invoke it.
		/// </summary>
		private Action<bool> m_tsLockChangedAction;

		/// <summary>
		/// Kept so a repeated lock-loss event updates the text of the shown box instead of opening
		/// another one; HandleTargetLostMessageBox also uses it to test map taps.
		/// </summary>
		private IFloatingMessageBox m_targetLostMessageBox;
		/// <summary>
		/// Set by the Show warning methods and closed and cleared by the Hide and Dismiss methods,
		/// all of which run on the active form through BeginInvoke.
		/// </summary>
		private IFloatingMessageBox m_avoidanceZoneMessageBox;
		/// <summary>
		/// The values match the plain ints stored in m_avoidanceZoneState and compared in the
		/// avoidance switch statements.
		/// </summary>
		private enum AvoidanceZoneState : int {
			Unset = -1,
			Entered = 1,
			Exited = 2,
			Breached = 3,
		}

		/// <summary>
		/// Static, so a check made by one task instance throttles checks in every other instance
		/// until the location moves or the time passes.
		/// </summary>
		private static NLLocation s_lastAvoidanceCheckLocation = NLLocation.GetInvalidLoc();
		private static uint s_lastAvoidanceCheckTime = NLHelpers.SafeGetTickCount();

		protected TsIconDrawOperations TsDrawOperation
		{
			get { return m_tsDrawOperation; }
		}
		protected LocationDrawOperations DrawOperation
		{
			get { return m_drawOperation; }
		}
		/// <summary>
		/// With MethodImplOptions.Synchronized, add and remove lock the instance, so subscribers
		/// can change from several threads without losing one another's changes.
		/// </summary>
		public event Action<bool> TsLockChangedAction
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				m_tsLockChangedAction += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				m_tsLockChangedAction -= value;
			}
		}

		/// <summary>
		/// Last state the avoidance switch acted on; -1 until a result of 1, 2 or 3 has been
		/// processed. A repeated result equal to this state does nothing.
		/// </summary>
		private int m_avoidanceZoneState = -1;

		/// <summary>
		/// Cached code from planMap.GPSPositionUpdated; it is refreshed only while still -1 or
		/// after the location has moved more than 0.015 since the last check.
		/// </summary>
		private int m_avoidanceZoneResult = -1;

		private IGCTiltBubbleDrawOperation TiltBubbleDrawOperation {
			get {
				return m_tiltBubbleDrawOperation;
			}
			set {
				m_tiltBubbleDrawOperation = value;
            }
        }

		private GnssTiltUIPassthrough TiltUIPassthrough {
			get {
				return m_tiltUIPassthrough;
			}
			set {
				m_tiltUIPassthrough = value;
			}
		}

		private IGCTiltBubbleDrawOperation m_tiltBubbleDrawOperation;

		private GnssTiltUIPassthrough m_tiltUIPassthrough;

		public MapBasedWorkflowTaskWithMeasureCapability (IWorkflowArgs args)
			: base(args)
		{
		}

		/// <summary>
		/// The map draw operation starts at the receiver's last map location, so the marker is not
		/// left at a default position before the first update arrives.
		/// </summary>
		protected override void OnInit()
		{
			m_tsDrawOperation = new TsIconDrawOperations(new NLLocation(), base.GetUIFactory());
			if (m_bAllowMeasuring) {
				NLLocation location = new NLLocation();
				GPSInterface.TheReceivers.GetLastMapLocation(ref location);
				m_drawOperation = new LocationDrawOperations(location, default(MEASUREMODE), true);
				GPSInterface.TheReceivers.NewPositionData += new GPSInterface.NewPositionDataDelegate(OnGpsPositionData);
				// Removing each instrument handler before adding it keeps one subscription per
				// handler if OnInit runs more than once, because removing a new delegate with the
				// same target and method drops the earlier one.
				InstrumentsInterface.TheInstruments.NewPositionData -= new InstrumentsInterface.NewPositionDataDelegate(OnInstrumentPositionData);
				InstrumentsInterface.TheInstruments.NewPrismLockedState -= new InstrumentConnection.NewOnOffEventHandler(OnPrismLockedStateChanged);
				InstrumentsInterface.TheInstruments.NewAutoLockState -= new InstrumentsInterface.NewAutoLockStateDelegate(OnAutoLockStateChanged);
				InstrumentsInterface.TheInstruments.NewPositionData += new InstrumentsInterface.NewPositionDataDelegate(OnInstrumentPositionData);
				InstrumentsInterface.TheInstruments.NewPrismLockedState += new InstrumentConnection.NewOnOffEventHandler(OnPrismLockedStateChanged);
				InstrumentsInterface.TheInstruments.NewAutoLockState += new InstrumentsInterface.NewAutoLockStateDelegate(OnAutoLockStateChanged);
				m_tsLockChangedAction = new Action<bool>(OnTsLockChanged);
			}
		}

		/// <summary>
		/// Forwards the prism lock flag, though OnTsLockChanged reads the lock state from the
		/// instrument rather than from its argument.
		/// </summary>
		private void OnPrismLockedStateChanged(object sender, InstrumentConnection.OnOffEventsArg args)
		{
			if (m_tsLockChangedAction != null) {
				m_tsLockChangedAction(args.On);
			}
		}

		/// <summary>
		/// Passes false for any autolock change; the receiver queries the real state, so the value
		/// only triggers a re-check.
		/// </summary>
		private void OnAutoLockStateChanged(object sender, InstrumentConnection.OnOffEventsArg args)
		{
			if (m_tsLockChangedAction != null) {
				m_tsLockChangedAction(false);
			}
		}

		/// <summary>
		/// Shows or refreshes the target-lost box only while autolock is on and the instrument is
		/// not locked on target; in every other case it closes any open box and clears the field.
		/// </summary>
		void OnTsLockChanged (bool locked)
		{
			if (InstrumentsInterface.TheInstruments.IsAutolockOn () && !InstrumentsInterface.TheInstruments.IsLockedOnTarget ()) {
				// A box the user has already dismissed counts as absent, so a new one is created
				// and gets its click handler.
				if (m_targetLostMessageBox == null || m_targetLostMessageBox.IsMessageBoxRemoved ()) {
					m_targetLostMessageBox = base.CurrentUIFactory.ShowFloatingMessageBox (SCS900Strings.Err_TargetLockLost,
						true);
					m_targetLostMessageBox.messageBoxClickedAction += TargetLostBoxClickedAction;
				} else {
					m_targetLostMessageBox.UpdateText (SCS900Strings.Err_TargetLockLost);
				}
				return;
			}
			if (m_targetLostMessageBox != null) {
				if (!m_targetLostMessageBox.IsMessageBoxRemoved ()) {
					m_targetLostMessageBox.EndAndDispose ();
				}
				m_targetLostMessageBox = null;
			}
		}

		/// <summary>
		/// Tapping the box runs station setup when the station setup is not valid; otherwise it
		/// starts a target search with SaveSettingsOnly set to false.
		/// </summary>
		protected void TargetLostBoxClickedAction ()
		{
			if (InstrumentsInterface.TheInstruments.StationSetupValid == false) {
				var stationSetupWorkflow = WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.StationSetup);
				base.ExecuteWorkflow (stationSetupWorkflow);
				return;
			}

			var searchTargetWorkflow = WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.SearchTarget);
			searchTargetWorkflow.Args.SetData (SearchTargetArgs.SaveSettingsOnly, false);
			base.ExecuteWorkflow (searchTargetWorkflow);
		}

		/// <summary>
		/// Runs only after OnInit subscribed it, which also created m_drawOperation. Updates
		/// without LastData are ignored.
		/// </summary>
		private void OnInstrumentPositionData (object sender, PositionUpdateEventArg eventArgs)
		{
			IGCAlignmentBasedMap alignmentMap = null;
			IPositionUpdateArgs positionArgs = eventArgs;
			if (positionArgs == null || positionArgs.LastData == null) {
				return;
			}
			var currentStation = InstrumentsInterface.TheInstruments.CurrentStation;
			if (currentStation != null) {
				// The station icon and any alignment map follow the current station on each
				// instrument update, before the measured position is drawn.
				m_tsDrawOperation.CurrentTsLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
				alignmentMap = base.CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
				if (alignmentMap != null) {
					alignmentMap.SetCurrentTSLocation (InstrumentsInterface.TheInstruments.CurrentStation.Location);
				}
			}
			m_drawOperation.CurrentLocation = positionArgs.LastData.Location;
			if (base.CurrentMap != null) {
				// The instrument supplies no speed here, so 0.0 is passed, whereas the GNSS path
				// passes the receiver speed or a missing value.
				base.CurrentMap.SetCurrentLocation (positionArgs.LastData.Location, 0.0);
				base.CurrentMap.UpdateScreen (Rectangle.Empty, false);
			}
			UpdateAvoidanceZoneFromInstrument (positionArgs.LastData.Location);
		}

		/// <summary>
		/// Avoidance-zone check for instrument positions. It is skipped for invalid locations and
		/// while IsInDRMode is true, and it shares the throttle with the GNSS variant.
		/// </summary>
		private void UpdateAvoidanceZoneFromInstrument (NLLocation location)
		{
			var planMap = base.MapManager.GetPlanMap ();
			if (!location.IsValid ()) {
				return;
			}
			if (InstrumentsInterface.TheInstruments.IsInDRMode == true) {
				return;
			}
			uint now = NLHelpers.SafeGetTickCount ();
			// On the first check the stored location is seeded with the current one, so the
			// distance measured below starts at zero.
			if (s_lastAvoidanceCheckLocation == NLLocation.GetInvalidLoc ()) {
				s_lastAvoidanceCheckLocation = location;
			}
			// Skip unless more than 1000 ticks have passed or the location moved more than 0.015.
			// For example, with the last check at 4500 and now at 5000, a move of 0.01 returns
			// here, while a move of 0.02 continues. Unsigned subtraction still gives the elapsed
			// count after the tick counter wraps.
			if (now - s_lastAvoidanceCheckTime <= 1000 && !(location.Inverse (s_lastAvoidanceCheckLocation) > .015)) {
				return;
			}
			// After a time-only pass (now 5600, moved 0.01), the cached result is reused, so the
			// switch re-applies an unchanged state and breaks at once.
			if (m_avoidanceZoneResult == -1 || location.Inverse (s_lastAvoidanceCheckLocation) > .015) {
				m_avoidanceZoneResult = planMap.GPSPositionUpdated (location);
			}
			s_lastAvoidanceCheckLocation = location;
			// A result of -1 or 0 changes nothing, including the remembered state, so a later 1, 2
			// or 3 is still treated as a transition from the earlier state.
			switch (m_avoidanceZoneResult) {
				case -1:
					break;
				case 0:
					break;
				// Result 1 turns zone flashing off. Coming from state 3 it also closes the warning
				// and logs an exit with the position; coming from 2 or 3 it clears the drawn flash
				// zone.
				case 1:
					if (m_avoidanceZoneState == 1) {
						break;
					}
					planMap.EnableAvoidanceFlash = false;
					planMap.EnableFlashZone = false;

					if (m_avoidanceZoneState == 3) {
						base.CurrentUIFactory.GetActiveForm ().BeginInvoke (new Action (DismissInstrumentAvoidanceZoneWarning));
						var exitedSection = Brimeto.SCS900.Data.DataManagement.
							GCDocumentManager.Instance.TaskLogger.StartSection (
								SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Monitor | LoggerFlags.Save);
						exitedSection.AddNEZ (location);
						exitedSection.Save ();
					}
					if (m_avoidanceZoneState == 3 || m_avoidanceZoneState == 2) {
						planMap.DrawFlashZone (false);
						planMap.Redraw ();
					}
					m_avoidanceZoneState = 1;
					break;
				// Result 2 turns flashing on and draws the flash zone. Coming from state 3 it
				// hides the warning and logs an exit, so leaving state 3 for 1 or for 2 writes the
				// same exit log.
				case 2:
					if (m_avoidanceZoneState == 2) {
						break;
					}
					if (m_avoidanceZoneState == 3) {
						base.CurrentUIFactory.GetActiveForm ().BeginInvoke (new Action (HideInstrumentAvoidanceZoneWarning));
						planMap.Redraw ();
					}
					planMap.EnableFlashZone = true;
					planMap.EnableAvoidanceFlash = true;

					if (m_avoidanceZoneState == 3) {
						var leftSection = 
							Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection (
								SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Monitor | LoggerFlags.Save);
						leftSection.AddNEZ (location);
						leftSection.Save ();
					}
					m_avoidanceZoneState = 2;
					planMap.DrawFlashZone (true);
					break;
				// Result 3 logs a breach with the position on every entry into state 3, then
				// queues the warning box and draws the flash zone.
				case 3:
					if (m_avoidanceZoneState == 3) {
						break;
					}
					if (m_avoidanceZoneState == 2) {
						planMap.Redraw ();
					}
					planMap.EnableFlashZone = true;
					planMap.EnableAvoidanceFlash = true;

					var breachedSection = 
						Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection (
							SCS900Strings.Log_AvoidanceZoneBreached, LoggerFlags.Monitor | LoggerFlags.Save);
					breachedSection.AddNEZ (location);
					breachedSection.Save ();
					// BeginInvoke queues the call on the active form's thread and returns without
					// waiting, so the warning box may appear after the state has been set to 3.
					base.CurrentUIFactory.GetActiveForm ().BeginInvoke (new Action (ShowInstrumentAvoidanceZoneWarning));
					m_avoidanceZoneState = 3;
					planMap.DrawFlashZone (true);
					break;
			}
			// The time is stamped only after a check passes the throttle, so early returns above
			// leave the last check time as it was.
			s_lastAvoidanceCheckTime = now;
		}

		/// <summary>
		/// Takes the speed from the GPS device data when present and passes the device data on so a
		/// breach log can include the solution type.
		/// </summary>
		private void OnGpsPositionData (object sender, PositionUpdateEventArg eventArgs)
		{
			IPositionUpdateArgs positionArgs = eventArgs;
			if (positionArgs == null || positionArgs.LastData == null) {
				return;
			}
			DrawOperation.CurrentLocation = positionArgs.LastData.Location;
			GpsDeviceData gpsData = null;
			if (positionArgs.LastData != null && positionArgs.LastData.GetDeviceData (DeviceDataType.GPS) != null) {
				if (positionArgs.LastData != null) {
					gpsData = (GpsDeviceData) positionArgs.LastData.GetDeviceData (DeviceDataType.GPS);
				}
			}
			// Speed stays at NLConstants.MissingValue when the update carries no GPS device data.
			double speed = NLConstants.MissingValue;
			if (gpsData != null) {
				speed = gpsData.GPSData.m_dSpeed;
			}
			if (base.CurrentMap != null) {
				base.CurrentMap.SetCurrentLocation (positionArgs.LastData.Location, speed);
				base.CurrentMap.UpdateScreen (Rectangle.Empty, false);
			}
			UpdateAvoidanceZoneFromGps (positionArgs.LastData.Location, gpsData);
		}

		/// <summary>
		/// Same transition table as UpdateAvoidanceZoneFromInstrument, without the IsInDRMode skip.
		/// Because both variants write the same static throttle fields, a GNSS check can suppress
		/// an instrument check made within 1000 ticks at nearly the same place, and the other way
		/// round.
		/// </summary>
		private void UpdateAvoidanceZoneFromGps (NLLocation location, GpsDeviceData gpsData)
		{
			var planMap = base.MapManager.GetPlanMap ();
			if (!location.IsValid ()) {
				return;
			}

			uint now = NLHelpers.SafeGetTickCount ();
			if (s_lastAvoidanceCheckLocation == NLLocation.GetInvalidLoc ()) {
				s_lastAvoidanceCheckLocation = location;
			}
			if (now - s_lastAvoidanceCheckTime <= 1000 && !(location.Inverse (s_lastAvoidanceCheckLocation) > .015)) {
				return;
			}
			if (m_avoidanceZoneResult == -1 || location.Inverse (s_lastAvoidanceCheckLocation) > .015) {
				m_avoidanceZoneResult = planMap.GPSPositionUpdated (location);
			}
			s_lastAvoidanceCheckLocation = location;
			switch (m_avoidanceZoneResult) {
				case -1:
					break;
				case 0:
					break;
				case 1:
					if (m_avoidanceZoneState == 1) {
						break;
					}
					planMap.EnableAvoidanceFlash = false;
					planMap.EnableFlashZone = false;
					if (m_avoidanceZoneState == 3) {
						base.CurrentUIFactory.GetActiveForm ().BeginInvoke (new Action (DismissGpsAvoidanceZoneWarning));
						var exitedSection = 
							Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection (
								SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Monitor | LoggerFlags.Save);
						exitedSection.AddNEZ (location);
						exitedSection.Save ();
					}
					if (m_avoidanceZoneState == 3 || m_avoidanceZoneState == 2) {
						planMap.DrawFlashZone (false);
						planMap.Redraw ();
					}
					m_avoidanceZoneState = 1;
					break;
				case 2:
					if (m_avoidanceZoneState == 2) {
						break;
					}
					if (m_avoidanceZoneState == 3) {
						base.CurrentUIFactory.GetActiveForm ().BeginInvoke (new Action (HideGpsAvoidanceZoneWarning));
						planMap.Redraw ();
					}
					planMap.EnableFlashZone = true;
					planMap.EnableAvoidanceFlash = true;

					if (m_avoidanceZoneState == 3) {
						var leftSection = 
							Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection (
								SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Monitor | LoggerFlags.Save);
						leftSection.AddNEZ (location);
						leftSection.Save ();
					}
					m_avoidanceZoneState = 2;
					planMap.DrawFlashZone (true);
					break;
				case 3:
					if (m_avoidanceZoneState == 3) {
						break;
					}
					if (m_avoidanceZoneState == 2) {
						planMap.Redraw ();
					}
					planMap.EnableFlashZone = true;
					planMap.EnableAvoidanceFlash = true;

					var breachedSection = 
					Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection (
						SCS900Strings.Log_AvoidanceZoneBreached, LoggerFlags.Monitor | LoggerFlags.Save);
					breachedSection.AddNEZ (location);

					// The precision type is added to the breach log only when the receiver marks
					// its data as valid.
					if (gpsData != null && gpsData.GPSData.m_bValidData) {
						breachedSection.AddText (SCS900Strings.Lbl_PrecisionType, 
							gpsRawData.GetSolutionType (gpsData.GPSData.SolutionType));
					}
					breachedSection.Save ();

					base.CurrentUIFactory.GetActiveForm ().BeginInvoke (new Action (ShowGpsAvoidanceZoneWarning));
					m_avoidanceZoneState = 3;
					planMap.DrawFlashZone (true);
					break;
			}
			s_lastAvoidanceCheckTime = now;
		}

		/// <summary>
		/// Only with a fake GPS or a manual instrument connection: the user picks a position in a
		/// workflow, and that point is pushed to both the receivers and the instruments as a
		/// clicked position.
		/// </summary>
		protected override void OnCtrlKPressed (KeyEventArgs e)
		{
			if (GPSInterface.TheReceivers.IsFakeGPS || InstrumentsInterface.TheInstruments.IsManualConnection ()) {
				var pointWorkflow = 
					WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.WF_SetManualInPos);
				if (base.ExecuteWorkflow (pointWorkflow) == true) {
					var pointData = pointWorkflow.Args.GetData (Param.ThePoint);
					if (pointData != null) {
						var clickedLocation = (NLLocation) pointWorkflow.Args.GetData (Param.ThePoint);
						GPSInterface.TheReceivers.UpdateMouseClickedPosition (clickedLocation);
						InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition (clickedLocation);
					}
				}
			}
		}

		/// <summary>
		/// The location marker is registered only when measuring is allowed. The station icon is
		/// registered only when a station location comes from the workflow argument or, failing
		/// that, from a valid station setup.
		/// </summary>
		protected override void OnInitMap (IGCMap map)
		{
			base.OnInitMap (map);
			if (m_bAllowMeasuring) {
				base.CurrentMapControl.AddDrawingOperations (m_drawOperation);
			}
			var stationLocation = GetData (Param.PositionSetToMapLocationArg) as NLLocation;
			if (stationLocation == null) {
				if (InstrumentsInterface.TheInstruments.StationSetupValid) {
					stationLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
				}
			}
			// With neither source, the station icon is never added to this map control.
			if (stationLocation == null) {
				return;
			}
			base.CurrentMapControl.AddDrawingOperations (m_tsDrawOperation);
			m_tsDrawOperation.CurrentTsLocation = stationLocation;
			var alignmentMap = base.CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
			if (alignmentMap != null) {
				alignmentMap.SetCurrentTSLocation (stationLocation);
			}
		}

		/// <summary>
		/// Unsubscribes every position and lock handler, removes the location marker and sets the
		/// map location to invalid with a missing speed, so no stale marker stays drawn after the
		/// task ends.
		/// </summary>
		protected override void OnDestroy ()
		{
			InstrumentsInterface.TheInstruments.NewPositionData -= new InstrumentsInterface.NewPositionDataDelegate (OnInstrumentPositionData);
			InstrumentsInterface.TheInstruments.NewPrismLockedState -= new InstrumentConnection.NewOnOffEventHandler (OnPrismLockedStateChanged);
			InstrumentsInterface.TheInstruments.NewAutoLockState -= new InstrumentsInterface.NewAutoLockStateDelegate (OnAutoLockStateChanged);
			GPSInterface.TheReceivers.NewPositionData -= new GPSInterface.NewPositionDataDelegate (OnGpsPositionData);
			base.CurrentMapControl.RemoveDrawingOperations (m_drawOperation);
			base.CurrentMap.SetCurrentLocation (NLLocation.GetInvalidLoc (), NLConstants.MissingValue);
			DisposeTiltEbubbleDrawOperation ();
			return;
		}

		/// <summary>
		/// Returns false as soon as a precondition fails or any chained workflow returns false, and
		/// nothing is saved in that case. It returns true only after the save workflow succeeds.
		/// </summary>
		protected virtual bool PerformMeasuringAction ()
		{
			NLLocation location = new NLLocation();
			IDeviceData rawData = null;

			if (GPSInterface.TheReceivers.IsReceiverConnected () == true) {
				// With BaseAnywhere on a calibrated projection, measuring is refused until
				// benchmark deltas exist.
				if (GPSInterface.TheReceivers.UsingBaseAnywhere == true) {
					if (Brimeto.SCS900.Data.DataManagement.
						SCS900ShapeObjectDB.Instance.GetProjectionEngine ().IsCalibrated () == true) {
						if (BenchMyRoverArgs.HasValidDeltas () == false) {
							base.ShowErrorMessage (
								SCS900Strings.Err_NeedToBenchMyRoverFormat (
									SCS900Strings.Log_BenchMyRover));
							return false;
						}
					}
				}
				MEASUREMODE gpsMeasureMode = GPSInterface.TheReceivers.currentMeasureMode ();
				if (gpsMeasureMode == MEASUREMODE.STATICMEASUREMODE) {
					// In static mode with data logging enabled, a start workflow runs first, and a
					// false result from it cancels the measurement.
					if (ConnectGPSArgs.DataLoggingEnabled.BoolValue == true) {
						var startWorkflow =
							WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.SaveGPSPointStart);
						startWorkflow.Args.SetData (SaveGPSPointArgs.LastStaticPointName,
							true);
						startWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastPointName,
							SaveObjectWorkflowArgs.LastPointName.StringValue);
						if (base.ExecuteWorkflow (startWorkflow) == false) {
							return false;
						}
					}
					var saveGpsPointWorkflow = WorkflowManager.Instance.CreateWorkflow (
						WORKFLOW_TYPE.SaveGPSPoint);
					saveGpsPointWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastPointName,
						ConnectGPSArgs.DataLoggingPointName.StringValue);
					if (base.ExecuteWorkflow (saveGpsPointWorkflow) == false) {
						return false;
					}
					// After a static save, the static location and raw position are read; in other
					// modes the last map location and raw position are used instead.
					GPSInterface.TheReceivers.GetLastStaticMapLocation (ref location);
					GPSInterface.TheReceivers.GetLastStaticRawPosition (out rawData);
				} else {
					GPSInterface.TheReceivers.GetLastMapLocation (ref location);
					GPSInterface.TheReceivers.GetLastRawPosition (out rawData);
				}
			} else {
				// Without a connected receiver, the point comes from the instrument.
				var instrumentMeasureMode = InstrumentsInterface.TheInstruments.CurrentMeasureMode;
				TSShotData shotData;
				// Individual point and angle modes run a measure workflow and then a delay
				// workflow, and they keep replicate shots in the raw data; other modes take one
				// shot without replicates.
				if (instrumentMeasureMode == MEASUREMODE.MEASUREINDPOINTMODE || instrumentMeasureMode == MEASUREMODE.MEASUREINDANGLEMODE) {
					var measureWorkflow =
						WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.Measure);
					measureWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastStaticPointName,
						false);
					if (base.ExecuteWorkflow (measureWorkflow) == false) {
						return false;
					}
					var measureDelayWorkflow = 
						WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.MeasureDelay);
					if (base.ExecuteWorkflow (measureDelayWorkflow) == false) {
						return false;
					}
					shotData =
						(TSShotData) measureWorkflow.Args.GetData (SaveObjectWorkflowArgs.ShotData);
					List<TsRepShotData> replicates =
						(List<TsRepShotData>) measureWorkflow.Args.GetData (
							SaveObjectWorkflowArgs.ShotDataReplicates);
					rawData = new TsDeviceData (shotData, replicates);
				} else {
					var shotDataWorkflow = WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.ShotData);
					// HdVd is not computed inside the shot workflow, because it is computed once
					// for both branches below.
					shotDataWorkflow.Args.SetData (ShotDataArgs.NeedToComputeHdVd, false);
					shotDataWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastStaticPointName,
						false);
					if (base.ExecuteWorkflow (shotDataWorkflow) == false) {
						return false;
					}
					shotData = (TSShotData) shotDataWorkflow.Args.GetData (
						SaveObjectWorkflowArgs.ShotData);
					rawData = new TsDeviceData (shotData);
				}
				InstrumentsInterface.TheInstruments.ComputeHdVd (ref shotData);
				// The shot is turned into a location from the station; if that fails, the user
				// sees an error and nothing is saved.
				if (InstrumentsInterface.TheInstruments.ShotToStationLocation (shotData, out location) == false) {
					base.ShowErrorMessage (SCS900Strings.Err_FailedToMeasure);
					return false;
				}
			}
			FxlCode fxlCode = null;
			FxlCodeAttribute fxlCodeAttribute = null;
			// Attributes are collected only when the last point code is not empty, is found in the
			// FXL file and is a point feature code. The edit workflow runs only if the code has at
			// least one supported attribute.
			if (string.IsNullOrEmpty (SaveObjectWorkflowArgs.LastPointCode.StringValue) == false) {
				if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.
					GetFxlFile ().FindCode (SaveObjectWorkflowArgs.LastPointCode.StringValue,
					out fxlCode) == true && fxlCode.IsPointFeatureCode ()) {
					var attributeEditArgs = WorkflowManager.Instance.
						CreateWorkflowArgsQuickModifier (typeof (FxlAttributeEditWorkflowArgs));
					attributeEditArgs.SetValue (FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle,
						SCS900Strings.Workflow_Attributes);
					fxlCodeAttribute = new FxlCodeAttribute (fxlCode);
					if (fxlCodeAttribute.GetSupportedAttributeCount () > 0) {
						var editAttributeWorkflow =
							WorkflowManager.Instance.CreateWorkflow (
								WORKFLOW_TYPE.EditFxlCodeAttribute);
						editAttributeWorkflow.Args.SetData (EditFxlCodeAttributeArgs.FxlObject,
							fxlCodeAttribute);
						if (base.ExecuteWorkflow (editAttributeWorkflow) == false) {
							return false;
						}
					}
				}
			}
			var saveObjectWorkflow = WorkflowManager.Instance.CreateWorkflow (WORKFLOW_TYPE.SaveObject);
			var saveObjectArgs = WorkflowManager.Instance.
				CreateWorkflowArgsQuickModifier (typeof (SaveObjectWorkflowArgs));
			// A survey point with subtype JobShotRover is chosen only when the attributes are
			// valid and the code is in a surface; every other case, including no code at all,
			// gives Pnzd with JobShot.
			if (fxlCodeAttribute != null) {
				if (fxlCodeAttribute.IsDataValid ()==true) {
					if (fxlCodeAttribute.GetFxlCode ().IsCodeInSurface ()) {
						saveObjectArgs.SetIntValue (SaveObjectWorkflowArgs.LastPointType,
							(int) jobPointType.SurveyPoint);
					} else {
						saveObjectArgs.SetIntValue (SaveObjectWorkflowArgs.LastPointType,
							(int) jobPointType.Pnzd);
					}
				} else {
					saveObjectArgs.SetIntValue (SaveObjectWorkflowArgs.LastPointType,
						(int) jobPointType.Pnzd);
				}
			} else {
				saveObjectArgs.SetIntValue (SaveObjectWorkflowArgs.LastPointType,
					(int) jobPointType.Pnzd);
			}
			// An empty name is passed together with the current point-naming type.
			saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastPointName, string.Empty);
			saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastPointLocation, location);
			saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastPointRawData, rawData);
			if (fxlCodeAttribute != null) {
				if (fxlCodeAttribute.IsDataValid () == true) {
					if (fxlCodeAttribute.GetFxlCode ().IsCodeInSurface ()) {
						saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.Subtype,
							jobPointSubType.JobShotRover);
					} else {
						saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.Subtype,
							jobPointSubType.JobShot);
					}
				} else {
					saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.Subtype,
						jobPointSubType.JobShot);
				}
			} else {
				saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.Subtype,
					jobPointSubType.JobShot);
			}
			saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.PointNameType,
				PointNameTypes.CurrentPointNameType);
			saveObjectWorkflow.Args.SetData (SaveObjectWorkflowArgs.LastPointLocalGrid,
				null);
			saveObjectWorkflow.Args.HideUI = false;
			// The job updator brackets the save so the plan map redraws once. The finally block
			// disposes it even when the save fails, but FinishUpdateDrawing is reached only on
			// success.
			var jobUpdator = base.MapManager.GetPlanMap ().CreateJobUpdator ();
			try {
				jobUpdator.StartUpdateDrawing (null);
				if (base.ExecuteWorkflow (saveObjectWorkflow) == false) {
					return false;
				}
				// Valid attributes are attached to the job point stored last, so this must follow
				// the save workflow; it is skipped when the job handler is not an
				// FxlJobFileHandler.
				if (fxlCodeAttribute != null) {
					if (fxlCodeAttribute.IsDataValid () == true) {
						var fxlJobFileHandler = 
							Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetJobFxlHandler () as FxlJobFileHandler;
						if (fxlJobFileHandler != null) {
							fxlJobFileHandler.AddFxlCodeToPointRecord (
								(GCJobPoint) Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint (), fxlCodeAttribute);
						}
					}
				}
				jobUpdator.FinishUpdateDrawing ();
			}
			finally {
				if (jobUpdator != null) {
					jobUpdator.Dispose ();
				}
			}
			return true;
		}

		/// <summary>
		/// A tap outside an open target-lost box closes the box and is marked handled, so it never
		/// reaches the base map handling.
		/// </summary>
		protected override void OnNewMapPoint (Point point, ref bool handled)
		{
			if (HandleTargetLostMessageBox (point) == false) {
				handled = true;
				return;
			}
			base.OnNewMapPoint (point, ref handled);
		}

		/// <summary>
		/// Returns true when no box is shown, including one already dismissed, or when the tap
		/// falls inside the box. Otherwise it closes the box and returns false.
		/// </summary>
		protected bool HandleTargetLostMessageBox (Point point)
		{
			if (m_targetLostMessageBox != null && m_targetLostMessageBox.IsMessageBoxRemoved () == true) {
				m_targetLostMessageBox = null;
			}
			if (m_targetLostMessageBox == null) {
				return true;
			}
			var boxLocation = m_targetLostMessageBox.MessageBoxLocation ();
			double boxWidth;
			double boxHeight;
			m_targetLostMessageBox.GetBoxSize (out boxWidth, out boxHeight);
			// The tap is shifted by 70 and 100 before the test. For example, tap (10,20) becomes
			// (80,120); against a box at (50,100) sized 100 by 50, 80 lies in 50–150 and 120 lies
			// in 100–150, so it counts as inside.
			if (point.X + 70 > boxLocation.X && point.X + 70 < boxLocation.X + boxWidth
				&& point.Y + 100 > boxLocation.Y && point.Y + 100 < boxLocation.Y + boxHeight) {
				return true;
			}
			m_targetLostMessageBox.EndAndDispose ();
			m_targetLostMessageBox = null;
			return false;
		}

		/// <summary>
		/// Detaches and disposes the bubble first, then unhooks and disposes the passthrough; both
		/// fields end as null, so setup can rebuild them.
		/// </summary>
		protected void DisposeTiltEbubbleDrawOperation ()
		{
			if (TiltBubbleDrawOperation != null) {
				TiltBubbleDrawOperation.CurrentMapFrame = null;
				base.MapManager.GetPlanMap ().RemoveDrawingOperations (TiltBubbleDrawOperation);
				TiltBubbleDrawOperation.Dispose ();
				TiltBubbleDrawOperation = null;
			}
			if (TiltUIPassthrough != null) {
				TiltUIPassthrough.OnMouseUpCallBack = System.Delegate.Remove (TiltUIPassthrough.OnMouseUpCallBack, new GnssTiltUIPassthrough.MouseUpCallBack (CallBackMouseUp)) as GnssTiltUIPassthrough.MouseUpCallBack;
				TiltUIPassthrough.Dispose ();
				TiltUIPassthrough = null;
			}
		}

		/// <summary>
		/// Creates the bubble only when the ShowEbubble option is on and the receiver supports it,
		/// and tears it down when the option is off. The null checks make repeated calls
		/// idempotent.
		/// </summary>
		protected void SetupTiltEbubbleDrawOperation ()
		{
			if (MapOptionArgs.ShowEbubble.BoolValue == true) {
				if (TiltBubbleDrawOperation == null) {
					if (GPSInterface.TheReceivers.DoesReceiverSupportElectronicBubble () == true) {
						TiltBubbleDrawOperation = base.CurrentUIFactory.CreateTiltBubbleDrawOperation ();
					}
				}
			} else if (TiltBubbleDrawOperation != null) {
				DisposeTiltEbubbleDrawOperation ();
			}
			// The map-frame binding, plan-map registration, passthrough and mouse-up hook are made
			// together and only once per bubble, keyed on the passthrough still being null.
			if (TiltBubbleDrawOperation != null && TiltUIPassthrough == null) {
				TiltBubbleDrawOperation.CurrentMapFrame = base.CurrentMapControl.MapFrame;
				base.MapManager.GetPlanMap ().AddDrawingOperations (TiltBubbleDrawOperation);
				TiltUIPassthrough = new GnssTiltUIPassthrough (
					GPSInterface.TheReceivers.TiltState, TiltBubbleDrawOperation);
				TiltUIPassthrough.OnMouseUpCallBack = System.Delegate.Combine (TiltUIPassthrough.OnMouseUpCallBack, new GnssTiltUIPassthrough.MouseUpCallBack (CallBackMouseUp)) as GnssTiltUIPassthrough.MouseUpCallBack;
			}
		}

		/// <summary>
		/// Called from the tilt passthrough on mouse up; it opens the single-touch map icon
		/// workflow.
		/// </summary>
		public void CallBackMouseUp ()
		{
			var mapIconWorkflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow (Framework.Workflow.WORKFLOW_TYPE.MapIconSingleTouch);
			base.ExecuteWorkflow (mapIconWorkflow);
		}

		/// <summary>
		/// Replaces the field with a new box without closing a previous one.
		/// </summary>
		void ShowInstrumentAvoidanceZoneWarning ()
		{
			m_avoidanceZoneMessageBox = base.CurrentUIFactory.ShowFloatingMessageBox (SCS900Strings.Warning_AvoidanceZoneEntered, true);
		}

		/// <summary>
		/// Queued when the state goes from 3 to 2; it closes the box if still shown and clears the
		/// field.
		/// </summary>
		private void HideInstrumentAvoidanceZoneWarning ()
		{
			if (m_avoidanceZoneMessageBox != null) {
				if (!m_avoidanceZoneMessageBox.IsMessageBoxRemoved ()) {
					m_avoidanceZoneMessageBox.EndAndDispose ();
				}
				m_avoidanceZoneMessageBox = null;
			}
		}

		/// <summary>
		/// Queued when the state goes from 3 to 1; its body is the same as the Hide variant.
		/// </summary>
		private void DismissInstrumentAvoidanceZoneWarning ()
		{
			if (m_avoidanceZoneMessageBox != null) {
				if (!m_avoidanceZoneMessageBox.IsMessageBoxRemoved ()) {
					m_avoidanceZoneMessageBox.EndAndDispose ();
				}
				m_avoidanceZoneMessageBox = null;
			}
		}

		/// <summary>
		/// GNSS counterpart of ShowInstrumentAvoidanceZoneWarning, using the same field and text.
		/// </summary>
		void ShowGpsAvoidanceZoneWarning ()
		{
			m_avoidanceZoneMessageBox = base.CurrentUIFactory.ShowFloatingMessageBox (SCS900Strings.Warning_AvoidanceZoneEntered, true);
		}

		private void HideGpsAvoidanceZoneWarning ()
		{
			if (m_avoidanceZoneMessageBox != null) {
				if (!m_avoidanceZoneMessageBox.IsMessageBoxRemoved ()) {
					m_avoidanceZoneMessageBox.EndAndDispose ();
				}
				m_avoidanceZoneMessageBox = null;
			}
		}

		private void DismissGpsAvoidanceZoneWarning ()
		{
			if (m_avoidanceZoneMessageBox != null) {
				if (!m_avoidanceZoneMessageBox.IsMessageBoxRemoved ()) {
					m_avoidanceZoneMessageBox.EndAndDispose ();
				}
				m_avoidanceZoneMessageBox = null;
			}
		}

	}
}
