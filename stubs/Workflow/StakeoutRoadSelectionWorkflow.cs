// Stand-in for the host application: the road selection of the road stake out features (Stakeout_Roadway_Selection, WORKFLOW_TYPE_CREATE_STAKEOUT_ROAD_CATCHPOINT_MODEL, Stakeout_Road_Feature_Setting, wfFeatureBegin, Workflow_ISRoadSurfaceStakeoutSettings).
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// The host's road selection. Its args are the road settings (the features cast them, BaseStakeoutRoadFeature.cs:128,
    /// 909) and hold what the selection left there: the road, the cross-section it works on and the models it made (road
    /// feature, road surface, catch point), which the road features read, without running it, after each selection
    /// (StakeoutRoadCatchPointFeature.cs:106-114, 157-160; StakeoutRoadXSectionFeature.cs:129-130; StakeoutRoadFeature2.cs:90-91).
    /// Created, it makes its catch point model on the cross-section it works on, as the model's name says
    /// (WORKFLOW_TYPE_CREATE_STAKEOUT_ROAD_CATCHPOINT_MODEL). Run, it ends at once, accepted.
    /// </summary>
    public class StakeoutRoadSelectionWorkflow : WorkflowBase
    {
        public StakeoutRoadSelectionWorkflow(StakeoutRoadSettingWorkflowArgs args)
            : base(args)
        {
            var model = args.GetData(StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL) as IStakeoutRoadCatchPointModel;
            IGCXSection crossSection = args.GetCurrentXSection();
            object onIt = model == null || crossSection == null || model.WorkingXSection == crossSection ? null : model.CreateNewStakeoutRoadModel(crossSection);
            if (onIt != null)
            {
                args.SetData(StakeoutRoadCatchPointMODEL.STAKEOUT_MODEL, onIt);
            }
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("StakeoutRoadSelectionWorkflow"); }
        }

        /// <summary>
        /// What the selection leaves for a straight road from <paramref name="start"/> to <paramref name="end"/> (stations from 0
        /// at the start) whose template is <paramref name="template"/> (offset, height above the centreline; left negative),
        /// selected at <paramref name="station"/>: the road in the job and in the road settings, its cross-section there, and
        /// the models of its first template point (road feature), its surface and its left catch point (the template's outer left
        /// segment carried on as the tie, as RoadOuterSegmentAsTie takes it); the road is the one selected last.
        /// </summary>
        public static IGCAlignment LeaveRoad(string name, NLLocation start, NLLocation end, double station, double[] template)
        {
            var line = new JobPolyline { Name = name, Type = PolylineType.Road };
            line.AddSegment(new NLLineSegment(start, end, false, 0, 0));
            SCS900ShapeObjectDB.Instance.AddJobPolyline(line);
            var road = new SCS900PolyAlignment(line);
            NLLocation centre;
            double right;
            road.GetOffsetLoc(new StationPoint(null, station), 0.0, out centre, out right);
            var points = Enumerable.Range(0, template.Length / 2).Select(i => new NLLocation(template[2 * i], centre.z + template[2 * i + 1])).ToList();
            var crossSection = new GCXSection(station, centre, NLMath.Mod2PI(right - System.Math.PI / 2), points);
            var left = points.OrderBy(p => p.x).Take(2).ToList();
            var tie = new SingleNodeXSectionSlope(NLSmartString.Empty, new HingePoint(left[1]), (left[0].y - left[1].y) / (left[1].x - left[0].x),
                SlopeType.Cut, SlopeDirectionType.SlopeDirectionLeft);

            WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow").SetData(WorkflowArgNames.STAKEOUT_ROADWAY_FILE, road);
            var selection = (StakeoutRoadSettingWorkflowArgs)WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSelectionWorkflow");
            selection.SetData(Property.ArgsData.RoadSelectedAlignment, road);
            selection.SetCurrentXSection(crossSection);
            var feature = new DesignRoadStakeFeatureObjModel(crossSection)
            {
                WorkingXSection = crossSection, WorkingStationAzimuth = right, FeaturePoint = new LocationPoint(crossSection.GetOffsetLoc(template[0])),
            };
            selection.SetData(Property.ArgsData.RoadAlignment, feature);
            IWorkflowArgs offset = WorkflowManager.Instance.GetWorkflowArgs("SelectRoadFeatureOffsetWorkflow");
            offset.SetData(StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskDataModel, feature);
            offset.SetData(StakeoutRoadSettingWorkflowArgs.StakeoutRoadSetting.SelectedTaskPath, StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.FeatureOffsetPage);
            selection.SetData(Property.ArgsData.RoadSurface, new RoadSurfaceStakeModel(crossSection));
            selection.SetData(Property.ArgsData.RoadCatchPointStakeoutOption, new RoadStakeCatchPointCustomTieObjModel(tie, crossSection));
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutRoadSettingWorkflowArgs))
                .SetValue(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName, NLSmartString.FromFixedText(road.Name));
            return road;
        }

        internal override void OnStartRun()
        {
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
        }
    }
}
