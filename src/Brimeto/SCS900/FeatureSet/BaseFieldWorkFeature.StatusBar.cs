using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Diagnostics;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.FeatureSet.ViewModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.GPS;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.PluginFramework;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Presentation;
using Brimeto.SCS900.Framework.TFInfrastructure.StatusMonitoring;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowSteps;
using Brimeto.SCS900.Functions;
using Brimeto.SCS900.Localization;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Settings;
using Brimeto.SCS900.Map.CoordinateSystems;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Base class for field work features
    /// </summary>
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
    {
        #region Cogo Settings

        /// <summary>
        /// Starts a workflow with the object selected for cogo, then the design elevation change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RunCogoSettingsWorkflow(object sender, EventArgs e)
        {
            {
                if (m_StockpileScanTimer != null) { return; }
                //If no job is open, open one.
                if (!EnsureJobOpen()) { return; }
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_DESIGN_ELEVATION);
                object selectedBase;
                CogoSettingsArgs.SelectedObjType SelectedObjInCogoSettings = GetSelectedObjForCogo(out selectedBase);
                workflow.Args.SetData(CogoSettingsArgs.SelectedObjKey, SelectedObjInCogoSettings);
                workflow.Args.SetData(RoadBaseView.CurrentBaseView, selectedBase);
                ExecuteWorkflow(workflow);
                OnDesignElevationChange();
            }
        }
        #endregion

        #region Display

        #region Display Helpers

        /// <summary>
        /// Hides the Enter Key
        /// </summary>
        protected void HideEnterKey()
        {
            if (m_enterKey != null)
                m_enterKey.Visible = false;
        }

        /// <summary>
        /// Determines if feature should show Enter Key button
        /// </summary>
        /// <returns></returns>
        protected virtual bool ShouldShowEnteryKey()
        {
            return true;
        }

        /// <summary>
        /// Shows the Enter Key
        /// </summary>
        protected void ShowEnterKey()
        {
            if (!ShouldShowEnteryKey())
            { return; }

            if (m_enterKey != null)
                m_enterKey.Visible = true;
        }
        /// <summary>
        /// Remove all the temporary objects in map db
        /// </summary>
        protected void RemoveTempObjects()
        {
            //Pass to current Feature for handling
            foreach (IGCMapFrame mapFrame in m_mainForm.MapFrames)
            {
                mapFrame.Map.GetTemporaryDB().RemoveAllTempObjects();
            }
        }
        #endregion

        #region Status Bar

        /// <summary>
        /// Status bar update time each 1000 (1s)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnUITimer(object sender, EventArgs e)
        {
            base.OnUITimer(sender, e);
            UpdateStatusControls(sender, e);
        }

        /// <summary>
        /// modified from base to support wan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateStatusControls(object sender, EventArgs e)
        {
            //Battery Icon
            this.UpdateBatteryItem();
            if (m_WanItem == null)
            {
                return;
            }

            if (!BatteryStatusHelper.IsPhoneTurnedOn())
            {
                //set off mode
                m_WanItem.SetSignalStrength(-1);
                return;
            }

            //Update Mobile Network Icon
            StringBuilder builder = new StringBuilder(1024);
            uint mobileBars = 0;
            BatteryStatusHelper.GetPhoneSignal(builder, ref mobileBars);
            m_WanItem.SetSignalStrength((int)mobileBars);

        }
        /// <summary>
        /// Sets up the status bar items, keeping the state of the items that already existed
        /// </summary>
        protected void CreateStatusBar()
        {
            bool bRTGStatusItemExists = false;
            Brimeto.SCS900.Framework.Position.GPSCorrectionTypes gpsCorrectionType = Brimeto.SCS900.Framework.Position.GPSCorrectionTypes.CORRECTION_TYPE_SBAS;
            bool correctionMethodStatus = false;
            uint nGPSNumber = 0;
            Brimeto.SCS900.Framework.Position.GPSConnectionTypes GPSConnection = Brimeto.SCS900.Framework.Position.GPSConnectionTypes.CONNECTION_TYPE_UNKNOWN;
            NLFixedTextSmartString bsHorzPrecision = NLSmartString.Empty;
            NLFixedTextSmartString bsVertPrecision = NLSmartString.Empty;
            Brimeto.SCS900.Framework.Position.rtkSolutionType rtkStatus = Brimeto.SCS900.Framework.Position.rtkSolutionType.None;
            if (m_GpsItem != null)
            {
                bRTGStatusItemExists = true;
                nGPSNumber = m_GpsItem.GetGPSNumber();
                GPSConnection = m_GpsItem.GetGPSConnection();
                gpsCorrectionType = m_GpsItem.GetGPSCorrectionMethod();
                correctionMethodStatus = m_GpsItem.GetCorrectionMethodStatus();
                m_GpsItem.GetPrecision(out bsHorzPrecision, out bsVertPrecision, out rtkStatus);
            }
            bool bTSStatusItemExists = false;
            Brimeto.SCS900.Framework.Position.EDMMODE edmMode = Brimeto.SCS900.Framework.Position.EDMMODE.REFLECTORLESS;
            Brimeto.SCS900.UI.TSStatusMode tsStatusMode = Brimeto.SCS900.UI.TSStatusMode.TSConnecting;
            if (m_TSItem != null)
            {
                bTSStatusItemExists = true;
                edmMode = m_TSItem.GetEDMMode();
                tsStatusMode = m_TSItem.GetStatusMode();
            }
            bool bBatteryStatusItemExists = false;
            int iControllerBattery1Status = -1;
            int iControllerBattery2Status = -1;
            int iDeviceBatteryStatus = -1;
            if (m_BatteryItem != null)
            {
                bBatteryStatusItemExists = true;
                iControllerBattery1Status = m_BatteryItem.GetControllerBattery1Status();
                iControllerBattery2Status = m_BatteryItem.GetControllerBattery2Status();
                iDeviceBatteryStatus = m_BatteryItem.GetDeviceBatteryStatus();
            }
            List<IGCStatusBarItem> statusItems = new List<IGCStatusBarItem>();
            m_mainForm.RemoveStatusBars();

            //ModeStatusItem
            m_ModeItem = m_UIFactory.CreateModeStatusItem(ModeStatusItemClicked);
            m_ModeItem.SetMeasureMode(MEASUREMODE.MODE_SURVEY, true);
            statusItems.Add(m_ModeItem);
            if (IsGPSConnected())
            {

                m_GpsItem = m_UIFactory.CreateGPSStatusItem(GPSStatusItemClicked);
                if (bRTGStatusItemExists)
                {
                    UIFactory.GetActiveForm().BeginInvoke((Action)delegate
                    {
                        m_GpsItem.SetCorrectionMethodOn(gpsCorrectionType, correctionMethodStatus);
                    });
                }
                statusItems.Add(m_GpsItem);
            }
            else if (IsInstrumentConnected())
            {
                m_TSItem = m_UIFactory.CreateTSStatusItem(TSStatusItemClicked);
                if (bTSStatusItemExists)
                {
                    UIFactory.GetActiveForm().BeginInvoke((Action)delegate
                    {
                        m_TSItem.SetStatusMode(tsStatusMode);
                    });
                }
                statusItems.Add(m_TSItem);
            }
            else
            {
                m_NoConnectionItem = m_UIFactory.CreateNoConnectionItem();
                statusItems.Add(m_NoConnectionItem);
            }
            //BatteryStatusItem
            m_BatteryItem = m_UIFactory.CreateBatteryStatusItem(BatteryStatusItemClicked);
            if (bBatteryStatusItemExists)
            {
                UIFactory.GetActiveForm().BeginInvoke((Action)delegate
                {
                    m_BatteryItem.SetControllerBattery1Status(iControllerBattery1Status);
                    m_BatteryItem.SetControllerBattery2Status(iControllerBattery2Status);
                    m_BatteryItem.SetDeviceBatteryStatus(iDeviceBatteryStatus);
                });
            }
            statusItems.Add(m_BatteryItem);

            //RemoteAssistanceStatusItem
            m_RemoteAssistanceItem = m_UIFactory.CreateRemoteAssistanceStatusItem(RemoteAssistanceStatusItemClicked);
            m_RemoteAssistanceItem.SetIsBrimetoAssistantRunning(BrimetoAssistant.IsRunning);
            statusItems.Add(m_RemoteAssistanceItem);
            var overlappingItems = new List<IGCStatusBarItem>();
            var outgoingTransferHandler = m_UIFactory.Application.ServiceContainer.Resolve<IEventServicesClient>();
            if (outgoingTransferHandler != null)
            {
                 m_HeartbeatStatusItem = m_UIFactory.CreateHeartbeatStatusItem(HeartbeatStatusItemClicked);
                 UpdateHeartbeatStatus(outgoingTransferHandler);
                 statusItems.Add(m_HeartbeatStatusItem);
                 overlappingItems.Add(m_HeartbeatStatusItem);
            }

            overlappingItems.Add(m_RemoteAssistanceItem);
            overlappingItems.Add(m_BatteryItem);
            m_StatusbarOverlappingItems = new OverlappingStatusItemsController(overlappingItems.ToArray());

            //Status bar need provide WAN status item when cable internet share connection
            if(UIFactory.GetGUISettings().IsOnCEDevice())
            {
                m_WanItem = m_UIFactory.CreateWANStatusItem(WanStatusItemClicked);
                statusItems.Add(m_WanItem);
            }

            //feature item
            m_featureItem = GetFeatureStatusItem();
            if (m_featureItem != null)
                statusItems.Add(m_featureItem);
            m_featureItem1 = GetFeatureStatusItem1();
            if (m_featureItem1 != null)
                statusItems.Add(m_featureItem1);
            //add the status bar items
            m_mainForm.AddStatusBarItems(statusItems.ToArray());
        }

        private void ApplyEventServiceStatus(IEventServicesClient outgoingTransfer)
        {
            if (m_mainForm.InvokeRequired)
            {
                m_mainForm.Invoke(new Action<IEventServicesClient>(OnEventServicesChanged), outgoingTransfer);
            }
            else
            {
                UpdateHeartbeatStatus(outgoingTransfer);
            }
        }

        private void UpdateHeartbeatStatus(IEventServicesClient outgoingTransfer)
        {
            switch (outgoingTransfer.Status)
            {
                case EventServiceStatuses.Connected:
                    m_HeartbeatStatusItem.SetStatus(HeartbeatUIStatuses.Activated);
                    break;
                case EventServiceStatuses.NotConnected:
                    m_HeartbeatStatusItem.SetStatus(outgoingTransfer.SuccessiveFailedAttemptsCount > 1 ? HeartbeatUIStatuses.Disconnected : HeartbeatUIStatuses.ConnectionProblems);
                    break;
            }
        }
        public void BatteryStatusItemClicked(int iItemNo)
        {
            //when stockpile scan on, don't layout when click the status bar to pan/zoom
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            BatteryStatusHelper.BatteryStatusItemClicked(this, iItemNo);
        }
        public void RemoteAssistanceStatusItemClicked(int itemNo)
        {
            //can not launch BrimetoAssitant here. If send in a message event then
            //MessengerController will pick it up. That way it handles launching
            //BrimetoAssistant and if it is too slow to load then handles that too.
        }

        /// <summary>
        /// Open the transfer center if user clicks on heartbeat indicator
        /// </summary>
        /// <param name="itemNo"></param>
        public void HeartbeatStatusItemClicked(int itemNo)
        {
            RunHeartbeatWorkflow();
        }

        private void RunHeartbeatWorkflow()
        {
            ExecuteWorkflow(WORKFLOW_TYPE.OPEN_TRANSFER_CENTER);
        }

        /// <summary>
        /// Determines if GPS is not connected as well as checks NMEA setting is onboard only
        /// </summary>
        /// <returns></returns>
        protected bool IsInternalGps()
        {
            if (!IsGPSConnected()) { return false; }
            return Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.IsUsingNmea();
        }

        /// <summary>
        /// Called when clicking on the WAN status item
        /// </summary>
        /// <param name="iItemNo"> always 0 </param>
        public void WanStatusItemClicked(int iItemNo)
        {
            //when stockpile scan on, don't layout when click the status bar to pan/zoom
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            //Create a new workflow by its type
            IWorkflow newWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.DETAILED_STATUS);

            List<NLSmartString> AllBatteryText = new List<NLSmartString>();
            List<NLSmartString> DisplayBatteryText = new List<NLSmartString>();
            DisplayBatteryText = BatteryStatusHelper.GetControllerBatteryStatusText();
            foreach (NLSmartString text in DisplayBatteryText)
            {
                if (!string.IsNullOrEmpty(text.ToString()))
                {
                    AllBatteryText.Add(text);
                }
            }
            //if internal gps
            if (IsInternalGps())
            {
                NLSmartString deviceBatteryText = BatteryStatusHelper.GetDeviceBatteryStatusText();
                if (!string.IsNullOrEmpty(deviceBatteryText.ToString()))
                {
                    AllBatteryText.Add(deviceBatteryText);
                }
            }

            NLSmartString wanStatusText = BatteryStatusHelper.GetWanStatus();
            if (!string.IsNullOrEmpty(wanStatusText.ToString()))
            {
                AllBatteryText.Add(wanStatusText);
            }
            newWorkflow.Args.SetData(StatusPresenterForm.BatteryInfo, AllBatteryText);
            ExecuteWorkflow(newWorkflow);
        }

        /// <summary>
        /// Called when clicking the mode status item
        /// </summary>
        /// <param name="iItemNo"></param>
        public virtual void ModeStatusItemClicked(int iItemNo)
        {
            //when stockpile scan on, don't layout when click the status bar to pan/zoom
            if (m_StockpileScanTimer != null)
            {
                return;
            }
        }
        /// <summary>
        /// Called when clicking the new Feature status item #1.  This new status item was added so we can have two at the same
        /// time for the Grade VHA as you can have a design and a stockpile scan going at the same time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void FeatureStatusItemClicked1(object sender, MouseEventArgs e)
        {

        }
        /// <summary>
        /// This is virtual because not all Features utilize this status item
        /// VHA is the only feature so far that has two status items as you can have two scans and potentially a scan and a design.
        /// </summary>
        /// <returns></returns>
        protected virtual IGCStatusBarItem GetFeatureStatusItem1()
        {
            return null;
        }
        #endregion
        #endregion
    }
}
