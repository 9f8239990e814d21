/*
 * Shows a locations-type general report for the point manager's current point, with an OK button.
 * The point manager is read from task data when the panel is created, and the other overrides
 * depend on it. Back steps to the previous point and refreshes the report in place. The back
 * button is hidden once the first point is reached.
 */
using System.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Logging;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointManagerInfoTask : GeneralReportTask
    {
        /// <summary>
        /// Set in OnCreatePanel. GetPointObject and OnBack dereference it, so they assume the panel
        /// has been created first.
        /// </summary>
        private IPointManager pointManager;

        //----------------------------------------
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Lbl_PointInformation;
            }
        }

        //--------------------------------------------
        /// <summary>
        /// ctor.
        /// </summary>
        public PointManagerInfoTask(IWorkflowArgs args)
            : base(args)
        {
        }

        //----------------------------
        /// <returns>Specifies a type of general report.</returns>
        protected override GeneralReportArgs.eGeneralReportType GetReportType()
        {
            return GeneralReportArgs.eGeneralReportType.eReportLocations;
        }

        //-----------------------------------------
        /// <returns>Current point.</returns>
        protected override IGCPoint GetPointObject()
        {
            // The current point can be null. In that case the report gets no point object rather
            // than failing on pointRecord.
            if (pointManager.GetCurrentPoint() != null)
                return pointManager.GetCurrentPoint().pointRecord;
            return null;
        }

        /// <returns>True.</returns>
        protected override bool ShouldShowOkButton() { return true; }

        //-------------------------------------------
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // If the stored object is not an IPointManager, the as-cast leaves this null. It is
            // assigned before the base panel is built.
            pointManager = this.GetData(DataKeys.PointManager) as IPointManager;
            return base.OnCreatePanel(panel, UIFactory);
        }

        //-------------------------------------------
        protected override bool OnAction()
        {
            ShowBackButton(true);
            return true;
        }

        //-------------------------------------------
        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        //-------------------------------------------
        protected override bool OnBack()
        {
            // The index is checked only when the move succeeded. When the move reaches index 0,
            // the back button is hidden and the buttons are redrawn so it disappears at once.
            if (pointManager.MovePreviousPoint())
            {
                if (pointManager.GetIndexOf(pointManager.GetCurrentPoint()) == 0)
                {
                    ShowBackButton(false);
                    RefreshPanelButtons();
                }
            }

            // The report refreshes even when there was no previous point, so it always reflects
            // the current point.
            UpdateReportInformation();
            return false;
        }//protected override bool OnBack()

        //---------------------------------------------
        protected override void OnUpdateOpenedTaskPanel()
        {
            // When the ShowPointInfoFirst flag is set, reopening the panel leaves the existing
            // report untouched instead of refreshing it.
            if (!PointManagerWorkflowArgs.ShowPointInfoFirst.BoolValue)
                this.UpdateReportInformation();
        }
    }
}//namespace Brimeto.SCS900.FeatureSet
