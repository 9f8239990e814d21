/*
 * Connects the measure feature to a GPS receiver or a total station, checks that connection, and
 * sets it up for measuring. The timer-tick and menu handlers do nothing while m_StockpileScanTimer
 * is set. Otherwise they check the open job or the connected device, and then run the GPS or
 * instrument setup workflows. EnsureDeviceConnected is the shared gate, and it reports every
 * failure to the user itself. LogStationSetup writes the instrument and reference point positions
 * to the task log, and PowerDownDevice shuts the GPS side down.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using System.Windows.Forms;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Common.Localization;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.FeatureSet;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.Resources.Strings;
    using Brimeto.SCS900.UI;
    using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Builds one report group holding the instrument point, the reference point, the
        /// instrument height and the scale factor, and saves it into a task-log section. The
        /// section's title depends on isStationSetup.
        /// </summary>
        private void LogStationSetup(bool isStationSetup)
        {
            ReportGroupItem item;
            NLLocation instrumentCoords;
            NLLocation refCoords;
            string insHt;
            string refPt;
            // The out values give coordinates for the instrument and the reference point. insHt is
            // shown under the instrument point label and refPt under the reference point label.
            InstrumentsInterface.TheInstruments.GetCurrentStationAndBacksight(out instrumentCoords, out refCoords, out insHt, out refPt);
            IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(isStationSetup ? SCS900Strings.Log_StationSetupFromTs : SCS900Strings.Log_InstrumentSetup, LoggerFlags.CreateSection | LoggerFlags.ClearSection);
            // A CoordinateOrder of 1 lists Northing (y) before Easting (x), and any other value
            // lists Easting first. Northing always uses the Coordinate formatter and Easting the
            // SwappedCoordinate formatter.
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                item = new ReportGroupItem();
                item.AddItem(SCS900Strings.Lbl_InstrumentPt, NLSmartString.FromFixedText(insHt));
                item.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Coordinate).ToString(instrumentCoords.y, false, true));
                item.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SwappedCoordinate).ToString(instrumentCoords.x, false, true));
            }
            else
            {
                item = new ReportGroupItem();
                item.AddItem(SCS900Strings.Lbl_InstrumentPt, NLSmartString.FromFixedText(insHt));
                item.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SwappedCoordinate).ToString(instrumentCoords.x, false, true));
                item.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Coordinate).ToString(instrumentCoords.y, false, true));
            }
            item.AddItem(SCS900Strings.Lbl_Elevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(instrumentCoords.z, false, true));
            // The same order rule is applied again so that the reference point matches the
            // instrument point.
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                item.AddItem(SCS900Strings.Lbl_ReferencePoint, NLSmartString.FromFixedText(refPt));
                item.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Coordinate).ToString(refCoords.y, false, true));
                item.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SwappedCoordinate).ToString(refCoords.x, false, true));
            }
            else
            {
                item.AddItem(SCS900Strings.Lbl_ReferencePoint, NLSmartString.FromFixedText(refPt));
                item.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SwappedCoordinate).ToString(refCoords.x, false, true));
                item.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Coordinate).ToString(refCoords.y, false, true));
            }
            item.AddItem(SCS900Strings.Lbl_Elevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(refCoords.z, false, true));
            item.AddItem(SCS900Strings.Lbl_InstrumentVerticalHeight, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(InstrumentsInterface.TheInstruments.HI, false, true));
            // Both branches log the same GetScaleFactor() value. Only the label changes, saying
            // whether the factor was entered (ApplyScaleFactor true) or computed.
            if (WorkflowArgs.AtmosphericCorrectionsArgs.ApplyScaleFactor.BoolValue)
            {
                item.AddItem(SCS900Strings.Lbl_ScaleFactorEntered, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NormalAngle).ToString(InstrumentsInterface.TheInstruments.GetScaleFactor(), false, false, 6));
            }
            else
            {
                item.AddItem(SCS900Strings.Lbl_ScaleFactorComputed, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NormalAngle).ToString(InstrumentsInterface.TheInstruments.GetScaleFactor(), false, false, 6));
            }
            // The group must be added before Save, or the section is saved without these rows.
            section.AddReportGroupItem(item);
            section.Save();
        }

        /// <summary>
        /// Runs only when no stockpile scan timer exists, a device passes EnsureDeviceConnected,
        /// and the user confirms. It then switches from the current m_measureMode to
        /// vehicle-mounted GPS before running the device setup.
        /// </summary>
        private void OnDynamicTiltTimerTick(object sender, EventArgs e)
        {
            Timer timer = this.m_StockpileScanTimer;
            if (timer == null)
            {
                if (this.EnsureDeviceConnected())
                {
                    if (this.IsUserConfirmVehicleDynamicTilt())
                    {
                        this.SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.MeasureModeGPSVehicleMounted);
                        this.SetUpConnectedDevices();
                    }
                }
            }
        }

        /// <summary>
        /// GPS is checked first, so when both a receiver and an instrument are connected only the
        /// GPS branch runs. When neither is connected, nothing happens.
        /// </summary>
        private void SetUpConnectedDevices()
        {
            if (BaseFieldWorkFeature.IsGPSConnected())
            {
                // An uncalibrated site stops GPS setup with an error before any workflow starts or
                // the antenna height is set.
                if (!Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
                {
                    this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_SiteIsNotCalibrated);
                    return;
                }
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WorkflowGPSVehicleMountWait);
                workflow.Args.SetData(CommonWorkflowArgDefs.ShowAttributeForm, false);
                this.ExecuteWorkflow(workflow);
                // The rover antenna height is set after the wait workflow, from the current pole
                // height and m_measureMode.
                GPSInterface.TheReceivers.SetRoverAntennaHeight(this.GetCurrentPoleHeight(), m_measureMode);
                // If a dynamic tilt switch is in progress, the user is told about the reset and
                // the mode is switched back from vehicle-mounted to base/rover.
                if (this.IsSwitchingVehicleDynamicTiltMode())
                {
                    this.m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeToDynamicTiltReset, MessageBoxType.OK);
                    this.SwitchVehicleDynamicTiltMode(MEASUREMODE.MeasureModeGPSVehicleMounted, MEASUREMODE.MeasureModeBaseRover);
                }
            }
            else if (BaseFieldWorkFeature.IsInstrumentConnected())
            {
                this.ChangeMeasureMode(MEASUREMODE.MeasureModeRobotic);
                // When the station setup is already valid, CompleteSetup is skipped by
                // short-circuit. Otherwise the basic measure workflow runs only if CompleteSetup
                // returns true.
                if ((InstrumentsInterface.TheInstruments.StationSetupValid || this.CompleteSetup()))
                {
                    IWorkflow workflow2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WorkflowBasicMeasure);
                    workflow2.Args.SetData(BasicMeasureWorkflowArgDefs.HidePlan, false);
                    this.ExecuteWorkflow(workflow2);
                    InstrumentsInterface.TheInstruments.SetInstrumentMode(MEASUREMODE.MeasureModeRobotic);
                    this.SetShotEdmMode();
                }
            }
        }

        /// <summary>
        /// Does nothing while a stockpile scan timer exists or when EnsureJobOpen fails. Otherwise
        /// it starts the GPS connection.
        /// </summary>
        private void OnGpsConnectTimerTick(object sender, EventArgs e)
        {
            Timer timer = this.m_StockpileScanTimer;
            if ((timer == null) && this.EnsureJobOpen())
            {
                this.ConnectToGps(true, false);
            }
        }

        /// <summary>
        /// Returns true only when the instrument reports a successful initialization and both
        /// PrepareMeasurement and CompleteSetup succeed. A failed initialization shows an error and
        /// returns false at once.
        /// </summary>
        private bool InitializeTotalStation()
        {
            if (!InstrumentsInterface.TheInstruments.TsInitializationSuccessful())
            {
                this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_UnableToInitializeTS);
                return false;
            }
            bool setupCompleted = false;
            // ignoreTargetLost stays true only while preparation and setup run, and it is cleared
            // before returning on both success and failure.
            this.ignoreTargetLost = true;
            if (this.PrepareMeasurement())
            {
                setupCompleted = this.CompleteSetup();
            }
            this.ignoreTargetLost = false;
            return setupCompleted;
        }

        /// <summary>
        /// The result of InitializeTotalStation is discarded, because that method already reports
        /// its own errors.
        /// </summary>
        private void OnTsConnectTimerTick(object sender, EventArgs e)
        {
            Timer timer = this.m_StockpileScanTimer;
            if ((timer == null) && this.EnsureJobOpen())
            {
                this.InitializeTotalStation();
            }
        }

        /// <summary>
        /// Asks for confirmation. Only on OK does it invalidate the station setup and run the
        /// feature workflow again. m_TSItem is cleared and the status bar rebuilt whatever the user
        /// answers.
        /// </summary>
        private void OnDisconnectTimerTick(object sender, EventArgs e)
        {
            Timer timer = this.m_StockpileScanTimer;
            if (timer == null)
            {
                MessageBoxResultType type = this.m_UIFactory.ShowMessageBox(SCS900Strings.Warning_DisconnectConfirm, MessageBoxType.OKCancel);
                if (type == MessageBoxResultType.Ok)
                {
                    InstrumentsInterface.TheInstruments.InvalidateStationSetup();
                    this.CreateAndRunWorkflow();
                }
                this.m_TSItem = null;
                this.CreateStatusBar();
            }
        }

        /// <summary>
        /// Calls RefreshHAVA only while ConnectedToInstrument is true. Otherwise it does nothing.
        /// </summary>
        private void RefreshHavaWhenDisconnected()
        {
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                InstrumentsInterface.TheInstruments.RefreshHAVA();
            }
        }

        /// <summary>
        /// A GPS receiver on a mobile-network correction first runs the correction-wait workflow
        /// with its UI hidden, then powers down. The method returns true in every case, including
        /// when no GPS is connected.
        /// </summary>
        protected override bool PowerDownDevice()
        {
            if (BaseFieldWorkFeature.IsGPSConnected())
            {
                if (GPSInterface.TheReceivers.CurrentCorrectionType == GPSCorrectionTypes.MobileNetwork)
                {
                    IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WorkflowGenericGPSCorrectionWait);
                    workflow.Args.HideUI = true;
                    workflow.Execute();
                }
                GPSInterface.TheReceivers.PowerDownDevice();
            }
            return true;
        }
        
        /// <summary>
        /// Returns true only when a device is connected and no check below fails. Every false
        /// result shows a message first, so callers simply stop. Because the receiver branch is
        /// taken whenever GPS is connected, the instrument's connection-lost check is skipped in
        /// that case.
        /// </summary>
        protected bool EnsureDeviceConnected()
        {
            if (GPSInterface.TheReceivers.IsReceiverConnected() || InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                if (GPSInterface.TheReceivers.IsReceiverConnected())
                {
                    // With Base Anywhere on a calibrated site, valid bench deltas are required
                    // before measuring.
                    if (GPSInterface.TheReceivers.UsingBaseAnywhere && Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() && !WorkflowArgs.BenchMyRoverArgs.HasValidDeltas())
                    {
                        this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NeedToBenchMyRoverFormat(SCS900Strings.Log_BenchMyRover));
                        return false;
                    }
                    IDeviceData currentPosData;
                    // Only a GPS-type last raw position with m_bValidData false fails here. A
                    // missing position, or one of another type, passes.
                    if (GPSInterface.TheReceivers.GetLastRawPosition(out currentPosData) && (currentPosData != null) && (currentPosData.GetDataType() == DeviceDataType.Gps))
                    {
                        GpsDeviceData gpsPosData = (GpsDeviceData)currentPosData;
                        if (!gpsPosData.GPSData.m_bValidData)
                        {
                            this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostCommunicationToReceiver);
                            return false;
                        }
                    }
                }
                else if (InstrumentsInterface.TheInstruments.IsConnectionLost())
                {
                    // The message depends on whether the instrument is in remote mode, but both
                    // cases return false.
                    if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
                    {
                        this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostConnectionRemote);
                    }
                    else
                    {
                        this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostConnectionWithInstrument);
                    }
                    return false;
                }
            }
            else
            {
                this.m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NeedDeviceConnection);
                // With no device connected, the user is offered a Total Station/GPS menu when TS
                // is supported. Otherwise GPS connection starts directly. Either way the method
                // returns false, so the caller must be triggered again after connecting.
                if (this.m_application.SupportsTS)
                {
                    IGCMenuItem[] menuItems = new IGCMenuItem[2];
                    menuItems[0] = this.m_UIFactory.CreateMenuItem(SCS900Strings.Menu_TotalStation, "TB_TS", 9, new EventHandler(this.OnTSConnect));
                    menuItems[1] = this.m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps, "TB_GPS", 9, new EventHandler(this.OnGPSConnect));
                    this.m_mainForm.DisplayMenu(menuItems, SCS900Strings.Btn_Connect, true);
                    return false;
                }
                this.OnGPSConnect(this, new EventArgs());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Used as a menu handler. It repeats the stockpile scan timer check before delegating to
        /// the GPS connect tick.
        /// </summary>
        protected void OnGPSConnect(object sender, EventArgs e)
        {
            if (this.m_StockpileScanTimer == null)
            {
                this.OnGpsConnectTimerTick(sender, e);
            }
        }

        /// <summary>
        /// The total station counterpart of OnGPSConnect, guarded by the same stockpile scan timer
        /// check.
        /// </summary>
        protected void OnTSConnect(object sender, EventArgs e)
        {
            if (this.m_StockpileScanTimer == null)
            {
                this.OnTsConnectTimerTick(sender, e);
            }
        }
    }
}
