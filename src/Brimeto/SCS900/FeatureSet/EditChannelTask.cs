/*
 * Lets the user add a radio network node or edit one, setting a machine name and a radio channel
 * from 31 to 60, and keeps each channel unique across the node list. OnCreatePanel reads the full
 * node list and the selected node from workflow data, builds a name field and a channel combo box,
 * and preselects either the node's own channel or the lowest free one. OnValidateData rejects a
 * channel that another node holds and moves the combo to the next free channel; otherwise it
 * replaces the edited node in its old position or appends a new node. OnAction stores the
 * resulting list back into workflow data.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Position;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet {
    public class EditChannelTask : WorkflowPanelTask
    {
        // internal list
        List<RadioNetworkNode> mm_ordered_all_rn_list = new List<RadioNetworkNode>();
        /// <summary>
        /// Node being edited, or null when a new node is being added; it is matched against list
        /// entries by reference.
        /// </summary>
        private RadioNetworkNode m_edit_rn;
        // controls
        protected IGCEditableTextControl m_machineNameCtrl;
        protected IGCComboBoxControl m_radioChannelCtrl;

        public EditChannelTask(IWorkflowArgs args)
            : base(args) {
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_EditChannel; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory) {
            // This list is changed in OnValidateData and written back under the same key in
            // OnAction.
            mm_ordered_all_rn_list = (List<RadioNetworkNode>)GetData(WorkflowArgs.MachineControlArgs.ALL_MACHINES);
            m_edit_rn = (RadioNetworkNode)GetData(WorkflowArgs.MachineControlArgs.SELECTED_MACHINE);

            SetBoolParamValue(WorkflowArgs.MachineControlArgs.IsAddOrEdit, false);

            #region UI Setup

            m_machineNameCtrl = UIFactory.CreateEditableTextControl();
            m_machineNameCtrl.LabelText = SCS900Strings.Lbl_MachineName;
            m_machineNameCtrl.ValueWidthType = UIControlWidthType.Full;
            panel.AddControl(m_machineNameCtrl);

            m_radioChannelCtrl = UIFactory.CreateComboBoxControl();
            m_radioChannelCtrl.LabelText = SCS900Strings.Lbl_RadioChannel;
            m_radioChannelCtrl.WidthType = UIControlWidthType.Full;
            panel.AddControl(m_radioChannelCtrl);
            //max channel
            for (int i = 31; i <= 60; ++i) {
                // Adds 30 entries, the channels 31 through 60 inclusive, as decimal text.
                m_radioChannelCtrl.AddItem(NLSmartString.From(i));
            }
            // For a new node the default is the lowest channel no listed node uses; for example,
            // with nodes on 31 and 32 it selects 33.
            m_radioChannelCtrl.SelectedItem = NLSmartString.From(GetNextAvailableChannel());

            if (m_edit_rn != null) {
                m_machineNameCtrl.ValueText = NLSmartString.FromFixedText(m_edit_rn.GetName());
                // When editing, the node's current channel replaces the default chosen above.
                m_radioChannelCtrl.SelectedItem = NLSmartString.From(m_edit_rn.GetNetwork());
            }

            #endregion

            return true;
        }

        #region This method is used to find an unused network/channel
        // This method will return a new number if this number is already been used.
        // This method will return -1 if all channels have been used.
        protected int GetNextAvailableChannel() {
            // Tries each channel from 31 upward against every node, so the work is at most 30
            // times the list size; the edited node is included, so its own channel counts as used.
            int i = 31;
            while (i <= 60) { // since 60 is the maximum channel
                bool isNumberUsed = false;
                foreach (var rn in mm_ordered_all_rn_list) {
                    if (i == rn.GetNetwork()) {
                        isNumberUsed = true;
                        break;
                    }
                }
                // if this number is unused, return this number
                // otherwise, continue
                if (!isNumberUsed) {
                    return i;
                }
                ++i;
            }
            return -1;
        }
        #endregion This method is used to find an unused network/channel

        protected override bool OnValidateData(out NLSmartString errorMsg) {
            // Combo items are decimal channel numbers, so parsing the selected text gives back the
            // channel.
            int networkSelected = Convert.ToInt32(m_radioChannelCtrl.SelectedItem.ToString());
            // An existing node whose channel and name are both unchanged skips all checks and list
            // changes; a new node is always checked.
            if ((m_edit_rn == null) || (m_edit_rn.GetNetwork() != networkSelected) || (m_machineNameCtrl.ValueText.ToString() != m_edit_rn.GetName())) {
                #region Validation Checks
                int suggestedRC = 0;
                foreach (RadioNetworkNode rn in mm_ordered_all_rn_list) {
                    // The edited node may keep its own channel, so it is skipped by reference.
                    if (m_edit_rn == rn) {
                        continue;
                    }
                    if (networkSelected == rn.GetNetwork()) {
                        // The suggestion ignores the user's choice and is always the lowest free
                        // channel overall.
                        suggestedRC = GetNextAvailableChannel();
                        // if cannot find a unused one, show another message
                        if (suggestedRC == -1) {
                            errorMsg = SCS900Strings.Err_ChannelInUse_NotAvailable;
                            return false;
                        }
                        errorMsg = SCS900Strings.Err_ChannelInUse_NextFormat(NLSmartString.From(suggestedRC));
                        networkSelected = suggestedRC;
                        // Selects the suggestion so that confirming again passes; for example,
                        // choosing 31 while 31 and 32 are taken reports 33 and selects it.
                        m_radioChannelCtrl.SelectedItem = NLSmartString.From(networkSelected);
                        return false;
                    }
                } // end for
                #endregion Validation Checks
            
                // and the machine list will be actually updated in action bracket
                RadioNetworkNode new_rn = new RadioNetworkNode(m_machineNameCtrl.ValueText.ToString(), Convert.ToInt32(m_radioChannelCtrl.SelectedItem.ToString()));
                if (m_edit_rn != null) {
                    // The index is taken before removal so the replacement keeps its place;
                    // editing index 1 of 3 leaves a count of 2 and inserts at 1, while index 2
                    // equals the new count and is appended.
                    int insert_pos = mm_ordered_all_rn_list.FindIndex(ee => ee == m_edit_rn);
                    mm_ordered_all_rn_list.Remove(m_edit_rn);

                    if (insert_pos < mm_ordered_all_rn_list.Count) {
                        mm_ordered_all_rn_list.Insert(insert_pos, new_rn);
                    } else {
                        mm_ordered_all_rn_list.Add(new_rn);
                    }
                } else {
                        mm_ordered_all_rn_list.Add(new_rn);
                }


            } // end if

            errorMsg = null;
            return true;
        }

        protected override bool OnAction() {
            // set the flag indicating the list was modified and should be saved
            SetData(WorkflowArgs.MachineControlArgs.IS_MODIFIED, true);

            SetData(WorkflowArgs.MachineControlArgs.ALL_MACHINES, mm_ordered_all_rn_list);

            #region Warn if the list is larger than maximum
            // This is only a notice; a list with more than 10 nodes is still stored and the action
            // still succeeds.
            if (mm_ordered_all_rn_list.Count > 10) {
                ShowInfoMessage(SCS900Strings.Info_NetworkList_TooLong);
            }
            #endregion Warn if the list is larger than maximum


            return true;
        }
    }
}
