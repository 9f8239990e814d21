/*
 * Keeps a total station status bar item in a workflow in step with the instrument state. Setup
 * asks the workflow's UI factory for the item, wiring its clicks to TSStatusItemClicked, and adds
 * it to the workflow. SubscribeEvents(true) then hooks eight instrument events whose handlers all
 * repaint the item through UpdateTSStatus, and SubscribeEvents(false) undoes this. Calls must go
 * Setup, SubscribeEvents(true), SubscribeEvents(false), Cleanup, since both branches of
 * SubscribeEvents use m_TsItem with no null check.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class TSStatusHelper : IWorkflowStatusItem
    {
        /// <summary>
        /// Optional callback given the clicked item number; while it is null, clicks on a connected
        /// instrument do nothing.
        /// </summary>
        public Action<int> ClickItem;
        protected PanelBasedWorkflow m_Workflow;
        /// <summary>
        /// Null until Setup and again after Cleanup; the update path checks for null,
        /// SubscribeEvents does not.
        /// </summary>
        public IGCStatusBarTSItem m_TsItem;

        public TSStatusHelper(PanelBasedWorkflow workflow)
        {
            m_Workflow = workflow;
        }

        public void Setup()
        {            
            // Passing TSStatusItemClicked as the click handler makes every click on the item go
            // through the lost-connection check.
            m_TsItem = m_Workflow.GetUIFactory().CreateTSStatusItem(TSStatusItemClicked);
            m_Workflow.AddStatusItem(m_TsItem);
        }

        public void Cleanup()
        {
            // Disposing only when set lets Cleanup run before Setup or twice without failing.
            if (m_TsItem != null)
            {
                m_TsItem.Dispose();                
            }
            m_TsItem = null;
        }

        public void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                InstrumentsInterface.TheInstruments.NewLaserPointerState += new InstrumentsInterface.NewLaserPointerStateDelegate(TheInstruments_NewLaserPointerState);
                InstrumentsInterface.TheInstruments.NewTargetMode += new InstrumentsInterface.NewTargetModeDelegate(TheInstruments_NewTargetMode);
                InstrumentsInterface.TheInstruments.NewAutoLockState += new InstrumentsInterface.NewAutoLockStateDelegate(TheInstruments_NewAutoLockState);
                InstrumentsInterface.TheInstruments.NewEdmMode += new InstrumentsInterface.NewEdmModeDelegate(TheInstruments_NewEdmMode);
                InstrumentsInterface.TheInstruments.NewPrismLockedState += new InstrumentConnection.NewOnOffEventHandler(TheInstruments_NewPrismLockedState);
                InstrumentsInterface.TheInstruments.NewInstrumentConnectionState += new InstrumentsInterface.InstrumentConnectionStateHandler(TheInstruments_NewConnectionState);
                InstrumentsInterface.TheInstruments.NewInstrumentConnectionFound += new InstrumentsInterface.InstrumentConnectionEventHandler(TheInstruments_NewConnectionFound);
                InstrumentsInterface.TheInstruments.NewTrackLight += new InstrumentsInterface.NewTrackLightDelegate(TheInstruments_NewTrackLight);

                // Registers the same refresh the event handlers use as the item's update action.
                m_TsItem.SetUpdateAction(UpdateTSStatusItem); 
            }
            else
            {
                // The update action is cleared first, so the item stops calling back into this
                // helper before the instrument handlers are removed.
                m_TsItem.SetUpdateAction(null);

                // Each removal builds a new delegate over the same method and instance, and
                // delegate equality makes it remove the one added above; the order of removals
                // need not match the order of additions.
                InstrumentsInterface.TheInstruments.NewAutoLockState -= new InstrumentsInterface.NewAutoLockStateDelegate(TheInstruments_NewAutoLockState);
                InstrumentsInterface.TheInstruments.NewInstrumentConnectionFound -= new InstrumentsInterface.InstrumentConnectionEventHandler(TheInstruments_NewConnectionFound);
                InstrumentsInterface.TheInstruments.NewLaserPointerState -= new InstrumentsInterface.NewLaserPointerStateDelegate(TheInstruments_NewLaserPointerState);
                InstrumentsInterface.TheInstruments.NewTrackLight -= new InstrumentsInterface.NewTrackLightDelegate(TheInstruments_NewTrackLight);
                InstrumentsInterface.TheInstruments.NewTargetMode -= new InstrumentsInterface.NewTargetModeDelegate(TheInstruments_NewTargetMode);
                InstrumentsInterface.TheInstruments.NewInstrumentConnectionState -= new InstrumentsInterface.InstrumentConnectionStateHandler(TheInstruments_NewConnectionState);
                InstrumentsInterface.TheInstruments.NewEdmMode -= new InstrumentsInterface.NewEdmModeDelegate(TheInstruments_NewEdmMode);
                InstrumentsInterface.TheInstruments.NewPrismLockedState -= new InstrumentConnection.NewOnOffEventHandler(TheInstruments_NewPrismLockedState);
            }
        }

        /// <summary>
        /// All eight handlers ignore their event arguments and re-read the whole state, so any
        /// single change repaints both the status mode and the EDM mode.
        /// </summary>
        protected void TheInstruments_NewLaserPointerState(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg NewOnOffArgs)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewEdmMode(object sender, InstrumentsInterface.NewEdmModeEventArgs NewEdmModeArgs)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewTrackLight(object sender, InstrumentsInterface.NewTrackLightEventArgs NewTrackLightArgs)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewPrismLockedState(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg e)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewAutoLockState(object sender, Driver.Instrument.InstrumentConnection.OnOffEventsArg e)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewTargetMode(object sender, InstrumentsInterface.NewTargetModeEventArgs NewTargetModeArgs)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewConnectionState(object sender, InstrumentsInterface.InstrumentConnectionStateEventArgs e)
        {
            UpdateTSStatusItem();
        }

        protected void TheInstruments_NewConnectionFound(object sender, InstrumentsInterface.InstrumentConnectionEventArgs e)
        {
            UpdateTSStatusItem();
        }

        protected void UpdateTSStatusItem()
        {
            // Skips the refresh when no item exists, such as after Cleanup.
            if (m_TsItem != null)
            {
                UpdateTSStatus(m_TsItem);
            }
        }

        protected void TSStatusItemClicked(int iItemNo)
        {
            // With the connection lost, the click is not forwarded; an error is shown instead,
            // using the remote-specific message when the instrument is in remote mode.
            if (InstrumentsInterface.TheInstruments.IsConnectionLost())
            {
                if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
                {
                    m_Workflow.GetUIFactory().ShowErrorMessage(SCS900Strings.Err_LostConnectionRemote);
                }
                else
                {
                    m_Workflow.GetUIFactory().ShowErrorMessage(SCS900Strings.Err_LostConnectionWithInstrument);
                }
            }
            else if (ClickItem != null)
            {
                ClickItem(iItemNo);
            }
        }

        /// <summary>
        /// Static so any TS item can be refreshed; it pulls the status mode and the shot EDM mode
        /// from the shared instrument interface rather than from event data.
        /// </summary>
        public static void UpdateTSStatus(IGCStatusBarTSItem tsItem)
        {
            tsItem.SetStatusMode(InstrumentsInterface.TheInstruments.GetTsStatusMode());
            InstrumentsInterface.EdmModes edmMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
            // Only edmStandard maps to MODE_STANDARD; every other EDM mode shows as MODE_TRACKING.
            tsItem.SetEDMMode(edmMode == InstrumentsInterface.EdmModes.edmStandard ? EDMMODE.MODE_STANDARD : EDMMODE.MODE_TRACKING);
        }
    }
}
