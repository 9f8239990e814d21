/*
 * Shared base for the station-offset selection step. It sets the task title, hides station display
 * on the selection model, and manages the OffsetPointAtStationModel stored under
 * StationOffsetPoint. OnAction creates that model from the current selection only when none is
 * stored, so returning to this step keeps the earlier one. OnInitMap restores the selection and
 * map alignment from a stored model, and OnDestroy clears the stored entry.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.ProData;

namespace Brimeto.SCS900.FeatureSet
{
    class StationOffsetWorkflowBase : AlignmentLineSelectionTask
    {
        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Task_OffsetPointAtStation; }
        }

        public StationOffsetWorkflowBase(IWorkflowArgs e)
            : base(e)
        {
        }

        protected override void OnInit()
        {
            base.OnInit();

            SelectionModel.ShouldShowStation = false;
        }

        protected override void OnDestroy()
        {
            SetData(ProDataType.StationOffsetPoint, null);

            base.OnDestroy();
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            OffsetPointAtStationModel model = GetData(ProDataType.StationOffsetPoint) as OffsetPointAtStationModel;
            // With no stored model yet, the map keeps the selection set up by the base
            // initialization.
            if (model == null)
                return;

            SelectionModel = model.AlignmentSelectionModel;
            RestoreSelectedLine();
            UpdateMapAlignment();
        }

        protected override bool OnAction()
        {
            // If no line can be created from the selected alignment, the action fails and no model
            // is stored.
            if (!CreateLineFromAlignment())
                return false;

            OffsetPointAtStationModel model = GetData(ProDataType.StationOffsetPoint) as OffsetPointAtStationModel;
            if (model == null)
            {
                // The new model wraps the current SelectionModel, which OnInitMap reads back
                // through AlignmentSelectionModel on a later visit.
                model = new OffsetPointAtStationModel(SelectionModel);
                SetData(ProDataType.StationOffsetPoint, model);
            }

            return true;
        }
    }
}
