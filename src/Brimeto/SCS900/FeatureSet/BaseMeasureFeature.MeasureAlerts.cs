/*
 * Shows, refreshes and dismisses the alerts that appear while measuring, and holds the feature's
 * static start-up state and two small helper classes. Each floating box kept in a field works the
 * same way: a box is created when the field is null or the user has already removed it; otherwise
 * its text is updated, so at most one box of each kind is open. Dismissal ends and disposes a live
 * box and then clears the field, so the next show starts fresh. The nested classes pair an owner
 * feature with captured data (a base name, or radio locator readings) and act on that owner when
 * their method runs.
 */
using System;
using System.Globalization;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{
		public void SwitchVehicleDynamicTiltMode(MEASUREMODE prevMode, MEASUREMODE currMode)
		{
			// Only switches into or out of vehicle dynamic tilt raise the warning, and only on a
			// receiver with that option; for example, STATIC to AVERAGING does nothing.
			if ((prevMode == MEASUREMODE.MEASURE_VEHICLE_DYNAMIC_TILT || currMode == MEASUREMODE.MEASURE_VEHICLE_DYNAMIC_TILT) && GPSInterface.TheReceivers.HasDynamicTiltOption())
			{
				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_FE_DYNAMIC_TILT_WARNING);
				workflow.Args.SetData("PreviousMode", prevMode);
				workflow.Args.SetData("CurrentMode", currMode);
				ExecuteWorkflow(workflow);
			}
		}

		private void ShowInstrumentBatteryWarning()
		{
			m_UIFactory.ShowInfoMessage(SCS900Strings.Warning_InstrumentBatteryTooLow);
		}

		private void ShowRadioBatteryWarning()
		{
			bool removedFlag = false;
			m_UIFactory.ShowInfoMessage(SCS900Strings.Warning_RadioBatteryTooLow, ref removedFlag);
		}

		private void ShowOutOfLevelMessage()
		{
			// The flag is passed by reference, so the box can change it while it is shown.
			MessageBoxResultType messageBoxResultType = m_UIFactory.ShowMessageBox(SCS900Strings.Title_Info, SCS900Strings.Warning_OutofLevel, MessageBoxType.MBT_YESNO, ref isOutOfLevelShown);
			if (messageBoxResultType == MessageBoxResultType.MRT_YES)
			{
				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_FE_TILT_SCREEN);
				ExecuteWorkflow(workflow);
			}
			else if (isOutOfLevelShown)
			{
				Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.SetCompensatorState(false);
			}
			// Cleared on every path, so the next out-of-level check starts from false.
			isOutOfLevelShown = false;
		}

		private void RaiseTsConnectionLost()
		{
			UpdateInstrumentConnectionMessage();
			BatteryStatusHelper.SetGPSBatteryStatus(-1);
			if (TsConnectionLostAction != null)
			{
				// Runs any extra handling a caller has attached for a lost instrument connection.
				TsConnectionLostAction();
			}
		}

		private void DismissTsConnectionBox()
		{
			if (instrumentLowPowerBox != null && !instrumentLowPowerBox.IsMessageBoxRemoved())
			{
				instrumentLowPowerBox.EndAndDispose();
			}
			// Cleared even when the box is already gone, so a later message creates a new one.
			instrumentLowPowerBox = null;
		}

		private void ShowGpsBatteryWarning()
		{
			m_UIFactory.ShowInfoMessage(SCS900Strings.Warning_GpsBatteryTooLow);
		}

		private void RaiseGpsConnectionLost()
		{
			UpdateReceiverConnectionMessage();
			BatteryStatusHelper.SetGPSBatteryStatus(-1);
			if (GPSConnectionLostAction != null)
			{
				GPSConnectionLostAction();
			}
		}

		private void DismissGpsConnectionBox()
		{
			if (gpsConnectionBox != null && !gpsConnectionBox.IsMessageBoxRemoved())
			{
				gpsConnectionBox.EndAndDispose();
			}
			gpsConnectionBox = null;
		}

		private void ShowActiveFileBox()
		{
			if (activeFileBox == null || activeFileBox.IsMessageBoxRemoved())
			{
				activeFileBox = UIFactory.ShowFloatingMessageBox(SCS900Strings.Info_xFilIsNowActive, headerNeeded: true);
			}
			else
			{
				activeFileBox.UpdateText(SCS900Strings.Info_xFilIsNowActive);
			}
		}

		private void DismissActiveFileBox()
		{
			if (activeFileBox != null && !activeFileBox.IsMessageBoxRemoved())
			{
				activeFileBox.EndAndDispose();
			}
			activeFileBox = null;
		}

		private void ShowLandUseBox()
		{
			if (gpsRecoveredBox == null || gpsRecoveredBox.IsMessageBoxRemoved())
			{
				gpsRecoveredBox = UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_RTX_LandUseOnly, headerNeeded: true);
			}
			else
			{
				gpsRecoveredBox.UpdateText(SCS900Strings.Err_RTX_LandUseOnly);
			}
		}

		private void DismissLandUseBox()
		{
			if (gpsRecoveredBox != null && !gpsRecoveredBox.IsMessageBoxRemoved())
			{
				gpsRecoveredBox.EndAndDispose();
			}
			gpsRecoveredBox = null;
		}

		/// <summary>
		/// Passed as the first-run action of the atmospheric corrections workflow in
		/// PrepareMeasurement, and called directly when that workflow is not shown at start-up.
		/// </summary>
		private void ResetMeasureModeState()
		{
			RefreshHavaWhenDisconnected();
			PerformTsModeSetupAndUpdateUI();
			drawOperations.GpsMode = false;
		}

		/// <summary>
		/// Set as the click action of the setup status item built in BuildStatusItems; it runs the
		/// workflow that saves the settings log file.
		/// </summary>
		private void LaunchWorkflow54(int iDirectiveId)
		{
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_FE_SAVE_APP_SETTINGS_LOGFILE);
			ExecuteWorkflow(workflow);
		}

		private void ShowNotEnoughSatellites()
		{
			// Set only while the error box is open, so other code can see that a message is
			// pending.
			isInvokePending = true;
			m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
			isInvokePending = false;
		}

		private void OnRefreshRequested(object sender, EventArgs e)
		{
			EnableDrMode();
		}

		private void ShowAvoidanceZoneBox()
		{
			avoidanceZoneBox = UIFactory.ShowFloatingMessageBox(SCS900Strings.Warning_AvoidanceZoneEntered, headerNeeded: true);
		}

		private void DismissAvoidanceZoneBox()
		{
			if (avoidanceZoneBox != null && !avoidanceZoneBox.IsMessageBoxRemoved())
			{
				avoidanceZoneBox.EndAndDispose();
			}
			avoidanceZoneBox = null;
		}

		private void ReleaseAvoidanceZoneBox()
		{
			if (avoidanceZoneBox != null)
			{
				if (!avoidanceZoneBox.IsMessageBoxRemoved())
				{
					avoidanceZoneBox.EndAndDispose();
				}
				avoidanceZoneBox = null;
			}
		}

		private void UpdateMeasureAlerts()
		{
			// Set by CompleteSetup while station setup runs, so target-lost alerts are held back
			// during setup.
			if (ignoreTargetLost)
			{
				return;
			}
			if (InstrumentsInterface.TheInstruments.IsAutolockOn() && !InstrumentsInterface.TheInstruments.IsLockedOnTarget())
			{
				// A dual echo means the lock was lost between several reflectors, so that text
				// replaces the plain lost-target text in the same box.
				if (InstrumentsInterface.TheInstruments.GetDualEdmEchoDetectedFlag())
				{
					if (gpsLowPowerBox == null || gpsLowPowerBox.IsMessageBoxRemoved())
					{
						gpsLowPowerBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_MultipleReflectivesDetected, headerNeeded: true);
					}
					else
					{
						gpsLowPowerBox.UpdateText(SCS900Strings.Err_MultipleReflectivesDetected);
					}
				}
				else
				{
					m_application.SoundManager.PlayAsyncSound(SoundType.SOUND_TARGET_LOST);
					if (gpsLowPowerBox == null || gpsLowPowerBox.IsMessageBoxRemoved())
					{
						gpsLowPowerBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_TargetLockLost, headerNeeded: true);
						// The click handler is attached only when the box is created, so
						// refreshing its text never adds a second handler.
						gpsLowPowerBox.messageBoxClickedAction += RequestSearchTarget;
					}
					else
					{
						gpsLowPowerBox.UpdateText(SCS900Strings.Err_TargetLockLost);
					}
				}
			}
			else
			{
				m_application.SoundManager.PlayAsyncSound(SoundType.SOUND_WARNING);
				if (gpsLowPowerBox != null && !gpsLowPowerBox.IsMessageBoxRemoved())
				{
					gpsLowPowerBox.EndAndDispose();
				}
				gpsLowPowerBox = null;
			}
		}

		/// <summary>
		/// Sets the static state shared by every measure feature once, before any instance is used;
		/// the locations start invalid and both tick counters start at the current tick.
		/// </summary>
		static BaseMeasureFeature()
		{
			m_measureMode = MEASUREMODE.MEASURE_IN_USE;
			m_LastActiveLocation = NLLocation.GetInvalidLoc();
			m_LastActiveTsLocation = NLLocation.GetInvalidLoc();
			defaultLocation = NLLocation.GetInvalidLoc();
			lastDetectionTick = NLHelpers.SafeGetTickCount();
			autoMeasureRunning = false;
			lastElevationTick = NLHelpers.SafeGetTickCount();
			isInvokePending = false;
			isBaseCheckEnabled = false;
			isOutOfLevelShown = false;
		}

		/// <summary>
		/// Bundles a new base name with the owning feature so the check can run later against that
		/// feature.
		/// </summary>
		private sealed class NewBaseCheck
		{
			public BaseMeasureFeature owner;

			public string baseName;

			public void CheckNewBase()
			{
				// While this flag is set, no new-base message is shown at all.
				if (isBaseCheckEnabled)
				{
					return;
				}
				if (string.IsNullOrEmpty(baseName))
				{
					owner.m_UIFactory.ShowInfoMessage(SCS900Strings.Info_NewBaseUsedCheckName);
					return;
				}
				if (GPSInterface.TheReceivers.UsingBaseAnywhere)
				{
					// With a base-anywhere setup, the rover offsets are reset to missing before
					// the user is told to re-bench the rover.
					WorkflowArgsQuickModifier benchArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BenchMyRoverArgs));
					benchArgs.SetDoubleValue(BenchMyRoverArgs.DeltaNorthing, NLConstants.MissingValue);
					benchArgs.SetDoubleValue(BenchMyRoverArgs.DeltaEasting, NLConstants.MissingValue);
					benchArgs.SetDoubleValue(BenchMyRoverArgs.DeltaElevation, NLConstants.MissingValue);
					owner.m_UIFactory.ShowErrorMessage(SCS900Strings.Info_NewBase_BenchMyRoverFormat(NLSmartString.FromFixedText(baseName), SCS900Strings.Log_BenchMyRover));
				}
				else
				{
					owner.m_UIFactory.ShowInfoMessage(SCS900Strings.Info_NewBaseDetectedFormat(NLSmartString.FromFixedText(baseName)));
				}
				owner.LogNewBaseInfo();
			}
		}

		private sealed class RadioDetectionState
		{
			public BaseMeasureFeature owner;

			public RadioDetectionEventArg detectionArgs;

			public void ApplyRadioDetection()
			{
				try
				{
					BaseMeasureFeature feature = owner;
					JOB_UTILITY_LOCATOR_DATA locatorData = default(JOB_UTILITY_LOCATOR_DATA);
					locatorData.sRawRadioData = detectionArgs.RadioData;
					// Numeric fields are parsed with the invariant culture, so a depth of "1.25"
					// reads as 1.25 whatever the device locale; an absent field becomes the
					// missing value.
					locatorData.dDepth = detectionArgs.Depth != null ? double.Parse(detectionArgs.Depth, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					locatorData.dFaultFindSignal = detectionArgs.FaultFindSignal != null ? double.Parse(detectionArgs.FaultFindSignal, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					locatorData.dLocateCurrent = detectionArgs.LocateCurrent != null ? double.Parse(detectionArgs.LocateCurrent, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					locatorData.dPhase = detectionArgs.Phase != null ? double.Parse(detectionArgs.Phase, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					locatorData.dSignalStrength = detectionArgs.SignalStrength != null ? double.Parse(detectionArgs.SignalStrength, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					locatorData.dGain = detectionArgs.Gain != null ? double.Parse(detectionArgs.Gain, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					locatorData.dFrequencyInHz = detectionArgs.FrequencyInHz != null ? double.Parse(detectionArgs.FrequencyInHz, CultureInfo.InvariantCulture) : NLConstants.MissingValue;
					// Absent integer fields become -1.
					locatorData.iCurrentDirection = detectionArgs.CurrentDirection != null ? int.Parse(detectionArgs.CurrentDirection) : -1;
					locatorData.iMode = detectionArgs.Mode != null ? int.Parse(detectionArgs.Mode) : -1;
					locatorData.iFileIndex = detectionArgs.FileIndex != null ? int.Parse(detectionArgs.FileIndex) : -1;
					locatorData.bAdjustedElevation = UtilityLocatorSetupArgs.ApplyDepth.BoolValue;
					// Written only after every field has parsed, so a bad value leaves the
					// previous locator data in place.
					feature.m_utilityLocatorData = locatorData;
				}
				catch
				{
					// On any parse failure the method stops before the depth check and before the
					// flag is reset.
					return;
				}
				// Without a depth reading the data cannot be applied, so an error is shown and
				// nothing is saved.
				if (owner.m_utilityLocatorData.dDepth == NLConstants.MissingValue)
				{
					owner.m_UIFactory.ShowErrorMessage(SCS900Strings.Error_UtilityLocatorParse);
				}
				else
				{
					owner.isTiltAttached = true;
					WorkflowArgsQuickModifier saveArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
					saveArgs.SetBoolValue(SaveObjectWorkflowArgs.ShowUtilityData, true);
					owner.OnEnter();
				}
				owner.isTiltAttached = false;
			}
		}

		private enum MeasureViewMode
		{
			Idle = 0,
			Pending = 1,
			Active = 2,
			/// <summary>
			/// With no explicit values these follow on from Active, so None is 3, Plan 4,
			/// CrossSection 5 and Horizontal 6.
			/// </summary>
			None,
			Plan,
			CrossSection,
			Horizontal
		}

		private enum AlertLevel
		{
			/// <summary>
			/// The scale has no zero: Unknown is -1 and the real levels run from 1 to 3.
			/// </summary>
			Unknown = -1,
			Low = 1,
			Medium = 2,
			High = 3
		}
	}
}
