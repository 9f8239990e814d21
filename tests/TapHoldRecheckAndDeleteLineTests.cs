namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

    using Xunit;

    /// <summary>
    /// The re-check of a checked valve and of a checked line's point from a tap and hold, and deleting a line but
    /// keeping its points, all from the start (Utility=, Node=, Answer=).
    /// </summary>
    public class TapHoldRecheckAndDeleteLineTests : IDisposable
    {
        /// <summary>The tap and hold tests' fresh job, and their clean-up of the points, inspection and settings the check flows leave.</summary>
        private readonly TapHoldTests job = new TapHoldTests();

        private readonly InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;

        public void Dispose()
        {
            GlobalData.bIsReinspection = false;
            GlobalData.designPtOnLine = GlobalData.designPtNode = null;
            job.Dispose();
        }

        [Fact]
        public void RecheckAValve()
        {
            // The instrument at 8000 N 4020 E 101 shoots the valve V1 (8000 N 4030 E 101, where W1 starts) 10.03 m due east: 3 cm east of it.
            // Accept saves the check, and the pick of the next object is accepted; the re-check shoots 10.01 m: 1 cm east.
            string output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Utility=W1,8000,4030,101,8100,4030,111", "Node=V1,8000,4030,101", "Station=8000,4020,101,0",
                "Hold=8000.5,4030", "Menu=CheckPoint", "Shot=90,90,10.03", "Key=Enter", "Accept", "Accept",
                "Hold=8000.5,4030", "Menu=Reinspection", "Shot=90,90,10.01", "Key=Enter", "Accept");

            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: 0.030 m | Lbl_DeltaElev: 0.000 m | Lbl_DeltaHDist: 0.030 m", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: 0.010 m | Lbl_DeltaElev: 0.000 m | Lbl_DeltaHDist: 0.010 m", output);

            // The re-check ran on V1's report (the flag is set from it) and is V1's last check now.
            var valve = (IGCUtilityNodePoint)SCS900ShapeObjectDB.Instance.GetPointByName("V1");
            Guid report, collection, checkedPoint;
            IGCPoint source;
            Assert.True(inspection.GetLastCheckedPointForDesign(valve, valve.ObjectGuid, out report, out collection, out checkedPoint, out source));
            Assert.True(GlobalData.bIsReinspection);
            Assert.Equal(4030.010, source.Location.x, 6);
        }

        [Fact]
        public void RecheckALinesPoint()
        {
            // W1 runs 100 m north from 8200 N 4000 E, 100 up to 110; the instrument at 8210 N 3990 E 100 shoots 7 m due east: 3997 E, 3 m west of
            // W1 at station 10 (4000 E, 101), where the check keeps its design point. The re-check from there shoots 9 m: 3999 E, 1 m west.
            string output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Utility=W1,8200,4000,100,8300,4000,110", "Station=8210,3990,100,0", "Shot=90,90,7", "Key=Enter", "Accept",
                "Hold=8210,4000", "Menu=RecheckLine", "Shot=90,90,9", "Key=Enter", "Accept");

            Assert.Contains("Lbl_DesignPoint | Lbl_Northing: 8210.000 m | Lbl_Easting: 4000.000 m | Lbl_Elevation: 101.000 m; Item_MeasuredPoint | Lbl_Northing: 8210.000 m | Lbl_Easting: 3999.000 m", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: -1.000 m | Lbl_DeltaElev: -1.000 m | Lbl_DeltaHDist: 1.000 m", output);

            // Under the same report the re-check is the held point's last check (a new report would be kept on its own design point, stored after it).
            IGCPoint held = SCS900ShapeObjectDB.Instance.GetAllPoints(null).First(p => p is IGCInspectionPoint && p.Location.x == 4000.0 && p.Location.y == 8210.0);
            Assert.Equal(3999.0, inspection.GetLastCheckedPointForDesign(held).Point.Location.x, 6);
        }

        [Fact]
        public void AValveNeverCheckedOffersNoRecheck()
        {
            string output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Utility=W1,8000,4030,101,8100,4030,111", "Node=V2,8100,4030,111", "Hold=8100,4030");

            Assert.Contains("menu V2: CheckPoint", output);
            Assert.DoesNotContain("menu V2: Reinspection", output);
            Assert.DoesNotContain("menu V2: RecheckLine", output);
        }

        [Fact]
        public void DeleteALineButKeepItsPoints()
        {
            // The delete warning names the line; the next box, delete its points too, is answered Cancel.
            string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Point=D_A,8400,4000,100", "Point=D_B,8400,4020,101", "Line=D_L,D_A,D_B",
                "Hold=8401,4010", "Answer=OK,Cancel", "Menu=DeleteLine");

            Assert.Contains("Warning_DeleteLineFormat(D_L) -> OK", output);
            Assert.Contains("Warning_DeleteAllPointsOnLine -> Cancel", output);
            Assert.Null(SCS900ShapeObjectDB.Instance.GetLineByName("D_L"));
            Assert.NotNull(SCS900ShapeObjectDB.Instance.GetPointByName("D_A"));
            Assert.NotNull(SCS900ShapeObjectDB.Instance.GetPointByName("D_B"));
        }
    }
}
