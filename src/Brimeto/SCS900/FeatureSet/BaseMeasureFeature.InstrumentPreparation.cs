using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Brimeto.SCS900.Common;
using Brimeto.SCS900.DataModel.DataRecords;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.CommandManagement;
using Brimeto.SCS900.Driver.CommandManagement.BrimetoMethods;
using Brimeto.SCS900.GeographicInformation;
using Brimeto.SCS900.GeographicInformation.Mapping;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Settings.ApplicationSettings;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Events;
using Brimeto.SCS900.Framework.LayoutEngine;
using FSLayout = Brimeto.SCS900.Framework.LayoutEngine.FeatureSetLayoutEngine;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UI.Behaviors;
using Brimeto.SCS900.Utilities;
using Brimeto.SCS900.WinFormControl.Common.CustomToolStripWindow.Toolbar;
using ForeEffect = Brimeto.SCS900.Utilities.ForegroundFormEffects;
using Brimeto.SCS900.Data.DataManagement.GeodeticCalculations;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        #region "Private / Protected Methods"

        #region "Private / Protected - Data Members"

        #region "private bool PrepareMeasurement() "
        private bool PrepareMeasurement()
        {
            /// if gps is connected then give user a prompt asking if user wants to switch to TS.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                // If a GPS receiver is connected then ask the user if they want to switch to instrument mode.
                MessageBoxResultType response = m_UIFactory.ShowMessageBox(SCS900Strings.Msg_UsingGpsSwitchToTsQuery
                    , MessageBoxType.YesNo);
                if (response == MessageBoxResultType.Yes)
                {
                    ResetMeasurementState();
                }
                else
                {
                    return false;// user does not want to switch from GPS to TS for this session
                }
            }

            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                // Check if we have lost the connection
                if (InstrumentsInterface.TheInstruments.IsConnectionLost())
                {
                    // We have lost connection.
                    DisconnectInstrument(true);
                }
                else if (m_UIFactory.ShowMessageBox(SCS900Strings.Msg_StopTsConnectionToReconnect, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                {
                    // User said yes - destroy and reconnect.
                    InstrumentsInterface.TheInstruments.InvalidateStationSetup();
                    DisconnectInstrument(false);
                }
                else
                {
                    // User does not want to reconnect at this stage.
                    return false;
                }
            }

            // Connect now.
            IWorkflow gotoTSWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TsConnectionWorkflow);
            // pass in the TaskLogger
            gotoTSWorkflow.Args.SetData(WorkflowArgs.WorkflowArgNames.TS_LOGGER, GCDocumentManager.Instance.TaskLogger);
            if (!this.ExecuteWorkflow(gotoTSWorkflow))
            {
                return false;   // Note return value indicates user cancellation. Need to exit now.
            }

            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.AutomaticTraining))
            {
                this.ExecuteWorkflow(WORKFLOW_TYPE.AutomaticTraining);
            }

            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.AtmoPPMCorrection))
            {
                if (AtmosphericCorrectionsArgs.ShowCorrectionsAtStartup.BoolValue)
                {
                    IWorkflow atmoCorrectionWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.AtmosphericCorrectionsWorkflow);
                    atmoCorrectionWorkflow.Args.SetData(AtmosphericCorrectionsArgs.FirstRun, (Action)(() => ResetMeasureModeState()));

                    // Return value is not used here.
                    ExecuteWorkflow(atmoCorrectionWorkflow);
                    atmoCorrectionWorkflow.Args.SetData(AtmosphericCorrectionsArgs.FirstRun, null);
                }
                else
                {
                    ResetMeasureModeState();
                }
            }
            else
            {
                RefreshHavaWhenDisconnected();

                // set a flag to indicate that we are in instrument mode
                PerformTsModeSetupAndUpdateUI();
                drawOperations.GpsMode = false;
            }

            // ES_CONTINUOUS | ES_AWAYMODE_REQUIRED | ES_DISPLAY_REQUIRED | ES_SYSTEM_REQUIRED
            InstrumentsInterface.SetThreadExecutionState(0x80000043u);

            // got here means we should be all good.
            return true;
        }
        #endregion

        #region "private void OnScanTimerTick()"
        /// <summary>
        /// Prepares the measurement and completes the setup whenever the scan timer triggers.
        /// </summary>
        private void OnScanTimerTick(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
                return;
            if (EnsureJobOpen() == false)
                return;
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument == false)
            {
                if (PrepareMeasurement() == false)
                    return;
            }

            WorkflowArgsQuickModifier modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(TsSetupArgs));
            modifier.SetBoolValue(TsSetupArgs.LastZoomExtent, false);

            CompleteSetup();
        }
        #endregion

        #region private bool CompleteSetup() 
        private bool CompleteSetup()
        {
            ignoreTargetLost = true;

            bool result = RunStationSetup();

            ignoreTargetLost = false;

            return result;
        }
        #endregion
        #endregion // "Private / Protected - Data Members"

        #region "Private / Protected -  Command Workflows"

        #region " private List<IWorkflowStatusItem> BuildStatusItems() "
        /// <summary>
        /// Builds the status items for the TS toolbar.
        /// </summary>
        private List<IWorkflowStatusItem> BuildStatusItems(PanelBasedWorkflow myWorkflow)
        {
            List<IWorkflowStatusItem> itemList = new List<IWorkflowStatusItem>();

            // Setup
            TSStatusHelper setup = new TSStatusHelper(myWorkflow);
            setup.ClickItem = LaunchWorkflow54;

            itemList.Add(setup);

            return itemList;
        }
        #endregion

        #endregion

        #endregion
    }
}
