/*
 * Tests drive the job's code-list and mark-up workflows through HostRun.Run, where each
 * "label=value" string fills the field with that label, and then check the text output, the job's
 * code list, the saved file and the workflow args left behind. JobCodeList.CodeList must run first
 * in each code-list test: it clears and refills the shared job code list of
 * SCS900ShapeObjectDB.Instance and deletes its file, so every test starts from the same codes. The
 * favorite tests also seed the last filter and the slot parameters in JobPointsAndArgs.Params
 * before running. The issue and supervisor report tests hand their code either through the static
 * FxlFile.IssueFXLCode or through the workflow's args, and the static is set back to null
 * afterwards.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.IO;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>What the code list tests share: a job code list of known codes.</summary>
    internal static class JobCodeList
    {
        /// <summary>The job's code list, emptied, holding the given codes (in their categories), saved to a file not yet written.</summary>
        public static FxlFile CodeList(params FxlCode[] codes)
        {
            // The lists are cleared in place on the object the database hands out, because the
            // asserts read this same object after the workflow has run and expect its edits to be
            // there.
            FxlFile file = SCS900ShapeObjectDB.Instance.GetFxlFile();
            file.m_CodeLists.Clear();
            file.m_CategoryGroupList.Clear();
            file.m_GroupLists.Clear();
            // A fixed file name in the temp folder; deleting it first lets a test use File.Exists
            // to tell whether the workflow saved, and File.Delete does nothing when the file is
            // absent.
            file.FileName = Path.Combine(Path.GetTempPath(), "JobCodeListTests.fxl");
            File.Delete(file.FileName);
            foreach (FxlCode code in codes)
            {
                file.m_CodeLists.Add(code);
                // Only codes with a category go into a category group: Code("POLE", "Pole",
                // category: "Utilities") lands in both the code list and the Utilities group,
                // while TREE lands only in m_CodeLists.
                if (code.GetCategory() != null)
                {
                    file.GetOrAddCategoryGroup(code.GetCategory()).AddGroupFeatureCode(code);
                }
            }

            return file;
        }

        /// <summary>
        /// Builds a code of the given feature type, a point unless told otherwise, whose property
        /// carries the name and the optional category.
        /// </summary>
        public static FxlCode Code(string code, string name, FXLFILE_FEATURE feature = FXLFILE_FEATURE.FXLFT_POINT, string category = null)
        {
            var fxlCode = new FxlCode(code, feature);
            fxlCode.SetProperty(new FxlCodeProperty { sName = name, sCategory = category });
            return fxlCode;
        }
    }

    public class FxlNewCodeEditTests
    {
        [Fact]
        public void TheNewCodeIsAddedToTheListAndItsCategoryAndSaved()
        {
            FxlFile file = JobCodeList.CodeList(JobCodeList.Code("TREE", "Tree"));

            // The feature type Item_Line makes a line code, which is why assert 132 expects
            // IsPointFeatureCode to be false.
            string output = HostRun.Run("FXLFILE_EDIT", "Label_Name_FXL=Kerb stone", "Label_Code_FXL=KERB",
                "Label_FXL_Feature_Type=Item_Line", "Label_FXL_Include_In_Surface=Value_Yes");

            // No category is entered, so the category field shows Item_Category_else, and assert
            // 135 finds the new code in that group.
            Assert.Contains("Item_Category_FXL: Item_Category_else", output);
            Assert.Contains("finished: Accepted", output);
            Assert.True(file.FindCode("KERB", out FxlCode kerb));
            Assert.False(kerb.IsPointFeatureCode());
            Assert.True(kerb.IsCodeInSurface());
            Assert.Equal("Kerb stone", kerb.GetName());
            Assert.Contains(kerb, file.GetCategoryGroup("Item_Category_else").m_GroupFeatureCodes);
            // The workflow also records the code it just created in LastCreatedCode.
            Assert.Equal("KERB", FxlFavoriteEditWorkflowArgs.LastCreatedCode.StringValue);

            // The saved file reads back with both codes.
            var saved = new FxlFile();
            // Loading a fresh FxlFile from the same path proves the save wrote both the earlier
            // code and the new one, with its name, category and surface flag.
            saved.LoadFromFile(file.FileName);
            Assert.True(saved.FindCode("TREE", out _));
            Assert.True(saved.FindCode("KERB", out FxlCode savedKerb));
            Assert.Equal("Kerb stone", savedKerb.GetName());
            Assert.Equal("Item_Category_else", savedKerb.GetCategory());
            Assert.True(savedKerb.IsCodeInSurface());
        }

        /// <summary>
        /// Four refusals against a list holding TREE/Tree: an empty name, a code of a single space,
        /// the code TREE already taken and the name Tree already taken.
        /// </summary>
        [Theory]
        [InlineData("Label_Name_FXL=", "Label_Code_FXL=KERB", "Err_Enter_FXL_Name")]
        [InlineData("Label_Name_FXL=Kerb", "Label_Code_FXL= ", "Err_Enter_FXL_Code")]
        [InlineData("Label_Name_FXL=Kerb", "Label_Code_FXL=TREE", "Err_Duplicate_FXL_Code")]
        [InlineData("Label_Name_FXL=Tree", "Label_Code_FXL=KERB", "Err_Duplicate_FXL_Name")]
        public void AMissingOrTakenNameOrCodeIsRefused(string name, string code, string message)
        {
            FxlFile file = JobCodeList.CodeList(JobCodeList.Code("TREE", "Tree"));

            string output = HostRun.Run("FXLFILE_EDIT", name, code);

            Assert.Contains(message, output);
            // On a refusal the workflow stays open, the list still holds only TREE and no file is
            // written.
            Assert.Contains("still open", output);
            Assert.Single(file.m_CodeLists);
            Assert.False(File.Exists(file.FileName));
        }
    }

    public class FxlFavoriteEditTests
    {
        /// <summary>
        /// Stores which list the favorite editor opens on (all codes or one category) and, for a
        /// category, its group name.
        /// </summary>
        private static void LastFilter(FXLFILE_FILTER filter, string group)
        {
            JobPointsAndArgs.Params.SetIntValue(FxlFavoriteEditWorkflowArgs.LastFavoriteType, (int)filter);
            JobPointsAndArgs.Params.SetValue(FxlFavoriteEditWorkflowArgs.LastFavoriteGroup, Brimeto.Notelib.NLSmartString.FromFixedText(group));
        }

        /// <summary>
        /// Writes one favorite slot parameter directly, as an earlier edit would have left it.
        /// </summary>
        private static void Favorite(Brimeto.SCS900.Framework.Workflow.StringParam param, string code)
        {
            JobPointsAndArgs.Params.SetValue(param, Brimeto.Notelib.NLSmartString.FromFixedText(code));
        }

        [Fact]
        public void TheSlotsOfAllCodesAreEditedAndShownOnTheFavoriteButtons()
        {
            JobCodeList.CodeList(JobCodeList.Code("TREE", "Tree"), JobCodeList.Code("KERB", "Kerb", FXLFILE_FEATURE.FXLFT_LINESTRING));
            LastFilter(FXLFILE_FILTER.All, string.Empty);
            // Six slots are seeded, slot 0 with TREE and the rest empty, so what the editor shows
            // before the edit is known.
            for (int i = 0; i < 6; i++)
            {
                Favorite(FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInAll(i), i == 0 ? "TREE" : string.Empty);
            }

            // Field labels count from 1 and slots from 0: clearing "Label_Code_FXL 1" empties slot
            // 0 and "Label_Code_FXL 2=KERB" fills slot 1.
            string output = HostRun.Run("FxlFavoriteEditWorkflow", "Label_Code_FXL 1=", "Label_Code_FXL 2=KERB");

            // The output shows the seeded TREE in the first field before the edit clears it.
            Assert.Contains("Label_Code_FXL 1: TREE", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Equal(string.Empty, FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInAll(0).StringValue);
            Assert.Equal("KERB", FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInAll(1).StringValue);
            // With the All filter the favorite read by GetFavoriteCode at index 1 must also be
            // KERB, since the favorite buttons show those values.
            Assert.Equal("KERB", FxlFavoriteEditWorkflowArgs.GetFavoriteCode(1).StringValue);
        }

        [Fact]
        public void ACategoryListOffersOnlyItsCodes()
        {
            // KERB has no category and POLE is in Utilities, so a list filtered to the Utilities
            // category can offer only POLE.
            JobCodeList.CodeList(JobCodeList.Code("KERB", "Kerb"), JobCodeList.Code("POLE", "Pole", category: "Utilities"));
            LastFilter(FXLFILE_FILTER.Category, "Utilities");

            string output = HostRun.Run("FxlFavoriteEditWorkflow", "Label_Code_FXL 3=POLE");

            Assert.DoesNotContain("KERB", output);
            Assert.Contains("finished: Accepted", output);
            // Label 3 maps to slot index 2 of the Utilities category's own slots.
            Assert.Equal("POLE", FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInCategory("Utilities", 2).StringValue);
        }

        [Fact]
        public void ACodeInTwoSlotsIsRefused()
        {
            JobCodeList.CodeList(JobCodeList.Code("TREE", "Tree"));
            LastFilter(FXLFILE_FILTER.All, string.Empty);

            // The same code in slots 1 and 4 is refused as a duplicate and the workflow stays
            // open.
            string output = HostRun.Run("FxlFavoriteEditWorkflow", "Label_Code_FXL 1=TREE", "Label_Code_FXL 4=TREE");

            Assert.Contains("Err_Duplicate_FXL_Code", output);
            Assert.Contains("still open", output);
        }
    }

    public class IssueFXLMarkUpTests
    {
        [Fact]
        public void TheNoteIsKeptForTheIssuePointNamedAfterTheLastOne()
        {
            // With no host issue code the workflow falls back to its own note attribute, Lbl_Note.
            FxlFile.IssueFXLCode = null;
            // A point already named DefPtName_IssueReport exists, so the issue point gets the next
            // name, DefPtName_IssueReport1.
            JobPointsAndArgs.PutPoint("DefPtName_IssueReport", 100.0, 200.0, 3.0);
            // The args are fetched before the run so the IssueFXL they hold can be read once it
            // has finished.
            var args = (SaveObjectWorkflowArgs)JobPointsAndArgs.ArgsOf("IssueFXLMarkUpWorkflow");

            string output = HostRun.Run("IssueFXLMarkUpWorkflow", "Lbl_Note=Cracked kerb");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal("DefPtName_IssueReport1", SaveObjectWorkflowArgs.LastPointName.StringValue);
            // Attribute 0 of the issue code is the note field just filled in.
            args.IssueFXL.GetAttribute(0, out FXLAttribute note);
            Assert.Equal("Lbl_Note", note.m_sName);
            Assert.Equal("Cracked kerb", ((FXLStringAttribute)note).GetUserValue());
        }

        [Fact]
        public void TheHostsIssueCodeIsUsedWhenItHasOne()
        {
            // The host's issue code ISSUE with its one string attribute, Defect, replaces the
            // Lbl_Note field, as the DoesNotContain check on the output shows.
            var issue = new FxlCode("ISSUE", FXLFILE_FEATURE.BRIMETO_FEATURE);
            issue.AppendAttribute(new FXLStringAttribute { m_sName = "Defect" });
            FxlFile.IssueFXLCode = issue;
            var args = (SaveObjectWorkflowArgs)JobPointsAndArgs.ArgsOf("IssueFXLMarkUpWorkflow");
            try
            {
                string output = HostRun.Run("IssueFXLMarkUpWorkflow", "Defect=Pothole");

                Assert.DoesNotContain("Lbl_Note", output);
                Assert.Contains("finished: Accepted", output);
                Assert.Equal("ISSUE", args.IssueFXL.GetCodeName());
                args.IssueFXL.GetAttribute(0, out FXLAttribute defect);
                Assert.Equal("Pothole", ((FXLStringAttribute)defect).GetUserValue());
            }
            finally
            {
                // Set back to null so later tests get the workflow's own note attribute.
                FxlFile.IssueFXLCode = null;
            }
        }
    }

    public class SupervisorReportMarkUpTests
    {
        /// <summary>The supervisor report DAILY (one attribute, Weather) handed to the workflow, to be written to the directory.</summary>
        private static void DailyReport(string directory)
        {
            // The report code DAILY has one string attribute, Weather, and is wrapped in an
            // FxlCodeAttribute record.
            var code = new FxlCode("DAILY", FXLFILE_FEATURE.BRIMETO_FEATURE);
            code.AppendAttribute(new FXLStringAttribute { m_sName = "Weather" });
            var record = new FxlCodeAttribute(code);
            Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args = JobPointsAndArgs.ArgsOf("SupervisorReportMarkUpWorkflow");

            // The task's key is a hidden string, which the decoder gives back unchanged (empty).
            args.SetData(string.Empty, record);
            // FEATURE_DATA carries the record to fill in and DIRECTORY the folder the report file
            // is written to.
            args.SetData("FEATURE_DATA", record);
            args.SetData("DIRECTORY", directory);
        }

        [Fact]
        public void TheEnteredValuesAreWrittenToTheReport()
        {
            string directory = Path.Combine(Path.GetTempPath(), "SupervisorReports");
            Directory.CreateDirectory(directory);
            // An earlier report is deleted so the content check can only pass on this run's file.
            File.Delete(Path.Combine(directory, "DAILY.rtf"));
            DailyReport(directory);

            string output = HostRun.Run("COMPACT_OBJECT", "Weather=Sunny");

            Assert.Contains("Msg_ReportCreated", output);
            Assert.Contains("finished: Accepted", output);
            // The file is named after the code, DAILY.rtf, and holds each attribute as "name:
            // value".
            Assert.Contains("Weather: Sunny", File.ReadAllText(Path.Combine(directory, "DAILY.rtf")));
        }

        [Fact]
        public void AReportThatCannotBeWrittenIsReported()
        {
            // The folder is never created, so writing the report fails: the error message appears
            // and the workflow does not finish accepted.
            DailyReport(Path.Combine(Path.GetTempPath(), "SupervisorReportNoSuchFolder"));

            string output = HostRun.Run("COMPACT_OBJECT", "Weather=Sunny");

            Assert.Contains("Err_ErrorWhileCreatingReport", output);
            Assert.DoesNotContain("finished: Accepted", output);
        }
    }
}
