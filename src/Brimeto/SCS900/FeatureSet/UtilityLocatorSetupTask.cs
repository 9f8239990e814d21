using System;
using System.Collections.Generic;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Setup Utility Locator task.
    /// </summary>
    /// <seealso cref="Brimeto.SCS900.Framework.Workflow.WorkflowPanelTask" />
    public class UtilityLocatorSetupTask : WorkflowPanelTask
    {
        /// <summary>
        /// Combo box for the utility locator brand.
        /// </summary>
        private IGCComboBoxControl m_brandListCtrl;

        /// <summary>
        /// Combo box for the Bluetooth device name.
        /// </summary>
        private IGCComboBoxControl m_deviceNameCtrl;

        /// <summary>
        /// Combo box for the depth correction option.
        /// </summary>
        private IGCComboBoxControl m_depthCorrectionCtrl;

        /// <summary>
        /// Compound control holding the status display.
        /// </summary>
        private IGCCompoundControl m_compControl;

        /// <summary>
        /// Button group with the connect and test buttons.
        /// </summary>
        private IGCButtonGroupControl m_buttonGroupCtrl;

        /// <summary>
        /// Left status label.
        /// </summary>
        private IGCStaticTextControl m_leftStatusCtrl;

        /// <summary>
        /// Right status text.
        /// </summary>
        private IGCStaticTextControl m_statusCtrl;

        /// <summary>
        /// Button for adding a Bluetooth device.
        /// </summary>
        private IGCBitmapButtonControl m_bitmapBtnAddItem;

        /// <summary>
        /// Button for adding a COM port.
        /// </summary>
        private IGCBitmapButtonControl m_bitmapBtnCOMAdd;

        /// <summary>
        /// Editable text for the COM port.
        /// </summary>
        private IGCEditableTextControl m_comPortCtrl;

        /// <inheritdoc />
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Txt_UtilityLocatorSetup; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UtilityLocatorSetupTask"/> class.
        /// </summary>
        /// <param name="args">The workflow arguments.</param>
        public UtilityLocatorSetupTask(IWorkflowArgs args) : base(args)
        {
            ShowCancelButton(false);
        }

        /// <inheritdoc />
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // >> Brand Drop Down
            m_brandListCtrl = UIFactory.CreateComboBoxControl();
            m_brandListCtrl.LabelText = SCS900Strings.Lbl_Brand;

            // add supported brands
            m_brandListCtrl.AddItem(NLSmartString.FromFixedText("RD8100"));
            m_brandListCtrl.AddItem(NLSmartString.FromFixedText(XorStringDecoder.Decode("", 59246)));
            m_brandListCtrl.SelectedIndex = WorkflowArgs.UtilityLocatorSetupArgs.LastDeviceBrand.IntValue;

            m_brandListCtrl.OnSelectedItemChanged += new System.EventHandler(m_brandListCtrl_OnSelectedItemChanged);

            panel.AddControl(m_brandListCtrl);

            // >> Device Name
            m_deviceNameCtrl = UIFactory.CreateComboBoxControl();
            m_deviceNameCtrl.LabelText = SCS900Strings.Lbl_DeviceName;

            panel.AddControl(m_deviceNameCtrl);

            m_bitmapBtnAddItem = base.GetUIFactory().CreateBitmapButtonControl(UIBitmapButton.ALL);
            m_deviceNameCtrl.AddBitmapButton(m_bitmapBtnAddItem);
            m_bitmapBtnAddItem.Click += new System.EventHandler(BitmapButtonAddItem_Click);

            //>> COM Port
            m_comPortCtrl = UIFactory.CreateEditableTextControl(true);
            m_comPortCtrl.LabelText = SCS900Strings.Lbl_COMPort;
            m_comPortCtrl.ValueWidthType = UIControlWidthType.Default;
            m_comPortCtrl.ValueText = WorkflowArgs.UtilityLocatorSetupArgs.LastUsedComPort.Value;

            panel.AddControl(m_comPortCtrl);

            m_bitmapBtnCOMAdd = base.GetUIFactory().CreateBitmapButtonControl(UIBitmapButton.Add);
            m_comPortCtrl.AddBitmapButton(m_bitmapBtnCOMAdd);
            m_bitmapBtnCOMAdd.Click += new System.EventHandler(BitmapButtonCOMAdd_Click);

            //>> Apply depth correction
            m_depthCorrectionCtrl = UIFactory.CreateComboBoxControl();
            m_depthCorrectionCtrl.LabelText = SCS900Strings.Lbl_ApplyDepthCorrection;
            m_depthCorrectionCtrl.AddItem(SCS900Strings.Value_Yes);
            m_depthCorrectionCtrl.AddItem(SCS900Strings.Value_No);
            panel.AddControl(m_depthCorrectionCtrl);
            if (WorkflowArgs.UtilityLocatorSetupArgs.ApplyDepth.BoolValue) // true = Yes
            {
                m_depthCorrectionCtrl.SelectedIndex = 0;
            }
            else  // false = No
            {
                m_depthCorrectionCtrl.SelectedIndex = 1;
            }

            m_compControl = UIFactory.CreateCompoundControl();

            // Left status
            m_leftStatusCtrl = UIFactory.CreateStaticTextControl();
            m_leftStatusCtrl.StaticTextLabel = SCS900Strings.Lbl_Status;
            m_compControl.AddLeftControl(m_leftStatusCtrl);

            // Right status
            m_statusCtrl = UIFactory.CreateStaticTextControl();
            m_statusCtrl.StaticText = SCS900Strings.Txt_Disconnected;
            m_compControl.AddRightControl(m_statusCtrl);

            // Add the status display
            panel.AddControl(m_compControl);

            // Connect and test buttons
            m_buttonGroupCtrl = UIFactory.CreateButtonGroupControl();
            m_buttonGroupCtrl.AddButton(SCS900Strings.Btn_Connect, new System.EventHandler(ButtonConnect_Click));
            m_buttonGroupCtrl.AddButton(SCS900Strings.Btn_Test, new System.EventHandler(ButtonTest_Click));

            // verify connection status
            UpdateConnectionStatus();

            panel.AddControl(m_buttonGroupCtrl);

            InitializeList();
            // update the UI controls
            UpdateUIControls();

            return true;
        }

        /// <summary>
        /// Customized event handler for the selection change event of the brand combo box control.
        /// Updates the UI controls.
        /// </summary>
        protected void m_brandListCtrl_OnSelectedItemChanged(object sender, EventArgs e)
        {
            UpdateUIControls();
        }

        /// <summary>
        /// Update the UIControl based on the current selection in the Utility Locator brand combo box
        /// </summary>
        protected void UpdateUIControls()
        {
            switch (m_brandListCtrl.SelectedIndex)
            {
                case 0:
                    // Refresh Device Combo box
                    m_deviceNameCtrl.VisibleInLayout = true;
                    // Refresh Add device button
                    m_bitmapBtnAddItem.VisibleInLayout = true;
                    // Refresh COM port
                    m_comPortCtrl.VisibleInLayout = false;
                    break;
                default:
                    m_deviceNameCtrl.VisibleInLayout = false;
                    // Refresh Add device button
                    m_bitmapBtnAddItem.VisibleInLayout = false;
                    // Refresh COM port
                    m_comPortCtrl.VisibleInLayout = true;
                    break;
            }
            RefreshPanelDisplay();
        }


        /// <summary>
        /// Update the connection status
        /// </summary>
        protected void UpdateConnectionStatus()
        {
            bool bIsConnected = IsConnected();
            if (bIsConnected)
            {
                m_buttonGroupCtrl.ChangeButtonText(0, SCS900Strings.Btn_Disconnect);
                m_statusCtrl.StaticText = SCS900Strings.Txt_Connected;
                m_buttonGroupCtrl.EnableButton(1, true);

                m_deviceNameCtrl.Enabled = false;
                m_bitmapBtnAddItem.Enabled = false;
                m_comPortCtrl.Enabled = false;
                m_brandListCtrl.Enabled = false;
            }
            else
            {
                m_buttonGroupCtrl.EnableButton(1, false);
                m_buttonGroupCtrl.ChangeButtonText(0, SCS900Strings.Btn_Connect);
                m_statusCtrl.StaticText = SCS900Strings.Txt_Disconnected;

                m_deviceNameCtrl.Enabled = true;
                m_bitmapBtnAddItem.Enabled = true;
                m_comPortCtrl.Enabled = true;
                m_brandListCtrl.Enabled = true;
            }
        }

        /// <inheritdoc />
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (m_depthCorrectionCtrl.SelectedIndex == 0)
            {
                SetBoolParamValue(WorkflowArgs.UtilityLocatorSetupArgs.ApplyDepth, true);  // Yes
            }
            else
            {
                SetBoolParamValue(WorkflowArgs.UtilityLocatorSetupArgs.ApplyDepth, false);  // No
            }

            SetIntParamValue(WorkflowArgs.UtilityLocatorSetupArgs.LastDeviceBrand, m_brandListCtrl.SelectedIndex);

            if (m_deviceNameCtrl.VisibleInLayout && (m_deviceNameCtrl.SelectedItem != null))
            {
                SetParamValue(WorkflowArgs.UtilityLocatorSetupArgs.LastDeviceName, m_deviceNameCtrl.SelectedItem.ToSmartString());
            }

            if (m_comPortCtrl.VisibleInLayout)
            {
                if (!IsNumeric(m_comPortCtrl.ValueText.ToString()))
                {
                    errorMsg = SCS900Strings.Err_InvalidNumber;
                    return false;
                }
                SetIntParamValue(WorkflowArgs.UtilityLocatorSetupArgs.LastUsedComPort,
                                Convert.ToInt32(m_comPortCtrl.ValueText.ToString()));
            }

            return true;
        }

        /// <summary>
        /// Checks whether the param value is numeric.
        /// </summary>
        /// <param name="value">value as string.</param>
        /// <returns>True if numeric else false.</returns>
        private bool IsNumeric(string value)
        {
            try
            {
                Convert.ToInt32(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Initializes the Utility Locator list.
        /// </summary>
        protected void InitializeList()
        {
            List<BtDevice> btBeaconList;
            int index = 0;
            int currentIndex = 0;

            m_deviceNameCtrl.RemoveAll();
            btBeaconList = new List<BtDevice>();
            GPSInterface.TheReceivers.LoadBtUtilityLocatorList(ref btBeaconList);

            if (btBeaconList.Count > 0)
            {
                while (index < btBeaconList.Count)
                {
                    m_deviceNameCtrl.AddItem(NLSmartString.FromFixedText(btBeaconList[index].Name));
                    if (WorkflowArgs.UtilityLocatorSetupArgs.LastDeviceName.IsValid
                        && WorkflowArgs.UtilityLocatorSetupArgs.LastDeviceName.StringValue == btBeaconList[index].Name)
                    {
                        currentIndex = index;
                    }
                    index++;
                }

                m_deviceNameCtrl.SelectedIndex = currentIndex;
            }
        }

        /// <summary>
        /// Launches the add utility locator workflow and stores the added device.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args object.</param>
        private void BitmapButtonAddItem_Click(object sender, System.EventArgs e)
        {
            IWorkflow wfBtDevice = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ADD_UTILITY_LOCATOR);

            if (ExecuteWorkflow(wfBtDevice))
            {
                // Save the device name and address to registry
                GPSInterface.TheReceivers.SaveUtilityLocatorToList(WorkflowArgs.ConnectUtilityLocatorArgs.SelectedBtUtilityLocator.StringValue,
                                                                   WorkflowArgs.ConnectUtilityLocatorArgs.SelectedDeviceBtAddress.StringValue);
                InitializeList();
            }
        }

        /// <summary>
        /// Launch add COM Port Workflow
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args object.</param>
        private void BitmapButtonCOMAdd_Click(object sender, System.EventArgs e)
        {
            IWorkflow wfAddComPort = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ADD_COM_PORT);

            ExecuteWorkflow(wfAddComPort);
        }

        /// <summary>
        /// Verifies the device connection is present
        /// </summary>
        private bool IsConnected()
        {
            return ((RadioDetectionHelper.RadioDetection.Listening == true)
                    || GPSInterface.TheReceivers.IsConnectedToUtilityLocator());
        }

        /// <summary>
        /// Connects to or disconnects from the selected device
        /// </summary>
        private void NewConnect()
        {
            ConnectUtilityLocatorCommand commandConnect = null;
            bool bSuccess = false;

            if (m_brandListCtrl.SelectedIndex == 0)
            {
                if (GPSInterface.TheReceivers.IsConnectedToUtilityLocator())
                {
                    DisconnectDevice();
                }
                else
                {
                    if (m_deviceNameCtrl.SelectedItem == null)
                    {
                        ShowErrorMessage(SCS900Strings.Err_NoDeviceAdded);
                        return;
                    }
                    else
                    {
                        bSuccess = true;
                    }
                }
            }
            else
            {
                if (RadioDetectionHelper.RadioDetection.Listening == true)
                {
                    RadioDetectionHelper.RadioDetection.Deactivate();
                }
                else
                {
                    bSuccess = true;
                }
            }

            if (bSuccess == true)
            {
                commandConnect = new ConnectUtilityLocatorCommand(this);

                RunCommandUntilFinish(commandConnect);

                if (commandConnect.IsCancelled || !commandConnect.IsSuccess)
                {
                    return;
                }
            }

            UpdateConnectionStatus();
            RefreshPanelDisplay();
        }

        /// <summary>
        /// Connects to the selected device
        /// </summary>
        /// <returns>Returns whether connection was successful</returns>
        private bool ConnectToDevice(NLManualResetEvent resetEvent)
        {
            ulong deviceAddress;
            List<BtDevice> btDeviceList;

            //search bluetooth device that matches with the selected device name
            String deviceName = m_deviceNameCtrl.SelectedItem.ToString();
            btDeviceList = new List<BtDevice>();
            GPSInterface.TheReceivers.LoadBtUtilityLocatorList(ref btDeviceList);
            deviceAddress = 0;
            int count = 0;
            while (count < btDeviceList.Count)
            {
                if (deviceName == btDeviceList[count].Name)
                {
                    deviceAddress = btDeviceList[count].Address;
                }
                count++;
            }

            return GPSInterface.TheReceivers.ConnectToUtilityLocator(deviceAddress, resetEvent);
        }

        /// <summary>
        /// Disconnects from the existing utility locator device
        /// </summary>
        private void DisconnectDevice()
        {
            GPSInterface.TheReceivers.DisconnectUtilityLocator();
        }

        /// <summary>
        /// Tests the connection by showing the present data
        /// </summary>
        private void TestConnection()
        {
            IWorkflow wfTestConnect = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SHOW_UTILITY_LOCATOR_INFO);
            ExecuteWorkflow(wfTestConnect);
        }

        /// <inheritdoc />
        protected override bool OnAction()
        {
            // Do nothing!
            return true;
        }

        /// <summary>
        /// Event handler for the Connect button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args object.</param>
        private void ButtonConnect_Click(object sender, EventArgs e)
        {
            NewConnect();
        }

        /// <summary>
        /// Event handler for the Test button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args object.</param>
        private void ButtonTest_Click(object sender, System.EventArgs e)
        {
            TestConnection();
        }

        /// <summary>
        /// Async command class for connecting to device
        /// </summary>
        private class ConnectUtilityLocatorCommand : AsynchronousCommand
        {
            /// <summary>
            /// ManualResetEvent to stop the command execution.
            /// </summary>
            private NLManualResetEvent m_eventCancelConnectDevice;

            /// <summary>
            /// The owning setup task.
            /// </summary>
            private UtilityLocatorSetupTask m_UtilityLocatorSetupTask;

            /// <summary>
            /// Message shown when the command finishes.
            /// </summary>
            private NLSmartString m_strReturnInfo;

            /// <summary>
            /// Initializes a new instance of the <see cref="ConnectUtilityLocatorCommand"/> class.
            /// </summary>
            /// <param name="workflow">The owning setup task.</param>
            public ConnectUtilityLocatorCommand(UtilityLocatorSetupTask workflow) : base(workflow)
            {
                m_eventCancelConnectDevice = new NLManualResetEvent(false);
                m_UtilityLocatorSetupTask = workflow;
            }

            /// <inheritdoc />
            public override bool IsCancelEnabled
            {
                get
                {
                    return true;
                }
            }

            /// <inheritdoc />
            protected override bool OnStart()
            {
                UpdateWaitMessageBox(SCS900Strings.Wait_Connecting);
                return true;
            }

            /// <inheritdoc />
            protected override bool OnExecute()
            {
                //reset the event 
                m_eventCancelConnectDevice.Reset();

                if (m_UtilityLocatorSetupTask.m_brandListCtrl.SelectedIndex == 0)
                {
                    // Connect using bluetooth
                    if (m_UtilityLocatorSetupTask.ConnectToDevice(m_eventCancelConnectDevice) == false)
                    {
                        // Failed connecting to utility locator
                        m_strReturnInfo = SCS900Strings.Err_FailedToConnectToUtilityLocator;
                        return false;
                    }

                    m_strReturnInfo = SCS900Strings.Msg_UtilityLocatorPortFormat((NLSmartString)NLSmartString.FromFixedText(Properties.Resources.UTILITY_LOCATOR_DEVICE_PORT_NAME));
                }
                else
                {
                    // Use RadioDetection over the COM port
                    String comPort = m_UtilityLocatorSetupTask.m_comPortCtrl.ValueText.ToString();
                    if (!m_UtilityLocatorSetupTask.IsNumeric(comPort))
                    {
                        m_strReturnInfo = SCS900Strings.Err_InvalidNumber;
                        return false;
                    }

                    String tempComPortName = String.Format(Properties.Resources.UTILITY_LOCATOR_COM_PORT_NAME, comPort);
                    bool isComPortAlreadyOpen = false;

                    if (RadioDetectionHelper.RadioDetection.Initialize(tempComPortName, ref isComPortAlreadyOpen) == false)
                    {
                        if (isComPortAlreadyOpen)
                        {
                            m_strReturnInfo = SCS900Strings.Err_InvalidDataFromPort;
                        }
                        else
                        {
                            m_strReturnInfo = SCS900Strings.Err_FailedOpeningCOMPortFormat((NLSmartString)NLFixedTextSmartString.ConvertFixedText(tempComPortName));
                        }
                        return false;
                    }

                    m_strReturnInfo = SCS900Strings.Msg_UtilityLocatorPortFormat((NLSmartString)NLSmartString.FromFixedText(RadioDetectionHelper.RadioDetection.PortName));
                }
                return true;
            }

            /// <inheritdoc />
            protected override bool OnFinish()
            {
                if (IsCancelled)
                {
                    return false;
                }

                if (IsSuccess)
                {
                    ShowInfoMessage(m_strReturnInfo);
                }
                else
                {
                    // Display the message about failed connect if fails
                    ShowErrorMessage(m_strReturnInfo);
                    return false;
                }
                return true;
            }

            /// <inheritdoc />
            protected override bool OnCancel()
            {
                NLSmartString res = SCS900Strings.Wait_Cancelling;
                UpdateWaitMessageBox(res);

                // notify the task to stop
                m_eventCancelConnectDevice.Set();

                return true;
            }
        }
    }
}
