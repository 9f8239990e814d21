/*
 * The road variant of the station-offset selection step. It limits selection to roads, hides the
 * new-line, reverse-line and elevation options, and shows a settings button. It uses a
 * RoadSelectionModel linked to the shared shape-object database. The list button opens the road
 * list, and the settings button launches the station-offset point settings workflow.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    class RoadStationOffsetWorkflow : StationOffsetWorkflowBase
    {
        protected override Notelib.NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TapARoad; }
        }

        public RoadStationOffsetWorkflow(IWorkflowArgs e)
            : base(e)
        {
        }

        protected override AlignmentSelectionModel CreateSelectionModel()
        {
            return new RoadSelectionModel();
        }

        protected override void OnInit()
        {
            base.OnInit();

            // Line selection is turned off before road selection is turned on, so only roads can
            // be picked.
            DisableLineSelection();
            EnableRoadSelection();
            ShowNewLineButton = false;
            ShowReverseLineButton = false;
            ShouldShowElevationOption = false;
            ShouldShowSettingButton = true;

            // The cast expects DataModel to be a RoadSelectionModel, which CreateSelectionModel
            // supplies.
            RoadSelectionModel model = DataModel as RoadSelectionModel;
            model.ShouldShowStation = false;
            model.ShapeObjectDB = SCS900ShapeObjectDB.Instance;
        }

        protected override void OnUseList()
        {
            OnUseRoadList();
        }

        protected override void OnChangeSetting()
        {
            // Settings are changed in a separate workflow started from here, not inside this step.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STATION_OFFSET_POINT_SETTING);
            ExecuteWorkflow(wf);
        }

    }
}
