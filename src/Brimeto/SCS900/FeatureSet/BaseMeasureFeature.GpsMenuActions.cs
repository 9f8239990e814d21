/*
 * Holds the measure feature's menu actions: DR mode entry and stockpile scan, rover connection
 * with antenna height, datum shift remeasure, autolock measuring and site calibration. Most
 * actions run a workflow from WorkflowManager and go on only when ExecuteWorkflow returns true, so
 * a cancelled step ends the action. m_StockpileScanTimer is shared state: EnableDrMode disposes
 * and nulls it when its sequence ends, and StartAutolockMeasure and RunSiteCalibration do nothing
 * while it is non-null. After a rover connection or datum shift, the rover antenna height is set
 * again from the current pole height and measure mode.
 */
using System;
using System.Windows.Forms;

using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.UI;

using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;

using Brimeto.SCS900.Framework.Position;

using Brimeto.SCS900.Driver.GPS;

using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;

using Brimeto.SCS900.Resources;

using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    #region BaseMeasureFeature

    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        #region BaseMeasureFeature - "M-menu"

        /// <summary>
        /// Each call does one stage chosen by refreshCount: at 0 it shows the DR message and counts
        /// up; at 1 it switches to DR_20S and counts up; at any later value it ends the message,
        /// stops the timer and runs the stockpile scan. refreshCount is never reset here, so
        /// starting the sequence again depends on other code resetting it.
        /// </summary>
        private void EnableDrMode()
        {
            if (refreshCount == 0)
            {
                floatingMessageBox2 = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Msg_Enable_DR_Mode, false);
                refreshCount++;
                return;
            }

            if (refreshCount == 1)
            {
                // At stage 1, if another form is active, the message and timer are released at
                // once and refreshCount stays at 1.
                if (UIFactory.GetActiveForm() != m_mainForm)
                {
                    floatingMessageBox2.EndAndDispose();
                    m_StockpileScanTimer.Enabled = false;
                    m_StockpileScanTimer.Dispose();
                    m_StockpileScanTimer = null;
                    return;
                }

                MEASUREMODE mode = m_measureMode;
                // The DR settings and target height are applied only on an actual switch; if the
                // mode is already DR_20S, only the counter moves on.
                if (mode != MEASUREMODE.DR_20S)
                {
                    MEASUREMODE measuremode = MEASUREMODE.DR_20S;
                    ChangeMeasureMode(measuremode);

                    // Each setting goes only to instruments that report the matching capability.
                    if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.HV_210))
                    {
                        InstrumentsInterface.TheInstruments.SetWeakSignalMode(TsSetupArgs.UseWeakSignal.BoolValue);
                    }

                    if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.GAMS) || InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.DR300))
                    {
                        InstrumentsInterface.TheInstruments.SetDRSettings(TsSetupArgs.LastDrMinDist.DoubleValue, TsSetupArgs.LastDrMaxDist.DoubleValue, TsSetupArgs.LastDrStdDev.DoubleValue);
                    }

                    InstrumentsInterface.TheInstruments.HR = TsSetupArgs.LastDRTargetHt.DoubleValue;
                }

                refreshCount++;
                return;
            }

            // The message and timer are released before the active-form check, so when another
            // form is active the scan is skipped but the timer is still gone.
            floatingMessageBox2.EndAndDispose();
            m_StockpileScanTimer.Enabled = false;
            m_StockpileScanTimer.Dispose();
            m_StockpileScanTimer = null;

            if (UIFactory.GetActiveForm() != m_mainForm)
                return;

            IWorkflow scanWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STOCKPILE_SCAN);
            ExecuteWorkflow(scanWorkflow);
            ChangeMeasureMode(savedMeasureMode);

            // d starts at LastHR, so any saved mode not listed in the switch gets LastHR. For
            // example, a saved VEHICLE_STATIC_TILT gets LastVehicleTargetHt and TRACK gets
            // LastDRTargetHt.
            double d = TsSetupArgs.LastHR.DoubleValue;
            switch (savedMeasureMode)
            {
                case MEASUREMODE.RESET:
                    d = TsSetupArgs.LastHR.DoubleValue;
                    break;

                case MEASUREMODE.WALKING_RTK:
                    d = TsSetupArgs.LastWalkingTargetHt.DoubleValue;
                    break;

                case MEASUREMODE.VEHICLE_RTK:
                case MEASUREMODE.VEHICLE_STATIC_TILT:
                    d = TsSetupArgs.LastVehicleTargetHt.DoubleValue;
                    break;

                case MEASUREMODE.AVERAGING:
                    d = TsSetupArgs.LastAveragingModeHt.DoubleValue;
                    break;

                case MEASUREMODE.DR_20S:
                case MEASUREMODE.DR_10HZ:
                case MEASUREMODE.DR_60S:
                case MEASUREMODE.TRACK:
                    d = TsSetupArgs.LastDRTargetHt.DoubleValue;
                    break;
            }
            InstrumentsInterface.TheInstruments.HR = d;
        }

        private void ConnectRoverAndApplyHeight(object sender, EventArgs e)
        {
            // Without a GPS connection an error is shown and a connect is tried; if it fails, the
            // method returns before ConnectRover and before the antenna height is set.
            if (!BaseFieldWorkFeature.IsGPSConnected())
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_RoverConnectionRequired);
                if (!ConnectToGps(false, false))
                {
                    return;
                }
            }

            ConnectRover();

            // Set even when ConnectRover returned early because a receiver was already connected.
            GPSInterface.TheReceivers.SetRoverAntennaHeight(this.GetCurrentPoleHeight(), m_measureMode);
        }

        /// <summary>
        /// Connects the GPS rover through the connect workflow, unless it is connected already.
        /// </summary>
        protected bool ConnectToGps(bool bAutoConnect, bool bShowSetup)
        {
            // Returns true at once when a receiver is connected; otherwise the result is the
            // connect workflow's result.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                return true;
            }

            IWorkflow connectToGpsWorkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.DROP_CONNECT_TO_GPS);
            connectToGpsWorkFlow.Args.SetData(ConnectToGPSArgs.IsRover.Arg, true);
            return ExecuteWorkflow(connectToGpsWorkFlow);
        }

        private void ConnectRover()
        {
            // Runs on every call, before the connection check.
            BenchMyRover();

            // connect to gps rover
            bool connected = GPSInterface.TheReceivers.IsReceiverConnected();
            // An already connected rover skips the connect, system-setup question and antenna
            // setup steps.
            if (connected)
            {
                return;
            }

            IWorkflow connectToGpsWorkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.DROP_CONNECT_TO_GPS);
            connectToGpsWorkFlow.Args.SetData(ConnectToGpsWorkFlow.GeoidSelectionArgs.CurrentGeoidType.Arg, 1);
            connectToGpsWorkFlow.Args.SetData(ConnectToGPSArgs.IsRover.Arg, true);

            if (!ExecuteWorkflow(connectToGpsWorkFlow)) {
                return;//Need to connect gps first
            }

            NLSmartString smartstring =
                SCS900Strings.Info_SuccessfullyConnectedToRoverFormat(SCS900Strings.Query_RecheckSystemSetup);

            // Only a Yes answer goes on to antenna setup; any other answer ends here with the
            // rover connected.
            if (UIFactory.ShowMessageBox(smartstring, MessageBoxType.YesNo) != MessageBoxResultType.Yes)
            {
                return;
            }

            IWorkflow antennaSetupWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ANTENNA_SETUP);
            antennaSetupWorkflow.Args.SetData(AntennaSetupWorkflow.RoverConnectedArg, false);
            if ((!ExecuteWorkflow(antennaSetupWorkflow)))
            {
                return; //User press cancel button to return
            }

            // Applied only after antenna setup completes, so the height reflects that setup.
            GPSInterface.TheReceivers.SetRoverAntennaHeight(this.GetCurrentPoleHeight(), m_measureMode);
            // When the tilt mode is being switched, the user is told first, then STATIC_TILT and
            // VEHICLE_STATIC_TILT are passed to the switch.
            if (IsSwitchingVehicleDynamicTiltMode())
            {
                m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeToDynamicTiltReset, MessageBoxType.OKOnly);
                SwitchVehicleDynamicTiltMode(MEASUREMODE.STATIC_TILT, MEASUREMODE.VEHICLE_STATIC_TILT);
            }
        }

        private void RemeasureDatumShift(object sender, EventArgs e)
        {
            bool lastRTXComputedShiftValid = SCS900ShapeObjectDB.Instance.GetProjectionEngine().RtxDatumShiftIsValid;
            // The user is asked only when a valid RTX shift already exists; otherwise the shift is
            // measured without asking.
            if (lastRTXComputedShiftValid)
            {
                // ask the user if they want to rerun it
                MessageBoxResultType result = m_UIFactory.ShowMessageBox(SCS900Strings.Query_RemeasureDatumShift, MessageBoxType.YesNo);
                if (result != MessageBoxResultType.Yes)
                {
                    return;
                }
            }

            MeasureDatumShift();

            // The antenna height is reapplied once MeasureDatumShift has returned, whatever its
            // outcome.
            GPSInterface.TheReceivers.SetRoverAntennaHeight(GetCurrentPoleHeight(), m_measureMode);
        }

        private void StartAutolockMeasure(object sender, EventArgs e)
        {
            // Does nothing while the DR and stockpile scan sequence holds its timer.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // check connections
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument == false)
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NeedInstrumentConnection);
                return;
            }
            InstrumentsInterface.InstrumentModelGroups modelGroup = InstrumentsInterface.TheInstruments.GetInstrumentModelGroup();

            // IM5T instruments, instruments without tilt capability and remote mode are each
            // refused with an error before any workflow runs.
            if (modelGroup == InstrumentsInterface.InstrumentModelGroups.IM5T)
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_FeatureDoesntSupportInstrument);
                return;
            }
            else
            {
                if (!InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.Tilt))
                {
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_FeatureDoesntSupportInstrument);
                    return;
                }
                if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
                {
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NotSupportInRemoteMode);
                    return;
                }

                // Repeats while the stored target type and prism mode form one of the refused
                // combinations: each pass shows an error and runs the change-target workflow, then
                // the arguments are checked again. A cancelled workflow ends the action.
                bool retry = false;
                do
                {
                    retry = false;
                    if (ChangeTargetArgs.ChangeTargetType.IntValue == 10)
                    {
                        if ((ChangeTargetArgs.ChangeTargetPrismMode.IntValue == 3)
                            || (ChangeTargetArgs.ChangeTargetPrismMode.IntValue == 6))
                        {
                            m_UIFactory.ShowErrorMessage(SCS900Strings.Err_TrackCollimationError_ActiveMod);
                            retry = true;
                            IWorkflow changeTargetWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_TARGET_HEIGHT);
                            if (!ExecuteWorkflow(changeTargetWorkflow))
                            {
                                return;
                            }
                        }
                    }
                } while (retry);

                const double InvalidTilt = NLConstants.MissingValue;
                bool compensatorEnabled = false;
                bool tiltValid = false;
                // Loops until the compensator is on and both tilt axes are valid. Each failure
                // runs the compensator settings workflow and the state is read again on the next
                // pass, so a completed workflow does not by itself end the loop. A failed state
                // read returns with a connection error.
                while (!compensatorEnabled || !tiltValid)
                {
                    // check for compensator state
                    if (InstrumentsInterface.TheInstruments.GetCompensatorState(out compensatorEnabled))
                    {
                        if (!compensatorEnabled)
                        {
                            m_UIFactory.ShowErrorMessage(SCS900Strings.Info_EnableCompensator);
                            IWorkflow compensatorWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TOOLBOX_COMPENSATOR_SETTINGS);
                            if (!ExecuteWorkflow(compensatorWorkflow))
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NeedInstrumentConnection);
                        return;
                    }

                    if (compensatorEnabled)
                    {
                        double x = InvalidTilt;
                        double y = InvalidTilt;
                        InstrumentsInterface.TheInstruments.GetCurrentTiltData(out x, out y);
                        // A reading counts as valid only when neither axis equals MissingValue,
                        // which both variables also start at.
                        if (x == InvalidTilt || y == InvalidTilt)
                        {
                            m_UIFactory.ShowErrorMessage(SCS900Strings.Err_TiltError);
                            IWorkflow tiltWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TOOLBOX_COMPENSATOR_SETTINGS);
                            if (!ExecuteWorkflow(tiltWorkflow))
                            {
                                return;
                            }
                        }
                        else
                        {
                            tiltValid = true;
                        }
                    }
                }

                // Autolock and track light states are captured before the workflow and written
                // back after it, whether the workflow completes or is cancelled.
                bool autolockOn = InstrumentsInterface.TheInstruments.IsAutolockOn();

                InstrumentsInterface.TrackLight origional;
                InstrumentsInterface.TheInstruments.GetTracklightState(out origional);

                IWorkflow workFlow1 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.AUTOLOCK_MEASURE);
                ExecuteWorkflow(workFlow1);

                // reset the autolock to where it was
                InstrumentsInterface.TheInstruments.SetAutolock(autolockOn);

                // reset track light to what it was
                InstrumentsInterface.TheInstruments.SetTracklightState(origional);
            }
        }

        private void RunSiteCalibration(object sender, System.EventArgs e)
        {
            // Does nothing while the DR and stockpile scan timer exists.
            if (m_StockpileScanTimer != null) return;

            // A site that is already calibrated is refused rather than calibrated again.
            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_SiteIsAlreadyCalibrated);
                return;
            }

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SITE_CALIBRATION_STEP);

            // skip initial settings
            wf.Args.SetData(SiteCalibratioWorkflow.ShowInitialSettings.Arg, false);
            // The workflow's result is ignored; nothing follows the calibration here.
            ExecuteWorkflow(wf);
        }
        #endregion // BaseMeasureFeature - "M-menu"
    }

    #endregion
}
