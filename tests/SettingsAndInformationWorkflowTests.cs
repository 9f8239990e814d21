/*
 * Tests for settings and information workflows, run in one of two ways. Most use HostRun.Run,
 * feeding Label=value steps and then checking the printed text for panel lines, messages and
 * "finished: Accepted" or "still open". Some use WorkflowRun, which starts a workflow directly so
 * the test can reach controls on the current panel, call Accept itself and read Result and Args.
 * Many tests first set shared workflow args through a quick modifier, so the run begins from a
 * known state, and read the static arg values after the run. Temporary folders, the receiver
 * connection and the document manager's application are put back in finally blocks so later tests
 * start from a known state.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Framework.Utility;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Testing.API;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>Runs a workflow as the start does, for the steps the start's Label=value cannot name.</summary>
    internal static class WorkflowRun
    {
        /// <summary>
        /// Creates the workflow by class name, hands its args to setArgs before Start, and returns
        /// it so the caller can drive its panel, Accept it and read Result or Args; a null setArgs
        /// leaves the args as created.
        /// </summary>
        public static IWorkflow Start(string className, Action<IWorkflowArgs> setArgs = null)
        {
            // The host loads the feature set plug-in, as the start does.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            // Cleared first so Messages() holds only what this run reports.
            GCUIFactory.Messages.Clear();
            // Panels of this workflow are built by a new GCUIFactory, and Control<T> later casts
            // from the panels it builds.
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(className);
            // Args set here are in place before Start; the version warning test reads the item's
            // text right after Start, so BadVersionItem must already be there.
            setArgs?.Invoke(workflow.Args);
            workflow.Start();
            return workflow;
        }

        /// <summary>
        /// Returns the index-th control of type T, in panel order, on the current panel of
        /// whichever workflow is active, which need not be the one Start returned. The cast throws
        /// if that panel is not a GCExpandablePanel, and ElementAt throws if fewer than index + 1
        /// controls match.
        /// </summary>
        public static T Control<T>(int index = 0)
        {
            return ((GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel).Controls.OfType<T>().ElementAt(index);
        }

        /// <summary>
        /// The user's entry runs through the workflow manager's Invoke, as
        /// SelectionFeatureRun.Enter does for top bar controls.
        /// </summary>
        public static void Enter(IHeadlessControl control, string value)
        {
            WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
        }

        /// <summary>
        /// Called from finally blocks so a failed assertion does not leave a workflow open for the
        /// next test.
        /// </summary>
        public static void CloseAll()
        {
            WorkflowManager.Instance.CloseAll();
        }

        /// <summary>
        /// One message per line, each through string.Join's ToString of the message.
        /// </summary>
        public static string Messages()
        {
            return string.Join("\n", GCUIFactory.Messages);
        }
    }

    /// <summary>
    /// Settings of a total station; Reset decides whether the distance corrections count as already
    /// set once, which changes what the distance tab lets the user do.
    /// </summary>
    public class TsSettingsTests
    {
        /// <summary>
        /// MSL correction and scale factor start off, so a test can tell whether a run turned MSL
        /// correction on.
        /// </summary>
        private static void Reset(bool correctionsSet)
        {
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(AtmosphericCorrectionsArgs));
            modifier.SetBoolValue(AtmosphericCorrectionsArgs.CorrectionOptionSet, correctionsSet);
            modifier.SetBoolValue(AtmosphericCorrectionsArgs.ApplyMSLCorrection, false);
            modifier.SetBoolValue(AtmosphericCorrectionsArgs.ApplyScaleFactor, false);
        }

        [Fact]
        public void BothTabsAreKeptOnAccept()
        {
            Reset(false);

            // The first step ticks the MSL correction box, the tab step moves to the atmospheric
            // corrections tab, and 30 is keyed as temperature; accepting must then keep the values
            // from both tabs.
            string output = HostRun.Run("TsSettingsWorkflow", "Txt_MSLCorrection=Txt_MSLCorrection", "Tabs=Workflow_AtmosphericCorrections", "Lbl_Temperature=30");

            // Leaving the distance tab warns that the corrections are set once, and keeps them.
            Assert.Contains("Info_DistanceCorrectionSetOnce", output);
            Assert.Contains("finished: Accepted", output);
            Assert.True(AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue);
            Assert.True(AtmosphericCorrectionsArgs.CorrectionOptionSet.BoolValue);
            // The last argument is the number of decimal places compared.
            Assert.Equal(30.0, AtmosphericCorrectionsArgs.LastTemperature.DoubleValue, 6);
        }

        [Fact]
        public void DistanceCorrectionsOnceSetAreNotChanged()
        {
            // With the corrections already set, ticking the MSL box is refused with an error, yet
            // the workflow still accepts and ApplyMSLCorrection stays false.
            Reset(true);

            string output = HostRun.Run("TsSettingsWorkflow", "Txt_MSLCorrection=Txt_MSLCorrection");

            Assert.Contains("Err_DistanceCorrectionNotChanged", output);
            Assert.Contains("finished: Accepted", output);
            Assert.False(AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue);
        }

        [Fact]
        public void AnsweringNoToTheOnceWarningKeepsThePanelOpen()
        {
            Reset(false);
            // The message box answers No to the once warning; Answer goes back to null in finally
            // so later tests get the default answer.
            GCUIFactory.Answer = MessageBoxResultType.No;
            try
            {
                string output = HostRun.Run("TsSettingsWorkflow", "Txt_MSLCorrection=Txt_MSLCorrection");

                Assert.Contains("still open", output);
                Assert.False(AtmosphericCorrectionsArgs.ApplyMSLCorrection.BoolValue);
                Assert.False(AtmosphericCorrectionsArgs.CorrectionOptionSet.BoolValue);
            }
            finally
            {
                GCUIFactory.Answer = null;
            }
        }

        [Fact]
        public void InstrumentNameLongerThan29IsRefused()
        {
            Reset(true);

            // Thirty characters is one more than the 29 the name may hold; the raw data output
            // line shows the settings tab was reached.
            string output = HostRun.Run("TsSettingsWorkflow", "Tabs=Btn_Settings", "Lbl_InstrumentName=" + new string('A', 30));

            Assert.Contains("Lbl_RawDataOutput: Value_Disabled", output);
            Assert.Contains("Err_InvalidInstrumentName", output);
            Assert.Contains("still open", output);
        }
    }

    public class EulaTests
    {
        [Fact]
        public void ShowsTheLicenceTextAndKeepsTheShowEverytimeChoice()
        {
            // ShowEula starts false so ticking Option_ShowEverytime can be seen turning it true.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OpenWOWorkflowArgs)).SetBoolValue(OpenWOWorkflowArgs.ShowEula, false);
            try
            {
                IWorkflow workflow = WorkflowRun.Start("EulaWorkflow");
                Assert.Contains("End User License Agreement", WorkflowRun.Control<GCEditableTextControl>().Display);

                // A check box group is entered with the text of the item to tick.
                WorkflowRun.Enter(WorkflowRun.Control<GCCheckBoxGroupControl>(), "Option_ShowEverytime");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.True(OpenWOWorkflowArgs.ShowEula.BoolValue);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }
    }

    public class VersionWarningTests
    {
        [Fact]
        public void ShowsTheOutdatedComponentAndStoresDoNotShowAgain()
        {
            // The warning starts on, so ticking the do-not-show box (entered as "true") can be
            // seen turning it off.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SystemSettingsArgs)).SetBoolValue(SystemSettingsArgs.DisplayVersionWarning, true);
            // The panel text is checked for the component name and the 2.0 version given here.
            var item = new VersionedComponentItem(NLSmartString.FromFixedText("Radio"), NLSmartString.FromFixedText("Firmware"), "1.0", "2.0", VersionCompare.VersionLessThan);
            try
            {
                // The version controller hands the workflow the outdated item as "BadVersionItem".
                IWorkflow workflow = WorkflowRun.Start("VersionWarningWorkflow", args => args.SetData("BadVersionItem", item));
                Assert.Contains("Radio", WorkflowRun.Control<GCStaticTextControl>().Display);
                Assert.Contains("2.0", WorkflowRun.Control<GCStaticTextControl>().Display);

                WorkflowRun.Enter(WorkflowRun.Control<GCCheckBoxGroupControl>(), "true");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.False(SystemSettingsArgs.DisplayVersionWarning.BoolValue);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }
    }

    public class LogTests
    {
        [Fact]
        public void ShowsTheWorkOrderLogFile()
        {
            // A unique folder under the temp path keeps runs apart; the work order lies at
            // project/Site1/WorkOrders/WO7 with one .txt file.
            string project = Path.Combine(Path.GetTempPath(), "gA_log_" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(project, "Site1", "WorkOrders", "WO7");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "Log_WO7.txt"), new[] { "Started\tPoint P1 stored" });
            // ProjectPath together with the selected site and work order points the log workflow
            // at that folder.
            AllSiteSettings.ProjectPath = project;
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OpenWOWorkflowArgs));
            modifier.SetValue(OpenWOWorkflowArgs.SelectedSite, NLSmartString.FromFixedText("Site1"));
            modifier.SetValue(OpenWOWorkflowArgs.SelectedWorkOrder, NLSmartString.FromFixedText("WO7"));
            // The application is kept so it can be restored, and replaced by one that has a single
            // English language with UTF-8 encoding.
            IApplication application = GCDocumentManager.Instance.Application;
            GCDocumentManager.Instance.Application = new StandInApplication
            {
                LanguageController = new LanguageController(new[] { new ApplicationLanguage("en", "English", Encoding.UTF8) }),
            };
            try
            {
                string output = HostRun.Run("LogWorkflow");

                // The work order's only .txt file is read as its instruction file, then as its log.
                Assert.Contains("Head_LogFile", output);
                Assert.Contains("Point P1 stored", output);
                Assert.Contains("finished: Accepted", output);
            }
            finally
            {
                GCDocumentManager.Instance.Application = application;
                AllSiteSettings.ProjectPath = string.Empty;
                // Recursive delete removes the site and work order folders with the log file.
                Directory.Delete(project, true);
            }
        }
    }

    public class CameraSettingsTests
    {
        [Fact]
        public void FlashChoiceIsKeptAndShownAgain()
        {
            // The first run leaves flash disabled, so the second run's Enabled is a real change;
            // the third run keys nothing and only shows what was kept.
            HostRun.Run("CameraSettingsWorkflow", "Lbl_CameraFlash=Value_Disabled");

            string first = HostRun.Run("CameraSettingsWorkflow", "Lbl_CameraFlash=Value_Enabled");
            string again = HostRun.Run("CameraSettingsWorkflow");

            Assert.Contains("finished: Accepted", first);
            Assert.Contains("Lbl_CameraFlash: Value_Enabled", again);
            Assert.Contains("Lbl_CameraWhiteBalance: Auto", again);
        }
    }

    public class RefLineSettingsTests
    {
        [Fact]
        public void StartStationAndOffsetAreKeptAndShownAgain()
        {
            string first = HostRun.Run("RefLineSettingsWorkflow", "Lbl_LineStartStation=12.5", "Lbl_HorizontalOffset=2");
            // A run with no steps shows the kept values, formatted back as 12.500 m and 2.000.
            string again = HostRun.Run("RefLineSettingsWorkflow");

            Assert.Contains("finished: Accepted", first);
            Assert.Contains("Lbl_LineStartStation: 12.500 m", again);
            Assert.Contains("Lbl_HorizontalOffset: 2.000", again);
        }
    }

    public class DisplaySlopeValueSettingsTests
    {
        [Fact]
        public void RatioDisplayAsksForTheRatioKindAndIsKept()
        {
            string first = HostRun.Run("DisplaySlopeValueSettingsWorkflow", "Lbl_SlopeDisplayMethod=Item_AlwaysDisplayRatio", "Lbl_DisplayRatioAs=Item_RunToRise");
            string again = HostRun.Run("DisplaySlopeValueSettingsWorkflow");

            Assert.Contains("finished: Accepted", first);
            Assert.Contains("Lbl_SlopeDisplayMethod: Item_AlwaysDisplayRatio", again);
            Assert.Contains("Lbl_DisplayRatioAs: Item_RunToRise", again);
            // Run to rise is kept as ratio type 1.
            Assert.Equal(1, DisplaySlopeValueSettingsArgs.StakeReportDisplaySlopeRatioType.IntValue);
        }

        [Fact]
        public void ABadToleranceIsRefusedWhenSlopeAndRatioIsChosen()
        {
            // The first run leaves a known display method, so the second run's choice of slope and
            // ratio is a change that brings up the tolerance box.
            HostRun.Run("DisplaySlopeValueSettingsWorkflow", "Lbl_SlopeDisplayMethod=Item_AlwaysDisplayRatio");

            string output = HostRun.Run("DisplaySlopeValueSettingsWorkflow", "Lbl_SlopeDisplayMethod=Item_SlopeAndRatio", "Lbl_DisplayTolerance=abc");

            Assert.Contains("Err_NotAValidValue", output);
            Assert.Contains("still open", output);
        }
    }

    public class Show3DViewSettingsTests
    {
        [Fact]
        public void SymbolWidthsAreKept()
        {
            // Step labels are the text shown on the panel, spaces included.
            string output = HostRun.Run("Show3DViewSettingsWorkflow", "Control Point=1.5", "Total Station=0.25");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(1.5, View3DDispalySettingsArgs.ControlPoint3DWidth.DoubleValue, 6);
            Assert.Equal(0.25, View3DDispalySettingsArgs.TotalStation3DWidth.DoubleValue, 6);
        }
    }

    public class EZLevelSettingsTests
    {
        [Fact]
        public void BothElevationsAreNeeded()
        {
            // Only the benchmark elevation is keyed; the missing EZ level elevation is refused and
            // the panel stays open.
            string output = HostRun.Run("EZLevelSettingsWorkflow", "Lbl_Benchmark_Elevation=100");

            Assert.Contains("Err_NotAValidValue", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void AcceptStoresTheElevationsAndMeasuresTheBenchmarkWithTheReceiver()
        {
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(EZLevelSettingsArgs));
            // With no re-measure and a target height of 0, accept measures the benchmark with the
            // receiver, and its height is taken as is.
            modifier.SetBoolValue(EZLevelSettingsArgs.Remasure, false);
            modifier.SetDoubleValue(EZLevelSettingsArgs.TargetHeight, 0.0);
            GPSInterface.TheReceivers.Connect();
            // One valid position at height 105 from 8 satellites is what the receiver reports when
            // accept measures.
            GPSInterface.TheReceivers.HandPosition(new gpsRawData { m_bValidData = true, m_dHt = 105.0, m_iNumSatsUsedInPos = 8 }, new NLLocation(1000, 2000, 105));
            try
            {
                string output = HostRun.Run("EZLevelSettingsWorkflow", "Lbl_Benchmark_Elevation=100", "Lbl_EZ_Level_ElevationFormat(Menu_EZ_Level)=101.5");

                // Accept opens the settings again (EZLEVELSETTINGSNEW) to re-measure, on the stored elevations.
                Assert.Contains("Lbl_Benchmark_Elevation: 100.000 m", output);
                Assert.Contains("still open", output);
                Assert.Equal(100.0, EZLevelSettingsArgs.BenchmarkElevation.DoubleValue, 6);
                Assert.Equal(101.5, EZLevelSettingsArgs.EZLevelElevation.DoubleValue, 6);

                // The receiver's height less the target height (0) is the benchmark's measured elevation.
                Assert.Equal(105.0, EZLevelSettingsArgs.OffsetElevation.DoubleValue, 6);
            }
            finally
            {
                // Disconnected so later tests do not see a receiver.
                GPSInterface.TheReceivers.DisconnectGps();
            }
        }

        [Fact]
        public void ARemeasureWithASlopeHeightTargetKeepsTheVerticalHeight()
        {
            HostRun.FreshDevicesAndJob();
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(EZLevelSettingsArgs));
            modifier.SetBoolValue(EZLevelSettingsArgs.Remasure, true);
            modifier.SetDoubleValue(EZLevelSettingsArgs.TargetHeight, 1.5);
            var target = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ChangeTargetArgs));
            // A round prism measured to its slope height makes the panel show the vertical target
            // height converted, with a radius of 0.1.
            target.SetIntValue(ChangeTargetArgs.ChangeTargetType, (int)PrismTypes.RoundSlopeHeight);
            try
            {
                string output = HostRun.Run("EZLevelSettingsWorkflow");

                // 1.5 m vertical is shown as its slope height (radius 0.1: sqrt(1.5² + 0.1²)) and stored back as 1.5 (to the shown millimetre).
                Assert.Contains("lbl_SlopeHeight: 1.503", output);
                // The shown slope height is rounded to the millimetre, so the height stored back
                // is compared to three decimals only.
                Assert.Equal(1.5, EZLevelSettingsArgs.TargetHeight.DoubleValue, 3);
            }
            finally
            {
                // Re-measure, target height and target type are put back so later runs of these
                // settings take the plain path.
                modifier.SetBoolValue(EZLevelSettingsArgs.Remasure, false);
                modifier.SetDoubleValue(EZLevelSettingsArgs.TargetHeight, 0.0);
                target.SetIntValue(ChangeTargetArgs.ChangeTargetType, 0);
            }
        }

        [Fact]
        public void AcceptMeasuresTheBenchmarkWithTheInstrument()
        {
            HostRun.FreshDevicesAndJob();
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(EZLevelSettingsArgs)).SetBoolValue(EZLevelSettingsArgs.Remasure, false);
            try
            {
                string output = HostRun.Run("EZLevelSettingsWorkflow", "Station=1000,2000,50,1.5", "Shot=0,60,4",
                    "Lbl_Benchmark_Elevation=100", "Lbl_EZ_Level_ElevationFormat(Menu_EZ_Level)=101.5", "Lbl_TargetHeight=0.5");

                // The target step hands the shot: 4 cos 60° = 2 up, less the 0.5 target height.
                Assert.Contains("still open", output);
                // The offset elevation is the shot's rise less the keyed target height: 2 − 0.5 =
                // 1.5.
                Assert.Equal(1.5, EZLevelSettingsArgs.OffsetElevation.DoubleValue, 6);
            }
            finally
            {
                HostRun.FreshDevicesAndJob();
            }
        }
    }

    public class CheckBoxSettingsTests
    {
        [Fact]
        public void PointManagerShowsTheCheckedPointGroups()
        {
            // Design points start hidden so entering Item_DesignPoints can be seen turning them
            // on.
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(PointManagerSettingsArgs));
            modifier.SetBoolValue(PointManagerSettingsArgs.ShowDesignPoints, false);
            try
            {
                IWorkflow workflow = WorkflowRun.Start("PointManagerSettingsWorkflow");
                WorkflowRun.Enter(WorkflowRun.Control<GCCheckBoxGroupControl>(), "Item_DesignPoints");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.True(PointManagerSettingsArgs.ShowDesignPoints.BoolValue);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }

        [Fact]
        public void EnableSettingsKeepThePromptChoices()
        {
            // The prompt starts off so entering its item can be seen turning it on.
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(EnableSettingsArgs));
            modifier.SetBoolValue(EnableSettingsArgs.DisplayTapHoldSystemCheckMessage, false);
            try
            {
                IWorkflow workflow = WorkflowRun.Start("EnableSettingsWorkflow");
                WorkflowRun.Enter(WorkflowRun.Control<GCCheckBoxGroupControl>(), "Lbl_PromptForSystemTapHoldCheck");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.True(EnableSettingsArgs.DisplayTapHoldSystemCheckMessage.BoolValue);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }
    }

    public class CoverageMapSettingsTests
    {
        [Fact]
        public void ShowsItsTitleAndPicture()
        {
            string output = HostRun.Run("CoverageMapSettingsWorkflow");

            Assert.Contains(": Title_CoverageMapSettings", output);
            // The output names the picture the panel shows, as the panel's own resource name.
            Assert.Contains("[picture BRIMETOINTERNAL]", output);
            Assert.Contains("finished: Accepted", output);
        }
    }

    public class SelectFolderTests
    {
        [Fact]
        public void ListsTheDataFolderAndGivesBackThePickedFolder()
        {
            // The data folder holds one folder and one file; the listing prints folders with a
            // trailing slash ahead of files.
            string data = Path.Combine(Path.GetTempPath(), "gA_folder_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Backup"));
            File.WriteAllText(Path.Combine(data, "job.txt"), "x");
            PathUtility.DataDirectory = data;
            try
            {
                IWorkflow workflow = WorkflowRun.Start("SelectFolderWorkflow");
                Assert.Contains("[Backup/, job.txt]", WorkflowRun.Control<GCFolderControl>().Display);

                WorkflowRun.Enter(WorkflowRun.Control<GCFolderControl>(), Path.Combine(data, "Backup"));
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                // The picked folder comes back in the workflow's args under the backup directory
                // key.
                Assert.Equal(Path.Combine(data, "Backup"), workflow.Args.GetData(Brimeto.SCS900.Framework.WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_BACK_UP_DIR));
            }
            finally
            {
                WorkflowRun.CloseAll();
                PathUtility.DataDirectory = string.Empty;
                Directory.Delete(data, true);
            }
        }
    }

    public class BitmapWorkflowTests
    {
        [Fact]
        public void StakeMarkingShowsAPictureOnEachTab()
        {
            // The tab step chooses the second tab; the output marks the chosen tab in brackets.
            string output = HostRun.Run("ShowStakeMarkingBitmapWorkfow", "Tabs=Item_StakePlacement_TopOfStake");

            Assert.Contains("Tabs: Item_StakePlacement_Ground [Item_StakePlacement_TopOfStake]", output);
            Assert.Contains(": [picture ]", output);
            Assert.Contains("finished: Accepted", output);
        }

        [Fact]
        public void ScanningHelpShowsItsPictureAndOnlyCloses()
        {
            string output = HostRun.Run("ScanningHelpWorkflow");

            // This workflow is only closed, never accepted, so it is still open after the run.
            Assert.Contains("[picture id_MapBackground_Text]", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void UtilityLocatorHelpShowsItsText()
        {
            string output = HostRun.Run("UtilityLocatorHelpWorkflow");

            Assert.Contains(": Txt_HelpForUtilityLocatorFormat(Btn_Test)", output);
        }
    }
}
