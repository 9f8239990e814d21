// Stand-in for the host application: the side shot step (SIDE_SHOT) that stores a point its caller hands it in the job.
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Stores the point its args hand (SaveObjectWorkflowArgs.LastPoint) as a measured job point under the next free name
    /// from LastPointName, with the sub type, raw data and inspection result group handed (the issue report's photo point,
    /// BaseMeasureFeature.StockpileScan.cs:123-177); with no location it is cancelled.
    /// </summary>
    public class SideShotWorkflow : WorkflowBase
    {
        public SideShotWorkflow(SaveObjectWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("SideShotWorkflow"); }
        }

        internal override void OnStartRun()
        {
            NLLocation location = Args.GetData(SaveObjectWorkflowArgs.LastPoint) as NLLocation;
            if (location == null || !location.IsValid())
            {
                Finish(WorkflowResult.Cancelled);
                return;
            }

            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IGCPoint point = db.CreateJobPoint(location, db.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastPointName.StringValue));
            IDeviceData raw = Args.GetData(SaveObjectWorkflowArgs.LastDeviceRawDataInfo) as IDeviceData;
            object subType = Args.GetData(SaveObjectWorkflowArgs.LastPointSubType);
            IShapeAttributeMap attributes = db.CreateAttributeMap(point);
            attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Measured,
                subType is jobPointSubType ? (jobPointSubType)subType : default(jobPointSubType), AddPointToDBWorkflow.GetPrecisionType(raw));
            attributes[PointAttributes.InspectionResultGroup] = Args.GetData(SaveObjectWorkflowArgs.LastPointInspectionGroup);
            AddPointToDBWorkflow.SaveRawData(raw, attributes, 0.0);
            db.SetAttributeValues(point, attributes);
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
        }
    }
}
