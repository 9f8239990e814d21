/*
 * Lets the user tap free points on the map and then hands them, with the current map, to a
 * store-points-to-feature-code workflow. The task owns a FreePointPickModel that is created in
 * OnInit and dropped in OnDestroy, and the base class reaches it through DataModel. OnAction
 * copies the picked points and places them in the child workflow's args with its flags, then runs
 * it. After a successful run it clears the picks so that the next round starts empty.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;

    public class FreePointPickTask : PointCreationBaseTask
    {
        /// <summary>
        /// Holds the picks. It is null before OnInit and after OnDestroy, so DataModel yields null
        /// outside that window.
        /// </summary>
        private FreePointPickModel dataModel;

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_FreePointPick; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TapAnywhereOnScreen; }
        }

        protected override Framework.Model.ICogoModel DataModel
        {
            get
            {
                return this.dataModel;
            }
        }

        public FreePointPickTask(IWorkflowArgs args)
            : base(args)
        {
            // Hides the list button and the elevation option, so the only input is tapping on the
            // map.
            this.ShouldShowListButton = false;

            // disable surface option
            this.ShouldShowElevationOption = false;

            this.EnablePointSelection(4u, true);
        }

        protected override void OnInit()
        {
            base.OnInit();
            // Built after base.OnInit, so any base setup that runs there does not yet see a model
            // through DataModel.
            this.dataModel = new FreePointPickModel();
        }

        protected override void OnDestroy()
        {
            this.dataModel = null;
            base.OnDestroy();
        }

        protected override bool OnAction()
        {
            bool ret = false;

            var validPoints = new List<IGCPoint>();
            foreach (IGCPoint point in this.dataModel.Points)
            {
                // Each pick is rewrapped as a LocationPoint holding only its location. Every point
                // in the model must implement INLPointLocation, or the cast throws
                // InvalidCastException.
                validPoints.Add(new LocationPoint(((INLPointLocation)point).Location));
            }

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STORE_POINTS_TO_FEATURE_CODE);
            workflow.Args.SetData(GlobalConstants.KEY_PROPAGATION_ALIGNMENT_POINTS, validPoints);

            // The `as` cast gives null when the current map is not alignment based, and that null
            // is what gets stored under KEY_MAP.
            IGCAlignmentBasedMap alignmentMap = this.CurrentMap as IGCAlignmentBasedMap;
            workflow.Args.SetData(GlobalConstants.KEY_MAP, alignmentMap);

            // The edit flag passed on is whatever ShouldShowSurfaceOption decides for the copied
            // points.
            workflow.Args.SetData(GlobalConstants.KEY_SHOULD_EDIT_ALIGNMENT_BASED_POINTS, this.ShouldShowSurfaceOption(validPoints));

            // disable point feature workflow the stake 3d hide/show feature
            workflow.Args.SetData(GlobalConstants.KEY_DISABLE_ACTIONLINE_OPTION, true);

            ret = this.ExecuteWorkflow(workflow);

            if (ret)
            {
                // The picks are cleared only when the child workflow succeeds. A failed or
                // cancelled run keeps them for another try.
                this.dataModel.Reset();
                this.OnUpdateData();
            }

            return false;
        }
    }
}
