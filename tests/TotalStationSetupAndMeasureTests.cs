/*
 * Drives the total station workflows through the headless host and checks what they leave behind:
 * points in the job database, the static Last values of the workflow arguments, the instrument's
 * state and the text a run prints. Several tests first delete or create a named point so the run
 * starts from a known job. A run is then either given label=value entries in one call, or started
 * and stepped panel by panel with entered controls and Accept. A refused entry shows as its error
 * key together with "still open" in the output, and a finished run shows as "finished: Accepted".
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.IO;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class SaveInstrumentPtTests
    {
        [Fact]
        public void StationPointIsStoredBelowTheInstrumentByItsHeight()
        {
            // Clears any STN9 left by an earlier run, so the name is free and the lookup below
            // finds the point this run stores.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("STN9"));
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            // The instrument position is E 1000, N 2000, Z 50 (NLLocation takes easting, northing,
            // elevation), set on the workflow's arguments before the run starts.
            WorkflowManager.Instance.GetWorkflowArgs("SaveInstrumentPtWorkflow")
                .SetData(WorkflowArgParameters.LocationForGCPointCreation, new NLLocation(1000.0, 2000.0, 50.0));

            // Each "Lbl_X=value" entry fills the panel field with that label: here the name, the
            // code and a 1.5 m instrument height.
            string output = HostRun.Run("SaveInstrumentPtWorkflow", "Lbl_PointName=STN9", "Lbl_PointCode=IP", "Lbl_InstrumentHeight=1.5");

            // The point is the instrument position less the instrument height, saved as the station.
            Assert.Contains("finished: Accepted", output);
            IGCPoint station = SCS900ShapeObjectDB.Instance.GetPointByName("STN9");
            Assert.NotNull(station);
            // 50.0 − 1.5 = 48.5, compared to six decimals.
            Assert.Equal(48.5, station.Location.z, 6);
            // The setup arguments' Last values are static, so the name and height entered are read
            // here without a workflow instance.
            Assert.Equal("STN9", TsSetupArgs.LastStationPt.StringValue);
            Assert.Equal(1.5, TsSetupArgs.LastHI.DoubleValue, 6);
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            // Nothing after the equals sign enters an empty name, and the accept is refused.
            string output = HostRun.Run("SaveInstrumentPtWorkflow", "Lbl_PointName=");

            Assert.Contains("Err_ValueCannotBeEmpty", output);
            Assert.Contains("still open", output);
        }
    }

    public class ScanMeasurePointTests
    {
        [Fact]
        public void NameAndCodeAreKeptForTheScan()
        {
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("SP7"));

            // No label height is entered: this workflow is given only a name and a code.
            string output = HostRun.Run("ScanMeasurePointWorkflow", "Lbl_PointName=SP7", "Lbl_PointCode=TOE");

            Assert.Contains("finished: Accepted", output);
            // The name and code land in SaveObjectWorkflowArgs' static Last values.
            Assert.Equal("SP7", SaveObjectWorkflowArgs.LastPointName.StringValue);
            Assert.Equal("TOE", SaveObjectWorkflowArgs.LastPointCode.StringValue);
        }

        [Fact]
        public void ExistingNameIsRefusedWithTheNextFreeName()
        {
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("SP8"));
            // After the delete, SP8 exists exactly once, so entering it hits the taken-name check,
            // whose message format carries the next free name.
            SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(1.0, 1.0, 1.0), "SP8");

            string output = HostRun.Run("ScanMeasurePointWorkflow", "Lbl_PointName=SP8");

            Assert.Contains("Err_PtNameExistsNextIsFormat", output);
            Assert.Contains("still open", output);
        }
    }

    public class LevelTests
    {
        [Fact]
        public void ChosenCompensatorStateIsSentToTheInstrument()
        {
            Instrument.ConnectServo();
            // The compensator starts on, so the off state read below can only come from the
            // workflow.
            Instrument.TS.SetCompensatorState(true);

            // An entry with nothing before the equals sign picks Value_Disabled on the panel's
            // unlabelled control.
            string output = HostRun.Run("LevelWorkflow", "=Value_Disabled");

            bool on;
            // GetCompensatorState returns whether the state could be read and puts the state
            // itself in on.
            Assert.True(Instrument.TS.GetCompensatorState(out on));
            Assert.False(on);
            // The choice is also kept in LevelArgs' static Last value.
            Assert.False(LevelArgs.LastLevelCompensatorEnabled.BoolValue);
            Assert.Contains("finished: Accepted", output);
        }
    }

    public class MachineControlTests
    {
        [Fact]
        public void EmptyMachineListIsRefused()
        {
            Instrument.ConnectServo();

            // A network ID is given but no machine is added, so accepting the list is refused with
            // Err_EmptyMachineList.
            string output = HostRun.Run("EditMachineListWorkflow", "Lbl_NetworkID=5");

            Assert.Contains("Err_EmptyMachineList", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void MachineControlStartsWithTheSearchWindowAndNeedsBothCorners()
        {
            Instrument.ConnectServo();

            // With no entries, the run stops on the first panel, the search window, because no
            // corner has been measured.
            string output = HostRun.Run("MachineControlWorkflow");

            Assert.Contains("[Task_DefineSearchWindow]", output);
            Assert.Contains("Err_NeedBothCorners", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void SetupRunsFromTheSearchWindowThroughTheMachineListToMachineControlMode()
        {
            Instrument.ConnectServo();
            // The site file path points to a fresh temporary folder, so the machine list file is
            // written there and read back below.
            string folder = GivenByCaller.TempFolder("gC2_site_");
            SiteSettings.Instance.FilePath = folder;
            IWorkflow workflow = WorkflowRun.Start("MachineControlWorkflow");
            try
            {
                // Both corners are measured first, so the first Accept gets past the search window
                // step that refused the run in the previous test.
                Instrument.MeasureSearchWindowCorners();
                workflow.Accept();

                // Network 7 is picked and Add opens the channel edit (it offers channel 31); it, the list and the instructions are accepted.
                WorkflowRun.Enter(WorkflowRun.Control<GCComboBoxControl>(0), "7");
                WorkflowRun.Enter(WorkflowRun.Control<GCButtonGroupControl>(0), "Btn_Add");
                WorkflowRun.Enter(WorkflowRun.Control<GCEditableTextControl>(0), "Dozer1");
                workflow.Accept();
                workflow.Accept();
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // The list file's line holds the machine name, its channel and its network:
                // Dozer1, 31, 7.
                Assert.Equal("Dozer1,31,7", File.ReadAllText(Path.Combine(folder, MachineControlArgs.MACHINE_LIST_FILE)).Trim());
                Assert.Contains("SetMCMode", Instrument.TS.SentCommands);

                // The instrument, in machine control mode, let go of the connection; it keeps the list.
                Instrument.TS.Connect("S7");
                var list = new InstrumentAPIWrapper.RADIONETWORKLIST();
                Assert.True(Instrument.TS.GetRadioNetworkList(ref list));
                // The radio network list read back has network 7, one channel, and channel 31
                // first, which matches the file written above.
                Assert.Equal(new[] { 7, 1, 31 }, new[] { list.iNetworkID, list.iNumOfChannels, list.iChannelList[0] });
            }
            finally
            {
                // Runs even when an assertion fails: any open workflow is closed, the site path is
                // put back to empty, and the temporary folder is deleted with its list file.
                WorkflowRun.CloseAll();
                SiteSettings.Instance.FilePath = string.Empty;
                Directory.Delete(folder, true);
            }
        }
    }

    public class TsMeasureControlPointTests
    {
        [Fact]
        public void ExistingNameIsRefusedWithTheNextFreeName()
        {
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("CP5"));
            SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(10.0, 20.0, 3.0), "CP5");

            string output = HostRun.Run("TsMeasureControlPointWorkflow", "Lbl_PointName=CP5", "Lbl_PointCode=CTRL");

            // The name is taken: the panel stays open and offers the next free one.
            Assert.Contains("[Task_MeasureControlPt]", output);
            Assert.Contains("Err_PtNameExistsNextIsFormat", output);
            Assert.Contains("still open", output);
        }
    }

    public class TsSetupPointTests
    {
        /// <summary>
        /// Deletes and then recreates the named control point, so repeated runs hold exactly one
        /// such point at the given easting, northing and elevation.
        /// </summary>
        private static void PutControlPoint(string name, double easting, double northing, double elevation)
        {
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName(name));
            SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(easting, northing, elevation), name);
        }

        [Fact]
        public void AddPointTakesThePickedPointToTheMeasureStep()
        {
            Instrument.ConnectServo();
            PutControlPoint("BS1", 1100.0, 2000.0, 50.0);

            // "=BS1" picks BS1 in the panel's unlabelled point control.
            string output = HostRun.Run("TsSetupAddPointWorkflow", "=BS1");

            // The picked point is taken: the next step measures to it.
            Assert.Contains("Lbl_PointName: BS1", output);
            Assert.Contains("[Task_TakeMeasurement]", output);
            // No error key of any kind may appear in the output.
            Assert.DoesNotContain("Err_", output);
        }

        [Fact]
        public void SelectInstrumentPointRefusesAnUnknownName()
        {
            Instrument.ConnectServo();
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("NOPT"));

            // NOPT was deleted above, so the name entered matches no point in the job.
            string output = HostRun.Run("TsSetupSelectIntrumentPtWorkflow", "=NOPT");

            // The unknown name is cleared when the entry is checked, so the code reports an empty name.
            Assert.Contains("Err_ValueCannotBeEmpty", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void SystemCheckTakesThePickedControlPointToTheMeasureStep()
        {
            Instrument.ConnectServo();
            // CHK1 lies 10 m east of where the next test puts the station.
            PutControlPoint("CHK1", 1010.0, 2000.0, 50.0);

            // The control point is picked in the panel's unlabelled control.
            string output = HostRun.Run("TsSystemCheckWorkflow", "=CHK1");

            // The picked control point is taken: the next step measures to it.
            Assert.Contains("[Task_TakeMeasurement]", output);
            Assert.DoesNotContain("Err_", output);
        }

        [Fact]
        public void SystemCheckMeasuresThePickedControlPointAndStopsAtTheResultsHiddenKeys()
        {
            // Station 2000 N 1000 E; the shot, HA 0 (north), level, 10 m, lands on the control point 2010 N 1000 E.
            Instrument.ConnectServo();
            Instrument.TS.SetStation(new NLLocation(1000.0, 2000.0, 50.0));
            // HA 0 looks north, π/2 is the level shot, and 10 m from N 2000 lands at N 2010 with E
            // 1000 unchanged.
            Instrument.Shot(0.0, System.Math.PI / 2, 10.0);
            // The control point is put exactly where the shot lands, so the check's measured and
            // known positions agree.
            PutControlPoint("CHK1", 1000.0, 2010.0, 50.0);
            try
            {
                IWorkflow workflow = Gps.Start("TsSystemCheckWorkflow");
                // The empty label fills the unlabelled control of the check's first panel with
                // CHK1.
                Site.Enter(string.Empty, "CHK1");
                workflow.Accept();
                var error = Assert.Throws<System.InvalidOperationException>(workflow.Accept);

                // The measure step kept the picked point and the shot's location for the result.
                Assert.Equal(2010.0, ((NLLocation)workflow.Args.GetData(SCS900Const.DS_SSShotLocation)).y, 6);
                NLLocation shot = (NLLocation)workflow.Args.GetData(SCS900Const.DS_SSShotHD);
                // The shot's horizontal-distance entry holds a location whose x and y are the
                // shot's easting and northing.
                Assert.Equal(1000.0, shot.x, 6);
                Assert.Equal(2010.0, shot.y, 6);

                // The result step reads the shot location under a hidden key that nothing sets.
                Assert.IsType<System.NullReferenceException>(error.InnerException);
                Assert.Contains("TsCheckControlResultTask.OnCreatePanel", error.InnerException.StackTrace);
            }
            finally
            {
                // Closes the workflows and resets the instrument, so the station and shot set here
                // don't carry into later tests.
                Gps.CloseAll();
                Instrument.Reset();
            }
        }
    }
}
