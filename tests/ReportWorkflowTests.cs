/*
 * Tests for the general point report, the memory report and saving a computation to the job log.
 * CallerArgs.Of loads the plug-in and returns the args the manager keeps for a workflow class;
 * each test fills them before HostRun.Run starts the workflow. Results are matched in the run's
 * text output or read from the task logger's sections, comparing the section count before and
 * after.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>What a calling feature hands a workflow: the args the host keeps for its class.</summary>
    internal static class CallerArgs
    {
        public static IWorkflowArgs Of(string workflowClass)
        {
            // The host has loaded the plug-in before any feature runs.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            // The same args object the workflow will read is returned, so data set on it reaches
            // the next run of that class.
            return WorkflowManager.Instance.GetWorkflowArgs(workflowClass);
        }
    }

    public class GeneralReportTests
    {
        /// <summary>Puts a point with the given records into the job and points the general report at it.</summary>
        private static void ReportOnPoint(string name, Action<IShapeAttributeMap> records, int coordinateOrder = 1)
        {
            // Coordinate order 1 lists northing before easting, and 0 lists easting first, as the
            // two tests assert.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OpenWOWorkflowArgs)).SetIntValue(OpenWOWorkflowArgs.CoordinateOrder, coordinateOrder);
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // A point left from an earlier run keeps its coordinates 1000.5, 2000.25 and 50.125,
            // which the reports print to three decimals.
            IGCPoint point = db.GetPointByName(name) ?? db.CreateJobPoint(new NLLocation(1000.5, 2000.25, 50.125), name);
            // A new attribute map is filled by the caller's callback and then written back onto
            // the point.
            IShapeAttributeMap map = db.CreateAttributeMap(point);
            records(map);
            db.SetAttributeValues(point, map);

            IWorkflowArgs args = CallerArgs.Of("GeneralReportWorkflow");
            // The report type and the point must both be set in the args before the run.
            args.SetData(ArgLabels.REPORT_GENERAL_ARG_TYPE, GeneralReportArgs.eGeneralReportType.ePoint);
            args.SetData(ArgLabels.GENERAL_POINT_ARG_POINT, point);
        }

        [Fact]
        public void PointReportListsThePointAndItsMeasurements()
        {
            ReportOnPoint("GR1", map =>
            {
                map[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.jobPointRec_Stakeout, jobPointSubType.jobPtSubType_LocationPoint, jobPrecisionType.jobPrecisionType_RTKFixed);
                map[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { dDesignElv = 49.875 };
                map[PointAttributes.CutFill] = new JOB_CUTFILL { dCutFill = 0.25 };
                map[PointAttributes.ReceiverInfo] = new JOB_RECEIVER_INFO { wzModel = "R10", wzSerialNumber = "5123", wzFirmwareVersion = "6.1" };
            });

            string output = HostRun.Run("GeneralReportWorkflow");

            // North first (coordinate order 1); a point with no code shows the missing mark.
            Assert.Contains("Lbl_PointInformation | Lbl_PointName: GR1 | Lbl_PointCode: ? | Lbl_Northing: 2000.250 m | Lbl_Easting: 1000.500 m | Lbl_Elevation: 50.125 m", output);
            Assert.Contains("Lbl_RecordTypeData | Lbl_RecordType: ReptRec_Stakeout | Lbl_SubType: ReptRec_Point | Lbl_PrecisionType: RTK固定", output);
            // A positive cut/fill is a cut: 50.125 measured - 49.875 design = 0.250 cut.
            Assert.Contains("Lbl_CutFill | Lbl_DesignElev: 49.875 m | Value_Cut: 0.250 m", output);
            Assert.Contains("Lbl_GpsReceiver | Lbl_Model: R10 | Lbl_SerialNumber: 5123 | Lbl_FirmwareVersion: 6.1", output);
            // The report has only a Close button: accept does not end it.
            Assert.Contains("still open", output);
        }

        [Fact]
        public void EastFirstOrderNegativeCutFillAndOffsetDirection()
        {
            ReportOnPoint("GR2", map =>
            {
                map[PointAttributes.CutFill] = new JOB_CUTFILL { dCutFill = -0.125 };
                map[PointAttributes.OffsetInfo] = new JOB_OFFSET_INFO { dHOffset = 1.5, dVOffset = -0.25, eOffsetDir = jobOffsetDir.jobOffsetDir_Left };
            }, coordinateOrder: 0);

            string output = HostRun.Run("GeneralReportWorkflow");

            Assert.Contains("Lbl_PointName: GR2 | Lbl_PointCode: ? | Lbl_Easting: 1000.500 m | Lbl_Northing: 2000.250 m", output);
            // A negative cut/fill is a fill of its absolute value; no design point, no design elevation.
            Assert.Contains("Lbl_CutFill | Value_Fill: 0.125 m;", output);
            Assert.Contains("Lbl_OffsetPointInfo | Lbl_HorizontalOffset: 1.500 m | Lbl_VerticalOffset: -0.250 m | Lbl_OffsetDirection: ReptValue_Left", output);
        }
    }

    public class MemoryReportTests
    {
        [Fact]
        public void MemoryReportShowsTheSizesOfTheStorageFolders()
        {
            // A unique folder holds 100 bytes at the top level and 250 in a subfolder, so the
            // expected "350 bytes in 2 files" includes nested files.
            string folder = Path.Combine(Path.GetTempPath(), "gF_memory_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "jobs"));
            File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[100]);
            File.WriteAllBytes(Path.Combine(folder, "jobs", "b.bin"), new byte[250]);
            // The folder is registered only for this test and unregistered and deleted in finally.
            NLMemoryReport.StorageFolders.Add(folder);
            try
            {
                string output = HostRun.Run("MemoryReportWorkflow");

                Assert.Contains("Storage " + folder + ": 350 bytes in 2 files", output);
                Assert.Contains("finished: Accepted", output);
            }
            finally
            {
                NLMemoryReport.StorageFolders.Remove(folder);
                Directory.Delete(folder, true);
            }
        }
    }

    public class SaveComputationTests
    {
        private static Report AreaReport()
        {
            // The report has one group, "Area", holding one item, Lbl_Area = 12.500.
            var group = new ReportGroupItem(0, NLSmartString.FromFixedText("Area"), null);
            group.AddItem(NLSmartString.FromFixedText("Lbl_Area"), NLSmartString.FromFixedText("12.500"));
            var report = new Report(NLSmartString.FromFixedText("Area computation"));
            report.AddGroupItem(group);
            return report;
        }

        [Fact]
        public void AcceptSavesTheReportWithItsDescriptionInTheJobLog()
        {
            CallerArgs.Of("ReviewDesignFeaturesSaveComputationWorkflow").SetData(GCDataTypes.TYPE_REPORT, AreaReport());
            // The section count is taken before the run so that exactly one new section can be
            // checked.
            int before = GCDocumentManager.Instance.TaskLogger.Sections.Count;

            string output = HostRun.Run("ReviewDesignFeaturesSaveComputationWorkflow", "Lbl_Description=Pad 3");

            Assert.Contains("finished: Accepted", output);
            GCTaskSection section = GCDocumentManager.Instance.TaskLogger.Sections.Last();
            Assert.Equal(before + 1, GCDocumentManager.Instance.TaskLogger.Sections.Count);
            Assert.Equal("Area computation", NLSmartString.SafeToString(section.Title));
            Assert.Equal(LoggerFlags.InJobLogOnly, section.Flags);
            // The section lines hold the keyed description first, then the group's line "Area |
            // Lbl_Area: 12.500".
            Assert.Equal(new[] { "Lbl_Description: Pad 3", "Area | Lbl_Area: 12.500" }, section.Lines);
            Assert.True(section.IsSaved);
        }

        [Fact]
        public void WithoutAReportNothingIsSaved()
        {
            // With a null report, accepting leaves the workflow open and adds no log section.
            CallerArgs.Of("ReviewDesignFeaturesSaveComputationWorkflow").SetData(GCDataTypes.TYPE_REPORT, null);
            int before = GCDocumentManager.Instance.TaskLogger.Sections.Count;

            string output = HostRun.Run("ReviewDesignFeaturesSaveComputationWorkflow", "Lbl_Description=Pad 3");

            Assert.Contains("still open", output);
            Assert.Equal(before, GCDocumentManager.Instance.TaskLogger.Sections.Count);
        }
    }
}
