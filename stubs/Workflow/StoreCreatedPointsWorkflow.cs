// Stand-in for the host application: the workflow that stores the points a COGO task created in the job.
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Stores the points its caller hands it (under the key that caller names) as job points, each
    /// under the job's next free point name, and hands the stored points back (LOADED_POINTS).
    /// </summary>
    public class StoreCreatedPointsWorkflow : WorkflowBase
    {
        public StoreCreatedPointsWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("StoreCreatedPointsWorkflow"); }
        }

        internal override void OnStartRun()
        {
            List<IGCPoint> points = Args.GetData("POINT_SAVING_POINTS") as List<IGCPoint>
                ?? Args.GetData((int)Brimeto.SCS900.Resources.DataKeyType.DATA_KEY_COGO_POINT) as List<IGCPoint>
                ?? Args.GetData(Brimeto.SCS900.Framework.WorkflowArgs.SCS900WorkflowArgsKeys.PointList) as List<IGCPoint>
                ?? Args.GetData("PointArray") as List<IGCPoint>
                ?? new List<IGCPoint>();
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            var stored = new List<IGCPoint>();
            foreach (IGCPoint point in points)
            {
                if (point != null && point.Location != null)
                {
                    stored.Add(db.CreateJobPoint(point.Location, db.GetNextAvailablePointName("1")));
                }
            }

            Args.SetData("LOADED_POINTS", stored);
            Finish(stored.Count > 0 ? WorkflowResult.Accepted : WorkflowResult.Cancelled);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
        }
    }
}
