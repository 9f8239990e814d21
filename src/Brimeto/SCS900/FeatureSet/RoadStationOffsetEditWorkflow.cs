/*
 * A road-specific edit step for an offset point at a station. It starts with slope, vertical
 * distance and elevation shown, then narrows the elevation fields to what the road alignment
 * defines. It also checks that the entered station lies within the road's start and end stations.
 * Validation runs the base check first, so the typed station is already parsed into OffsetPoint
 * before the range test.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    class RoadStationOffsetEditWorkflow : StationOffsetEditWorkflow
    {
        public RoadStationOffsetEditWorkflow(IWorkflowArgs e)
            : base(e)
        {
            ShowSlopeValue = true;
            ShowVerticalDistance = true;
            ShowElevation = true;
        }

        protected override void OnInit()
        {
            base.OnInit();

            RoadSelectionModel model = OffsetPoint.AlignmentSelectionModel as RoadSelectionModel;
            // Elevation shows only when the alignment has cross sections. Surface elevation shows
            // only when the alignment has no elevation defined, so the two fields follow separate
            // flags.
            ShowElevation = model.Alignment.IsXSectionDefined;
            ShowSurfaceElevation = !model.Alignment.IsElevationDefined;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            if (!base.OnValidateData(out errorMsg))
                return false;

            double roadEndStn = OffsetPoint.AlignmentSelectionModel.Alignment.EndStationPoint.Station;
            double roadStartStn = OffsetPoint.AlignmentSelectionModel.Alignment.StartStationPoint.Station;
            if (!NLMath.IsStationInRange(OffsetPoint.Station, roadStartStn, roadEndStn))
            {
                errorMsg = SCS900Strings.Err_EnteredRoadStationOutOfBound;
                // An out-of-range station is reset to the road's start station and written back to
                // the station control through OnUpdateData. Validation still fails with the
                // out-of-bounds message.
                OffsetPoint.Station = OffsetPoint.AlignmentSelectionModel.Alignment.StartStationPoint.Station;
                OnUpdateData();

                return false;
            }

            return true;
        }
    }
}
