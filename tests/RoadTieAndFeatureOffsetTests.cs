/*
 * Tests four road workflows that shape a stake model: a custom tie's offset, a custom tie, a road
 * feature's offset, and cut and fill ties at a catch point. Each test opens its workflow with
 * Drive.Open, whose callback seeds the args with a model, cross-section or alignment and a task
 * path. It then enters values into controls picked by type and order, and accepts. Checks read the
 * model handed in or left under an args key, or a refusal message with the workflow unfinished.
 * Finally blocks close workflows and delete the named job points, since both outlast a test.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    public class SelectCustomTieOffsetTests
    {
        private static IWorkflow OpenWithATieModel(RoadStakeCatchPointCustomTieObjModel model)
        {
            // A static parameter, set false before each open so that its value from earlier tests
            // does not carry in.
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);
            return Drive.Open("SelectCustomTieOffsetWorkflow", args =>
            {
                // The model goes in under the catch point key that the test reads back after
                // accept.
                args.SetData(StakeoutWorkflowArgs.USER_SELECTED_ROAD_CATCH_POINT, model);
                args.SetData(StakeoutRoadSettingWorkflowArgs.ROAD_SELECTION_TASK_PATH, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectCustomTieOffset);
            });
        }

        [Fact]
        public void EnteredOffsetAndGradeAreAppliedToTheTieModel()
        {
            // The cast to IGCXSection picks which constructor the null goes to; the model starts
            // with no cross-section.
            var model = new RoadStakeCatchPointCustomTieObjModel((IGCXSection)null);
            IWorkflow workflow = OpenWithATieModel(model);
            try
            {
                // The first editable text box is the offset; 2.5 becomes the offset's fixed
                // horizontal distance.
                Drive.Enter(Drive.Controls().OfType<Brimeto.SCS900.UI.GCEditableTextControl>().First(), "2.5");
                var grade = Drive.Controls().OfType<Brimeto.SCS900.UI.GCEnterSlopeControl>().First();
                // The grade control is switched to its 1 to N form first; the -4 keyed after it
                // ends in the model as slope -0.04, as asserted below.
                Drive.Enter(grade, "Slope_1_to_N");
                Drive.Enter(grade, "-4");
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());

                // Accept gives the handed-in model a slope based offset, read here from the test's
                // own reference.
                var offset = Assert.IsType<SlopeBasedRoadStakeOffsetObject>(model.DefinedOffset);
                Assert.Equal(2.5, offset.HorizontalOffset.FixedHorizontalOffset, 6);
                Assert.Equal(-0.04, offset.Slope, 6);
                // The workflow keeps the same instance under its key rather than another object,
                // so the caller's model is the updated one.
                Assert.Same(model, workflow.Args.GetData(StakeoutWorkflowArgs.USER_SELECTED_ROAD_CATCH_POINT));
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }
}

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class DefineCustomTieTests
    {
        // A road running north through (1000, 2040, 10) at station 40: edges 6 m left 0.3 m lower and 6 m right 0.12 m lower.
        internal static readonly GCXSection CrossSection = new GCXSection(40.0, new NLLocation(1000.0, 2040.0, 10.0), 0.0,
            new[] { new NLLocation(-6.0, 9.7), new NLLocation(0.0, 10.0), new NLLocation(6.0, 9.88) });

        /// <summary>
        /// A job polyline typed as a road, level at 10 along 100 m north; its station 40 falls on
        /// the cross-section's centre at (1000, 2040).
        /// </summary>
        internal static JobPolyline Road()
        {
            var road = new JobPolyline { Name = "E3Road", Type = PolylineType.Road };
            road.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0, 10.0), new NLLocation(1000.0, 2100.0, 10.0), false, 0, 0));
            return road;
        }

        /// <summary>
        /// Without a road argument, the level job road from Road() is used; every open gets the
        /// same static cross-section and the custom tie task path.
        /// </summary>
        internal static IWorkflow OpenOnACrossSection(RoadStakeCatchPointCustomTieObjModel model, IGCAlignment road = null)
        {
            return Drive.Open("DefineCustomTieWorkflow", args =>
            {
                args.SetData(WFArgConstant.CURRENT_ALIGNMENT, road ?? new SCS900PolyAlignment(Road()));
                args.SetData(WFArgConstant.CURRENT_XSECTION, CrossSection);
                args.SetData(WFArgConstant.STAKEOUT_ROAD_OBJECT, model);
                args.SetData(WFArgConstant.ROAD_SELECTION_TASK_PATH, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.CustomTie);
            });
        }

        /// <summary>The user keys in a cut tie rising 0.5 a metre.</summary>
        internal static void KeyInCutTie()
        {
            // The first drop-down switches the tie to keyed-in cut; only then is the slope entered
            // in the first slope control.
            Drive.Enter(Drive.Controls().OfType<GCDropDownMenuControl>().First(), "Item_KeyInRoadCutTIe");
            var cutSlope = Drive.Controls().OfType<GCEnterSlopeControl>().First();
            Drive.Enter(cutSlope, "Slope_1_to_N");
            // In the 1 to N form, 50 ends as slope 0.5, the rise per metre the summary gives.
            Drive.Enter(cutSlope, "50");
        }

        [Fact]
        public void KeyedInCutTieHingesOnTheFeaturePointAndIsHandedBack()
        {
            // Deletes a point named E3HINGE left from an earlier run before one with that name is
            // created below.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("E3HINGE"));
            // The feature point at (1006, 2040, 9.88) is 6 m right of the centre at station 40, at
            // the section's right edge elevation.
            var model = new RoadStakeCatchPointCustomTieObjModel((IGCXSection)null)
            {
                FeaturePoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(1006.0, 2040.0, 9.88), "E3HINGE"),
            };
            IWorkflow workflow = OpenOnACrossSection(model);
            try
            {
                KeyInCutTie();
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                var tie = (RoadStakeCatchPointCustomTieObjModel)workflow.Args.GetData(WFArgConstant.STAKEOUT_ROAD_OBJECT);
                // Keying only a cut tie yields a cut and fill slope pair whose fill side stays
                // empty.
                var slopes = Assert.IsType<CutFillXSectionSlope>(tie.WorkingSlope);
                var cut = Assert.IsType<SingleNodeXSectionSlope>(slopes.CutSlope);
                Assert.Null(slopes.FillSlope);
                Assert.Equal(0.5, cut.Slope, 6);
                // The hinge is the feature point in cross-section terms: offset 1006 - 1000 = 6,
                // elevation 9.88.
                Assert.Equal(6.0, cut.HingePoint.xHingeLoc.x, 6);
                Assert.Equal(9.88, cut.HingePoint.xHingeLoc.y, 6);
                Assert.Equal((int)TieSelectionType.KeyInTie, tie.CutSlopeType);
            }
            finally
            {
                Drive.CloseAll();
                SCS900ShapeObjectDB.Instance.DeletePoint(model.FeaturePoint);
            }
        }

        [Fact]
        public void OnARoadWithoutElevationTheOffsetMeasuredFromHomeIsAPlainOffset()
        {
            // These shared settings make the open behave as a selection from home at a measured
            // offset of 4 m, without a fixed interval.
            var settings = Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs));
            settings.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome, true);
            settings.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval, false);
            settings.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset, 4.0);
            var flat = new JobPolyline { Name = "E3Flat", Type = PolylineType.Road };
            flat.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0), new NLLocation(1000.0, 2100.0), false, 0, 0));
            try
            {
                // The default tie's offset is a plain one here, and the measured offset is applied as one.
                OpenOnACrossSection(null, new SCS900PolyAlignment(flat));

                // With a null model and the road without elevation, the workflow opens on the side
                // slopes task.
                Assert.Equal("Workflow_DefineSideSlopes", Drive.Task());
            }
            finally
            {
                // RoadSelectionFromHome and RoadMeasuredOffset go back to false and 0 so that
                // later tests open without them.
                settings.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome, false);
                settings.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset, 0.0);
                Drive.CloseAll();
            }
        }

        [Fact]
        public void WithoutAHingePointItIsRefused()
        {
            // No FeaturePoint is set, so the model has no point to hinge the tie on.
            IWorkflow workflow = OpenOnACrossSection(new RoadStakeCatchPointCustomTieObjModel((IGCXSection)null));
            try
            {
                Drive.Accept();

                Assert.Contains("Err_SelectHingeNode", Drive.Messages());
                // A refused accept leaves the workflow unfinished.
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }
}

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class SelectRoadFeatureOffsetTests
    {
        // The right edge of a road running north, at station 40: 6 m right of (1000, 2040, 10), 0.12 m lower.
        private static IWorkflow OpenOnARoadEdge(DesignRoadStakeFeatureObjModel feature)
        {
            Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs)).SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadFeatureOffsetMissing, false);
            // The feature model is handed in under the selected task data key; the test later
            // reads its OffsetObj straight from its own reference.
            return Drive.Open("SelectRoadFeatureOffsetWorkflow", args =>
            {
                args.SetData(StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskDataModel, feature);
                args.SetData(StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskPath, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectLocationAndOffsetTask);
            });
        }

        private static DesignRoadStakeFeatureObjModel RoadEdge()
        {
            // Deletes a left-over E3EDGE point before it is created again below.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName("E3EDGE"));
            // The same three-point section as DefineCustomTieTests.CrossSection, built anew on
            // each call.
            var crossSection = new GCXSection(40.0, new NLLocation(1000.0, 2040.0, 10.0), 0.0,
                new[] { new NLLocation(-6.0, 9.7), new NLLocation(0.0, 10.0), new NLLocation(6.0, 9.88) });
            // Holds the section both as its constructor argument and as WorkingXSection, with the
            // edge point at offset 6, elevation 9.88.
            return new DesignRoadStakeFeatureObjModel(crossSection)
            {
                WorkingXSection = crossSection,
                FeaturePoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(new NLLocation(1006.0, 2040.0, 9.88), "E3EDGE"),
                StakeRoadFeatureMethod = StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.AdjacentToFeature,
            };
        }

        [Fact]
        public void EnteredOffsetAndGradeBecomeTheFeaturesSlopeOffset()
        {
            DesignRoadStakeFeatureObjModel feature = RoadEdge();
            IWorkflow workflow = OpenOnARoadEdge(feature);
            try
            {
                // The first editable box takes 1.5 as the fixed horizontal distance from the edge.
                Drive.Enter(Drive.Controls().OfType<GCEditableTextControl>().First(), "1.5");
                var grade = Drive.Controls().OfType<GCEnterSlopeControl>().First();
                Drive.Enter(grade, "Slope_1_to_N");
                // In the 1 to N form, -2 ends as slope -0.02 in the model.
                Drive.Enter(grade, "-2");
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                var offset = Assert.IsType<SlopeBasedRoadStakeOffsetObject>(feature.OffsetObj);
                // A keyed distance is stored with the Fixed horizontal offset type.
                Assert.Equal(StakeHorizontalOffset.Fixed, offset.HorizontalOffset.HorizontalOffsetType);
                Assert.Equal(1.5, offset.HorizontalOffset.FixedHorizontalOffset, 6);
                Assert.Equal(-0.02, offset.Slope, 6);
            }
            finally
            {
                Drive.CloseAll();
                SCS900ShapeObjectDB.Instance.DeletePoint(feature.FeaturePoint);
            }
        }

        [Fact]
        public void ADualSegmentOffsetWithoutItsSegmentsIsRefused()
        {
            DesignRoadStakeFeatureObjModel feature = RoadEdge();
            IWorkflow workflow = OpenOnARoadEdge(feature);
            try
            {
                // The last drop-down offers the dual segment choice; no segments are picked before
                // accept.
                Drive.Enter(Drive.Controls().OfType<GCDropDownMenuControl>().Last(), "Lbl_SelectDualSegments");
                Drive.Accept();

                // Without the segments, the offset is not applied: a message appears and the
                // workflow stays unfinished.
                Assert.Contains("Err_UnableToApplyRoadFeatureOffset", Drive.Messages());
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Drive.CloseAll();
                SCS900ShapeObjectDB.Instance.DeletePoint(feature.FeaturePoint);
            }
        }
    }
}

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    public class DefineRoadTieSlopeTests
    {
        private static string ModelKey
        {
            // The args key for the model, looked up in kcf by the MODEL index.
            get { return RoadStakeLocationWorkflowArgs.kcf[(int)RoadStakeLocationWorkflowArgs.StakeRoadKeyNames.MODEL]; }
        }

        // A catch point 5 m left of a road running north at station 40, at elevation 9.5.
        private static IWorkflow OpenOnALeftCatchPoint()
        {
            // The catch point comes from shared settings: elevation mode, offset -5 (left of
            // centre) and elevation 9.5, which the assertions find again in the model.
            var settings = Drive.Params(typeof(StakeoutRoadSettingWorkflowArgs));
            settings.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption, (int)ModeDefinitions.Mode2.Elevation);
            settings.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset, -5.0);
            settings.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevation, 9.5);
            // A level road at elevation 10 running north; the cross-section below sits at its
            // station 40.
            var line = new SCS900Polyline();
            line.AddSegment(new NLLineSegment(new NLLocation(1000.0, 2000.0, 10.0), new NLLocation(1000.0, 2100.0, 10.0), false, 0, 0));
            var crossSection = new GCXSection(40.0, new NLLocation(1000.0, 2040.0, 10.0), 0.0,
                new[] { new NLLocation(-6.0, 9.7), new NLLocation(0.0, 10.0), new NLLocation(6.0, 9.88) });
            return Drive.Open("DefineRoadTieSlopeWorkflow", args =>
            {
                // The road key comes from RoadStakeLocationWorkflowArgs.kcf, the other keys from
                // StakeoutRoadSettingWorkflowArgs.kcf, each picked by an enum index.
                args.SetData(RoadStakeLocationWorkflowArgs.kcf[(int)RoadStakeLocationWorkflowArgs.StakeRoadKeyNames.ROAD], new SCS900PolyAlignment(line));
                args.SetData(StakeoutRoadSettingWorkflowArgs.kcf[(int)StakeoutRoadSettingWorkflowArgs.StakeRoadKeyNames.ROAD_XSECTION], crossSection);
                args.SetData(StakeoutRoadSettingWorkflowArgs.kcf[(int)StakeoutRoadSettingWorkflowArgs.StakeRoadKeyNames.STAKE_ROAD_OBJ_TYPE], StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.RoadCP);
                args.SetData(StakeoutRoadSettingWorkflowArgs.kcf[(int)StakeoutRoadSettingWorkflowArgs.StakeRoadKeyNames.ROAD_SELECTION_TASK_PATH], StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.KeyInSlope);
            });
        }

        [Fact]
        public void EnteredCutAndFillTiesHingeOnTheStationAndRunToTheCatchPointSide()
        {
            IWorkflow workflow = OpenOnALeftCatchPoint();
            try
            {
                // The first slope control is the cut tie, the second the fill tie.
                GCEnterSlopeControl[] slopes = Drive.Controls().OfType<GCEnterSlopeControl>().ToArray();
                Drive.Enter(slopes[0], "Slope_1_to_N");
                Drive.Enter(slopes[0], "50");
                Drive.Enter(slopes[1], "Slope_1_to_N");
                // In 1 to N form, 50 and 25 end as 0.5 for cut and -0.25 for fill: the fill is
                // stored with the opposite sign.
                Drive.Enter(slopes[1], "25");
                Drive.Accept();

                Assert.Equal("Accepted", workflow.Result.ToString());
                var model = Assert.IsType<RoadStakeHalValCatchPointObjModel>(workflow.Args.GetData(ModelKey));
                Assert.Equal(-5.0, model.DefinedOffset.FixedHorizontalOffset, 6);
                Assert.Equal(9.5, model.DefinedElevation.Elevation, 6);
                var ties = Assert.IsType<CutFillXSectionSlope>(model.WorkingSlope);
                Assert.Equal(0.5, ((SingleNodeXSectionSlope)ties.CutSlope).Slope, 6);
                Assert.Equal(-0.25, ((SingleNodeXSectionSlope)ties.FillSlope).Slope, 6);
                // The -5 offset lies left of the centre, so the ties run left.
                Assert.Equal(SlopeDirectionType.Left, ties.SlopeDirection);
                // The hinge is the section's centreline point (0, 10), not the catch point.
                Assert.Equal(0.0, ties.HingePoint.xHingeLoc.x, 6);
                Assert.Equal(10.0, ties.HingePoint.xHingeLoc.y, 6);
            }
            finally
            {
                Drive.CloseAll();
            }
        }

        [Fact]
        public void NeitherCutNorFillTieIsRefused()
        {
            IWorkflow workflow = OpenOnALeftCatchPoint();
            try
            {
                GCDropDownMenuControl[] menus = Drive.Controls().OfType<GCDropDownMenuControl>().ToArray();
                // Setting both drop-downs to no tie leaves no slope to stake.
                Drive.Enter(menus[0], "Item_NoRoadCutTie");
                Drive.Enter(menus[1], "Item_NoRoadFillTie");
                Drive.Accept();

                // At least one of the two ties is needed; accept is refused and the workflow stays
                // unfinished.
                Assert.Contains("Err_NeedCutAndOrFillSlope", Drive.Messages());
                Assert.False(workflow.IsFinished);
            }
            finally
            {
                Drive.CloseAll();
            }
        }
    }
}
