/*
 * Checks the tap-and-hold stake report. Each test writes a staked point's attribute records into
 * the job, gives the report's caller args the point name and report type, runs the workflow and
 * matches lines of its output. ReportOnStake is the shared setup and runs before HostRun.Run.
 * Point reports show the design job point, the measured values and the deltas. Road reports take
 * the design name from the reference point record, and a road report with no hinge record is
 * cancelled.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    public class StakeReportTests
    {
        /// <summary>
        /// Puts a staked point into the job with the given records and hands the stake report its name
        /// and the kind of stake it was.
        /// </summary>
        private static void ReportOnStake(string name, NLLocation measured, TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType type, Action<IShapeAttributeMap> records)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // A point of that name that already exists is reused, keeping its first location, and
            // only its records are rewritten; otherwise the point is created at the measured
            // location.
            IGCPoint point = db.GetPointByName(name) ?? db.CreateJobPoint(measured, name);
            // The records go into a fresh attribute map filled by the caller's callback, and they
            // reach the point only through SetAttributeValues.
            IShapeAttributeMap map = db.CreateAttributeMap(point);
            records(map);
            db.SetAttributeValues(point, map);

            // The cast assumes the caller args of the report are TapHoldStakeMarkingWorkflowArgs.
            var args = (TapHoldStakeMarkingWorkflowArgs)CallerArgs.Of("TapHoldStakeoutReport");
            args.StakedPointName = NLSmartString.FromFixedText(name);
            args.SetData(FeatureSetArgs.TapHoldStakeReportType, type);
        }

        [Fact]
        public void PointStakeReportShowsDesignMeasuredAndDeltas()
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // SR_D1 is created only if missing, as a job point at the design location named in the
            // record below.
            if (db.GetPointByName("SR_D1") == null)
            {
                db.CreateJobPoint(new NLLocation(1000.0, 2000.0, 50.0), "SR_D1");
            }

            ReportOnStake("SR_S1", new NLLocation(1000.3, 1999.6, 50.125), TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToPoint, map =>
                map[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { wzDesignPointName = "SR_D1", dDesignE = 1000.0, dDesignN = 2000.0, dDesignElv = 50.0 });

            string output = HostRun.Run("TapHoldStakeoutReport");

            Assert.Contains("Lbl_DesignPoint | Lbl_PointName: SR_D1 | Lbl_Northing: 2000.000 m | Lbl_Easting: 1000.000 m | Lbl_Elevation: 50.000 m", output);
            Assert.Contains("Item_MeasuredPoint | Lbl_PointName: SR_S1 | Lbl_Northing: 1999.600 m | Lbl_Easting: 1000.300 m | Lbl_Elevation: 50.125 m", output);
            // Measured minus design: dN = -0.400, dE = 0.300, dElev = 0.125; dH = sqrt(0.4² + 0.3²) = 0.500.
            Assert.Contains("Lbl_DeltaNorthing: -0.400 m | Lbl_DeltaEasting: 0.300 m | Lbl_DeltaElev: 0.125 m | Lbl_DeltaHDist: 0.500 m", output);
            // The report has only a Close button: accept does not end it.
            Assert.Contains("still open", output);
        }

        [Theory]
        [InlineData(TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToRoad)]
        [InlineData(TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToRoadHorizontalCatchPoint)]
        public void RoadStakeReportNamesTheDesignAfterItsReferencePoint(TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType type)
        {
            // The design is where the design record says, named after the stake's reference point (not a job point).
            ReportOnStake("SR_R" + (int)type, new NLLocation(1010.0, 2004.0, 48.5), type, map =>
            {
                map[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { wzDesignPointName = "none", dDesignE = 1010.0, dDesignN = 2000.0, dDesignElv = 49.0 };
                map[PointAttributes.StakeRefPoint] = new JOB_STAKEOUT_REFPT { wzPointName = "CL 0+100", dAzimuth = 0.0 };
                // This hinge record is the one RoadStakeWithoutAHingeRecordHasNoReport leaves out.
                map[PointAttributes.HingePoint] = new JOB_STAKEOUT_HINGEPT { dHingePtE = 1005.0, dHingePtN = 2000.0, dHingePtElv = 50.0, dAzimuth = 0.0, dSlope = -0.5 };
            });

            string output = HostRun.Run("TapHoldStakeoutReport");

            Assert.Contains("Lbl_DesignPoint | Lbl_PointName: CL 0+100 | Lbl_Northing: 2000.000 m | Lbl_Easting: 1010.000 m | Lbl_Elevation: 49.000 m", output);
            // Measured 1010 E 2004 N 48.5 less design 1010 E 2000 N 49 gives dN 4.000, dE 0.000
            // and dElev -0.500, so dH is 4.000. Each report type stakes its own point, SR_R plus
            // the enum value.
            Assert.Contains("Lbl_DeltaNorthing: 4.000 m | Lbl_DeltaEasting: 0.000 m | Lbl_DeltaElev: -0.500 m | Lbl_DeltaHDist: 4.000 m", output);
        }

        [Fact]
        public void RoadStakeWithoutAHingeRecordHasNoReport()
        {
            ReportOnStake("SR_NoHinge", new NLLocation(1010.0, 2004.0, 48.5), TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToRoad, map =>
                map[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { dDesignE = 1010.0, dDesignN = 2000.0, dDesignElv = 49.0 });

            string output = HostRun.Run("TapHoldStakeoutReport");

            // Without a hinge record no report screen opens, and the workflow ends cancelled.
            Assert.DoesNotContain("[Lbl_Report]", output);
            Assert.Contains("finished: Cancelled", output);
        }
    }
}
