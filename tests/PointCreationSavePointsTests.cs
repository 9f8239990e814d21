/*
 * Tests for the workflow that stores points computed by another workflow. HandOver fills the args
 * the manager keeps for that workflow with the locations wrapped as LocationPoint objects and two
 * flags set false; HostRun.Run then keys the type, name and code. Results are read back from the
 * job by name, and the test's points are removed from the job again.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;
    using System.Reflection;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Map;

    using Xunit;

    internal static class TestJobPoints
    {
        public static IGCPoint Point(string name, double x, double y, double z)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // An existing point of the name is returned unchanged; the coordinates apply only when
            // the point is created.
            return db.GetPointByName(name) ?? db.CreateJobPoint(new NLLocation(x, y, z), name);
        }

        /// <summary>Takes the test's points out of the job again (other jobs' tests read the whole job).</summary>
        public static void Remove(params IGCPoint[] points)
        {
            foreach (IGCPoint point in points)
            {
                // Each point passed in is deleted from the job in turn.
                SCS900ShapeObjectDB.Instance.DeletePoint(point);
            }
        }
    }

    public class PointCreationSavePointsTests
    {
        /// <summary>As the creation workflow hands over its computed points.</summary>
        private static void HandOver(params NLLocation[] locations)
        {
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            IWorkflowArgs args = WorkflowManager.Instance.GetWorkflowArgs("PointCreationSavePointsWorkflow");
            // Both flags are set false before the points list, and all three values must be in
            // place before the workflow runs and reads them.
            args.SetData(Keys.Extract_From_Design, false);
            args.SetData(Keys.Next_Workflow_Data_Only, false);
            args.SetData(Define2DObjectElevationArgs.Cogo2DObjectElevationPointsToStore,
                locations.Select(l => (IGCPoint)new LocationPoint(l)).ToList());
        }

        [Fact]
        public void AcceptStoresTheComputedPointsUnderConsecutiveNames()
        {
            // Two locations with the first name B6SAVE1 are expected to be stored as B6SAVE1 and
            // B6SAVE2.
            HandOver(new NLLocation(100, 200, 10), new NLLocation(110, 205, 11));

            string output = HostRun.Run("PointCreationSavePointsWorkflow", "Lbl_PointType=Item_MeasuredPoint",
                "Lbl_PointName=B6SAVE1", "Lbl_PointCode=KERB");

            IGCPoint first = SCS900ShapeObjectDB.Instance.GetPointByName("B6SAVE1");
            IGCPoint second = SCS900ShapeObjectDB.Instance.GetPointByName("B6SAVE2");
            // The points are removed before asserting, so a failed assertion leaves nothing
            // behind; the checks read the objects already fetched.
            TestJobPoints.Remove(first, second);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal(100.0, first.Location.x, 6);
            Assert.Equal(205.0, second.Location.y, 6);
            // The keyed point code is stored in the point's Description attribute.
            Assert.Equal("KERB", first[PointAttributes.Description]);
        }

        [Fact]
        public void ANameTakenInTheJobIsRefusedWithTheNextFreeName()
        {
            IGCPoint taken = TestJobPoints.Point("B6TAKEN", 0, 0, 0);
            HandOver(new NLLocation(1, 1, 1));

            string output = HostRun.Run("PointCreationSavePointsWorkflow", "Lbl_PointType=Item_MeasuredPoint", "Lbl_PointName=B6TAKEN");
            TestJobPoints.Remove(taken);

            // The taken name is refused with B6TAKEN1 proposed, and nothing is accepted.
            Assert.Contains("Err_Next_PointFormat(B6TAKEN, B6TAKEN1)", output);
            Assert.Contains("still open", output);
        }
    }
}
