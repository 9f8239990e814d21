/*
 * Builds and runs a panel for editing a list of radio network machines, each a name paired with a
 * channel number, plus one network ID chosen from a combo box. The list comes from shared workflow
 * data when another panel has already stored it, or otherwise from a comma-separated file in the
 * site folder; it can also be replaced by the channels read from a connected instrument. Edit and
 * Add store the list and the selection in workflow data, set the IsAddOrEdit flag and post an OK
 * event. OnValidateData saves the chosen network ID. When the flag is not set, OnAction writes the
 * list back to the file and sends it to the instrument.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Diagnostic;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    ///
    /// This class builds and manages the Edit Machine List panel. It has the
    /// following buttons and their actions:
    ///
    /// [Edit]:
    /// Opens the panel for editing the selected machine.
    ///
    /// [Add]:
    /// Opens the panel for adding a machine.
    ///
    /// [Get]:
    /// Gets the machine list from the connected instrument. This feature
    /// requires instrument connection.
    ///
    /// [Delete]:
    /// Removes the selected machine from the machine list.
    ///
    /// </summary>
    public class MachineListTask : WorkflowPanelTask
    {
        /// <summary>
        /// Set to true when OnDelete removes a machine.
        /// </summary>
        public bool m_bIsModified;
        private IGCComboBoxControl networkIdComboBox;
        private IGCListViewControl machineListView;
        private IGCButtonGroupControl buttonGroup;
        /// <summary>
        /// The same list instance is stored under ALL_MACHINES by OnEdit and OnAdd, so changes made
        /// on the add or edit panel come back through OnCreatePanel.
        /// </summary>
        private List<RadioNetworkNode> machines;
        private RadioNetworkNode selectedMachine;
        /// <summary>
        /// Starts from the stored NetworkID setting; -1 leaves the combo box with no selection, and
        /// LoadMachineList also yields -1 for a file with no lines.
        /// </summary>
        private int networkId = MachineControlArgs.NetworkID.IntValue;
        /// <summary>
        /// Panel title
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_EditMchineList; }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Interface of args.</param>
        public MachineListTask(IWorkflowArgs args)
            : base(args)
        {
        }
        /// <summary>
        /// Build the panel.
        /// </summary>
        /// <param name="panel">
        /// Parent panel for the UI.
        /// </param>
        /// <param name="UIFactory">
        /// UI factory of current platform able to create UI.
        /// </param>
        /// <returns>
        /// True when the panel has been built.
        /// </returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel,
            IGCUIFactory UIFactory)
        {
            // Null here means no earlier step stored a list, so it is read from the site file;
            // otherwise the stored list is reused with any unsaved changes.
            machines = (List<RadioNetworkNode>)
                GetData(MachineControlArgs.ALL_MACHINES);
            selectedMachine =
                (RadioNetworkNode)GetData(
                MachineControlArgs.SELECTED_MACHINE);
            if (machines == null)
            {
                machines = new List<RadioNetworkNode>();
                LoadMachineList();
            }
            networkIdComboBox = UIFactory.CreateComboBoxControl();
            {
                networkIdComboBox.LabelText =
                    SCS900Strings.Lbl_NetworkID;
                // Offers network IDs 1 through 255 as the combo box items.
                for (int i = 1; i <= 255; i++)
                    networkIdComboBox.AddItem(NLSmartString.From(i));
                if (networkId != -1)
                    networkIdComboBox.SelectedItem = NLSmartString.From(networkId);
                panel.AddControl(networkIdComboBox);
            }
            machineListView = UIFactory.CreateMachineEditListControl();
            // Each row shows the channel and the name, and keeps the node as its tag so handlers
            // can map a row index back to the machine; the previously selected machine is matched
            // with Equals and scrolled into view.
            foreach (RadioNetworkNode machine in machines)
            {
                int itemIndex = machineListView.AddItem(
                    NLSmartString.From(machine.GetNetwork()),
                    NLSmartString.FromFixedText(machine.GetName()));
                machineListView.SetItemTag(itemIndex, machine);
                if ((selectedMachine != null) && (selectedMachine.Equals(machine)))
                {
                    machineListView.SelectItem(itemIndex);
                    machineListView.EnsureVisible(itemIndex);
                }
            }
            panel.AddControl(machineListView);
            buttonGroup = UIFactory.CreateButtonGroupControl();
            // The if has no braces, so only SetButtonGrid(2) depends on WVGA mode; the Edit button
            // on the same line is added in every mode.
            if (base.GetUIFactory().Application.IsWVGAUIMode)
                buttonGroup.SetButtonGrid(2); buttonGroup.AddButton(
                SCS900Strings.Btn_EditPoint, new EventHandler(OnEditClick));
            buttonGroup.AddButton(
                SCS900Strings.Btn_Add, new EventHandler(OnAddClick));
            buttonGroup.AddButton(
                SCS900Strings.Btn_GetMachineList, new EventHandler(OnGetClick));
            buttonGroup.AddButton(
                SCS900Strings.Btn_DeletePoint, new EventHandler(OnDeleteClick));
            panel.AddControl(buttonGroup);
            return true;
        }
        /// <summary>
        /// Check for navigation direction.
        /// When editing machine list, navigate to the add panel.
        /// When finishing machine list, skip on to the next page.
        /// </summary>
        /// <returns>
        /// Return true when a machine is being added or edited.
        /// </returns>
        public bool IsAddOrEdit()
        {
            // Read from a workflow argument that OnEdit and OnAdd set to true before they post the
            // OK event.
            return MachineControlArgs.IsAddOrEdit.BoolValue;
        }
        /// <summary>
        /// Check whether the task is finishing.
        /// </summary>
        /// <returns>
        /// Return true if the task is finishing.
        /// </returns>
        public bool IsFinishing()
        {
            // OnAction saves and sends the list only in this case.
            return !IsAddOrEdit();
        }
        /// <summary>
        /// Handles Edit button click.
        /// </summary>
        protected void OnEdit()
        {
            // Only the first selected row is used; with no selection, selectedMachine keeps its
            // earlier value, which may be null or the one read from workflow data, and the edit
            // still goes ahead.
            List<int> selectedIndices = machineListView.SelectedIndices;
            if (selectedIndices.Count > 0)
            {
                RadioNetworkNode machine =
                    (RadioNetworkNode)
                    machineListView.GetItemTag(selectedIndices[0]);
                selectedMachine = machine;
            }
            // Passes the list and the selection to the next panel through workflow data, then
            // flags add/edit so OnAction skips saving when the OK event is handled.
            SetData(
                MachineControlArgs.ALL_MACHINES, machines);
            SetData(
                MachineControlArgs.SELECTED_MACHINE, selectedMachine);
            SetBoolParamValue(MachineControlArgs.IsAddOrEdit, true);
            PostOKEvent();
        }
        /// <summary>
        /// Handles the Add button click.
        /// </summary>
        protected void OnAdd()
        {
            SetData(MachineControlArgs.ALL_MACHINES, machines);
            // A null selection tells the next panel that a new machine is being added, not an
            // existing one edited.
            SetData(MachineControlArgs.SELECTED_MACHINE, null);
            SetBoolParamValue(MachineControlArgs.IsAddOrEdit, true);
            PostOKEvent();
        }
        /// <summary>
        /// Handles the Get button click.
        /// </summary>
        protected void OnGet()
        {
            // Reading the list needs a live instrument connection; without one an error is shown
            // and nothing changes.
            if (!
                InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                ShowErrorMessage(
                    SCS900Strings.Err_NeedInstrumentConnection);
                return;
            }
            InstrumentAPIWrapper.RADIONETWORKLIST networkList =
                new InstrumentAPIWrapper.RADIONETWORKLIST();
            // The channel array gets 10 slots before the ref call fills it, and the loop below
            // reads iNumOfChannels entries from it.
            networkList.iChannelList = new int[10];
            InstrumentsInterface.TheInstruments.GetRadioNetworkList(
                ref networkList);
            // Replaces the whole current list with the instrument's list, and the instrument's
            // network ID becomes the combo box selection.
            machines.Clear();
            networkId = networkList.iNetworkID;
            networkIdComboBox.SelectedItem = NLSmartString.From(networkId);
            int index = 0;
            while (index < networkList.iNumOfChannels)
            {
                // The instrument gives no names, so each entry gets a placeholder from
                // Txt_UnnamedFormat with its zero-based position; for example, the third channel
                // gets index 2.
                machines.Add(
                    new RadioNetworkNode(
                    SCS900Strings.Txt_UnnamedFormat(NLSmartString.From(index)).ToString(),
                    networkList.iChannelList[index]));
                index++;
            }
            ShowInfoMessage(
                SCS900Strings.Info_NoMchineNames);
            // Rebuilds the rows from the new list in the same way OnCreatePanel does, reselecting
            // the stored machine if an equal one is found.
            machineListView.RemoveAll();
            
            foreach (RadioNetworkNode machine in machines)
            {
                int itemIndex = machineListView.AddItem(
                    NLSmartString.FromFixedText(
                        machine.GetNetwork().ToString()),
                   NLSmartString.FromFixedText(machine.GetName()));
                machineListView.SetItemTag(itemIndex, machine);
                if (
                    (selectedMachine != null) &&
                    (selectedMachine.Equals(machine)))
                {
                    machineListView.SelectItem(itemIndex);
                    machineListView.EnsureVisible(itemIndex);
                }
            }
        }
        /// <summary>
        /// Handles Delete button click.
        /// </summary>
        protected void OnDelete()
        {
            // Only the first selected row is deleted, from both the backing list and the view.
            List<int> selectedIndices = machineListView.SelectedIndices;
            if (selectedIndices.Count > 0)
            {
                RadioNetworkNode machine =
                    (RadioNetworkNode)
                      machineListView.GetItemTag(
                        selectedIndices[0]);
                machines.Remove(machine);
                machineListView.RemoveItem(
                  selectedIndices[0]);
                // Selection moves to the row before the deleted one. Deleting row 3 selects row 2.
                // Deleting row 0 selects the new row 0 if any rows remain, and if none remain
                // nothing is selected.
                int i = selectedIndices[0];
                i--;
                if (i < 0)
                {
                    i = 0;
                }
                if (i < machineListView.GetItemCount())
                {
                    machineListView.SelectItem(i);
                    ((IGCUIControl)machineListView).Focus();
                    ((IGCUIControl)machineListView).Update();
                }
                m_bIsModified = true;
            }
        }
        /// <summary>
        /// Stores the selected network ID.
        /// </summary>
        /// <param name="errorMsg">
        /// Error message to be returned.
        /// </param>
        /// <returns>
        /// Returns false if validation fails.
        /// </returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // The combo box text is parsed as an integer and written to the NetworkID setting, so
            // the next OnCreatePanel selects it again; this method always reports success.
            errorMsg = null;
            networkId = Int32.Parse(networkIdComboBox.SelectedItem.ToString());
            SetIntParamValue(MachineControlArgs.NetworkID, networkId);
            return true;
        }
        /// <summary>
        /// Saves the machine list to the file in the site folder
        /// and sends it to the instrument.
        /// </summary>
        /// <returns>
        /// true if succeeded, false if failed.
        /// </returns>
        protected override bool OnAction()
        {
            InstrumentAPIWrapper.RADIONETWORKLIST machineList =
                new InstrumentAPIWrapper.RADIONETWORKLIST();
            // When the add/edit flag is set, nothing is saved and true is returned so the workflow
            // can move on to the add or edit panel.
            if (IsFinishing())
            {
                // An empty list is rejected, so neither the file nor the instrument receives zero
                // machines.
                if (machines.Count == 0)
                {
                    ShowErrorMessage(
                        SCS900Strings.Err_EmptyMachineList);
                    return false;
                }

                string strMchListFilepath = Path.Combine(
                    SiteSettings.Instance.FilePath,
                    MachineControlArgs.MACHINE_LIST_FILE);
                // Each machine's channel is copied into this 10-slot array at index j, in list
                // order.
                machineList.iChannelList = new int[10];
                // Overwrites the file in ASCII. Each line is name, channel and network ID joined
                // by commas, for example "Dozer,5,12", which matches the field order
                // LoadMachineList reads.
                using (StreamWriter sw = new StreamWriter(
                    strMchListFilepath, false,
                    Encoding.ASCII, 1024))
                {
                    int j = 0;
                    foreach (RadioNetworkNode item in machines)
                    {
                        StringBuilder strWriteLine = new StringBuilder(100);
                        string[] strSet = new string[5];
                        strSet[0] = item.GetName();
                        strSet[1] = Constants.Comma;
                        strSet[2] = item.GetNetwork().ToString();
                        strSet[3] = Constants.Comma;
                        strSet[4] = networkId.ToString();
                        strWriteLine.Append(String.Concat(strSet));
                        sw.WriteLine(strWriteLine);
                        machineList.iChannelList[j++] = item.GetNetwork();
                    }
                }
                // The instrument gets the network ID, the count and the channels only after the
                // file has been written.
                machineList.iNetworkID = networkId;
                machineList.iNumOfChannels = machines.Count;
                InstrumentsInterface.TheInstruments.SetRadioNetworkList(
                    machineList);
            }
            return true;
        }
        /// <summary>
        /// Load machine list from the file in the site folder.
        /// </summary>
        /// <returns>
        /// True if the load was successful.
        /// </returns>
        protected bool LoadMachineList()
        {
            // Holds the network ID from the first line read; it stays -1 if the file has no lines.
            int iNetwork = -1;
            machines.Clear();
            string mchListFilepath =
                    Path.Combine(
                    SiteSettings.Instance.FilePath,
                    MachineControlArgs.MACHINE_LIST_FILE);
            string mch;
            // If the file is missing, the list stays empty and networkId keeps its earlier value;
            // the method returns true in every case that finishes.
            if (File.Exists(mchListFilepath))
            {
                using (StreamReader sr = new StreamReader(
                    mchListFilepath, Encoding.ASCII))
                {
                    int iTmpNetworkID;
                    while (!sr.EndOfStream)
                    {
                        char[] cComma = { ',' };
                        // Field 0 is the name, field 1 the channel and field 2 the network ID, the
                        // same layout OnAction writes.
                        string[] astrStr =
                            sr.ReadLine().Split(cComma);
                        mch =
                                astrStr[0];
                        iTmpNetworkID =
                            Convert.ToInt32(
                            astrStr[2],
                            CultureInfo.InvariantCulture);
                        int machineNetwork = Convert.ToInt32(
                                astrStr[1],
                                CultureInfo.InvariantCulture);
                        // The first line's network ID wins; each later line with a different ID
                        // shows an info message but is still added.
                        if (iNetwork == -1)
                            iNetwork = iTmpNetworkID;
                        if (iNetwork != iTmpNetworkID)
                            ShowInfoMessage(
                                SCS900Strings.Info_DifferentNetworkIdFound);
                        machines.Add(new RadioNetworkNode(mch, machineNetwork));
                    }
                }
                // The file's network ID replaces the stored setting, and it becomes -1 when the
                // file had no lines.
                networkId = iNetwork;
            }
            return true;
        }
        /// <summary>
        /// These event handlers connect the button group's EventHandler callbacks to the protected
        /// action methods above.
        /// </summary>
        private void OnEditClick(object sender, EventArgs e)
        {
            OnEdit();
        }
        private void OnAddClick(object sender, EventArgs e)
        {
            OnAdd();
        }
        private void OnGetClick(object sender, EventArgs e)
        {
            OnGet();
        }
        private void OnDeleteClick(object sender, EventArgs e)
        {
            OnDelete();
        }
    }
}
