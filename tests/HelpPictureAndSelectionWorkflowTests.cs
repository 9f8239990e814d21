/*
 * Tests each help, picture and selection workflow by putting into the args that WorkflowManager
 * keeps for its class the data a caller would hand over, then running it either through
 * HostRun.Run, which takes field inputs and returns a text rendering, or through WorkflowRun,
 * which starts it and lets a test press controls and raise camera events directly. GivenByCaller
 * loads the plug-in assembly before fetching args and supplies an output check and unique temp
 * folders. Tests that change shared state (site or media paths, the message box answer, the
 * validate task, the icon type) set it back in finally, and WorkflowRun tests close all workflows
 * there.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Base;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    using static GivenByCaller;

    /// <summary>What a calling feature or task hands a help or selection workflow: the args the host keeps for its class.</summary>
    internal static class GivenByCaller
    {
        /// <summary>
        /// The args returned are the ones the workflow of that class reads when it runs, which is
        /// why tests set data here and then run it.
        /// </summary>
        public static IWorkflowArgs Args(string workflowClass)
        {
            // The host has loaded the plug-in before any caller runs.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            return WorkflowManager.Instance.GetWorkflowArgs(workflowClass);
        }

        public static void Shows(string output, string text)
        {
            // Carriage returns are removed so expected text can use plain \n line breaks; a
            // failure prints the expected text and the whole output.
            Assert.True(output.Replace("\r", string.Empty).Contains(text), "Not shown: " + text + "\n" + output);
        }

        public static string TempFolder(string prefix)
        {
            // A GUID in "N" format (32 hex digits, no dashes) gives each folder its own name, so
            // repeated runs never share files.
            string folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public class IconHelpTests
    {
        // The task reads its list under a hidden key, which the stand-in decoder gives back unchanged.
        private const string IconListKey = "v \u00f7\u00d6\u00b80\u00bd\u00fe\u00af\u00bb\u00ee";

        /// <summary>
        /// One icon is tied to the Add button and one has no button type, so both kinds of rows are
        /// shown.
        /// </summary>
        private static void GiveIcons()
        {
            var icons = new EntryItemList<NLSmartBitmap>();
            icons.Add(new NLSmartBitmap(16, 16), NLSmartString.FromFixedText("Measure a point"), UIBitmapButton.Add);
            icons.Add(new NLSmartBitmap(16, 16), NLSmartString.FromFixedText("Plain icon"), UIBitmapButton.NotSet);
            GivenByCaller.Args("IconHelpWorkflow").SetData(IconListKey, icons);
        }

        [Fact]
        public void ListsEachIconWithItsText()
        {
            GiveIcons();

            string output = HostRun.Run("IconHelpWorkflow");

            // An icon with a button type shows that button; one with NotSet shows its picture.
            Shows(output, ": Add: [button] | Measure a point");
            Shows(output, ": [picture ");
            Shows(output, "Plain icon");
        }

        [Fact]
        public void PressingAnIconButtonPicksItAndCloses()
        {
            GiveIcons();
            // Set to Button_None first, so the assert can only pass if pressing the button set it.
            IconHelpArgs.iconType = UIBitmapButton.Button_None;
            try
            {
                IWorkflow workflow = WorkflowRun.Start("IconHelpWorkflow");
                // The first bitmap button in the page is the Add icon's, since the icon with
                // NotSet shows a picture instead of a button.
                GCBitmapButtonControl button = WorkflowRun.Control<GCCompoundControl>().Controls.OfType<GCBitmapButtonControl>().First();
                WorkflowRun.Enter(button, string.Empty);

                Assert.Equal(UIBitmapButton.Add, IconHelpArgs.iconType);
                // Picking an icon closes the workflow with Cancelled, not Accepted.
                Assert.Equal(WorkflowResult.Cancelled, workflow.Result);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }
    }

    public class CatchpointBitmapTests
    {
        [Fact]
        public void ShowsTheCutAndFillPicturesOfTheStakingMethod()
        {
            // The picture shown depends on the staking method set in the catch point settings;
            // DUAL_STAKE has a cut and a fill picture.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs))
                .SetIntValue(StakeoutCatchPointSettingWorkflowArgs.SelectedCPMethod, (int)StakeoutCatchPointSettingWorkflowArgs.StakeType.DUAL_STAKE);

            // The Tabs input switches to the fill tab, so the output holds both pages.
            string output = HostRun.Run("ShowCatchpointBitmapWorkfow", "Tabs=Tiltle_DualStake Lbl_Fill");

            // The cut page comes first, and the tab row puts the current tab in brackets.
            Shows(output, "[Tiltle_DualStake Lbl_Cut]\n  : [picture bg]\n  Tabs: [Tiltle_DualStake Lbl_Cut] Tiltle_DualStake Lbl_Fill");
            Shows(output, "[Tiltle_DualStake Lbl_Fill]\n  : [picture bg]");
        }

        [Fact]
        public void AnotherMethodHasNoPicture()
        {
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs))
                .SetIntValue(StakeoutCatchPointSettingWorkflowArgs.SelectedCPMethod, (int)StakeoutCatchPointSettingWorkflowArgs.StakeType.None);

            string output = HostRun.Run("ShowCatchpointBitmapWorkfow");

            // StakeType.None has no picture, so the page shows [no picture].
            Shows(output, ": [no picture]");
        }
    }

    public class InputTests
    {
        // The task's data keys are hidden; the stand-in decoder gives back "" for each of them.
        private const string HiddenKey = "";

        [Fact]
        public void ShowsTheGivenValueAndKeepsWhatIsTyped()
        {
            IWorkflowArgs args = GivenByCaller.Args("InputWorkflow");
            // The validate task is cleared so a checker set by another test does not run here.
            args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.WORKFLOW_VALIDATE_DATA, null);
            args.SetData(HiddenKey, NLSmartString.FromFixedText("Old name"));

            string output = HostRun.Run("InputWorkflow", "=New name");

            Shows(output, "[Task_Input]\n  : Old name");
            Shows(output, "finished: Accepted");
            Assert.Equal("New name", args.GetData(HiddenKey).ToString());
        }

        [Fact]
        public void CallersCheckRefusesTheInput()
        {
            IWorkflowArgs args = GivenByCaller.Args("InputWorkflow");
            object checkedValue = null;
            // The checker records the value it was given, replaces the data with a message and
            // returns false; the workflow then shows that message as an error and stays open.
            args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.WORKFLOW_VALIDATE_DATA, value =>
            {
                checkedValue = value;
                args.SetData(HiddenKey, NLSmartString.FromFixedText("Name taken"));
                return false;
            });
            try
            {
                string output = HostRun.Run("InputWorkflow", "=P1");

                Assert.Equal("P1", checkedValue.ToString());
                Shows(output, "Error] Name taken");
                Shows(output, "still open");
            }
            finally
            {
                // The args persist for the class, so the checker is removed for later tests.
                args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.WORKFLOW_VALIDATE_DATA, null);
            }
        }
    }

    public class ManholeHelpTests
    {
        [Fact]
        public void ShowsThePictureOfTheManholeAndPartBeingMeasured()
        {
            IWorkflowArgs args = GivenByCaller.Args("ManholeHelpWorkflow");
            // The eccentric junction box with a floor measurement picks the title
            // Title_EccentricJunctionBox.
            args.SetData(ManholeInspectionSettingsArgs.ManholeTypeKey, ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Eccentric);
            args.SetData(ManholeInspectionSettingsArgs.MeasurementTypeKey, ManholeInspectionSettingsArgs.MeasurementType.Floor);

            string output = HostRun.Run("ManholeHelpWorkflow");

            Shows(output, "[Title_EccentricJunctionBox]");
            Shows(output, ": [picture ]");
        }
    }

    public class ViewImageTests
    {
        /// <summary>
        /// Sets the title, the image path and whether the back button shows, then runs the
        /// workflow.
        /// </summary>
        private static string ViewImage(string path, bool showBackButton)
        {
            IWorkflowArgs args = GivenByCaller.Args("ViewImageWorkflow");
            args.SetData(ViewImageWorkflowElement.TaskName, NLSmartString.FromFixedText("Photo of P1"));
            args.SetData(ViewImageWorkflowElement.ImagePath, path);
            args.SetData(ViewImageWorkflowElement.ShowBackButton, showBackButton);
            return HostRun.Run("ViewImageWorkflow");
        }

        [Fact]
        public void ShowsTheImageFile()
        {
            string folder = GivenByCaller.TempFolder("gA2_image_");
            string image = Path.Combine(folder, "P1.jpg");
            File.WriteAllBytes(image, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            try
            {
                string output = ViewImage(image, true);

                Shows(output, "[Photo of P1]");
                // The page shows the image by its full path.
                Shows(output, ": " + image);
                Shows(output, "finished: Accepted");
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AMissingImageShowsNothingAndOnlyGoesBack()
        {
            // The path is never created, so there is no image to show.
            string output = ViewImage(Path.Combine(Path.GetTempPath(), "gA2_no_such_image.jpg"), true);

            // With no picture the OK button is hidden: accept does not end the workflow.
            Shows(output, "[Photo of P1]\n  : \n");
            Shows(output, "still open");
        }
    }

    public class SelectFileTests
    {
        /// <summary>
        /// Set by Browse so each test can delete the folder in finally.
        /// </summary>
        private static string folder;

        private static IWorkflowArgs Browse(bool mustExist, bool overwrite)
        {
            folder = GivenByCaller.TempFolder("gA2_files_");
            // One .dxf and one .txt file, so the *.dxf filter must leave notes.txt out of the
            // list.
            File.WriteAllText(Path.Combine(folder, "design.dxf"), "x");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");
            IWorkflowArgs args = GivenByCaller.Args("SelectFileWorkflow");
            args.SetData(FeatureConstants.FILE_BROWSER_INIT_PATH_DATAKEY, folder);
            args.SetData(FeatureConstants.FILE_BROWSER_FILTER_NAMES_DATAKEY, new List<NLSmartString> { NLSmartString.FromFixedText("DXF") });
            args.SetData(FeatureConstants.FILE_BROWSER_EXTENSIONS_DATAKEY, new List<string> { "*.dxf" });
            // These two flags choose which checks apply: must-exist refuses a missing file,
            // overwrite asks before picking an existing one.
            args.SetData(FeatureConstants.FILE_BROWSER_MUSTEXIST_DATAKEY, mustExist);
            args.SetData(FeatureConstants.FILE_BROWSER_OVERWRITE_DATAKEY, overwrite);
            return args;
        }

        [Fact]
        public void ListsTheFilteredFilesAndGivesBackThePickedOne()
        {
            IWorkflowArgs args = Browse(mustExist: true, overwrite: false);
            try
            {
                string output = HostRun.Run("SelectFileWorkflow", "=design.dxf");

                Shows(output, "design.dxf");
                Assert.DoesNotContain("notes.txt", output);
                Shows(output, "finished: Accepted");
                // The picked file comes back as its full path under
                // FILE_BROWSER_LAST_PATH_DATAKEY.
                Assert.Equal(Path.Combine(folder, "design.dxf"), args.GetData(FeatureConstants.FILE_BROWSER_LAST_PATH_DATAKEY));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FileRulesRefuse()
        {
            Browse(mustExist: true, overwrite: false);
            try
            {
                // A file that must exist and does not.
                Shows(HostRun.Run("SelectFileWorkflow", "=missing.dxf"), "Err_FileDoesNotExist");

                // A name with characters a file name cannot hold.
                string output = HostRun.Run("SelectFileWorkflow", "=a/b.dxf");
                // The message names the entered text and the offending character, here /.
                Shows(output, "Err_InvalidCharInFileNameFormat(a/b.dxf, /)");
                Shows(output, "still open");
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void OverwritingAFileAsksFirst()
        {
            IWorkflowArgs args = Browse(mustExist: false, overwrite: true);
            // Answers No to the overwrite prompt, so the pick is dropped and the workflow stays
            // open; the answer is set back to null in finally.
            GCUIFactory.Answer = MessageBoxResultType.No;
            try
            {
                string output = HostRun.Run("SelectFileWorkflow", "=design.dxf");

                Shows(output, "Msg_OverwriteFilePrompt -> NO");
                Shows(output, "still open");
            }
            finally
            {
                GCUIFactory.Answer = null;
                Directory.Delete(folder, true);
            }
        }
    }

    public class SelectGpsLogFileTests
    {
        [Fact]
        public void ListsTheSiteFolderAndStoresThePickedLog()
        {
            string folder = GivenByCaller.TempFolder("gA2_logs_");
            File.WriteAllText(Path.Combine(folder, "rover1.T02"), "x");
            File.WriteAllText(Path.Combine(folder, "rover2.T02"), "x");
            // The log list is read from the site settings' file path, set here to the temp folder.
            SiteSettings.Instance.FilePath = folder;
            try
            {
                string output = HostRun.Run("SelectGpsLogFileWorkflow", "=rover2.T02");

                // The logs are listed separated by "; " and the picked one is marked with *.
                Shows(output, "rover1.T02; *rover2.T02");
                Shows(output, "finished: Accepted");
                // The full path of the picked log is stored in GPSLogFileArgs.LogFileName.
                Assert.Equal(Path.Combine(folder, "rover2.T02"), GPSLogFileArgs.LogFileName.Value.ToString());
            }
            finally
            {
                SiteSettings.Instance.FilePath = string.Empty;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NoLogPickedIsRefused()
        {
            string folder = GivenByCaller.TempFolder("gA2_logs_");
            SiteSettings.Instance.FilePath = folder;
            try
            {
                // No input and an empty folder leave nothing picked, which is refused with
                // Err_SelectAnItem.
                string output = HostRun.Run("SelectGpsLogFileWorkflow");

                Shows(output, "Error] Err_SelectAnItem");
                Shows(output, "still open");
            }
            finally
            {
                SiteSettings.Instance.FilePath = string.Empty;
                Directory.Delete(folder, true);
            }
        }
    }

    public class ShowDiagramTests
    {
        [Fact]
        public void ShowsTheGivenDiagramUnderItsTitle()
        {
            // These args are typed, so the title and bitmap are set as properties instead of by
            // data keys.
            var args = (ShowDiagramWorkflowArgs)GivenByCaller.Args("ShowDiagramWorkfow");
            args.WorkflowTitle = NLSmartString.FromFixedText("Antenna height");
            args.WorkflowBitmap = new NLSmartBitmap(16, 16);

            string output = HostRun.Run("ShowDiagramWorkfow");

            Shows(output, "[Antenna height]");
            Shows(output, ": [picture");
        }
    }

    public class TakePhotoTests
    {
        [Fact]
        public void TheStandInCameraTakesNoPicture()
        {
            // Run as TAKE_PHOTO with no picture taken, the page shows only the camera and cannot
            // be accepted.
            string output = HostRun.Run("TAKE_PHOTO");

            Shows(output, "[Task_TakePhoto]");
            Shows(output, ": [camera]");
            Shows(output, "still open");
        }

        [Fact]
        public void APictureTakenIsSavedAsTheNextWorkOrderPhoto()
        {
            string media = GivenByCaller.TempFolder("gA2_media_");
            // Photo_1.jpg already exists, so the new picture must be saved as Photo_2.jpg.
            File.WriteAllText(Path.Combine(media, "Photo_1.jpg"), "earlier");
            string snap = Path.GetTempFileName();
            File.WriteAllText(snap, "snap");
            WOSettings.Instance.MediaPath = media;
            try
            {
                IWorkflow workflow = WorkflowRun.Start("TakePhotoUsingCameraWorkflow");
                var camera = WorkflowRun.Control<GCCameraControl>();
                // The picture-taken event is raised through WorkflowManager.Invoke, after which
                // the control shows a preview of the snap file.
                WorkflowManager.Instance.Invoke(() => camera.UserPictureTaken(snap));
                Assert.Equal("[preview " + snap + "]", camera.Display);

                // Accepting moves the snap into the media folder: Photo_2.jpg holds "snap" and the
                // temp file is gone.
                workflow.Accept();

                string saved = Path.Combine(media, "Photo_2.jpg");
                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Equal(saved, ((TakePhotoArgs)workflow.Args).PhotoFilename);
                Assert.Equal("snap", File.ReadAllText(saved));
                Assert.False(File.Exists(snap));
            }
            finally
            {
                WorkflowRun.CloseAll();
                WOSettings.Instance.MediaPath = string.Empty;
                Directory.Delete(media, true);
                File.Delete(snap);
            }
        }

        [Fact]
        public void GoingBackFromThePreviewDeletesThePicture()
        {
            string snap = Path.GetTempFileName();
            try
            {
                IWorkflow workflow = WorkflowRun.Start("TakePhotoUsingCameraWorkflow");
                var camera = WorkflowRun.Control<GCCameraControl>();
                WorkflowManager.Instance.Invoke(() => camera.UserPictureTaken(snap));

                // Cancelling from the preview does not end the workflow; it goes back to the
                // camera and deletes the snap file.
                workflow.Cancel();

                Assert.False(workflow.IsFinished);
                Assert.Equal("[camera]", camera.Display);
                Assert.False(File.Exists(snap));
            }
            finally
            {
                WorkflowRun.CloseAll();
                File.Delete(snap);
            }
        }

        [Fact]
        public void AFailedSnapshotShowsItsError()
        {
            try
            {
                WorkflowRun.Start("TakePhotoUsingCameraWorkflow");
                var camera = WorkflowRun.Control<GCCameraControl>();
                // The NoSpace error code is shown as Err_FailedToTakeSnapshot_NoSpace.
                WorkflowManager.Instance.Invoke(() => camera.UserPictureFailed(CameraSnapFailedEventArgs.ErrorCodes.NoSpace));

                Assert.Contains("Err_FailedToTakeSnapshot_NoSpace", WorkflowRun.Messages());
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }
    }
    public class ConfigureTopbarTests
    {
        /// <summary>
        /// Hold the two bar parameters so the asserts can read what the workflow wrote into them.
        /// </summary>
        private static StringParam first;
        private static StringParam second;

        /// <summary>Hands the workflow the settings of the two bars, as a feature does.</summary>
        private static void GiveBars(string firstItems, string secondItems)
        {
            // Each bar's items are given as one comma-separated string of item names.
            first = new StringParam("TestFirstTopbar", null, firstItems);
            second = new StringParam("TestSecondTopbar", null, secondItems);
            IWorkflowArgs args = GivenByCaller.Args("ConfigureTopbarWorkflow");
            args.SetData(WorkflowParameterNames.TOPBAR1, first);
            args.SetData(WorkflowParameterNames.TOPBAR2, second);
        }

        [Fact]
        public void ShowsTheShownItemsFirstAndStoresTheCheckedOnes()
        {
            GiveBars("Z,cut1", "X");

            // Each "=name" taps that item's check box: X gets checked and cut1 unchecked, so the
            // first bar becomes "Z,X" while the second keeps "X".
            string output = HostRun.Run("wfConfigureTopbar", "=X", "=cut1");

            // The bar's items come first, checked, then the others; the first row is selected.
            Shows(output, "[Task_InformationBarFormat(1)]\n  : *[x] Z; [x] cut1; [ ] X; [ ] Y;");
            Shows(output, "finished: Accepted");
            Assert.Equal("Z,X", first.StringValue);
            Assert.Equal("X", second.StringValue);
        }

        [Fact]
        public void UpMovesTheSelectedItemUntilItIsFirst()
        {
            GiveBars("Z,cut1,Height", "X");

            // Tapping Height's check box twice selects it and leaves it checked; the third Up finds it first already.
            string output = HostRun.Run("wfConfigureTopbar", "=Height", "=Height", "Up=", "Up=", "Up=");

            Shows(output, "-- entered --\n[Task_InformationBarFormat(1)]\n  : *[x] Height; [x] Z; [x] cut1; [ ] X;");
            // Height starts third, so two Ups bring it first and the third leaves the order as it
            // is: "Height,Z,cut1".
            Assert.Equal("Height,Z,cut1", first.StringValue);
        }

        [Fact]
        public void TotalStationItemsAreOfferedOnlyWhenTheApplicationSupportsOne()
        {
            GiveBars(string.Empty, string.Empty);

            // SlopeDistance is not offered in this run's setup, so it must not appear among the
            // items.
            Assert.DoesNotContain("SlopeDistance", HostRun.Run("wfConfigureTopbar"));
        }
    }
    public class CalibrationSettingsTests
    {
        [Fact]
        public void TolerancesPlanePointsAndScaleAreKeptAndShownAgain()
        {
            // The plane point count and fixed scale are set to 0 and false first, so the run's
            // changes can be seen.
            var modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(GPSSettingsArgs));
            modifier.SetIntValue(GPSSettingsArgs.NumPtTiltPlane, 0);
            modifier.SetBoolValue(GPSSettingsArgs.UseFixedScale, false);

            // Choosing the item Item_SetScaleFactorTo1 turns UseFixedScale on.
            string first = HostRun.Run("CalibrationSettingsWorkflow", "Lbl_HorizontalTolerance=0.05", "Lbl_VerticalTolerance=0.08", "Lbl_NumPointsForInclinedPlaneComps=4", "Item_SetScaleFactorTo1=Item_SetScaleFactorTo1");
            // A second run with no input shows the stored values again, in metres with three
            // decimals: 0.05 is shown as 0.050 m.
            string again = HostRun.Run("CalibrationSettingsWorkflow");

            Shows(first, "finished: Accepted");
            Assert.Equal(4, GPSSettingsArgs.NumPtTiltPlane.IntValue);
            Assert.True(GPSSettingsArgs.UseFixedScale.BoolValue);
            Shows(again, "Lbl_HorizontalTolerance: 0.050 m\n  Lbl_VerticalTolerance: 0.080 m\n  Lbl_NumPointsForInclinedPlaneComps: 4");
            Shows(again, "Lbl_GeoidFilename: Item_DoNotUseGeoidFile");
        }

        [Fact]
        public void AnEmptyToleranceIsRefused()
        {
            // An empty vertical tolerance is refused with Err_NotAValidValue and the workflow
            // stays open.
            string output = HostRun.Run("CalibrationSettingsWorkflow", "Lbl_VerticalTolerance=");

            Shows(output, "Err_NotAValidValue");
            Shows(output, "still open");
        }
    }
}

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using Xunit;

    public class SystemSettingsTests
    {
        [Fact]
        public void AboutShowsTheVersionAndTheModulesPageShowsNoLicensedModule()
        {
            string about = HostRun.Run("SystemSettingsWorkflow");
            // The Tabs input switches to the modules page, so this run's output shows that page.
            string modules = HostRun.Run("SystemSettingsWorkflow", "Tabs=Task_Modules");

            Assert.Contains("[Task_AboutInfo]", about);
            Assert.Contains("Value_App_VersionFormat", about);
            Assert.Contains("finished: Accepted", about);

            // Every licence check of the stand-in refuses, so no module shows as installed.
            Assert.Contains("[Task_Modules]", modules);
            Assert.Contains("Value_NoInstalledModules", modules);
        }
    }
}
