/*
 * Builds the point-creation workflow and its left-bar menu. The constructor creates every task on
 * the shared args, registers fifteen of them as entry points, and links four two-step wizards in
 * both directions. OnInit then lays out the buttons that open those tasks: four toolbars in
 * landscape, three in portrait, with the same tasks in each. The key-in-coordinate button also
 * carries a handler that keeps creating and running fresh point-creation workflows until
 * ExecuteWorkflow returns false.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Task;
using Brimeto.SCS900.Framework.Task.OutputType;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointCreationWorkflow : BaseCogoWorkflow
    {

        #region Properties

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_PointCreation; }
        }

        #endregion

        /// <summary>
        /// Builds the orientation-specific toolbars, then the button-to-task associations. It calls
        /// base.OnInit only after all of these are in place and returns its result.
        /// </summary>
        protected override bool OnInit()
        {
            // The clear runs before the AddWorkflowLiveHelpIconEvent calls in either branch, so
            // the key-in handler registered there survives it.
            BaseCogoTask.ClearWorkflowEventHandlerTable();
            // Landscape groups the tools by the buttons added to each toolbar. The first holds
            // direction, key-in and free-pick tools, the second radius, offset and deflection, the
            // third intersection, midpoint, subdivide and end-point tools, and the fourth line,
            // arc, circle and delete.
            if (!GetUIFactory().IsPortrait)
            {
                #region Workflow menu definition
                IToolbar toolbarPtc = GetUIFactory().GetToolbar();
                IToolbar toolbarLossAndOffset = GetUIFactory().GetToolbar();
                IToolbar toolbarIntersection = GetUIFactory().GetToolbar();
                IToolbar toolbarCenterAndBoundaries = GetUIFactory().GetToolbar();
                // In landscape only the first toolbar receives a switch button.
                AddLeftBarSwitchButton(toolbarPtc);

                // The integer is the toolbar's position. Here 0 matches toolbarPtc being the first
                // passed to AddLeftBar below, and buttons given 1, 2 and 3 follow that same order.
                AddLeftBarButton(UIBitmapButton.iconPointCreationPointInDirection, toolbarPtc, 0, typeof(PointInDirectionTask), SCS900Strings.Task_PointInDirection);
                // Unlike the other buttons, this overload also receives
                // KeyInCoordinate_ActionEventHandler alongside the task type
                // PointCreationInitialTask.
                AddLeftBarButton(UIBitmapButton.iconPointCreationKeyInCoordinate, toolbarPtc, 0, new EventHandler(KeyInCoordinate_ActionEventHandler), typeof(PointCreationInitialTask), SCS900Strings.Lbl_KeyInCoordinate);
                // The same handler is registered as the live-help icon event for this icon, in the
                // table cleared at the top of OnInit.
                BaseCogoTask.AddWorkflowLiveHelpIconEvent(UIBitmapButton.iconPointCreationKeyInCoordinate, this.KeyInCoordinate_ActionEventHandler);
                AddLeftBarButton(UIBitmapButton.iconPointCreationFreePointPick, toolbarPtc, 0, typeof(FreePointPickTask), SCS900Strings.Lbl_FreePointPick);

                AddLeftBarButton(UIBitmapButton.iconPointCreationRadiusPoint, toolbarLossAndOffset, 1, typeof(RadiusPointTask), SCS900Strings.Lbl_RadiusPoint);
                // The offset-points, station-offset and deflection buttons name only the first
                // step of their two-step wizards. Their second steps are tied to the same icons
                // after the if/else.
                AddLeftBarButton(UIBitmapButton.iconPointCreationOffsetPointsFromLinearElement, toolbarLossAndOffset, 1, typeof(OffsetPointsFromLineStartStep), SCS900Strings.Task_OffsetPtsFromLine);
                AddLeftBarButton(UIBitmapButton.iconPointCreationOffsetPoint, toolbarLossAndOffset, 1, typeof(StationOffsetWorkflowBase), SCS900Strings.Task_OffsetPointAtStation);
                AddLeftBarButton(UIBitmapButton.iconPointCreationDeflectionFromLine, toolbarLossAndOffset, 1, typeof(DeflectionFromLineStep), SCS900Strings.Task_DeflectionFromLine);

                AddLeftBarButton(UIBitmapButton.iconPointCreationIntersectionOfLines, toolbarIntersection, 2, typeof(IntersectionOfLinesTask), SCS900Strings.Lbl_IntersectionOfLines);
                AddLeftBarButton(UIBitmapButton.iconPointCreationMidPointsOfLine, toolbarIntersection, 2, typeof(MidPointsOfLineTask), SCS900Strings.Lbl_MidPointsOfLineArc);
                AddLeftBarButton(UIBitmapButton.iconPointCreationSubdivideLine, toolbarIntersection, 2, typeof(SubdivideLineTask), SCS900Strings.Lbl_SubdivideLineArc);
                AddLeftBarButton(UIBitmapButton.iconPointCreationEndPointsOfLine, toolbarIntersection, 2, typeof(EndPointsOfLineTask), SCS900Strings.Lbl_EndPointsOfLineArc);

                AddLeftBarButton(UIBitmapButton.iconPointCreationCreateCogoLine, toolbarCenterAndBoundaries, 3, typeof(CreateCogoLineTask), SCS900Strings.Lbl_CreateLineBoundary);
                AddLeftBarButton(UIBitmapButton.iconPointCreationArc, toolbarCenterAndBoundaries, 3, typeof(CreateArcTask), SCS900Strings.Lbl_CreateArc);
                AddLeftBarButton(UIBitmapButton.iconPointCreationCircle, toolbarCenterAndBoundaries, 3, typeof(CreateCircleTask), SCS900Strings.Lbl_CreateCircle);
                AddLeftBarButton(UIBitmapButton.iconPointCreationDeletePoint, toolbarCenterAndBoundaries, 3, typeof(DeletePointTask), SCS900Strings.Lbl_DeletePointLine);

                // The order of these four calls must agree with the indices 0 to 3 given to the
                // buttons above; reordering them without renumbering would mismatch buttons and
                // bars.
                AddLeftBar(toolbarPtc);
                AddLeftBar(toolbarLossAndOffset);
                AddLeftBar(toolbarIntersection);
                AddLeftBar(toolbarCenterAndBoundaries);

                #endregion
            }
            else
            {
                #region Workflow menu definition
                // Portrait uses three toolbars in a different order. Intersection, midpoint,
                // subdivide and end-point tools come first, all direction, key-in, pick, radius,
                // offset and deflection tools share the second, and creation and deletion tools
                // are third.
                IToolbar toolbarIntersectionPrt = GetUIFactory().GetToolbar();
                IToolbar toolbarPtcPrt = GetUIFactory().GetToolbar();
                IToolbar toolbarCenterAndBoundariesPrt = GetUIFactory().GetToolbar();
                // In portrait a switch button is added to this first toolbar and another to the
                // last one, further down.
                AddLeftBarSwitchButton(toolbarIntersectionPrt);

                AddLeftBarButton(UIBitmapButton.iconPointCreationIntersectionOfLines, toolbarIntersectionPrt, 0, typeof(IntersectionOfLinesTask), SCS900Strings.Lbl_IntersectionOfLines);
                AddLeftBarButton(UIBitmapButton.iconPointCreationMidPointsOfLine, toolbarIntersectionPrt, 0, typeof(MidPointsOfLineTask), SCS900Strings.Lbl_MidPointsOfLineArc);
                AddLeftBarButton(UIBitmapButton.iconPointCreationSubdivideLine, toolbarIntersectionPrt, 0, typeof(SubdivideLineTask), SCS900Strings.Lbl_SubdivideLineArc);
                AddLeftBarButton(UIBitmapButton.iconPointCreationEndPointsOfLine, toolbarIntersectionPrt, 0, typeof(EndPointsOfLineTask), SCS900Strings.Lbl_EndPointsOfLineArc);

                AddLeftBarButton(UIBitmapButton.iconPointCreationPointInDirection, toolbarPtcPrt, 1, typeof(PointInDirectionTask), SCS900Strings.Task_PointInDirection);
                AddLeftBarButton(UIBitmapButton.iconPointCreationKeyInCoordinate, toolbarPtcPrt, 1, new EventHandler(KeyInCoordinate_ActionEventHandler), typeof(PointCreationInitialTask), SCS900Strings.Lbl_KeyInCoordinate);
                // The live-help event is registered again in this branch, so it exists whichever
                // orientation ran.
                BaseCogoTask.AddWorkflowLiveHelpIconEvent(UIBitmapButton.iconPointCreationKeyInCoordinate, this.KeyInCoordinate_ActionEventHandler);
                AddLeftBarButton(UIBitmapButton.iconPointCreationFreePointPick, toolbarPtcPrt, 1, typeof(FreePointPickTask), SCS900Strings.Lbl_FreePointPick);
                AddLeftBarButton(UIBitmapButton.iconPointCreationRadiusPoint, toolbarPtcPrt, 1, typeof(RadiusPointTask), SCS900Strings.Lbl_RadiusPoint);
                AddLeftBarButton(UIBitmapButton.iconPointCreationOffsetPointsFromLinearElement, toolbarPtcPrt, 1, typeof(OffsetPointsFromLineStartStep), SCS900Strings.Task_OffsetPtsFromLine);
                AddLeftBarButton(UIBitmapButton.iconPointCreationOffsetPoint, toolbarPtcPrt, 1, typeof(StationOffsetWorkflowBase), SCS900Strings.Task_OffsetPointAtStation);
                AddLeftBarButton(UIBitmapButton.iconPointCreationDeflectionFromLine, toolbarPtcPrt, 1, typeof(DeflectionFromLineStep), SCS900Strings.Task_DeflectionFromLine);

                // Second switch button in the portrait layout, placed on the creation and deletion
                // toolbar.
                AddLeftBarSwitchButton(toolbarCenterAndBoundariesPrt);
                AddLeftBarButton(UIBitmapButton.iconPointCreationCreateCogoLine, toolbarCenterAndBoundariesPrt, 2, typeof(CreateCogoLineTask), SCS900Strings.Lbl_CreateLineBoundary);
                AddLeftBarButton(UIBitmapButton.iconPointCreationArc, toolbarCenterAndBoundariesPrt, 2, typeof(CreateArcTask), SCS900Strings.Lbl_CreateArc);
                AddLeftBarButton(UIBitmapButton.iconPointCreationCircle, toolbarCenterAndBoundariesPrt, 2, typeof(CreateCircleTask), SCS900Strings.Lbl_CreateCircle);
                AddLeftBarButton(UIBitmapButton.iconPointCreationDeletePoint, toolbarCenterAndBoundariesPrt, 2, typeof(DeletePointTask), SCS900Strings.Lbl_DeletePointLine);

                // Added in the order matching the indices 0, 1 and 2 used for the portrait
                // buttons.
                AddLeftBar(toolbarIntersectionPrt);
                AddLeftBar(toolbarPtcPrt);
                AddLeftBar(toolbarCenterAndBoundariesPrt);

                #endregion
            }

            #region Associate buttons to tasks to unify the unitization of tasks
            // These associations run in either orientation, because both layouts create the same
            // icons. Each one ties a wizard's second-step type to the button of its first step.
            // For example, OffsetPointsFromLineStep is tied to the offset-points icon, whose
            // button opens OffsetPointsFromLineStartStep.
            AssociateLeftBarButtonToTask(UIBitmapButton.iconPointCreationOffsetPointsFromLinearElement, typeof(OffsetPointsFromLineStep));
            AssociateLeftBarButtonToTask(UIBitmapButton.iconPointCreationOffsetPoint, typeof(StationOffsetEditWorkflow));
            AssociateLeftBarButtonToTask(UIBitmapButton.iconPointCreationDeflectionFromLine, typeof(DeflectionFromLinePage));
            AssociateLeftBarButtonToTask(UIBitmapButton.iconPointCreationPointInDirection, typeof(PointInDirectionTask2));
            #endregion
            return base.OnInit();
        }

        #region ActionEventHandlerToInitialTask
        /// <summary>
        /// Each pass creates a point-creation workflow, presets four arguments and executes it.
        /// When ExecuteWorkflow returns true the loop repeats with another new workflow, and it
        /// stops at the first false.
        /// </summary>
        private void KeyInCoordinate_ActionEventHandler(object sender, EventArgs e)
        {
            IWorkflow workflow;
            do
            {
                // A new workflow is requested on every pass, so the four values below are applied
                // to each new instance rather than to one reused object.
                workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.POINTCREATION);
                // The first key from XorStringDecoder is set to null, and the three keys that
                // follow are each set to true.
                workflow.Args.SetData(XorStringDecoder.Decode("", 60598), null);
                workflow.Args.SetData(XorStringDecoder.Decode("", 61172), true);
                workflow.Args.SetData(XorStringDecoder.Decode("", 58300), true);
                workflow.Args.SetData(XorStringDecoder.Decode("", 63272), true);
            }
            while (base.ExecuteWorkflow(workflow));
        }

        #endregion ActionEventHandlerToInitialTask

        /// <summary>
        /// Every task is constructed on this workflow's base.Args, so all of them share one
        /// argument set. StationOffsetWorkflowBase is instantiated directly here and used as a
        /// task.
        /// </summary>
        public PointCreationWorkflow(IWorkflowArgs args)
            : base(args)
        {
            PointCreationInitialTask taskInitial = new PointCreationInitialTask(base.Args);
            DeletePointTask taskDeletePoint = new DeletePointTask(base.Args);
            CreateArcTask taskArc = new CreateArcTask(base.Args);
            CreateCircleTask taskCircle = new CreateCircleTask(base.Args);
            CreateCogoLineTask taskCogoLine = new CreateCogoLineTask(base.Args);
            StationOffsetWorkflowBase taskStationOffset = new StationOffsetWorkflowBase(base.Args);
            StationOffsetEditWorkflow taskStationOffsetEdit = new StationOffsetEditWorkflow(base.Args);
            OffsetPointsFromLineStartStep taskOffsetPointsStart = new OffsetPointsFromLineStartStep(base.Args);
            OffsetPointsFromLineStep taskOffsetPoints = new OffsetPointsFromLineStep(base.Args);
            FreePointPickTask taskFreePointPick = new FreePointPickTask(base.Args);
            RadiusPointTask taskRadiusPoint = new RadiusPointTask(base.Args);
            IntersectionOfLinesTask taskIntersection = new IntersectionOfLinesTask(base.Args);
            EndPointsOfLineTask taskEndPoints = new EndPointsOfLineTask(base.Args);
            MidPointsOfLineTask taskMidPoints = new MidPointsOfLineTask(base.Args);
            SubdivideLineTask taskSubdivide = new SubdivideLineTask(base.Args);
            DeflectionFromLineStep taskDeflectionStep = new DeflectionFromLineStep(base.Args);
            DeflectionFromLinePage taskDeflectionPage = new DeflectionFromLinePage(base.Args);
            PointInDirectionTask taskPointInDirection = new PointInDirectionTask(base.Args);
            PointInDirectionTask2 taskPointInDirection2 = new PointInDirectionTask2(base.Args);

            // Eleven single-page tasks are registered first and the four wizard first steps
            // further down, fifteen in all. The four second steps are never initial and are
            // reached only through the task links.
            base.AddInitialTask(taskInitial);
            base.AddInitialTask(taskDeletePoint);
            base.AddInitialTask(taskArc);
            base.AddInitialTask(taskCircle);
            base.AddInitialTask(taskCogoLine);
            base.AddInitialTask(taskFreePointPick);
            base.AddInitialTask(taskRadiusPoint);
            base.AddInitialTask(taskIntersection);
            base.AddInitialTask(taskEndPoints);
            base.AddInitialTask(taskMidPoints);
            base.AddInitialTask(taskSubdivide);
            base.AddInitialTask(taskStationOffset);

            // Each wizard pair is linked in both directions, allowing movement from step one to
            // step two and back. The same pattern repeats for the offset-points, deflection and
            // point-in-direction pairs.
            base.AddTaskLink(taskStationOffset, taskStationOffsetEdit);
            base.AddTaskLink(taskStationOffsetEdit, taskStationOffset);

            base.AddInitialTask(taskOffsetPointsStart);
            base.AddTaskLink(taskOffsetPointsStart, taskOffsetPoints);
            base.AddTaskLink(taskOffsetPoints, taskOffsetPointsStart);

            base.AddInitialTask(taskDeflectionStep);
            base.AddTaskLink(taskDeflectionStep, taskDeflectionPage);
            base.AddTaskLink(taskDeflectionPage, taskDeflectionStep);

            base.AddInitialTask(taskPointInDirection);
            base.AddTaskLink(taskPointInDirection, taskPointInDirection2);
            base.AddTaskLink(taskPointInDirection2, taskPointInDirection);

            // Each wizard groups a linked pair under the same title string its left-bar button
            // uses. For example, Task_OffsetPtsFromLine labels both the offset-points button and
            // this two-step wizard.
            base.AddWizard(SCS900Strings.Task_OffsetPtsFromLine, new WorkflowPanelTask[] { taskOffsetPointsStart, taskOffsetPoints });
            base.AddWizard(SCS900Strings.Task_OffsetPointAtStation, new WorkflowPanelTask[] { taskStationOffset, taskStationOffsetEdit });
            base.AddWizard(SCS900Strings.Task_DeflectionFromLine, new WorkflowPanelTask[] { taskDeflectionStep, taskDeflectionPage });
            base.AddWizard(SCS900Strings.Task_PointInDirection, new WorkflowPanelTask[] { taskPointInDirection, taskPointInDirection2 });
            // Set last, once every initial task, link and wizard has been registered.
            base.ShouldAllTasksOpenable = true;
        }
    }
}
