/*
 * Builds the total station setup menu and handles several of its entries. Most handlers first
 * return at once while m_StockpileScanTimer is non-null, so no other setup action can start during
 * a stockpile scan. They then check the instrument state (connection, capability, station setup)
 * and, once those checks pass, create a workflow through WorkflowManager and run it with
 * ExecuteWorkflow. StartStockpileScan is the entry that sets m_StockpileScanTimer, and from then
 * on these guarded handlers do nothing until the field is set back to null.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Shapes;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Testing; 
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.Instrument;
using System.Collections.Generic;
using Brimeto.SCS900.ViewModels;

using Settings = Brimeto.SCS900.Data.Settings;

using System.Windows.Forms;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;




namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This feature implements the base class for all measurement and
    /// computation related operations.
    /// </summary>
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Shows the setup menu. Its first item is either Disconnect or Connect, followed by the
        /// shared entries. That gives 8 items for a connected instrument that is not S-series and 9
        /// otherwise, where the extra item is TS calibration wired to StartAutolockMeasure.
        /// </summary>
        protected override void OnTSMenu(object sender, EventArgs e)
        {
            // While a stockpile scan timer exists the menu is not shown at all.
            if (m_StockpileScanTimer != null)
                return;

            // Make sure the total station is initialized.
            if (!InstrumentsInterface.TheInstruments.TsInitializationSuccessful())
            {
                // If total station initialization fails, the error is shown and no menu is built.
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_UnableToInitializeTS);
                return;
            }

            // bring up the setup menu
            List<IGCMenuItem> menuItems = new List<IGCMenuItem>();

            // A connection reported as lost counts as disconnected, so Connect is offered even
            // when ConnectedToInstrument is still true.
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument && !InstrumentsInterface.TheInstruments.IsConnectionLost())
            {
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Btn_Disconnect, scs900Icons.Icon_Disconnect_Instrument, ICON_SIZE.SMALL, OnDisconnectTimerTick));
            }
            else
            {
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Connect, scs900Icons.Icon_Connect_Instrument, ICON_SIZE.SMALL, OnTsConnectTimerTick));
            }

            IGCMenuItem[] menuItems1 = null;
            // Only a connected instrument that is not S-series gets the list without calibration.
            // The else branch also covers the case with no connection at all, so calibration is
            // listed while disconnected.
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument && !InstrumentsInterface.TheInstruments.IsBrimetoSSeriesInstrument())
            {
                menuItems1 = new IGCMenuItem[]
                {
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_StationSetup, scs900Icons.m_station_config, ICON_SIZE.SMALL, OnScanTimerTick),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MachineControl, scs900Icons.m_gps_machine_control, ICON_SIZE.SMALL, OpenMachineControl),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_RecheckSystem, scs900Icons.Icon_CheckMode, ICON_SIZE.SMALL, OnDynamicTiltTimerTick),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Btn_Settings, scs900Icons.m_gps_settings, ICON_SIZE.SMALL, OpenSettings),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_EnterEditControlPoints, scs900Icons.m_edit_point16, ICON_SIZE.SMALL, OnEditControlPoints),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MeasureCtrlPts, scs900Icons.m_quick_survey, ICON_SIZE.SMALL, OnMeasureCtrlPtsMenu),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Workflow_Stockpile_Scanning, scs900Icons.Icon_Stockpile_Scanning2, ICON_SIZE.SMALL, StartStockpileScan)
                };
                menuItems.AddRange(menuItems1);
            }
            else
            {
                // Same entries in the same order as above, plus Menu_TsCalibration after the
                // recheck item.
                menuItems1 = new IGCMenuItem[]
                {
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_StationSetup, scs900Icons.m_station_config, ICON_SIZE.SMALL, OnScanTimerTick) ,
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MachineControl, scs900Icons.m_gps_machine_control, ICON_SIZE.SMALL, OpenMachineControl),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_RecheckSystem, scs900Icons.Icon_CheckMode, ICON_SIZE.SMALL, OnDynamicTiltTimerTick),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_TsCalibration, scs900Icons.m_calibration, ICON_SIZE.SMALL, StartAutolockMeasure),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Btn_Settings, scs900Icons.m_gps_settings, ICON_SIZE.SMALL, OpenSettings),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_EnterEditControlPoints, scs900Icons.m_edit_point16, ICON_SIZE.SMALL, OnEditControlPoints),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MeasureCtrlPts, scs900Icons.m_quick_survey, ICON_SIZE.SMALL, OnMeasureCtrlPtsMenu),
                    m_UIFactory.CreateMenuItem(SCS900Strings.Workflow_Stockpile_Scanning, scs900Icons.Icon_Stockpile_Scanning2, ICON_SIZE.SMALL, StartStockpileScan)
                };
                menuItems.AddRange(menuItems1);
            }

            // The menu is shown under the Menu_Setup title, with the connect or disconnect item at
            // the top.
            m_mainForm.DisplayMenu(menuItems.ToArray(), SCS900Strings.Menu_Setup, true);
        }

        /// <summary>
        /// Offers a two-item measure menu: new control points are wired to OnDynamicTiltTimerTick2
        /// and existing control points to OnControlPointTimerTick.
        /// </summary>
        protected override void OnMeasureCtrlPtsMenu(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
                return;

            IGCMenuItem[] menuItems = new IGCMenuItem[2];
            menuItems[0] = m_UIFactory.CreateMenuItem(Brimeto.SCS900.Resources.SCS900Strings.Menu_NewControlPoints, scs900Icons.m_add_point, ICON_SIZE.SMALL, new EventHandler(OnDynamicTiltTimerTick2));
            menuItems[1] = m_UIFactory.CreateMenuItem(Brimeto.SCS900.Resources.SCS900Strings.Menu_ExistingControlPoints, scs900Icons.Icon_existingControlPoint, ICON_SIZE.SMALL, new EventHandler(OnControlPointTimerTick));

            m_mainForm.DisplayMenu(menuItems, SCS900Strings.Menu_Measure, true);
        }

        /// <summary>
        /// The total station is initialized only when an instrument is connected, and a failed
        /// initialization stops the workflow. Without a connection the machine-control point
        /// workflow still runs, with no initialization.
        /// </summary>
        protected override void machineMeasureupClicked(object sender, EventArgs e)
        {
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                if (!InitializeTotalStation())
                {
                    return;
                }
            }

            ExecuteWorkflow( WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_MEASURE_MACHINECONTROL_POINT) );
        }

        /// <summary>
        /// Opens the point manager restricted to control points, but only when at least one
        /// document is open.
        /// </summary>
        protected virtual void OnEditControlPoints(object sender, EventArgs e)
        {
            // Check the open pro files
            if (m_StockpileScanTimer != null)
                return;

            // With zero open documents the user is told a site must be opened, and no workflow
            // runs.
            if (SCS900ShapeObjectDB.Instance.CountOfDocuments() == 0)
            {
                m_UIFactory.ShowInfoMessage(SCS900Strings.Msg_OpenSiteRequired);
                return;
            }

            IWorkflow _worflow = null;
            // The ControlPointsOnly flag is set on the shared PointManagerWorkflowArgs before the
            // point manager workflow is created and run.
            WorkflowArgsQuickModifier args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(PointManagerWorkflowArgs));
            args.SetBoolValue(PointManagerWorkflowArgs.ControlPointsOnly, true);
            _worflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_FEATURESET_POINT_MANAGER);
            // Map drawing is cancelled before the workflow runs and the map is redrawn once it
            // returns.
            CurrentMapFrame().Map.CancelDrawing();
            ExecuteWorkflow(_worflow);
            // The flag is reset after ExecuteWorkflow returns, so it applies only to this run and
            // is not left set for other point manager uses.
            args.ResetParamValue(PointManagerWorkflowArgs.ControlPointsOnly);

            CurrentMapFrame().Map.Redraw();
        }

        /// <summary>
        /// Opens instrument settings. Unlike the machine control and stockpile entries, it makes no
        /// attempt to connect: a missing connection only shows an error.
        /// </summary>
        private void OpenSettings(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
                return;

            if (!InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NeedInstrumentConnection);
                return;
            }

            // Instruments with their own settings are configured on the instrument
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.ONBOARD_SETTINGS))
            {
                // For instruments with ONBOARD_SETTINGS the user is pointed to the instrument
                // itself, and the settings workflow is not run.
                m_UIFactory.ShowInfoMessage(SCS900Strings.Info_CheckInstrumentSettings);
                return;
            }

            IWorkflow _workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TSIP_INSTRUMENT_SETTINGS);
            ExecuteWorkflow(_workflow);
        }

        /// <summary>
        /// Sets up machine control after checking, in order, the connection, machine-control
        /// support and a valid station setup. Any failed step ends the handler.
        /// </summary>
        private void OpenMachineControl(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
                return;

            // First make sure connected...
            if (!InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                // The error is shown first, and then PrepareMeasurement gets a chance to connect.
                // The handler goes on only if PrepareMeasurement returns true.
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_NeedInstrumentConnection);
                if (!PrepareMeasurement())
                {
                    return;
                }
            }

            // ...and supports machine control...
            if (!InstrumentsInterface.TheInstruments.IsInstrumentMC())
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_TsNotSupportMC);
                return;
            }

            if (!InstrumentsInterface.TheInstruments.StationSetupValid)
            {
                // A station setup that is not valid must be completed through CompleteSetup before
                // the machine-control workflow runs.
                if (!CompleteSetup())
                {
                    return;
                }
            }

            IWorkflow _workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TSIP_SETUP_MACHINE_CONTROL);
            ExecuteWorkflow(_workflow);
        }

        /// <summary>
        /// Starts a stockpile scan after checking the connection, STOCKPILE_SCANN capability,
        /// station setup and device. It may change the measure mode, then creates the refresh timer
        /// that also blocks the other handlers.
        /// </summary>
        private void StartStockpileScan(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
                return;

            // First make sure connected...
            if (!InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                if (!PrepareMeasurement())
                {
                    return;
                }
            }

            // ...and supports stockpile scanning...
            if (!InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.STOCKPILE_SCANN))
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Warning_Not_Support_Stockpile_Scann);
                return;
            }

            if (!InstrumentsInterface.TheInstruments.StationSetupValid)
            {
                if (!CompleteSetup())
                {
                    return;
                }
            }
            // ...and has well-defined device...
            if (!EnsureDeviceConnected())
            {
                return;
            }

            // The current mode is saved before any change so it can be restored if the mode-change
            // workflow fails.
            savedMeasureMode = m_measureMode;
            // In FULLSLOPE or OFFSET mode, only the setup-position-mode workflow runs and the
            // handler returns without starting the timer.
            if (m_measureMode == MEASUREMODE.FULLSLOPE || m_measureMode == MEASUREMODE.OFFSET)
            {
                IWorkflow _workflow2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TSIP_MEASURE_SETUP_POSITION_MODE);
                ExecuteWorkflow(_workflow2);
               return;
            }

            // The stored DR distance range is unusable when either end is missing or the minimum
            // exceeds the maximum (for example min 50, max 20). In that case the mode is forced to
            // FULLSLOPE through the change-measure-mode workflow.
            if (NLConstants.IsMissingValue(TsSetupArgs.LastDrMinDist.DoubleValue) ||
                NLConstants.IsMissingValue(TsSetupArgs.LastDrMaxDist.DoubleValue) ||
                TsSetupArgs.LastDrMinDist.DoubleValue > TsSetupArgs.LastDrMaxDist.DoubleValue)
            {
                // The mode is changed locally first, and the workflow then receives FULLSLOPE as
                // its new mode.
                ChangeMeasureMode(MEASUREMODE.FULLSLOPE);
                IWorkflow _workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TSIP_CHANGE_MEASURE_MODE);
                _workflow.Args.SetData(WorkflowArgs.WorkflowArgs.OUTPUT_NEW_MODE, MEASUREMODE.FULLSLOPE);
                if (!ExecuteWorkflow(_workflow))
                {
                    // If the workflow fails, the saved mode is restored and no scan starts. If it
                    // succeeds, the scan goes ahead in FULLSLOPE.
                    ChangeMeasureMode(savedMeasureMode);
                    return;
                }
            }
           
            // The interval and tick handler are set before Enabled so that every tick reaches
            // OnRefreshRequested. refreshCount starts again from zero for each scan.
            m_StockpileScanTimer = TimerManager.CreateTimer(TimerType.INTERVAL_BASED);
            m_StockpileScanTimer.Interval = 10;
            m_StockpileScanTimer.Tick += new EventHandler(OnRefreshRequested);
            m_StockpileScanTimer.Enabled = true;
            refreshCount = 0;
        }
    }
}
