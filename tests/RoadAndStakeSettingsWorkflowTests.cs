/*
 * Tests the road, stakeout, side slope, catch point, elevation, design name and road template
 * settings workflows. Simple cases go through HostRun.Run with "label=value" steps and check the
 * printed text and the stored arg values. Cases that need caller data, several panels or a control
 * without a label go through Drive. Drive opens a workflow, enters values into the current panel's
 * visible controls, accepts, and reads back the task name and messages. Drive keeps no state of
 * its own: everything lives in the WorkflowManager singleton and GCUIFactory statics. For that
 * reason each Drive-based test closes all workflows in finally, and Params writes stored settings
 * before a run starts.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// Runs a job step by step where the start's one accept is not enough: data its caller hands it,
    /// a run of panels, a control without a label.
    /// </summary>
    internal static class Drive
    {
        /// <summary>
        /// Steps are ordered so the caller's data is written into the args after creation but
        /// before Start, where the start can read it.
        /// </summary>
        public static IWorkflow Open(string workflow, Action<IWorkflowArgs> callerData = null)
        {
            // As the start does: the host loads the feature set plug-in.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            // Clearing here means Messages() later returns only what this run produced.
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            IWorkflow opened = WorkflowManager.Instance.CreateWorkflow(workflow);
            // A null callerData is skipped, so workflows that need no caller data open as they
            // are.
            callerData?.Invoke(opened.Args);
            opened.Start();
            return opened;
        }

        /// <summary>The controls of the panel that shows now.</summary>
        public static IHeadlessControl[] Controls()
        {
            var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
            // Only visible controls are kept, so indices such as Controls()[0] and Last() count
            // shown controls only, and a hidden control can never be matched by label.
            return panel.AllControls().OfType<IHeadlessControl>().Where(c => ((IGCUIControl)c).Visible).ToArray();
        }

        public static void Enter(IHeadlessControl control, string value)
        {
            // Entries go through the manager's Invoke rather than being called on the control
            // directly.
            WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
        }

        public static void Enter(string label, string value)
        {
            // First throws InvalidOperationException when no visible control has the label, which
            // fails the test at the step that went wrong.
            Enter(Controls().First(c => c.Label == label), value);
        }

        public static void Accept()
        {
            WorkflowManager.Instance.ActiveWorkflow.Accept();
        }

        public static string Task()
        {
            // The null-conditionals pass null to SafeToString when no workflow is active or it has
            // no current task, instead of throwing.
            return NLSmartString.SafeToString(WorkflowManager.Instance.ActiveWorkflow?.CurrentTask?.TaskName);
        }

        public static string Messages()
        {
            return string.Join("\n", GCUIFactory.Messages);
        }

        public static void CloseAll()
        {
            WorkflowManager.Instance.CloseAll();
        }

        /// <summary>
        /// Used before a run to write the stored value a workflow will start from, for example the
        /// old interval a refused entry must leave in place.
        /// </summary>
        public static WorkflowArgsQuickModifier Params(Type argsType)
        {
            return WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(argsType);
        }
    }

    public class SideSlopeTests
    {
        [Fact]
        public void EnteredSlopesAndDirectionAreStoredAndShownAgain()
        {
            // The fill is entered as 1:4, which the next run shows as 25.00% (1 / 4 = 0.25).
            string output = HostRun.Run("SideSlopeWorkflow", "Lbl_CutSlope=Slope_1_to_N", "Lbl_CutSlope=50", "Lbl_FillSlope=1:4",
                "Lbl_DirectionLeftRight=Value_RightDirection");
            Assert.Contains("finished: Accepted", output);

            // The next run starts from what was stored: cut 50 %, fill 25 %, right.
            string again = HostRun.Run("SideSlopeWorkflow", "Lbl_CutSlope=Slope_1_to_N");
            Assert.Contains("Lbl_CutSlope: [x] Slope_1_to_N 50.00%", again);
            Assert.Contains("Lbl_FillSlope: [x] Slope_1_to_N 25.00%", again);
            Assert.Contains("Lbl_DirectionLeftRight: Value_RightDirection", again);
        }

        [Fact]
        public void NeitherCutNorFillIsRefused()
        {
            // Turning both cut and fill off must bring the error and leave the workflow open.
            string output = HostRun.Run("SideSlopeWorkflow", "Lbl_CutSlope=false", "Lbl_FillSlope=false");

            Assert.Contains("Err_SelectCutFillOrBothValues", output);
            Assert.Contains("still open", output);
        }
    }

    public class StakeoutRoadSettingTests
    {
        [Fact]
        public void StationIntervalIsStoredAndAutoAdvanceFollows()
        {
            string output = HostRun.Run("StakeoutRoadSettingWorkflow", "Lbl_StationInterval=20");

            // The stored interval is compared to 6 decimal places. The output must then show the
            // auto-advance panel that follows.
            Assert.Equal(20.0, StakeoutSettingArgs.StationInterval.DoubleValue, 6);
            Assert.Contains("[Lbl_AutoAdvance]", output);
        }

        [Theory]
        [InlineData("0")]
        [InlineData("-5")]
        [InlineData("ten")]
        public void ZeroNegativeOrNoNumberIntervalIsRefusedAndTheOldOneKept(string interval)
        {
            // Stores 10 first so the check below proves the refused entry left it alone, whatever
            // an earlier test such as the 20 above left behind.
            Drive.Params(typeof(StakeoutSettingArgs)).SetDoubleValue(StakeoutSettingArgs.StationInterval, 10.0);

            string output = HostRun.Run("StakeoutRoadSettingWorkflow", "Lbl_StationInterval=" + interval);

            Assert.Contains("Err_NotAValidValue", output);
            Assert.Equal(10.0, StakeoutSettingArgs.StationInterval.DoubleValue, 6);
        }

        [Fact]
        public void SubgradeBelowIsStoredNegativeWithItsMethod()
        {
            try
            {
                // Goes through the panels in order: station interval, auto advance, tangent
                // points, then subgrade. A valid interval of 10 is given so the first accept is
                // not refused.
                Drive.Open("StakeoutRoadSettingWorkflow");
                Drive.Enter("Lbl_StationInterval", "10");
                Drive.Accept();
                Drive.Enter("Lbl_AutoAdvance", "Item_AutoAdvance_ToNextStation");
                Drive.Accept();
                Drive.Enter("Lbl_TangentPoints", "Lbl_HorizontalAndVertical");
                Drive.Accept();
                Drive.Enter("Lbl_SubgradeOffset", "0.25");
                Drive.Enter("Lbl_ApplySubgradeOffset", "Value_Below");
                Drive.Enter("OffsetMethod", "Value_Perpendicular");
                Drive.Accept();

                // After the fourth accept the road view setting task is current. The choices are
                // stored as codes: to next station 1, horizontal and vertical 2, perpendicular 1.
                // The 0.25 below the road is stored as -0.25.
                Assert.Equal("Lbl_RoadViewSetting", Drive.Task());
                Assert.Equal(1, StakeoutSettingArgs.StationAdvanceMethod.IntValue);
                Assert.Equal(2, StakeoutSettingArgs.TangentPointMethod.IntValue);
                Assert.Equal(-0.25, StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue, 6);
                Assert.Equal(1, StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection.IntValue);
                Assert.Equal(1, StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class StakeoutRoadFeatureSettingTests
    {
        [Fact]
        public void NegativeGuideLineOffsetIsRefusedAtTheLastPanel()
        {
            try
            {
                Drive.Open("StakeoutRoadFeatureSettingWorkflow");
                Drive.Enter("Lbl_StationInterval", "10");
                // Five accepts lead from the station interval to the guide line offset panel,
                // which the next assert checks is current.
                for (int panel = 0; panel < 5; panel++)
                {
                    Drive.Accept();
                }

                Assert.Equal("Lbl_GuideLineOffset", Drive.Task());
                Drive.Enter("Lbl_GuideLineOffset", "-1");
                // Minus 1 must bring the error and leave the same task current.
                Drive.Accept();

                Assert.Contains("Err_NotAValidValue", Drive.Messages());
                Assert.Equal("Lbl_GuideLineOffset", Drive.Task());
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class SubgradeOffsetSettingsTests
    {
        [Fact]
        public void StoredSubgradeShowsAsItsSizeAndDirection()
        {
            // The reverse of the case above: a stored -0.3 with type 1 is written before Open, and
            // must show as size 0.300, below, perpendicular.
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSubgrade, -0.3);
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadOffsetType, 1);
            try
            {
                Drive.Open("SubgradeOffsetSettingsWorkflow");
                string shown = string.Join("\n", Drive.Controls().Select(c => c.Label + ": " + c.Display));

                Assert.Contains("Lbl_SubgradeOffset: 0.300", shown);
                Assert.Contains("Lbl_ApplySubgradeOffset: Value_Below", shown);
                Assert.Contains("OffsetMethod: Value_Perpendicular", shown);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class SelectHeightOffsetTests
    {
        [Fact]
        public void OffsetAndItsDirectionAreStored()
        {
            // The step with nothing before "=" sets a control that has no label. The run must
            // store 0.25 and type code 1.
            string output = HostRun.Run("SelectHeightOffsetWorkflow", "Lbl_HeightOffset=0.25", "=Value_Perpendicular");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(0.25, StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffset.DoubleValue, 6);
            Assert.Equal(1, StakeoutRoadSettingWorkflowArgs.RoadSegmentVOffsetType.IntValue);
        }
    }

    public class StakeoutCatchPointSettingTests
    {
        [Fact]
        public void SingleStakeOffsetToNailIsStored()
        {
            string output = HostRun.Run("StakeoutCatchPointSettingWorkflow", "Lbl_VerticalOffsetToNail=0.15");

            Assert.Contains("finished: Accepted", output);
            // Without a method choice the single-stake method, code 0, is stored with its 0.15
            // offset.
            Assert.Equal(0, StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue);
            Assert.Equal(0.15, StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue, 6);
        }

        [Fact]
        public void BatterRailTakesItsFiveDistancesAndRefusesOneThatIsNoNumber()
        {
            // An entry of "x" for one of the five distances must stop the run with the error and
            // keep the workflow open.
            string refused = HostRun.Run("StakeoutCatchPointSettingWorkflow", "Lbl_SelectCatchpointMethodPrompt=Item_BatterRail",
                "Lbl_CutBatterRailWidth=1.2", "Lbl_CutInnerStakeOffset=x");
            Assert.Contains("Err_NotAValidValue", refused);
            Assert.Contains("still open", refused);

            // A full entry stores the batter rail as method code 2 and the perpendicular traveler
            // as type code 1; only some of the five distances are checked.
            string output = HostRun.Run("StakeoutCatchPointSettingWorkflow", "Lbl_SelectCatchpointMethodPrompt=Item_BatterRail",
                "Lbl_CutBatterRailWidth=1.2", "Lbl_CutInnerStakeOffset=0.5", "Lbl_FillBatterRailWidth=1.4",
                "Lbl_FillInnerStakeOffset=0.6", "Lbl_BatterRailTravelerLength=2", "=Value_Perpendicular");
            Assert.Contains("finished: Accepted", output);
            Assert.Equal(2, StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue);
            Assert.Equal(1.2, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth.DoubleValue, 6);
            Assert.Equal(0.6, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset.DoubleValue, 6);
            Assert.Equal(2.0, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerLen.DoubleValue, 6);
            Assert.Equal(1, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerType.IntValue);
        }
    }

    public class ChangeStakeElevationTests
    {
        // The data keys its caller hands it, as the code names them.
        private static void Caller(IWorkflowArgs args)
        {
            args.SetData("ZYX_<b", 105.5);
            args.SetData("YXW_<c", false);
            args.SetData("WVU_<e", 105.5);
            args.SetData("XWV_<d", false);
        }

        [Fact]
        public void OffsetChosenIsHandedBackToTheCaller()
        {
            try
            {
                // The first visible control must show the caller's 105.5 to three decimals.
                IWorkflow workflow = Drive.Open("ChangeStakeElevationWorkflow", Caller);
                IHeadlessControl[] controls = Drive.Controls();
                Assert.Contains("105.500", controls[0].Display);

                // The options control is found by what it shows, since it is not matched by label.
                IHeadlessControl options = controls.First(c => c.Display.Contains("Lbl_OffsetElevation"));
                Drive.Enter(options, "Lbl_OffsetElevation");
                // The value goes into the last visible control. After accept the workflow must
                // have finished and handed -0.2 and a true flag back through its args.
                Drive.Enter(Drive.Controls().Last(), "-0.2");
                Drive.Accept();

                Assert.True(workflow.IsFinished);
                Assert.Equal(-0.2, (double)workflow.Args.GetData("WVU_<e"), 6);
                Assert.True((bool)workflow.Args.GetData("YXW_<c"));
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void ElevationThatIsNoNumberIsRefused()
        {
            try
            {
                IWorkflow workflow = Drive.Open("ChangeStakeElevationWorkflow", Caller);
                IHeadlessControl options = Drive.Controls().First(c => c.Display.Contains("Lbl_ChangeElevationTo"));
                // Takes the control right after the options control. The != is a reference
                // comparison, so this relies on both Controls() calls returning the same control
                // objects; if they did not, ElementAt would throw.
                Drive.Enter(Drive.Controls().SkipWhile(c => c != options).ElementAt(1), "abc");
                Drive.Accept();

                Assert.Contains("Err_NotAValidValue", Drive.Messages());
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }

    public class EnterDesignNameTests
    {
        private static string NewProject()
        {
            // A new GUID gives each test its own project folder, so one test's design folders
            // never meet another's.
            string project = Path.Combine(Path.GetTempPath(), "gE_project_" + Guid.NewGuid().ToString("N"));
            AllSiteSettings.ProjectPath = project;
            // Both workflows below work in "Site1" under this project, so design folders land in
            // project/Site1/Designs.
            Drive.Params(typeof(OpenWOWorkflowArgs)).SetValue(OpenWOWorkflowArgs.SelectedSite, NLSmartString.FromFixedText("Site1"));
            return project;
        }

        [Fact]
        public void NewNameCreatesTheDesignFolderAndSelectsIt()
        {
            string project = NewProject();

            string output = HostRun.Run("EnterDesignNameWorkflow", "Lbl_NewDesignName1=Road A");

            Assert.Contains("finished: Accepted", output);
            Assert.True(Directory.Exists(Path.Combine(project, "Site1", "Designs", "Road A")));
            Assert.Equal("Road A", OpenWOWorkflowArgs.SelectedDesign.Value.ToString());
        }

        [Fact]
        public void EmptyOrExistingNameIsRefused()
        {
            string project = NewProject();
            // Creating "Road A" first makes the second run meet an existing name.
            Directory.CreateDirectory(Path.Combine(project, "Site1", "Designs", "Road A"));

            // A name of one space must be refused as empty.
            Assert.Contains("Err_ValueCannotBeEmpty", HostRun.Run("EnterDesignNameWorkflow", "Lbl_NewDesignName1= "));
            // "road a" differs from the existing folder only in case, and must still be refused as
            // existing and leave the workflow open.
            string output = HostRun.Run("EnterDesignNameWorkflow", "Lbl_NewDesignName1=road a");
            Assert.Contains("Err_DesignAlreadyExists", output);
            Assert.Contains("still open", output);
        }
    }

    public class KeyInRoadSettingsTests
    {
        [Fact]
        public void ChosenEntryMethodsAreStoredAsTheirCodes()
        {
            string output = HostRun.Run("KeyInRoadSettingsWorkflow", "Lbl_HalSegmentEntryMethod=Item_HalSegmentEntryMethodPI",
                "Lbl_ValSymmetricalParabolaMethod=Item_ValSymParabolaMethodCurveLeng");

            Assert.Contains("finished: Accepted", output);
            // The PI entry method is stored as code 2 and the curve-length parabola method as code
            // 4.
            Assert.Equal(2, KeyInRoadArgs.HalSegmentEntryMethod.IntValue);
            Assert.Equal(4, KeyInRoadArgs.ValSymParabolaMethod.IntValue);
        }
    }

    /// <summary>The templates a road template editor holds (what its caller hands the template workflows).</summary>
    internal class TemplateList : Brimeto.SCS900.Framework.Data.IKeyInRoadTemplateEditor
    {
        private readonly string[] names;

        public TemplateList(params string[] names)
        {
            // The names are kept in the order given.
            this.names = names;
        }

        /// <summary>
        /// The names are appended to the caller's list without clearing it first.
        /// </summary>
        public void GetTemplateList(System.Collections.Generic.List<string> list)
        {
            list.AddRange(names);
        }

        /// <summary>
        /// These members do nothing; the tests only need the template list.
        /// </summary>
        public void Activate(object road, object hal, double station)
        {
        }

        public void Deactivate()
        {
        }

        public void DeleteTemplate()
        {
        }

        public void ImportTemplate(string name)
        {
        }
    }

    public class RoadTemplateNameTests
    {
        [Fact]
        public void ImportHandsBackTheTemplatePicked()
        {
            try
            {
                // The editor offers two names. The first visible control picks the second one, and
                // the workflow must hand it back once finished.
                IWorkflow workflow = Drive.Open("ImportRoadTemplateWorkflow", a => a.SetData(BaseWorkflowArgs.Editor_Data, new TemplateList("Crown 2%", "Superelevated")));
                Drive.Enter(Drive.Controls()[0], "Superelevated");
                Drive.Accept();

                Assert.True(workflow.IsFinished);
                Assert.Equal("Superelevated", workflow.Args.GetData(BaseWorkflowArgs.RoadTemplateName_Data));
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void ExportHandsBackTheNameAndRefusesOneThatCannotBeAFileName()
        {
            try
            {
                IWorkflow workflow = Drive.Open("ExportRoadTemplateWorkflow");
                Drive.Enter("Lbl_TemplateName", "Crown/2");
                Drive.Accept();
                // The name with a slash must bring the invalid-name message and keep the workflow
                // open. A plain name then finishes and is handed back.
                Assert.Contains("InvalidNameMsg(Substring_Template, 17", Drive.Messages());
                Assert.False(workflow.IsFinished);

                Drive.Enter("Lbl_TemplateName", "Crown 2");
                Drive.Accept();
                Assert.True(workflow.IsFinished);
                Assert.Equal("Crown 2", workflow.Args.GetData("Roadway_Template_Name"));
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void SaveWithExportAsksBeforeReplacingATemplateAndNoKeepsItOpen()
        {
            // GCUIFactory.Answer is static; NO makes the first accept decline to replace "Crown
            // 2", which the editor already lists.
            GCUIFactory.Answer = MessageBoxResultType.NO;
            try
            {
                IWorkflow workflow = Drive.Open("SaveRoadTemplateWorkflow", a => a.SetData("KeyInRoadTemplateEditInfo", new TemplateList("Crown 2")));
                Drive.Enter("Lbl_TemplateName", "Crown 2");
                // The last visible control is set to "true" before the first accept.
                Drive.Enter(Drive.Controls().Last(), "true");
                Drive.Accept();

                Assert.Contains("Msg_TemplateExistsFormat(Crown 2)", Drive.Messages());
                Assert.False(workflow.IsFinished);

                // Answering YES lets the same accept finish, handing back the name and a true
                // Save_And_Not_Export.
                GCUIFactory.Answer = MessageBoxResultType.YES;
                Drive.Accept();
                Assert.True(workflow.IsFinished);
                Assert.Equal("Crown 2", workflow.Args.GetData("Roadway_Template_Name"));
                Assert.Equal(true, workflow.Args.GetData("Save_And_Not_Export"));
            }
            finally
            {
                // Cleared in finally so no later test gets an answer set here.
                GCUIFactory.Answer = null;
                Drive.CloseAll();
            }
        }
    }
}
