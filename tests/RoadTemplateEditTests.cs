/*
 * Tests of the road template editor workflow, driven through its panel controls the way a user
 * would enter values. TemplateRoad gives one fixed cross-section at every station. Open builds a
 * straight road carrying that cross-section, puts a road selection at station 40 and the editor
 * into the workflow's args, then opens the workflow. Each test keys in nodes with AddNode, saves
 * or exports, then reopens with the same editor object so the templates it saved stay visible. The
 * shown cross-section is then read back from the map manager. GCUIFactory.Answer and open
 * workflows are shared state, so each test resets them in finally.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.ProData;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>A road whose cross-section at its stations is the one it was given (its template there).</summary>
    internal class TemplateRoad : SCS900PolyAlignment, IGCAlignment
    {
        /// <summary>
        /// Returned for every station, whatever the station point asks for.
        /// </summary>
        private readonly IGCXSection crossSection;

        public TemplateRoad(IGCPolyline line, IGCXSection crossSection)
            : base(line)
        {
            this.crossSection = crossSection;
        }

        /// <summary>
        /// Ignores stationPoint, so the editor at station 40 always starts from the one
        /// cross-section given in Open: a single node at offset 0, elevation 10.
        /// </summary>
        IGCXSection IGCAlignment.GetXSection(StationPoint stationPoint)
        {
            return crossSection;
        }
    }

    public class CreateEditRoadTemplateTests
    {
        // A road running north through (1000, 2040, 10) at station 40; the editor is open there.
        private static IWorkflow Open(KeyInProTemplateEditor editor)
        {
            var line = new SCS900Polyline();
            line.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0, 10.0), new NLLocation(1000.0, 2100.0, 10.0), false, 0, 0));
            var road = new RoadSelectionModel
            {
                Alignment = new TemplateRoad(line, new GCXSection(40.0, new NLLocation(1000.0, 2040.0, 10.0), 0.0, new[] { new NLLocation(0.0, 10.0) })),
                StationPoint = new StationPoint(new NLLocation(1000.0, 2040.0, 10.0), 40.0),
            };
            // The road selection and the editor go into the workflow args before it opens. Passing
            // the same editor again on reopen is what lets a later open see templates saved
            // earlier.
            return Drive.Open("CreateEditRoadTemplateWorkflow", a =>
            {
                a.SetData(CGCDataStringUtility.GeneralDataStrings.kNameRoadSelectionModel, road);
                a.SetData(CGCDataStringUtility.GeneralDataStrings.kNameKeyInRoadTemplateEditor, editor);
            });
        }

        private static KeyInProTemplateEditor EditorAtStation40()
        {
            var editor = new KeyInProTemplateEditor();
            editor.Activate(1, 1, 40.0);
            return editor;
        }

        private static IHeadlessControl[] Shown()
        {
            // The panel is re-read on every call, so controls added or replaced after an entry are
            // found. A panel that is not a GCExpandablePanel throws here.
            var panel = (GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel;
            return panel.AllControls().OfType<IHeadlessControl>().ToArray();
        }

        /// <summary>Keys in a node as a user would: its code, horizontal offset and slope (or vertical distance), then adds it.</summary>
        private static void AddNode(string code, string hOffset, params string[] slope)
        {
            Drive.Enter(Shown().First(c => c.Label == "Lbl_NodeCode"), code);
            // The horizontal offset box is the first editable text control with an empty label.
            Drive.Enter(Shown().OfType<GCEditableTextControl>().First(c => c.Label == string.Empty), hOffset);
            GCEnterSlopeControl vertical = Shown().OfType<GCEnterSlopeControl>().First();
            foreach (string entry in slope)
            {
                // Entries go in order into one slope control, so a mode word such as
                // VerticalDistance switches the input before its value, e.g. -0.05.
                Drive.Enter(vertical, entry);
            }

            // The add-node button is pressed by entering an empty value into it.
            Drive.Enter(Shown().First(c => c.Label == "kAddNormalNode"), string.Empty);
        }

        private static GCXSection ShownXSection()
        {
            // Reads the cross-section the map manager's cross-section map currently shows, i.e.
            // the template at the station.
            return (GCXSection)((GCMapManager)WorkflowManager.Instance.MapManager).XSectionMap.XSection;
        }

        [Fact]
        public void KeyedInTemplateIsSavedAtTheStationAndExported()
        {
            KeyInProTemplateEditor editor = EditorAtStation40();
            // Message-box queries such as Query_InsertNodeToRight are answered yes. It is set back
            // to null in finally so later tests get no automatic answers.
            GCUIFactory.Answer = MessageBoxResultType.YES;
            try
            {
                IWorkflow workflow = Open(editor);

                // From the centre line (to the right, as asked): 3.6 m at -2 %, then 1 m shoulder 0.05 m down.
                AddNode("EP", "3.6", "-2%");
                AddNode("SH", "1.0", "VerticalDistance", "-0.05");
                Assert.Contains("Query_InsertNodeToRight", Drive.Messages());
                Drive.Accept();

                // The save panel opens: a name, and the template exported too.
                Assert.Equal("Task_SaveTemplate", Drive.Task());
                Drive.Enter("Lbl_TemplateName", "Crown 3.6");
                // The last control on the save panel is the export switch.
                Drive.Enter(Drive.Controls().Last(), "true");
                Drive.Accept();

                Assert.True(workflow.IsFinished);
                Assert.Equal(true, workflow.Args.GetData(CGCDataStringUtility.GeneralDataStrings.kNameIsRoadTemplateMofied));
                var listed = new List<string>();
                editor.GetTemplateList(listed);
                Assert.Equal(new[] { "Crown 3.6" }, listed);
                string name;
                Assert.NotNull(editor.GetActiveTemplate(out name));
                Assert.Equal("Crown 3.6", name);

                // Opened again at the station, the template saved there shows: 10 - 3.6 * 0.02 = 9.928, then 9.878.
                Drive.CloseAll();
                Open(editor);
                GCXSection shown = ShownXSection();
                // Elevations are compared to six decimal places at the given offsets.
                Assert.Equal(9.928, shown.GetOffsetLoc(3.6).z, 6);
                Assert.Equal(9.878, shown.GetOffsetLoc(4.6).z, 6);
            }
            finally
            {
                GCUIFactory.Answer = null;
                Drive.CloseAll();
            }
        }

        [Fact]
        public void ANodeWithoutOffsetsAndExportingTheCentreLineAloneAreRefused()
        {
            try
            {
                var workflow = (PanelBasedWorkflow)Open(EditorAtStation40());

                // An offset of 0 with a vertical distance of 0 gives no length, so the node is
                // refused.
                AddNode("X", "0", "VerticalDistance", "0");
                Assert.Contains("Err_NeedNonZeroDistance", Drive.Messages());

                workflow.PressLeftBarButton(UIBitmapButton.GENERIC_SAVE_AS);
                // With only the centre line defined, save-as is refused and the workflow stays
                // active.
                Assert.Contains("Err_DefineTemplate", Drive.Messages());
                Assert.Same(workflow, WorkflowManager.Instance.ActiveWorkflow);
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void ExportedTemplateImportsAndCopiesToTheOtherSide()
        {
            GCUIFactory.Answer = MessageBoxResultType.YES;
            try
            {
                KeyInProTemplateEditor editor = EditorAtStation40();
                var workflow = (PanelBasedWorkflow)Open(editor);
                // 4 m at +2 % puts the edge at 10 + 4 × 0.02 = 10.08.
                AddNode("EP", "4", "2%");
                workflow.PressLeftBarButton(UIBitmapButton.GENERIC_SAVE_AS);
                Drive.Enter("Lbl_TemplateName", "Rise 2");
                Drive.Accept();
                Drive.CloseAll();

                // A fresh edit at the station imports it from the list, copies its right side to the left and saves it there.
                workflow = (PanelBasedWorkflow)Open(editor);
                workflow.PressLeftBarButton(UIBitmapButton.GENERIC_OPEN);
                // The first control on the open panel picks the template from the list.
                Drive.Enter(Drive.Controls()[0], "Rise 2");
                Drive.Accept();
                workflow.PressLeftBarButton(UIBitmapButton.GENERIC_RIGHT_TO_LEFT);
                Drive.Accept();
                // The name box starts with the imported name. The later asserts show that saving
                // under Both 2 at the station leaves the template list holding only Rise 2.
                Assert.Equal("Rise 2", Drive.Controls().First(c => c.Label == "Lbl_TemplateName").Display);
                Drive.Enter("Lbl_TemplateName", "Both 2");
                Drive.Accept();
                Assert.True(workflow.IsFinished);

                var listed = new List<string>();
                editor.GetTemplateList(listed);
                Assert.Equal(new[] { "Rise 2" }, listed);
                Drive.CloseAll();
                Open(editor);
                GCXSection shown = ShownXSection();
                // Both sides read 10.08, so the right-to-left copy mirrored the +2 % rise to -4 m.
                Assert.Equal(10.08, shown.GetOffsetLoc(-4.0).z, 6);
                Assert.Equal(10.08, shown.GetOffsetLoc(4.0).z, 6);
            }
            finally
            {
                GCUIFactory.Answer = null;
                Drive.CloseAll();
            }
        }
    }
}
