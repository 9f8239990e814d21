namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// The key-in road workflow's station and offset wizard: its left bar button, a road of the job
    /// tapped on the map, then a station, an offset and a cross slope keyed in.
    /// </summary>
    public class RoadStationOffsetTests
    {
        /// <summary>
        /// Road RSO1 in the job's road file: from station 0 at N 5000 / E 3000 north 100 m, then a
        /// right arc of radius 100 through a quarter turn (centre N 5100 / E 3100, end station
        /// 257.080). Vertically 2 % up from 100, a 100 m parabola at the point at station 150
        /// (elevation 103), then 2 % down to 100.8 at station 260.
        /// </summary>
        private static void PutRoadIntoTheJob()
        {
            HostRun.FreshDevicesAndJob();
            SCS900ShapeObjectDB.Instance.RoadDocument = new RoadDocument();
            var builder = new KeyInProRoadBuilder();
            RoadErrorInfo<HalElementData> halError = null;
            RoadErrorInfo<ValElementData> valError = null;
            Assert.True(builder.SetHal(new IHalElement[]
            {
                new HalPOBElement(0, 5000, 3000), new HalSegmentLine(0, 100), new HalSegmentArc(NLConstants.MissingValue, 50 * Math.PI, 100, CurveDirection.Right),
            }, ref halError));
            Assert.True(builder.SetVal(new IValElement[]
            {
                new ValPOBElement(0, 100), new ValPISymParabolaWithLength(150, 103, 100), new ValPIGradeBreak(260, 100.8),
            }, ref valError));
            builder.SaveRoad("1", "1", "RSO1");
        }

        /// <summary>Opens the key-in road workflow as the start does, presses the station-offset button and taps the road at station 50.</summary>
        private static PanelBasedWorkflow OpenOnTheRoad(bool tapTheRoad = true)
        {
            PutRoadIntoTheJob();
            var workflow = (PanelBasedWorkflow)Drive.Open("KeyInRoadWorkflow");
            workflow.PressLeftBarButton(UIBitmapButton.RoadStationOffset);
            Assert.Contains("Lbl_TapARoad", Shown());
            if (tapTheRoad)
            {
                ((MapBasedWorkflowTask)workflow.CurrentTask).TapMap(new NLLocation(3000, 5050));
            }

            return workflow;
        }

        private static string Shown()
        {
            return string.Join("\n", Drive.Controls().Select(c => c.Label + ": " + c.Display));
        }

        [Fact]
        public void StationOnTheArcWithOffsetAndCrossSlopeGivesThePointAndItsElevation()
        {
            OpenOnTheRoad();
            try
            {
                Drive.Accept();
                Assert.Contains("Lbl_Station: 0.000 m", Shown());

                // Station 150 lies 50 m into the arc; 6 m left of it is 106 m from the centre, along
                // the radial at 270° + 0.5 rad: E 3100 - 106 cos 0.5, N 5100 + 106 sin 0.5. The road is at
                // 102.500 there (the parabola's middle: 103 - 0.04 * 100 / 8), and -2 % over 6 m gives -0.120.
                Drive.Enter("Lbl_Station", "150");
                Drive.Enter("Lbl_HorizontalOffset", "-6");
                IHeadlessControl vertical = Drive.Controls().OfType<GCLabeledValueControl>().Single();
                Drive.Enter(vertical, "SlopeAndVDist");
                Drive.Enter(vertical, "-2%");
                Drive.Accept();

                Assert.Equal("ViewResultsWorkflow", WorkflowManager.Instance.ActiveWorkflow.WorkflowName.ToString());
                Assert.Equal("Lbl_Northing: 5150.819 m\nLbl_Easting: 3006.976 m\nLbl_Elevation: 102.380 m", Shown());
            }
            finally
            {
                Drive.CloseAll();
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void DeflectionFromTheRoadRefusesAStationOffTheRoadAndGoesOnFromOneOnIt()
        {
            PutRoadIntoTheJob();
            var workflow = (PanelBasedWorkflow)Drive.Open("KeyInRoadWorkflow");
            try
            {
                workflow.PressLeftBarButton(UIBitmapButton.RoadDeflection);
                ((MapBasedWorkflowTask)workflow.CurrentTask).TapMap(new NLLocation(3000, 5050));
                Drive.Enter("Lbl_Station", "300");
                Drive.Accept();

                // The road ends at 257.080: refused, and the deflection step stays open.
                Assert.Contains("Err_EnteredRoadStationOutOfBound", Drive.Messages());
                Assert.Equal("RoadDeflectionTask", workflow.CurrentTask.GetType().Name);

                // A station on the road leads on to the deflection angle and offset.
                Drive.Enter("Lbl_Station", "50");
                Drive.Accept();
                Assert.Equal("AlignmentDeflectionPage", workflow.CurrentTask.GetType().Name);
            }
            finally
            {
                Drive.CloseAll();
                HostRun.FreshDevicesAndJob();
            }
        }

        [Fact]
        public void WithoutARoadThereIsNoNextStepAndAStationOffTheRoadIsRefused()
        {
            OpenOnTheRoad(tapTheRoad: false);
            try
            {
                // No road tapped: accept is not offered, the wizard stays on the road step.
                Drive.Accept();
                Assert.Contains("Lbl_TapARoad", Shown());

                ((MapBasedWorkflowTask)WorkflowManager.Instance.ActiveWorkflow.CurrentTask).TapMap(new NLLocation(3000, 5050));
                Drive.Accept();
                Drive.Enter("Lbl_Station", "300");
                Drive.Accept();

                // The road ends at 257.080: refused, no results, and the box is set back to the start station.
                Assert.Contains("Err_EnteredRoadStationOutOfBound", Drive.Messages());
                Assert.Equal("KeyInRoadWorkflow", WorkflowManager.Instance.ActiveWorkflow.GetType().Name);
                Assert.Contains("Lbl_Station: 0.000 m", Shown());
            }
            finally
            {
                Drive.CloseAll();
                HostRun.FreshDevicesAndJob();
            }
        }
    }
}
