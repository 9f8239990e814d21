/*
 * Handles the measuring feature's menu actions: running a scan, editing measurement settings,
 * showing the measure-mode menu, switching between walking, standing and vehicle modes, and taking
 * in position updates. Every menu handler first returns at once while m_StockpileScanTimer is
 * non-null, then checks its precondition (open job or connected device). It then runs a workflow
 * through ExecuteWorkflow and continues only when that returns true. A scan, or a settings change
 * that alters values, forces a coverage map recompute and refreshes design elevations. Mode
 * handlers may show a tilt message and call SwitchVehicleDynamicTiltMode before calling
 * ChangeMeasureMode.
 */
using System;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Diagnostics;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Profile;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.ActionLog;
using Brimeto.SCS900.Hardware;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        #region Special Methods for Menu Actions

        /// <summary>
        /// Run on second surface workflow
        /// <para>Condition: Job is opened</para>
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        protected void onSecondSurface(object sender, EventArgs e)
        {
            // A non-null stockpile scan timer blocks this handler, as it blocks the other menu
            // handlers, so menu actions are ignored while that timer exists.
            if (null != m_StockpileScanTimer)
                return;

            if (!EnsureJobOpen())
                return;

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ExecuteScan);

            // When the scan workflow returns false, the map flags and design elevations below are
            // left untouched.
            if (!ExecuteWorkflow(workflow))
                return;
            // Sets the update-elevation flag to true and clears the last computed design name in
            // the coverage map args, which is what forces the recompute mentioned below.
            WorkflowArgsQuickModifier computeMapWF = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ComputeCoverageMapArgs));

            //always re-compute map when executing scan
            computeMapWF.SetBoolValue(MapOptionArgs.CVMap_NeedUpdateElevation, true);
            computeMapWF.SetValue(MapOptionArgs.CVMap_LastComputedDesignName,NLSmartString.Empty);
            // Design elevations are refreshed only after both coverage map values above have been
            // set.
            SCS900ShapeObjectDB.Instance.UpdateDesignElevations();

            // The plan map is reinitialised through the GIS init workflow only while the grid is
            // shown; that workflow's result is not checked.
            if (MapOptionArgs.ShowGrid.BoolValue)
            {
                IWorkflow refreshPlanMapWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_GISInit);
                refreshPlanMapWorkflow.Args.SetData(WorkflowArgKeys.GISMapObject, MapManager.GetPlanMap());
                ExecuteWorkflow(refreshPlanMapWorkflow);
            }
        }

        /// <summary>
        /// Adjusts the design elevation when menu item clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void onMeasureSettings(object sender, EventArgs e)
        {
            if (null != m_StockpileScanTimer)
                return;
            if (!EnsureJobOpen())
                return;
                
                // Snapshot of the current offset, offset type and tolerances, taken before the
                // settings dialog runs, so that a change can be detected afterwards. For a road
                // design the offset and type come from the road settings args, while the
                // tolerances are still read from the measurement settings args.
                double tempsur = 0;
                double tempHigh = MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue;
                double tempLow = MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue;
                int tempType = -1;

                if (SCS900ShapeObjectDB.Instance.IsRoadDesign())
                {
                    tempsur = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                    tempType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
                }
                else
                {
                    tempsur = MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue;
                    tempType = MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue;
                }

                // A road design opens the road settings workflow; any other design opens the
                // general measurement settings workflow.
                IWorkflow wf = SCS900ShapeObjectDB.Instance.IsRoadDesign()?
                    WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_MeasurementSetting_Road) :
                    WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_MeasurementSetting);

                if (!ExecuteWorkflow(wf))
                    return;
                // OnDesignElevationChange runs after every successful settings workflow, whether
                // or not any value changed.
                OnDesignElevationChange();

                // The after-values are read again from the same args the dialog edits, for
                // comparison with the snapshot.
                double temp = SCS900ShapeObjectDB.Instance.IsRoadDesign() ?
                    StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue :
                    MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue;

                int tartype = SCS900ShapeObjectDB.Instance.IsRoadDesign() ?
                    StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue :
                    MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue;

                double tarhigh = SCS900ShapeObjectDB.Instance.IsRoadDesign() ?
                    0 :
                    MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue;

                double tarlow = SCS900ShapeObjectDB.Instance.IsRoadDesign() ?
                    0 :
                    MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue;

                // Uses exact comparison: an offset going from 0.10 to 0.15, or any change in the
                // offset type, triggers the map recompute, while unchanged values skip it
                // entirely.
                if (temp != tempsur || tartype != tempType
                || tarhigh != tempHigh || tarlow != tempLow)
                {
                    // Repeats the scan handler's steps: set the update-elevation flag, clear the
                    // last computed design name, refresh design elevations, and reinitialise the
                    // plan map when the grid is shown.
                    WorkflowArgsQuickModifier computeMapWF = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ComputeCoverageMapArgs));
                    computeMapWF.SetBoolValue(MapOptionArgs.CVMap_NeedUpdateElevation, true);
                    computeMapWF.SetValue(MapOptionArgs.CVMap_LastComputedDesignName, NLSmartString.Empty);
                    SCS900ShapeObjectDB.Instance.UpdateDesignElevations();

                    if (MapOptionArgs.ShowGrid.BoolValue)
                    {
                        IWorkflow refreshPlanMapWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_GISInit);
                        refreshPlanMapWorkflow.Args.SetData(WorkflowArgKeys.GISMapObject, MapManager.GetPlanMap());
                        ExecuteWorkflow(refreshPlanMapWorkflow);
                    }
                }
        }

        /// <summary>
        /// Handles the <see cref="E:PresentChangeMeasureOptions"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void onPresentChangeMeasureOptions(object sender, EventArgs e)
        {
            if (null != m_StockpileScanTimer)
                return;
            // Beyond the scan timer guard, there is no job or device check before the mode menu is
            // shown.
            DisplayMeasureModeMenu();
        }
        #endregion

        #region IFeature Members

        /// <summary>
        /// Handles the event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="Brimeto.SCS900.Framework.Messaging.IGenericArgs"/> instance containing the event data.</param>
        /// <returns></returns>
        public override bool HandleEvent(object sender, IGenericArgs args)
        {
            // POSITION_UPDATE is the only message handled here; every other message falls through
            // to the base class.
            switch (args.MsgID)
            {
                case FEATURE_MSG_ID.POSITION_UPDATE:
                    IPositionUpdateArgs updateArgs = args as IPositionUpdateArgs;

                    // A POSITION_UPDATE message whose args are not IPositionUpdateArgs returns
                    // false without being passed to the base class.
                    if (null == updateArgs)
                        return false;

                    // Returning true after processing means the base class never receives position
                    // updates.
                    ProcessPositionUpdate(updateArgs.Data, updateArgs.LastData, updateArgs.NewLoc);

                    return true;
                    

                default:
                    break;

            }

            return base.HandleEvent(sender, args);
        }
		
        #endregion

        #region Event/Menu Item Handlers

        /// <summary>
        /// Handles the <see cref="E:ChangeToWalking"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void onChangeToWalking(object sender, EventArgs e)
        {
            if (null != m_StockpileScanTimer)
                return;
            if (!EnsureDeviceConnected())
                return;
            // Walking and vehicle modes share the transient workflow and differ only in the
            // MEASUREMODE value they pass.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ExecuteTransient);

            wf.Args.SetData(ARG_KEY.MEASUREMODE, MEASUREMODE.WALKING);

            if (!ExecuteWorkflow(wf))
                return;

            // This runs before ChangeMeasureMode, so m_measureMode still holds the previous mode
            // when it is passed as the mode being switched from.
            if (IsSwitchingVehicleDynamicTiltMode())
            {
                m_UIFactory.ShowMessageBox(Brimeto.SCS900.Resources.SCS900Strings.Info_SwitchOutofDynamicTiltReset, MessageBoxType.Information);
                SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.WALKING);
            }

            // Reached only when the workflow succeeded; the dynamic tilt switch, if any, has
            // already been done.
            ChangeMeasureMode(MEASUREMODE.WALKING);
        }

        /// <summary>
        /// Handles the <see cref="E:ChangeToStanding"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void onChangeToStanding(object sender, EventArgs e)
        {
            if (null != m_StockpileScanTimer)
                return;
            if (!EnsureDeviceConnected())
                return;

            // With a receiver connected, the static workflow runs with the task logger attached.
            // Without one, only the workflow that checks whether static mode can be entered runs.
            // In either case a false result leaves the mode unchanged.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                {
                    IWorkflow wf2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ExecuteStatic);
                    wf2.Args.SetData(ARG_KEY.MEASUREMODE, MEASUREMODE.STATIC);
                    wf2.Args.SetData(ARG_KEY.DBOBJECTLOG, GCDocumentManager.Instance.TaskLogger);
                    if (!ExecuteWorkflow(wf2))
                        return;
                }
            }
            else
            {
                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_CanEnterStaticMode);

                wf.Args.SetData(ARG_KEY.MEASUREMODE, MEASUREMODE.STATIC);

                if (!ExecuteWorkflow(wf))
                    return;
            }

            // As in walking mode, the old mode in m_measureMode is handed over before it is
            // replaced with STATIC.
            if (IsSwitchingVehicleDynamicTiltMode())
            {
                m_UIFactory.ShowMessageBox(Brimeto.SCS900.Resources.SCS900Strings.Info_SwitchOutofDynamicTiltReset, MessageBoxType.Information);
                SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.STATIC);
            }

            ChangeMeasureMode(MEASUREMODE.STATIC);
        }

        /// <summary>
        /// Handles the <see cref="E:ChangeToVehicle"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void onChangeToVehicle(object sender, EventArgs e)
        {
            if (null != m_StockpileScanTimer)
                return;
            if (!EnsureDeviceConnected())
                return;
            // Uses the same transient workflow as walking mode, with VEHICLE set as the measure
            // mode.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ExecuteTransient);

            wf.Args.SetData(ARG_KEY.MEASUREMODE, MEASUREMODE.VEHICLE);

            if (!ExecuteWorkflow(wf))
                return;

            // The tilt check and switch run before m_measureMode is replaced, so
            // SwitchVehicleDynamicTiltMode receives the old mode and VEHICLE.
            if (IsSwitchingVehicleDynamicTiltMode())
            {
                m_UIFactory.ShowMessageBox(Brimeto.SCS900.Resources.SCS900Strings.Info_SwitchOutofDynamicTiltReset, MessageBoxType.Information);
                SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.VEHICLE);
            }
            
            // Only reached after the transient workflow succeeded and any tilt switch has run.
            ChangeMeasureMode(MEASUREMODE.VEHICLE);
        }
        #endregion
    }
}
