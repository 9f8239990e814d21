namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

    using Xunit;

    /// <summary>
    /// A workflow's map tap and hold from the start (the volume task's boundary deleted, the volume recomputed), and the host's
    /// delete point taking the point out of the lines that hold it, its neighbours joined.
    /// </summary>
    public class WorkflowTapHoldAndDeletePointTests : IDisposable
    {
        /// <summary>
        /// Two volume boundaries, stockpiles over their corners' mean elevation: I37_L1, 20 m square at 10 round I37_P (6 m up in its
        /// middle), and I37_L2, 12 m square at 20 round I37_Q (3 m up in its middle), both tapped as boundaries.
        /// </summary>
        private static readonly string[] Volume =
        {
            "Point=I37_A,8000,8000,10", "Point=I37_B,8000,8020,10", "Point=I37_C,8020,8020,10", "Point=I37_D,8020,8000,10", "Point=I37_P,8010,8010,16",
            "Line=I37_L1,I37_A,I37_B,I37_C,I37_D,I37_A",
            "Point=I37_E,8030,8000,20", "Point=I37_F,8030,8012,20", "Point=I37_G,8042,8012,20", "Point=I37_H,8042,8000,20", "Point=I37_Q,8036,8006,23",
            "Line=I37_L2,I37_E,I37_F,I37_G,I37_H,I37_E",
            "Tap=8000,8010", "Tap=8030,8006",
        };

        /// <summary>I37_K (3000 N 4000 E 100), I37_M (3000, 4030, 103), I37_N (3040, 4030, 107), I37_O (3040, 4000, 104).</summary>
        private static readonly string[] Points = { "Point=I37_K,3000,4000,100", "Point=I37_M,3000,4030,103", "Point=I37_N,3040,4030,107", "Point=I37_O,3040,4000,104" };

        private readonly List<IGCPoint> before;

        public WorkflowTapHoldAndDeletePointTests()
        {
            HostRun.FreshDevicesAndJob();
            before = SCS900ShapeObjectDB.Instance.GetAllPoints(null);
        }

        public void Dispose()
        {
            SCS900ShapeObjectDB.Instance.GetAllPoints(null).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
            HostRun.FreshDevicesAndJob();
        }

        [Fact]
        public void DeletingABoundaryFromTheVolumeTasksMapRecomputesTheVolume()
        {
            // Both: 4 triangles of 100 m² 6 m up at one corner (4 × 100 × 6 / 3 = 800) and 4 of 36 m² 3 m up (4 × 36 × 3 / 3 = 144):
            // 944 over 400 + 144 m². I37_L1 held and deleted: I37_L2 alone, 144 over 144 m².
            string output = HostRun.Run(new[] { "ReviewEditDataWorkflow" }.Concat(Volume).Concat(new[] { "Hold=8000,8010", "Menu=DeleteLine" }).ToArray());

            Assert.Contains("menu I37_L1: DeleteLine", output);
            Assert.Contains("Area: 144.000 | Area: 144.000; Cut: 144.000 | Cut: 144.000; Fill: 0.000 | Fill: 0.000; Volume: 144.000", output);
            Assert.Null(SCS900ShapeObjectDB.Instance.GetLineByName("I37_L1"));
        }

        [Fact]
        public void ACancelledDeleteKeepsTheBoundaryInTheVolume()
        {
            string output = HostRun.Run(new[] { "ReviewEditDataWorkflow" }.Concat(Volume).Concat(new[] { "Hold=8000,8010", "Answer=Cancel", "Menu=DeleteLine" }).ToArray());

            Assert.Contains("Warning_DeleteLineFormat(I37_L1) -> Cancel", output);
            Assert.Contains("Volume: 944.000", output);
        }

        [Fact]
        public void ADeletedPointLeavesItsLineJoined()
        {
            // I37_K → I37_N without I37_M: 40 N 30 E (50 m, 36°52'12"), 7 m up (√2549 = 50.488, 14 %); held at its middle, 15 m
            // from the segment I37_M → I37_N and 20 m from I37_K → I37_M that it had.
            string output = HostRun.Run(new[] { "FEATURE_EXISTING_FXL_MAP" }.Concat(Points).Concat(new[]
            {
                "Line=I37_L,I37_K,I37_M,I37_N", "Hold=3000,4030", "Menu=DeletePoint", "Hold=3020,4015", "Menu=LineInformation",
            }).ToArray());

            Assert.Contains("Warning_DeletePointOnLineFormat(I37_M) -> OK", output);
            Assert.Contains("Report_Group_Total_Line | Lbl_SlopeLength: 50.488 m | Lbl_HorizontalLength: 50.000 m | Lbl_ElevDifference: 7.000 m; Report_Group_Points | I37_K | I37_N", output);
            Assert.Contains("Unit_Bearing: 36°52'12\"", output);
        }

        [Theory]
        [InlineData("Line=I37_L,I37_K,I37_M", "Hold=3000,4030", null)]
        [InlineData("Line=I37_L,I37_K,I37_M,I37_N,I37_O,I37_K", "Hold=3000,4000", "stored line: I37_L: I37_M I37_N I37_O I37_M")]
        public void ALineLeftWithOnePointGoesAndAClosedOneStaysClosed(string line, string hold, string left)
        {
            string output = HostRun.Run(new[] { "FEATURE_EXISTING_FXL_MAP" }.Concat(Points).Concat(new[] { line, hold, "Menu=DeletePoint" }).ToArray());

            if (left == null)
            {
                Assert.Null(SCS900ShapeObjectDB.Instance.GetLineByName("I37_L"));
            }
            else
            {
                Assert.Contains(left, output);
            }
        }
    }
}
