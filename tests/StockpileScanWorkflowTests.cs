/*
 * Drives the stockpile scan wizard and its setting, result and measure-method workflows, both step
 * by step through the workflow manager and whole through HostRun. The tests check the grid
 * estimate, the refusals and the values left in TsScanArgs and SaveObjectWorkflowArgs. Stockpile
 * puts four boundary points in the job, opens the wizard and picks them. Scan goes on to set the
 * intervals and run the scan against shots queued on the instrument, polling until the action
 * button reads Btn_Resume. Entries and reads made while the scan runs go through
 * WorkflowManager.Invoke. MeasureFeature stores a feature object in a workflow class's args so the
 * workflows that expect one find it.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;
    using System.Reflection;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>Runs the stockpile scan wizard step by step, where the start's one accept is not enough.</summary>
    internal static class Stockpile
    {
        /// <summary>Boundary points in the job: left and right 50 m apart in plan, bottom 9 m and top 18 m.</summary>
        public static void PutBoundaryInJob()
        {
            // Left (100, 200) to right (130, 240) is a 30-40-50 triangle, so the two points are 50
            // m apart in plan; bottom 9 and top 18 give the 9 m height the estimate shows.
            Point("SPL", 100.0, 200.0, 10.0);
            Point("SPR", 130.0, 240.0, 10.5);
            Point("SPB", 115.0, 220.0, 9.0);
            Point("SPT", 115.0, 220.0, 18.0);
        }

        /// <summary>Opens the wizard and picks the four points from the job, as a user does: a side of the diagram, then the point.</summary>
        public static void OpenAndPickBoundary()
        {
            // Loads the plug-in so the workflow name resolves, clears the message log so Shown
            // reports only this run, and sets a fresh UI factory before the workflow starts.
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            WorkflowManager.Instance.CreateWorkflow("StockpileScanWorkflow").Start();
            // Each pair is a diagram side index and a job point name (side 0 SPL, 1 SPR, 2 SPB, 3
            // SPT), and each pick is accepted before the next.
            foreach (string[] pick in new[] { new[] { "0", "SPL" }, new[] { "1", "SPR" }, new[] { "2", "SPB" }, new[] { "3", "SPT" } })
            {
                // The side selector is the control whose label is empty.
                Enter(string.Empty, pick[0]);
                Enter("Lbl_PointName", pick[1]);
                WorkflowManager.Instance.ActiveWorkflow.Accept();
            }
        }

        /// <summary>
        /// Runs the wizard over the boundary (25 m by 9 m cells: 6) to the scan, which measures the shots handed to the
        /// instrument on its own thread and pauses when the instrument gives no more; gives back what shows then.
        /// </summary>
        public static string Scan(params TSShotData[] shots)
        {
            // The reset clears the job, so the boundary is put back and the instrument is
            // connected and set up at (150, 180, 12) before the shots are queued.
            HostRun.FreshDevicesAndJob();
            PutBoundaryInJob();
            InstrumentsInterface.TheInstruments.Connect();
            InstrumentsInterface.TheInstruments.SetStation(new NLLocation(150.0, 180.0, 12.0));
            InstrumentsInterface.TheInstruments.HandScanShots(shots);
            MeasureFeature.HandTo("StockpileScanWorkflow");
            OpenAndPickBoundary();
            // The first accept leaves the boundary step, the second accepts the intervals and
            // shows the estimate, and the third starts the scan.
            WorkflowManager.Instance.ActiveWorkflow.Accept();
            Enter("Lbl_HorizontalInterval", "25");
            Enter("Lbl_VerticalInterval", "9");
            WorkflowManager.Instance.ActiveWorkflow.Accept();
            WorkflowManager.Instance.ActiveWorkflow.Accept();

            string paused = null;
            // Polls every 50 ms, up to 200 times (about 10 s), and stops once the action button
            // reads Btn_Resume; after the limit it returns whatever is showing.
            for (int i = 0; i < 200 && paused != "Btn_Resume"; i++)
            {
                System.Threading.Thread.Sleep(50);
                // The ?. gives null while the button has no text, which keeps the loop going.
                WorkflowManager.Instance.Invoke(() => paused = ((PanelBasedWorkflow)WorkflowManager.Instance.ActiveWorkflow).ActionButtonText?.ToString());
            }

            string shown = null;
            WorkflowManager.Instance.Invoke(() => shown = Shown());
            return shown;
        }

        public static void Enter(string label, string value)
        {
            var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
            // First throws when no control has the label, so a wrong label fails the test at the
            // entry.
            IHeadlessControl control = panel.Controls.OfType<IHeadlessControl>().First(c => c.Label == label);
            WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
        }

        public static string Shown()
        {
            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            var panel = (GCExpandablePanel)active.CurrentPanel;
            // The task name in brackets, then the control displays joined by " / ", then the
            // messages joined by spaces and appended with no separator.
            return "[" + active.CurrentTask.TaskName + "] "
                + string.Join(" / ", panel.Controls.OfType<IHeadlessControl>().Select(c => c.Display))
                + string.Join(" ", GCUIFactory.Messages);
        }

        private static void Point(string name, double x, double y, double z)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            // Deleting any point of the same name first keeps a single point per name each time
            // the boundary is put in again.
            db.DeletePoint(db.GetPointByName(name));
            db.CreateJobPoint(new NLLocation(x, y, z), name);
        }
    }

    /// <summary>A measure feature made the way the start makes one (tests name no src type), for the workflows a feature runs.</summary>
    internal static class MeasureFeature
    {
        /// <summary>Puts the measure feature in the args the host keeps for the workflow class, as the feature does when it runs it.</summary>
        public static void HandTo(string workflowClass)
        {
            // Change with ChangeFeature and the feature name gives back the feature object that
            // the args then hold.
            object feature = new HostController().Change("ChangeFeature", "FEATURE_NEW_FXL_MAP");
            WorkflowManager.Instance.GetWorkflowArgs(workflowClass).SetData(BaseWorkflowArgs.Feature_Data, feature);
        }
    }

    public class StockpileScanTests
    {
        [Theory]
        // 50 m wide at 5 m: 11 columns; 9 m high at 2 m: 5 rows; 55 shots of 3 s = 165 s, shown in whole minutes: 180.
        [InlineData("5", "2", "Lbl_Horizontal_Points: 11 | Lbl_Vertical_Points: 5 | Lbl_Total_Number: 55 | Lbl_Estimated_Time: 180")]
        // 50 m at 25 m: 3 columns; 9 m at 9 m: 2 rows; 6 shots of 3 s = 18 s, under a minute so kept in seconds.
        [InlineData("25", "9", "Lbl_Horizontal_Points: 3 | Lbl_Vertical_Points: 2 | Lbl_Total_Number: 6 | Lbl_Estimated_Time: 18")]
        public void EstimateShowsTheGridAndTheScanTimeOfTheBoundaryAtTheIntervals(string hInterval, string vInterval, string grid)
        {
            Stockpile.PutBoundaryInJob();
            InstrumentsInterface.TheInstruments.SetStation(new NLLocation(150.0, 180.0, 12.0));
            try
            {
                Stockpile.OpenAndPickBoundary();
                WorkflowManager.Instance.ActiveWorkflow.Accept();
                Stockpile.Enter("Lbl_HorizontalInterval", hInterval);
                Stockpile.Enter("Lbl_VerticalInterval", vInterval);
                // The 3 s timeout is the per-shot time behind the estimated times in the cases
                // above.
                Stockpile.Enter("Lbl_Timeout_Seconds", "3");
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                string shown = Stockpile.Shown();
                Assert.Contains("[Task_Scanning_Area_Estimate]", shown);
                Assert.Contains("Lbl_Width: 50.000 m | Lbl_Area_Height: 9.000 m", shown);
                Assert.Contains(grid, shown);
                // The horizontal interval entered is already stored in TsScanArgs after the
                // accept.
                Assert.Equal(double.Parse(hInterval), TsScanArgs.ScanHInterval.DoubleValue, 6);
                Assert.Equal(3, TsScanArgs.ScanTimeOut.IntValue);
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }

        [Fact]
        public void BoundaryIsRefusedUntilAllFourPointsAreDefined()
        {
            string output = HostRun.Run("StockpileScanWorkflow");

            // With no point picked, accepting the boundary warns, and the host reports the
            // workflow as still open.
            Assert.Contains("Warning_Not_All_Points_Defined", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void BoundaryIsRefusedWithoutAStationSetup()
        {
            Stockpile.PutBoundaryInJob();
            // With the station data cleared, the boundary accept stays on the setup task and shows
            // the instrument warning.
            InstrumentsInterface.TheInstruments.ResetStationData();
            try
            {
                Stockpile.OpenAndPickBoundary();
                WorkflowManager.Instance.ActiveWorkflow.Accept();

                Assert.Contains("[Task_Stockpile_Scanning_Setup]", Stockpile.Shown());
                Assert.Contains("Warning_Instrument_Not_Setup", Stockpile.Shown());
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
            }
        }
    }

    public class StockpileScanSettingTests
    {
        [Fact]
        public void RangeAndTimeoutEnteredAreStoredForTheScan()
        {
            string output = HostRun.Run("StockpileScanSettingWorkflow", "Lbl_MinDistance=5", "Lbl_MaxDistance=80", "Lbl_Timeout_Seconds=4");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(5.0, TsScanArgs.ScanMinDistance.DoubleValue, 6);
            Assert.Equal(80.0, TsScanArgs.ScanMaxDistance.DoubleValue, 6);
            Assert.Equal(4, TsScanArgs.ScanTimeOut.IntValue);
        }
    }

    public class StockpileScanResultTests
    {
        [Fact]
        public void SummaryShowsTheNumberOfScannedPoints()
        {
            try
            {
                // One valid shot at slope distance 40; the result must count exactly one scanned
                // point.
                Stockpile.Scan(new TSShotData { m_bValidData = true, m_dAngleRight = 2.0, m_dZenithAngle = 1.5, m_dSlopeDistance = 40.0 });
            }
            finally
            {
                WorkflowManager.Instance.CloseAll();
                HostRun.FreshDevicesAndJob();
            }

            // The result workflow runs after the scan's workflows have closed and the devices and
            // job have been reset, yet it must still report the one point.
            string output = HostRun.Run("StockpileScanResultWorkflow");

            // The scan filled one grid cell with its one shot.
            Assert.Contains("[Task_Stockpile_Scanning_Results]", output);
            Assert.Contains("Msg_Scanning_Complete_ResultFormat(1)", output);
            Assert.Contains("finished: Accepted", output);
        }
    }

    public class SelectMeasureMethodTests
    {
        private static WorkflowArgsQuickModifier Params
        {
            // Builds a new modifier over SaveObjectWorkflowArgs on each get; the tests use it to
            // preset which object type the method menu shows.
            get { return WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs)); }
        }

        [Fact]
        public void NewBreaklineIsStoredAsASurfaceLine()
        {
            Params.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, true);
            // LastObjectType is 1 in this line test, 0 in the point test and 2 in the
            // existing-line test, with ShowOnlyCurrentType set in each.
            Params.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, 1);

            string output = HostRun.Run("SelectMeasureMethod", "Lbl_LineName=BRK4", "Lbl_LineType_Job=Value_LineType_Breakline_Open");

            // A breakline goes into the surface line data group (3) and is flagged as a surface line.
            Assert.Contains("finished: Accepted", output);
            Assert.Equal("BRK4", SaveObjectWorkflowArgs.LastLineName.StringValue);
            // A breakline must land in data group 3 and be flagged as a surface line.
            Assert.Equal(3, SaveObjectWorkflowArgs.LineDataGroup.IntValue);
            Assert.True(SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue);
        }

        [Fact]
        public void NewPointNameAndCodeAreStoredForTheMeasureFeature()
        {
            MeasureFeature.HandTo("SelectMeasureMethod");
            Params.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, true);
            Params.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, 0);
            // Deleting TP31 first keeps the name free for the entry.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("TP31"));

            string output = HostRun.Run("SelectMeasureMethod", "Lbl_PointName=TP31", "Lbl_PointCode=TOE");

            Assert.Contains("[Menu_Point]", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal("TP31", SaveObjectWorkflowArgs.LastPointName.StringValue);
            Assert.Equal("TOE", SaveObjectWorkflowArgs.LastPointCode.StringValue);
        }

        [Fact]
        public void ExistingLineIsRefusedWhenTheJobHasNoLine()
        {
            // A fresh job has no lines, so the existing-line method has nothing to offer and
            // reports Err_NoItemExists.
            HostRun.FreshDevicesAndJob();
            Params.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, true);
            Params.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, 2);

            string output = HostRun.Run("SelectMeasureMethod");

            Assert.Contains("Err_NoItemExists", output);
            Assert.Contains("still open", output);
        }
    }
}
