// Stand-in for the host application: the tab strip of a workflow shown as tabs (EnableTabView), headless.
using System.Linq;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>The row of tabs above a tabbed workflow's panel: "Tabs", the tab names with the shown one in brackets.</summary>
    public class HeadlessTabStrip : HeadlessControl
    {
        private readonly PanelBasedWorkflow workflow;

        private readonly WorkflowPanelTask shown;

        internal HeadlessTabStrip(PanelBasedWorkflow workflow, WorkflowPanelTask shown)
        {
            this.workflow = workflow;
            this.shown = shown;
        }

        public override string Label
        {
            get { return "Tabs"; }
        }

        public override string Display
        {
            get
            {
                return string.Join(" ", workflow.TabTasks.Select(t => t == shown ? "[" + t.TaskName + "]" : t.TaskName.ToString()));
            }
        }

        /// <summary>Picks the tab with this name (or index).</summary>
        public override void UserEnter(string value)
        {
            int index = FindIndex(workflow.TabTasks.Select(t => t.TaskName.ToString()).ToList(), value);
            workflow.SwitchTab(workflow.TabTasks[index]);
        }
    }
}
