/*
 * Adds a site calibration point through three linked tasks: selecting the point, choosing static
 * mode settings, then taking a static measurement, which is the final task. All three are grouped
 * into one wizard under the site calibration title. The status bar shows GPS status and battery
 * state.
 */
using System.Collections.Generic;

using Brimeto.SCS900.Workflow;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class SiteCalibrationAddPointWorkflow : FeaturePanelBasedWorkflow
    {
        public override Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Lbl_Point); }
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }

        public SiteCalibrationAddPointWorkflow(IWorkflowArgs args) : base(args)
        {
            StaticModeSettingsTask SettingsTask;
            StaticMeasurementTask RMSPointTask;

            PointSelectionTask editPointTask = new PointSelectionTask(Args);
            AddInitialTask(editPointTask);

            SettingsTask = new StaticModeSettingsTask(Args);
            // Links make the settings task follow point selection, and the measurement task follow
            // the settings task.
            AddTaskLink(editPointTask, SettingsTask);

            RMSPointTask = new StaticMeasurementTask(Args);
            AddTaskLink(SettingsTask, RMSPointTask);

            SetFinalTask(RMSPointTask);

            // The wizard lists the same three tasks in the same order as the links above.
            AddWizard(SCS900Strings.Task_SiteCalibration,
                editPointTask,
                SettingsTask,
                RMSPointTask
                );
        }

        /// <summary>
        /// Builds a new list on each call, holding exactly two items, each tied to this workflow.
        /// </summary>
        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> statusItems = new List<IWorkflowStatusItem>();

            //added GPS status and battery voltage sensor in
            statusItems.Add(new GpsStatusHelper(this));
            statusItems.Add(new BatteryStatusHelper(this, true));

            return statusItems;
        }
    }
}
