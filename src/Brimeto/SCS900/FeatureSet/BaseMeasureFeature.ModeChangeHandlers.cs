using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.BaseClasses;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.FeatureSets;
using Brimeto.SCS900.Framework.GlobalEvents;
using Brimeto.SCS900.Framework.Management;
using Brimeto.SCS900.Framework.PositionManagement;
using Brimeto.SCS900.Framework.TargetHeightHandling;
using Brimeto.SCS900.Framework.Tasks;
using Brimeto.SCS900.Framework.Tasks.Construction;
using Brimeto.SCS900.Framework.Types;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowEvents;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Drivers;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.GPS;
using Brimeto.SCS900.Framework.Localization;
using Brimeto.SCS900.UI.Controls;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Utils;
using Brimeto.SCS900.Data.ProData;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

// ReSharper disable once CheckNamespace
namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Base class for all Measure Feature implementations
	/// </summary>
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{
		#region Protected Methods

		#region Event handlers

		/// <summary>
		/// Event handler for UIF_CHANGE_TO_STATIC_MEAS_MODE event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void onChangeToStaticMode(object sender, EventArgs e)
		{
			// nothing to do while stockpile scan is active
			if (m_StockpileScanTimer != null)
			{
				return;
			}

			if (EnsureDeviceConnected())
			{
				// check for dynamic tilt market switch
				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TILT_MARKET_SWITCH);
				workflow.Args.SetData(WorkflowArgNames.TaskLogger, GCDocumentManager.Instance.TaskLogger);
				workflow.Args.SetData(WorkflowArgNames.IsTilt, false);
				if (ExecuteWorkflow(workflow))
				{
					// if switching vehicle dynamic tilt mode consent is given, reset averaging parameters for robotic in dynamic mode
					if (IsSwitchingVehicleDynamicTiltMode())
					{
						m_UIFactory.ShowMessageBox(SCS900Strings.Info_SwitchOutofDynamicTiltReset, MessageBoxType.OK);
						SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.STATIC);
					}

					ChangeMeasureMode(MEASUREMODE.STATIC);
				}
			}
		}

        /// <summary>
		/// Event handler for UIF_CHANGE_TO_DR_AVERAGING_MOD_MEAS_MODE event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void onChangeToDRAveraging(object sender, EventArgs e)
		{
			if (m_StockpileScanTimer != null)
			{
				return;
			}

			if (EnsureDeviceConnected())
			{
				// Remember mode here as it can change in FeatureSetSwitch on other worker thread.
				MEASUREMODE measureMode = m_measureMode;
				ChangeMeasureMode(MEASUREMODE.DRAVERAGING);

				// report end result
				IWorkflow wfResult = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_DR_AVERAGINGMODE_EXECUTER);
				bool result = ExecuteWorkflow(wfResult);
				if (!result)
				{
					ChangeMeasureMode(measureMode);
					return;
				}
				IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_DRAveragingModeSettings, LoggerFlags.DisplayTaskDetails);

				// report DR target height, DR offset and averaging settings
				ReportGroupItem item = new ReportGroupItem(0u,
				                                           (NLSmartString)null,
				                                           (NLSmartString)null);
				item.AddItem(SCS900Strings.Lbl_TargetHeight,
					WorkflowArgs.TsSetupArgs.LastDRTargetHt.Value);
				item.AddItem(SCS900Strings.Lbl_DRTargetOffset,
					WorkflowArgs.TsSetupArgs.LastDRAveragingOffset.Value);

				// MeasurementSets
				item.AddItem(SCS900Strings.Lbl_MeasurementSets,
				             WorkflowArgs.AveragingModeSettingsArgs.
				             	DRAveragingModeMeasurementSets.Value);

				// AngleTolerance setting
				item.AddItem(SCS900Strings.Lbl_AngleTolerance,
				             WorkflowArgs.AveragingModeSettingsArgs.
				             	DRAveragingModeAngleTolerance.
				             	Value);

				// DistanceTolerance setting
				item.AddItem(SCS900Strings.Lbl_DistanceTolerance,
				             WorkflowArgs.AveragingModeSettingsArgs.
				             	DRAveragingModeDistanceTolerance.
				             	ValueWithUnit);

				// Add list into Task section
				section.AddReportGroupItem(item);
				section.Save();

				RefreshHavaWhenDisconnected();
			}
		}

		/// <summary>
		/// Event handler for UIF_CHANGE_TO_NORMAL_MEAS_MODE event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void onChangeToAveraging(object sender, EventArgs e)
		{
			if (m_StockpileScanTimer != null)
			{
				return;
			}

			if (EnsureDeviceConnected())
			{
				// report end result
				IWorkflow wfResult = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_AVERAGINGMODE_EXECUTER);
				bool result = ExecuteWorkflow(wfResult);
				if (!result)
				{
					return;
				}

				IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_AveragingModeSettings, LoggerFlags.DisplayTaskDetails);

				ReportGroupItem item = new ReportGroupItem(0u, (NLSmartString)null, (NLSmartString)null);
				item.AddItem(SCS900Strings.Lbl_MeasurementSets, WorkflowArgs.AveragingModeSettingsArgs.AveragingModeMeasurementSets.Value);
				item.AddItem(SCS900Strings.Lbl_AngleTolerance, WorkflowArgs.AveragingModeSettingsArgs.AveragingModeAngleTolerance.Value);
				item.AddItem(SCS900Strings.Lbl_DistanceTolerance, WorkflowArgs.AveragingModeSettingsArgs.AveragingModeDistanceTolerance.ValueWithUnit);
                item.AddItem(SCS900Strings.Item_UseAutolock, (WorkflowArgs.AveragingModeSettingsArgs.AveragingModeUseAutolock.BoolValue ? SCS900Strings.Btn_Yes : SCS900Strings.Btn_No));
				section.AddReportGroupItem(item);
				section.Save();

				ChangeMeasureMode(MEASUREMODE.AVERAGING);
			}
		}

        /// <summary>
        /// DR Standing event handler
        /// Change mode from previous system orientation to STANDING.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void onChangeToStandingDR(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            if (EnsureDeviceConnected())
            {
                // Remember mode here as it can change in FeatureSetSwitch on other worker thread.
                MEASUREMODE measureMode = m_measureMode;

                ChangeMeasureMode(MEASUREMODE.STANDING_DR);

                IWorkflow workFlowDR = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_DR_ANTENNA);
                workFlowDR.Args.SetData(WorkflowArgNames.MeasMode, MEASUREMODE.STANDING_DR);
                if (ExecuteWorkflow(workFlowDR))
                {
                    RefreshHavaWhenDisconnected();
                }
                else
                {
                    ChangeMeasureMode(measureMode);
                }
            }
        }

        /// <summary>
        /// DR Target event handler
        /// Change mode from previous system orientation to STANDING_TARGET.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void onChangeToDRTarget(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            if (EnsureDeviceConnected())
            {
                // Remember mode here as it can change in FeatureSetSwitch on other worker thread.
                MEASUREMODE measureMode = m_measureMode;

                ChangeMeasureMode(MEASUREMODE.STANDING_TARGET);
                IWorkflow workFlowDR = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_DR_ANTENNA);
                workFlowDR.Args.SetData(WorkflowArgNames.MeasMode, MEASUREMODE.STANDING_TARGET);

                if (ExecuteWorkflow(workFlowDR))
                {
                    // out put DR target height and target offset setting into task sequence
                    IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(
                        SCS900Strings.Workflow_DrTargetSettings, LoggerFlags.DisplayTaskDetails);

                    // report DR target height setting
                    ReportGroupItem item = new ReportGroupItem(0u,
                                                                         (NLSmartString)null,
                                                                         (NLSmartString)null);

                    item.AddItem(SCS900Strings.Lbl_TargetHeight,
                        WorkflowArgs.TsSetupArgs.LastDRTargetHt.Value);

                    // report DR offset setting
                    item.AddItem(SCS900Strings.Lbl_DRTargetOffset,
                                 WorkflowArgs.TsSetupArgs.LastDrOffset.Value);
                    section.AddReportGroupItem(item);

                    section.Save();
                    RefreshHavaWhenDisconnected();
                }
                else
                {
                    ChangeMeasureMode(measureMode);
                }
            }
        }

		/// <summary>
		/// Event handler for UIF_CHANGE_TO_SCANNING_MODE event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void onChangeToScanning(object sender, EventArgs e)
		{
			// nothing to do while stockpile scan is active
			if (m_StockpileScanTimer != null)
			{
				return;
			}
			if (EnsureDeviceConnected())
			{
				// Remember mode here as it can change in FeatureSetSwitch on other worker thread.
				MEASUREMODE measureMode = m_measureMode;

				ChangeMeasureMode(MEASUREMODE.ROBOTIC);

				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_DR_ANTENNA);
				workflow.Args.SetData(WorkflowArgNames.MeasMode, MEASUREMODE.ROBOTIC);
				if (ExecuteWorkflow(workflow))
				{
					RefreshHavaWhenDisconnected();
				}
				else
				{
					ChangeMeasureMode(measureMode);
				}
			}
		}

		/// <summary>
        /// Event handler for UIF_EZLEVEL event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void onChangeToEZLevel(object sender, EventArgs e)
		{
			if (m_StockpileScanTimer != null)
			{
				return;
			}

			if (EnsureDeviceConnected())
			{
				IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_EZLEVEL);
				workflow.Args.SetData(WorkflowArgNames.MeasMode, m_measureMode);
				if (!ExecuteWorkflow(workflow))
				{
					return;
				}
			}
            else
            {
                return;
            }

            // Instrument set back to last measure mode. So there is no need to set measure mode.
            RefreshHavaWhenDisconnected();
		}

		#endregion

		#endregion
	}
}
