/*
 * Checks the review and edit data workflow's compute tasks against numbers worked out by hand. The
 * first two tests run the whole workflow through HostRun.Run and search its printed text. The
 * others first seed job points with Point, then call Compute. Compute opens the workflow, presses
 * a task's left-bar button, taps the map at each location and optionally acts on the panel. It
 * returns one "Label: Display" line per panel control for the asserts to search. Points live in
 * the shared job database, so each test uses its own names and coordinates.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;
    using System.Reflection;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class ReviewEditDataTests
    {
        [Fact]
        public void OpensOnTheVolumeTaskWhoseAcceptWaitsForABoundary()
        {
            // With no steps the run stops at its opening task, and the output must show the volume
            // and boundary labels and report the workflow as still open.
            string output = HostRun.Run("ReviewEditDataWorkflow");

            Assert.Contains("Lbl_ComputeVolume", output);
            Assert.Contains("Lbl_SelectBoundary", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void TheHelpButtonOpensTheIconHelp()
        {
            // The distance task shows its list button: the help lists it with the task's other icons.
            string output = HostRun.Run("ReviewEditDataWorkflow", "Button=ComputeDistance", "Button_Help=");

            Assert.Contains("[Task_IconHelp]", output);
        }

        [Fact]
        public void DistanceBetweenTwoTappedJobPoints()
        {
            // The taps below miss these points by a few tenths. Tap to tap gives dE 2.8 and dN
            // 3.6, about 4.561, so the expected 5.000 only holds if each tap picks the stored
            // point.
            Point("B1D1", 1000, 1000, 10);
            Point("B1D2", 1003, 1004, 12);

            string shown = Compute(UIBitmapButton.ComputeDistance, Tap(1000.4, 1000.3), Tap(1003.2, 1003.9));

            // dE 3, dN 4: 5.000 in plan; dZ 2: sqrt(25 + 4) = 5.385 along the slope.
            Assert.Contains("Horizontal distance: 5.000", shown);
            Assert.Contains("Slope distance: 5.385", shown);
        }

        [Fact]
        public void TotalDistanceAddsTheLegsInPlan()
        {
            // The legs are T1 to T2, 3 east and 4 north (5), and T2 to T3, 6 north (6).
            Point("B1T1", 3000, 3000, 0);
            Point("B1T2", 3003, 3004, 0);
            Point("B1T3", 3003, 3010, 0);

            string shown = Compute(UIBitmapButton.ComputeTotalDistance, Tap(3000, 3000), Tap(3003, 3004), Tap(3003, 3010));

            // 5 (3-4-5) + 6 (due north) = 11.
            Assert.Contains("Total distance: 11.000", shown);
        }

        [Fact]
        public void AngleAtTheSecondPoint()
        {
            Point("B1A1", 2000, 2000, 0);
            Point("B1A2", 2004, 2000, 0);
            Point("B1A3", 2007, 2004, 0);

            // The middle tap is the vertex the angle is measured at.
            string shown = Compute(UIBitmapButton.ComputeAngle, Tap(2000, 2000), Tap(2004, 2000), Tap(2007, 2004));

            // Back to the first (-1, 0), on to the third (0.6, 0.8): acos(-0.6) = 126.870 degrees.
            Assert.Contains("Angle: 126.870", shown);
        }

        [Fact]
        public void DownAndOutFromTheFirstPoint()
        {
            Point("B1O1", 4000, 4000, 20);
            Point("B1O2", 4006, 4008, 15);

            // Tap order matters here: the expected Down is the first point's 20 minus the second
            // point's 15.
            string shown = Compute(UIBitmapButton.ComputeDownAndOut, Tap(4000, 4000), Tap(4006, 4008));

            // 6-8-10 in plan; 20 - 15 = 5 down.
            Assert.Contains("Out: 10.000", shown);
            Assert.Contains("Down: 5.000", shown);
        }

        [Fact]
        public void AreaOfTheClosedFigure()
        {
            Point("B1R1", 5000, 5000, 0);
            Point("B1R2", 5020, 5000, 0);
            Point("B1R3", 5020, 5010, 0);
            Point("B1R4", 5000, 5010, 0);

            // Compute runs the close-line entry after the four taps. The closing leg from (5000,
            // 5010) back to (5000, 5000) adds the 10 m that makes the perimeter 60 rather than 50.
            string shown = Compute(
                UIBitmapButton.ComputeArea,
                panel => panel.Find("IconCloseLine").UserEnter(string.Empty),
                Tap(5000, 5000), Tap(5020, 5000), Tap(5020, 5010), Tap(5000, 5010));

            // A 20 by 10 rectangle: 200 square metres, 60 metres round.
            Assert.Contains("Area: 200.000", shown);
            Assert.Contains("Perimeter: 60.000", shown);
        }

        /// <summary>
        /// Map taps are plan positions, so no elevation is given.
        /// </summary>
        private static NLLocation Tap(double x, double y)
        {
            return new NLLocation(x, y);
        }

        /// <summary>
        /// A point whose name already exists is left as it is, so a repeat run in the same job
        /// keeps the first coordinates and adds no duplicate.
        /// </summary>
        private static void Point(string name, double x, double y, double z)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            if (db.GetPointByName(name) == null)
            {
                db.CreateJobPoint(new NLLocation(x, y, z), name);
            }
        }

        /// <summary>
        /// Overload for tasks that need nothing done on the panel after the taps.
        /// </summary>
        private static string Compute(UIBitmapButton button, params NLLocation[] taps)
        {
            return Compute(button, null, taps);
        }

        /// <summary>
        /// Opens the workflow, taps the task's button on the left bar and the map at each location,
        /// then (optionally) acts on the panel; gives back what the panel shows.
        /// </summary>
        private static string Compute(UIBitmapButton button, Action<GCExpandablePanel> then, params NLLocation[] taps)
        {
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            // The message list is static, so it is cleared to keep earlier tests' messages out of
            // this run.
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();
            var workflow = (PanelBasedWorkflow)WorkflowManager.Instance.CreateWorkflow("ReviewEditDataWorkflow");
            // Set before Start, so the start sees no selected object type whatever an earlier run
            // left.
            workflow.Args.SetData(CogoSettingsArgs.SelectedObjectType, CogoSettingsArgs.SelectedObjType.None);
            try
            {
                workflow.Start();
                workflow.PressLeftBarButton(button);
                // The task the button opens must be map-based; any other task throws
                // InvalidCastException here and fails the test.
                var task = (MapBasedWorkflowTask)workflow.CurrentTask;
                foreach (NLLocation tap in taps)
                {
                    task.TapMap(tap);
                }

                var panel = (GCExpandablePanel)workflow.CurrentPanel;
                if (then != null)
                {
                    // The action goes through the manager's Invoke, as Drive.Enter does. The panel
                    // is then read again because the action may replace it.
                    WorkflowManager.Instance.Invoke(() => then(panel));
                    panel = (GCExpandablePanel)workflow.CurrentPanel;
                }

                // Each control becomes "Label: Display", for example "Area: 200.000", and the
                // asserts look for these as substrings.
                return string.Join("\n", panel.AllControls().OfType<IHeadlessControl>().Select(c => c.Label + ": " + c.Display));
            }
            finally
            {
                // Runs even when a cast or tap throws, so no workflow stays open into the next
                // test.
                WorkflowManager.Instance.CloseAll();
            }
        }
    }
}
