/*
 * Tests for the total station workflows, each run through HostRun and checked against the text it
 * prints, the workflow args it stores and the commands the instrument received. The static
 * Instrument helper drives the one shared InstrumentsInterface: Reset or ConnectServo puts it in a
 * known state, Shot hands it a measurement, and SentCommands records what the workflows asked of
 * it. The instrument and the workflow args are shared by every test, so each test begins with
 * Reset or ConnectServo, and tests that change stored settings put them back in finally blocks.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The stand-in total station, set to a known state at the start of each test.</summary>
    internal static class Instrument
    {
        /// <summary>
        /// Every helper and test acts on this single object, so whatever one test leaves on it
        /// (shot, height, autolock, commands) is still there for the next unless Reset clears it.
        /// </summary>
        public static InstrumentsInterface TS
        {
            get { return InstrumentsInterface.TheInstruments; }
        }

        /// <summary>Not connected, no shot, no capability, no station.</summary>
        public static void Reset()
        {
            // Disconnecting first leaves MeasureWithoutAnInstrumentFails,
            // WithoutAnglesTheTurnIsRefused and WithoutAnInstrumentTheSearchCannotStart with no
            // instrument to use.
            TS.Disconnect();
            // Clears the last angles; TurnToTargetWorkflow then has nothing to turn from and
            // answers Err_NotAValidValue.
            TS.ResetHAVA();
            TS.ResetStationData();
            TS.SetLockedOnTarget(false);
            TS.SetAutolock(false);
            // Walks every value of InstrumentCapabilities, so no capability switched on by an
            // earlier test survives; ConnectServo then adds back only Autolock.
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                TS.SetCapability(capability, false);
            }

            // Cleared here so assertions on SentCommands see nothing an earlier test sent.
            TS.SentCommands.Clear();
        }

        /// <summary>Connected, with a servo (autolock capable).</summary>
        public static void ConnectServo()
        {
            // Reset comes before Connect so the servo starts from the same clean state as the
            // disconnected case.
            Reset();
            TS.Connect("S7");
            TS.SetCapability(InstrumentCapabilities.Autolock, true);
        }

        /// <summary>Hands the instrument a shot: angles in radians, slope distance in metres.</summary>
        public static void Shot(double ha, double zenith, double sd)
        {
            // Angles and distance go into the raw fields unchanged; callers convert degrees with
            // NLMath.DEG2RAD, as MeasureSearchWindowCorners does.
            var shot = new TSShotData();
            shot.m_dRawAngleRight = ha;
            shot.m_dRawZenithAngle = zenith;
            shot.m_dRawSlopeDistance = sd;
            // Marked valid so the instrument keeps it as its last shot; TurnTo and the status
            // workflow read that shot.
            shot.m_bValidData = true;
            TS.HandShot(shot);
        }

        /// <summary>On the search window panel: the upper left corner is measured at 10° / 80°, the lower right at 40° / 95°.</summary>
        public static void MeasureSearchWindowCorners()
        {
            // Each corner is a shot followed by its own Set press, so the order matters: a Set
            // reads whichever shot was handed last.
            Shot(NLMath.DEG2RAD(10.0), NLMath.DEG2RAD(80.0), 20.0);
            WorkflowRun.Enter(WorkflowRun.Control<GCButtonGroupControl>(0), "Btn_Set");
            Shot(NLMath.DEG2RAD(40.0), NLMath.DEG2RAD(95.0), 20.0);
            // The button group at index 5 is the second corner's Set; index 0 takes the first
            // corner.
            WorkflowRun.Enter(WorkflowRun.Control<GCButtonGroupControl>(5), "Btn_Set");
        }
    }

    /// <summary>
    /// Status panel: measuring with and without a connected instrument.
    /// </summary>
    public class TsStatusTests
    {
        [Fact]
        public void ConnectedStatusShowsTheInstrumentStateAndMeasureTakesAShot()
        {
            Instrument.ConnectServo();
            // Autolock is switched on after ConnectServo, because Reset inside it turns autolock
            // off.
            Instrument.TS.SetAutolock(true);
            // 1 rad right, zenith π/2 (level), 10 m: a shot with a distance, as the measure button
            // needs.
            Instrument.Shot(1.0, Math.PI / 2, 10.0);

            string output = HostRun.Run("TSStatusWorkflow");

            // The autolock button reads On (autolock set on the instrument); measure takes a shot
            // and the status panel stays open with no error.
            Assert.Contains("Value_SettingOn: [button]", output);
            // The measure button reaches the instrument as a TakeShot command.
            Assert.Contains("TakeShot", Instrument.TS.SentCommands);
            Assert.DoesNotContain("Err_FailedToTakeMeasurement", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void MeasureWithoutAnInstrumentFails()
        {
            // Disconnected, so the measure can't take a shot.
            Instrument.Reset();

            string output = HostRun.Run("TSStatusWorkflow");

            Assert.Contains("Err_FailedToTakeMeasurement", output);
        }
    }

    /// <summary>
    /// Joystick turns, read from the commands sent to the instrument.
    /// </summary>
    public class JoystickTests
    {
        [Fact]
        public void LeftButtonTurnsAtTheSavedSpeedAndReleaseStops()
        {
            Instrument.ConnectServo();
            // Saved speeds the workflow starts from: 60 horizontal, 2 vertical, the latter under
            // the floor of 5.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(JoystickArgs)).SetIntValue(JoystickArgs.LastJoystickHSpeed, 60);
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(JoystickArgs)).SetIntValue(JoystickArgs.LastJoystickVSpeed, 2);

            // Only two JoystickTurn commands are expected for three presses: the release puts no
            // command into SentCommands.
            string output = HostRun.Run("JoystickWorkflow", "=Left", "=Release", "=Up");

            // Left turns by -speed in azimuth; Up by -tilt, the tilt raised to the floor of 5.
            Assert.Equal(new[] { "JoystickTurn -60 0 50", "JoystickTurn 0 -5 50" }, Instrument.TS.SentCommands);
            Assert.Contains("finished: Accepted", output);
        }
    }

    /// <summary>
    /// Turning the instrument by offsets keyed in against the last shot.
    /// </summary>
    public class TurnToTests
    {
        [Fact]
        public void TurnsToTheLastShot()
        {
            Instrument.ConnectServo();
            // HA 1.0 rad, level, 10 m: the base the turn is measured from.
            Instrument.Shot(1.0, Math.PI / 2, 10.0);

            string output = HostRun.Run("TurnToTargetWorkflow", "Lbl_DeltaHDist=1", "Lbl_DeltaVDist=0.5");

            // The last shot had a distance, so "turn from last position" is chosen. 1 m right and
            // 0.5 m vertical at 10 m: HA 1.0 - 0.1 (a servo turns the other way); the vertical angle
            // rises by 0.05, so the zenith is 90 deg - 0.05.
            Assert.Contains("finished: Accepted", output);
            // 1 m at 10 m is 0.1 rad, so HA 1.0 − 0.1 = 0.9; the zenith π/2 = 1.570796 less 0.05
            // is 1.520796.
            Assert.Contains("TurnTo 0.900000 1.520796", Instrument.TS.SentCommands);
        }

        [Fact]
        public void WithoutAnglesTheTurnIsRefused()
        {
            // Reset cleared the angles, so the workflow has no position to turn from.
            Instrument.Reset();

            string output = HostRun.Run("TurnToTargetWorkflow");

            Assert.Contains("Err_NotAValidValue", output);
            // Refused before anything is sent to the instrument.
            Assert.Empty(Instrument.TS.SentCommands);
        }
    }

    /// <summary>
    /// Target search: window choice, timeout, found and not found.
    /// </summary>
    public class SearchTargetTests
    {
        [Fact]
        public void ChosenWindowIsStoredAndSearchedWithItsTimeout()
        {
            Instrument.ConnectServo();

            // List indices 1 and 4 pick the horizontal and vertical windows; the stored values
            // asserted below are 8 and 12 degrees.
            string output = HostRun.Run("SearchTargetWorkflow", "Lbl_TsHorzSearchWindow=1", "Lbl_TsVertSearchWindow=4");

            // 8 by 12 degrees: the table gives 30 s. Nothing is locked, so the target is not found.
            Assert.Equal(8, SearchTargetArgs.SearchHorzRange.IntValue);
            Assert.Equal(12, SearchTargetArgs.SearchVertRange.IntValue);
            // 8° = 0.139626 rad, 12° = 0.209440 rad, and 30 s is sent as 30000 ms.
            Assert.Contains("Search 0.139626 0.209440 30000", Instrument.TS.SentCommands);
            Assert.Contains("Err_TargetNotFound", output);
        }

        [Fact]
        public void AFoundTargetKeepsTheInstrumentOnIt()
        {
            Instrument.ConnectServo();
            // Locked on target, so the search finds it.
            Instrument.TS.SetLockedOnTarget(true);

            string output = HostRun.Run("SearchTargetWorkflow", "Lbl_TsHorzSearchWindow=1", "Lbl_TsVertSearchWindow=4");

            // The instrument is not turned back to where the search began, away from the target.
            Assert.Contains("finished: Accepted", output);
            // No TurnTo at all: finding the target ends the search where it is.
            Assert.DoesNotContain(Instrument.TS.SentCommands, command => command.StartsWith("TurnTo"));
        }

        [Fact]
        public void ASavedWindowThatIsNotListedIsSearchedAsSaved()
        {
            Instrument.ConnectServo();
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SearchTargetArgs));
            // A horizontal window of 10 degrees, set directly, that the workflow's list doesn't
            // offer.
            modifier.SetIntValue(SearchTargetArgs.SearchHorzRange, 10);
            try
            {
                string output = HostRun.Run("SearchTargetWorkflow", "Lbl_TsVertSearchWindow=4");

                // 10 degrees is not in the horizontal list, so that box shows no choice and accept keeps
                // it; 10 by 12 has no row in the table, so the search gets five minutes.
                Assert.Equal(10, SearchTargetArgs.SearchHorzRange.IntValue);
                // 10° = 0.174533 rad; 300000 ms is the five minutes given when the table has no
                // row for the pair.
                Assert.Contains("Search 0.174533 0.209440 300000", Instrument.TS.SentCommands);
            }
            finally
            {
                // Puts back 8 so later searches don't start from the unlisted 10.
                modifier.SetIntValue(SearchTargetArgs.SearchHorzRange, 8);
            }
        }

        [Fact]
        public void WithoutAnInstrumentTheSearchCannotStart()
        {
            Instrument.Reset();

            // Reset left the instrument disconnected, so the search can't start whatever window is
            // picked.
            string output = HostRun.Run("SearchTargetWorkflow", "Lbl_TsHorzSearchWindow=0", "Lbl_TsVertSearchWindow=0");

            Assert.Contains("Err_UnableToSearch", output);
            Assert.Contains("still open", output);
        }
    }

    /// <summary>
    /// Defining a search window and the search map's angle display.
    /// </summary>
    public class SearchWindowTests
    {
        [Fact]
        public void DefineSearchWindowNeedsBothCorners()
        {
            Instrument.ConnectServo();

            // No corner was measured (MeasureSearchWindowCorners isn't called), so accept is
            // refused.
            string output = HostRun.Run("DefineSearchWindowWorkflow");

            Assert.Contains("Err_NeedBothCorners", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void TargetSearchMapShowsTheInstrumentAngles()
        {
            Instrument.ConnectServo();
            // π/2 for both angles shows as 90°00'00" each.
            Instrument.Shot(Math.PI / 2, Math.PI / 2, 10.0);

            string output = HostRun.Run("TsTargetSearchMapWorkflow");

            Assert.Contains("Info_HAVAFormat(90°00'00\", 90°00'00\")", output);
        }
    }

    /// <summary>
    /// Choosing a target type, a custom target and the excavator measure-up heights.
    /// </summary>
    public class ChangeTargetTests
    {
        [Theory]
        [InlineData("ChangeTargetWorkflow", "ptRound")]
        [InlineData("ConcretePaverChangeTargetWorkflow", "ptCustom360")]
        [InlineData("DefaultConcretePaverChangeTargetWorkflow", "ptCustom360")]
        [InlineData("MastConcretePaverChangeTargetWorkflow", "ptAT360ResSmallM1")]
        [InlineData("MastPSChangeTargetWorkflow", "ptLeica360PrismRed")]
        [InlineData("TS_CHANGE_TARGET_EXCAVATOR_MEASUREUP", "ptLeica360PrismRed")]
        public void ChosenTargetIsSetOnTheInstrumentWithAutolock(string workflow, string target)
        {
            Instrument.ConnectServo();

            // The target is picked by its PrismTypes name; the instrument's type is compared by
            // that same name below.
            string output = HostRun.Run(workflow, "Lbl_TargetType=" + target);

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(target, Instrument.TS.GetCurrentPrismType().ToString());
            // ConnectServo switched autolock off through Reset, so autolock being on shows the
            // workflow set it with the target.
            Assert.True(Instrument.TS.IsAutolockOn());
        }

        [Fact]
        public void UnmountedTargetTurnsAutolockOffAndIsStored()
        {
            Instrument.ConnectServo();
            // Autolock on beforehand, so the assertion shows the unmounted target turning it off.
            Instrument.TS.SetAutolock(true);

            HostRun.Run("ChangeTargetWorkflow", "Lbl_TargetType=ptUnMounted");

            Assert.False(Instrument.TS.IsAutolockOn());
            Assert.Equal(PrismTypes.ptUnMounted, ChangeTargetArgs.GetChangeTargetType);
        }

        [Fact]
        public void CustomTargetIsAddedToTheStoredListAndChosen()
        {
            Instrument.ConnectServo();
            // The stored target list starts empty, so the Rod entry found below can only come from
            // this run.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ChangeTargetArgs)).SetValue(ChangeTargetArgs.ChangeTargetXML, NLSmartString.Empty);

            string output = HostRun.Run("ChangeTargetWorkflow", "Lbl_TargetType=ptCustomTarget", "Lbl_TargetName=Rod", "Lbl_TargetConstant=0.02");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal("Rod", ChangeTargetArgs.CustomTargetName.StringValue);
            Assert.Contains("<Name>Rod</Name>", ChangeTargetArgs.ChangeTargetXML.StringValue);
        }

        /// <summary>
        /// With the excavator measure-up (machine 4) the user picks a target, keys in a target height of 1.25 m
        /// and a vertical offset height of 0.4 m and accepts: the excavator's target and offset heights are 1.25 and 0.4.
        /// </summary>
        [Fact]
        public void ExcavatorTargetAndOffsetHeightsAreStored()
        {
            Instrument.ConnectServo();
            WorkflowArgsQuickModifier settings = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MeasureupSettings));
            WorkflowArgsQuickModifier target = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ChangeTargetArgs));
            // Kept to restore the target id this run changes, so later tests see the one they
            // started with.
            int targetId = ChangeTargetArgs.TargetID.IntValue;
            // Machine 4 selects the excavator measure-up for the workflow.
            settings.SetIntValue(MeasureupSettings.Machine, 4);
            try
            {
                string output = HostRun.Run("TS_CHANGE_TARGET_EXCAVATOR_MEASUREUP", "Lbl_TargetType=ptLeica360PrismRed",
                    "Lbl_Vertical_Target_Height=1.25", "Lbl_Vertical_Height_Offset=0.4");

                Assert.Contains("finished: Accepted", output);
                Assert.Equal(1.25, ChangeTargetArgs.Height_of_Target_Excavator.DoubleValue, 5);
                Assert.Equal(0.4, ChangeTargetArgs.Height_of_Vertical_Offset_Excavator.DoubleValue, 5);
            }
            finally
            {
                // Machine, both excavator heights and the target id go back so the next tests
                // start from the earlier settings.
                settings.SetIntValue(MeasureupSettings.Machine, 0);
                target.SetDoubleValue(ChangeTargetArgs.Height_of_Target_Excavator, 0.0);
                target.SetDoubleValue(ChangeTargetArgs.Height_of_Vertical_Offset_Excavator, 0.0);
                target.SetIntValue(ChangeTargetArgs.TargetID, targetId);
            }
        }

        [Fact]
        public void CustomTargetWithoutANameIsRefused()
        {
            Instrument.ConnectServo();

            // No Lbl_TargetName is keyed in for the custom target, so accept fails on the empty
            // name.
            string output = HostRun.Run("ChangeTargetWorkflow", "Lbl_TargetType=ptCustomTarget");

            Assert.Contains("Err_ValueCannotBeEmpty", output);
            Assert.Contains("still open", output);
        }
    }

    /// <summary>
    /// Target id, target and instrument heights, and measuring a height from a position.
    /// </summary>
    public class TargetAndHeightTests
    {
        [Fact]
        public void SetTargetIdLeadsFromConnectingTheTargetToPoweringIt()
        {
            Instrument.ConnectServo();

            // No entries are given; the run shows the first page's instruction and then the second
            // page's task.
            string output = HostRun.Run("SetTargetIdWorkflow");

            // The first page asks to connect the MT900 to the box; accept moves to the second page.
            Assert.Contains("Instructions_ConnectMT900ToBox", output);
            Assert.Contains("[Task_TargetId2]", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void EnteredTargetHeightIsStoredAndSetOnTheInstrument()
        {
            Instrument.ConnectServo();

            try
            {
                string output = HostRun.Run("EnterTargetHeightWorkflow", "Lbl_TargetHeight=1.8");

                Assert.Contains("finished: Accepted", output);
                Assert.Equal(1.8, TsSetupArgs.LastHR.DoubleValue, 6);
                Assert.Equal(1.8, Instrument.TS.HR, 6);
            }
            finally
            {
                // The target height is the next test's too: a shot's elevation comes down by it.
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)).ResetParamValue(TsSetupArgs.LastHR);
                // The instrument's HR is cleared too; resetting the stored arg alone would leave
                // 1.8 on the instrument.
                Instrument.TS.HR = 0.0;
            }
        }

        [Fact]
        public void EnteredInstrumentHeightIsStoredAndSetOnTheInstrument()
        {
            Instrument.ConnectServo();

            string output = HostRun.Run("EnterInstrumentHeightWorkflow", "Lbl_InstrumentVerticalHeight=1.55");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(1.55, TsSetupArgs.LastHI.DoubleValue, 6);
            Assert.Equal(1.55, Instrument.TS.HI, 6);
        }

        [Fact]
        public void MeasuredHeightIsThePositionAboveTheGround()
        {
            Instrument.Reset();
            var antennaHeights = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectGPSArgs));
            // All four antenna heights are zeroed so the measured height is just position
            // elevation minus ground elevation.
            foreach (DoubleParam height in new[] { ConnectGPSArgs.LastAntennaHeight, ConnectGPSArgs.LastWalkingAntennaHeight, ConnectGPSArgs.LastDrivingAntennaHeight, ConnectGPSArgs.LastStaticAntennaHeight })
            {
                antennaHeights.SetDoubleValue(height, 0.0);
            }

            GPSInterface.TheReceivers.Connect();
            // A valid position at elevation 105.0 for the workflow to measure from.
            GPSInterface.TheReceivers.HandPosition(new gpsRawData { m_bValidData = true }, new NLLocation(1000.0, 2000.0, 105.0));
            try
            {
                string output = HostRun.Run("MeasureHeightWorkflow", "Lbl_GroundElevation=103.2");

                // 105.0 - 103.2 with no antenna height.
                Assert.Contains("finished: Accepted", output);
                // 105.0 − 103.2 = 1.8.
                Assert.Equal(1.8, MeasureHeightArgs.MeasuredPoleHeightParam.DoubleValue, 6);
            }
            finally
            {
                // Disconnected in finally so later tests don't get this GPS position.
                GPSInterface.TheReceivers.DisconnectGps();
            }
        }

        [Fact]
        public void MeasureHeightWithoutAShotFails()
        {
            Instrument.Reset();
            // Both the instrument and the receiver are off, so there is nothing to measure from.
            GPSInterface.TheReceivers.DisconnectGps();

            string output = HostRun.Run("MeasureHeightWorkflow", "Lbl_GroundElevation=103.2");

            // With no shot the measure step is cancelled and the panel stays open.
            Assert.Contains("still open", output);
        }
    }

    /// <summary>
    /// Calibration refused for the compensator state or the leveling data.
    /// </summary>
    public class TsCalibrationTests
    {
        [Fact]
        public void CompensatorOffOrNoTiltIsRefused()
        {
            Instrument.ConnectServo();
            // Compensator off gives Info_EnableCompensator before any tilt is read.
            Instrument.TS.SetCompensatorState(false);

            Assert.Contains("Info_EnableCompensator", HostRun.Run("TsCalibrationWorkflow"));

            Instrument.TS.SetCompensatorState(true);
            // With the compensator on, this leveling data is refused with Err_TiltError.
            Instrument.TS.HandLevelingData(-9.99e+27, -9.99e+27);

            Assert.Contains("Err_TiltError", HostRun.Run("TsCalibrationWorkflow"));
        }
    }
}
