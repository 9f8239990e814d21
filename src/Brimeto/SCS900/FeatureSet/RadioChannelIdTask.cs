/*
 * Lets the user choose a radio channel and, for non-OEM setups, a network ID, then writes them to
 * the workflow arguments and the instrument. OnCreatePanel seeds the values from the stored
 * machine control settings, falling back to the last connection settings. When the instrument is
 * not in remote mode, it replaces both with the instrument's own settings. OnValidateData reads
 * the combo boxes back into the fields and arguments, and OnAction sends the fields to the
 * instrument outside remote mode. The two int fields carry the values between these three methods.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Driver.GPS;
    using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

    public class RadioChannelIdTask : WorkflowPanelTask
    {
        protected IGCComboBoxControl m_radioChannelCtrl;
        protected IGCComboBoxControl m_stationAddressCtrl;
        /// <summary>
        /// In OEM setups this value is never read back from the UI, so it keeps whatever
        /// OnCreatePanel set.
        /// </summary>
        private int m_stationAddress;
        private int m_radioChannel;
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Workflow_EditChannel;
            }
        }

        public RadioChannelIdTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            int i;

            if (WorkflowArgs.MachineControlArgs.RadioChannel.IsValid)
            {
                m_radioChannel = WorkflowArgs.MachineControlArgs.RadioChannel.IntValue;
            }
            else
            {
                m_radioChannel = WorkflowArgs.ConnectInstrumentArgs.LastRadioChannel.IntValue;
            }
    
            if(WorkflowArgs.MachineControlArgs.NetworkID.IsValid)
            {
                m_stationAddress = WorkflowArgs.MachineControlArgs.NetworkID.IntValue;                
            }
            else
            {
                m_stationAddress = WorkflowArgs.ConnectInstrumentArgs.LastNetworkID.IntValue;                
            }

            if (!InstrumentsInterface.TheInstruments.IsInRemoteMode())
            {
                 // Outside remote mode, the instrument's current settings take precedence over any
                 // stored argument value.
                 InstrumentsInterface.TheInstruments.GetRadioSettingsOnInst(out m_radioChannel, out m_stationAddress); 
            }           

            m_radioChannelCtrl= UIFactory.CreateComboBoxControl(); 
            m_radioChannelCtrl.LabelText = SCS900Strings.Lbl_RadioChannel;
            // Offers channels 1 to 30 as text items.
            for( i=1;i<=30;i++)
                m_radioChannelCtrl.AddItem(NLSmartString.From(i));
            
            panel.AddControl(m_radioChannelCtrl);
            // Selection goes by the number's text, for example channel 5 selects the item "5".
            m_radioChannelCtrl.SelectedItem = NLSmartString.From(m_radioChannel);    
            m_stationAddressCtrl = UIFactory.CreateComboBoxControl();             
            m_stationAddressCtrl.LabelText = SCS900Strings.Lbl_NetworkID;

            // Offers network IDs 1 to 255.
            for (i = 1; i <= 255; i++)
                m_stationAddressCtrl.AddItem(NLSmartString.From(i));           

            m_stationAddressCtrl.SelectedItem = NLSmartString.From(m_stationAddress);            

            // In remote mode both values are shown read only, which matches OnAction skipping the
            // instrument write in that mode.
            if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
            {
                m_radioChannelCtrl.Enabled = false;
                m_stationAddressCtrl.Enabled = false;
            }
            
            // The network ID control is built in every case but added to the panel only for
            // non-OEM setups.
            if (!WorkflowArgs.MachineControlArgs.IsOEM.BoolValue)
            {
                panel.AddControl(m_stationAddressCtrl);
            }
            
            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Parses the selected text back to a number, for example "12" gives 12.
            m_radioChannel = Convert.ToInt32(m_radioChannelCtrl.SelectedItem.ToString());
            SetIntParamValue(WorkflowArgs.MachineControlArgs.RadioChannel, m_radioChannel);

            // OEM setups leave NetworkID untouched because their network ID control is not shown.
            if (!WorkflowArgs.MachineControlArgs.IsOEM.BoolValue) 
            {
                m_stationAddress = Convert.ToInt32(m_stationAddressCtrl.SelectedItem.ToString());
                SetIntParamValue(WorkflowArgs.MachineControlArgs.NetworkID, m_stationAddress);
            }
            
            return true;
        }

        protected override bool OnAction()
        {
            // Both the instrument settings and the radio connect settings receive the same channel
            // and address pair; in remote mode the instrument is left as it is.
            if (!InstrumentsInterface.TheInstruments.IsInRemoteMode())
            {
                InstrumentsInterface.TheInstruments.SetRadioSettings(m_radioChannel, m_stationAddress);
                InstrumentAPIWrapper.SetRadioConnectSettings(true, m_radioChannel, m_stationAddress);    
            }
            return true;
        }
    }
}
