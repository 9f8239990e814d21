/*
 * Manages a measure feature's device hookup across activation cycles. SubscribeDeviceEvents
 * attaches GPS receiver handlers and warning actions every time, attaches total-station ones only
 * when the application supports it and instrument initialization succeeded, and then seeds a
 * starting position. Deactivate removes the same handlers, saves the current plan and
 * total-station locations, blanks them on the plan map and disposes the transient buttons and
 * boxes. Reactivate puts the saved locations back and subscribes again. Each handler added in
 * SubscribeDeviceEvents needs a matching removal in Deactivate, or every reactivation adds one
 * more invocation of it.
 */
using System;
using System.Drawing;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using static Brimeto.SCS900.FeatureSet.RadioDetectionHelper;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{
		/// <summary>
		/// Returns true on every path. After wiring it pushes an initial position: the last shot
		/// when a connected instrument has no servo, or an invalid location when no instrument is
		/// connected.
		/// </summary>
		private bool SubscribeDeviceEvents()
		{
			if (m_application.SupportsTS && InstrumentsInterface.TheInstruments.TsInitializationSuccessful())
			{
				InstrumentsInterface.TheInstruments.NewPositionData += OnPositionUpdated;
				// OnInstrumentConnectionChanged is attached to both this event and
				// NewInstrumentConnectionFound, so Deactivate removes it from both.
				InstrumentsInterface.TheInstruments.NewLaserPointerState += OnInstrumentConnectionChanged;
				InstrumentsInterface.TheInstruments.NewEdmMode += OnEdmModeChanged;
				InstrumentsInterface.TheInstruments.NewTrackLight += OnTrackLightChanged;
				InstrumentsInterface.TheInstruments.NewPrismLockedState += OnReceiverConnectionChanged;
				InstrumentsInterface.TheInstruments.NewAutoLockState += OnTrackingStopped;
				InstrumentsInterface.TheInstruments.NewTargetMode += OnTargetModeChanged;
				InstrumentsInterface.TheInstruments.NewHasTiltData += OnMeasuringChanged;
				InstrumentsInterface.TheInstruments.LevelingData += OnLevelingDataReceived;
				InstrumentsInterface.TheInstruments.NewShotData += OnNewShotData;
				InstrumentsInterface.TheInstruments.NewInstrumentConnectionState += OnConnectionStateChanged;
				InstrumentsInterface.TheInstruments.NewInstrumentConnectionFound += OnInstrumentConnectionChanged;
				// Horizontal and vertical angle changes share one handler.
				InstrumentsInterface.TheInstruments.NewHA += OnInstrumentAnglesChanged;
				InstrumentsInterface.TheInstruments.NewVA += OnInstrumentAnglesChanged;
				InstrumentsInterface.TheInstruments.NewSD += OnDistanceValueChanged;
				// Initialize runs after the handlers are attached, and Deactivate calls it again
				// on the same object.
				BaseInstrumentMeasurement instrumentMeasurement = m_InstrumentMeasurement;
				instrumentMeasurement.Initialize();
			}
			GPSInterface.TheReceivers.NewPositionData += OnPositionUpdated;
			GPSInterface.TheReceivers.NewSatInfo += GPSManager_NewSatInfo;
			GPSInterface.TheReceivers.NewStatusData += GPSManager_NewStatusData;
			if (IsInstrumentConnected())
			{
				UpdateTSStatusItem();
				// With no servo, the last taken shot's position and location are fed through
				// ProcessPositionUpdate, so the display starts from that shot.
				if (!InstrumentsInterface.TheInstruments.HasServo)
				{
					InstrumentsInterface.TheInstruments.GetLastTakenShotPositionData(out var ShotPosSnippet, out var ShotLocation);
					ProcessPositionUpdate(ShotPosSnippet, null, ShotLocation);
				}
			}
			else
			{
				// Passing an invalid location with no snippet gives the display a defined "no
				// position" state.
				ProcessPositionUpdate(null, null, NLLocation.GetInvalidLoc());
			}
			if (m_application.SupportsTS && InstrumentsInterface.TheInstruments.TsInitializationSuccessful())
			{
				InstrumentsInterface.TheInstruments.SetPowerLowWarningAction(onInstrumentPowerLowWarning);
				InstrumentsInterface.TheInstruments.SetRadioPowerLowWarningAction(onInstrumentRadioPowerLowWarning);
				InstrumentsInterface.TheInstruments.SetLevelOffWarningAction(OnInstrumentLevelOffWarning);
				InstrumentsInterface.TheInstruments.SetConnectionLostAction(OnInstrumentConnectionLost);
				InstrumentsInterface.TheInstruments.SetConnectionRestoredAction(OnInstrumentConnectionRestored);
				// ignoreTargetLost is reset to false only here and is set to true as the first
				// step of Deactivate.
				gpsStateChanged = UpdateLockState;
				ignoreTargetLost = false;
			}
			GPSInterface.TheReceivers.SetPowerLowWarningAction(onGPSPowerLowWarning);
			GPSInterface.TheReceivers.SetConnectionLostAction(onGPSConnectionLost);
			GPSInterface.TheReceivers.SetConnectionRecoveredAction(onGPSConnectionRecovered);
			GPSInterface.TheReceivers.SetNewBaseAction(OnNewGpsBaseDetected);
			GPSInterface.TheReceivers.SetXFillActivatedAction(OnGpsXFillActivated);
			GPSInterface.TheReceivers.SetXFillDeactivatedAction(OnGpsXFillDeactivated);
			GPSInterface.TheReceivers.SetRtxDryAction(OnGpsRtxDry);
			GPSInterface.TheReceivers.SetRtxWetAction(OnGpsRtxWet);
			// Deactivate removes these two subscriptions under the same check, so it must return
			// the same result at both times for them to be removed.
			if (ShouldEnableUtilityLocatorSetup())
			{
				RadioDetection.NewRadioDetectionData += OnRadioDetection;
				GPSInterface.TheReceivers.NewRadioDetectionData += OnRadioDetection;
			}
			return true;
		}

		/// <summary>
		/// Empty here; derived features may override it.
		/// </summary>
		protected virtual void SendFakePos()
		{
		}

		/// <summary>
		/// If base reactivation fails, it returns false without restoring locations or subscribing.
		/// </summary>
		public override bool Reactivate()
		{
			if (!base.Reactivate())
			{
				return false;
			}
			IGCStatusBarModeItem MI = m_ModeItem;
			MI.SetMeasureMode(m_measureMode, IsGPSConnected());
			drawOperations.CurrentLocation = m_LastActiveLocation;
			// The saved total-station location is restored only while the instrument connection is
			// not lost; otherwise the location is made invalid.
			tsDrawOps.CurrentTsLocation = ((!InstrumentsInterface.TheInstruments.IsConnectionLost()) ? m_LastActiveTsLocation : NLLocation.GetInvalidLoc());
			NLLocation newLoc2;
			// When the last map for the selected object is the cross-section map, the saved
			// location is converted with ConvertXSCoordsToPlan before it is set on the plan map.
			if (GlobalData.GetLastMap(GetSelectedObject()) == MapManager.GetXSectionMap())
			{
				newLoc2 = ConvertXSCoordsToPlan(m_LastActiveLocation);
				((IGCMap)MapManager.GetPlanMap()).SetCurrentLocation(newLoc2, NLConstants.MissingValue);
			}
			else
			{
				((IGCMap)MapManager.GetPlanMap()).SetCurrentLocation(m_LastActiveLocation, NLConstants.MissingValue);
			}
			MapManager.GetPlanMap().SetCurrentTSLocation(tsDrawOps.CurrentTsLocation);
			// Subscribing comes after the restores, so the initial position pushed inside it runs
			// after the restored locations are in place.
			SubscribeDeviceEvents();
			SetAlignmentOnMap();
			RefreshTiltBubble();
			return true;
		}

		/// <summary>
		/// Removes CallBackMouseUp from the multicast delegate before disposing the passthrough.
		/// Nulling both fields makes a second call skip all work.
		/// </summary>
		private void ReleaseTiltCallback()
		{
			if (TiltPassthrough != null)
			{
				TiltPassthrough.OnMouseUpCallBack = (GnssTiltUIPassthrough.MouseUpCallBack)Delegate.Remove(TiltPassthrough.OnMouseUpCallBack, new GnssTiltUIPassthrough.MouseUpCallBack(CallBackMouseUp));
				TiltPassthrough.Dispose();
				TiltPassthrough = null;
			}
			if (TiltBubbleOperation != null)
			{
				// The bubble's map frame is cleared before the bubble is removed and disposed.
				TiltBubbleOperation.CurrentMapFrame = null;
				RemoveTiltBubble();
				((IDisposable)TiltBubbleOperation).Dispose();
				TiltBubbleOperation = null;
			}
		}

		public override bool Deactivate(bool bFromWorkflow)
		{
			// Set before any teardown step.
			ignoreTargetLost = true;
			ReleaseTiltCallback();
			base.Deactivate(bFromWorkflow);
			InstrumentsInterface.TheInstruments.NewPositionData -= OnPositionUpdated;
			InstrumentsInterface.TheInstruments.NewLaserPointerState -= OnInstrumentConnectionChanged;
			InstrumentsInterface.TheInstruments.NewEdmMode -= OnEdmModeChanged;
			InstrumentsInterface.TheInstruments.NewTrackLight -= OnTrackLightChanged;
			InstrumentsInterface.TheInstruments.NewPrismLockedState -= OnReceiverConnectionChanged;
			InstrumentsInterface.TheInstruments.NewAutoLockState -= OnTrackingStopped;
			InstrumentsInterface.TheInstruments.NewTargetMode -= OnTargetModeChanged;
			InstrumentsInterface.TheInstruments.NewHasTiltData -= OnMeasuringChanged;
			InstrumentsInterface.TheInstruments.LevelingData -= OnLevelingDataReceived;
			InstrumentsInterface.TheInstruments.NewShotData -= OnNewShotData;
			InstrumentsInterface.TheInstruments.NewInstrumentConnectionState -= OnConnectionStateChanged;
			InstrumentsInterface.TheInstruments.NewInstrumentConnectionFound -= OnInstrumentConnectionChanged;
			InstrumentsInterface.TheInstruments.NewHA -= OnInstrumentAnglesChanged;
			InstrumentsInterface.TheInstruments.NewVA -= OnInstrumentAnglesChanged;
			InstrumentsInterface.TheInstruments.NewSD -= OnDistanceValueChanged;
			m_InstrumentMeasurement.Initialize();
			GPSInterface.TheReceivers.NewPositionData -= OnPositionUpdated;
			GPSInterface.TheReceivers.NewSatInfo -= GPSManager_NewSatInfo;
			GPSInterface.TheReceivers.NewStatusData -= GPSManager_NewStatusData;
			// The locations are saved before they are made invalid; Reactivate reads these fields
			// back.
			m_LastActiveLocation = drawOperations.CurrentLocation;
			drawOperations.CurrentLocation = NLLocation.GetInvalidLoc();
			m_LastActiveTsLocation = tsDrawOps.CurrentTsLocation;
			tsDrawOps.CurrentTsLocation = NLLocation.GetInvalidLoc();
			((IGCMap)MapManager.GetPlanMap()).SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
			MapManager.GetPlanMap().SetCurrentTSLocation(NLLocation.GetInvalidLoc());
			// Each object is disposed and its field set to null, so a repeated Deactivate skips it
			// and the next activation can create it again.
			if (cancelButton != null)
			{
				cancelButton.Dispose();
				cancelButton = null;
			}
			if (measureButton != null)
			{
				measureButton.Dispose();
				measureButton = null;
			}
			if (floatingMessageBox != null)
			{
				floatingMessageBox.EndAndDispose();
				floatingMessageBox = null;
			}
			if (gpsLowPowerBox != null)
			{
				gpsLowPowerBox.EndAndDispose();
				gpsLowPowerBox = null;
			}
			if (ShouldEnableUtilityLocatorSetup())
			{
				RadioDetection.NewRadioDetectionData -= OnRadioDetection;
				GPSInterface.TheReceivers.NewRadioDetectionData -= OnRadioDetection;
			}
			return true;
		}

		/// <summary>
		/// Returns false only if base restoration fails or no map frame exists. Temporary objects
		/// are refreshed with a null location only when the selected object has a last map and view
		/// switching is supported.
		/// </summary>
		public override bool RestorePreviousState()
		{
			if (!base.RestorePreviousState())
			{
				return false;
			}
			IGCMapFrame currentMapFrame = CurrentMapFrame();
			if (currentMapFrame == null)
			{
				return false;
			}
			IGCMap lastMap = GlobalData.GetLastMap(GetSelectedObject());
			if (lastMap != null)
			{
				if (CurrentMapFrame() != null && SupportsSwitchView)
				{
					UpdateTempObjects(null);
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Removing before adding keeps temporary objects from being drawn twice. The redraw goes
		/// to the cross-section map or the plan map, depending on IsInXSView.
		/// </summary>
		protected virtual void UpdateTempObjects(NLLocation newLoc)
		{
			RemoveTempObjects();
			AddTempObjects(newLoc);
			if (IsInXSView)
			{
				((IGCMap)MapManager.GetXSectionMap()).RedrawTemporaryObjects(new Rectangle(0, 0, 0, 0), erase: true);
			}
			else
			{
				((IGCMap)MapManager.GetPlanMap()).RedrawTemporaryObjects(new Rectangle(0, 0, 0, 0), erase: true);
			}
		}
	}
}
