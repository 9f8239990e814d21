/*
 * Relays instrument and receiver events for a measuring feature to the matching delegate fields,
 * mostly followed by a refresh of the total-station status item, and produces a measured position
 * from whichever device is connected. Radio detection events are queued onto the active form's
 * thread, and only for collect, check and stakeout features outside continuous mode.
 * GetMeasurement prefers a connected instrument and only falls through to the GPS receiver when
 * none is connected, running its workflows in order and returning null as soon as one fails.
 * IsPrismAvailableForShot decides whether the total-station collect workflow may run with its UI
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.CEMath;
using Brimeto.SCS900.Framework.Coordinate;
using Brimeto.SCS900.FeatureSet.BaseLib;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Device.GPS;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Logging;
using Brimeto.SCS900.Framework.Mapping;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Units;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UI.UIControls;
using Brimeto.SCS900.Framework.Profile.PointNaming;
using Brimeto.SCS900.Framework.CoordSys;
using Brimeto.SCS900.Stakeout.Interfaces;
using Brimeto.SCS900.Framework.Isolation;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.SoundTrackRecord;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Data.DataManagement.ProjectHelpers;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{

		/// <summary>
		/// The state object captures this event's arguments and owner so that the deferred
		/// ApplyRadioDetection call still sees them after this handler returns; features other than
		/// the five listed, or in continuous mode, drop the event.
		/// </summary>
		private void OnRadioDetection(object sender, RadioDetectionEventArg e)
		{
			RadioDetectionState state = new RadioDetectionState();
			state.detectionArgs = e;
			state.owner = this;
			if (this.FeatureID == FEATURE_TYPE.FT_COLLECT_DATA || this.FeatureID == FEATURE_TYPE.FT_CHECK_PROVING || this.FeatureID == FEATURE_TYPE.FT_STAKEOUT
				|| this.FeatureID == FEATURE_TYPE.FT_STAKEOUT_LINES || this.FeatureID == FEATURE_TYPE.FT_STAKEOUT_ROADS)
			{
				if (this.IsContinuousMode(m_measureMode) == false)
				{
					// BeginInvoke queues the call on the active form's thread and returns at once,
					// so the thread raising the event is not blocked.
					base.m_UIFactory.GetActiveForm().BeginInvoke(new Action(state.ApplyRadioDetection));
				}
			}
		}

		private void OnPositionUpdated(object sender, PositionUpdateEventArg e)
		{
			this.HandleEvent(this, e);
		}

		private void OnInstrumentConnectionChanged(object sender, InstrumentConnection.OnOffEventsArg e)
		{
			// Copying the delegate to a local before the null test means an unsubscribe between
			// the test and the call cannot leave a null to invoke; the same pattern is used by the
			// handlers below.
			Action handler = instrumentConnectionChanged;
			if (handler != null)
			{
				handler();
			}
			UpdateTSStatusItem();
		}

		private void OnEdmModeChanged(object sender, InstrumentsInterface.NewEdmModeEventArgs e)
		{
			Action handler = edmModeChanged;
			if (handler != null)
			{
				handler();
			}
			UpdateTSStatusItem();
		}


		private void OnTrackLightChanged(object sender, InstrumentsInterface.NewTrackLightEventArgs e)
		{
			Action handler = trackLightChanged;
			if (handler != null)
			{
				handler();
			}
			UpdateTSStatusItem();
		}

		private void OnReceiverConnectionChanged(object sender, InstrumentConnection.OnOffEventsArg e)
		{
			// A receiver connection change fires prismLockedHandlers, then passes the new on/off
			// state to gpsStateChanged.
			Action handler = prismLockedHandlers;
			if (handler != null)
			{
				handler();
			}
			if (gpsStateChanged != null)
				gpsStateChanged(e.On);

			UpdateTSStatusItem();
		}

		private void OnTrackingStopped(object sender, InstrumentConnection.OnOffEventsArg e)
		{
			// Tracking stopped fires autoLockHandlers and always reports false to gpsStateChanged,
			// whatever the event arguments say.
			Action handler = autoLockHandlers;
			if (handler != null)
			{
				handler();
			}
			if (gpsStateChanged != null)
				gpsStateChanged(false);

			UpdateTSStatusItem();
		}

		private void OnTargetModeChanged(object sender, InstrumentsInterface.NewTargetModeEventArgs e)
		{
			Action handler = targetModeChanged;
			if (handler != null)
			{
				handler();
			}
			UpdateTSStatusItem();
		}

		private void OnMeasuringChanged(object sender, InstrumentConnection.OnOffEventsArg e)
		{
			// Only the measuring on/off flag is forwarded here; unlike the other instrument
			// handlers, the status item is not refreshed.
			if (hasTiltDataHandlers != null)
				hasTiltDataHandlers(e.On);
		}

		private void OnLevelingDataReceived(object sender, InstrumentsInterface.LevelingDataEventArgs e)
		{
			if (levelingDataReceived != null)
				levelingDataReceived(e.Trunnion, e.Sighting);
		}

		private void OnConnectionStateChanged(object sender, InstrumentsInterface.InstrumentConnectionStateEventArgs e)
		{
			Action handler = connectionStateChanged;
			if (handler != null)
			{
				handler();
			}
			UpdateTSStatusItem();
		}

		private void RequestSearchTarget()
		{
			// The success flag from SearchTarget is discarded.
			SearchTarget();
		}

		protected bool SearchTarget()
		{
			// With a valid station setup the silent prism search is used; otherwise the
			// interactive target search runs with SaveSettingsOnly set to false. The method
			// returns false if whichever workflow ran fails, true otherwise.
			if (InstrumentsInterface.TheInstruments.StationSetupValid == true)
			{
				if(!ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_SEARCH_FOR_PRISM_SILENTLY)))
					return false;
			}
			else // not able to use search silently workflow
			{
				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_SEARCH_FOR_TARGET);
				workflow.Args.SetData(SearchTargetArgs.SaveSettingsOnly, false);
				if (!ExecuteWorkflow(workflow))
					return false;
			}

			return true;
		}

		protected virtual NLLocation GetMeasurement(bool bManualClick, out IDeviceData rawPosData, bool bIgnoreStaticMode = false)
		{
			// retPos starts invalid and rawPosData null, so the out parameter is assigned on every
			// path; callers get null when a step fails and an invalid location when neither device
			// is connected.
			NLLocation retPos = NLLocation.GetInvalidLoc();
			rawPosData = null;
			if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
			{
				// In 3D static or auto mode an RTX pre-check runs with fine positioning off, then
				// a shot workflow whose repeat-shot list is kept with the shot data.
				if((m_measureMode == MEASUREMODE.MM_3D_STATIC || m_measureMode == MEASUREMODE.MM_3D_AUTO)) 
				{
					IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_PRE_MEASUREMENT_RTX_CHECK);
					workflow.Args.SetData(FinePositionWorkflowArgs.FinePositionEnabled, false);
					if (!ExecuteWorkflow(workflow))
					{
						return null;
					}
					IWorkflow shotworkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_SHOT);
					if (!ExecuteWorkflow(shotworkflow))
					{
						return null;
					}
					TSShotData shotData = (TSShotData)shotworkflow.Args.GetData(CollectWithTSWorkflowArgs.NewShotDataHandle);
					List<TsRepShotData> repShotDatas = (List<TsRepShotData>)shotworkflow.Args.GetData(CollectWithTSWorkflowArgs.RepShotsHandle);
					// ComputeHdVd updates shotData in place, so it must run before the shot is
					// converted to a station location.
					InstrumentsInterface.TheInstruments.ComputeHdVd(ref shotData);
					if (!InstrumentsInterface.TheInstruments.ShotToStationLocation(shotData, out retPos))
					{
						return null;
					}
					rawPosData = new TsDeviceData(shotData, repShotDatas);
				}
				else if (bManualClick == true)
				{
					// A manual click takes a fresh shot with z-scan and fine positioning off; the
					// workflow's UI is hidden only when a prism is available for the shot.
					IWorkflow shotworkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_COLLECT_WITH_TS);
					//deafult on the UI Control to avoid popup Message box.
					shotworkflow.Args.SetData(SettingsController.ZScanEnabled, false);
					shotworkflow.Args.SetData(FinePositionWorkflowArgs.FinePositionEnabled, false);

					if (IsPrismAvailableForShot())
						shotworkflow.Args.HideUI = true;
					else
						shotworkflow.Args.HideUI = false;

					if (!ExecuteWorkflow(shotworkflow))
					{
						return null;
					}
					TSShotData shotData = (TSShotData)shotworkflow.Args.GetData(CollectWithTSWorkflowArgs.NewShotDataHandle);
					InstrumentsInterface.TheInstruments.ComputeHdVd(ref shotData);
					if (!InstrumentsInterface.TheInstruments.ShotToStationLocation(shotData, out retPos))
					{
						return null;
					}
					rawPosData = new TsDeviceData(shotData);
				}
				else
				{
					// Without a manual click outside the 3D static and auto modes, no new shot is
					// taken; the instrument's last shot data and location are returned.
					rawPosData = InstrumentsInterface.TheInstruments.LastNewShotData;
					retPos = InstrumentsInterface.TheInstruments.LastShotLocation;
				}
				return retPos;
			}

			if (GPSInterface.TheReceivers.IsReceiverConnected())
			{
				IWorkflow device;
				// bIgnoreStaticMode lets callers take the live position even when the receiver is
				// set to static mode.
				if (m_measureMode == MEASUREMODE.MM_DEVICE_STATIC && !bIgnoreStaticMode)
				{
					GPSInterface.TheReceivers.GetLastRawPosition(out rawPosData);
					if (rawPosData == null)
						return null;
					if (rawPosData.GetDataType() == DeviceDataType.DATATYPE_GPS)
					{
						GpsDeviceData gpsDeviceData = (GpsDeviceData)rawPosData;
						// A GPS fix using fewer than four satellites is rejected: with 3
						// satellites the error is shown and null returned before any workflow
						// runs.
						if (gpsDeviceData.GPSData.m_iNumSatsUsedInPos < 4)
						{
							m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
							return null;
						}
					}
					// With data logging on, the user is asked for a point name, defaulting to the
					// next name after the last point, the next after the last line point when
					// measuring a line, or the stakeout default; cancelling returns null.
					if (ConnectGPSArgs.DataLoggingEnabled.BoolValue)
					{
						string defaultpointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastPointName.StringValue);
						if (this.IsMeasuringLine())
						{
							defaultpointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastLinePointName.StringValue);
						}
						else if (this.IsStakeout())
						{
							defaultpointName = this.GetDefautlStakeoutPointName();
						}
						IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_GETNAMENOSAVE);
						workflow.Args.SetData(SaveObjectWorkflowArgs.CheckMaskFlag, true);
						workflow.Args.SetData(SaveObjectWorkflowArgs.PointName, defaultpointName);
						if (!ExecuteWorkflow(workflow))
						{
							return null;
						}
					}
					// The static position workflow is given the logging point name; afterwards the
					// static location and static raw data replace the raw data read earlier for
					// the satellite check.
					device = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_GETDEVICEPOS);
					device.Args.SetData(SaveObjectWorkflowArgs.PointName, ConnectGPSArgs.DataLoggingPointName.StringValue);
					if (!ExecuteWorkflow(device))
					{
						return null;
					}
					GPSInterface.TheReceivers.GetLastStaticMapLocation(ref retPos);
					GPSInterface.TheReceivers.GetLastStaticRawPosition(out rawPosData);
				}
				else
				{
					// Outside static mode the receiver's latest map location and raw position are
					// taken directly, with no workflow.
					GPSInterface.TheReceivers.GetLastMapLocation(ref retPos);
					GPSInterface.TheReceivers.GetLastRawPosition(out rawPosData);
				}
			}
			return retPos;
		}

		private bool IsPrismAvailableForShot()
		{
			// A manual connection always returns false, so the collect workflow shows its UI.
			if (InstrumentsInterface.TheInstruments.IsManualConnection())
				return false;

			bool bPrismLocked;
			// Short-circuit order matters: bPrismLocked is only read after GetPrismSignalState
			// returns true. This first case accepts any prism type except the reflective target.
			if (InstrumentsInterface.TheInstruments.ShotEdmMode == InstrumentsInterface.EdmModes.Eglt
				&& InstrumentsInterface.TheInstruments.GetPrismSignalState(out bPrismLocked)
				&& bPrismLocked && !InstrumentsInterface.TheInstruments.IsInDRMode
				&& InstrumentsInterface.TheInstruments.GetCurrentPrismType() != PrismTypes.REFLECTIVE_TARGET)
			{
				return true;
			}

			// "Check+Set" will be treated as Check, so a shot with the reference prism is ok.
			if (InstrumentsInterface.TheInstruments.ShotEdmMode == InstrumentsInterface.EdmModes.Eglt
				&& InstrumentsInterface.TheInstruments.GetPrismSignalState(out bPrismLocked)
				&& bPrismLocked && !InstrumentsInterface.TheInstruments.IsInDRMode
				&& InstrumentsInterface.TheInstruments.GetCurrentPrismType() == PrismTypes.REFLECTIVE_TARGET
				&& InstrumentsInterface.TheInstruments.GetCurrentPrismMode() == InstrumentsInterface.PrismModes.CheckSetPrism
				&& InstrumentsInterface.TheInstruments.IsTargetIdLocked())
			{
				return true;
			}
			return false;
		}
	}

	public partial class BaseMeasureFeature
	{
		#region Properties

		public virtual bool ShouldHandleRadioDetection
		{
			get
			{
				// True only when utility locator setup is enabled and tilt is attached; either one
				// alone gives false.
				if (EnableSettingsArgs.EnableUtilityLocatorSetup.BoolValue && isTiltAttached)
				{
					return true;
				}
				return false;
			}
		}

		#endregion
	}
}
