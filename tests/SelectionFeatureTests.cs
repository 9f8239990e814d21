namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// A selection feature run as the start runs it (Init, the work order feature, then a change to the
    /// feature), with the user's input on its top bar: the start's Label=value entries reach workflow
    /// panels only, so the top bar control is found and entered here. The job holds the point P7 and
    /// the line L7; nothing is selected or set as reference line before.
    /// </summary>
    internal sealed class SelectionFeatureRun : IDisposable
    {
        private readonly HostController host;

        public SelectionFeatureRun(string feature)
        {
            HostRun.FreshDevicesAndJob();
            GCUIFactory.Messages.Clear();
            GlobalData.LastSelectedPoint = null;
            GlobalData.LastStakeoutObject = null;
            GlobalData.LastReferenceLine = null;
            GlobalData.ReferencePolyLine = null;
            GlobalData.ReferenceAlignment = null;
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs)).SetIntValue(StakeoutSettingArgs.HasBeenShown, 0);
            Point = SCS900ShapeObjectDB.Instance.GetPointByName("P7") ?? SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(1000, 2000, 100), "P7");
            Line = new JobPolyline { Name = "L7" };
            Line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(1000, 2000, 100), "A"), new LocationPoint(new NLLocation(1000, 2100, 110), "B")));
            SCS900ShapeObjectDB.Instance.AddJobPolyline(Line);

            host = new HostController();
            Shown = host.Change("ChangeFeature", feature).GetType().Name;
        }

        public IGCPoint Point { get; }

        public JobPolyline Line { get; }

        /// <summary>The feature the change brought.</summary>
        public string Shown { get; }

        public string Top
        {
            get { return host.Top; }
        }

        /// <summary>The top bars as the start prints them: each control's label and value, each scrolling item's text.</summary>
        public string Topbar
        {
            get
            {
                return string.Join("\n", host.MainForm.Topbars.OfType<GCFixedTopbarControl>().Select(t => string.Join(" | ", t.Controls.OfType<IHeadlessControl>().Select(c => c.ToString())))
                    .Concat(host.MainForm.Topbars.OfType<GCScrollingTopbarControl>().Select(t => string.Join(" | ", t.Items.Select(i => i.Text)))));
            }
        }

        public string Messages
        {
            get { return string.Join("\n", GCUIFactory.Messages.Select(m => m.ToString())); }
        }

        /// <summary>The user keys a value into the top bar control with this label.</summary>
        public void Enter(string label, string value)
        {
            IHeadlessControl control = host.MainForm.Topbars.OfType<GCFixedTopbarControl>().SelectMany(t => t.Controls).OfType<IHeadlessControl>().Single(c => c.Label == label);
            WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
        }

        /// <summary>The host changes to another feature, as a feature's event asks it.</summary>
        public void Change(string feature)
        {
            host.Change("ChangeFeature", feature);
        }

        /// <summary>The user presses Enter on the main window.</summary>
        public void PressEnter()
        {
            WorkflowManager.Instance.Invoke(() => host.MainForm.UserKeyDown(Keys.Enter));
        }

        public void Dispose()
        {
            host.Close();
            SCS900ShapeObjectDB.Instance.DeletePoint(Point);
            GlobalData.LastSelectedPoint = null;
            GlobalData.LastStakeoutObject = null;
            GlobalData.LastReferenceLine = null;
            GlobalData.ReferencePolyLine = null;
            GlobalData.ReferenceAlignment = null;
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs)).SetIntValue(StakeoutSettingArgs.HasBeenShown, 0);
            HostRun.FreshDevicesAndJob();
        }
    }

    /// <summary>The point pick of FEATURE_COGO_KEYIN_OCCUPY.</summary>
    public class PointSelectionFeatureTests
    {
        [Fact]
        public void APointKeyedInIsSelectedAndTheFeatureStays()
        {
            using (var run = new SelectionFeatureRun("FEATURE_COGO_KEYIN_OCCUPY"))
            {
                Assert.Equal("PointSelectionFeature", run.Shown);
                Assert.Contains("Lbl_PointName: Value_Pick | List_List: [button]", run.Topbar);

                run.Enter("Lbl_PointName", "p7");
                run.PressEnter();

                // The name is looked up in the job (any case) and the point becomes the last selected
                // point; the switch to FEATURE_TYPE.DefaultPoint finds no feature, so this one stays.
                Assert.Same(run.Point, GlobalData.LastSelectedPoint);
                Assert.Contains("Lbl_PointName: P7", run.Topbar);
                Assert.Equal("PointSelectionFeature", run.Top);
                Assert.Equal(string.Empty, run.Messages);
            }
        }

        [Fact]
        public void NoNameIsRefused()
        {
            using (var run = new SelectionFeatureRun("FEATURE_COGO_KEYIN_OCCUPY"))
            {
                run.Enter("Lbl_PointName", string.Empty);
                run.PressEnter();

                Assert.Contains("Err_SelectAnItem", run.Messages);
                Assert.Null(GlobalData.LastSelectedPoint);
            }
        }
    }

    /// <summary>The object pick of FEATURE_CODE_FXL_NO_MAP, through the stake out selection it shares.</summary>
    public class StakeTapHandlerTests
    {
        [Fact]
        public void APointKeyedInBecomesTheStakeoutObjectAndEnterStopsAtTheRefusedLicence()
        {
            using (var run = new SelectionFeatureRun("FEATURE_CODE_FXL_NO_MAP"))
            {
                Assert.Equal("StakeTapHandler", run.Shown);

                // Leaving the box looks the name up: the point is the last stake out object.
                run.Enter("Lbl_MapObject", "P7");
                Assert.Same(run.Point, GlobalData.LastStakeoutObject);
                Assert.Contains("Lbl_PointName: P7 | List_List: [button] | SelectLine: [button]", run.Topbar);

                // Enter runs the stake out licensing workflow, which refuses: Enter goes no further (the
                // point method is not kept as the last object method, nothing is stacked) and this feature stays.
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs)).SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 0);
                run.PressEnter();
                Assert.Equal(0, SelectObjectsWorkflowArgs.LastObjectMethod.IntValue);
                Assert.Equal("StakeTapHandler", run.Top);
                Assert.Equal(string.Empty, run.Messages);
            }
        }
    }

    /// <summary>The line pick of FEATURE_COGO_KEYIN_BACKSIGHT.</summary>
    public class FeatureVariantElevenTests
    {
        [Fact]
        public void ALineKeyedInBecomesTheReferenceLine()
        {
            using (var run = new SelectionFeatureRun("FEATURE_COGO_KEYIN_BACKSIGHT"))
            {
                Assert.Equal("FeatureVariantEleven", run.Shown);

                run.Enter("Lbl_LineName", "L7");
                Assert.Same(run.Line, GlobalData.LastReferenceLine);
                run.PressEnter();

                // Enter hands the line to the host as reference line; the switch to
                // FEATURE_TYPE.MOUSE_EVENT finds no feature, so this one stays.
                Assert.Same(run.Line, GlobalData.ReferencePolyLine);
                Assert.Contains("Lbl_LineName: L7", run.Topbar);
                Assert.Equal("FeatureVariantEleven", run.Top);
                Assert.Equal(string.Empty, run.Messages);
            }
        }

        [Fact]
        public void AnUnknownNameIsRefused()
        {
            using (var run = new SelectionFeatureRun("FEATURE_COGO_KEYIN_BACKSIGHT"))
            {
                run.Enter("Lbl_LineName", "NOPE");
                run.PressEnter();

                Assert.Contains("Err_ObjectNameDoesntExistFormat(NOPE)", run.Messages);
                Assert.Null(GlobalData.LastReferenceLine);
                Assert.Null(GlobalData.ReferencePolyLine);
            }
        }
    }

    /// <summary>The road pick of FEATURE_COGO_KEYIN_SIGHTING.</summary>
    public class RoadReferenceLineFeatureTests
    {
        [Fact]
        public void ARoadKeyedInBecomesTheReferenceLine()
        {
            using (var run = new SelectionFeatureRun("FEATURE_COGO_KEYIN_SIGHTING"))
            {
                Assert.Equal("RoadReferenceLineFeature", run.Shown);
                Assert.Contains("Report_SelectRoadJob: Value_Pick | List_List: [button]", run.Topbar);
                run.Line.Type = PolylineType.Road;

                run.Enter("Report_SelectRoadJob", "L7");
                run.PressEnter();

                Assert.Same(run.Line, GlobalData.LastReferenceLine);
                Assert.Same(run.Line, GlobalData.ReferencePolyLine);
                Assert.Contains("Lbl_RoadName: L7", run.Topbar);
                Assert.Equal("RoadReferenceLineFeature", run.Top);
            }
        }
    }
}
