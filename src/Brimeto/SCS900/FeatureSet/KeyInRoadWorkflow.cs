/*
 * Assembles the Key In Road workflow from six pages: the alignment entry task, the template task,
 * and two two-page wizards, one for offset points at a station and one for deflection from a line.
 * Each wizard page is linked to its partner in both directions. OnInit then builds the left
 * toolbar, wiring the road alignment button to a live help handler and mapping the other buttons
 * to task types, before handing over to the base initialisation.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using Brimeto.Notelib;
    using Brimeto.Notelib.PlatformSpecific;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.Resources.Strings;
    using Brimeto.SCS900.UI;

    /// <summary>
    /// Key In Road feature workflow
    /// </summary>
    public class KeyInRoadWorkflow : BaseCogoWorkflow
    {
        /// <summary>
        /// Gets the friendly name of this workflow
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Menu_KeyInRoads; }
        }

        /// <summary>
        /// Initializer
        /// </summary>
        /// <param name="args">Workflow argument</param>
        public KeyInRoadWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // All pages are built from the same Args, so they share this workflow's arguments; the
            // first page of each pair is added as an initial task, while the second is added only
            // as a link target.
            KeyInRoadInitialTask initialTask = new KeyInRoadInitialTask(Args);
            RoadStationOffsetWorkflow stationOffsetTask = new RoadStationOffsetWorkflow(Args);
            RoadStationOffsetEditWorkflow stationOffsetEditTask = new RoadStationOffsetEditWorkflow(Args);
            RoadDeflectionTask setupTask = new RoadDeflectionTask(Args);
            AlignmentDeflectionPage deflectionPage = new AlignmentDeflectionPage(Args);
            RoadTemplateWorkflow templateTask = new RoadTemplateWorkflow(Args);
            AddInitialTask(initialTask);
            AddInitialTask(templateTask);

            //-----------------build station offset wizard------------------
            AddInitialTask(stationOffsetTask);
            // Linking the pair both ways lets the flow go from the entry page to the edit page and
            // back again.
            AddTaskLink(stationOffsetTask, stationOffsetEditTask);
            AddTaskLink(stationOffsetEditTask, stationOffsetTask);

            //--------------build deflection wizard-------------
            AddInitialTask(setupTask);
            AddTaskLink(setupTask, deflectionPage);
            AddTaskLink(deflectionPage, setupTask);

            // Each wizard groups its pair under one title, listing the first page before the
            // second.
            AddWizard(SCS900Strings.Task_OffsetPointAtStation, new WorkflowPanelTask[] { stationOffsetTask, stationOffsetEditTask });
            AddWizard(SCS900Strings.Task_DeflectionFromLine, new WorkflowPanelTask[] { setupTask, deflectionPage });

            ShouldAllTasksOpenable = true;
        }

        /// <summary>
        /// Builds the left toolbar of this workflow
        /// </summary>
        protected override bool OnInit()
        {
            // The shared live help table is cleared before this workflow's handler is registered
            // below, so entries from an earlier initialisation do not remain.
            BaseCogoTask.ClearWorkflowEventHandlerTable();

            IToolbar toolbar = GetUIFactory().GetToolbar();
            AddLeftBarButton(UIBitmapButton.RoadAlignment, toolbar, new EventHandler(OnLiveHelpClicked), typeof(KeyInRoadInitialTask), SCS900Strings.Task_CreateEditRoadwayAlignment);
            BaseCogoTask.AddWorkflowLiveHelpIconEvent(UIBitmapButton.RoadAlignment, new EventHandler(OnLiveHelpClicked));
            AddLeftBarButton(UIBitmapButton.RoadTemplates, toolbar, typeof(RoadTemplateWorkflow), SCS900Strings.Task_PositionTemplates);
            AddLeftBarButton(UIBitmapButton.RoadStationOffset, toolbar, typeof(RoadStationOffsetWorkflow), SCS900Strings.Task_CreateStakeoutPointAtOffset);
            AddLeftBarButton(UIBitmapButton.RoadDeflection, toolbar, typeof(RoadDeflectionTask), SCS900Strings.Task_DeflectionFromRoad);
            AddLeftBar(toolbar);

            // These tie further task types to existing buttons, so each button is associated with
            // a follow-on page as well as with the task it opens.
            AssociateLeftBarButtonToTask(UIBitmapButton.RoadStationOffset, typeof(StationOffsetEditWorkflow));
            AssociateLeftBarButtonToTask(UIBitmapButton.RoadDeflection, typeof(DeflectionFromLinePage));

            // The base initialisation runs only after the whole toolbar has been built.
            return base.OnInit();
        }

        /// <summary>
        /// Starts the live help workflow
        /// </summary>
        private void OnLiveHelpClicked(object sender, EventArgs e)
        {
            // Each click creates a new live help workflow and runs it from this workflow.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.LiveHelp);
            ExecuteWorkflow(workflow);
        }
    }
}
