/*
 * A feature-panel workflow that wraps a single road template edit task and adds five left-toolbar
 * buttons, each forwarding its click straight to that task: copy left to right, copy right to
 * left, delete node, import and export. The constructor creates the task from the args and
 * registers it as both the initial and the final task. OnInit therefore runs on an already-built
 * task, and the name and every button act on that one instance.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    public class CreateEditRoadTemplateWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Assigned once in the constructor. OnInit's button delegates and WorkflowName read it, so
        /// they need it set first.
        /// </summary>
        private RoadTemplateEditTask cerTask;

        public override NLSmartString WorkflowName
        {
            get
            {
                // The workflow's name is the task's name, so both always show the same title.
                return cerTask.TaskName;
            }
        }

        protected override bool OnInit()
        {
            IToolbar leftToolbar = GetUIFactory().GetToolbar();

            // 'Copy Left Side To Right Side'
            AddLeftBarButtonNoHelpClick(UIBitmapButton.GENERIC_LEFT_TO_RIGHT, leftToolbar, delegate(object sender, EventArgs e) { cerTask.CopyLeftToRight(); }, null, SCS900Strings.Lbl_CopyLeftSideToRightSide);
            // 'Copy Right Side To Left Side'
            AddLeftBarButtonNoHelpClick(UIBitmapButton.GENERIC_RIGHT_TO_LEFT, leftToolbar, delegate(object sender, EventArgs e) { cerTask.CopyRightToLeft(); }, null, SCS900Strings.Lbl_CopyRightSideToLeftSide);
            // 'Delete Template Node'
            AddLeftBarButtonNoHelpClick(UIBitmapButton.GENERIC_DELETE, leftToolbar, delegate(object sender, EventArgs e) { cerTask.DeleteNode(); }, null, SCS900Strings.Lbl_DeleteNode);
            // 'Import Template'
            AddLeftBarButtonNoHelpClick(UIBitmapButton.GENERIC_OPEN, leftToolbar, delegate(object sender, EventArgs e) { cerTask.ImportTemplate(); }, null, SCS900Strings.Lbl_ImportTemplate);
            // 'Export Template'
            AddLeftBarButtonNoHelpClick(UIBitmapButton.GENERIC_SAVE_AS, leftToolbar, delegate(object sender, EventArgs e) { cerTask.ExportTemplate(); }, null, SCS900Strings.Lbl_ExportTemplate);

            // All five buttons are added to the toolbar before it is handed to the left bar.
            AddLeftBar(leftToolbar);

            // The base initialisation runs only after the left bar is in place, and its result is
            // returned.
            return base.OnInit();
        }

        public CreateEditRoadTemplateWorkflow(IWorkflowArgs args)
            : base(args)
        {
            cerTask = new RoadTemplateEditTask(args);
            AddInitialTask(cerTask);
            SetFinalTask(cerTask);
        }
    }
}
