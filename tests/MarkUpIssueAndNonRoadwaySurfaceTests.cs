namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>
    /// An issue marked up at the current position (a photo and the point there) from a measure feature's tap and hold,
    /// and a non-roadway surface staked from it.
    /// </summary>
    public class MarkUpIssueAndNonRoadwaySurfaceTests : IDisposable
    {
        private readonly List<IGCPoint> before;

        public MarkUpIssueAndNonRoadwaySurfaceTests()
        {
            HostRun.FreshDevicesAndJob();
            before = SCS900ShapeObjectDB.Instance.GetAllPoints(null);
        }

        public void Dispose()
        {
            SCS900ShapeObjectDB.Instance.GetAllPoints(null).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
            SCS900ShapeObjectDB.Instance.DesignSurface = new DesignSurface();
            GlobalData.bMoveBackToLastMeasureFeature = false;
            // The issue report leaves a side shot as the last point type (BaseMeasureFeature.StockpileScan.cs:146), which the measure features show.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs)).ResetParamValue(SaveObjectWorkflowArgs.LastPointType);
            HostRun.FreshDevicesAndJob();
        }

        [Fact]
        public void MarkUpAnIssueAtTheCurrentPosition()
        {
            // The receiver at 8303 N 8404 E 101.5 on a calibrated site; the hold 0.22 m from it (within the 6 m pick) takes the current
            // position; the picture taken is kept in the start's work order media folder and the issue point stored where the position is.
            string snap = Path.GetTempFileName();
            string picture = Guid.NewGuid().ToString();
            File.WriteAllText(snap, picture);
            try
            {
                string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Site=45,9,8300,8400", "Position=8303,8404,101.5", "Hold=8303.2,8404.1", "Menu=MarkUpIssue", "Photo=" + snap);

                string name = System.Text.RegularExpressions.Regex.Match(output, @"stored: (\S+) N 8303\.000 E 8404\.000 Z 101\.500").Groups[1].Value;
                IGCPoint issue = SCS900ShapeObjectDB.Instance.GetPointByName(name);
                Assert.Equal(jobPointSubType.PHOTO_OVERVIEW, ((JOB_POINT_RECORD_TYPE)issue[PointAttributes.RecordType]).ePointRecSubType);
                Assert.Equal(jobInspectionResultType.OK, ((JOB_INSPECTION_RESULT_GROUP)issue[PointAttributes.InspectionResultGroup]).eInspectionResult);
                string kept = Directory.GetFiles(WOSettings.Instance.MediaPath, "Photo_*.jpg").Single(f => File.ReadAllText(f) == picture);
                File.Delete(kept);
            }
            finally
            {
                File.Delete(snap);
            }
        }

        [Fact]
        public void AnIssueOnASiteNotCalibratedIsRefused()
        {
            string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Position=8303,8404,101.5", "Hold=8303.2,8404.1", "Menu=MarkUpIssue");

            Assert.Contains("Err_IssueReportsNeedCalibSite", output);
            Assert.DoesNotContain("stored:", output);
        }

        [Fact]
        public void StakeANonRoadwaySurface()
        {
            // The plane through 2000 N 1000 E 100 rises 0.02 a metre east and falls 0.01 a metre north. The shot 5 m due north of the
            // instrument (1990 N 990 E 101) is 1995 N 990 E 101; the plane there is 100 - 0.2 + 0.05 = 99.85: a cut of 1.15. Enter stakes it,
            // and the stake report of the staked point shows it.
            string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Design=2000,1000,100,0.02,-0.01", "Station=1990,990,101,0", "Hold=2010,1010", "Menu=StakeNonRoadSurface",
                "Shot=0,90,5", "Key=Enter", "Accept", "Hold=1995,990", "Menu=StakeoutReport");

            Assert.Contains("Lbl_Elevation: 99.850 m; Item_MeasuredPoint", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: 0.000 m | Lbl_DeltaElev: 1.150 m", output);
        }
    }
}
