/*
 * Runs the checks made before a measurement is taken and builds the GPS setup menu for a measuring
 * feature. EnsureReadyToMeasure checks the instrument or receiver state before a shot.
 * EnsureGpsRawDataValid and EnsureDataValid check a received position for satellite count,
 * accuracy and tilt. Each check returns false to stop the measurement, either after a message or
 * when the user cancels a prompt. EnsureDataValid keeps one floating warning in the
 * floatingMessageBox field across auto-measure readings, updating it instead of opening another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{
		/// <summary>
		/// A connected instrument takes precedence: the GPS calibration check runs only when no
		/// instrument is connected. With auto-measure on and bManualClick false, a connected
		/// instrument with a valid station setup passes without the autolock checks.
		/// </summary>
		protected bool EnsureReadyToMeasure(bool bManualClick)
		{
		    // always check for instrument connection if there is a configured instrument
		    var instrumentInterface = InstrumentsInterface.TheInstruments;
			if (instrumentInterface.ConnectedToInstrument)
			{
				// Without a valid station setup the instrument position is unknown, so no shot is
				// allowed.
				if (!instrumentInterface.StationSetupValid) 
				{
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_CannotMeasure_LocUnknown);
					return false;
				}

				if (autoMeasureEnabled)
				{
					if (!bManualClick)
						return true;
				}

				// With autolock on but no lock, a dual EDM echo refuses the shot outright.
				// Otherwise the user must answer OK to the prompt, and SearchTarget must then
				// succeed before measuring continues.
				if (instrumentInterface.IsAutolockOn() && !instrumentInterface.IsLockedOnTarget())
				{
					if (instrumentInterface.GetDualEdmEchoDetectedFlag())
					{
						m_UIFactory.ShowInfoMessage(SCS900Strings.Err_UnableToMeasureDualEdmDetected);
						return false;
					}
					
					// target is not locked although autolock is turned on
					if (m_UIFactory.ShowMessageBox(SCS900Strings.Title_Info, SCS900Strings.Err_TargetNotLockedFormat(SCS900Strings.Btn_OK), MessageBoxType.OKCancel) != MessageBoxResultType.OK)
						return false;
					if (!SearchTarget()) // search the target
					    return false;
				}
			}
			// check GPS
            else if (GPSInterface.TheReceivers.IsReceiverConnected() && !GPSInterface.TheReceivers.IsFakeGPS && !SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
			{
                // A real, non-fake receiver needs a calibrated projection engine. A fake GPS or an
                // absent receiver passes this check.
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_CannotMeasure_SiteNotCalib);
				return false;
			}
			// Also reached when neither an instrument nor a receiver is connected.
			return true;
		}

		/// <summary>
		/// Runs the same GPS checks as EnsureDataValid, but always as prompts, with no sounds or
		/// floating box. For example, 3 satellites fails and 4 passes the count check.
		/// </summary>
		protected bool EnsureGpsRawDataValid(GpsDeviceData rawData)
		{
			if (rawData.GPSData.m_iNumSatsUsedInPos < 4)
			{
                m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
				return false;
			}

			// The accuracy prompt is an Acknowledge box; any result but Cancel lets the
			// measurement continue.
			if (ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), rawData.GPSData.m_dHRms, rawData.GPSData.m_dVRms))
			{
				bool bContinue = m_UIFactory.ShowMessageBox(SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(Formatters.Instance.GetDoubleFormatter(
					DoubleFormatTypes.Accuracy).ToString(rawData.GPSData.m_dHRms),
					Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceErrorCalc).ToString(rawData.GPSData.m_dVRms)),
					MessageBoxType.Acknowledge) != MessageBoxResultType.Cancel;
				if (!bContinue)
					return false;
			}

			// Tilt is read from the receiver state, not from rawData.
			if (GPSInterface.TheReceivers.IsTiltValueInTolerance() == false)
			{
				if (m_UIFactory.ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.Acknowledge) == MessageBoxResultType.Cancel)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A null location or null data fails silently. Non-GPS data skips the satellite and
		/// accuracy checks but still gets the elevation and tilt checks.
		/// </summary>
		protected bool EnsureDataValid(NLLocation shotLocation, IDeviceData rawPosData, bool bManualClick)
		{
			if (null == shotLocation || null == rawPosData)
			{
				return false;
			}

			// GPS missing/bad precision messages
			if (rawPosData.GetDataType() == DeviceDataType.GpsDeviceData)
			{
				NLSmartString strMessage;

				GpsDeviceData gpsRawData = (GpsDeviceData) rawPosData;
				if (gpsRawData.GPSData.m_iNumSatsUsedInPos < 4)
				{
					m_application.SoundManager.PlayAsyncSound(SoundType.Warning);

					// In auto-measure the message is posted to the active form through BeginInvoke
					// instead of being shown here. It is not posted while isInvokePending is set.
					// The reading is rejected either way.
					if (autoMeasureEnabled && !bManualClick)
					{
						if (!isInvokePending)
						{
							var form = m_UIFactory.GetActiveForm();
							((IGCUIControl)form).BeginInvoke(new Action(ShowNotEnoughSatellites));
						}
					}
					else
					{
						m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
					}

					return false;
				}

				// Under NMEA the accuracy test is treated as passed. A good reading closes any
				// floating warning left by an earlier out-of-tolerance reading.
				if (GPSInterface.TheReceivers.IsUsingNmea() || !ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), gpsRawData.GPSData.m_dHRms, gpsRawData.GPSData.m_dVRms))
				{
					if (floatingMessageBox != null)
					{
						// Don't check autoMeasureEnabled - we don't want to grab user
                        floatingMessageBox.EndAndDispose();
                        floatingMessageBox = null;
					}
				}
				else
				{
                    m_application.SoundManager.PlayAsyncSound(SoundType.Alarm);

					// In auto-measure one floating box is reused and the reading is rejected
					// without asking. A manual click gets a modal prompt, where anything but
					// Cancel accepts the reading.
					if (autoMeasureEnabled && !bManualClick)
					{
						if (floatingMessageBox == null)
						{
							floatingMessageBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_GpsOutOfTolerance_Measuring);
						}
						else
						{
							floatingMessageBox.UpdateText(SCS900Strings.Err_GpsOutOfTolerance_Measuring);
						}
						return false;
					}
					else
					{
						strMessage = SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(Formatters.Instance.GetDoubleFormatter(
								DoubleFormatTypes.Accuracy).ToString(gpsRawData.GPSData.m_dHRms),
							Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DistanceErrorCalc).ToString(gpsRawData.GPSData.m_dVRms));

						if (m_UIFactory.ShowMessageBox(strMessage, MessageBoxType.Acknowledge) == MessageBoxResultType.Cancel)
						{
							return false; // user wants to back off from it.
						}
					}
				}
			}

			// m_bBadElevation rejects the shot only during auto-measure in mode B or BD.
			if (autoMeasureEnabled && (m_measureMode == MEASUREMODE.B || m_measureMode == MEASUREMODE.BD))
			{
				if (m_bBadElevation )
				{
					m_application.SoundManager.PlayAsyncSound(SoundType.Alarm);
					m_UIFactory.ShowInfoMessage(SCS900Strings.Err_PoorElevationDetected);
					return false;
				}
			}

			/***** Tilt check *****/			
			if (GPSInterface.TheReceivers.IsTiltValueInTolerance() == false)
			{
				// This tilt check applies to every data type, instrument data included.
				if (m_UIFactory.ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.Acknowledge) == MessageBoxResultType.Cancel)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Does nothing while m_StockpileScanTimer is set. Otherwise it builds the items in a fixed
		/// order: connect, a calibration-related entry, coordinate system, recheck, control points,
		/// then the bubble and tilt entries.
		/// </summary>
		protected override void OnGPSMenu(object sender, EventArgs e)
		{
			if (m_StockpileScanTimer != null)
				return;

			var menuList = new List<IGCMenuItem>(8);
			menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Connect, XorStringDecoder.Decode("", 58019), 9, OnGpsConnectTimerTick));
			if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Infrastructure))
			{
				// With this option installed, a connected receiver on a calibrated projection gets
				// the datum shift entry; anything else gets site calibration.
				if (UIFactory.Application.IsOptionInstalled(XorStringDecoder.Decode("", 58104)))
				{
					if (GPSInterface.TheReceivers.IsReceiverConnected() && SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
					{
						menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps_DatumShift, XorStringDecoder.Decode("", 59367), 9, RemeasureDatumShift));
					}
					else
					{
						menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps_SiteCalibration, XorStringDecoder.Decode("", 62926), 9, OnCalibrateTick));
					}
				}
				else
				{
					// Exactly one of three entries is added here, and the flag records whether a
					// replacement for site calibration was already added. RTX correction on a
					// calibrated projection gives datum shift. Failing that, base-anywhere on a
					// calibrated projection gives the bench-rover entry. Otherwise site
					// calibration is added.
					bool showDatumShiftMenu = false;
					if (GPSInterface.TheReceivers.IsReceiverConnected() && GPSInterface.TheReceivers.DoesReceiverSupportRTXAndxFill())
					{
						if (GPSInterface.TheReceivers.CurrentCorrectionType == GPSCorrectionTypes.OmniSTAR_RTX)
						{
							if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
							{
								menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps_DatumShift, XorStringDecoder.Decode("", 59367), 9, RemeasureDatumShift));
								showDatumShiftMenu = true;
							}
						}
					}
					if ((showDatumShiftMenu == false) && GPSInterface.TheReceivers.UsingBaseAnywhere)
					{
						if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
						{
							menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Log_BenchMyRover, XorStringDecoder.Decode("", 62704), 9, ConnectRoverAndApplyHeight));
							showDatumShiftMenu = true;
						}
					}

					// default
					if (showDatumShiftMenu == false)
					{
						menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps_SiteCalibration, XorStringDecoder.Decode("", 62926), 9, OnCalibrateTick));
					}

				}
				// The coordinate system entry is added only under the Infrastructure licence, as
				// are the control point entries below.
				menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps_CoordinateSystem, XorStringDecoder.Decode("", 62428), 9, RunSiteCalibration));
			}
			menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_RecheckSystem, XorStringDecoder.Decode("", 61499), 9, OnDynamicTiltTimerTick));
			if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Infrastructure))
			{
				menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_EnterEditControlPoints, XorStringDecoder.Decode("", 58090), 9, OnEditControlPoints));
				menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MeasureCtrlPts, XorStringDecoder.Decode("", 63350), 9, OnDynamicTiltTimerTick2));
			}

            // Tilt compensation is offered only when the receiver supports the electronic bubble
            // and also has the dynamic tilt option.
            if (GPSInterface.TheReceivers.DoesReceiverSupportElectronicBubble())
            {
		        menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_eBubbleSettings, XorStringDecoder.Decode("", 58051), 9, OnStockpileSurveyTimerTick));

				if (GPSInterface.TheReceivers.HasDynamicTiltOption())
					menuList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_TiltCompensation, XorStringDecoder.Decode("", 62748), 9, OnStockpileReportTimerTick));
            }

			// The array order is the order in which the items are displayed.
			m_mainForm.DisplayMenu(menuList.ToArray(), SCS900Strings.Menu_Setup, true);
		}
	}
}
